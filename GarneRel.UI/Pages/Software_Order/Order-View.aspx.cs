using System;
using System.Web;
using GarneRel.Core;
using GarneRel.Core.DAL.SoftwareOrder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.UI.Pages.Software_Order
{
    public partial class Default : Core.UI.BasePage
    {
        //----------------------------------------------------------------------------------------
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
