/*
 * Code-behind for the packages default page; its Page_Load handler is empty, so this class adds no
 * logic of its own.
 */
#region

using System;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using SMS = GarneRel.Core.SMSWrapper;

#endregion

namespace
    GarneRel.UI.Pages.Packages
{
    public partial class Default : BasePage
    {
        #region **Events**
        protected void Page_Load(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
