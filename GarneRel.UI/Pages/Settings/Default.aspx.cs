/*
 * Redirects each request for the settings root straight to General.aspx.
 */
using System;
using GarneRel.Core.UI;

namespace GarneRel.UI.Pages.Settings
{
    public partial class Default : GarneRel.Core.UI.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("General.aspx");
        }
    }
}
