/*
 * Serves a page that lists computers in a Telerik grid, with a tab strip of details for the chosen
 * computer and a menu of actions on one or more computers. Page_Init reads deployment query
 * parameters and decides whether deployment zoom mode applies. Page_Load checks access and
 * resolves permissions, builds views, containers and remote tools on the first request, and sends
 * menu postbacks through IsMenuActionPermitted to RadMenu1_Action. RadGridComputers_NeedDataSource
 * builds the rows from per-user Caching entries ("allowedComputer", "skipget_computerview"), the
 * user-affinity search, the container tree and deployment ids. PreRender merges the view filter
 * into the grid filter and fills the overview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using System.Threading;
using System.Web.Script.Serialization;
using System.ServiceModel;
using System.Dynamic;

using Telerik.Web.UI;
using Telerik.Web.UI.PersistenceFramework;
using Microsoft.Reporting.WebForms;
using System.DirectoryServices;

using GarneRel.Core;
using static GarneRel.Core.GUI;
using GarneRel.Core.DAL;
using GarneRel.Core.Providers;
using GarneRel.Core.Threads;
using GarneRel.Core.Web;
using GarneRel.ConfigMgr;
using GarneRel.MDT;

namespace GarneRel.UI.Pages.Lists
{
    using Settings = GarneRel.Core.Settings;
    public partial class Computers : Core.UI.BasePage
    {
        #region Variables

        /// <summary>
        /// This points to the current Filtered Computers View.
        /// </summary>
        private RadComboBox RadComboBoxViews;

        /// <summary>
        /// This points to the current Filtered Computers Container Structrue 
        /// </summary>
        private RadDropDownTree RadDropDownTreeContainers;

        /// <summary>
        /// This points to the user search box used to filter computers by user device affinity
        /// </summary>
        private RadComboBox RadComboBoxLogins;

        /// <summary>
        /// Points to the Computers objects.
        /// </summary>
        private List<ComputerItem> checkedComputers;
        /// <summary>
        /// Computers linked to the user picked in RadComboBoxLogins. LoadUDAComputers fills this
        /// list and copies it into ViewState["udaComputers"]. Each request creates a new page
        /// instance, so NeedDataSource restores the list from ViewState before it uses it in place
        /// of the portal-wide computer list.
        /// </summary>
        private List<ComputerItem> udaComputers;
        private Dictionary<int, string> allOsdCollectionMembers;

        /// <summary>
        /// Contains a list over all allowed computers, when searching is performed, this list will be indexed
        /// </summary>
        private IList<ComputerItem> allowedComputers;

        /// <summary>
        /// When the information about OSD colllections is retrieved, this is set to true.
        /// </summary>
        private bool OSDCollectionMembersRetrieved = false;

        /// <summary>
        /// Set by GetOSDReadiness and read by RadGridOSDReady_ItemDataBound in the same request,
        /// together with advTooltip. When advTooltip is non-empty, Orange shows "In Progress" and
        /// any other color shows "Not Ready". An empty advTooltip shows "Ready" in green, whatever
        /// this color holds.
        /// </summary>
        private Color advTooltipColor;
        /// <summary>
        /// These five flags are worked out by SetPermissions and cached in ViewState.
        /// SetMenuSecurity uses them to enable menu items, IsMenuActionPermitted uses them to
        /// refuse posted-back actions on the server, and RadGridMDT_ItemDataBound uses
        /// ModifyPermission to show or hide the MDT edit buttons.
        /// </summary>
        private bool ViewPermission;
        private bool ModifyPermission;
        private bool DeletePermission;
        private bool CreatePermission;
        private bool ManagePermission;

        /// <summary>
        /// GetOSDReadiness resets this to empty at the start of every call. It holds the exception
        /// message only when a failure escapes the method's inner try blocks and reaches its outer
        /// catch.
        /// </summary>
        private string OSDReadinessLoadFailed;

        /// <summary>
        /// GetItem("osd") loads this the first time SetPermissions needs it. Its Id is the class
        /// key for every class permission check in SetPermissions.
        /// </summary>
        private SystemClassItem scItem = null;

        /// <summary>
        /// CheckQueryString sets this after it selects a computer and tab from the query string.
        /// The following PreRender then skips LoadOverview for that request, so the tab just chosen
        /// is not switched back. PreRender clears the flag again.
        /// </summary>
        private bool requestQuery = false;

        /// <summary>
        /// Page_Init fills these from the query string on every request. A non-blank collectionId,
        /// policyModelID or deploymentID turns on deployment zoom mode (_useDeploymentFilter).
        /// _status holds the status code chosen through deploymentStatus, or null to mean all
        /// statuses.
        /// </summary>
        private string _collectionId;
        private string _policyModelId;
        private string _deploymentId;
        private string _deploymentIntent;
        private int? _status;
        private bool _useDeploymentFilter;
        /// <summary>
        /// Filled from GlobalSettings.PortalUserList the first time
        /// RadComboBoxLogins_ItemsRequested runs while the list is empty. The page instance is new
        /// on each request, so each items request loads the list again.
        /// </summary>
        private IList<UserItem> allUsers = new List<UserItem>();

        /// <summary>
        /// Keyed by the ResourceID text of each bound row. RadGridComputers_ItemDataBound adds a
        /// row only when its key is new, so a computer shown twice is stored once, and it mirrors
        /// the whole dictionary into ViewState["currentFilteredList"].
        /// </summary>
        private Dictionary<string, GridDataItem> currentFilteredList = new Dictionary<string, GridDataItem>();

        private bool userListRequestingData = false;
        /// <summary>
        /// RadFilterView_ApplyExpressions sets this to the text that RadFilterSqlQueryProvider
        /// builds from the view filter's expression tree.
        /// </summary>
        private string _currentViewFilter;
        /// <summary>
        /// Text of the OSD readiness findings, one line per finding, built by GetOSDReadiness. An
        /// empty string after the checks is what makes the "OSD Ready" row read "Ready".
        /// </summary>
        private string advTooltip = string.Empty;
        /// <summary>
        /// Compared with "create-quick-deployment" and "create-standard-deployment" in the deploy
        /// branch of RadMenu1_Action. It starts empty.
        /// </summary>
        private string action = string.Empty;

        /// <summary>
        /// A dictionary of column filters, where the key is the column datafield and value is the currently used filter operator
        /// </summary>
        Dictionary<string, string> _columnFilters = new Dictionary<string, string>();

        private static Webservice.DistSelection ws = null;

        #endregion

        #region Page_init event

        /// <summary>
        /// Runs before Page_Load and the grid events, so the deployment fields are ready when
        /// NeedDataSource, LoadViews and the tab handlers read them. Label texts are HTML-encoded
        /// because they come straight from the query string. Example:
        /// "?deploymentID=X&amp;deploymentStatus=error" turns on zoom mode, sets _status to 5 and
        /// shows "Error" in the description panel.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            // Reset on every request. It stays null when deploymentStatus is missing or matches
            // none of the known words, and NeedDataSource then treats that as "all statuses".
            _status = null;

            _collectionId = Request.QueryString["collectionId"];
            _policyModelId = Request.QueryString["policyModelID"];
            _deploymentId = Request.QueryString["deploymentID"];
            _deploymentIntent = Request.QueryString["deploymentIntent"];

            // Only these three parameters turn on zoom mode. A request carrying only
            // deploymentSoftware or deploymentDate still leaves the flag false, and the
            // description panel is hidden below.
            _useDeploymentFilter = (!string.IsNullOrWhiteSpace(_collectionId) || !string.IsNullOrWhiteSpace(_policyModelId)) || !string.IsNullOrWhiteSpace(_deploymentId);

            DeploymentSoftwareLabel.Text = HttpUtility.HtmlEncode(Request.QueryString["deploymentSoftware"]);
            DeploymentDateLabel.Text = HttpUtility.HtmlEncode(Request.QueryString["deploymentDate"]);

            DeploymentAllDevicesLabel.Text = HttpUtility.HtmlEncode(Request.QueryString["collectionName"]);
            RemoveFilterButton.MergeStyle(new Style { Height = Unit.Pixel(22) });

            // Hidden by default. The status branch below shows it only when a deploymentStatus
            // parameter is present.
            DeploymentStatusDescriptionLabel.Visible = false;

            // Status words match without regard to case: inprogress→2, error→5, unknown→4,
            // reqnotmet→3, success→1. These are the same codes that
            // RadGridDeployments_OnItemDataBound turns back into labels. An unrecognised word
            // still hides the all-devices label and shows the status description, but leaves
            // _status null and the panel unstyled.
            if (!string.IsNullOrWhiteSpace(Request.QueryString["deploymentStatus"]))
            {
                DeploymentAllDevicesLabel.Visible = false;
                DeploymentStatusDescriptionLabel.Visible = true;

                var strStatus = Request.QueryString["deploymentStatus"];

                if (strStatus.Equals("inprogress", StringComparison.InvariantCultureIgnoreCase))
                {
                    _status = 2;
                    DeploymentDescriptionPanel.MergeStyle(new Style { ForeColor = Color.Black, BackColor = System.Drawing.ColorTranslator.FromHtml("#F7F786") });
                    DeploymentStatusLabel.Text = "In Progress";
                }
                else if (strStatus.Equals("error", StringComparison.InvariantCultureIgnoreCase))
                {
                    _status = 5;
                    DeploymentDescriptionPanel.MergeStyle(new Style { ForeColor = Color.Black, BackColor = System.Drawing.ColorTranslator.FromHtml("#FFD4D4") });
                    DeploymentStatusLabel.Text = "Error";
                }

                else if (strStatus.Equals("unknown", StringComparison.InvariantCultureIgnoreCase))
                {
                    _status = 4;
                    DeploymentDescriptionPanel.MergeStyle(new Style { ForeColor = Color.Black, BackColor = System.Drawing.ColorTranslator.FromHtml("#EBEBEB") });
                    DeploymentStatusLabel.Text = "Unknown";
                }
                else if (strStatus.Equals("reqnotmet", StringComparison.InvariantCultureIgnoreCase))
                {
                    _status = 3;
                    DeploymentDescriptionPanel.MergeStyle(new Style { ForeColor = Color.Black, BackColor = System.Drawing.ColorTranslator.FromHtml("#B3F2FF") });
                    DeploymentStatusLabel.Text = "Req. Not Met";
                }

                else if (strStatus.Equals("success", StringComparison.InvariantCultureIgnoreCase))
                {
                    _status = 1;
                    DeploymentDescriptionPanel.MergeStyle(new Style { ForeColor = Color.Black, BackColor = System.Drawing.ColorTranslator.FromHtml("#AAFF99") });
                    DeploymentStatusLabel.Text = "Success";
                }
            }
            else
                DeploymentDescriptionPanel.MergeStyle(new Style { ForeColor = Color.White, BackColor = System.Drawing.ColorTranslator.FromHtml("#29363D") });

            // Outside zoom mode the deployment panel is hidden. In zoom mode the per-user
            // "SelectedComputers" cache entry is removed, so a selection made in the normal list
            // does not carry over into the deployment list.
            if (!_useDeploymentFilter)
                DeploymentDescriptionPanel.Visible = false;
            else
                Core.Caching.RemoveCustom("SelectedComputers", Page.User.Identity.Name);
        }
        #endregion

        #region Page_Load event
        /// <summary>
        /// The order of calls matters. RevokeControls must run first because LoadViews,
        /// NeedDataSource and EnableOptions use the controls it resolves. SetPermissions must run
        /// before the menu postback is dispatched, since IsMenuActionPermitted reads its flags.
        /// EnableOptions runs last so that, with an empty license, it disables items that
        /// SetMenuSecurity just enabled.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
		{
			Security.HasAccessToPage("BrowseComputers");

            // Event handlers are not kept across requests, so this handler is attached again on
            // every load, before the header context menu items are created.
            RadGridComputers.HeaderContextMenu.ItemCreated += HeaderContextMenu_ItemCreated;

            RevokeControls();
			SetPermissions();

			// Keeps the part of the Windows identity after the backslash. For example,
			// "DOMAIN\name" gives "name".
			HiddenUserNameValue.Value = Page.User.Identity.Name.Split(new char[] { '\\' })[1];
			HiddenServerValue.Value = Settings.ConfigMgr_Server;
            // The persistence manager saves and loads grid column layouts through
            // GridColumnStorageProvider. LoadCurrentView picks the storage key for each view from
            // its ColumnDataKey.
            RadPersistenceManagerComputerView.StorageProvider = new GridColumnStorageProvider();

            Page.Session["Category"] = "Computer";

            // The "metadata" menu item is shown only when GlobalSettings.IsAdvanced is set. The
            // check is skipped when no such item exists.
            var miAdvanced = RadMenu1.Items.FindItemByValue("metadata");
            if (miAdvanced != null)
                miAdvanced.Visible = GlobalSettings.IsAdvanced;

            HiddenFieldCommunityEdition.Value = false.ToString();

            // On the first request the grid is bound before LoadCurrentView, so the columns exist
            // when the saved layout and the view filter are applied. CheckQueryString runs after
            // binding because it looks up the requested computer among the bound rows with
            // FindItemByKeyValue.
            if (!Page.IsPostBack)
            {
                currentFilteredList = new Dictionary<string, GridDataItem>(); ;
                ViewState["currentFilteredList"] = null;
                // Both entries are seeded from the choice ComputerView stored the last time the
                // user changed views (see RadComboBoxViews_SelectedIndexChanged), so that view is
                // selected again. An empty stored name becomes null, which makes LoadCurrentView
                // use whatever item the combo has selected.
                ViewState["currentComputerViewName"] = (ComputerView.GetComputerViewName() == string.Empty) ? null : ComputerView.GetComputerViewName();
                ViewState["currentComputerView"] = (ComputerView.GetComputerView() == null ? null : ComputerView.GetComputerView());
                LoadViews();                
                RadGridComputers.Rebind();
                LoadCurrentView();
                LoadRemoteTools();
                LoadContainers();
                CheckQueryString();    
                CheckService();
                if (!Settings.MDT_Enabled)
                    HideMDTStuff();
            }
            else
            {
                // Menu items post back with an event target of the form "$$RadMenu1_<value>". The
                // text after the first underscore is the menu value, so "$$RadMenu1_delete" gives
                // "delete". IsMenuActionPermitted checks that value on the server, because the
                // client can post any target.
                string eventTarget = Request["__EVENTTARGET"];
                string eventArgument = Request["__EVENTARGUMENT"];

                if (!string.IsNullOrEmpty(eventTarget) && eventTarget.StartsWith("$$RadMenu1_"))
                {
                    string menuValue = eventTarget.Substring(eventTarget.IndexOf("_") + 1);
                    if (IsMenuActionPermitted(menuValue))
                        RadMenu1_Action(menuValue, (eventArgument == "true") ? true : false);
                }                

                // If the views combo comes back from a postback with no items, the views are
                // loaded again and the grid is rebound before the current view is reapplied, the
                // same order used on the first request.
                if (RadComboBoxViews != null)
                {
                    if (RadComboBoxViews.Items.Count == 0)
                    {
                        LoadViews();
                        RadGridComputers.Rebind();
                        LoadCurrentView();
                    }
                }
                else
                    gui.ShowNotification("Error: Filter view dropdown not found. ", RadAlertIconType.Error, Page, null, null);
            }


            // These run on every request. The dialog windows are added to the master page's
            // RadWindowManager in code, so they must be registered again on each request to stay
            // available.
            SetMenuSecurity();
            SetRadWindowCollections();
            SetRadWindowAssignPackageVariables();
            SetRadWindowAssignMetaDataRole();
            SetRadwindowImportValidate();

            // Builds a single digit from the current second. For seconds 10–59 only the last digit
            // is kept, and for 0–9 the second itself is used. For example, 47 gives "7" and 5
            // gives "5". The result is stored per user under "Publish" as "<digit> Notifications".
            int second = DateTime.Now.Second;
            string notify = "0";
            if (second > 9)
                notify = second.ToString().Substring(1);
            else
                notify = second.ToString();

            Caching.AddCustom("Publish", Page.User.Identity.Name, notify + " Notifications");

            EnableOptions();
		}

        /// <summary>
        /// Hides the header menu's "Group By" and "Ungroup" entries and removes the item just
        /// before each one. The removal uses Index - 1, so the item hidden and the neighbour
        /// removed are always a pair.
        /// </summary>
        void HeaderContextMenu_ItemCreated(object sender, RadMenuEventArgs e)
        {
            string itemtext = e.Item.Text;

            if (itemtext == "Group By" || itemtext == "Ungroup")
            {
                e.Item.Style.Add("display", "none");
                (sender as RadContextMenu).Items[e.Item.Index - 1].Remove();
            }
        }
		#endregion

		# region Private methods

        /// <summary>
        /// Sets up the deploy menu and the views combo. With Settings.EmptyLicense, every menu item
        /// that is not a separator is disabled and shown with a lock icon, the deploy sub-items are
        /// hidden, and every tooltip except the deploy one is cleared. Otherwise, users who are not
        /// super admins get the deploy item enabled when they have either page area
        /// "NewDeploySWFull" or "NewDeploySWQuick". The sub-items show only when they have both.
        /// For example, Quick alone enables the item but hides the sub-items.
        /// </summary>
        private void EnableOptions()
        {
            RadMenuItem depSWMenuItem = RadMenu1.FindItemByValue("deploysw");
            RadMenuItem depSWMenuItemFullItem = RadMenu1.FindItemByValue("deployswfull");
            RadMenuItem depSWMenuItemQuickItem = RadMenu1.FindItemByValue("deployswquick");
            RadMenuItem reinstallMenuItem = RadMenu1.FindItemByValue("reinstall");
            RadMenuItem editMenuItem = RadMenu1.FindItemByValue("edit");
            RadMenuItem udaMenuItem = RadMenu1.FindItemByValue("uda");
            RadMenuItem cleanMenuItem = RadMenu1.FindItemByValue("clean");
            RadMenuItem cloneMenuItem = RadMenu1.FindItemByValue("clone");
            RadMenuItem clearPXEMenuItem = RadMenu1.FindItemByValue("clearpxe");
            RadMenuItem deleteMenuItem = RadMenu1.FindItemByValue("delete");
            RadMenuItem deleteDnsMenuItem = RadMenu1.FindItemByValue("deletedns");
            RadMenuItem remotetools = RadMenu1.FindItemByValue("remotetools");

            if (Settings.EmptyLicense)
            {
                HiddenFieldCommunityEdition.Value = true.ToString();
                depSWMenuItemFullItem.Visible = false;
                depSWMenuItemQuickItem.Visible = false;

                IList<RadMenuItem> miItems = RadMenu1.GetAllItems();
                foreach (RadMenuItem mi in miItems)
                {
                    if(!mi.IsSeparator)
                    {
                        mi.Enabled = false;
                        mi.SpriteCssClass = "fa fa-lock cui-mr-1";
                    }
                }

                depSWMenuItem.ToolTip = "Unlock this feature with Team. Upgrade Now.";
                reinstallMenuItem.ToolTip = "";
                editMenuItem.ToolTip = "";
                udaMenuItem.ToolTip = "";
                cleanMenuItem.ToolTip = "";
                cloneMenuItem.ToolTip = "";
                clearPXEMenuItem.ToolTip = "";
                deleteMenuItem.ToolTip = "";
                deleteDnsMenuItem.ToolTip = "";
                remotetools.ToolTip = "";
            }
            else
            {
                if (!Security.IsPortalSuperAdmin())
                {
                    // GetPageAreas is queried several times here. The Enabled result uses OR
                    // across the two areas, while the sub-item visibility just after it uses AND,
                    // which gives the one-area versus two-area split.
                    depSWMenuItem.Enabled = (GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull") || GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick"));
                    bool isVisible = (GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull") && GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick"));
                    depSWMenuItemFullItem.Visible = isVisible;
                    depSWMenuItemQuickItem.Visible = isVisible;
                    // The parent item gets the "pointer-event-none" CSS class only when the Full
                    // and Quick sub-items are visible. The same holds in the super-admin branch,
                    // where the sub-items are always shown.
                    if(isVisible)
                        depSWMenuItem.CssClass = "pointer-event-none";

                    // Exposes the deploy permission to client script as the lower-case text "true"
                    // or "false".
                    HiddenFieldIsDeploymentSoftware.Value = depSWMenuItem.Enabled.ToString().ToLower();
                }
                else
                {
                    depSWMenuItem.Enabled = true;
                    depSWMenuItemFullItem.Visible = true;
                    depSWMenuItemQuickItem.Visible = true;
                    depSWMenuItem.CssClass = "pointer-event-none";
                    HiddenFieldIsDeploymentSoftware.Value = "true";
                }
            }

            // Filtered views are locked in deployment zoom mode. This matches LoadViews, which in
            // that mode offers only the default view.
            RadComboBoxViews.Enabled = !_useDeploymentFilter;
            RadComboBoxViews.ToolTip = _useDeploymentFilter ? "Filtered Views are disabled while in Deployment zoom mode" : string.Empty;
        }

		/// <summary>
		/// Check the query string for the following variables:
		/// computer, tab
		/// If a specific computer is mentioned in the querystring, that computer is selected and the requested tab is opened.
		/// </summary>
		private void CheckQueryString()
		{
            // The tab name comes from the "tab" parameter in lower case with hyphens turned into
            // spaces. Its position in knownPageTabs is used as the index into both the tab strip
            // and the multipage, so that array must follow their order. Example:
            // "tab=osd-readiness" becomes "osd readiness", which is index 4. An unknown tab
            // redirects to the URL cut at its last "&". An unknown computer redirects to the URL
            // without its query string.
            if (Request.QueryString["computer"] != null)
			{
				string[] knownPageTabs = { "overview", "mdt", "configuration manager", "primary users", "osd readiness", "mdt roles", "deployments", "available software", "add remove programs" };
				string computerName = Request.QueryString["computer"];
				string fullUrl = new Uri(HttpContext.Current.Request.Url.AbsoluteUri).OriginalString;
				string url = string.Empty;

				GridDataItem item = RadGridComputers.MasterTableView.FindItemByKeyValue("Name", computerName);
				if (item != null)
				{
                    HiddenFieldSelectedResourceID.Value = item["ResourceID"].Text;
					// With no "tab" parameter, the event arguments point at the first tab, so the
					// overview is loaded for the selected computer.
					RadTabStripEventArgs e = new RadTabStripEventArgs(RadTabStripProperties.Tabs[0]);

					if (Request.QueryString["tab"] != null)
					{
						string tabTitle = Request.QueryString["tab"].ToLower().Replace('-', ' ');
						int i = Array.FindIndex(knownPageTabs, row => row == tabTitle);

						if (i != -1)
						{
							e = new RadTabStripEventArgs(RadTabStripProperties.Tabs[i]);
							RadTabStripProperties.SelectedIndex = i;
							RadMultiPageComputers.PageViews[i].Selected = true;
						}
						else
						{
							url = fullUrl.Substring(0, fullUrl.LastIndexOf("&"));
							Response.Redirect(url);
						}
					}

					// Calls the tab click handler directly to load the chosen tab's data. That
					// handler finds the computer through HiddenFieldSelectedResourceID, which was
					// filled just above.
					RadTabStripProperties_TabClick(RadTabStripProperties, e);
                    item.Selected = true;

				}
				else
				{
					url = fullUrl.Substring(0, fullUrl.LastIndexOf("?"));
					Response.Redirect(url);
				}

                // Stops the PreRender of this request from calling LoadOverview, which could
                // otherwise change the selected tab.
                requestQuery = true;
			}

            // Runs on every call, whether or not a computer was given in the query string.
            pageHelper.QueryCheck_RadWizard(Core.UI.PageHelper.BaseRadWizard.Computer, "OnClientClose", false);
		}

        /// <summary>
        /// Set various permissions on the page
        /// </summary>
        private void SetPermissions()
        {
            // Each flag is true for a system admin, or when the user holds the matching class
            // permission or "manage" on the "osd" class. Manage itself needs admin or "manage". A
            // user holding only "manage" therefore gets all five flags. The values are computed
            // once, on the first request, and read back from ViewState on postbacks, so permission
            // changes take effect when the page is opened again.
            HiddenFieldIsSystemAdmin.Value = IsSystemAdmin.ToString();

            if (scItem == null)
                scItem = SystemClass.GetItem("osd");

            if (ViewState["ViewPermission"] == null)
            {
                ViewPermission = (IsSystemAdmin || (HasClassPermission(scItem.Id, Security.PermissionType.view) || HasClassPermission(scItem.Id, Security.PermissionType.manage)));
                ViewState["ViewPermission"] = ViewPermission;
            }
            else
                ViewPermission = (bool)ViewState["ViewPermission"];

            if (ViewState["CreatePermission"] == null)
            {
                CreatePermission = (IsSystemAdmin || (HasClassPermission(scItem.Id, Security.PermissionType.create) || HasClassPermission(scItem.Id, Security.PermissionType.manage)));
                ViewState["CreatePermission"] = CreatePermission;
            }
            else
                CreatePermission = (bool)ViewState["CreatePermission"];

            if (ViewState["ModifyPermission"] == null)
            {
                ModifyPermission = (IsSystemAdmin || (HasClassPermission(scItem.Id, Security.PermissionType.modify) || HasClassPermission(scItem.Id, Security.PermissionType.manage)));
                ViewState["ModifyPermission"] = ModifyPermission;
            }
            else
                ModifyPermission = (bool)ViewState["ModifyPermission"];

            if (ViewState["DeletePermission"] == null)
            {
                DeletePermission = (IsSystemAdmin || (HasClassPermission(scItem.Id, Security.PermissionType.delete) || HasClassPermission(scItem.Id, Security.PermissionType.manage)));
                ViewState["DeletePermission"] = DeletePermission;
            }
            else
                DeletePermission = (bool)ViewState["DeletePermission"];

            if (ViewState["ManagePermission"] == null)
            {
                ManagePermission = (IsSystemAdmin || HasClassPermission(scItem.Id, Security.PermissionType.manage));
                ViewState["ManagePermission"] = ManagePermission;
            }
            else
                ManagePermission = (bool)ViewState["ManagePermission"];

            HiddenFieldHasClassViewPermissions.Value = ViewPermission.ToString();
            HiddenFieldHasClassCreatePermissions.Value = CreatePermission.ToString();
            HiddenFieldHasClassModifyPermissions.Value = ModifyPermission.ToString();
            HiddenFieldHasClassDeletePermissions.Value = DeletePermission.ToString();
            HiddenFieldHasClassManagePermissions.Value = ManagePermission.ToString();
        }

        /// <summary>
        /// Called on the first load when Settings.MDT_Enabled is false. It hides the "mdt" and
        /// "mdtroles" tabs and the trMDT row.
        /// </summary>
        private void HideMDTStuff()
        {
            RadTabStripProperties.Tabs.FindTabByValue("mdt").Visible = false;
            RadTabStripProperties.Tabs.FindTabByValue("mdtroles").Visible = false;
            trMDT.Visible = false;
        }

        /// <summary>
        /// Looks up the hosted service named "Caching Service", falling back to "Boost Caching
        /// Service". The service counts as reachable as soon as one of its hosting services has a
        /// recent heartbeat. The test uses the Hours component of the elapsed time: a heartbeat 45
        /// minutes old gives 0 and one 90 minutes old gives 1, and both pass, while 2 hours 30
        /// minutes gives 2 and fails. If no service passes, the user sees an error notification.
        /// </summary>
        private void CheckService()
        {
            bool ServiceReachable = false;

            HostedServices hostedService = HostedServices.GetFromName("Caching Service");
            if (hostedService == null)
                hostedService = HostedServices.GetFromName("Boost Caching Service");

            if (hostedService != null)
            {
                List<HostingService> services = HostingService.GetFromId(hostedService.HostingService_id);

                foreach (HostingService hs in services)
                {
                    if (hs != null)
                    {
                        DateTime heartBeat = hs.HeartBeat;
                        TimeSpan timeDifference = DateTime.Now.Subtract(heartBeat);

                        if (timeDifference.Hours <= 1)
                        {
                            ServiceReachable = true;
                            break;
                        }
                    }
                }
            }

            if (!ServiceReachable)
            {
                gui.ShowNotification("The required service 'Caching Service' cannot be contacted. The information in list of computer will not be accurate.", RadAlertIconType.Error, Page, null, null);
            }
        }

        /// <summary>
        /// Revoke all page controls.
        /// </summary>
        private void RevokeControls()
        {
            // Finds the views combo, the containers tree and the user search combo inside the
            // templates of RadToolBarComputers items. The fields must be set before LoadViews,
            // NeedDataSource or EnableOptions use them. NeedDataSource calls this again if the
            // tree is still unset.
            RadComboBoxViews = (RadComboBox)RadToolBarComputers.FindItemByValue("RadComboBoxViewsButton").FindControl("RadComboBoxViews");
            RadDropDownTreeContainers = (RadDropDownTree)RadToolBarComputers.FindItemByValue("RadDropDownTreeContainersButton").FindControl("RadDropDownTreeContainers");
            RadComboBoxLogins = (RadComboBox)RadToolBarComputers.FindItemByValue("RadComboBoxLoginsButton").FindControl("RadComboBoxLogins");

			if (!Page.IsPostBack)
			{
                // Register postback for the export buttons
                RadScriptManager ScriptManager = (RadScriptManager)Page.Master.FindControl("RadScriptManager_Global");
                // The PDF and CSV toolbar items are registered as full postback controls, because
                // an exported file cannot be returned through a partial page update.
                if (ScriptManager != null)
                {
                    RadToolBarItem btnPdf = RadToolBarComputers.FindItemByValue("PDF");
                    RadToolBarItem btnExcel = RadToolBarComputers.FindItemByValue("CSV");

                    ScriptManager.RegisterPostBackControl(btnPdf);
                    ScriptManager.RegisterPostBackControl(btnExcel);
                }

                RadMenuItem miDeleteDns = null;
                miDeleteDns = RadMenu1.FindItemByValue("deletedns");
                // "Delete DNS" is shown only when at least one DNS entry is configured and
                // Settings.DNS_DeleteOnDemand is set.
                if (miDeleteDns != null)
                    miDeleteDns.Visible = Core.DAL.DNS.GetAll().Count > 0 && Core.Settings.DNS_DeleteOnDemand;
            }
		}

		#endregion

		#region RadGrid events

		/// <summary>
		/// For each data row, this records the row in currentFilteredList, colors the State cell
		/// and builds its tooltip. "Inactive" rows list the reasons read from the Active, Obsolete
		/// and CMDecommissioned cells. A value TryParse cannot read stays false, so an unreadable
		/// Active cell still adds the "inactive" line. "Conflict" rows are red and explain which
		/// data sources disagree.
		/// </summary>
		protected void RadGridComputers_ItemDataBound(object sender, GridItemEventArgs e)
		{
			string methodname = e.EventInfo.EventName;
            if (e.Item is GridDataItem)
            {
                GridDataItem dataItem = e.Item as GridDataItem;

                // Add filtered items
                if (!string.IsNullOrWhiteSpace(dataItem["ResourceID"].Text) && !currentFilteredList.ContainsKey(dataItem["ResourceID"].Text))
                {
                    currentFilteredList.Add(dataItem["ResourceID"].Text, dataItem);
                    ViewState["currentFilteredList"] = currentFilteredList;
                }

                string tooltip = string.Empty;

                switch (dataItem["State"].Text)
                {
                    case "Active":
                        dataItem["state"].ForeColor = System.Drawing.Color.Green;
                        break;
                    case "Registered":
                        dataItem["state"].ForeColor = System.Drawing.Color.Orange;
                        break;
                    case "Discovered":
                        dataItem["state"].ForeColor = System.Drawing.Color.Orange;
                        break;
                    case "Inactive":
                        bool active = false;
                        bool obsolete = false;
                        bool cmDecomissined = false;

                        bool.TryParse(dataItem["Active"].Text, out active);
                        bool.TryParse(dataItem["Obsolete"].Text, out obsolete);
                        bool.TryParse(dataItem["CMDecommissioned"].Text, out cmDecomissined);

                        if (!active) tooltip += "The computer is marked as inactive in ConfigMgr." + Environment.NewLine;
                        if (obsolete) tooltip += "The computer is marked as obsolete in ConfigMgr." + Environment.NewLine;
                        if (cmDecomissined) tooltip += "The computer is marked as decommisioned in ConfigMgr." + Environment.NewLine;

                        dataItem["state"].ForeColor = System.Drawing.Color.Gray;
                        break;
                    case "Conflict":
                        string biosGUIDCM = dataItem["smbios"].Text.ToUpper();
                        string biosGUIDMDT = dataItem["MDTsmbios"].Text.ToUpper();
                        string mdtID = dataItem["MdtID"].Text;
                        string resourceID = dataItem["ResourceID"].Text;
                        string macAddressCM = dataItem["macAddress"].Text;
                        string macAddressMDT = dataItem["MDTMacAddress"].Text;
                        bool cmPresent = dataItem["CMPresent"].Text.ToLower() == "true";

                        int mdtComputerID = 0;
                        int cmResourceID = 0;

                        int.TryParse(mdtID, out mdtComputerID);
                        int.TryParse(resourceID, out cmResourceID);

                        dataItem["state"].ForeColor = System.Drawing.Color.Red;

                        // Check if the computer is available in ConfigMgr
                        if (cmResourceID == 0 || cmPresent == false)
                            tooltip += "The computer is not present in ConfigMgr." + Environment.NewLine;

                        if (Settings.MDT_Enabled)
                        {
                            // Check if the computer is available in the MDT Database
                            if (mdtComputerID == 0)
                                tooltip += "The computer is not present in MDT." + Environment.NewLine;

                            // The BIOS GUID doesn't match between ConfigMgr and the MDT database 
                            if (biosGUIDCM != string.Empty && biosGUIDCM != "&NBSP;" && biosGUIDMDT != string.Empty && biosGUIDMDT != "&NBSP;")
                            {
                                if (biosGUIDCM.ToUpper() != biosGUIDMDT.ToUpper())
                                    tooltip += "BIOS GUID in ConfigMgr is different from MDT." + Environment.NewLine;
                            }
                            else
                            {
                                // The MAC address doesn't match between ConfigMgr and the MDT database 
                                if (macAddressCM != string.Empty && macAddressCM != "&nbsp;" && macAddressMDT != string.Empty && macAddressMDT != "&nbsp;")
                                {
                                    if (macAddressCM.ToUpper() != macAddressMDT.ToUpper())
                                        tooltip += "MAC Address in ConfigMgr is different from MDT." + Environment.NewLine;
                                }
                            }
                        }


                        dataItem["state"].ForeColor = System.Drawing.Color.Red;
                        break;
                    default:
                        break;
                }

                // Assigned for every row, so states that add no findings end up with an empty
                // tooltip.
                dataItem["state"].ToolTip = tooltip;
            }
        }

        /// <summary>
        /// "checkwindowreturn" with the argument "clone" only shows a notice that cloning has
        /// started, and "refresh" does nothing here. For "filter", when the chosen function is
        /// NoFilter on a column whose filter icon is hidden, the function becomes Contains for
        /// string columns and Equals for all others. Example: typing into a hidden-icon string
        /// column "Name" filters with Contains.
        /// </summary>
        protected void RadGridComputers_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "checkwindowreturn":
                    switch (e.CommandArgument.ToString())
                    {
                        case "clone":
                            gui.ShowNotification("Computer cloning process has started in the background.", RadAlertIconType.OK, Page, null, null);
                            break;
                    }
                    break;
                case "refresh":
                    break;

                case "filter":
                    Pair tmp = (Pair)e.CommandArgument;
                    if (tmp.First.ToString() == "NoFilter")
                    {
                        GridColumn gridColumn = ((RadGrid)sender).MasterTableView.Columns.FindByUniqueNameSafe(tmp.Second.ToString());
                        if (gridColumn != null)
                        {
                            if (!gridColumn.ShowFilterIcon)
                            {
                                switch (gridColumn.DataTypeName)
                                {
                                    case "System.String":
                                        tmp.First = "Contains";
                                        break;
                                    default:
                                        tmp.First = "Equals";
                                        break;
                                }
                            }
                        }
                    }
                    break;
            }
        }

		/// <summary>
		/// Builds the grid rows. In zoom mode it first collects the allowed deployment resource
		/// ids. It then reuses the per-user cached list unless that list must be rebuilt. A rebuild
		/// starts from the user-affinity list or the portal list, narrows it by the selected
		/// container and by the deployment ids, and caches the result. "skipget_computerview" set
		/// to true makes the next call reuse the cache, and this method resets it to false.
		/// </summary>
		protected void RadGridComputers_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            List<string> allowedIds = new List<string>();

            if (_useDeploymentFilter)
            {
                DeploymentStatus Status = new DeploymentStatus();
                // An intent of "Application", in any case, uses the application deployment query.
                // Any other intent uses the classic deployment query, which receives _status even
                // when it is null.
                if (_deploymentIntent.Equals("Application", StringComparison.OrdinalIgnoreCase))
                {
                    if (_status != null)
                    {
                        allowedIds = Status.GetTargetedAppDeployments(_deploymentId, _status, _policyModelId, _collectionId, DeploymentStatus.ResourceType.System);
                    }
                    else
                    {
                        // With no status given, statuses 1 to 5 are queried in turn. Their ids are
                        // merged, and the Contains check keeps each id once, even when a computer
                        // appears under more than one status.
                        for (var i = 1; i < 6; i++)
                        {
                            var appDeploymentStatuses = Status.GetTargetedAppDeployments(_deploymentId, i, _policyModelId, _collectionId, DeploymentStatus.ResourceType.System);
                            //build an allowed ids list to use later
                            foreach (var adStatus in appDeploymentStatuses)
                            {
                                if (!allowedIds.Contains(adStatus))
                                    allowedIds.Add(adStatus);
                            }
                        }
                    }
                }
                else
                {
                    allowedIds = Status.GetTargetedClassicDeployments(_deploymentId, _status, _collectionId, DeploymentStatus.ResourceType.System);
                }
            }
            
            
            if (RadComboBoxViews != null)
            {
                // Rows are loaded only when at least one view is available or zoom mode is on.
                // Otherwise the user gets a warning that no view is selected.
                if(RadComboBoxViews.Items.Count != 0 || _useDeploymentFilter)
                {
                    IList<ComputerItem> subset = new List<ComputerItem>();

                    // When the database computer table has changed, the shared computer cache is
                    // flushed and the field is cleared, so the list below is rebuilt.
                    if (Core.Query.IsDatabaseComputerTableUpdated())
                    {
                        Caching.FlushComputerCache();
                        allowedComputers = null;
                    }

                    // Zoom mode always rebuilds, because the query string may name a different
                    // deployment from the one the cached list was built for.
                    if (allowedComputers == null || _useDeploymentFilter) // Have to load computers again if from dply monitor, might be viewing a different deployment
                    {
                        allowedComputers = (IList<ComputerItem>)Caching.GetCustom("allowedComputer", Page.User.Identity.Name) ?? new List<ComputerItem>();

                        bool skipget = false;
                        // The flag is read only when the cache entry exists or zoom mode is on.
                        // TryParse of a null string leaves skipget false. Export and most menu
                        // actions set the flag to true, and it is reset to false further down, so
                        // it skips exactly one rebuild.
                        if (Caching.GetCustom("skipget_computerview", Page.User.Identity.Name) != null || _useDeploymentFilter)
                        {
                            bool.TryParse(Caching.GetCustom("skipget_computerview", Page.User.Identity.Name)?.ToString(), out skipget);
                        }

                        if (!skipget)
                        {
                            // A non-empty search text means the list comes from the searched
                            // user's affinity computers. These are restored from ViewState when
                            // this request has not loaded them.
                            if (RadComboBoxLogins.Text != string.Empty)
                            {                                
                                if(udaComputers == null)
                                    if (ViewState["udaComputers"] != null)
                                        udaComputers = ViewState["udaComputers"] as List<ComputerItem>;
                            }

                            allowedComputers = (RadComboBoxLogins.Text != string.Empty) ? udaComputers : GlobalSettings.PortalComputerList();

                            if (RadDropDownTreeContainers == null)
                                RevokeControls();

                            // With a container chosen, the computers of that department (parsed
                            // from the tree's SelectedValue) are intersected with the allowed list
                            // by Id. Example: allowed Ids {1,2,3} and department Ids {2,9} give
                            // {2}. An empty result keeps the unfiltered list and shows a warning.
                            // The per-user "allowedComputersAreGroupFiltered" entry records
                            // whether the group narrowing took effect.
                            if (!string.IsNullOrEmpty(RadDropDownTreeContainers.SelectedText))
                            {
                                IList<ComputerItem> allowedContainer = Core.DAL.Computer.GetFromDepartmentId(Int32.Parse(RadDropDownTreeContainers.SelectedValue));

                                List<int> allowedIDS = new List<int>();
                                foreach (ComputerItem item in allowedContainer)
                                {
                                    allowedIDS.Add(item.Id);
                                }

                                if (allowedIDS.Count > 0)
                                {
                                    foreach (var item in allowedComputers)
                                    {
                                        if (allowedIDS.Contains(item.Id))
                                            subset.Add(item);
                                    }
                                }

                                if (subset.Count > 0)
                                {
                                    allowedComputers = subset;
                                    Caching.AddCustom("allowedComputersAreGroupFiltered", Page.User.Identity.Name, true);
                                }
                                else
                                    gui.ShowNotification("The selected group does not contain any computers or security does not allow you to see them.", RadAlertIconType.Warning, Page, null, null);
                            }
                            else
                                Caching.AddCustom("allowedComputersAreGroupFiltered", Page.User.Identity.Name, false);

                            // Zoom mode keeps only computers whose ResourceID is among the
                            // deployment ids. Computers with no matching id disappear, even ones
                            // that passed the container filter.
                            if (_useDeploymentFilter)
                                allowedComputers = allowedComputers.Where(allowedItem => allowedIds.Contains(allowedItem.ResourceID)).ToList();
                        }                        

                        // The result is cached per user, and the skip flag is reset, so the next
                        // NeedDataSource rebuilds the list unless an action sets the flag again.
                        Caching.AddCustom("allowedComputer", Page.User.Identity.Name, allowedComputers);
                        Caching.AddCustom("skipget_computerview", Page.User.Identity.Name, false);
                    }

                    try
                    {
                        // Column filter functions are set after the data source is assigned. Any
                        // failure is shown to the user as a notification instead of ending the
                        // request.
                        RadGridComputers.DataSource = allowedComputers;
                        SetColumnFilterFunctions();

                    }
                    catch (Exception ex)
                    {
                        gui.ShowNotification("Unable to populate computers. " + ex.Message, RadAlertIconType.Error, Page, null, null);
                    }                    
                }
                else
                    gui.ShowNotification("No view is selected. If you have no views available, contact your administrator to gain access.", RadAlertIconType.Warning, Page, null, null);
            }
        }
		#endregion


		#region Get Settings

		# region Filter section

		/// <summary>
		/// Load available views into the views drop down. If this person is not an admin, it will only
		/// allow views that the person has rights to see/select
		/// </summary>
		private void LoadViews()
		{
            // The allowed views are worked out once and cached in
            // ViewState["allowedComputerViews"] until ClearSearch or Refresh clears that entry.
            // With view permission on the "computerview" class, or as admin, every view is
            // allowed. Otherwise a view is allowed when any of the user's security groups has the
            // view bit on that view.
            Dictionary<int, string> myAccessGroups = GlobalSettings.UserSecurityGroups();

            List<ComputerViewItem> allowedViews = null;
            if (ViewState["allowedComputerViews"] == null)
            {
                var scitem = SystemClass.GetItem("computerview");
                bool hasClassPermissions = HasClassPermission(scitem.Id, Security.PermissionType.view) || IsSystemAdmin;

                IList<ComputerViewItem> allviews = ComputerView.GetAll();
                allowedViews = new List<ComputerViewItem>();
                foreach (ComputerViewItem cvItem in allviews)
                {
                    if (!hasClassPermissions)
                    {
                        foreach (KeyValuePair<int, string> securityGroup in myAccessGroups)
                        {
                            
                            var cvPermission = SecurityInstancePermission.GetItem(scitem.Id, cvItem.Id.ToString(), securityGroup.Key);
                            if (cvPermission != null)
                            {
                                int perms = cvPermission.Permissions;
                                // Bit test on the stored permission mask. Example: if the mask
                                // holds view plus other bits, ANDing with view gives view again,
                                // so the group has access.
                                if ((perms & (int)Security.PermissionType.view) == (int)Security.PermissionType.view)
                                {
                                    Logging.Trace(LogLevel.Debug, "Computer View", "Security Group '" + securityGroup.Value + "' has access to Computer View '" + cvItem.Name + "', adding to list.");
                                    allowedViews.Add(cvItem);
                                    // Stops at the first group that grants access, so each view is
                                    // added at most once, however many of the user's groups grant
                                    // it.
                                    break;
                                }
                                else
                                    Logging.Trace(LogLevel.Debug, "Computer View", "Security Group '" + securityGroup.Value + "' does not have access to Computer View '" + cvItem.Name + "'.");
                            }                        
                        }
                    }
                    else
                    {
                        Logging.Trace(LogLevel.Debug, "Computer View", Page.User.Identity.Name + " has class permissions access to Computer View '" + cvItem.Name + "'. (IsSuperAdmin : " + IsSystemAdmin.ToString() + ")");
                        allowedViews.Add(cvItem);
                    }
                }

                Logging.Trace(LogLevel.Debug, "Computer View", Page.User.Identity.Name + " has access to " + allowedViews.Count + " Computer Views.");

                // When the user may see no view, or zoom mode is on, the view whose filter is
                // "ComputerView_1" is used. In zoom mode the list is cleared first, so the default
                // view becomes the only entry. If that filter or view does not exist, the list
                // stays as it is.
                if (allowedViews.Count == 0 || _useDeploymentFilter)
                {
                    // No views for user or _useDeploymentFilter is set
                    FilterItem defaultFilter = Filter.GetItem("ComputerView_1");
                    if (defaultFilter != null)
                    {
                        ComputerViewItem defView = allviews.FirstOrDefault(x => x.FK_FilterID == defaultFilter.Id);
                        if (defView != null)
                        {
                            if (_useDeploymentFilter)
                            {
                                allowedViews.Clear();
                            }

                            allowedViews.Add(defView);
                        }
                    }
                }

                ViewState["allowedComputerViews"] = allowedViews;
            }
            else
                allowedViews = ViewState["allowedComputerViews"] as List<ComputerViewItem>;

            // The combo shows view names and keeps each view's ID as the value. LoadCurrentView
            // parses that value with Int32.Parse to load the view.
            RadComboBoxViews.DataSource = allowedViews;
			RadComboBoxViews.DataTextField = ComputerViewItem.Field.Name.ToString();
			RadComboBoxViews.DataValueField = ComputerViewItem.Field.ID.ToString();
			RadComboBoxViews.DataBind();
		}

		/// <summary>
		/// Picks the active view. If ViewState holds an earlier view name, that item is selected
		/// again, or the first item when the name is gone. The view is then loaded from the
		/// selected value. Next its saved column layout is applied and, outside zoom mode, its
		/// filter. Finally the view name is stored for the next postback.
		/// </summary>
		private void LoadCurrentView()
		{
			if (RadComboBoxViews.Items.Count > 0 && RadComboBoxViews.SelectedItem != null)
			{
                ComputerViewItem item = null;

				Logging.Trace(LogLevel.Debug, "Computer View", "Processing current Computer View '" + RadComboBoxViews.SelectedItem.Text + "'");

                if (ViewState["currentComputerViewName"] != null && ViewState["currentComputerView"] != null)
                {
                    //check if the viewname stored in viewstate is still available, otherwise get default
                    if (RadComboBoxViews.FindItemByText(ViewState["currentComputerViewName"].ToString()) == null)
                    {
                        //if there is no items in the view dropdown, don't try using the index before checking
                        if (RadComboBoxViews.Items.Count > 0)
                        {
                            //select the first available view item
                            RadComboBoxItem vitem = RadComboBoxViews.Items[0];
                            vitem.Selected = true;
                        }
                    }
                    else
                    {
                        //found a view in drowdown that matches viewstate name, select the item for viewing
                        RadComboBoxViews.FindItemByText(ViewState["currentComputerViewName"].ToString()).Selected = true;
                    }

                    if (RadComboBoxViews.SelectedItem != null)
                    {
                        // The stored view object is replaced with a fresh load for whichever item
                        // ended up selected, so a view that was renamed or removed does not linger
                        // in ViewState.
                        item = ComputerView.GetItem(Int32.Parse(RadComboBoxViews.SelectedItem.Value));
                        ViewState["currentComputerView"] = item;
                    }
                }

                if (item == null)
                {
                    item = ComputerView.GetItem(Int32.Parse(RadComboBoxViews.SelectedItem.Value));
                    ViewState["currentComputerView"] = item;
                }

                if (item != null)
                {
                    Logging.Trace(LogLevel.Debug, "Computer View", "Loading Computer View column definition for view having id '" + RadComboBoxViews.SelectedItem.Value + "'");

                    // An empty ColumnDataKey means the view has no saved column layout, and the
                    // grid keeps its current columns.
                    if (!item.ColumnDataKey.Equals(Guid.Empty))
                    {
                        if (ViewState["currentComputerView"] != null || GridColumnStorageProvider.ExistStateFromStorage(item.ColumnDataKey.ToString()))
                        {
                            try
                            {
                                RadPersistenceManagerComputerView.StorageProviderKey = item.ColumnDataKey.ToString();
                                RadPersistenceManagerComputerView.LoadState();
                                // The grid is rebound after the layout is loaded. The
                                // "ClientCheckColumn" is then moved to the front, because a saved
                                // layout may have placed it elsewhere.
                                RadGridComputers.MasterTableView.Rebind();       
                                RadGridComputers.Width = Unit.Percentage(100);
                                GridColumn ccc = RadGridComputers.Columns.FindByUniqueName("ClientCheckColumn");
                                if (ccc != null)
                                    ccc.OrderIndex = 0;                   
                            }
                            catch (Exception ex)
                            {
                                gui.ShowNotification("There was an error loading the view '" + RadComboBoxViews.SelectedItem?.Text + "' " + ex.Message, RadAlertIconType.Warning, Page, null, null);
                            }
                        }
                    }

                    if (!_useDeploymentFilter)
                    {
                        Logging.Trace(LogLevel.Debug, "Computer View", "Loading current filterexpression (ID " + item.FK_FilterID + ") for Computer View '" + RadComboBoxViews.SelectedItem.Text + "'");

                        if (item.FK_FilterID > 0)
                        {
                            FilterItem ftItem = null;
                            // The filter kept in ViewState is reused only while the selected view
                            // name equals the stored one. Otherwise it is loaded again by
                            // FK_FilterID and cached.
                            if (ViewState["currentComputerViewFilter"] != null && ViewState["currentComputerViewName"] != null && ViewState["currentComputerViewName"].ToString() == RadComboBoxViews.SelectedItem.Text)
                            {
                                ftItem = ViewState["currentComputerViewFilter"] as FilterItem;
                            }
                            else
                            {
                                ftItem = Filter.GetItem(item.FK_FilterID);
                                ViewState["currentComputerViewFilter"] = ftItem;
                            }

                            if (ftItem != null)
                            {
                                try
                                {                                    
                                    Logging.Trace(LogLevel.Debug, "Computer View", "Processing filter for Computer View '" + RadComboBoxViews.SelectedItem.Text + "'");

                                    // The filter control is recreated and its handlers attached
                                    // before LoadSettings and FireApplyCommand, so the apply step
                                    // raises RadFilterView_ApplyExpressions. The grid's resulting
                                    // FilterExpression is saved in
                                    // ViewState["CurrentViewFilterExpression"], which PreRender
                                    // later merges with the user's column filters.
                                    RadFilterView.RecreateControl();

                                    RadFilterView.ApplyExpressions += new EventHandler<RadFilterApplyExpressionsEventArgs>(RadFilterView_ApplyExpressions);
                                    RadFilterView.ExpressionItemCreated += new EventHandler<RadFilterExpressionItemCreatedEventArgs>(RadFilterView_ExpressionItemCreated);

                                    RadFilterView.LoadSettings(ftItem.Expression);
                                    RadFilterView.FireApplyCommand();                                    

                                    ViewState["CurrentViewFilterExpression"] = RadGridComputers.MasterTableView.FilterExpression;
                                    SetColumnFilterFunctions();
                                    Logging.Trace(LogLevel.Debug, "Computer View", "Filter for Computer View '" + RadComboBoxViews.SelectedItem.Text + "' is now applied.");
                                }
                                catch (Exception ex)
                                {
                                    gui.ShowNotification("There was an error loading the filtered computer items for the view '" + RadComboBoxViews.Text + "' " + ex.Message, RadAlertIconType.Warning, Page, null, null);
                                }
                            }
                        }
                    }
                }                

                // Remembering the name lets the next postback select the same view again and reuse
                // the filter cached for it.
                ViewState["currentComputerViewName"] = RadComboBoxViews.SelectedItem.Text;
			}
		}

		/// <summary>
		/// Records only the field name of single expressions, which is used in the log entry
		/// written if reading the expression fails.
		/// </summary>
		protected void RadFilterView_ExpressionItemCreated(object sender, RadFilterExpressionItemCreatedEventArgs e)
		{
            string filterFieldName = string.Empty;
			try
			{
				if (e.Item is RadFilterSingleExpressionItem)
				{
					RadFilterSingleExpressionItem expression = (RadFilterSingleExpressionItem)e.Item;
                    filterFieldName = expression.FieldName;						
				}
			}
			catch (Exception ex)
			{
				Logging.AddNew(LogType.Computer, "Unable to load filter expression for field '" + filterFieldName  + "'. " + ex.Message);
			}
		}

        /// <summary>
        /// Turns the applied expression tree into SQL-like text through RadFilterSqlQueryProvider
        /// and keeps it in _currentViewFilter.
        /// </summary>
        private void RadFilterView_ApplyExpressions(object sender, RadFilterApplyExpressionsEventArgs e)
        {
            RadFilterSqlQueryProvider provider = new RadFilterSqlQueryProvider();
            provider.ProcessGroup(e.ExpressionRoot);

            _currentViewFilter = provider.Result;
        }

		/// <summary>
		/// Set the default filter function on all grid columns.
		/// </summary>
		private void SetColumnFilterFunctions()
		{
			// Every column that is not boolean filters with Contains by default. Boolean columns
			// keep their function but have the filter icon shown. Called after binding, after a
			// view filter is applied, and in PreRender whenever the grid has rows.
			foreach (GridColumn col in RadGridComputers.MasterTableView.Columns)
			{
				//set all filter functions to 'Contains' except for boolean columns
                if (col.DataTypeName != "System.Boolean")
                    col.CurrentFilterFunction = GridKnownFunction.Contains;
                else
                    col.ShowFilterIcon = true;
			}
		}

        private void SetMenuSecurity()
        {
            // Menu items are enabled from the cached permission flags. Deploy items follow the
            // same page-area rules as EnableOptions, with the sub-items also hidden under an empty
            // license. Items with other values keep their markup settings. EnableOptions runs
            // after this, so its license lockout wins.
            IList<RadMenuItem> items = RadMenu1.GetAllItems();
            foreach (RadMenuItem item in items)
            {
                switch (item.Value)
                {
                    case "reinstall":
                    case "clean":
                    case "clone":
                        item.Enabled = ManagePermission;
                        break;
                    case "edit":
                    case "metadata":
                    case "uda":
                        item.Enabled = ModifyPermission;
                        break;
                    case "delete":
                        item.Enabled = DeletePermission;
                        break;
                    case "deploysw":
                        item.Enabled = Security.IsPortalSuperAdmin() || GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull") || GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick");
                        HiddenFieldIsDeploymentSoftware.Value = item.Enabled.ToString().ToLower();
                        break;
                    case "deployswfull":
                        item.Visible = Security.IsPortalSuperAdmin() || (GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull") && GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick") && !Settings.EmptyLicense);
                        break;
                    case "deployswquick":
                        item.Visible = Security.IsPortalSuperAdmin() || (GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull") && GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick") && !Settings.EmptyLicense);
                        break;
                }
            }
        }

        /// <summary>
        /// The server-side gate for actions posted back from the menu. It mirrors the permission
        /// flags used by SetMenuSecurity: "reinstall", "clean" and "clone" need manage, "edit",
        /// "metadata" and "uda" need modify, and "delete" needs delete. Every other value,
        /// including the deploy, "clearpxe" and "deletedns" actions, returns true.
        /// </summary>
        private bool IsMenuActionPermitted(string menuValue)
        {
            switch (menuValue)
            {
                case "reinstall":
                case "clean":
                case "clone":
                    return ManagePermission;
                case "edit":
                case "metadata":
                case "uda":
                    return ModifyPermission;
                case "delete":
                    return DeletePermission;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Adds a child item under "remotetools" for each tool the user may view. Class view
        /// permission or admin grants all tools. Otherwise access is checked per tool and per
        /// security group against the view bit. Each item's value is the tool URL followed directly
        /// by "isTab=True" or "isTab=False", and PostBack is off, so clicks are handled on the
        /// client.
        /// </summary>
        private void LoadRemoteTools()
        {
            IList<RemoteToolItem> remoteTools = RemoteTool.GetAll();
            if (remoteTools != null)
            {
                Dictionary<int, string> myAccessGroups = GlobalSettings.UserSecurityGroups();
                var scitem = SystemClass.GetItem("remotetools");
                bool hasClassPermissions = HasClassPermission(scitem.Id, Security.PermissionType.view) || IsSystemAdmin;

                List<RemoteToolItem> validTools = new List<RemoteToolItem>();

                foreach (RemoteToolItem remote in remoteTools)
                {
                    if (!hasClassPermissions)
                    {
                        myAccessGroups = GlobalSettings.UserSecurityGroups();
                        foreach (KeyValuePair<int, string> securityGroup in myAccessGroups)
                        {
                            var permitem = SecurityInstancePermission.GetItem(scitem.Id, remote.Id.ToString(), securityGroup.Key);
                            if (permitem != null && !IsSystemAdmin)
                            {
                                int perms = permitem.Permissions;
                                if ((perms & (int)Security.PermissionType.view) == (int)Security.PermissionType.view)
                                {
                                    validTools.Add(remote);
                                }
                            }
                        }
                    }
                    else
                        validTools.Add(remote);
                }

                RadMenuItem miRemote = RadMenu1.FindItemByValue("remotetools");
                if (miRemote != null)
                {
                    foreach (RemoteToolItem validTool in validTools)
                    {
                        RadMenuItem item = new RadMenuItem(validTool.DisplayName, null);
                        item.Value = validTool.URL + "isTab=" + validTool.IsTab;
                        item.PostBack = false;
                        miRemote.Items.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// Binds the container tree straight to the department items, using their ID as node key
        /// and value and Parent as the parent key. NeedDataSource reads the selected value back as
        /// an integer department id.
        /// </summary>
        private void LoadContainers()
        {
            List<ContainerStructure> containers = new List<ContainerStructure>();

            IList<DepartmentItem> department = Department.GetAll();
            int id = 0;
            foreach (DepartmentItem container in department)
            {
                ContainerStructure newContainer = new ContainerStructure();
                newContainer.ParentID = container.Parent;
                newContainer.ID = id++;
                newContainer.ContainerID = container.Id;
                newContainer.Name = container.Name;
                newContainer.GroupType = "Portal Group";
                containers.Add(newContainer);
            }

            RadDropDownTreeContainers.DataSource = department;
            RadDropDownTreeContainers.DataTextField = "Name";
            RadDropDownTreeContainers.DataValueField = "ID";
            RadDropDownTreeContainers.DataFieldID = "ID";
            RadDropDownTreeContainers.DataFieldParentID = "Parent";

            RadDropDownTreeContainers.DataBind();
        }

		#endregion

		#endregion

        #region Overview

        /// <summary>
        /// Resets every overview label to "N/A".
        /// </summary>
        private void SetDefaultOverview()
        {
            LabelName.Text = "N/A";
            LabelResourceID.Text = "N/A";
            LabelMdtID.Text = "N/A";
            LabelOS.Text = "N/A";
            LabelClientHealthy.Text = "N/A";
            LabelLastPolicyUpdate.Text = "N/A";
            LabelLastDiscoveryUpdate.Text = "N/A";
            LabelDomain.Text = "N/A";
            LabelRegistered.Text = "N/A";
        }

        /// <summary>
        /// Finds the selected computer in the portal list by the ResourceID held in the hidden
        /// field and fills the overview labels. Dates show only when later than 1 January 2000, so
        /// an unset DateTime.MinValue shows "N/A". Without a selection in zoom mode, the first grid
        /// row is selected and its deployments, limited to _deploymentId, are bound, and tab 6
        /// ("deployments" in knownPageTabs) is opened. Otherwise the first tab opens.
        /// </summary>
        private void LoadOverview()
        {
            ComputerItem c = null;
            string selectedResourceID = HiddenFieldSelectedResourceID.Value;
            if (selectedResourceID != string.Empty)
            {
                c = GlobalSettings.PortalComputerList().FirstOrDefault(x => x.ResourceID == selectedResourceID);                
            }

            if (c != null)
            {
                ViewState["FirstGridItemID"] = c.Id.ToString();
                LabelName.Text = !string.IsNullOrEmpty(c.Name) ? c.Name : "N/A";
                LabelResourceID.Text = !string.IsNullOrEmpty(c.ResourceID) ? c.ResourceID : "N/A";
                LabelMdtID.Text = c.MdtID > 0 ? c.MdtID.ToString() : "N/A";
                LabelOS.Text = !string.IsNullOrEmpty(c.OperatingSystem) ? c.OperatingSystem : "N/A";

                if (c.ClientHealthy != null)
                {
                    LabelClientHealthy.Text =  c.ClientHealthy.Value ? "Healthy" : "Unhealthy";
                }
                else
                {
                    LabelClientHealthy.Text = "N/A";
                }

                LabelLastPolicyUpdate.Text = c.LastPolicyUpdate > new DateTime(2000, 1, 1) ? c.LastPolicyUpdate.ToString() : "N/A";
                LabelLastDiscoveryUpdate.Text = c.LastDiscoveryUpdate > new DateTime(2000, 1, 1) ? c.LastDiscoveryUpdate.ToString() : "N/A";
                LabelDomain.Text = !string.IsNullOrEmpty(c.Domain) ? c.Domain : "N/A";
                LabelRegistered.Text = c.CMCreationDate > new DateTime(2000, 1, 1) ? c.CMCreationDate.ToString() : "N/A";
            }
            else
            {
                if (_useDeploymentFilter)
                {
                    // Every row is deselected first so that only the first row remains selected.
                    if (RadGridComputers.Items.Count > 0)
                    {
                        foreach (GridDataItem row in RadGridComputers.Items)
                        {
                            row.Selected = false;
                        }

                        RadGridComputers.Items[0].Selected = true;
                        // An empty cell renders as "&nbsp;", so that text is treated the same as
                        // an empty resource id.
                        if (RadGridComputers.Items[0]["ResourceID"].Text != string.Empty && RadGridComputers.Items[0]["ResourceID"].Text != "&nbsp;")
                        {
                            DeploymentStatus Status = new DeploymentStatus();

                            var appStatus = Status.GetAppDeployments(RadGridComputers.Items[0]["ResourceID"].Text, DeploymentStatus.ResourceType.System, _deploymentId);
                            var classicStatus = Status.GetClassicDeploymentDetails(RadGridComputers.Items[0]["ResourceID"].Text, DeploymentStatus.ResourceType.System, _deploymentId);

                            var collection = GetCombinedDeploymentList(appStatus, classicStatus);

                            RadGridDeployments.DataSource = collection;
                            RadGridDeployments.DataBind();

                            c = GlobalSettings.PortalComputerList().FirstOrDefault(x => x.ResourceID == RadGridComputers.Items[0]["ResourceID"].Text);

                            if (c != null)
                            {
                                HiddenFieldSelectedResourceID.Value = c.ResourceID;

                                ViewState["FirstGridItemID"] = c.Id.ToString();
                                LabelName.Text = !string.IsNullOrEmpty(c.Name) ? c.Name : "N/A";
                                LabelResourceID.Text = !string.IsNullOrEmpty(c.ResourceID) ? c.ResourceID : "N/A";
                                LabelMdtID.Text = c.MdtID > 0 ? c.MdtID.ToString() : "N/A";
                                LabelOS.Text = !string.IsNullOrEmpty(c.OperatingSystem) ? c.OperatingSystem : "N/A";

                                if (c.ClientHealthy != null)
                                {
                                    LabelClientHealthy.Text = c.ClientHealthy.Value ? "Healthy" : "Unhealthy";
                                }
                                else
                                {
                                    LabelClientHealthy.Text = "N/A";
                                }

                                LabelLastPolicyUpdate.Text = c.LastPolicyUpdate > new DateTime(2000, 1, 1) ? c.LastPolicyUpdate.ToString() : "N/A";
                                LabelLastDiscoveryUpdate.Text = c.LastDiscoveryUpdate > new DateTime(2000, 1, 1) ? c.LastDiscoveryUpdate.ToString() : "N/A";
                                LabelDomain.Text = !string.IsNullOrEmpty(c.Domain) ? c.Domain : "N/A";
                                LabelRegistered.Text = c.CMCreationDate > new DateTime(2000, 1, 1) ? c.CMCreationDate.ToString() : "N/A";
                            }
                        }
                    }

                    RadTabStripProperties.SelectedIndex = 6;
                    RadPageView6.Selected = true;
                }
                else
                {
                    RadTabStripProperties.SelectedIndex = 0;
                    RadPageView1.Selected = true;
                }

                SetDefaultOverview();
            }
        }

        #endregion

        #region Dialog

        # region Reinstall

        /// <summary>
        /// Registers a modal, initially hidden dialog with the ID "RadWindowAssignMetaDataRole" in
        /// the master page's window manager, if that manager exists. Page_Load calls this on every
        /// request.
        /// </summary>
        private void SetRadWindowAssignMetaDataRole()
        {
            RadWindowManager RadWindowManager_Global = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");
            if (RadWindowManager_Global != null)
            {
                RadWindow RadWindow_Generic = new RadWindow();
                RadWindow_Generic.ID = "RadWindowAssignMetaDataRole";
                RadWindow_Generic.Title = "Package Variables";
                RadWindow_Generic.Modal = true;
                RadWindow_Generic.Behaviors = WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Reload;
                RadWindow_Generic.EnableShadow = true;
                RadWindow_Generic.EnableTheming = true;
                RadWindow_Generic.ShowContentDuringLoad = false;
                RadWindow_Generic.VisibleOnPageLoad = false;
                RadWindow_Generic.VisibleStatusbar = false;

                // Add the reference to the RadWindowManager:
                RadWindowManager_Global.Windows.Add(RadWindow_Generic);
            }
        }
        #endregion

        #endregion

        #region UI functionality

        # region Toolbar button events

        /// <summary>
        /// "ClearSearch" drops the user search, the cached views and the view choice, flushes this
        /// user's computer cache and rebinds. "Refresh" does the same but keeps the search. The two
        /// export cases set the skip flag, so the export rebind reuses the cached rows, ignore
        /// paging, and hide the first column before exporting. The PDF page is 297 mm wide and 210
        /// mm high.
        /// </summary>
        protected void RadToolBarComputers_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "ClearSearch":
                    RadComboBoxLogins.Text = null;
                    RadComboBoxLogins.ClearSelection();
                    ViewState["udaComputers"] = null;
                    ViewState["allowedComputerViews"] = null;
                    ViewState["currentComputerViewName"] = null;
                    ViewState["currentComputerView"] = null;
                    Caching.FlushComputerCache(Page.User.Identity.Name);
                    allowedComputers = null;
                    RadGridComputers.DataSource = null;
                    RadGridComputers.Rebind();
                    RadGridComputers.MasterTableView.Rebind();
                    break;
                case "CSV":
                    Caching.AddCustom("skipget_computerview", Page.User.Identity.Name, true);
                    RadGridComputers.ExportSettings.IgnorePaging = true;
                    RadGridComputers.ExportSettings.ExportOnlyData = true;
                    RadGridComputers.ExportSettings.Csv.EncloseDataWithQuotes = false;
                    RadGridComputers.ExportSettings.FileName = "Computers (View=" + RadComboBoxViews.Text + ")";
                    RadGridComputers.ExportSettings.OpenInNewWindow = true;
                    RadGridComputers.Columns[0].Visible = false;
                    RadGridComputers.MasterTableView.ExportToCSV();
                    break;
                case "PDF":
                    Caching.AddCustom("skipget_computerview", Page.User.Identity.Name, true);
                    RadGridComputers.ExportSettings.IgnorePaging = true;
                    RadGridComputers.ExportSettings.ExportOnlyData = true;
                    RadGridComputers.ExportSettings.Pdf.AllowPrinting = true;
                    RadGridComputers.ExportSettings.Pdf.Author = "Configuration Manager Portal";
                    RadGridComputers.ExportSettings.Pdf.PageHeight = Unit.Parse("210mm");
                    RadGridComputers.ExportSettings.Pdf.PageWidth = Unit.Parse("297mm");
                    RadGridComputers.ExportSettings.FileName = "Computers (View=" + RadComboBoxViews.Text + ")";
                    RadGridComputers.ExportSettings.OpenInNewWindow = true;
                    RadGridComputers.BorderStyle = BorderStyle.Solid;
                    RadGridComputers.BorderWidth = Unit.Pixel(2);
                    RadGridComputers.BorderColor = Color.Black;

                    RadGridComputers.Columns[0].Visible = false;
                    RadGridComputers.MasterTableView.ExportToPdf();
                    break;
                case "Refresh":
                    ViewState["allowedComputerViews"] = null;
                    ViewState["currentComputerViewName"] = null;
                    ViewState["currentComputerView"] = null;
                    Caching.FlushComputerCache(Page.User.Identity.Name);
					allowedComputers = null;
                    RadGridComputers.Rebind();
                    break;
            }
        }

        /// <summary>
        /// Resolves the target computer from HiddenFieldSelectedResourceID, or else from
        /// HiddenFieldSelectedCMPID as a portal Id, which covers computers without a resource id.
        /// Most branches set "skipget_computerview" first, so the rebind after the action reuses
        /// the cached list. Multi-computer branches call CaptureSelectedComputers, and use
        /// checkedComputers when more than one computer was captured.
        /// </summary>
        protected void RadMenu1_Action(string menuValue, bool allowed)
        {
            List<ComputerItem> selectedComputers;

            ComputerItem computer = null;
            string selectedResourceID = HiddenFieldSelectedResourceID.Value;

            if (selectedResourceID != string.Empty)
            {
                computer = GlobalSettings.PortalComputerList().FirstOrDefault(x => x.ResourceID == selectedResourceID);
            }

            if (computer == null)
            {
                string selectedCMPID = HiddenFieldSelectedCMPID.Value;
                if (!string.IsNullOrEmpty(selectedCMPID))
                {
                    computer = GlobalSettings.PortalComputerList().FirstOrDefault(x => x.Id == int.Parse(selectedCMPID));
                }
            }

            switch (menuValue)
            {
                case "clearpxe":
                    Caching.AddCustom("skipget_computerview", Page.User.Identity.Name, true);
                    

                    if (computer != null)
                    {
                        // The checked rows are captured first. With none or one of them, only the
                        // focused computer is cleared. With more, every checked computer is
                        // cleared.
                        CaptureSelectedComputers();

                        selectedComputers = Caching.GetCustom("SelectedComputers", Page.User.Identity.Name) as List<ComputerItem>;
                        if (selectedComputers == null || selectedComputers.Count <= 1)
                        {
                            ClearPXESingle(computer);
                        }
                        else
                        {
                            if(checkedComputers != null)
                            {
                                ClearPXEMultiple(checkedComputers);
                            }
                        }                          
                    }
                    break;
                case "reinstall":
                    Caching.AddCustom("skipget_computerview", Page.User.Identity.Name, true);

                    // Every selected computer needs a ResourceID. Names of those without one are
                    // joined with ", ", so two names give "computers" in the warning. When all
                    // have one, the checkboxes are cleared and the reinstall window opens: 820 by
                    // 550 when MDT is enabled, otherwise 390 by 350.
                    CaptureSelectedComputers();

                    string noList = string.Empty;
                    selectedComputers = Caching.GetCustom("SelectedComputers", Page.User.Identity.Name) as List<ComputerItem>;
                    if (selectedComputers == null || selectedComputers.Count == 0)
                    {
                        selectedComputers.Add(computer);
                        Caching.AddCustom("SelectedComputers", Page.User.Identity.Name, checkedComputers);
                    }

                    if (selectedComputers.Count > 0)
                    {
                        foreach (ComputerItem row in selectedComputers)
                        {
                            if (row.ResourceID == string.Empty)
                            {
                                if (noList != string.Empty)
                                    noList += ", " + row.Name;
                                else
                                    noList = row.Name;
                            }
                        }

                        if (noList == string.Empty)
                        {
                            ClearSelectedComputers();
                            if (Settings.MDT_Enabled)
                                gui.OpenRadWindow("/pages/osd/reinstall.aspx", 820, 550, "Reinstall", true, WindowBehaviors.Close | WindowBehaviors.Resize | WindowBehaviors.Move, false, "OnClientClose", Page);
                            else
                                gui.OpenRadWindow("/pages/osd/reinstall.aspx", 390, 350, "Reinstall", true, WindowBehaviors.Close | WindowBehaviors.Resize | WindowBehaviors.Move, false, "OnClientClose", Page);
                        }
                        else
                            gui.ShowNotification("The following computer" + (noList.Contains(",") ? "s" : "") + " are not present in Configuration Manager and cannot be reinstalled:" + Environment.NewLine + noList, RadAlertIconType.Warning, Page, null, null);
                    }
                    else
                        gui.ShowNotification("Selected computer cannot be reinstalled due to its configuration. It might be missing in either or both Configuration Manager and MDT.", RadAlertIconType.Warning, Page, null, null);
                    break;
                case "edit":
                    Caching.AddCustom("skipget_computerview", Page.User.Identity.Name, true);

                    // The edit window is 650 high when MDT is enabled and the computer has an
                    // MdtID, and 320 otherwise. The query string passes the portal Id, CMPresent
                    // and Client.
                    int height = Core.Settings.MDT_Enabled && computer.MdtID > 0 ? 650 : 320;
                    gui.OpenRadWindow("/pages/osd/computer_edit.aspx?ID=" + computer.Id.ToString() + "&cmpPresent=" + computer.CMPresent.ToString() + "&isClient=" + computer.Client.ToString(), 550, height, "Edit Computer", true, WindowBehaviors.Close | WindowBehaviors.Resize | WindowBehaviors.Move, false, "", Page);
                    break;
                case "uda":
                    // The user affinity editor receives the resource id, the computer name and the
                    // fixed resourcetype value 5.
                    gui.OpenRadWindow("/pages/uda/uda_edit.aspx?resourceid=" + computer.ResourceID.ToString() + "&name=" + computer.Name + "&resourcetype=5", 650, 540, "Edit User Device Affinity", true, WindowBehaviors.Close | WindowBehaviors.Resize | WindowBehaviors.Move, false, Page);
                    break;
                case "clean":
                    gui.OpenRadWindow("/pages/distribution/clean.aspx?name=" + computer.Name, 1024, 620, "Clear Collection Membership", true, WindowBehaviors.Close | WindowBehaviors.Resize | WindowBehaviors.Move, false, "", Page);
                    break;
                case "clone":
                    gui.OpenRadWindow("/pages/distribution/clone.aspx?name=" + computer.Name, 1024, 680, "Clone Computer", true, WindowBehaviors.Close | WindowBehaviors.Resize | WindowBehaviors.Move, false, "", Page);
                    break;
                case "delete":
                    Caching.AddCustom("skipget_computerview", Page.User.Identity.Name, true);

                    // Deletion runs on background threads. A single delete names its thread as
                    // pipe-separated parts: "DeleteComputer", the user, a new GUID, "Portal" and
                    // "false". Afterwards the code waits 100 ms, flushes the shared computer
                    // cache, clears the grid selection and field, and rebinds.
                    CaptureSelectedComputers();
                    ClearSelectedComputers();

                    selectedComputers = Caching.GetCustom("SelectedComputers", Page.User.Identity.Name) as List<ComputerItem>;
                    if (selectedComputers == null || selectedComputers.Count <= 1)
                    {
                        DeleteComputerThread thread = new DeleteComputerThread(computer);
                        thread.logUser = Page.User.Identity.Name;
                        Thread th = new Thread(thread.DeletePortalComputer);
                        th.Name = "DeleteComputer" + "|" + Page.User.Identity.Name + "|" + Guid.NewGuid().ToString() + "|Portal|false";
                        th.Priority = ThreadPriority.AboveNormal;
                        th.IsBackground = true;
                        th.Start();

                        gui.ShowNotification("The computer is now being deleted, please allow a few minutes before it completes.", RadAlertIconType.OK, Page, null, null);
                    }
                    else
                    {
                        if(checkedComputers != null)
                            DeleteMultiple(checkedComputers);
                    }

                    Thread.Sleep(100);
                    Caching.FlushComputerCache();
                    RadGridComputers.SelectedIndexes.Clear();
					allowedComputers = null;
                    RadGridComputers.Rebind();
                    break;

                case "deletedns":
                    Caching.AddCustom("skipget_computerview", Page.User.Identity.Name, true);

                    CaptureSelectedComputers();
                    ClearSelectedComputers();

                    selectedComputers = Caching.GetCustom("SelectedComputers", Page.User.Identity.Name) as List<ComputerItem>;
                    // Deletes DNS entries by computer name. A single computer reports its own
                    // count. Several computers report a total, for example "3 DNS Records for 2
                    // computer deleted." The computer cache is flushed afterwards.
                    if (selectedComputers == null || selectedComputers.Count <= 1)
                    {
                        int dc = Core.DNS.DeleteDNSEntry(computer.Name, string.Empty);
                        if (dc > 0)
                            gui.ShowNotification(dc.ToString() + " DNS Record" + (dc > 1 ? "s" : "") + " deleted.", RadAlertIconType.OK, Page, null, null);
                        else
                            gui.ShowNotification("No DNS Records found for this computer.", RadAlertIconType.OK, Page, null, null);

                    }
                    else
                    {
                        if (checkedComputers != null)
                        {
                            int count = checkedComputers.Count;
                            int totalcount = 0;
                            foreach (ComputerItem item in checkedComputers)
                            {
                                totalcount += Core.DNS.DeleteDNSEntry(item.Name, string.Empty);
                            }

                            gui.ShowNotification(totalcount.ToString() + " DNS Record" + (totalcount > 1 ? "s" : "") + " for " + count.ToString() + " computer deleted.", RadAlertIconType.OK, Page, null, null);
                        }
                    }

                    Caching.FlushComputerCache();
                    break;

                case "metadata":
                    // Package variables are keyed by resource id, so computers without one get a
                    // warning.
                    if (computer.ResourceID != string.Empty)
                        gui.OpenRadWindow("/Pages/OSD/MetaData.aspx?ID=" + computer.ResourceID, 1280, 800, "Package Variables", true, WindowBehaviors.Close | WindowBehaviors.Resize | WindowBehaviors.Move, false, Page);
                    else
                        gui.ShowNotification("The computer is not present in Configuration Manager and therefore has no variables defined.", RadAlertIconType.Warning, Page, null, null);
                    break;

                case "deploysw":
                case "deployswfull":
                case "deployswquick":
                    // The checked computers, or the focused one when none are captured, are added
                    // to the resource list by Id, Name and the type "Computer". The wizard type
                    // depends on permissions. With both Quick and Full access, the menu value
                    // picks "standard", "quick" or "both". With only one access, a wizardtype is
                    // set only when the action field matches. Otherwise the wizard URL has no
                    // query string.
                    CaptureSelectedComputers();

                    if (ws == null)
                        ws = new Webservice.DistSelection();

                    ws.ClearResourceList();

                    ClearSelectedComputers();

                    selectedComputers = Caching.GetCustom("SelectedComputers", Page.User.Identity.Name) as List<ComputerItem>;
                    if (selectedComputers == null || selectedComputers.Count == 0)
                        selectedComputers.Add(computer);

                    foreach (var item in selectedComputers)
                    {                        
                        ws.AddResource(item.Id, item.Name, "Computer");
                    }

                    bool quick = Core.Security.IsPortalSuperAdmin() || GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick");
                    bool full = Core.Security.IsPortalSuperAdmin() || GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull");

                    string wizardtype = string.Empty;
                    string windowtitle = "Software Deployment";

                    if (quick && full)
                    {
                        if (menuValue == "deployswfull")
                        {
                            wizardtype = "?wizardtype=standard";
                            windowtitle = "Standard Software Deployment";
                        }
                        else if (menuValue == "deployswquick")
                        {
                            wizardtype = "?wizardtype=quick";
                            windowtitle = "Quick Software Deployment";
                        }
                        else
                        {
                            wizardtype = "?wizardtype=both";
                            windowtitle = "Software Deployment";
                        }
                    }
                    else if(quick && action == "create-quick-deployment")
                    {
                        wizardtype = "?wizardtype=quick";
                        windowtitle = "Quick Software Deployment";
                    }
                    else if (full && action == "create-standard-deployment")
                    {
                        wizardtype = "?wizardtype=standard";
                        windowtitle = "Standard Software Deployment";
                    }


                    gui.OpenRadWindow("/pages/distribution/deploywizard.aspx" + wizardtype, 1200, 650, windowtitle, true, WindowBehaviors.Maximize | WindowBehaviors.Move | WindowBehaviors.Close, false, Page);                    

                    // Records in the session that the deploy wizard was opened from the computers
                    // list.
                    Session["fromView"] = "computers";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Splits the comma-separated HiddenFieldSelectedResourceIDs, for example "101,102", and
        /// looks each id up in the portal list. Ids with no match are skipped. The result is stored
        /// in checkedComputers, which the multi-computer branches use in the same request, and in
        /// the per-user "SelectedComputers" cache entry, which replaces the earlier one.
        /// </summary>
        private void CaptureSelectedComputers()
        {
            checkedComputers = new List<ComputerItem>();
            Caching.RemoveCustom("SelectedComputers", Page.User.Identity.Name);

            var list = HiddenFieldSelectedResourceIDs.Value.Split(new char[] { ',' }).ToList();
            foreach (string selectedResourceID in list)
            {
                ComputerItem computer = GlobalSettings.PortalComputerList().FirstOrDefault(x => x.ResourceID == selectedResourceID);
                if(computer != null)
                    checkedComputers.Add(computer);
            }
            
            Caching.AddCustom("SelectedComputers", Page.User.Identity.Name, checkedComputers);
        }

        /// <summary>
        /// Unchecks the server-side checkbox in the "ClientCheckColumn" of every row bound on the
        /// current page.
        /// </summary>
        private void ClearSelectedComputers()
        {
            foreach (GridDataItem item in RadGridComputers.Items)
            {
                CheckBox box = null;

                if (item != null)
                {
                    box = (CheckBox)item["ClientCheckColumn"].Controls[0];
                }

                if (box != null && box.Checked)
                    box.Checked = false;
            }
        }

        /// <summary>
        /// Clears required PXE deployments for one computer. Detection tries the SMBIOS GUID count
        /// first, then the name count. If both find nothing, and the computer's primary site server
        /// differs from the central server, it asks that server over WMI, and any date other than
        /// MinValue counts as found. Clearing covers every central resource id sharing the name,
        /// then every id for that name on the remote primary site. Example: two central ids plus
        /// one remote id give "Cleared 3 required PXE deployments".
        /// </summary>
        private void ClearPXESingle(ComputerItem computer)
        {
            int clearedPxe = 0;

            if (computer != null)
            {
                if (computer.ResourceID != string.Empty)
                {
                    int cnt = 0;

                    // Do we find pxe deployment for this computer on central site
                    if (computer.SMBIOSGUID != string.Empty)
                        cnt = ConfigMgr.Query.GetLastPXEAdvertisementCountByBIOSGUID(computer.SMBIOSGUID);

                    if (cnt == 0 && computer.Name != string.Empty)
                        cnt = ConfigMgr.Query.GetLastPXEAdvertisementCountByName(computer.Name);

                    // No pxe deployment find on central site, so lets look on 2012 remote site
                    if (cnt == 0)
                    {
                        string primarysite = string.Empty;
                        string sitecode = ConfigMgr.Query.GetComputerSiteCode(Int32.Parse(computer.ResourceID));
                        if (sitecode != string.Empty)
                            primarysite = ConfigMgr.Query.GetSiteServer(sitecode);
                        // The server names are compared without regard to case, so the remote
                        // lookup runs only when the computer's site server is a different machine
                        // from Settings.ConfigMgr_Server.
                        if (primarysite != string.Empty && primarysite.ToLower() != Settings.ConfigMgr_Server.ToLower())
                        {
                            Core.Computer remotesite = new Core.Computer(primarysite);
                            DateTime tmpresult = remotesite.WMIGetLastPXEAdvertisement(computer.Name);
                            if (tmpresult != DateTime.MinValue)
                                cnt = 1;
                        }
                    }

                    // Clear pxe deployment metods
                    if (cnt > 0)
                    {
                        // Clear all pxe advs with same name from central site
                        List<int> computerIDs = ConfigMgr.Query.GetMultipleComputerIDByName(computer.Name);
                        foreach (int resID in computerIDs)
                        {
                            int rid = resID;
                            // A resource id of zero or less is logged as an error and not cleared,
                            // and clearing moves on to the next id.
                            if (rid > 0)
                            {
                                Core.Computer cclient = new Core.Computer(Settings.ConfigMgr_Server);

                                Logging.AddNew(LogType.Computer, "Clearing require PXE deployment for '" + computer.Name + "' having Resource ID " + rid.ToString() + " on central site. (" + Settings.ConfigMgr_Server + ").", LogLevel.Information, Page.User.Identity.Name);
                                bool clearcentralsite = cclient.ClearPxeAdvertisement((uint)rid);
                                if (clearcentralsite)
                                {
                                    Logging.AddNew(LogType.Computer, "Successfully cleared required PXE deployment for " + computer.Name + " (" + rid.ToString() + ").", LogLevel.Information, Page.User.Identity.Name);
                                    clearedPxe++;
                                }
                                else
                                    Logging.AddNew(LogType.Computer, "Failed to clear required PXE deployment for " + computer.Name + " (" + rid.ToString() + "). There are no required PXE deployment record for this computer.", LogLevel.Warning, Page.User.Identity.Name);
                            }
                            else
                                Logging.AddNew(LogType.Computer, "Error clearing required PXE deployment for computer " + computer.Name + ". The resourceID for the computer could not be found.", LogLevel.Error, Page.User.Identity.Name);
                        }

                        // Clear all pxe advs with same name from 2012 remote site
                        if (computer.ResourceID != string.Empty)
                        {
                            string primarysite = string.Empty;
                            string sitecode = ConfigMgr.Query.GetComputerSiteCode(Int32.Parse(computer.ResourceID));
                            if (sitecode != string.Empty)
                                primarysite = ConfigMgr.Query.GetSiteServer(sitecode);
                            if (primarysite != string.Empty && primarysite.ToLower() != Settings.ConfigMgr_Server.ToLower())
                            {
                                Core.Computer remotesite = new Core.Computer(primarysite);
                                List<uint> AllResourceIDs = remotesite.WMIGetAllComputerIDs(computer.Name, false);
                                foreach (uint computeridremote in AllResourceIDs)
                                {
                                    Logging.AddNew(LogType.Computer, "Clearing required PXE deployment on the computer '" + computer.Name + "' having Resource ID " + computeridremote.ToString() + " on Site " + sitecode + " (" + primarysite + ").", LogLevel.Information, Page.User.Identity.Name);
                                    bool clearremotesite = remotesite.ClearPxeAdvertisement(computeridremote);
                                    if (clearremotesite)
                                    {
                                        Logging.AddNew(LogType.Computer, "Successfully cleared required PXE deployment for " + computer.Name + " (" + computeridremote.ToString() + ").", LogLevel.Information, Page.User.Identity.Name);
                                        clearedPxe++;
                                    }
                                    else
                                        Logging.AddNew(LogType.Computer, "Failed to clear required PXE deployment for " + computer.Name + " (" + computeridremote.ToString() + "). There are no required PXE deployment records for this computer.", LogLevel.Warning, Page.User.Identity.Name);
                                }
                            }
                            else
                                Logging.AddNew(LogType.Computer, "Site code/server for computer '" + computer.Name + "' could not be evaluated.", LogLevel.Warning, Page.User.Identity.Name);
                        }

                        // clearedPxe counts successful clears on both the central and remote
                        // sites. The plural "s" is added only when more than one was cleared.
                        gui.ShowNotification("Cleared " + clearedPxe.ToString() + " required PXE deployment" + (clearedPxe > 1 ? "s" : "") + " for " + computer.Name + ".", RadAlertIconType.OK, Page, null, null);
                    }
                    else
                        gui.ShowNotification("There are no required PXE deployments to clear. No changes were made.", RadAlertIconType.OK, Page, null, null);
                }
                else
                    gui.ShowNotification("This computer is not present in Configuration Manager, no required PXE deployments to clear. No changes were made.", RadAlertIconType.Warning, Page, null, null);
            }
            else
                gui.ShowNotification("Invalid computer entry. Please select a computer.", RadAlertIconType.Warning, Page, null, null);
        }

        /// <summary>
        /// Runs the same detection and clearing as ClearPXESingle for each computer, but shows only
        /// one summary at the end. clearedComps counts every computer that is not null, including
        /// those without a resource id or with nothing to clear. For example, three computers with
        /// two cleared deployments give "Cleared 2 required PXE deployments on 3 computers."
        /// </summary>
        private void ClearPXEMultiple(List<ComputerItem> computers)
        {
            int clearedPxe = 0;
            int clearedComps = 0;

            foreach (ComputerItem computer in computers)
            {
                if (computer != null)
                {
                    clearedComps++;
                    if (computer.ResourceID != string.Empty)
                    {
                        int cnt = 0;

                        // Do we find pxe deployment for this computer on central site
                        if (computer.SMBIOSGUID != string.Empty)
                            cnt = ConfigMgr.Query.GetLastPXEAdvertisementCountByBIOSGUID(computer.SMBIOSGUID);

                        if (cnt == 0 && computer.Name != string.Empty)
                            cnt = ConfigMgr.Query.GetLastPXEAdvertisementCountByName(computer.Name);

                        // No pxe deployment find on central site, so lets look on 2012 remote site
                        if (cnt == 0)
                        {
                            string primarysite = string.Empty;
                            string sitecode = ConfigMgr.Query.GetComputerSiteCode(Int32.Parse(computer.ResourceID));
                            if (sitecode != string.Empty)
                                primarysite = ConfigMgr.Query.GetSiteServer(sitecode);
                            if (primarysite != string.Empty && primarysite.ToLower() != Settings.ConfigMgr_Server.ToLower())
                            {
                                Core.Computer remotesite = new Core.Computer(primarysite);
                                DateTime tmpresult = remotesite.WMIGetLastPXEAdvertisement(computer.Name);
                                if (tmpresult != DateTime.MinValue)
                                    cnt = 1;
                            }
                        }

                        // Clear pxe deployment metods
                        if (cnt > 0)
                        {
                            // Clear all pxe advs with same name from central site
                            List<int> computerIDs = ConfigMgr.Query.GetMultipleComputerIDByName(computer.Name);
                            foreach (int resID in computerIDs)
                            {
                                int rid = resID;
                                if (rid > 0)
                                {
                                    Core.Computer cclient = new Core.Computer(Settings.ConfigMgr_Server);

                                    Logging.AddNew(LogType.Computer, "Clearing required PXE deployment for '" + computer.Name + "' having Resource ID " + rid.ToString() + " on central site. (" + Settings.ConfigMgr_Server + ").", LogLevel.Information, Page.User.Identity.Name);
                                    bool clearcentralsite = cclient.ClearPxeAdvertisement((uint)rid);
                                    if (clearcentralsite)
                                    {
                                        Logging.AddNew(LogType.Computer, "Successfully cleared required PXE deployment for " + computer.Name + " (" + rid.ToString() + ").", LogLevel.Information, Page.User.Identity.Name);
                                        clearedPxe++;
                                    }
                                    else
                                        Logging.AddNew(LogType.Computer, "Failed to clear required PXE deployment for " + computer.Name + " (" + rid.ToString() + "). There are no required PXE deployment record for this computer.", LogLevel.Warning, Page.User.Identity.Name);
                                }
                                else
                                    Logging.AddNew(LogType.Computer, "Error clearing required PXE deployment for computer " + computer.Name + ". The resourceID for the computer could not be found.", LogLevel.Error, Page.User.Identity.Name);
                            }

                            // Clear all pxe advs with same name from 2012 remote site
                            if (computer.ResourceID != string.Empty)
                            {
                                string primarysite = string.Empty;
                                string sitecode = ConfigMgr.Query.GetComputerSiteCode(Int32.Parse(computer.ResourceID));
                                if (sitecode != string.Empty)
                                    primarysite = ConfigMgr.Query.GetSiteServer(sitecode);
                                if (primarysite != string.Empty && primarysite.ToLower() != Settings.ConfigMgr_Server.ToLower())
                                {
                                    Core.Computer remotesite = new Core.Computer(primarysite);
                                    List<uint> AllResourceIDs = remotesite.WMIGetAllComputerIDs(computer.Name, false);
                                    foreach (uint computeridremote in AllResourceIDs)
                                    {
                                        Logging.AddNew(LogType.Computer, "Clearing required PXE deployment on the computer '" + computer.Name + "' having Resource ID " + computeridremote.ToString() + " on Site " + sitecode + " (" + primarysite + ").", LogLevel.Information, Page.User.Identity.Name);
                                        bool clearremotesite = remotesite.ClearPxeAdvertisement(computeridremote);
                                        if (clearremotesite)
                                        {
                                            Logging.AddNew(LogType.Computer, "Successfully cleared required PXE deployment for " + computer.Name + " (" + computeridremote.ToString() + ").", LogLevel.Information, Page.User.Identity.Name);
                                            clearedPxe++;
                                        }
                                        else
                                            Logging.AddNew(LogType.Computer, "Failed to clear required PXE deployment for " + computer.Name + " (" + computeridremote.ToString() + "). There are no required PXE deployment record for this computer.", LogLevel.Warning, Page.User.Identity.Name);
                                    }
                                }
                                else
                                    Logging.AddNew(LogType.Computer, "Site code/server for computer '" + computer.Name + "' could not be evaluated.", LogLevel.Warning, Page.User.Identity.Name);
                            }
                        }
                    }
                }
            }

            gui.ShowNotification("Cleared " + clearedPxe.ToString() + " required PXE deployment" + (clearedPxe > 1 ? "s" : "") + " on " + clearedComps.ToString() + " computer" + (clearedComps > 1 ? "s" : "") + ".", RadAlertIconType.OK, Page, null, null);
        }

        /// <summary>
        /// Starts one background delete thread per computer that still exists in the portal
        /// database (GetItem is not null). Threads are named like the single delete. The
        /// notification uses the count of the list passed in, so computers skipped here are still
        /// counted.
        /// </summary>
        private void DeleteMultiple(List<ComputerItem> computers)
        {
            foreach (ComputerItem computer in computers)
            {
                if (computer != null)
                {
                    var localComp = Core.DAL.Computer.GetItem(computer.Id);
                    if (localComp != null)
                    {
                        DeleteComputerThread thread = new DeleteComputerThread(computer);
                        thread.logUser = Page.User.Identity.Name;
                        Thread th = new Thread(thread.DeletePortalComputer);
                        th.Name = "DeleteComputer" + "|" + Page.User.Identity.Name + "|" + Guid.NewGuid().ToString() + "|Portal|false";
                        th.Priority = ThreadPriority.AboveNormal;
                        th.IsBackground = true;
                        th.Start();
                    }
                }
            }

            gui.ShowNotification("Deleted " + computers.Count.ToString() + "  computer" + (computers.Count > 1 ? "s" : "") + ". Please allow a few minutes before it completes.", RadAlertIconType.OK, Page, null, null);
        }

        #endregion

        #endregion

        #region Tab events

        /// <summary>
        /// The grid is bound again from the per-user cached list first, so the rows stay the same
        /// while a tab changes. The selected computer is found by ResourceID, and the tab's Value
        /// picks which details to load. These values ("overview", "osdready", "cm" and so on)
        /// differ from the tab titles CheckQueryString matches, which select tabs by position.
        /// </summary>
        protected void RadTabStripProperties_TabClick(object sender, RadTabStripEventArgs e)
        {
            RadGridComputers.DataSource = (IList<ComputerItem>)Caching.GetCustom("allowedComputer", Page.User.Identity.Name);
            RadGridComputers.Rebind();

            ComputerItem c = null;
            string selectedResourceID = HiddenFieldSelectedResourceID.Value;
            if (selectedResourceID != string.Empty)
                c = GlobalSettings.PortalComputerList().FirstOrDefault(x => x.ResourceID == selectedResourceID);

            if (c != null)
            {
                switch (e.Tab.Value)
                {
                    case "overview":
                        ViewState["FirstGridItemID"] = c.Id.ToString();
                        LabelName.Text = !string.IsNullOrEmpty(c.Name) ? c.Name : "N/A";
                        LabelResourceID.Text = !string.IsNullOrEmpty(c.ResourceID) ? c.ResourceID : "N/A";
                        LabelMdtID.Text = c.MdtID > 0 ? c.MdtID.ToString() : "N/A";
                        LabelOS.Text = !string.IsNullOrEmpty(c.OperatingSystem) ? c.OperatingSystem : "N/A";
                        if (c.ClientHealthy != null)
                        {
                            LabelClientHealthy.Text = c.ClientHealthy.Value ? "Healthy" : "Unhealthy";
                        }
                        else
                        {
                            LabelClientHealthy.Text = "N/A";
                        }

                        LabelLastPolicyUpdate.Text = c.LastPolicyUpdate > new DateTime(2000, 1, 1) ? c.LastPolicyUpdate.ToString() : "N/A";
                        LabelLastDiscoveryUpdate.Text = c.LastDiscoveryUpdate > new DateTime(2000, 1, 1) ? c.LastDiscoveryUpdate.ToString() : "N/A";
                        LabelDomain.Text = !string.IsNullOrEmpty(c.Domain) ? c.Domain : "N/A";
                        LabelRegistered.Text = c.CMCreationDate > new DateTime(2000, 1, 1) ? c.CMCreationDate.ToString() : "N/A";
                        break;

                    case "osdready":
                        // GetOSDReadiness also fills advTooltip and advTooltipColor, which the
                        // ItemDataBound handler of RadGridOSDReady reads while this DataBind runs.
                        RadGridOSDReady.DataSource = GetOSDReadiness(c);
                        RadGridOSDReady.DataBind();
                        break;

                    case "mdt":
                        RadGridMDT.DataSource = GetMdtProperties(c.MdtID.ToString());
                        // Rebind raises RadGridMDT_NeedDataSource. When MDT is enabled, that
                        // handler sets the same property list again from the selected computer.
                        RadGridMDT.Rebind();
                        break;

                    case "cm":
                        if (!string.IsNullOrEmpty(c.ResourceID))
                        {
                            RadGridCM.DataSource = GetCMProperties(c.ResourceID, c.Name, c.SMBIOSGUID, c.CMUniqueIdentifier);
                        }
                        else
                        {
                            // An empty array binds an empty grid when the computer has no resource
                            // id.
                            RadGridCM.DataSource = new string[0];
                        }
                        RadGridCM.DataBind();
                        break;

                    case "primusers":
                        // Builds one row per user with affinity to this computer. The row holds
                        // the user's name, the user's full name, the computer name and the
                        // affinity type text returned for that user.
                        UserDeviceAffinity uda = new UserDeviceAffinity(Settings.ConfigMgr_Server);
                        Dictionary<UserItem, string> allusers = uda.GetLinkedUsersWithAffinityTypes(c.ResourceID);

                        List<UDAList> ulist = new List<UDAList>();

                        foreach (KeyValuePair<UserItem, string> u in allusers)
                        {
                            UDAList l = new UDAList();
                            l.UserName = u.Key.Name;
                            l.UserDisplayName = u.Key.FullName;
                            l.DeviceName = c.Name;
                            l.RelationType = u.Value;
                            ulist.Add(l);
                        }

                        RadGridPrimUsers.DataSource = ulist;
                        RadGridPrimUsers.DataBind();
                        break;

                    case "mdtroles":
                        if (c.MdtID > 0)
                        {
                            RadGridMDTRoles.DataSource = GetComputerMDTRoles(c.MdtID.ToString());
                            RadGridMDTRoles.DataBind();
                        }
                        break;

                    case "software":
                        if (!string.IsNullOrEmpty(c.Name))
                        {
                            RadGridAssigned.DataSource = ConfigMgr.Query.GetSoftwareDeploymentsForMachine(c.Name);
                            RadGridAssigned.DataBind();
                        }
                        break;

                    case "addremove":
                        if (!string.IsNullOrEmpty(c.ResourceID))
                        {
                            RadGridAddRemove.DataSource = ConfigMgr.Query.GetInstalledSoftware(Int32.Parse(c.ResourceID));
                            RadGridAddRemove.DataBind();
                        }
                        break;
                    case "deployments":
                        if (!string.IsNullOrEmpty(c.ResourceID))
                        {
                            DeploymentStatus Status = new DeploymentStatus();

                            // In zoom mode the deployment list is limited to _deploymentId.
                            // Otherwise null is passed, so every deployment for the computer is
                            // listed.
                            if (_useDeploymentFilter)
                            {
                                var appStatus = Status.GetAppDeployments(c.ResourceID, DeploymentStatus.ResourceType.System, _deploymentId);
                                var classicStatus = Status.GetClassicDeploymentDetails(c.ResourceID, DeploymentStatus.ResourceType.System, _deploymentId);

                                var collection = GetCombinedDeploymentList(appStatus, classicStatus);

                                RadGridDeployments.DataSource = collection;
                                RadGridDeployments.DataBind();
                            }
                            else
                            {
                                var appStatus = Status.GetAppDeployments(c.ResourceID, DeploymentStatus.ResourceType.System, null);
                                var classicStatus = Status.GetClassicDeploymentDetails(c.ResourceID, DeploymentStatus.ResourceType.System, null);

                                var collection = GetCombinedDeploymentList(appStatus, classicStatus);

                                RadGridDeployments.DataSource = collection;
                                RadGridDeployments.DataBind();
                            }
                        }
                        break;
                }
            }
        }

        #endregion

        #region Computer Details Data

        /// <summary>
        /// Turns each row of the MDT computer properties into key/value pairs for the editable
        /// grid. The name is stored under "OSDComputerName" when that column's value is not null,
        /// otherwise under "ComputerName". "ID" holds the id passed in. RadGridMDT_ItemDataBound
        /// hides the edit button for the "ID" and "ComputerName" keys.
        /// </summary>
        private Dictionary<string, string> GetMdtProperties(string mdtID)
        {
            Dictionary<string, string> resultTable = new Dictionary<string, string>();
            DataTable dt = MDT.Query.GetComputerProperties(Int32.Parse(mdtID));

            foreach (DataRow row in dt.Rows)
            {
                if (row["OSDComputerName"] != null)
                    resultTable.Add("OSDComputerName", row["OSDComputerName"].ToString());
                else
                    resultTable.Add("ComputerName", row["ComputerName"] != null ? row["ComputerName"].ToString() : "N/A");

                resultTable.Add("ID", mdtID);
                resultTable.Add("UUID", row["UUID"] != null? row["UUID"].ToString() : "N/A");
                resultTable.Add("SerialNumber", row["SerialNumber"] != null ? row["SerialNumber"].ToString() : "N/A");
                resultTable.Add("MacAddress", row["MacAddress"] != null ? row["MacAddress"].ToString() : "N/A");
                resultTable.Add("JoinDomain", row["JoinDomain"] != null ? row["JoinDomain"].ToString() : "N/A");
                resultTable.Add("MachineObjectOU", row["MachineObjectOU"] != null ? row["MachineObjectOU"].ToString() : "N/A");
            }

            return resultTable;
        }

        /// <summary>
        /// Gathers details for the "cm" tab. The last PXE advertisement is looked up by BIOS GUID
        /// when a GUID exists and GlobalSettings.IsConfigMgr2012Plus() is true, and by name
        /// otherwise. MinValue shows "No advertisements", and a failure shows "&lt;unable to
        /// retrieve status&gt;". It then lists the OSD collections that hold deployments for this
        /// resource, followed by gateway, SMS ids and site codes.
        /// </summary>
        private Dictionary<string, string> GetCMProperties(string resourceID, string computerName, string biosguid, string smsID)
        {
            Dictionary<string, string> resultTable = new Dictionary<string, string>();

            try
            {
                DateTime pximad;

                if (biosguid != string.Empty && GlobalSettings.IsConfigMgr2012Plus())
                    pximad = ConfigMgr.Query.GetLastPXEAdvertisementByBIOSGUID(biosguid);
                else
                    pximad = ConfigMgr.Query.GetLastPXEAdvertisementByName(computerName);

                if (pximad > DateTime.MinValue)
                    resultTable.Add("PXE Advertisement", pximad.ToString());
                else
                    resultTable.Add("PXE Advertisement", "No advertisements");
            }
            catch (Exception)
            {
                resultTable.Add("PXE Advertisement", "<unable to retrieve status>");
            }

            // Retrieve the collection where the computer is a member of
            List<string> colid = new List<string>();
            Deployment tmpClient = new Deployment(LogType.Distribution);
            try
            {
                // Get collections with osd task sequence for this computer
                Dictionary<string, string> allosdcollections = OSDCollections();
                foreach (KeyValuePair<string, string> col in allosdcollections)
                {
                    // Each OSD collection is queried for this resource's deployments with the
                    // fixed type argument 4. A collection name is added once, whatever the number
                    // of deployments it holds.
                    IList<string> depitems = tmpClient.GetResourceDeployments(resourceID, col.Key, 4);
                    if (depitems.Count > 0)
                    {
                        if (!colid.Contains(col.Value))
                            colid.Add(col.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Distribution, "Failed to get OSD Collections. Exception: " + ex.Message + (ex.InnerException != null ? ", InnerException: " + ex.InnerException.Message : ""), LogLevel.Debug);
            }


            resultTable.Add("OSD Collections", string.Join(",", colid.ToArray()));

            string ipaddress = ConfigMgr.Query.GetDefaultGateway(resourceID);
            resultTable.Add("Default Gateway", ipaddress);

            resultTable.Add("SMSID", smsID);
            string previousprimary = ConfigMgr.Query.GetLastSMSID(resourceID);
            resultTable.Add("Previous SMSID", previousprimary);

            // Get site code for this computer
            string mysitecodes = string.Empty;
            // Site codes are joined with ";" and the trailing separator is removed. For example,
            // rows "P01" and "P02" give "P01;P02".
            DataTable sitecodes = ConfigMgr.Query.GetComputerSiteCodes(Int32.Parse(resourceID));
            foreach (DataRow sitecode in sitecodes.Rows)
            {
                mysitecodes += sitecode["SiteCodes"].ToString() + ";";
            }
            if (mysitecodes.EndsWith(";"))
                mysitecodes = mysitecodes.Substring(0, mysitecodes.Length - 1);

            resultTable.Add("Site Code", mysitecodes);

            return resultTable;
        }

        /// <summary>
        /// Returns the Role column of every MDT role row for the computer, in row order.
        /// </summary>
        private List<string> GetComputerMDTRoles(string mdtID)
        {
            List<string> roles = new List<string>();
            DataTable dt = MDT.Query.GetRolesByComputer(Int32.Parse(mdtID));

            foreach (DataRow row in dt.Rows)
            {
                roles.Add(row["Role"].ToString());
            }

            return roles;
        }

        /// <summary>
        /// Retrieve all Operating System Deployment Task sequence master collections
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> OSDCollections()
        {
            // Rows are grouped by CollectionID and only the first row of each group is kept. Each
            // collection therefore appears once, so the Add below never meets the same key twice.
            // With Settings.ConfigMgr_UseRBAC, a collection is kept only when its CollID is in
            // GlobalSettings.RBACCollections().
            Dictionary<string, string> collections = new Dictionary<string, string>();

            var collectionMembers =
                from r in ConfigMgr.Query.GetCollectionsWithOSDTS().AsEnumerable()
                group r by r.Field<string>("CollectionID") into g
                select g.First();

            foreach (var col in collectionMembers)
            {
                if (Settings.ConfigMgr_UseRBAC)
                {
                    // Validate only for master osd collections
                    if (GlobalSettings.RBACCollections().Contains(col.Field<int>("CollID")))
                        collections.Add(col.Field<string>("CollectionID"), col.Field<string>("CollectionName"));
                }
                else
                    collections.Add(col.Field<string>("CollectionID"), col.Field<string>("CollectionName"));
            }

            return collections;
        }

        /// <summary>
        /// Builds the OSD readiness table and sets the advTooltip findings. Each check writes its
        /// own row, and most checks have their own try block, so one failure records "&lt;unable to
        /// retrieve data&gt;" and the rest still run. Anything escaping the outer try stops the
        /// method and leaves its message in OSDReadinessLoadFailed. The "OSD Ready" row holds "N/A"
        /// until RadGridOSDReady_ItemDataBound replaces it.
        /// </summary>
        private Dictionary<string, string> GetOSDReadiness(ComputerItem computerItem)
        {
            OSDReadinessLoadFailed = string.Empty;
            Dictionary<string, string> resultTable = new Dictionary<string, string>();
            try
            {
                resultTable.Add("OSD Ready", "N/A");

                // Add remote site section
                bool remotesite = false;

                string mysitecode = string.Empty;
                string csitecode = computerItem.SiteCode;

                DataTable dt = ConfigMgr.Query.GetCentralSite();
                // The loop keeps the site code of the last returned row. The computer counts as
                // being on a remote site when its own site code is non-empty and differs from that
                // value. Example: central "CEN" and computer "P01" mean remote.
                foreach (DataRow site in dt.Rows)
                {
                    mysitecode = site["SiteCode"].ToString();
                }
                if (mysitecode != csitecode && csitecode != string.Empty)
                    remotesite = true;


                // Get Primary Server Name
                string primarysite = ConfigMgr.Query.GetSiteServer(computerItem.SiteCode);
                List<string> colCS = new List<string>();
                List<string> colPS = new List<string>();
                List<string> advpackagesCS = new List<string>();

                Deployment tmpClient = new Deployment(LogType.Distribution);
                Deployment primaryClient = new Deployment(primarysite);
                try
                {
                    // Get collections with osd task sequence for this computer
                    Dictionary<string, string> allosdcollections = OSDCollections();
                    foreach (KeyValuePair<string, string> col in allosdcollections)
                    {
                        IList<string> depitems = tmpClient.GetResourceDeployments(computerItem.ResourceID, col.Key, 4);
                        if (depitems.Count > 0)
                        {
                            // For every deployment in an OSD collection, the task sequence values
                            // are added to both colCS and advpackagesCS, each value once. The two
                            // lists therefore end with the same contents.
                            foreach (string item in depitems)
                            {
                                Dictionary<string, string> tsid = tmpClient.GetTaskSequenceByDeploymentID(item);
                                foreach (KeyValuePair<string, string> osdItem in tsid)
                                {
                                    if (!colCS.Contains(osdItem.Value))
                                        colCS.Add(osdItem.Value);

                                    if (!advpackagesCS.Contains(osdItem.Value))
                                        advpackagesCS.Add(osdItem.Value);
                                }
                            }
                        }

                        // The same on the computer's primary site
                        if (remotesite)
                        {
                            // On a remote site the same collection and deployment lookup is
                            // repeated against the primary site server, filling colPS.
                            foreach (string item in primaryClient.GetResourceDeployments(computerItem.ResourceID, col.Key, 4))
                            {
                                foreach (KeyValuePair<string, string> osdItem in primaryClient.GetTaskSequenceByDeploymentID(item))
                                {
                                    if (!colPS.Contains(osdItem.Value))
                                        colPS.Add(osdItem.Value);
                                }
                            }
                        }
                    }
                }
                
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Distribution, "Error. Required OS deployment on central site . " + ex.Message + (ex.InnerException != null ? ", InnerException: " + ex.InnerException.Message : ""), LogLevel.Debug);
                }

                advTooltip = string.Empty;
                advTooltipColor = System.Drawing.Color.Black;

                // The findings are ranked as follows. No central deployment is red, and more than
                // one is red. With exactly one, a remote site with none yet on the primary is
                // orange, and differing joined lists are red. Example: colCS "A" and colPS "A" add
                // nothing, so the row reads "Ready".
                if (colCS.Count == 0)
                {
                    advTooltip = "No required OS deployment present, reinstall to select OS.";
                    advTooltipColor = System.Drawing.Color.Red;
                }
                else if (colCS.Count > 1)
                {
                    advTooltip = "Multiple required OS deployments are not allowed.";
                    advTooltipColor = System.Drawing.Color.Red;
                }
                else
                {
                    if (remotesite && colPS.Count == 0)
                    {
                        advTooltip = "Required OS deployments are not yet replicated to primary site.";
                        advTooltipColor = System.Drawing.Color.Orange;
                    }
                    else if (remotesite && advpackagesCS.Count > 0)
                    {
                        if (string.Join(",", colCS) != string.Join(",", colPS))
                        {
                            advTooltip = "Required OS deployment on central site and primary site does not match.";
                            advTooltipColor = System.Drawing.Color.Red;
                        }
                    }
                }

                // A local site gets a single "OSD Deployments" row. A remote site gets separate
                // central and primary rows.
                if (!remotesite)
                    resultTable.Add("OSD Deployments", string.Join(",", advpackagesCS.ToArray()));

                if (remotesite)
                    resultTable.Add("OSD Deployments (Central Site)", string.Join(",", colCS.ToArray()));

                if (remotesite)
                    resultTable.Add("OSD Deployments (Primary Site)", string.Join(",", colPS.ToArray()));



                // Retrieve pxe advertisements, build a string with all advertisements
                DateTime pAds = DateTime.MinValue;
                try
                {
                    if (!string.IsNullOrEmpty(computerItem.SMBIOSGUID) && GlobalSettings.IsConfigMgr2012Plus())
                        pAds = ConfigMgr.Query.GetLastPXEAdvertisementByBIOSGUID(computerItem.SMBIOSGUID);

                    // Falls back to a lookup by name when the GUID lookup found nothing or no GUID
                    // is known. The primary site is queried over WMI only if both still found
                    // nothing.
                    if (pAds == DateTime.MinValue || computerItem.SMBIOSGUID == string.Empty)
                        pAds = ConfigMgr.Query.GetLastPXEAdvertisementByName(computerItem.Name);

                    if (remotesite && pAds == DateTime.MinValue)
                    {
                        Core.Computer primarytest = new Core.Computer(primarysite);
                        pAds = primarytest.WMIGetLastPXEAdvertisement(computerItem.Name);
                    }

                    // A found PXE deployment appends its line to any earlier finding and sets the
                    // color to orange, even over a red finding. The row then reads "In Progress".
                    // For example, a "multiple deployments" finding plus a PXE date shows "In
                    // Progress" with both lines in the tooltip.
                    if (pAds > DateTime.MinValue)
                    {
                        resultTable.Add("PXE Deployments", pAds.ToString());
                        string adv = "A PXE deployment from " + pAds.ToString() + " exists, clear PXE before reinstalling.";
                        if (advTooltip != string.Empty)
                            advTooltip += Environment.NewLine + adv;
                        else
                            advTooltip = adv;

                        advTooltipColor = System.Drawing.Color.Orange;
                    }
                    else
                        resultTable.Add("PXE Deployments", "No deployments");
                }
                catch (Exception ex)
                {
                    resultTable.Add("PXE Advertisement", "<unable to retrieve data>");
                    Logging.AddNew(LogType.Distribution, "Error getting PXE deployment. " + ex.Message + (ex.InnerException != null ? ", InnerException: " + ex.InnerException.Message : ""), LogLevel.Debug);
                }


                // Add Computer Object Section
                List<string> macAddressToolkitDatabase = new List<string>();
                List<string> macAddressToolkitRemoteSite = new List<string>();

                Core.Computer computerLocalSite = null;
                Core.Computer computerRemoteSite = null;
                try
                {
                    computerLocalSite = new Core.Computer(Settings.ConfigMgr_Server);
                    // MAC addresses are read over WMI from the central server and, for remote
                    // computers, also from the primary site, with MDT's MAC listed as well when
                    // MDT is enabled. These lists are reused below for the MAC duplicate check.
                    macAddressToolkitDatabase = computerLocalSite.WMIGetComputerMACAddresses(computerItem.Name);

                    if (remotesite)
                    {
                        computerRemoteSite = new Core.Computer(primarysite);
                        macAddressToolkitRemoteSite = computerRemoteSite.WMIGetComputerMACAddresses(computerItem.Name);

                        string mac = string.Empty;
                        if (macAddressToolkitDatabase.Count > 0)
                            mac = string.Join(",", macAddressToolkitDatabase.ToArray());
                        resultTable.Add("MAC Addresses (Central Site)", mac);

                        string macpri = string.Empty;
                        if (macAddressToolkitRemoteSite.Count > 0)
                            macpri = string.Join(",", macAddressToolkitRemoteSite.ToArray());
                        resultTable.Add("MAC Addresses (Primary Site)", macpri);

                        if (Settings.MDT_Enabled)
                            resultTable.Add("MAC Addresses (MDT)", MDT.Query.GetMACAddress(computerItem.MdtID));
                    }
                    else
                    {
                        string mac = string.Empty;
                        if (macAddressToolkitDatabase.Count > 0)
                            mac = string.Join(",", macAddressToolkitDatabase.ToArray());
                        resultTable.Add("MAC Addresses", mac);
                    }
                }
                catch (Exception ex)
                {
                    resultTable.Add("MAC Addresses", "<unable to retrieve data>");
                    Logging.AddNew(LogType.Distribution, "Error getting MAC Addresses. " + ex.Message + (ex.InnerException != null ? ", InnerException: " + ex.InnerException.Message : ""), LogLevel.Debug);
                }

                try
                {
                    if (remotesite)
                    {
                        // A remote computer shows the BIOS GUID as seen by both the central and
                        // the primary site. A local computer shows only the central value.
                        string biosguidlocal = computerLocalSite.WMIGetComputerBIOSGUID(computerItem.Name);
                        string biosguidremote = computerRemoteSite.WMIGetComputerBIOSGUID(computerItem.Name);
                        resultTable.Add("BIOS GUID (Central Site)", string.Join(",", new string[] { biosguidlocal }));
                        resultTable.Add("BIOS GUID (Primary Site)", string.Join(",", new string[] { biosguidremote }));
                    }
                    else
                        resultTable.Add("BIOS GUID (ConfigMgr)", string.Join(",", new string[] { computerLocalSite.WMIGetComputerBIOSGUID(computerItem.Name) }));
                }
                catch (Exception ex)
                {
                    resultTable.Add("BIOS GUID (ConfigMgr)", "<unable to retrieve data");
                    Logging.AddNew(LogType.Distribution, "Error getting BIOS GUID (ConfigMgr). " + ex.Message + (ex.InnerException != null ? ", InnerException: " + ex.InnerException.Message : ""), LogLevel.Debug);
                }

                if (Settings.MDT_Enabled)
                {
                    try
                    {
                        resultTable.Add("BIOS GUID (MDT)", MDT.Query.GetUUID(computerItem.MdtID));
                    }
                    catch (Exception ex)
                    {
                        resultTable.Add("BIOS GUID (MDT)", "<unable to retrieve data>");
                        Logging.AddNew(LogType.Distribution, "Error getting BIOS GUID (MDT). " + ex.Message + (ex.InnerException != null ? ", InnerException: " + ex.InnerException.Message : ""), LogLevel.Debug);
                    }
                }

                try
                {
                    // Check for name duplicates
                    IList<ComputerItem> computers = Core.DAL.Computer.GetByField((ComputerItem.Field.Name), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, computerItem.Name);
                    List<string> collNames = new List<string>();
                    foreach (ComputerItem item in computers)
                    {
                        if (item.ResourceID != string.Empty && item.ResourceID.ToLower() != computerItem.ResourceID.ToLower())
                        {
                            if (!collNames.Contains(item.ResourceID))
                                collNames.Add(item.ResourceID);
                        }
                    }
                    resultTable.Add("Name duplicates (ConfigMgr)", string.Join(",", collNames.ToArray()));
                }
                catch (Exception ex)
                {
                    resultTable.Add("Name duplicates (ConfigMgr)", "<unable to retrieve data>");
                    Logging.AddNew(LogType.Distribution, "Error getting Name duplicates (ConfigMgr). " + ex.Message + (ex.InnerException != null ? ", InnerException: " + ex.InnerException.Message : ""), LogLevel.Debug);
                }

                // Check for mac and biosguid duplicates
                List<string> colMDT = new List<string>();
                IList<string> macsMDT = new List<string>();
                List<string> collCMMac = new List<string>();
                try
                {
                    // Check for mac duplicates against remote 2012 site
                    foreach (string mac in macAddressToolkitDatabase)
                    {
                        // Each MAC address is looked up to find the computer name that owns it.
                        // Names other than this computer, compared without case, are collected
                        // once across the central and primary sites.
                        string computername = computerLocalSite.WMIComputerNameByMACAddress(mac);
                        if (computername != string.Empty && computername.ToLower() != computerItem.Name.ToLower())
                        {
                            if (!collCMMac.Contains(computername))
                                collCMMac.Add(computername);
                        }
                    }

                    if (remotesite)
                    {
                        foreach (string mac in macAddressToolkitRemoteSite)
                        {
                            string computername = computerRemoteSite.WMIComputerNameByMACAddress(mac);
                            if (computername != string.Empty && computername.ToLower() != computerItem.Name.ToLower())
                            {
                                if (!collCMMac.Contains(computername))
                                    collCMMac.Add(computername);
                            }
                        }
                    }

                    resultTable.Add("MAC duplicates (ConfigMgr)", string.Join(",", collCMMac.ToArray()));

                    if (Settings.MDT_Enabled)
                    {
                        // MDT's own MAC lookup lists other computers sharing the MDT MAC address,
                        // each name once. It is skipped when MDT is disabled.
                        macsMDT = MDT.Query.GetComputersByMACAddress(computerItem.MDTMacaddress);
                        foreach (string comp in macsMDT)
                        {
                            if (comp.ToLower() != computerItem.Name.ToLower())
                            {
                                if (!colMDT.Contains(comp))
                                    colMDT.Add(comp);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    resultTable.Add("MAC duplicates (ConfigMgr)", "<unable to retrieve data>");
                    Logging.AddNew(LogType.Distribution, "Error getting MAC duplicates (ConfigMgr). " + ex.Message + (ex.InnerException != null ? ", InnerException: " + ex.InnerException.Message : ""), LogLevel.Debug);
                }

                if (Settings.MDT_Enabled)
                {
                    try
                    {
                        resultTable.Add("MAC duplicates (MDT)", string.Join(",", colMDT.ToArray()));
                    }
                    catch (Exception ex)
                    {
                        resultTable.Add("MAC duplicates (MDT)", "<unable to retrieve data>");
                        Logging.AddNew(LogType.Distribution, "Error getting MAC duplicates (MDT). " + ex.Message + (ex.InnerException != null ? ", InnerException: " + ex.InnerException.Message : ""), LogLevel.Debug);
                    }
                }

                try
                {
                    // The list is emptied before it is reused for BIOS GUID duplicates, so names
                    // found by the MAC check do not carry over.
                    collCMMac = new List<string>();

                    // Check for duplicates against remote 2012 site
                    var temp = computerLocalSite.WMIComputerNamesBySMBIOSGUID(computerItem.SMBIOSGUID, true);
                    foreach (var biosguid in temp)
                    {
                        if (biosguid != string.Empty && biosguid.ToLower() != computerItem.Name.ToLower())
                        {
                            if (!collCMMac.Contains(biosguid))
                                collCMMac.Add(biosguid);
                        }
                    }

                    if (remotesite)
                    {
                        temp = computerRemoteSite.WMIComputerNamesBySMBIOSGUID(computerItem.SMBIOSGUID, true);
                        foreach (var biosguid in temp)
                        {
                            if (biosguid != string.Empty && biosguid.ToLower() != computerItem.Name.ToLower())
                            {
                                if (!collCMMac.Contains(biosguid))
                                    collCMMac.Add(biosguid);
                            }
                        }
                    }

                    resultTable.Add("BIOS GUID duplicates (ConfigMgr)", string.Join(",", collCMMac.ToArray()));
                }
                catch (Exception ex)
                {
                    resultTable.Add("BIOS GUID duplicates (ConfigMgr)", "<unable to retrieve data>");
                    Logging.AddNew(LogType.Distribution, "Error getting BIOS GUID duplicates (ConfigMgr). " + ex.Message + (ex.InnerException != null ? ", InnerException: " + ex.InnerException.Message : ""), LogLevel.Debug);
                }

                if (Settings.MDT_Enabled)
                {
                    try
                    {
                        // The MDT lookup by MDT SMBIOS GUID lists other computer names that share
                        // the GUID, excluding this computer's own name without regard to case.
                        macsMDT = MDT.Query.GetComputersBySMBIOSGUID(computerItem.MDTSMBIOSGUID);
                        List<string> colBios = new List<string>();
                        foreach (string bios in macsMDT)
                        {
                            if (bios.ToLower() != computerItem.Name.ToLower())
                            {
                                if (!colBios.Contains(bios))
                                    colBios.Add(bios);
                            }
                        }

                        resultTable.Add("BIOS GUID duplicates (MDT)", string.Join(",", colBios.ToArray()));
                    }
                    catch (Exception ex)
                    {
                        resultTable.Add("BIOS GUID duplicates (MDT)", "<unable to retrieve data>");
                        Logging.AddNew(LogType.Distribution, "Error getting BIOS GUID duplicates (MDT). " + ex.Message + (ex.InnerException != null ? ", InnerException: " + ex.InnerException.Message : ""), LogLevel.Debug);
                    }
                }
            }
            catch (Exception ex)
            {
                OSDReadinessLoadFailed = ex.Message;
            }
            return resultTable;
        }
        #endregion

        #region Combobox events

        /// <summary>
        /// Clearing the stored view name and object makes LoadCurrentView take the combo's new
        /// selection instead of reselecting the old name. It also forces the view filter to reload,
        /// since the cached filter is reused only when the names match. The new choice is saved
        /// through ComputerView, so the first load of a later visit selects it again.
        /// </summary>
        protected void RadComboBoxViews_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            SetComboboxWidth((RadComboBox)sender);

            ViewState["currentComputerViewName"] = null;
            ViewState["currentComputerView"] = null;

            LoadCurrentView();

            ComputerView.SetComputerView(ViewState["currentComputerView"] as ComputerViewItem);
            ComputerView.SetComputerViewName(RadComboBoxViews.SelectedItem.Text);
        }

        /// <summary>
        /// Sizes the combo from the measured text width. The width is text + 20, capped at 300 when
        /// the text is wider than 300, with +10 at 150 or less and another +10 at 100 or less.
        /// Examples: 80 gives 120, 120 gives 150, 200 gives 220 and 350 gives 300.
        /// </summary>
        private void SetComboboxWidth(RadComboBox combo)
        {
            RadComboBoxItem item = combo.SelectedItem;

            int textWidth = TextWidth(item.Text);

            int paddingWidth = textWidth + 20;

            if (textWidth > 300)
                paddingWidth = 300;

            if (textWidth <= 150)
                paddingWidth += 10;

            if (textWidth <= 100)
                paddingWidth += 10;

            combo.Width = paddingWidth;
        }

        /// <summary>
        /// Measures the text in 12-point "PT Sans" on a 1×1 bitmap's Graphics and drops the
        /// fractional part of the width. The objects are disposed in the finally block.
        /// </summary>
        private static int TextWidth(string TheText)
        {
            Font f = null;
            Graphics g = null;
            Bitmap b = null;
            try
            {
                b = new Bitmap(1, 1);
                g = Graphics.FromImage(b);
                f = new Font("PT Sans", 12);
                return (int)g.MeasureString(TheText, f).Width;
            }
            finally
            {
                b.Dispose();
                f.Dispose();
                g.Dispose();
            }
        }

        /// <summary>
        /// Tree node shape with a running ID, a parent, a name, a group type and the department's
        /// container id. LoadContainers fills a list of these.
        /// </summary>
        private class ContainerStructure
        {
            public int ID { get; set; }
            public int ParentID { get; set; }
            public string Name { get; set; }
            public string GroupType { get; set; }
            public int ContainerID { get; set; }
        }

        /// <summary>
        /// One row of the primary users grid: the user's login name and display name, the computer
        /// name, and the affinity type text.
        /// </summary>
        private class UDAList
        {
            public string UserName { get; set; }
            public string UserDisplayName { get; set; }
            public string DeviceName { get; set; }
            public string RelationType { get; set; }
        }
        #endregion

        #region Update MDT

        /// <summary>
        /// Saves an edited MDT property for the selected computer. The row's "Key" names the
        /// property. The old value comes from SavedOldValues, with null shown as empty, and the new
        /// value is taken from the edit form. The change is logged before UpdateComputerProperty
        /// writes it, using the computer's MdtID.
        /// </summary>
        protected void RadGridMDT_UpdateCommand(object sender, GridCommandEventArgs e)
        {
            ComputerItem c = null;
            string selectedResourceID = HiddenFieldSelectedResourceID.Value;
            if (selectedResourceID != string.Empty)
            {
                c = GlobalSettings.PortalComputerList().FirstOrDefault(x => x.ResourceID == selectedResourceID);                
            }

            if (c != null)
            {
                var dataItem = (GridEditableItem)(e.Item);
                var propertyKey = dataItem.GetDataKeyValue("Key");
                Hashtable originalValues = new Hashtable();
                Hashtable newValues = new Hashtable();

                originalValues = (Hashtable)dataItem.SavedOldValues;
                e.Item.OwnerTableView.ExtractValuesFromItem(newValues, dataItem);

                string oldValue = (originalValues["Value"] == null ? "" : originalValues["Value"].ToString());
                Logging.AddNew(LogType.Computer, "MDT Computer property '" + propertyKey + "' changed from '" + oldValue + "' to '" + newValues["Value"].ToString() + "' for computer '" + c.Name + "'.", LogLevel.Information);
                MDT.Query.UpdateComputerProperty(c.MdtID, propertyKey.ToString(), newValues["Value"].ToString());
            }
        }
        #endregion

        #region Check all box

        /// <summary>
        /// The select-all checkbox in the header gets AutoPostBack and a server handler, so
        /// selecting all is handled on the server across every page of rows.
        /// </summary>
        protected void RadGridComputers_ItemCreated(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridHeaderItem)
            {
                GridHeaderItem headerItem = (GridHeaderItem)e.Item;
                CheckBox chkSelectAll = (CheckBox)headerItem["ClientCheckColumn"].Controls[0];
                chkSelectAll.AutoPostBack = true;
                chkSelectAll.CheckedChanged += new EventHandler(CheckAll_CheckedChanged);
            }
        }

        /// <summary>
        /// The header state is parked in the cache. Paging is turned off and the grid rebound so
        /// that Items holds every filtered row, not just the current page, and each row's checkbox
        /// is set. CaptureSelectedComputers then reads the hidden id field. Paging is restored, and
        /// the header checkbox, recreated by the rebind, is set again from the cached value before
        /// that entry is removed.
        /// </summary>
        protected void CheckAll_CheckedChanged(object sender, EventArgs e)
        {
			Caching.AddCustom("ComputerViewCheckAll", Page.User.Identity.Name, ((CheckBox)sender).Checked);
			string savedfilter = RadGridComputers.MasterTableView.FilterExpression;
			RadGridComputers.MasterTableView.AllowPaging = false;
			RadGridComputers.MasterTableView.Rebind();

            foreach (GridDataItem item in RadGridComputers.Items)
            {
                CheckBox box = null;

                if (item != null)
                {
                    box = (CheckBox)item["ClientCheckColumn"].Controls[0];
                }

                box.Checked = ((CheckBox)sender).Checked;
            }

			CaptureSelectedComputers();

			RadGridComputers.MasterTableView.AllowPaging = true;

			foreach (GridItem item in RadGridComputers.MasterTableView.GetItems(GridItemType.Header))
			{
				GridHeaderItem headerItem = (GridHeaderItem)item;
				CheckBox chkSelectAll = (CheckBox)headerItem["ClientCheckColumn"].Controls[0];
				chkSelectAll.Checked = (bool)Caching.GetCustom("ComputerViewCheckAll", Page.User.Identity.Name);
			}
			Caching.RemoveCustom("ComputerViewCheckAll", Page.User.Identity.Name);
        }

        #endregion Check all box

        #region Color OSD Readiness grid

        /// <summary>
        /// Replaces the "N/A" placeholder of the "OSD Ready" row using the findings from
        /// GetOSDReadiness. The row's tooltip shows all finding lines.
        /// </summary>
        protected void RadGridOSDReady_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem dataItem = e.Item as GridDataItem;
                if (dataItem["Key"].Text == "OSD Ready")
                {
                    if (advTooltip != string.Empty)
                    {
                        if (advTooltipColor == System.Drawing.Color.Orange)
                        {
                            dataItem["Value"].Text = "In Progress";
                            dataItem["Value"].ForeColor = advTooltipColor;
                        }
                        else
                        {
                            dataItem["Value"].Text = "Not Ready";
                            dataItem["Value"].ForeColor = advTooltipColor;
                        }
                    }
                    else
                    {
                        dataItem["Value"].Text = "Ready";
                        dataItem["Value"].ForeColor = System.Drawing.Color.Green;
                    }

                    dataItem["Value"].ToolTip = advTooltip;
                }
            }
        }

        #endregion

        #region Update MDT fields

        /// <summary>
        /// When MDT is disabled the data source is not set here. Otherwise the grid gets the
        /// selected computer's MDT properties, or an empty array when no computer is selected or it
        /// has no MdtID.
        /// </summary>
        protected void RadGridMDT_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            if (Settings.MDT_Enabled)
            {
                ComputerItem c = null;
                string selectedResourceID = HiddenFieldSelectedResourceID.Value;
                if (selectedResourceID != string.Empty)
                    c = GlobalSettings.PortalComputerList().FirstOrDefault(x => x.ResourceID == selectedResourceID);

                if (c != null && c.MdtID > 0)
                    RadGridMDT.DataSource = GetMdtProperties(c.MdtID.ToString());
                else
                    RadGridMDT.DataSource = new string[0];
            }
        }

        /// <summary>
        /// Widens the value textbox of a row in edit mode to 300 pixels. For display rows, users
        /// with modify permission can edit every key except "ID" and "ComputerName", and everyone
        /// else gets no edit buttons.
        /// </summary>
        protected void RadGridMDT_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridEditableItem && e.Item.IsInEditMode)
            {
                GridEditableItem editableItem = (GridEditableItem)e.Item;
                TextBox CP_column_textbox = (TextBox)editableItem["Value"].Controls[0];
                CP_column_textbox.Width = Unit.Pixel(300);
            }
            else if (e.Item is GridDataItem)
            {
                GridDataItem dataItem = e.Item as GridDataItem;

                if (ModifyPermission)
                {
                    switch (dataItem["Key"].Text)
                    {
                        case "ID":
                            dataItem["editButton"].Controls[0].Visible = false;
                            break;

                        case "ComputerName":
                            dataItem["editButton"].Controls[0].Visible = false;
                            break;

                        default:
                            break;
                    }
                }
                else
                {
                    dataItem["editButton"].Controls[0].Visible = false;
                }
            }
        }
        #endregion

        #region User combobox

        /// <summary>
        /// Builds the footer text for the user combo. For example, (10, 35) gives "Items 1-10 out
        /// of 35" with the numbers in bold, and a total of 0 or less gives "No matches".
        /// </summary>
        private static string GetStatusMessage(int offset, int total)
        {
            if (total <= 0)
                return "No matches";
            return String.Format("Items <b>1</b>-<b>{0}</b> out of <b>{1}</b>", offset, total);
        }

        /// <summary>
        /// Supplies users to the search combo in pages. Names containing the typed text, ignoring
        /// case, are filtered, and the items from NumberOfItems up to min(offset + ItemsPerRequest,
        /// count) are added. Example: 35 matches, 10 per request and 10 already loaded add items 10
        /// to 19 and report "1-20 out of 35". Empty names and names already present are skipped.
        /// Each item's value is the user's UniqueName.
        /// </summary>
        protected void RadComboBoxLogins_ItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
        {
            if (allUsers.Count == 0)
                allUsers = GlobalSettings.PortalUserList();

            List<UserItem> userListSub = allUsers.Where(x => x.Name.IndexOf(e.Text, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();

            if (userListSub.Any<UserItem>())
            {
                //add the RadComboBox items
                int itemOffset = e.NumberOfItems;
                int endOffset = Math.Min(itemOffset + ((RadComboBox)sender).ItemsPerRequest, userListSub.Count);
                e.EndOfItems = endOffset == userListSub.Count;
                for (int i = itemOffset; i < endOffset; i++)
                {                    
                    string text = userListSub[i].Name;
                    if (text != string.Empty)
                    {
                        RadComboBoxItem rcbItem = ((RadComboBox)sender).Items.FindItemByText(text);
                        if (rcbItem == null)
                            ((RadComboBox)sender).Items.Add(new RadComboBoxItem(text, userListSub[i].UniqueName));
                    }
                }

                e.Message = GetStatusMessage(endOffset, userListSub.Count);
            }
        }

        /// <summary>
        /// Loading the chosen user's linked computers and rebinding makes NeedDataSource use them
        /// in place of the portal list. The selected computer is cleared and the first tab opened,
        /// since the old selection may no longer be in the list.
        /// </summary>
        protected void RadComboBoxLogins_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (((RadComboBox)sender).SelectedValue != null)
            {
                LoadUDAComputers(((RadComboBox)sender).SelectedValue);
                RadGridComputers.DataSource = null;
                RadGridComputers.Rebind();
                HiddenFieldSelectedResourceID.Value = string.Empty;
                RadTabStripProperties.SelectedIndex = 0;
                RadPageView1.Selected = true;
            }
        }

        /// <summary>
        /// Stores the linked computers in the field for this request and in ViewState for later
        /// postbacks.
        /// </summary>
        private void LoadUDAComputers(string userName)
        {
            UserDeviceAffinity uda = new UserDeviceAffinity(Settings.ConfigMgr_Server);
            udaComputers = uda.GetLinkedComputers(userName);
            ViewState["udaComputers"] = udaComputers;
        }


        #endregion


        #region Collections setup

        /// <summary>
        /// The dialog is 435 by 615 pixels, reduced to the known screen size. A screen dimension of
        /// 0 means unknown and leaves the size unchanged. Example: a screen 400 wide gives a width
        /// of 400.
        /// </summary>
        private void SetRadWindowCollections()
        {
            RadWindowManager RadWindowManager_Global = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");
            if (RadWindowManager_Global != null)
            {
                RadWindow RadWindow_Generic = new RadWindow();
                RadWindow_Generic.ID = "RadWindowCollections";

                int width = 435;
                int height = 615;

                if (width > GlobalSettings.CurrentScreenWidth && GlobalSettings.CurrentScreenWidth != 0)
                {
                    width = GlobalSettings.CurrentScreenWidth;
                }

                if (height > GlobalSettings.CurrentScreenHeight && GlobalSettings.CurrentScreenHeight != 0)
                {
                    height = GlobalSettings.CurrentScreenHeight;
                }

                RadWindow_Generic.Width = width;
                RadWindow_Generic.Height = height;
                RadWindow_Generic.Title = "Maintenance Windows";
                RadWindow_Generic.Modal = true;
                RadWindow_Generic.Behaviors = WindowBehaviors.Close | WindowBehaviors.Resize | WindowBehaviors.Move;
                RadWindow_Generic.EnableShadow = true;
                RadWindow_Generic.EnableTheming = true;
                RadWindow_Generic.ShowContentDuringLoad = false;
                RadWindow_Generic.VisibleOnPageLoad = false;
                RadWindow_Generic.VisibleStatusbar = false;
                RadWindow_Generic.KeepInScreenBounds = true;
                RadWindow_Generic.CssClass = "windowcss";

                // Add the reference to the RadWindowManager:
                RadWindowManager_Global.Windows.Add(RadWindow_Generic);
            }
        }
        #endregion

        #region Import validation
        /// <summary>
        /// Same sizing rule as the collections dialog, starting from 900 by 520 pixels, and this
        /// window may also be reloaded.
        /// </summary>
        private void SetRadwindowImportValidate()
        {
            string userControl = "RadwindowImportValidate";

            RadWindowManager RadWindowManager_Global = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");
            if (RadWindowManager_Global != null)
            {
                RadWindow RadWindow_Generic = new RadWindow();
                RadWindow_Generic.ID = userControl;

                int width = 900;
                int height = 520;

                if (width > GlobalSettings.CurrentScreenWidth && GlobalSettings.CurrentScreenWidth != 0)
                {
                    width = GlobalSettings.CurrentScreenWidth;
                }

                if (height > GlobalSettings.CurrentScreenHeight && GlobalSettings.CurrentScreenHeight != 0)
                {
                    height = GlobalSettings.CurrentScreenHeight;
                }

                RadWindow_Generic.Width = width;
                RadWindow_Generic.Height = height;
                RadWindow_Generic.Title = "Import Validation";
                RadWindow_Generic.Modal = true;
                RadWindow_Generic.Behaviors = WindowBehaviors.Close | WindowBehaviors.Resize | WindowBehaviors.Move | WindowBehaviors.Reload;
                RadWindow_Generic.EnableShadow = true;
                RadWindow_Generic.EnableTheming = true;
                RadWindow_Generic.ShowContentDuringLoad = false;
                RadWindow_Generic.VisibleOnPageLoad = false;
                RadWindow_Generic.VisibleStatusbar = false;

                // Add the reference to the RadWindowManager:
                RadWindowManager_Global.Windows.Add(RadWindow_Generic);
            }
        }
        #endregion

        #region Current Filter View

        /// <summary>
        /// On postback, the user's column filter is merged with the saved view filter whenever the
        /// two differ. An empty grid filter takes the view filter, an empty view filter keeps the
        /// grid filter, and otherwise they are joined as "grid AND view" before rebinding. The
        /// overview is then loaded unless CheckQueryString handled the selection in this request.
        /// </summary>
        protected void RadGridComputers_PreRender(object sender, EventArgs e)
        {
            if (Page.IsPostBack)
            {
                string gridFilter = RadGridComputers.MasterTableView.FilterExpression;
                string viewFilter = ViewState["CurrentViewFilterExpression"] as string;

                if (!gridFilter.Equals(ViewState["CurrentViewFilterExpression"]))
                {
                    if (string.IsNullOrEmpty(gridFilter))
                        RadGridComputers.MasterTableView.FilterExpression = viewFilter;
                    else if (string.IsNullOrEmpty(viewFilter))
                        RadGridComputers.MasterTableView.FilterExpression = gridFilter;
                    else
                    {
                        RadGridComputers.MasterTableView.FilterExpression = gridFilter + " AND " + ViewState["CurrentViewFilterExpression"];
                    }

                    RadGridComputers.MasterTableView.Rebind();
                }
            }

            if (RadGridComputers.MasterTableView.Items.Count > 0)
                SetColumnFilterFunctions();

            if (!requestQuery)
                LoadOverview();

            requestQuery = false;
        }
        #endregion

        #region Package variables

        /// <summary>
        /// A fixed 1100 by 600 pixel modal dialog, not reduced to the screen size, registered with
        /// the ID "RadWindowAssignMetadata".
        /// </summary>
        private void SetRadWindowAssignPackageVariables()
        {
            RadWindowManager RadWindowManager_Global = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");
            if (RadWindowManager_Global != null)
            {
                RadWindow RadWindow_Generic = new RadWindow();
                RadWindow_Generic.ID = "RadWindowAssignMetadata";
                RadWindow_Generic.Width = new Unit("1100px");
                RadWindow_Generic.Height = new Unit("600px");
                RadWindow_Generic.Title = "Assign Package Variables";
                RadWindow_Generic.Modal = true;
                RadWindow_Generic.Behaviors = WindowBehaviors.Move | WindowBehaviors.Close;
                RadWindow_Generic.EnableShadow = true;
                RadWindow_Generic.EnableTheming = true;
                RadWindow_Generic.ShowContentDuringLoad = false;
                RadWindow_Generic.VisibleOnPageLoad = false;
                RadWindow_Generic.VisibleStatusbar = false;

                // Add the reference to the RadWindowManager:
                RadWindowManager_Global.Windows.Add(RadWindow_Generic);
            }
        }
        #endregion

        #region RadGridDeployments ItemDataBound
        /// <summary>
        /// Turns the row's StatusType code into a label and background color. Codes 1 to 5 match
        /// those set in Page_Init, and anything else, including unreadable text, becomes "No
        /// status". Each color is kept as "R,G,B" text and split on commas, so "156,235,141" gives
        /// FromArgb(156,235,141).
        /// </summary>
        protected void RadGridDeployments_OnItemDataBound(object sender, GridItemEventArgs e)
        {
            var item = e.Item as GridDataItem;

            if (item != null)
            {
                int typeCode = 0;
                int.TryParse(item["StatusType"].Text, out typeCode);

                string type, bgcolor;

                switch (typeCode)
                {
                    case 1:
                        type = "Success";
                        bgcolor = "156,235,141";
                        break;
                    case 2:
                        type = "In Progress";
                        bgcolor = "242,242,121";
                        break;
                    case 3:
                        type = "Req. Not Met";
                        bgcolor = "170,230,242";
                        break;
                    case 4:
                        type = "Unknown";
                        bgcolor = "230,230,230";
                        break;
                    case 5:
                        type = "Error";
                        bgcolor = "255,173,173";
                        break;
                    default:
                        type = "No status";
                        bgcolor = "230,230,230";
                        break;
                }

                var label = item.FindControl("StatusLabel") as Label;
                if (label != null)
                {
                    label.Text = type;
                    label.MergeStyle(new Style() { BackColor = System.Drawing.Color.FromArgb(int.Parse(bgcolor.Split(',')[0]), int.Parse(bgcolor.Split(',')[1]), int.Parse(bgcolor.Split(',')[2])) });
                }
            }
        }
        #endregion

        #region RadGridAssigned ItemDataBound

        /// <summary>
        /// Looks up the row's PackageName among the user's portal software by ShortName and shows
        /// that item's PackageTypeIdFormatted. Rows with no match keep their FeatureType text.
        /// </summary>
        protected void RadGridAssigned_OnItemDataBound(object sender, GridItemEventArgs e)
        {
            if (!(e.Item is GridDataItem))
                return;

            var row = (GridDataItem)e.Item;

            var val = row["PackageName"].Text;

            SoftwareItem si = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).FirstOrDefault(x => x.ShortName == val);
            if (si != null)
                row["FeatureType"].Text = si.PackageTypeIdFormatted;
        }
        #endregion

        #region Collaps and reset Filter

        /// <summary>
        /// Leaves deployment zoom mode by flushing this user's computer cache and reloading the
        /// page without a query string.
        /// </summary>
        protected void RemoveFilterButton_OnCommand(object sender, CommandEventArgs e)
        {
            Caching.FlushComputerCache(Page.User.Identity.Name);
            Response.Redirect("/pages/lists/computers.aspx");
        }
        #endregion

        #region Settings validation
        /// <summary>
        /// Removes every PageSize setting from the saved grid state before it is applied, so
        /// loading a view's layout does not change the grid's page size.
        /// </summary>
        protected void RadPersistenceManagerComputerView_OnLoadSettings(object sender, PersistenceManagerLoadAllStateEventArgs e)
        {
            var state = e.Settings.Find(s => s.UniqueId.Contains("RadGridComputers"));
            state?.ControlSettings.Where(s => s.Name.Contains("PageSize")).ToList().ForEach(c =>
            {
                state?.ControlSettings.Remove(c);
            });
        }
        #endregion

        #region Deployments

        /// <summary>
        /// Merges application and classic deployment rows into one list, application rows first.
        /// Application rows use AssignmentName for both the assignment and deployment names and
        /// ErrorCode as the status description. Classic rows use ProgramName for the assignment,
        /// program and deployment names. Two empty input lists give an empty result.
        /// </summary>
        private List<DeploymentStatus.CombinedDeploymentAssetDetail> GetCombinedDeploymentList(List<DeploymentStatus.CombinedAppDeploymentStatus> appDeploymentList,
            List<DeploymentStatus.ClassicDeploymentAssetDetail> classicDeploymentList)
        {
            var retList = new List<DeploymentStatus.CombinedDeploymentAssetDetail>();

            foreach (var appDep in appDeploymentList)
            {
                var newAppDep = new DeploymentStatus.CombinedDeploymentAssetDetail()
                {
                    FeatureType = "Application",
                    SoftwareName = appDep.ApplicationName,
                    AssignmentName = appDep.AssignmentName,
                    ProgramOrDtName = appDep.DeploymentTypeName,
                    CollectionId = appDep.CollectionID,
                    CollectionName = appDep.CollectionName,
                    DeploymentId = appDep.AssignmentUniqueID,
                    DeploymentName = appDep.AssignmentName,
                    Intent = appDep.DeploymentIntentString,
                    DesiredConfig = appDep.DesiredConfigTypeString,
                    ResourceId = appDep.ResourceID,
                    ResourceName = appDep.ResourceName,
                    StatusDescription = appDep.ErrorCode,
                    StatusType = appDep.StatusType,
                    UserName = appDep.UserName
                };

                retList.Add(newAppDep);
            }

            foreach (var classDep in classicDeploymentList)
            {
                var newClassDep = new DeploymentStatus.CombinedDeploymentAssetDetail()
                {
                    FeatureType = classDep.FeatureTypeString,
                    SoftwareName = classDep.PackageName,
                    AssignmentName = classDep.ProgramName,
                    ProgramOrDtName = classDep.ProgramName,
                    CollectionId = classDep.CollectionId,
                    CollectionName = classDep.CollectionName,
                    DeploymentId = classDep.DeploymentId,
                    DeploymentName = classDep.ProgramName,
                    Intent = classDep.DeploymentIntentString,
                    DesiredConfig = classDep.DesiredConfigTypeString,
                    ResourceId = classDep.ResourceId,
                    ResourceName = classDep.ResourceName,
                    StatusDescription = classDep.StatusDescription,
                    StatusType = classDep.StatusType,
                    UserName = classDep.UserName
                };

                retList.Add(newClassDep);
            }

            return retList;
        }

        #endregion

    }
}
