/*
 * Picks which security settings tabs the current user sees and which one opens. On first load
 * Page_Load calls CheckSecurity to set tab visibility, then selects the tab named by the tabid
 * query value if it exists and is visible, otherwise the first tab. The tab strip and the
 * multipage are moved by one shared index, so their items must stay in the same order.
 */
using System;
using System.Linq;
using System.Web.UI;
using GarneRel.Core;
using System.Collections.Generic;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
    public partial class SecurityOverview : Core.UI.BasePage
    {
        /// <summary>
        /// Stays empty unless the request carries a tabid query value, and is only read on first
        /// load.
        /// </summary>
        string tabID = String.Empty;

        protected void Page_Load(object sender, EventArgs e)
        {
            Core.Security.HasAccessToPage("SettingsSecurity");

            if (Request.QueryString["tabid"] != null)
            {
                tabID = Request.QueryString["tabid"].ToString();
                // Postbacks go to the path without the query string, so tabid is not sent again on
                // them.
                Form.Action = Request.Url.AbsolutePath;
            }

            if ((!Page.IsPostBack))
            {
                //Perform Security Check For Tab Items
                CheckSecurity();

                if (tabID != string.Empty)
                {
                    Telerik.Web.UI.RadTab tab = RadTabStripGeneral.Tabs.FindTabByValue(tabID, true);
                    // A tab hidden by CheckSecurity counts as not found. For example,
                    // ?tabid=rights for a user without the SettingsSecurityAreas area falls back
                    // to index 0.
                    if (tab != null && tab.Visible)
                    {
                        // The tab's index is reused for the multipage, so tab n must correspond to
                        // page view n.
                        RadTabStripGeneral.SelectedIndex = tab.Index;
                        RadMultiPageSecurity.SelectedIndex = tab.Index;
                    }
                    else
                    {
                        RadTabStripGeneral.SelectedIndex = 0;
                        RadMultiPageSecurity.SelectedIndex = 0;
                    }

                }
                else
                {
                    RadTabStripGeneral.SelectedIndex = 0;
                    RadMultiPageSecurity.SelectedIndex = 0;
                }
            }
        }

        private void CheckSecurity()
        {
            //Global Admin - If not then check other rights
            if (Core.Security.IsPortalSuperAdmin())
            {
                // Portal super admins get every tab, and the area cache is never read for them.
                foreach (var item in RadTabStripGeneral.Tabs)
                {
                    item.Visible = true;
                }
            }
            else
            {
                IList<GarneRel.Core.DAL.PageAreaItem> userAreaMapping = null;
                // The cached entry is keyed by the user name. If it is absent or is not an
                // IList<PageAreaItem>, userAreaMapping stays null.
                if (Caching.GetCustom("PageAreas", Page.User.Identity.Name) != null)
                    userAreaMapping = (Caching.GetCustom("PageAreas", Page.User.Identity.Name) as IList<GarneRel.Core.DAL.PageAreaItem>);

        
                // With no cached areas, or none of type Settings, each tab keeps the visibility
                // set in the markup.
                if (userAreaMapping != null)
                {
                    if (userAreaMapping.Any(x => x.AreaType == "Settings"))
                    {
                        foreach (var item in RadTabStripGeneral.Tabs)
                        {
                            switch (item.Value)
                            {
                                case "scopes":
                                    item.Visible = userAreaMapping.Any(x => x.Area == "SettingsSecurityDS");
                                    break;      
                                case "groups":
                                    item.Visible = userAreaMapping.Any(x => x.Area == "SettingsSecurityGroups");
                                    break;   
                                case "rights":
                                    item.Visible = userAreaMapping.Any(x => x.Area == "SettingsSecurityAreas");
                                    break;                                 
                                // For non-admin users, any tab value not named in this switch is
                                // hidden.
                                default:
                                    item.Visible = false;
                                    break;
                            }
                        }
                    }
                }
            }
        }
    }


          



}
