/*
 * Runs the OSD settings tab page in the same way as the general one. Page access is checked for
 * the SettingsOSD key and a tabid query value is kept. On the first load, the tabs are filtered by
 * the user's cached page areas before one is selected. After CheckSecurity, Settings.MDT_Enabled
 * alone decides whether the ou tab and its page view show, so a false value hides them even for a
 * super admin.
 */
using GarneRel.Core;
using GarneRel.Core.UI;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Web;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
    using Settings = GarneRel.Core.Settings;
    public partial class OSDOverview : BasePage
    {
        private string tabID = string.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            Core.Security.HasAccessToPage("SettingsOSD");
            if (Request.QueryString["tabid"] != null)
            {
                tabID = Request.QueryString["tabid"].ToString();
                // AbsolutePath drops the query string, so postbacks do not carry tabid.
                Form.Action = Request.Url.AbsolutePath;
            }
            if (!IsPostBack)
            {
                CheckSecurity();
                // This step runs after CheckSecurity and so overrides it. FindTabByValue("ou") is
                // not null-checked, so the markup must contain a tab with that value or a
                // NullReferenceException follows.
                RadPageViewOU.Visible = Settings.MDT_Enabled;
                RadTabStripGeneral.Tabs.FindTabByValue("ou").Visible = Settings.MDT_Enabled;
                if (tabID != string.Empty)
                {
                    // A requested tab that exists but is hidden is not selected; the first tab
                    // is shown instead.
                    Telerik.Web.UI.RadTab tab = RadTabStripGeneral.Tabs.FindTabByValue(tabID, true);
                    if (tab != null && tab.Visible)
                    {
                        RadTabStripGeneral.SelectedIndex = tab.Index;
                        RadMultiPageOSD.SelectedIndex = tab.Index;
                    }
                    else
                    {
                        RadTabStripGeneral.SelectedIndex = 0;
                        RadMultiPageOSD.SelectedIndex = 0;
                    }
                }
                else
                {
                    RadTabStripGeneral.SelectedIndex = 0;
                    RadMultiPageOSD.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Super admins see all tabs. For other users, each tab follows the cached page areas, and
        /// tabs keep their earlier visibility when that list is missing or holds no Settings area.
        /// </summary>
        private void CheckSecurity()
        {
            if (Core.Security.IsPortalSuperAdmin())
            {
                foreach (Telerik.Web.UI.RadTab tab in RadTabStripGeneral.Tabs)
                {
                    tab.Visible = true;
                }
            }
            else
            {

                IList<PageAreaItem> pageareas = null;
                if (Caching.GetCustom("PageAreas", Page.User.Identity.Name) != null) pageareas = Caching.GetCustom("PageAreas", Page.User.Identity.Name) as IList<PageAreaItem>;

                if (pageareas != null)
                {
                    if (pageareas.Any(x => x.AreaType == "Settings"))
                    {
                        foreach (Telerik.Web.UI.RadTab tab in RadTabStripGeneral.Tabs)
                        {
                            // For example, a user with only SettingsOSDSeries and
                            // SettingsOSDTemplates sees only the series and templates tabs. Any
                            // value not listed here is hidden.
                            switch (tab.Value)
                            {
                                case "general":
                                    tab.Visible = pageareas.Any(x=> x.Area == "SettingsOSDGeneral");
                                    break;
                                case "ou":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsOSDOU");
                                    break;
                                case "series":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsOSDSeries");
                                    break;
                                case "templates":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsOSDTemplates");
                                    break;
                                default:
                                    tab.Visible = false;
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }
}
