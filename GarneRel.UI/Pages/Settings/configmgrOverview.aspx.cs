/*
 * Config manager settings page whose tabs are shown or hidden by the user's page areas, with the
 * matching RadMultiPageCM page kept in step with the selected tab. Page_Load reads an optional
 * "tabid" query value. On the first load it runs CheckSecurity and then selects that tab, falling
 * back to index 0 when the tab is missing or hidden. Because tab and page are both selected by
 * tab.Index, the page views must be in the same order as the tabs.
 */
using System.Web.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web.UI;
using GarneRel.Core.UI;
using GarneRel.Core;
using GarneRel.Core.DAL;
using SharedAPI;

namespace GarneRel.UI.Pages.Settings
{
    public partial class configmgrOverview : BasePage
    {
        #region Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            Core.Security.HasAccessToPage("SettingsConfigMgr");
            // Determine if someone wants a specific tab
            if (Request.QueryString["tabid"] != null)
            {
                tabID = Request.QueryString["tabid"].ToString();
                // Posting back to the path alone drops the query string, so tabid is absent on
                // later postbacks. The tab is chosen only on the first load anyway.
                Form.Action = Request.Url.AbsolutePath;
            }

            if (!IsPostBack)
            {
                // Load security profile and hide/show controls as required
                CheckSecurity();

                // If query string is provided select tab
                if (tabID != string.Empty)
                {
                    var tab = RadTabStripGeneral.Tabs.FindTabByValue(tabID, true);
                    // A tab hidden by CheckSecurity cannot be chosen through the query string; for
                    // example, tabid=sites selects the sites tab only if it is visible.
                    if (tab != null && tab.Visible)
                    {
                        RadTabStripGeneral.SelectedIndex = tab.Index;
                        RadMultiPageCM.SelectedIndex = tab.Index;
                    }
                    else
                    {
                        RadTabStripGeneral.SelectedIndex = 0;
                        RadMultiPageCM.SelectedIndex = 0;
                    }
                }
                else
                {
                    RadTabStripGeneral.SelectedIndex = 0;
                    RadMultiPageCM.SelectedIndex = 0;
                }
            }
        }

        #endregion Event Handlers

        #region Private Methods

        private string tabID = string.Empty;

        /// <summary>
        /// Portal super admins see every tab. Other users are checked against the PageAreas list
        /// cached under their user name. If that list is missing or has no "Settings" area, tab
        /// visibility is left as it is.
        /// </summary>
        private void CheckSecurity()
        {
            if (Core.Security.IsPortalSuperAdmin())
            {
                foreach (RadTab tab in RadTabStripGeneral.Tabs)
                {
                    tab.Visible = true;
                }
            }
            else
            {
                IList<PageAreaItem> pageAreas = null;
                if (Caching.GetCustom("PageAreas", Page.User.Identity.Name) != null) pageAreas = Caching.GetCustom("PageAreas", Page.User.Identity.Name) as IList<PageAreaItem>;

                if (pageAreas != null)
                {
                    if (pageAreas.Any(x => x.AreaType == "Settings"))
                    {
                        // Each known tab value maps to one area name, and any other tab value is
                        // hidden. A user whose areas are "Settings" and "SettingsConfigMgrSites"
                        // sees only the sites tab.
                        foreach (RadTab tab in RadTabStripGeneral.Tabs)
                        {
                            switch (tab.Value)
                            {
                                case "general":
                                    tab.Visible = pageAreas.Any(x => x.Area == "SettingsConfigMgrGeneral");
                                    break;
                                case "reporting":
                                    tab.Visible = pageAreas.Any(x => x.Area == "SettingsConfigMgrReporting");
                                    break;
                                case "publishingprofiles":
                                    tab.Visible = pageAreas.Any(x => x.Area == "SettingsConfigMgrProfiles");
                                    break;
                                case "sites":
                                    tab.Visible = pageAreas.Any(x => x.Area == "SettingsConfigMgrSites");
                                    break;
                                case "servicewindows":
                                    tab.Visible = pageAreas.Any(x => x.Area == "SettingsConfigMgrMW");
                                    break;
                                case "advertisements":
                                    tab.Visible = pageAreas.Any(x => x.Area == "SettingsConfigMgrAdvertisements");
                                    break;
                                case "collections":
                                    tab.Visible = pageAreas.Any(x => x.Area == "SettingsConfigMgrCollections");
                                    break;
                                case "packages":
                                    tab.Visible = pageAreas.Any(x => x.Area == "SettingsConfigMgrPackages");
                                    break;
                                case "programs":
                                    tab.Visible = pageAreas.Any(x => x.Area == "SettingsConfigMgrPrograms");
                                    break;
                                case "ts":
                                    tab.Visible = pageAreas.Any(x => x.Area == "SettingsConfigMgrTS");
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

        #endregion Private Methods
    }
}
