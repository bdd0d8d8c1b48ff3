/*
 * On the first request, marks the license notification as shown in Session, then calls the
 * BrowseDashboard page-access check and pageHelper.QueryCheck_RadWizard(false); postbacks do
 * nothing.
 */
using System;


namespace GarneRel.UI.Pages.Dashboard
{
    public partial class Index : Core.UI.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                Session["showedLicenseNotification"] = true;

                Core.Security.HasAccessToPage("BrowseDashboard");
                pageHelper.QueryCheck_RadWizard(false);
            }
        }
    }
}
