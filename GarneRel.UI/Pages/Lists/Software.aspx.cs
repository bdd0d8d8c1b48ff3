/*
 * Software list page: a grid of the portal software items the user may see, shaped by saved
 * software views (a stored column layout plus a filter expression) picked in a toolbar combo, with
 * a tab strip of details for the selected item. Page_Init reads deployment query parameters that
 * switch on a deployment-filter mode; Page_Load checks page access, finds the toolbar controls and
 * computes class permissions, then loads views on the first request.
 * RadGridSoftware_NeedDataSource builds the per-user list of allowed items from class and instance
 * permissions and caches it under "SoftwareView"; several handlers clear that entry to force a
 * rebuild. Context-menu actions arrive as postbacks whose target starts with "$$RadMenu1_" and are
 * passed to RadMenu1_Action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.UI;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using GarneRel.Core.Providers;
using GarneRel.Core.Threads;
using GarneRel.Core.UI;
using GarneRel.UI.Pages.Distribution;
using GarneRel.UI.Pages.OSD;
using GarneRel.UI.Pages.Packages;
using GarneRel.UI.Pages.TaskSequence;
using GarneRel.UI.Webservice;
using Telerik.Web.UI;
using GarneRel.ConfigMgr;
using System.Web.UI.WebControls;
using DeploymentStatus = GarneRel.Core.DeploymentStatus;
using PermissionType = GarneRel.Core.Security.PermissionType;

namespace GarneRel.UI.Pages.Lists
{
    using Query = GarneRel.ConfigMgr.Query;
    using Settings = GarneRel.Core.Settings;
    public class Software : BasePage
    {
        /// <summary>
        /// Found inside the toolbar template by RevokeControls on every request; LoadViews,
        /// NeedDataSource and LoadCurrentView all use it.
        /// </summary>
        RadComboBox _radComboBoxViews;
        private RadDropDownTree _radDropDownTreeContainers;
        protected string configMgrServer;
        /// <summary>
        /// Filled by CaptureSelectedSoftware from the comma-separated IDs in
        /// HiddenFieldSelectedPackageIDs; null until that method runs in the current request.
        /// </summary>
        private List<SoftwareItem> checkedSoftware;

        /// <summary>
        /// Collects items that pass the permission checks in NeedDataSource; an item can be added
        /// more than once before the Distinct call removes repeats.
        /// </summary>
        private IList<SoftwareItem> allowedSoftware;
        /// <summary>
        /// The permission flags are worked out once by SetPermissions, kept in ViewState, and read
        /// back from it on later postbacks.
        /// </summary>
        private bool ViewPermission;
        private bool TSViewPermission;
        private bool ModifyPermission;
        private bool DeletePermission;
        private bool CreatePermission;
        private bool ManagePermission;

        /// <summary>
        /// Set when the query string selected a row, so the next first-request PreRender skips
        /// LoadOverview, which would otherwise reset the tabs.
        /// </summary>
        private bool requestQuery;
        /// <summary>
        /// Static, so one DistSelection is shared by all requests and users in the application
        /// domain; each deploy action clears it and then fills it.
        /// </summary>
        private static DistSelection ws;
        private string advTooltip = string.Empty;
        private SystemClassItem scItem;

        /// <summary>
        /// Deployment-filter inputs from the query string: _ciId from ci_id, _packageId from
        /// packageId and _softwareName from deploymentSoftware.
        /// </summary>
        private int _ciId;
        private string _packageId;
        private string _softwareName;
        private bool _useDeploymentFilter;

        protected RadCodeBlock RadCodeBlock2;
        protected HiddenField HiddenFieldClassIDs;
        protected HiddenField HiddenFieldCurrentUser;
        protected HiddenField HiddenFieldIsSystemAdmin;
        protected HiddenField HiddenFieldHasClassViewPermissions;
        protected HiddenField HiddenFieldHasClassCreatePermissions;
        protected HiddenField HiddenFieldHasClassModifyPermissions;
        protected HiddenField HiddenFieldHasClassDeletePermissions;
        protected HiddenField HiddenFieldHasClassManagePermissions;
        protected HiddenField HiddenFieldSelectedPackageIDs;
        protected HiddenField HiddenFieldCommunityEdition;
        protected HiddenField HiddenFieldIsDeploymentSoftware;
        protected RadAjaxManager RadAjaxManagerSoftwareView;
        protected RadPersistenceManager RadPersistenceManagerSoftwareView;
        protected RadSplitter RadSplitterSoftwareList;
        protected RadPane RadPaneSoftwareListUpper;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelSoftware;
        protected RadToolBar RadToolBarSoftware;
        protected HiddenField HiddenFieldRowIndex;
        protected HiddenField HiddenFieldPackageID;
        protected HiddenField HiddenFieldIsApplication;
        protected Panel DeploymentDescriptionPanel;
        protected Label DeploymentSoftwareLabel;
        protected Label DeploymentDateLabel;
        protected RadButton RemoveFilterButton;
        protected RadFilter RadFilterView;
        protected RadGrid RadGridSoftware;
        protected RadContextMenu RadMenu1;
        protected RadSplitBar RadSplibarSoftwareList;
        protected RadPane RadPaneSoftwareViewLower;
        protected RadAjaxLoadingPanel RadAjaLoadingPanelLower;
        protected RadAjaxPanel RadAjaxPanelLower;
        protected RadTabStrip RadTabStripProperties;
        protected RadMultiPage RadMultiPageSoftware;
        protected RadPageView RadPageView1;
        protected Label LabelNameDesc;
        protected Label LabelName;
        protected Label LabelTypeDesc;
        protected Label LabelType;
        protected Label LabelPriceDesc;
        protected Label LabelPrice;
        protected Label LabelsworderDesc;
        protected Label LabelSWOrder;
        protected Label LabelRegisteredDesc;
        protected Label LabelRegistered;
        protected Label LabelPackageIDDesc;
        protected Label LabelPackageID;
        protected RadPageView RadPageViewDP;
        protected RadGrid RadGridDP;
        protected RadPageView RadPageViewLinkedRoles;
        protected RadGrid RadGridLinkedRoles;
        protected RadPageView RadPageViewAddRemove;
        protected RadGrid RadGridAddRemove;
        protected RadPageView RadPageViewAssignedResources;
        protected RadGrid RadGridAssigned;
        protected RadPageView RadPageViewAssignedCollections;
        protected RadGrid RadGridAssignedCollections;
        protected RadPageView RadPageViewDT;
        protected RadGrid RadGridDT;
        protected RadPageView RadPageViewDeployments;
        protected RadGrid RadGridDeploymentStatus;
        protected RadPageView RadPageViewDependencies;
        protected RadGrid RadGridDependencies;
        protected RadPageView RadPageViewSupersedence;
        protected RadGrid RadGridSupersedence;

        /// <summary>
        /// Runs before Page_Load, so the deployment-filter flag is already set when NeedDataSource
        /// and LoadOverview read it.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            _packageId = Request.QueryString["packageId"];
            _softwareName = Request.QueryString["deploymentSoftware"];
            // True when ci_id parses as an integer or deploymentSoftware is not blank; for
            // "?ci_id=abc" with no deploymentSoftware it is false, and TryParse leaves _ciId at 0.
            _useDeploymentFilter = int.TryParse(Request.QueryString["ci_id"], out _ciId) ||
                                   !string.IsNullOrWhiteSpace(_softwareName);

            // Query values are HTML-encoded before being placed in the labels.
            DeploymentSoftwareLabel.Text = HttpUtility.HtmlEncode(Request.QueryString["deploymentSoftware"]);
            DeploymentDateLabel.Text = HttpUtility.HtmlEncode(Request.QueryString["deploymentDate"]);
            RemoveFilterButton.MergeStyle(new Style {Height = Unit.Pixel(22)});

            if (!_useDeploymentFilter)
            {
                DeploymentDescriptionPanel.Visible = false;
            }
            else
            {
                // In deployment mode the cached view and check-all state are dropped so the grid
                // is rebuilt for this request.
                Caching.RemoveCustom("SoftwareViewCheckAll", Page.User.Identity.Name);
                Caching.RemoveCustom("SoftwareView", Page.User.Identity.Name);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The page access check runs before any other setup.
            Security.HasAccessToPage("BrowseSoftware");

            // Dynamic handlers do not survive postbacks, so this is attached on every request.
            RadGridSoftware.HeaderContextMenu.ItemCreated += HeaderContextMenu_ItemCreated;

            // Adds the InstancePermissions web service reference only when the script manager has
            // no services yet, so it is not added twice.
            if (ScriptManager.GetCurrent(this).Services.Count == 0)
            {
                string webServiceLocation = ResolveUrl("~/Webservice/InstancePermissions.asmx");
                var someService = new ServiceReference(webServiceLocation);
                ScriptManager.GetCurrent(this).Services.Add(someService);
            }

            // RevokeControls must run first, because almost everything below uses
            // _radComboBoxViews.
            RevokeControls();
            // The permission flags must be set before the grid binds, since NeedDataSource reads
            // ViewPermission and TSViewPermission.
            SetPermissions();

            configMgrServer = Settings.ConfigMgr_Server;

            // The storage provider has to be set before LoadCurrentView calls LoadState.
            RadPersistenceManagerSoftwareView.StorageProvider = new GridColumnStorageProvider();

            Session["Category"] = "Package";

            HiddenFieldCurrentUser.Value = Page.User.Identity.Name;
            // Reset on every request; EnableOptions sets it to True when the license is empty.
            HiddenFieldCommunityEdition.Value = false.ToString();

            if (!IsPostBack)
            {
                // Order matters: the views must be bound before the grid rebinds, because
                // NeedDataSource needs combo items; LoadCurrentView then applies the layout and
                // filter of the selected view.
                LoadViews();
                RadGridSoftware.Rebind();
                LoadCurrentView();

                // Runs after the rebind because it finds the requested software row among the
                // grid's items.
                CheckQueryString();

                if (!Settings.MDT_Enabled)
                {
                    HideMDTStuff();
                }
            }
            else
            {
                // The raw postback target and argument; a menu postback with target
                // "$$RadMenu1_delete" becomes action "delete", and the argument must be "true" for
                // allowed to be true.
                var senderName = Request["__EVENTTARGET"];
                var args = Request["__EVENTARGUMENT"];

                if (!String.IsNullOrEmpty(senderName) && senderName.StartsWith("$$RadMenu1_"))
                {
                    this.RadMenu1_Action(senderName.Substring(senderName.IndexOf("_") + 1), args == "true");
                }

                // Reloads the views and the grid when the combo comes back empty on a postback.
                if (_radComboBoxViews != null)
                {
                    if (_radComboBoxViews.Items.Count == 0)
                    {
                        LoadViews();
                        RadGridSoftware.Rebind();
                        LoadCurrentView();
                    }
                }
                else
                {
                    gui.ShowNotification("Error: Filter view dropdown not found. ", RadAlertIconType.Error, Page);
                }
            }

            // Shows the pending reinstall message, if any, on every request.
            CheckReinstallReturn();

            // Menu state is set last, after the permissions and the license state are known.
            EnableOptions();
        }

        /// <summary>
        /// Hides the "Group By" and "Ungroup" header-menu entries and removes the entry just before
        /// each of them.
        /// </summary>
        private void HeaderContextMenu_ItemCreated(object sender, RadMenuEventArgs e)
        {
            switch (e.Item.Text)
            {
                case "Group By":
                case "Ungroup":
                    e.Item.Style.Add("display", "none");
                    ((RadContextMenu) sender).Items[e.Item.Index - 1].Remove();
                    break;
            }
        }

        /// <summary>
        /// Deep-link handling: "software" names a grid row with '-' standing for spaces, and "tab"
        /// names a detail tab the same way. For "?software=My-App&amp;tab=deployment-types" it
        /// selects the row "My App" and tab index 6. An unknown tab redirects to the URL cut at its
        /// last '&amp;'; an unknown row redirects to the URL cut at its '?'.
        /// </summary>
        private void CheckQueryString()
        {
            if (Request.QueryString["software"] != null)
            {
                // The position of each name is its tab index, so this list must follow the tab
                // strip's order.
                string[] tabs = new[]
                    {"overview", "distribution points", "linked mdt roles", "add remove program mapping", "targeted resources", "targeted collections", "deployment types", "deployments"};

                string selectedSw = Request.QueryString["software"].Replace('-', ' ');
                string currentPage = new Uri(HttpContext.Current.Request.Url.AbsoluteUri).OriginalString;
                string redirectPage = string.Empty;

                // Looks for the row by its Name key among the grid's current items only, so a row
                // on another page is not found.
                GridDataItem item = RadGridSoftware.MasterTableView.FindItemByKeyValue("Name", selectedSw);
                if (item != null)
                {
                    HiddenFieldPackageID.Value = item["PackageID"].Text;
                    // Starts from the first tab, used when no "tab" parameter is given.
                    var _tab = new RadTabStripEventArgs(RadTabStripProperties.Tabs[0]);

                    if (Request.QueryString["tab"] != null)
                    {
                        var tabTitle = Request.QueryString["tab"].ToLower().Replace('-', ' ');

                        var tabNumber = Array.FindIndex(tabs, row => row == tabTitle);

                        if (tabNumber != -1)
                        {
                            _tab = new RadTabStripEventArgs(RadTabStripProperties.Tabs[tabNumber]);
                            RadTabStripProperties.SelectedIndex = tabNumber;
                            RadMultiPageSoftware.PageViews[tabNumber].Selected = true;
                        }
                        else
                        {
                            // Response.Redirect(string) ends the response, so nothing after it
                            // runs on this path.
                            redirectPage = currentPage.Substring(0, currentPage.LastIndexOf("&"));
                            Response.Redirect(redirectPage);
                        }
                    }

                    // Calls the tab handler directly so the chosen tab is filled as if it had been
                    // clicked.
                    RadTabStripProperties_TabClick(RadTabStripProperties, _tab);
                    item.Selected = true;
                }
                else
                {
                    redirectPage = currentPage.Substring(0, currentPage.LastIndexOf("?"));
                    Response.Redirect(redirectPage);
                }

                // Reached only when no redirect happened.
                requestQuery = true;
            }

            pageHelper.QueryCheck_RadWizard(false);
        }

        /// <summary>
        /// Sets the context-menu state: with an empty license every item is locked, otherwise the
        /// deploy items depend on the user's page areas.
        /// </summary>
        private void EnableOptions()
        {
            RadMenuItem itemNewDeploySw = RadMenu1.FindItemByValue("deploysw");
            RadMenuItem itemDeploySwFull = RadMenu1.FindItemByValue("deployswfull");
            RadMenuItem itemDeploySwQuick = RadMenu1.FindItemByValue("deployswquick");
            RadMenuItem itemOptionDp = RadMenu1.FindItemByValue("dp");
            RadMenuItem itemOptionRetire = RadMenu1.FindItemByValue("retire");
            RadMenuItem itemOptionDelete = RadMenu1.FindItemByValue("delete");
            RadMenuItem itemOptionProperties = RadMenu1.FindItemByValue("properties");
            RadMenuItem itemOptionPermissions = RadMenu1.FindItemByValue("permissions");

            // Empty license: every non-separator item is disabled and given the lock icon, the
            // full and quick deploy items are hidden, and the listed tooltips are cleared.
            if (Settings.EmptyLicense)
            {
                HiddenFieldCommunityEdition.Value = true.ToString();
                itemDeploySwFull.Visible = false;
                itemDeploySwQuick.Visible = false;
                IList<RadMenuItem> menuItems = RadMenu1.GetAllItems();
                foreach (RadMenuItem i in menuItems)
                    if (!i.IsSeparator)
                    {
                        i.Enabled = false;
                        i.SpriteCssClass = "fa fa-lock cui-mr-1";
                    }
                itemNewDeploySw.ToolTip = "";
                itemOptionDp.ToolTip = "";
                itemOptionRetire.ToolTip = "";
                itemOptionDelete.ToolTip = "";
                itemOptionProperties.ToolTip = "";
                itemOptionPermissions.ToolTip = "";
            }
            else
            {
                if (!Security.IsPortalSuperAdmin())
                {
                    // Deploy is enabled if the user has either the full or the quick deployment
                    // page area.
                    itemNewDeploySw.Enabled = (GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull") ||
                                               GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick"));

                    // Despite its name, this is true only when both areas are present, and only
                    // then are the two sub-items shown: both areas show both, one area shows
                    // neither, and no area also disables the parent.
                    var bothDeploymentsHidden = GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull") &&
                                                GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick");

                    itemDeploySwFull.Visible = bothDeploymentsHidden;
                    itemDeploySwQuick.Visible = bothDeploymentsHidden;

                    if (bothDeploymentsHidden)
                    {
                        // With both sub-items shown, the parent gets the pointer-event-none class
                        // so the choice is left to the sub-items.
                        itemNewDeploySw.CssClass = "pointer-event-none";
                    }

                    // Sent to the client as lowercase "true" or "false".
                    HiddenFieldIsDeploymentSoftware.Value = itemNewDeploySw.Enabled.ToString().ToLower();
                }
                else
                {
                    // Portal super admins always get both deploy variants.
                    itemNewDeploySw.Enabled = true;
                    itemDeploySwFull.Visible = true;
                    itemDeploySwQuick.Visible = true;
                    itemNewDeploySw.CssClass = "pointer-event-none";
                    HiddenFieldIsDeploymentSoftware.Value = "true";
                }
            }
        }

        /// <summary>
        /// Works out each class permission once and then reads it back from ViewState on later
        /// postbacks. Manage on the packages class grants view, create, modify and delete; the task
        /// sequence view flag comes from that class's view permission or from packages manage. If
        /// the packages class is not found, every flag stays false and the permission hidden fields
        /// are not set.
        /// </summary>
        private void SetPermissions()
        {
            HiddenFieldIsSystemAdmin.Value = IsSystemAdmin.ToString();
            if (scItem == null) scItem = SystemClass.GetItem("packages");

            if (scItem != null)
            {
                if (ViewState["ViewPermission"] == null)
                {
                    ViewPermission = this.IsSystemAdmin ||
                                     (HasClassPermission(scItem.Id, PermissionType.view) ||
                                      HasClassPermission(scItem.Id, PermissionType.manage));
                    ViewState["ViewPermission"] = ViewPermission;
                }
                else
                    ViewPermission = (bool) ViewState["ViewPermission"];

                if (ViewState["CreatePermission"] == null)
                {
                    CreatePermission = this.IsSystemAdmin ||
                                       (HasClassPermission(scItem.Id, PermissionType.create) ||
                                        HasClassPermission(scItem.Id, PermissionType.manage));
                    ViewState["CreatePermission"] = CreatePermission;
                }
                else
                    CreatePermission = (bool) ViewState["CreatePermission"];

                if (ViewState["ModifyPermission"] == null)
                {
                    ModifyPermission = IsSystemAdmin || HasClassPermission(scItem.Id, PermissionType.modify) ||
                                       HasClassPermission(scItem.Id, PermissionType.manage);
                    ViewState["ModifyPermission"] = ModifyPermission;
                }
                else
                    ModifyPermission = (bool) ViewState["ModifyPermission"];

                if (ViewState["DeletePermission"] == null)
                {
                    DeletePermission = IsSystemAdmin || (HasClassPermission(scItem.Id, PermissionType.delete)) ||
                                       HasClassPermission(scItem.Id, PermissionType.manage);
                    ViewState["DeletePermission"] = DeletePermission;
                }
                else
                    DeletePermission = (bool) ViewState["DeletePermission"];

                if (ViewState["ManagePermission"] == null)
                {
                    ManagePermission = this.IsSystemAdmin || (HasClassPermission(scItem.Id, PermissionType.manage));
                    ViewState["ManagePermission"] = ManagePermission;
                }
                else
                    ManagePermission = (bool) ViewState["ManagePermission"];

                SystemClassItem tsSc = SystemClass.GetItem("tasksequence");

                if (ViewState["TSViewPermission"] == null)
                {
                    TSViewPermission = IsSystemAdmin || (HasClassPermission(tsSc.Id, PermissionType.view)) ||
                                       HasClassPermission(scItem.Id, PermissionType.manage);
                    ViewState["TSViewPermission"] = TSViewPermission;
                }
                else TSViewPermission = (bool) ViewState["TSViewPermission"];

                // Sends "packagesClassId,taskSequenceClassId" to the client.
                HiddenFieldClassIDs.Value = scItem.Id + "," + tsSc.Id;

                // The permission flags are also sent to client script as "True"/"False" strings.
                HiddenFieldHasClassViewPermissions.Value = ViewPermission.ToString();
                HiddenFieldHasClassCreatePermissions.Value = CreatePermission.ToString();
                HiddenFieldHasClassModifyPermissions.Value = ModifyPermission.ToString();
                HiddenFieldHasClassDeletePermissions.Value = DeletePermission.ToString();
                HiddenFieldHasClassManagePermissions.Value = ManagePermission.ToString();
            }
        }

        /// <summary>
        /// Finds the views combo and container tree inside their toolbar item templates, and on the
        /// first request registers the PDF and CSV buttons as postback controls so their clicks
        /// cause full postbacks, which a file download needs.
        /// </summary>
        private void RevokeControls()
        {
            _radComboBoxViews = (RadComboBox) RadToolBarSoftware.FindItemByValue("RadComboBoxViewsButton")
                .FindControl("RadComboBoxViews");
            _radDropDownTreeContainers = (RadDropDownTree) RadToolBarSoftware.FindItemByValue("RadDropDownTreeContainersButton")
                .FindControl("RadDropDownTreeContainers");

            if (!IsPostBack)
            {
                var rsm = (RadScriptManager) Page.Master.FindControl("RadScriptManager_Global");
                if (rsm != null)
                {
                    RadToolBarItem btnReportExportPdf = RadToolBarSoftware.FindItemByValue("PDF");
                    RadToolBarItem btnReportExportCsv = RadToolBarSoftware.FindItemByValue("CSV");
                    rsm.RegisterPostBackControl(btnReportExportPdf);
                    rsm.RegisterPostBackControl(btnReportExportCsv);
                }
            }
        }

        /// <summary>
        /// Hides the two tabs that are only shown when MDT is enabled.
        /// </summary>
        private void HideMDTStuff()
        {
            RadTabStripProperties.Tabs.FindTabByValue("addremove").Visible = false;
            RadTabStripProperties.Tabs.FindTabByValue("mdtroles").Visible = false;
        }

        /// <summary>
        /// Shows a one-time message when the session holds a reinstall count for the user, then
        /// removes the key; a count of 1 reads "computer" and 3 reads "computers".
        /// </summary>
        private void CheckReinstallReturn()
        {
            if (HttpContext.Current.Session[Thread.CurrentPrincipal.Identity.Name + "_reinstall"] != null)
            {
                int numUsers;
                if (int.TryParse(
                    HttpContext.Current.Session[Thread.CurrentPrincipal.Identity.Name + "_reinstall"].ToString(),
                    out numUsers))
                {
                    gui.ShowNotification(
                        "Reinstallation for " + numUsers + " " + (numUsers > 1 ? "computers" : "computer") +
                        " has started in the background.", RadAlertIconType.Information, Page);
                }
                // The key is removed even when its value does not parse, so no message is shown
                // later for it.
                HttpContext.Current.Session.Remove(Thread.CurrentPrincipal.Identity.Name + "_reinstall");
            }
        }

        
        /// <summary>
        /// Handles grid commands: adjusts filter functions, opens the content-status window for a
        /// row, and re-checks for a pending reinstall message.
        /// </summary>
        protected void RadGridSoftware_ItemCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem dataItem = e.Item as GridDataItem;

            switch (e.CommandName.ToLower())
            {
                case "filter":
                    Pair pair = (Pair) e.CommandArgument;

                    // When "NoFilter" is picked on a column whose filter icon is hidden, it is
                    // replaced with Contains for string columns and Equals otherwise, so text
                    // typed in the filter box still filters.
                    if (pair.First.ToString() == "NoFilter")
                    {
                        GridColumn column = ((RadGrid) sender).MasterTableView.Columns.FindByUniqueNameSafe(pair.Second.ToString());
                        if (column != null)
                        {
                            if (!column.ShowFilterIcon)
                            {
                                switch (column.DataTypeName)
                                {
                                    case "System.String":
                                        pair.First = "Contains";
                                        break;
                                    default:
                                        pair.First = "Equals";
                                        break;
                                }
                            }
                        }
                    }
                    break;
                case "dp":
                    e.Canceled = true;
                    try
                    {
                        string rowIndex = e.CommandArgument.ToString();
                        // The command argument is the row index among the current page's items; a
                        // bad index lands in the catch and is reported as a notification.
                        GridItem itemselected = RadGridSoftware.MasterTableView.Items[int.Parse(rowIndex)];
                        dataItem = itemselected as GridDataItem;

                        gui.OpenRadWindow(
                            "/pages/packages/DP_View.aspx?PackageID=" + dataItem["PackageID"]
                                .Text, 600, 470, "Content Status", true
                            , Page);
                    }
                    catch (Exception ex)
                    {
                        gui.ShowNotification(
                            "Error extracting PackageID. " + ex.Message, RadAlertIconType.Error, Page);
                    }
                    break;
                case "checkwindowreturn":
                    CheckReinstallReturn();
                    break;
            }
        }

        /// <summary>
        /// Builds the grid source when the combo has views or deployment mode is on. The
        /// allowed-software list is rebuilt only when no "SoftwareView" cache entry exists or in
        /// deployment mode; otherwise the cached list is bound as it is. Each item is checked
        /// against class permissions, ownership and per-group instance permissions.
        /// </summary>
        protected void RadGridSoftware_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            
            if (_radComboBoxViews.Items.Count != 0 || _useDeploymentFilter)
            {
                if ((Caching.GetCustom("SoftwareView", Page.User.Identity.Name) == null) || _useDeploymentFilter)
                {
                    Dictionary<int, string> userGroups = GlobalSettings.UserSecurityGroups();

                    // Null after a Refresh; otherwise it keeps items added earlier in the same
                    // request.
                    if (allowedSoftware == null) allowedSoftware = new List<SoftwareItem>();
                    IList<SoftwareItem> source = null;

                    // if original list of software has been stored in viewstate, use that
                    if (ViewState["OriginalViewFilter"] != null)
                        source = (ViewState["OriginalViewFilter"] as List<SoftwareItem>);

                    // fallback to GlobalSettings only if no original list has been stored
                    if (source == null)
                    {
                        // The session copy of the software objects is cleared only when the
                        // per-user view cache is also empty, before PortalSoftwareList is called.
                        if (Caching.GetCustom("SoftwareView", Page.User.Identity.Name) == null)
                            HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalSoftwareObjects.ToString()] = null;

                        source = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name);
                    }

                    // Fetched again here because this method also runs on postbacks where
                    // SetPermissions left scItem from an earlier lookup or null.
                    scItem = SystemClass.GetItem("packages");
                    SystemClassItem tsSc = SystemClass.GetItem("tasksequence");

                    // A local instance that hides the static ws field; every group permission
                    // found is recorded in it through AddInstancePermissionItem.
                    InstancePermissions ws = new InstancePermissions();

                    foreach (SoftwareItem swItem in source)
                    {
                        //check permissions
                        switch (swItem.PackageTypeId)
                        {
                            case (int)Core.DAL.Software.SoftwareType.TaskSequence:
                                // OSD task sequences are never added to the list.
                                if (!swItem.IsOSDTaskSequence)
                                {
                                    // Admins, holders of task sequence view, and owners go down
                                    // this path; non-admins still loop over their groups, and an
                                    // item is added once for each group that qualifies.
                                    if (IsSystemAdmin || TSViewPermission ||
                                        swItem.Owner.ToLower() == Page.User.Identity.Name.ToLower())
                                    {
                                        if (!IsSystemAdmin)
                                        {
                                            foreach (KeyValuePair<int, string> ugItem in userGroups)
                                            {
                                                SecurityInstancePermissionItem siPerm =
                                                    SecurityInstancePermission.GetItem(tsSc.Id, swItem.Id.ToString(),
                                                        ugItem.Key);
                                                if (siPerm != null)
                                                {
                                                    ws.AddInstancePermissionItem(tsSc.Id, swItem.Id,
                                                        siPerm.Permissions);
                                                    int perms = siPerm.Permissions;

                                                    // The lowest permission bit is the same access test
                                                    // LoadViews uses; the class flag or ownership also
                                                    // qualifies, so here a group record only matters for
                                                    // recording its permissions.
                                                    if (((perms & 1) > 0 || TSViewPermission) || swItem.Owner.ToLower() == Page.User.Identity.Name.ToLower())
                                                    {
                                                        allowedSoftware.Add(swItem);
                                                    }
                                                }
                                                else
                                                {
                                                    if (TSViewPermission || swItem.Owner.ToLower() == Page.User.Identity.Name.ToLower())
                                                    {
                                                        allowedSoftware.Add(swItem);
                                                    }
                                                }
                                            }
                                        }
                                        else
                                            allowedSoftware.Add(swItem);
                                    }
                                    else
                                    {
                                        // Without class view or ownership, an item is added only
                                        // when some group's instance permission has the lowest bit
                                        // set; with no user groups, nothing is added.
                                        foreach (KeyValuePair<int, string> ugItem in userGroups)
                                        {
                                            SecurityInstancePermissionItem siPerm =
                                                SecurityInstancePermission.GetItem(tsSc.Id, swItem.Id.ToString(),
                                                    ugItem.Key);
                                            if (siPerm != null)
                                            {
                                                ws.AddInstancePermissionItem(tsSc.Id, swItem.Id, siPerm.Permissions);
                                                
                                                int perms = siPerm.Permissions;

                                                if ((perms & 1) > 0)
                                                {
                                                    allowedSoftware.Add(swItem);
                                                }
                                            }
                                        }
                                    }
                                }
                                break;
                            // Every package type other than task sequence follows the same rules,
                            // using the packages class and ViewPermission.
                            default: //Software
                                if (IsSystemAdmin || ViewPermission || swItem.Owner.ToLower() == Page.User.Identity.Name.ToLower())
                                {
                                    if (!IsSystemAdmin)
                                    {
                                        // For a non-admin with no user groups this loop adds
                                        // nothing, even for items the user owns.
                                        foreach (KeyValuePair<int, string> ugItem in userGroups)
                                        {
                                            SecurityInstancePermissionItem siPerm =
                                                SecurityInstancePermission.GetItem(scItem.Id, swItem.Id.ToString(),
                                                    ugItem.Key);
                                            if (siPerm != null)
                                            {
                                                ws.AddInstancePermissionItem(scItem.Id, swItem.Id, siPerm.Permissions);
                                                
                                                int perms = siPerm.Permissions;

                                                if (((perms & 1) > 0 || ViewPermission) || swItem.Owner.ToLower() == Page.User.Identity.Name.ToLower())
                                                {
                                                    allowedSoftware.Add(swItem);
                                                }
                                            }
                                            else
                                            {
                                                if (ViewPermission || swItem.Owner.ToLower() == Page.User.Identity.Name.ToLower()) allowedSoftware.Add(swItem);
                                            }
                                        }
                                    }
                                    else
                                        allowedSoftware.Add(swItem);
                                }
                                else
                                {
                                    foreach (KeyValuePair<int, string> ugItem in userGroups)
                                    {
                                        SecurityInstancePermissionItem siPerm =
                                            SecurityInstancePermission.GetItem(scItem.Id, swItem.Id.ToString(),
                                                ugItem.Key);
                                        if (siPerm != null)
                                        {
                                            ws.AddInstancePermissionItem(scItem.Id, swItem.Id, siPerm.Permissions);
                                            int perms = siPerm.Permissions;
                                            if ((perms & 1) > 0) allowedSoftware.Add(swItem);
                                        }
                                    }
                                }
                                break;
                        }
                    }

                    // Removes repeats caused by several qualifying groups; the repeats are the
                    // same objects taken from the source list, so default equality matches them.
                    allowedSoftware = allowedSoftware.Distinct().ToList();
                    // The result is cached per user under "SoftwareView" and later read back by
                    // TabClick and this method.
                    Caching.AddCustom("SoftwareView", Page.User.Identity.Name, allowedSoftware);
                }

                // Always binds from the cache, whether it was just rebuilt or skipped.
                RadGridSoftware.DataSource = Caching.GetCustom("SoftwareView", Page.User.Identity.Name);

                // Filter functions are reapplied after each bind because columns can be rebuilt
                // with their defaults.
                SetColumnFilterFunctions();
            }
            else
            {
                gui.ShowNotification(
                    "No view is selected. If you have no views available, contact your administrator to gain access.",
                    RadAlertIconType.Warning, Page);
            }
        }

        /// <summary>
        /// Builds the list of views the user may pick, once per page instance, keeping it in
        /// ViewState. Users with view permission on the softwareview class, and system admins, get
        /// every view; others get a view when any of their groups has the lowest instance
        /// permission bit on it. If nothing qualifies, the view linked to the "SoftwareView_1"
        /// filter is offered.
        /// </summary>
        private void LoadViews()
        {
            Dictionary<int, string> userGroups = GlobalSettings.UserSecurityGroups();
            List<SoftwareViewItem> userViewsList = null;

            if (ViewState["allowedSoftwareViews"] == null)
            {
                SystemClassItem scViews = SystemClass.GetItem("softwareview");
                var portalSuperAdmin = HasClassPermission(scViews.Id, PermissionType.view) || IsSystemAdmin;
                IList<SoftwareViewItem> allViews = SoftwareView.GetAll();

                userViewsList = new List<SoftwareViewItem>();

                foreach (SoftwareViewItem viewItem in allViews)
                {
                    if (!portalSuperAdmin) //not an admin
                    {
                        foreach (KeyValuePair<int, string> ug in userGroups)
                        {
                            SecurityInstancePermissionItem ws =
                                SecurityInstancePermission.GetItem(scViews.Id, viewItem.Id.ToString(), ug.Key);
                            if (ws != null)
                            {
                                int perms = ws.Permissions;
                                if ((perms & 1) > 0)
                                {
                                    Logging.Trace(LogLevel.Debug, "Software View",
                                        "Security Group '" + ug.Value + "' has access to Software View '" + viewItem.Name + "', adding to list.");
                                    userViewsList.Add(viewItem);
                                    // Stops at the first group that grants access, so each view is
                                    // added at most once.
                                    break;
                                }
                                else
                                {
                                    Logging.Trace(LogLevel.Debug, "Software View",
                                        "Security Group '" + ug.Value + "' does not have access to Software View '" + viewItem.Name + "'.");
                                }
                            }
                        }
                    }
                    else
                    {
                        Logging.Trace(LogLevel.Debug, "Software View",
                            Page.User.Identity.Name + " has class permissions access to Software View '" + viewItem.Name +
                            "'. (IsSuperAdmin : " + IsSystemAdmin + ")");
                        userViewsList.Add(viewItem);
                    }
                }

                // Fallback for users with no granted views; if that filter or its view is missing,
                // the list stays empty and NeedDataSource shows its warning.
                if (userViewsList.Count == 0)
                {
                    // we should default to giving the user the view of the default filter (SoftwareView_1)
                    FilterItem defaultFilter = Filter.GetItem("SoftwareView_1");
                    if (defaultFilter != null)
                    {
                        SoftwareViewItem defaultView = allViews.FirstOrDefault(x => x.FK_FilterID == defaultFilter.Id);
                        if (defaultView != null) userViewsList.Add(defaultView);
                    }
                }

                ViewState["allowedSoftwareViews"] = userViewsList;
            }
            else
                userViewsList = ((ViewState["allowedSoftwareViews"]) as List<SoftwareViewItem>);

            Logging.Trace(LogLevel.Debug, "Software View",
                Page.User.Identity.Name + " has access to " + userViewsList.Count + " Software Views.");

            _radComboBoxViews.DataSource = userViewsList;
            // The combo uses the field names given by the SoftwareViewItem.Field enum for its text
            // and value.
            _radComboBoxViews.DataTextField = SoftwareViewItem.Field.Name.ToString();
            _radComboBoxViews.DataValueField = SoftwareViewItem.Field.ID.ToString();
            _radComboBoxViews.DataBind();
        }

        /// <summary>
        /// Applies the selected view: reuses the view object in ViewState when its stored name
        /// matches the selection, loads the saved column layout when the view has one and no view
        /// name is stored yet, then loads, applies and records the view's filter. The selected name
        /// is stored last, so the next call reuses the cached objects.
        /// </summary>
        private void LoadCurrentView()
        {
            if (_radComboBoxViews.Items.Count > 0 && _radComboBoxViews.SelectedItem != null)
            {
                SoftwareViewItem sv = null;

                Logging.Trace(LogLevel.Debug, "Software View",
                    "Processing current Software View '" + _radComboBoxViews.SelectedItem.Text + "'");

                if (ViewState["currentSoftwareViewName"] != null && ViewState["currentSoftwareView"] != null)
                {
                    if (ViewState["currentSoftwareViewName"].ToString() == _radComboBoxViews.SelectedItem.Text)
                        sv = ViewState["currentSoftwareView"] as SoftwareViewItem;
                }

                if (sv == null)
                {
                    sv = SoftwareView.GetItem(int.Parse(_radComboBoxViews.SelectedItem.Value));
                    ViewState["currentSoftwareView"] = sv;
                }

                if (sv != null)
                {
                    Logging.Trace(LogLevel.Debug, "Software View",
                        "Loading Software View column definition for view having id '" +
                        _radComboBoxViews.SelectedItem.Value + "'");

                    // Guid.Empty means the view has no stored column layout.
                    if (!sv.ColumnDataKey.Equals(Guid.Empty))
                    {
                        if (ViewState["currentSoftwareViewName"] == null)
                        {
                            if (ViewState["currentSoftwareView"] != null || GridColumnStorageProvider.ExistStateFromStorage(sv.ColumnDataKey.ToString()))
                            {
                                try
                                {
                                    // The view's ColumnDataKey chooses which stored layout
                                    // GridColumnStorageProvider loads.
                                    RadPersistenceManagerSoftwareView.StorageProviderKey = sv.ColumnDataKey.ToString();
                                    RadPersistenceManagerSoftwareView.LoadState();
                                    RadGridSoftware.MasterTableView.Rebind();
                                    RadGridSoftware.Width = Unit.Percentage(100);
                                }
                                catch (Exception ex)
                                {
                                    gui.ShowNotification(
                                        "There was an error loading the view '" +
                                        _radComboBoxViews.SelectedItem?.Text + "' " + ex.Message, RadAlertIconType.Warning, Page);
                                }
                            }
                        }
                    }

                    Logging.Trace(LogLevel.Debug, "Software View", "Loading current filterexpression (ID " + sv.FK_FilterID + ") for Software View '" + _radComboBoxViews.SelectedItem.Text + "'");
                   
                    // An FK_FilterID of 0 or less means the view has no filter.
                    if (sv.FK_FilterID > 0)
                    {
                        FilterItem fi = null;

                        // The cached filter is reused only while the stored view name still
                        // matches the selection; otherwise it is fetched again and cached.
                        if (ViewState["currentSoftwareViewFilter"] != null && ViewState["currentSoftwareViewName"] != null && ViewState["currentSoftwareViewName"].ToString() == _radComboBoxViews.SelectedItem.Text)
                        {
                            fi = ViewState["currentSoftwareViewFilter"] as FilterItem;
                        }
                        else
                        {
                            fi = Filter.GetItem(sv.FK_FilterID);
                            ViewState["currentSoftwareViewFilter"] = fi;
                        }

                        if (fi != null)
                        {
                            try
                            {
                                Logging.Trace(LogLevel.Debug, "Software View", "Processing filter for Software View '" + _radComboBoxViews.SelectedItem.Text + "'");
                                
                                RadFilterView.LoadSettings(fi.Expression);
                                RadFilterView.FireApplyCommand();
                                // Captures the grid filter produced by the view's filter;
                                // PreRender combines it with any filter the user types in a
                                // column.
                                ViewState["CurrentViewFilterExpression"] = RadGridSoftware.MasterTableView.FilterExpression;
                                SetColumnFilterFunctions();
                                Logging.Trace(LogLevel.Debug, "Software View", "Filter for Software View '" + _radComboBoxViews.SelectedItem.Text + "' is now applied.");
                            }
                            catch (Exception ex)
                            {
                                Logging.Trace(LogLevel.Error, "Software View", "Error processing filter for Software View '" + _radComboBoxViews.SelectedItem.Text + "'. " + ex.Message);
                                gui.ShowNotification("There was an error loading the filtered software items for the view '" + _radComboBoxViews.Text + "' " + ex.Message, RadAlertIconType.Warning, Page);
                            }
                        }

                    }

                }
                ViewState["currentSoftwareViewName"] = _radComboBoxViews.SelectedItem.Text;
            }
        }

        /// <summary>
        /// Non-boolean columns filter with Contains; boolean columns get their filter icon shown
        /// instead.
        /// </summary>
        private void SetColumnFilterFunctions()
        {
            foreach (GridColumn column in RadGridSoftware.MasterTableView.Columns)
            {
                if (column.DataTypeName != "System.Boolean")
                    column.CurrentFilterFunction = GridKnownFunction.Contains;
                else
                    column.ShowFilterIcon = true;
            }
        }

        #region Overview

        private void SetDefaultOverview()
        {
            LabelName.Text = "N/A";
            LabelType.Text = "N/A";
            LabelPrice.Text = "N/A";
            LabelSWOrder.Text = "N/A";
            LabelRegistered.Text = "N/A";
            LabelPackageID.Text = "N/A";
        }

        /// <summary>
        /// Fills the Overview labels for the selected package, with "N/A" for empty text values. In
        /// deployment mode it selects the deployments tab instead, selects the matching rows and
        /// binds deployment summaries filtered by CI_ID. With no selection outside deployment mode
        /// it resets to the first tab and the default labels.
        /// </summary>
        private void LoadOverview()
        {
            // In deployment mode the package comes from the query string; otherwise from the
            // hidden field set for the selected row.
            string selectedPackageID = _useDeploymentFilter ? _packageId : HiddenFieldPackageID.Value;
            SoftwareItem selectedSoftwareItem = null;

            if (selectedPackageID != string.Empty)
            {
                selectedSoftwareItem = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name)
                    .FirstOrDefault(x => x.PackageId == selectedPackageID);
            }

            if (selectedSoftwareItem != null && !_useDeploymentFilter)
            {
                LabelName.Text = !string.IsNullOrEmpty(selectedSoftwareItem.Name)
                    ? selectedSoftwareItem.Name
                    : "N/A";
                LabelType.Text = !string.IsNullOrEmpty(selectedSoftwareItem.PackageTypeIdFormatted)
                    ? selectedSoftwareItem.PackageTypeIdFormatted
                    : "N/A";
                LabelPrice.Text = !string.IsNullOrEmpty(selectedSoftwareItem.PriceFormatted)
                    ? selectedSoftwareItem.PriceFormatted
                    : "N/A";
                LabelSWOrder.Text = !string.IsNullOrEmpty(selectedSoftwareItem.SoftwareOrder.ToString())
                    ? selectedSoftwareItem.SoftwareOrder.ToString()
                    : "N/A";
                LabelRegistered.Text = !string.IsNullOrEmpty(selectedSoftwareItem.CreatedDate.ToString())
                    ? selectedSoftwareItem.CreatedDate.ToString()
                    : "N/A";
                LabelPackageID.Text = !string.IsNullOrEmpty(selectedSoftwareItem.PackageId)
                    ? selectedSoftwareItem.PackageId
                    : "N/A";
            }
            else
            {
                if (_useDeploymentFilter)
                {
                    // Index 7 is the "deployments" tab, the same order CheckQueryString uses.
                    RadTabStripProperties.SelectedIndex = 7;
                    RadPageViewDeployments.Selected = true;

                    if (RadGridSoftware.Items.Count > 0)
                    {
                        foreach (GridDataItem item in RadGridSoftware.Items)
                        {
                            // Every row whose PackageId equals the requested one, ignoring case,
                            // is selected.
                            if (item["PackageId"].Text.Equals(_packageId, StringComparison.InvariantCultureIgnoreCase))
                                item.Selected = true;
                        }

                        var summaries = new DeploymentStatus();

                        // Summaries from a fixed early start date, kept for the known item's
                        // CI_ID, or for _ciId when the item is not found; with _ciId 0 nothing
                        // matches.
                        RadGridDeploymentStatus.DataSource =
                            summaries.GetDeploymentSummaries(new DateTime(2000, 1, 1)).Where(
                                x => selectedSoftwareItem != null ? x.CI_ID == selectedSoftwareItem.CI_ID : _ciId > 0 && x.CI_ID == _ciId);
                        RadGridDeploymentStatus.DataBind();
                    }
                }
                else
                {
                    RadTabStripProperties.SelectedIndex = 0;
                    RadPageView1.Selected = true;

                    SetDefaultOverview();
                }
            }
        }

        #endregion

        #region EVENTS

        /// <summary>
        /// Toolbar actions: dialogs for filter, add and import, CSV and PDF export of the whole
        /// list, and Refresh, which drops the view caches and rebinds.
        /// </summary>
        protected void RadToolBarSoftware_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "filter":
                    gui.OpenRadWindow(
                        "/Pages/Lists/Filter_AddEdit.aspx",
                        550, 300, "Add Filter", true, Page);
                    break;
                case "AddSoftware":
                    // Sets the per-user "skipget_softwareview" flag before opening the add dialog;
                    // the exports, properties and delete do the same.
                    Caching.AddCustom("skipget_softwareview", Page.User.Identity.Name, true);
                    gui.OpenRadWindow(
                        "/Pages/Lists/Software_Add.aspx",
                        550, 650, "Add Software", true, "OnClientClose", Page);
                    break;
                case "Import":
                    gui.OpenRadWindow(
                        "/Pages/OSD/Import.aspx",
                        1024, 700, "Import Software", true, Page);
                    break;
                case "CSV":
                    Caching.AddCustom("skipget_softwareview", Page.User.Identity.Name, true);
                    // IgnorePaging exports every row, not just the current page; the first column
                    // is hidden from the export.
                    RadGridSoftware.ExportSettings.IgnorePaging = true;
                    RadGridSoftware.ExportSettings.ExportOnlyData = true;
                    RadGridSoftware.ExportSettings.Csv.EncloseDataWithQuotes = false;
                    RadGridSoftware.ExportSettings.FileName = "Software (View=" + _radComboBoxViews.Text + ")";
                    RadGridSoftware.ExportSettings.OpenInNewWindow = true;
                    RadGridSoftware.Columns[0].Visible = false;
                    RadGridSoftware.MasterTableView.ExportToCSV();
                    break;
                case "PDF":
                    Caching.AddCustom("skipget_softwareview", Page.User.Identity.Name, true);
                    RadGridSoftware.ExportSettings.IgnorePaging = true;
                    RadGridSoftware.ExportSettings.ExportOnlyData = true;
                    RadGridSoftware.ExportSettings.Pdf.AllowPrinting = true;
                    RadGridSoftware.ExportSettings.Pdf.Author = "Configuration Manager Portal";
                    // 210 mm by 297 mm set as height and width is A4 landscape.
                    RadGridSoftware.ExportSettings.Pdf.PageHeight = Unit.Parse("210mm");
                    RadGridSoftware.ExportSettings.Pdf.PageWidth = Unit.Parse("297mm");
                    RadGridSoftware.ExportSettings.FileName = "Software (View=" + _radComboBoxViews.Text + ")";
                    RadGridSoftware.ExportSettings.OpenInNewWindow = true;
                    RadGridSoftware.Columns[0].Visible = false;
                    RadGridSoftware.MasterTableView.ExportToPdf();
                    break;
                case "Refresh":
                    // Clears the cached allowed views, the current view, the session and cache
                    // software objects and the per-user view list, so LoadViews and NeedDataSource
                    // rebuild from the data store.
                    ViewState["allowedSoftwareViews"] = null;
                    ViewState["currentSoftwareViewName"] = null;
                    ViewState["currentSoftwareView"] = null;
                    HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalSoftwareObjects.ToString()] = null;
                    Caching.Remove(Caching.OBJECT_TYPE.PortalSoftwareObjects, Page.User.Identity.Name);
                    Caching.RemoveCustom("SoftwareView", Page.User.Identity.Name);
                    allowedSoftware = null;
                    RadGridSoftware.Rebind();
                    break;
            }
        }

        /// <summary>
        /// Runs a context-menu action for the selected software, which comes from the deployment
        /// package ID in deployment mode or otherwise from the hidden field. Multi-row actions such
        /// as delete and deploy use the checked rows gathered by CaptureSelectedSoftware instead.
        /// </summary>
        protected void RadMenu1_Action(string menuValue, bool allowed)
        {
            SoftwareItem selectedSoftwareItem = null;

            string selectedPackageID = _useDeploymentFilter ? _packageId : HiddenFieldPackageID.Value;

            if (selectedPackageID != string.Empty)
                selectedSoftwareItem = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name)
                    .FirstOrDefault(x => x.PackageId == selectedPackageID);

            switch (menuValue)
            {
                case "permissions":
                    // Task sequences use the tasksequence class, others the packages class; the
                    // dialog receives the class ID and the item ID.
                    SystemClassItem scItem = SystemClass.GetItem("packages");
                    if (selectedSoftwareItem.PackageTypeId == (int)Core.DAL.Software.SoftwareType.TaskSequence)
                        scItem = SystemClass.GetItem("tasksequence");
                    string windowLocation = string.Format("/Dialogs/Permissions.aspx?type=I&id={0}&key={1}", scItem.Id,
                        selectedSoftwareItem.Id);
                    gui.OpenRadWindow(windowLocation, 500, 400, "Permissions", true, Page);

                    break;
                case "properties":
                    Caching.AddCustom("skipget_softwareview", Page.User.Identity.Name, true);
                    gui.OpenRadWindow("/Pages/Packages/Properties.aspx?ID=" + selectedSoftwareItem.Id, 590, 630,
                        "Software Properties", true, WindowBehaviors.Close | WindowBehaviors.Move, false, "OnClientClose", Page);
                    break;
                case "delete":
                    Caching.AddCustom("skipget_softwareview", Page.User.Identity.Name, true);

                    // Capturing happens before clearing, because the checked IDs are needed for
                    // both the permission check and the delete.
                    CaptureSelectedSoftware();
                    // Without class delete permission, the whole delete stops if any checked item
                    // is neither owned by the user nor covered by an instance delete permission;
                    // three checked items with one refused delete nothing, and no message is
                    // shown.
                    if (!DeletePermission && checkedSoftware.Any(x => !HasInstanceDeletePermission(x))) break;
                    ClearSelectedSoftware();

                    if (checkedSoftware != null)
                    {
                        // A single task sequence is deleted in the request; a single other item is
                        // unpublished on a background thread.
                        if (checkedSoftware.Count == 1)
                        {
                            SoftwareItem item = checkedSoftware[0];
                            if (item != null)
                            {
                                if (item.PackageTypeId == (int)Core.DAL.Software.SoftwareType.TaskSequence)
                                {
                                    GarneRel.Core.TaskSequence taskSequence = new GarneRel.Core.TaskSequence(item.PackageId);
                                    taskSequence.logUser = Page.User.Identity.Name;
                                    taskSequence.DeleteTaskSequence();
                                    Caching.RemoveCustom("SoftwareView", Page.User.Identity.Name);
                                }
                                else
                                {
                                    List<SoftwareItem> list = new List<SoftwareItem> {item}; //convert to list

                                    UnpublishPackageThread w = new UnpublishPackageThread(list);
                                    w.logUserName = Page.User.Identity.Name;
                                    // The thread name joins action, user, a new GUID, "Portal" and
                                    // "false" with '|'; IsBackground lets the process end without
                                    // waiting for it.
                                    Thread ut = new Thread(w.Unpublish)
                                    {
                                        Name =
                                            "DeleteSoftware" + "|" + Page.User.Identity.Name + "|" + Guid.NewGuid() +
                                            "|" + "Portal" + "|" + "false",
                                        Priority = ThreadPriority.AboveNormal,
                                        IsBackground = true
                                    };
                                    ut.Start();
                                    Caching.RemoveCustom("SoftwareView", Page.User.Identity.Name);
                                }

                                gui
                                    .ShowNotification(
                                        "The software is now being deleted, please allow a few minutes before it completes.",
                                        RadAlertIconType.Information, Page);
                            }
                        }
                        else
                            if (checkedSoftware != null) DeleteMultiple(checkedSoftware);
                    }
                    break;
                case "retire":
                    // Only applications can be retired; other types do nothing.
                    if (selectedSoftwareItem.PackageTypeId == (int)Core.DAL.Software.SoftwareType.Applications)
                    {
                        // A false result is reported as the application already being retired.
                        if (ApplicationManagement.RetireApplicationByPackageID(selectedSoftwareItem.PackageId))
                        {
                            selectedSoftwareItem.IsExpired = true;
                            selectedSoftwareItem.Save();

                            gui.ShowNotification("'" + selectedSoftwareItem.Name + "' is now marked as retired.",
                                RadAlertIconType.Information, Page);
                        }
                        else
                            gui.ShowNotification("'" + selectedSoftwareItem.Name + "' is already marked as retired !",
                                RadAlertIconType.Warning, Page);
                    }
                    break;
                case "deploysw":
                case "deployswfull":
                case "deployswquick":
                    {
                        if (ws == null)
                            ws = new DistSelection();

                        // The shared static selection is emptied before it is filled with the
                        // checked items.
                        ws.ClearSoftwareList();

                        CaptureSelectedSoftware();

                        foreach (SoftwareItem sw in checkedSoftware)
                        {
                            // Applications use the action "Install"; other packages use the name
                            // of their first program from TransformToAction, or an empty string.
                            string action =
                                sw.PackageTypeId == (int)Core.DAL.Software.SoftwareType.Applications ? "Install" : TransformToAction(sw.PackageId);

                            ws.AddSoftware(sw.Id, sw.Name, sw.PackageTypeId.ToString(), action);
                        }

                        ClearSelectedSoftware();

                        var quickDeployEnabled = Security.IsPortalSuperAdmin() ||
                                                 GlobalSettings.GetPageAreas()
                                                     .Any(x => x.Area == "NewDeploySWQuick");
                        var standardDeployEnabled = Security.IsPortalSuperAdmin() ||
                                                    GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull");

                        string wizardOption = string.Empty;
                        string wizardTitle = "Software Deployment";

                        // With both variants allowed, the menu value picks the wizard type; with
                        // only one allowed, that one is used whatever was clicked; with neither,
                        // the wizard opens with no type and the default title.
                        if (quickDeployEnabled && standardDeployEnabled)
                        {
                            if (menuValue == "deployswfull")
                            {
                                wizardOption = "?wizardtype=standard";
                                wizardTitle = "Standard Software Deployment";
                            }
                            else if (menuValue == "deployswquick")
                            {
                                wizardOption = "?wizardtype=quick";
                                wizardTitle = "Quick Software Deployment";
                            }
                            else if (menuValue == "deploysw")
                            {
                                wizardOption = "?wizardtype=both";
                                wizardTitle = "Software Deployment";
                            }
                        }
                        else if (quickDeployEnabled)
                        {
                            wizardOption = "?wizardtype=quick";
                            wizardTitle = "Quick Software Deployment";
                        }
                        else if (standardDeployEnabled)
                        {
                            wizardOption = "?wizardtype=standard";
                            wizardTitle = "Standard Software Deployment";
                        }

                        gui.OpenRadWindow("/pages/distribution/deploywizard.aspx" + wizardOption, 1200, 650, wizardTitle, true, WindowBehaviors.Resize | WindowBehaviors.Move, false, Page);
                        Session["fromView"] = "software";
                        
                    }
                    break;
                case "dp":
                    gui.OpenRadWindow("/pages/packages/DP_View.aspx?PackageID=" + selectedSoftwareItem.PackageId,
                        800,
                        570,
                        "Content Status", true
                        , Page);
                    break;
            }
        }

        /// <summary>
        /// Returns the Name of the first global program row whose PkgID equals the package ID, or
        /// an empty string when none matches.
        /// </summary>
        protected string TransformToAction(string packageId)
        {
            string action =
                GarneRel.Core.GlobalSettings.GlobalPrograms().AsEnumerable()
                    .Where(r => r.Field<string>("PkgID") == packageId).Select(s => s.Field<string>("Name"))
                    .FirstOrDefault();
            return action ?? string.Empty;
        }

        /// <summary>
        /// Turns the comma-separated package IDs in the hidden field into SoftwareItems from the
        /// portal list, skipping IDs that match nothing; an empty field splits into one empty
        /// string and gives an empty list.
        /// </summary>
        private void CaptureSelectedSoftware()
        {
            checkedSoftware = new List<SoftwareItem>();

            Dictionary<int, string> temp = new Dictionary<int, string>();

            List<string> packageIds = HiddenFieldSelectedPackageIDs.Value.Split(',').ToList();

            foreach (string selectedPackageID in packageIds)
            {
                SoftwareItem selectedSoftwareItem = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name)
                    .FirstOrDefault(x => x.PackageId == selectedPackageID);

                if (selectedSoftwareItem != null)
                {
                    checkedSoftware.Add(selectedSoftwareItem);
                    if (!temp.ContainsKey(selectedSoftwareItem.Id))
                        temp.Add(selectedSoftwareItem.Id, selectedSoftwareItem.Name);
                }
            }
        }

        /// <summary>
        /// True when the user owns the item or any of the user's security groups has a Delete
        /// override on it.
        /// </summary>
        private bool HasInstanceDeletePermission(SoftwareItem item)
        {
            if (string.Equals(item.Owner, Page.User.Identity.Name, StringComparison.OrdinalIgnoreCase)) return true;
            // Task sequences are checked against the tasksequence class and all other types
            // against the packages class.
            SystemClassItem itemClass = SystemClass.GetItem(item.PackageTypeId == (int)Core.DAL.Software.SoftwareType.TaskSequence ? "tasksequence" : "packages");
            return HasInstancePermission(itemClass.Id, item.Id.ToString(), PermissionType.delete);
        }

        /// <summary>
        /// Unchecks the client-check box in each current grid row; the first control in that cell
        /// must be a CheckBox.
        /// </summary>
        private void ClearSelectedSoftware()
        {
            foreach (GridDataItem dataItem in RadGridSoftware.Items)
            {
                CheckBox cb = (CheckBox) dataItem["SoftwareClientCheckColumn"].Controls[0];
                if (cb.Checked)
                    cb.Checked = false;
            }
        }

        /// <summary>
        /// Unpublishes the given items on the request thread, then reports how many, using "item"
        /// for one and "items" for more.
        /// </summary>
        private void DeleteMultiple(List<SoftwareItem> software)
        {
            UnpublishPackageThread unpubWorker = new UnpublishPackageThread(software);
            unpubWorker.logUserName = Page.User.Identity.Name;
            unpubWorker.Unpublish();

            gui
                .ShowNotification(
                    "Deleted " + software.Count + "  software item" + (software.Count > 1 ? "s" : "") +
                    ". Please allow a few minutes before it completes.",
                    RadAlertIconType.Information, Page);
        }

        #endregion

        #region DeploymentStatus

        /// <summary>
        /// Rebinds the software grid from the cached list, finds the selected item, then fills the
        /// clicked tab's grid or labels. The deployment types tab is shown only when the hidden
        /// application flag parses as true.
        /// </summary>
        protected void RadTabStripProperties_TabClick(object sender, RadTabStripEventArgs e)
        {
            RadGridSoftware.DataSource = Caching.GetCustom("SoftwareView", Page.User.Identity.Name);
            RadGridSoftware.Rebind();

            SoftwareItem selectedSoftwareItem = null;
            string selectedPackageID = _useDeploymentFilter ? _packageId : HiddenFieldPackageID.Value;

            if (selectedPackageID != string.Empty)
                selectedSoftwareItem = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name)
                    .FirstOrDefault(x => x.PackageId == selectedPackageID);

            if (selectedSoftwareItem != null)
            {
                bool isApplication = true;
                // TryParse replaces the true default with false when the field is empty or not a
                // boolean, so the tab is hidden then.
                bool.TryParse(HiddenFieldIsApplication.Value, out isApplication);

                RadTabStripProperties.Tabs.FindTabByValue("dt").Visible = isApplication;

                switch (e.Tab.Value)
                {
                    case "overview":
                        LabelName.Text = selectedSoftwareItem.Name;
                        LabelType.Text = selectedSoftwareItem.PackageTypeIdFormatted;
                        // The currency goes before or after the price depending on
                        // SoftwareOrderCurrencyIsPrefixed, e.g. "EUR 10" or "10 EUR".
                        LabelPrice.Text = Settings.SoftwareOrderCurrencyIsPrefixed
                            ? Settings.SoftwareOrderCurrency
                              + " " + selectedSoftwareItem.Price
                            : selectedSoftwareItem.Price
                              + " " + Settings.SoftwareOrderCurrency;
                        LabelSWOrder.Text = selectedSoftwareItem.SoftwareOrder.ToString();
                        LabelPackageID.Text = selectedSoftwareItem.PackageId;
                        LabelRegistered.Text = selectedSoftwareItem.CreatedDate.ToString();
                        break;
                    case "dp":
                        var dpItems = new List<DPItem>();

                        var dpList = Query.GetDistributionPointsEx();
                        var assignedDPs = Query.GetPackageDistributionPoints(selectedSoftwareItem.PackageId);
                        var assignedDPGroups = Query.GetPackageDistributionPointGroups(selectedSoftwareItem.PackageId);

                        foreach (DataRow dr in assignedDPs.Rows)
                        {
                            DPItem dpItem = new DPItem();
                            dpItem.Type = "Distribution Point";
                            // Each assigned point's ServerNALPath is matched against the full
                            // point list to get its ServerName.
                            dpItem.Name = dpList.AsEnumerable()
                                .FirstOrDefault(x => x.Field<string>("NALPath") == dr["ServerNALPath"].ToString())[
                                    "ServerName"].ToString();
                            dpItem.SiteCode = dr["Sitecode"].ToString();
                            dpItems.Add(dpItem);
                        }

                        // Distribution point groups are added after the single points, with their
                        // group name and site code.
                        foreach (DataRow r in assignedDPGroups.Rows)
                        {
                            DPItem dpItem = new DPItem();
                            dpItem.Type = "Distribution Point Group";
                            dpItem.Name = r["GroupName"].ToString();
                            dpItem.SiteCode = r["SiteCode"].ToString();
                            dpItems.Add(dpItem);
                        }

                        RadGridDP.DataSource = dpItems;
                        RadGridDP.DataBind();

                        break;
                    case "dt":

                        var data = GarneRel.ConfigMgr.ApplicationManagement.GetDeploymentTypes(
                            selectedSoftwareItem.PackageId);

                        var dts = new List<DTEntry>();
                            
                        // Each entry is a property bag; only LocalizedDisplayName, Technology and
                        // IsSuperseded are read, and missing keys leave the defaults.
                        foreach (var item in data)
                        {
                            DTEntry dtEntry = new DTEntry();

                            foreach (var i in item.Value)
                            {
                                if (i.Key == "LocalizedDisplayName") dtEntry.Name = i.Value.ToString();
                                if (i.Key == "Technology") dtEntry.Technology = i.Value.ToString();
                                if (i.Key == "IsSuperseded") dtEntry.IsSuperseded = (bool)i.Value;

                            }
                            dts.Add(dtEntry);
                        }

                        RadGridDT.DataSource = dts;
                        RadGridDT.DataBind();
                        
                        break;
                    case "mdtroles":
                        RadGridLinkedRoles.DataSource = GarneRel.MDT.Query.GetRolesByPackage(
                            selectedSoftwareItem.PackageId);
                        RadGridLinkedRoles.DataBind();
                        break;
                    case "addremove":
                        RadGridAddRemove.DataSource = GarneRel.MDT.Query.GetPackageMappingByPackageID(
                            selectedSoftwareItem.PackageId);
                        RadGridAddRemove.DataBind();
                        break;
                    // The supersedence tab binds nothing.
                    case "supersedence":
                        break;
                    case "resources":
                        // Data object to fill grid on page
                        List<AssignedResources> resources = new List<AssignedResources>();
                        // Reference to our result set
                        DataTable dt = null;
                        // Check if an application
                        if (selectedSoftwareItem.PackageTypeIdFormatted == "Application")
                        {
                            // Applications read their assigned resources through the application
                            // query and label the offer column "Action"; others use the package
                            // query and "Program Name".
                            dt = Query.GetAssignedApplicationResourcesByPackageID(selectedSoftwareItem.PackageId);
                            RadGridAssigned.MasterTableView.GetColumnSafe("OfferName").HeaderText = "Action";
                        }
                        else
                        {
                            dt = Query.GetAssignedPackageResourcesByPackageID(selectedSoftwareItem.PackageId);
                            RadGridAssigned.MasterTableView.GetColumnSafe("OfferName").HeaderText = "Program Name";
                        }
                        // Let's iterate through our results
                        foreach (DataRow row in dt.Rows)
                        {
                            {
                                // Create an instance of our AssignedResources
                                AssignedResources resEntry = new AssignedResources();
                                // Name and OfferName are copied from each row; the resource type
                                // code is turned into a word below.
                                resEntry.Name = row["Name"].ToString();
                                resEntry.OfferName = row["OfferName"].ToString();
                                // Translate the resource type number to a descriptive word
                                if (row["ResourceType"].ToString() == "5")
                                    resEntry.ResourceType = "Computer";
                                else if (row["ResourceType"].ToString() == "4")
                                    resEntry.ResourceType = "User";
                                else if (row["ResourceType"].ToString() == "3")
                                    resEntry.ResourceType = "User Group";
                                else if (row["ResourceType"].ToString() == "2")
                                    resEntry.ResourceType = "Unknown";
                                else
                                    resEntry.ResourceType = "Device";

                                // We don't want duplicates
                                if (!resources.Any(x => x.Name == resEntry.Name))
                                {
                                    // Only the first row for each Name is kept, so a resource
                                    // targeted by two offers shows the first offer only.
                                    resources.Add(resEntry);
                                }


                            }

                        }

                        RadGridAssigned.DataSource = resources;
                        RadGridAssigned.DataBind();
                        break;
                    case "collections":
                        // Uses the application collections query for every package type; only the
                        // column header depends on the type.
                        var collectionData = Query.GetAssignedApplicationCollectionsByPackageID(selectedSoftwareItem.PackageId);
                        var filteredData = new Dictionary<string, string>();

                        // keep one entry per collection
                        foreach (DataRow row in collectionData.Rows)
                        {
                            string assignment = string.Empty;
                            // The first OfferName per CollectionName wins; later rows for the same
                            // collection are skipped.
                            if (!filteredData.TryGetValue(row["CollectionName"].ToString(), out assignment))
                                filteredData.Add(row["CollectionName"].ToString(), row["OfferName"].ToString());
                        }

                        if (selectedSoftwareItem.PackageTypeIdFormatted == "Application")
                            RadGridAssignedCollections.MasterTableView.GetColumnSafe("OfferName").HeaderText = "Action";
                        else
                            RadGridAssignedCollections.MasterTableView.GetColumnSafe("OfferName").HeaderText = "Program Name";

                        // The dictionary binds as key/value pairs of collection name and offer
                        // name.
                        RadGridAssignedCollections.DataSource = filteredData;
                        RadGridAssignedCollections.DataBind();

                        break;
                    case "deployments":
                        var deployment = new DeploymentStatus();
                        // Applications are matched by CI_ID, and only when it is above 0; other
                        // types are matched by PackageID. Without a usable key an empty array is
                        // bound so the grid shows no rows.
                        if (selectedSoftwareItem.PackageTypeId == (int)Core.DAL.Software.SoftwareType.Applications)
                        {
                            if (selectedSoftwareItem.CI_ID > 0)
                            {
                                RadGridDeploymentStatus.DataSource =
                                    deployment.GetDeploymentSummaries(new DateTime(2000, 1, 1)).Where(x => x.CI_ID == selectedSoftwareItem.CI_ID);
                            }
                            else
                            {
                                RadGridDeploymentStatus.DataSource = new string[] {};
                            }
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(selectedSoftwareItem.PackageId))
                            {
                                RadGridDeploymentStatus.DataSource =
                                    deployment.GetDeploymentSummaries(new DateTime(2000, 1, 1)).Where(
                                        x => x.PackageID == selectedSoftwareItem.PackageId);
                            }
                            else
                            {
                                RadGridDeploymentStatus.DataSource = new string[] { };
                            }
                        }
                        RadGridDeploymentStatus.DataBind();
                        break;
                }
            }
        }

        #endregion

        #region RadComboBoxViews Events

        /// <summary>
        /// Changing the view clears the cached view name and object so LoadCurrentView fetches the
        /// new view and applies its layout and filter.
        /// </summary>
        protected void RadComboBoxViews_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            ViewState["currentSoftwareViewName"] = null;
            ViewState["currentSoftwareView"] = null;
            LoadCurrentView();
        }

        #endregion

        #region RadGridSoftwareView Events

        /// <summary>
        /// Row shape for the deployment types tab.
        /// </summary>
        private class DTEntry
        {
            public string Name { get; set; }
            public string Technology { get; set; }
            public bool IsSuperseded { get; set; }
        }

        /// <summary>
        /// Row shape for the distribution points tab; a row is either a single point or a point
        /// group.
        /// </summary>
        private class DPItem
        {
            public string Name { get; set; }
            public string Type { get; set; }
            public string SiteCode { get; set; }
            public string NALPath { get; set; }
        }

        /// <summary>
        /// Makes the header select-all box post back and handles it on the server, where it can
        /// check rows beyond the current page.
        /// </summary>
        protected void RadGridSoftware_ItemCreated(object sender, GridItemEventArgs e)
        {
            switch (e.Item.ItemType)
            {
                case GridItemType.Header:
                    GridHeaderItem headerItem = (GridHeaderItem) e.Item;
                    CheckBox selectAll = (CheckBox) (headerItem["SoftwareClientCheckColumn"].Controls[0]);
                    selectAll.AutoPostBack = true;
                    selectAll.CheckedChanged += CheckAll_CheckedChanged;
                    break;
            }
        }

        /// <summary>
        /// Checks or unchecks every row: paging is switched off and the grid rebound so all rows
        /// exist as items, each box is set, the selection is captured and paging is turned back on.
        /// The state goes through the cache because the header box is rebuilt by the rebind.
        /// </summary>
        protected void CheckAll_CheckedChanged(object sender, EventArgs e)
        {
            Caching.AddCustom("SoftwareViewCheckAll", Page.User.Identity.Name, ((CheckBox) sender).Checked);
            RadGridSoftware.MasterTableView.AllowPaging = false;
            RadGridSoftware.MasterTableView.Rebind();

            foreach (GridDataItem dataItem in RadGridSoftware.Items)
            {
                CheckBox cBox = (CheckBox) (dataItem["SoftwareClientCheckColumn"].Controls[0]);
                cBox.Checked = ((CheckBox) sender).Checked;
            }

            // Captures the IDs held in the hidden field; setting the server-side boxes does not
            // update that field.
            CaptureSelectedSoftware();

            RadGridSoftware.MasterTableView.AllowPaging = true;

            foreach (GridItem item in RadGridSoftware.MasterTableView.GetItems(GridItemType.Header))
            {
                GridHeaderItem headerItem = (GridHeaderItem) item;
                CheckBox selectAll = (CheckBox) (headerItem["SoftwareClientCheckColumn"].Controls[0]);
                selectAll.Checked =
                    (bool)
                    Caching.GetCustom("SoftwareViewCheckAll", Page.User.Identity.Name);
            }

            Caching.RemoveCustom("SoftwareViewCheckAll", Page.User.Identity.Name);
        }

        /// <summary>
        /// Bound column filter boxes take 60 percent of the column width.
        /// </summary>
        protected void RadGridSoftware_ColumnCreated(object sender, GridColumnCreatedEventArgs e)
        {
            if (e.Column is GridBoundColumn)
                e.Column.FilterControlWidth = Unit.Percentage(60);
        }

        /// <summary>
        /// On postbacks it joins the user's column filter with the view's filter when they differ.
        /// With grid "A" and view "B" the result is "A AND B"; an empty grid filter gives the view
        /// filter and an empty view filter keeps the grid filter. On the first request it loads the
        /// overview unless a deep link already chose the tab.
        /// </summary>
        protected void RadGridSoftware_PreRender(object sender, EventArgs e)
        {

            if (Page.IsPostBack)
            {
                var gridFilter = RadGridSoftware.MasterTableView.FilterExpression;
                var viewFilter = ViewState["CurrentViewFilterExpression"] as string;

                if (!gridFilter.Equals(ViewState["CurrentViewFilterExpression"]))
                {
                    if (String.IsNullOrEmpty(gridFilter))
                        RadGridSoftware.MasterTableView.FilterExpression = viewFilter;
                    else if (String.IsNullOrEmpty(viewFilter))
                        RadGridSoftware.MasterTableView.FilterExpression = gridFilter;
                    else
                        RadGridSoftware.MasterTableView.FilterExpression = gridFilter + " AND " +
                                                                           ViewState["CurrentViewFilterExpression"];

                    RadGridSoftware.MasterTableView.Rebind();
                }
            }
            else
            {
                if (!requestQuery)
                    LoadOverview();

                //reset
                requestQuery = false;
            }

            // only trigger if there's data
            if (RadGridSoftware.MasterTableView.Items.Count > 0)
                SetColumnFilterFunctions();
        }
        #endregion

        /// <summary>
        /// Opens the detail list for a deployment row. Commands look like "details_x";
        /// "details_status" uses the status button text with dots and spaces removed, e.g. "Req.
        /// Not Met" becomes "reqnotmet". User collections go to the users page, everything else to
        /// the computers page, each only for super admins or users with that browse area.
        /// </summary>
        protected void RadGridDeploymentStatus_OnItemCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem dataItem = e.Item as GridDataItem;
            if (dataItem == null) return;

            // The command name is lowercased before "details_" is removed, so the detail value is
            // always lowercase.
            if (e.CommandName.ToLower().StartsWith("details", StringComparison.InvariantCultureIgnoreCase))
            {
                string details = e.CommandName.ToLower().Replace("details_", String.Empty);

                if (details.Equals("status", StringComparison.InvariantCultureIgnoreCase))
                {
                    var rb = dataItem.FindControl("StatusLabel") as RadButton;
                    details = rb.Text.ToLowerInvariant().Replace(".", String.Empty).Replace(" ", String.Empty).Trim();
                }

                Collection c = new Collection();
                int type = c.GetCollectionType(dataItem["CollectionID"].Text);
                switch (type)
                {
                    case (int)Collection.CollectionType.User:
                        if (Security.IsPortalSuperAdmin() ||
                            GlobalSettings.GetPageAreas().Any(x => x.Area == "BrowseUsers"))
                            Response.Redirect(
                                String.Format(
                                    "/pages/lists/users.aspx?collectionName={0}&collectionId={1}&ciId={2}&packageId={3}&assignmentId={4}&deploymentSoftware={5}&deploymentDate={6}&deploymentStatus={7}",
                                    dataItem["CollectionName"].Text, dataItem["collectionId"].Text,
                                    dataItem["CI_ID"].Text,
                                    dataItem["packageID"].Text, dataItem["assignmentID"].Text,
                                    dataItem["SoftwareName"].Text, dataItem["SummarizationTime"].Text,
                                    details));
                        else
                            gui.ShowNotification("Your current security profile does not allow to view detailed status for users", RadAlertIconType.Warning, Page);
                        break;

                    default: // device
                        if (Security.IsPortalSuperAdmin() ||
                            GlobalSettings.GetPageAreas().Any(x => x.Area == "BrowseComputers"))
                            Response.Redirect(
                                String.Format(
                                    "/pages/lists/computers.aspx?collectionName={0}&collectionId={1}&policyModelID={2}&deploymentID={3}&deploymentSoftware={4}&deploymentDate={5}&deploymentStatus={6}&deploymentIntent={7}",
                                    dataItem["CollectionName"].Text, dataItem["collectionId"].Text,
                                    dataItem["PolicyModelID"].Text,
                                    dataItem["DeploymentID"].Text, dataItem["SoftwareName"].Text,
                                    dataItem["SummarizationTime"].Text, details, dataItem["FeatureTypeString"].Text));
                        else
                            gui.ShowNotification("Your current security profile does not allow to view detailed status for computers", RadAlertIconType.Warning, Page);
                        break;
                }
            }
        }

        /// <summary>
        /// Formats each deployment summary row: zero counts show "-", others are zero-padded to the
        /// cell's original length, and the status button gets the most urgent state with its
        /// colour. Errors come first, then in-progress, unknown and requirements not met; Success
        /// needs successes and nothing else, and a row with no counts shows "No Status".
        /// </summary>
        protected void RadGridDeploymentStatus_OnItemDataBound(object sender, GridItemEventArgs e)
        {
            GridDataItem dataItem = e.Item as GridDataItem;
            if (dataItem == null) return;

            int success = 0;
            int inProgress = 0;
            int unknown = 0;
            int errors = 0;
            int other = 0;

            int.TryParse(dataItem["NumberSuccess"].Text, out success);
            int.TryParse(dataItem["NumberInProgress"].Text, out inProgress);
            int.TryParse(dataItem["NumberUnknown"].Text, out unknown);
            int.TryParse(dataItem["NumberErrors"].Text, out errors);
            int.TryParse(dataItem["NumberOther"].Text, out other);

            // The padding width is the cell's original text length, so "007" stays "007" and "12"
            // stays "12".
            dataItem["NumberInProgress"].Text = inProgress == 0 ? "-" : inProgress.ToString().PadLeft(dataItem["NumberInProgress"].Text.Length, '0');
            dataItem["NumberUnknown"].Text = unknown == 0 ? "-" : unknown.ToString().PadLeft(dataItem["NumberUnknown"].Text.Length, '0');
            dataItem["NumberErrors"].Text = errors == 0 ? "-" : errors.ToString().PadLeft(dataItem["NumberErrors"].Text.Length, '0');
            dataItem["NumberOther"].Text = other == 0 ? "-" : other.ToString().PadLeft(dataItem["NumberOther"].Text.Length, '0');

            // The widths passed here are the already-formatted cell lengths, so a zero count gives
            // a width of 1 for its "-".
            SetLabel(dataItem, inProgress, dataItem["NumberInProgress"].Text.Length, "NumberInProgress");
            SetLabel(dataItem, unknown, dataItem["NumberUnknown"].Text.Length, "NumberUnknown");
            SetLabel(dataItem, errors, dataItem["NumberErrors"].Text.Length, "NumberErrors");
            // The "other" count is shown in the NumberReqsNotMet button.
            SetLabel(dataItem, other, dataItem["NumberOther"].Text.Length, "NumberReqsNotMet");

            // Percentage of successes among all five counts, rounded half away from zero: 3 of 4
            // gives 75, 1 of 8 gives 12.5 and shows 13; with no successes it is 0.
            decimal percentage = success > 0
                ? Math.Round((decimal) success / (decimal) (success + inProgress + unknown + errors + other) * 100m, 0,
                    MidpointRounding.AwayFromZero)
                : decimal.Zero;
            SetSuccessLabel(dataItem, success, dataItem["NumberSuccess"].Text.Length, percentage);

            string status;
            System.Drawing.Color statusColor;

            if (errors > 0)
            {
                status = "Error";
                statusColor = System.Drawing.Color.FromArgb(255, 173, 173);
            }
            else if (inProgress > 0)
            {
                status = "In Progress";
                statusColor = System.Drawing.Color.FromArgb(242, 242, 121);
            }
            else if (unknown > 0)
            {
                status = "Unknown";
                statusColor = System.Drawing.Color.FromArgb(230, 230, 230);
            }
            else if (other > 0)
            {
                status = "Req. Not Met";
                statusColor = System.Drawing.Color.FromArgb(170, 230, 242);
            }
            else if (success > 0 && inProgress + unknown + errors + other == 0)
            {
                status = "Success";
                statusColor = System.Drawing.Color.FromArgb(156, 235, 141);
            }
            else
            {
                status = "No Status";
                statusColor = System.Drawing.Color.FromArgb(230, 230, 230);
            }

            var statusButton = dataItem.FindControl("StatusLabel") as RadButton;
            statusButton.Text = status;
            statusButton.MergeStyle(new Style {BackColor = statusColor});

            RadButton softwareNameButton = (RadButton) dataItem["SoftwareNameClientTemplateColumn"].FindControl("SoftwareNameButton");
            RadLabel softwareNameLabel = (RadLabel) dataItem["SoftwareNameClientTemplateColumn"].FindControl("SoftwareNameLabel");
            string softwareName = dataItem["SoftwareName"].Text;
            softwareNameButton.Text = softwareName;
            softwareNameLabel.Text = softwareName;

            RadButton collectionNameButton = (RadButton) dataItem["CollectionNameClientTemplateColumn"].FindControl("CollectionNameButton");
            RadLabel collectionNameLabel = (RadLabel) dataItem["CollectionNameClientTemplateColumn"].FindControl("CollectionNameLabel");
            string collectionName = dataItem["CollectionName"].Text;
            collectionNameButton.Text = collectionName;
            collectionNameLabel.Text = collectionName;
            collectionNameButton.Visible = true;
            collectionNameLabel.Visible = false;

            // The software name shows as plain text, not a button, only when the name is blank and
            // CI_ID is blank, "0" or not a number.
            string ciId = dataItem["CI_ID"].Text;
            int parsedCiId;
            if ((String.IsNullOrWhiteSpace(ciId) || ciId == "0" || !int.TryParse(ciId, out parsedCiId)) &&
                String.IsNullOrWhiteSpace(softwareName))
            {
                softwareNameButton.Visible = false;
                softwareNameLabel.Visible = true;
            }
        }

        /// <summary>
        /// Writes the count into the named row button, "-" for zero or zero-padded to maxLength
        /// otherwise.
        /// </summary>
        private static void SetLabel(GridDataItem dataItem, int number, int maxLength, string controlId)
        {
            var rb = dataItem.FindControl(controlId) as RadButton;
            rb.Text = number == 0 ? "-" : number.ToString().PadLeft(maxLength, '0');
        }

        /// <summary>
        /// Sets the success button text and shows the percentage label only when it is above 0; the
        /// cell text becomes both joined, e.g. "3 · 75%".
        /// </summary>
        private static void SetSuccessLabel(GridDataItem dataItem, int success, int maxLength, decimal percentage)
        {
            var rb = dataItem.FindControl("NumberSuccess") as RadButton;
            rb.Text = success == 0 ? "-" : success.ToString().PadLeft(maxLength, '0');

            var lbl = dataItem.FindControl("NumberSuccessPercentage") as Label;
            if (percentage > decimal.Zero)
            {
                lbl.Text = String.Format(" · {0}%", percentage);
                lbl.Visible = true;
            }
            dataItem["NumberSuccess"].Text = rb.Text + lbl.Text;
        }

        /// <summary>
        /// Drops the cached view list and reloads the page without query parameters, which ends
        /// deployment mode.
        /// </summary>
        protected void RemoveFilterButton_OnCommand(object sender, CommandEventArgs e)
        {
            Caching.RemoveCustom("SoftwareView", Page.User.Identity.Name);
            RadGridSoftware.SelectedIndexes.Clear();
            Response.Redirect("/pages/lists/software.aspx");
        }

        /// <summary>
        /// In deployment mode, selects and highlights the first row whose name begins the requested
        /// software name, or whose CI_ID equals _ciId, provided the package ID matches when one was
        /// given. Rows before it are deselected and the loop stops at the match, so later rows are
        /// left as they were.
        /// </summary>
        protected void RadGridSoftware_OnDataBound(object sender, EventArgs e)
        {
            foreach (GridDataItem item in RadGridSoftware.Items)
            {
                // StartsWith tests whether the requested name starts with the row name, so a row
                // "App" matches a requested "App 2.0".
                if (((!String.IsNullOrWhiteSpace(_softwareName) && _softwareName.StartsWith(item["Name"].Text) ||
                      (_ciId > 0 && item["CI_ID"].Text == _ciId.ToString()))) &&
                    (String.IsNullOrWhiteSpace(_packageId) ||
                     item["PackageId"].Text.Equals(_packageId, StringComparison.InvariantCultureIgnoreCase)))
                {
                    item.Selected = true;
                    item.MergeStyle(new Style
                    {
                        BackColor = System.Drawing.Color.LightGoldenrodYellow
                    });
                    break;
                }
                item.Selected = false;
            }
        }

        /// <summary>
        /// Removes every PageSize setting from the loaded grid state, so a stored view layout does
        /// not restore a page size.
        /// </summary>
        protected void RadPersistenceManagerSoftwareView_OnLoadSettings(object sender,
            PersistenceManagerLoadAllStateEventArgs e)
        {
            var settings =
                e.Settings.Find(s => s.UniqueId.Contains("RadGridSoftware"));

            settings?.ControlSettings.Where(s => s.Name.Contains("PageSize")).ToList()
                        .ForEach(c =>
                        {
                            settings?.ControlSettings.Remove(c);
                        });
        }

        /// <summary>
        /// Row shape for the targeted resources tab: resource name, its type as a word, and the
        /// offer or program name.
        /// </summary>
        class AssignedResources
        {
            public string Name { get; set; }
            public string ResourceType { get; set; }
            public string OfferName { get; set; }
        }
    }
}
