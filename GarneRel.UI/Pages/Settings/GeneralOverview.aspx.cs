/*
 * Runs the general settings tab page. On every request it checks page access for the
 * SettingsGeneral key and keeps any tabid query value. On the first load only, it sets which tabs
 * the user may see and then selects one. CheckSecurity must run before the selection step, because
 * that step reads tab.Visible. The tab strip and the multipage always get the same index, so each
 * tab must sit at the same position as its page view.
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
    public partial class GeneralOverview : BasePage
    {

        /// <summary>
        /// Holds the tabid query value. It stays empty when none is given, which leads to the first
        /// tab.
        /// </summary>
        private string tabID = string.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            Core.Security.HasAccessToPage("SettingsGeneral");
            if (Request.QueryString["tabid"] != null)
            {
                tabID = Request.QueryString["tabid"].ToString();
                // AbsolutePath has no query string, so postbacks go to the bare page path and do
                // not send tabid again.
                Form.Action = Request.Url.AbsolutePath;
            }
            if (!IsPostBack)
            {
                CheckSecurity();
                if (tabID != string.Empty)
                {
                    // For example, tabid=dns selects the dns tab only if CheckSecurity left it
                    // visible. An unknown value or a hidden tab falls back to index 0.
                    Telerik.Web.UI.RadTab tab = RadTabStripGeneral.Tabs.FindTabByValue(tabID, true);
                    if (tab != null && tab.Visible)
                    {
                        RadTabStripGeneral.SelectedIndex = tab.Index;
                        RadMultiPageGeneral.SelectedIndex = tab.Index;
                    }
                    else
                    {
                        RadTabStripGeneral.SelectedIndex = 0;
                        RadMultiPageGeneral.SelectedIndex = 0;
                    }
                }
                else
                {
                    RadTabStripGeneral.SelectedIndex = 0;
                    RadMultiPageGeneral.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// A portal super admin sees every tab. For other users, visibility comes from the page
        /// areas cached under their user name. If that list is missing or has no area of type
        /// Settings, the tabs keep the visibility they had before the call.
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
                // The as cast gives null when the cached value is not an IList<PageAreaItem>, and
                // then the per-tab checks are skipped.
                if (Caching.GetCustom("PageAreas", Page.User.Identity.Name) != null) pageareas = Caching.GetCustom("PageAreas", Page.User.Identity.Name) as IList<PageAreaItem>;

                if (pageareas != null)
                {
                    if (pageareas.Any(x => x.AreaType == "Settings"))
                    {
                        foreach (Telerik.Web.UI.RadTab tab in RadTabStripGeneral.Tabs)
                        {
                            // Each tab value maps to one area name. For example, a list holding
                            // only SettingsGeneralDNS shows just the dns tab.
                            switch (tab.Value)
                            {
                                case "general":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsGeneralGeneral");
                                    break;
                                case "domains":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsGeneralDomains");
                                    break;
                                case "dns":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsGeneralDNS");
                                    break;
                                case "commence":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsGeneralCommence");
                                    break;
                                case "views":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsGeneralViews");
                                    break;
                                case "announcements":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsGeneralAnnouncements");
                                    break;
                                case "cache":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsGeneralCache");
                                    break;
                                case "remotetools":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsGeneralRemoteTools");
                                    break;
                                case "license":
                                    tab.Visible = pageareas.Any(x => x.Area == "SettingsGeneralLicense");
                                    break;
                                // Any tab value not listed here is hidden for non-admins, so a new
                                // tab needs its own case.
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
