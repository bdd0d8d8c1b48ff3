/*
 * Page whose Page_Load is empty, so it adds no server-side behaviour of its own.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using GarneRel.Core;

using GarneRel.WebAPI.V1;

namespace GarneRel.UI.Pages.Distribution
{
    public partial class Default : Core.UI.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
