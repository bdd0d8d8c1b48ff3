using System;
using System.Web.UI;

namespace GarneRel.UI._Setup.Wizards
{
    public partial class Default : System.Web.UI.Page
    {
        /// <summary>
        /// The wizard window gets this page's query, so "?step=license" opens the wizard on its license step.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            RadWindowWizard.NavigateUrl += Request.Url.Query;
        }
    }
}
