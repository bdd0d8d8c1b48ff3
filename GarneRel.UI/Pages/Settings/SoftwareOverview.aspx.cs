/*
 * Controls which software settings tabs the current user sees and which tab opens. On first load
 * Page_Load calls CheckSecurity, which shows all tabs to portal super admins and otherwise sets
 * each known tab from the cached area rights. It then selects the tab named by tabid if it exists
 * and is still visible, or else index 0. The same index is applied to RadTabStripGeneral and
 * RadMultiPageSoftware, so tab order must match page view order.
 */
using System;
using System.Linq;
using System.Web.UI;
using GarneRel.Core;
using System.Collections.Generic;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
    public partial class SoftwareOverview : Core.UI.BasePage
    {
        /// <summary>
        /// Set from the tabid query value. It stays empty on postbacks because the form posts to
        /// the bare path.
        /// </summary>
        string tabID = String.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            Core.Security.HasAccessToPage("SettingsSoftware");

            if (Request.QueryString["tabid"] != null)
            {
                tabID = Request.QueryString["tabid"].ToString();
                // Postbacks target the path without its query string, so the tab choice is only
                // applied on the first request.
                Form.Action = Request.Url.AbsolutePath;
            }

            if ((!Page.IsPostBack))
            {
                //Perform Security Check For Tab Items
                CheckSecurity();

                if (tabID != string.Empty)
                {
                    Telerik.Web.UI.RadTab tab = RadTabStripGeneral.Tabs.FindTabByValue(tabID, true);
                    // For example, ?tabid=sworder for a user without SettingsSoftwareSWOrder finds
                    // a hidden tab, so the first tab is selected instead.
                    if (tab != null && tab.Visible)
                    {
                        RadTabStripGeneral.SelectedIndex = tab.Index;
                        // Tab n and page view n are assumed to belong together.
                        RadMultiPageSoftware.SelectedIndex = tab.Index;
                    }
                    else
                    {
                        RadTabStripGeneral.SelectedIndex = 0;
                        RadMultiPageSoftware.SelectedIndex = 0;
                    }

                }
                else
                {
                    RadTabStripGeneral.SelectedIndex = 0;
                    RadMultiPageSoftware.SelectedIndex = 0;
                }
            }
        }

        private void CheckSecurity()
        {
            //Global Admin - If not then check other rights
            if (Core.Security.IsPortalSuperAdmin())
            {
                // Super admins see every tab, and the area cache is not consulted.
                foreach (var item in RadTabStripGeneral.Tabs)
                {
                    item.Visible = true;
                }
            }
            else
            {
                IList<GarneRel.Core.DAL.PageAreaItem> userAreaMapping = null;
                // Rights are read from the cache entry stored under the user name. A missing
                // entry, or one that is not an IList<PageAreaItem>, leaves the list null.
                if (Caching.GetCustom("PageAreas", Page.User.Identity.Name) != null)
                    userAreaMapping = (Caching.GetCustom("PageAreas", Page.User.Identity.Name) as IList<GarneRel.Core.DAL.PageAreaItem>);

                if (userAreaMapping != null)
                {
                    // Unless some cached area has type Settings, each tab keeps the visibility set
                    // in the markup.
                    if (userAreaMapping.Any(x => x.AreaType == "Settings"))
                    {
                        foreach (var item in RadTabStripGeneral.Tabs)
                        {
                            switch (item.Value)
                            {
                                case "source":
                                    item.Visible = userAreaMapping.Any(x => x.Area == "SettingsSoftwareSources");
                                    break;
                                case "replicate":
                                    item.Visible = userAreaMapping.Any(x => x.Area == "SettingsSoftwareReplication");
                                    break;
                                case "cpu":
                                    item.Visible = userAreaMapping.Any(x => x.Area == "SettingsSoftwareArc");
                                    break;
                                case "versioning":
                                    item.Visible = userAreaMapping.Any(x => x.Area == "SettingsSoftwareVersioning");
                                    break;
                                case "languages":
                                    // The languages tab uses the SettingsSoftwareVersioning right,
                                    // the same one as the versioning tab, so both appear or
                                    // disappear together.
                                    item.Visible = userAreaMapping.Any(x => x.Area == "SettingsSoftwareVersioning");
                                    break;
                                case "sworder":
                                    item.Visible = userAreaMapping.Any(x => x.Area == "SettingsSoftwareSWOrder");
                                    break;
                                case "sworderlinking":
                                    item.Visible = userAreaMapping.Any(x => x.Area == "SettingsSoftwareSWOrderLinking");
                                    break;
                                default:
                                    // Tab values not listed here are hidden for users who are not
                                    // super admins.
                                    item.Visible = false;
                                    break;
                            }
                        }
                    }
                }
            }
        }

        protected void RadTabStripGeneral_TabClick(object sender, Telerik.Web.UI.RadTabStripEventArgs e)
        {

        }

        protected void RadMultiPageSoftware_PageViewCreated(object sender, Telerik.Web.UI.RadMultiPageEventArgs e)
        {
           
        }

        
    }
}
