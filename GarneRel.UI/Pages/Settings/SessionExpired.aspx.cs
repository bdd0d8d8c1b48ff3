/*
 * Page whose code-behind adds no behavior; what it shows comes from its markup alone.
 */
namespace GarneRel.UI.Pages.Settings
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public partial class SessionExpired : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
