/*
 * Drives a list page of portal users held in a Telerik grid, with a detail pane of tabs for the
 * selected user and a context menu for account and deployment actions. Page_Init reads the query
 * string and may switch the page into a deployment zoom mode that limits the grid to users
 * targeted by one deployment. Page_Load resolves templated toolbar controls, computes permissions,
 * then on first load binds the views, grid, view filter and overview in that order. Users, views,
 * filters and permission flags are kept in ViewState and in a per-user cache between postbacks.
 * Grid data always comes through RadGridUsers_NeedDataSource, which reads those fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using GarneRel.UI.Webservice;
using GarneRel.UI.WCF;
using Telerik.Web.UI;
using System.Data.SqlClient;
using static GarneRel.Core.GUI;
using GarneRel.WebAPI.Core;
using GarneRel.Core;
using GarneRel.Core.UI;
using GarneRel.Core.Providers;
using GarneRel.ConfigMgr;
using GarneRel.Core.DAL;
using GarneRel.Core.Threads;

namespace GarneRel.UI.Pages.Lists
{
    using Query = GarneRel.ConfigMgr.Query;
    using Settings = GarneRel.Core.Settings;
    /// <summary>
    /// Each request builds a new instance, so the private fields start at their initial values on
    /// every postback, and only values put in ViewState, Session or the per-user cache survive
    /// between requests.
    /// </summary>
    public class Users : BasePage
    {
        /// <summary>
        /// These three are not declared in the markup as fields; RevokeControls finds them inside
        /// toolbar item templates. They stay null until it has run, so it must be called before any
        /// code that touches them.
        /// </summary>
        private RadComboBox RadComboBoxViews;
        private RadComboBox RadComboBoxComputers;
        private RadDropDownTree RadDropDownTreeContainers;
        /// <summary>
        /// Filled lazily from GlobalSettings.PortalComputerList the first time the computer combo
        /// asks for items in a request, because the list starts empty on each new page instance.
        /// </summary>
        private IList<ComputerItem> allComputers = new List<ComputerItem>();
        /// <summary>
        /// Maps a ResourceID cell text to its grid row as rows are bound; the key check keeps a
        /// rebind from adding the same ResourceID twice.
        /// </summary>
        private Dictionary<string, GridDataItem> currentFilteredList = new Dictionary<string, GridDataItem>();
        /// <summary>
        /// Set by CaptureSelectedUsers from the comma-separated ResourceIDs in
        /// HiddenFieldSelectedResourceIDs; it stays null until that method runs in the current
        /// request.
        /// </summary>
        private List<UserItem> checkedUsers;
        /// <summary>
        /// The list bound to the grid; NeedDataSource rebuilds it when it is null or when
        /// deployment zoom mode is on, and stores it in the "UserView" cache entry.
        /// </summary>
        private IList<UserItem> allowedUsers;
        /// <summary>
        /// Users linked to the computer picked in RadComboBoxComputers; LoadUDAUsers sets it and
        /// copies it to ViewState so NeedDataSource can restore it on later postbacks.
        /// </summary>
        private List<UserItem> UDAUsers;
        private string advTooltip = string.Empty;
        /// <summary>
        /// Each flag is filled by SetPermissions on every request from ViewState or a fresh check,
        /// and gates menu items and actions.
        /// </summary>
        private bool ViewPermission = false;
        private bool ModifyPermission = false;
        private bool ManagePermission = false;
        private bool DeletePermission = false;
        private bool CreatePermission = false;
        private SystemClassItem scItem;
        static DistSelection ws;
        /// <summary>
        /// Set by CheckQueryString when a user name arrives on the query string, so the first-load
        /// PreRender skips LoadOverview and keeps the row and tab it chose.
        /// </summary>
        private bool requestQuery;


        /// <summary>
        /// Deployment zoom parameters copied from the query string in Page_Init; any of them may be
        /// null when absent.
        /// </summary>
        private string _collectionId;
        private string _policyModelId;
        private string _deploymentIntent;
        private string _ciId;
        private string _packageId;
        private string _deploymentId;
        private string _assignmentId;
        /// <summary>
        /// Deployment status code taken from the deploymentStatus query value: 1 success, 2 in
        /// progress, 3 requirements not met, 4 unknown, 5 error, or null for all statuses.
        /// </summary>
        private int? _status;
        private bool _useDeploymentFilter = false;

        protected RadCodeBlock RadCodeBlock2;
        protected HiddenField HiddenServerValue;
        protected HiddenField HiddenFieldIsSystemAdmin;
        protected HiddenField HiddenFieldHasClassViewPermissions;
        protected HiddenField HiddenFieldHasClassCreatePermissions;
        protected HiddenField HiddenFieldHasClassModifyPermissions;
        protected HiddenField HiddenFieldHasClassDeletePermissions;
        protected HiddenField HiddenFieldHasClassManagePermissions;
        protected HiddenField HiddenFieldCommunityEdition;
        protected HiddenField HiddenFieldIsDeploymentSoftware;
        protected RadAjaxManager RadAjaxManagerUsersView;
        protected RadPersistenceManager RadPersistenceManagerUsersView;
        protected RadSplitter RadSplitterUsersList;
        protected RadPane RadPaneUsersListUpper;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelUsers;
        protected RadToolBar RadToolBarUsers;
        protected HiddenField HiddenFieldSelectedRowIndex;
        protected HiddenField HiddenFieldSelectedResourceID;
        protected HiddenField HiddenFieldSelectedResourceIDs;
        protected RadFilter RadFilterView;
        protected Panel DeploymentDescriptionPanel;
        protected Label DeploymentSoftwareLabel;
        protected Label DeploymentDateLabel;
        protected Label DeploymentAllUsersLabel;
        protected Label DeploymentStatusDescriptionLabel;
        protected Label DeploymentStatusLabel;
        protected RadButton RemoveFilterButton;
        protected RadGrid RadGridUsers;
        protected RadContextMenu RadMenu1;
        protected RadSplitBar RadSplibarUsersList;
        protected RadPane RadPaneUsersViewLower;
        protected RadAjaxLoadingPanel RadAjaLoadingPanelLower;
        protected RadAjaxPanel RadAjaxPanelLower;
        protected RadTabStrip RadTabStripProperties;
        protected RadMultiPage RadMultiPageUsers;
        protected RadPageView RadPageViewOverview;
        protected Label LabelFullNameDesc;
        protected Label LabelFullName;
        protected Label LabelNameDesc;
        protected Label LabelName;
        protected Label LabelEmailDesc;
        protected Label LabelEmail;
        protected Label LabelDomainDesc;
        protected Label LabelDomain;
        protected RadPageView RadPageViewAD;
        protected RadGrid RadGridUserProperties;
        protected RadPageView RadPageViewLinked;
        protected RadGrid RadGridLinked;
        protected RadPageView RadPageViewAssignedSoftware;
        protected RadGrid RadGridAssigned;
        protected RadPageView RadPageViewDeployments;
        protected RadGrid RadGridDeployments;

        protected void Page_Init(object sender, EventArgs e)
        {
            // Reset first so an unrecognised or absent deploymentStatus leaves the status unset,
            // which NeedDataSource treats as all statuses.
            _status = null;

            _collectionId = Request.QueryString["collectionId"];
            _ciId = Request.QueryString["ciId"];
            _policyModelId = Request.QueryString["policyModelID"];
            _deploymentIntent = Request.QueryString["deploymentIntent"];
            _deploymentId = Request.QueryString["deploymentID"];
            _packageId = Request.QueryString["packageId"];
            _assignmentId = Request.QueryString["assignmentId"];

            // Zoom mode is on when any of collectionId, ciId or packageId is non-blank, or when
            // assignmentId is non-blank. For example ciId=ABC alone turns it on, while
            // deploymentID alone does not.
            _useDeploymentFilter = (!(string.IsNullOrWhiteSpace(_collectionId) && string.IsNullOrWhiteSpace(_ciId) && string.IsNullOrWhiteSpace(_packageId)) || !string.IsNullOrWhiteSpace(_assignmentId));

            // The labels take raw query string text, so it is HTML-encoded before it is rendered
            // into the page.
            DeploymentSoftwareLabel.Text = HttpUtility.HtmlEncode(Request.QueryString["deploymentSoftware"]);
            DeploymentDateLabel.Text = HttpUtility.HtmlEncode(Request.QueryString["deploymentDate"]);
            DeploymentAllUsersLabel.Text = HttpUtility.HtmlEncode(Request.QueryString["collectionName"]);

            RemoveFilterButton.MergeStyle(new Style() { Height = Unit.Pixel(22) });

            DeploymentStatusDescriptionLabel.Visible = false;

            // A status parameter replaces the collection label with a status description, and the
            // matching branch both sets the numeric code for the grid query and colours the
            // banner; a value that matches no branch shows the description with no code and keeps
            // the default styling.
            if (!string.IsNullOrWhiteSpace(Request.QueryString["deploymentStatus"]))
            {
                DeploymentAllUsersLabel.Visible = false;
                DeploymentStatusDescriptionLabel.Visible = true;
                
                var deploymentStatus = Request.QueryString["deploymentStatus"];

                if (deploymentStatus.Equals("inprogress", StringComparison.InvariantCultureIgnoreCase))
                {
                    _status = 2;
                    DeploymentDescriptionPanel.MergeStyle(new Style() { ForeColor = Color.Black, BackColor = ColorTranslator.FromHtml("#F7F786") });
                    DeploymentStatusLabel.Text = "In Progress";
                } 
                else if (deploymentStatus.Equals("error", StringComparison.InvariantCultureIgnoreCase))
                {
                    _status = 5;
                    DeploymentDescriptionPanel.MergeStyle(new Style() { ForeColor = Color.Black, BackColor = ColorTranslator.FromHtml("#FFD4D4") });
                    DeploymentStatusLabel.Text = "Error";
                } 
                else if (deploymentStatus.Equals("unknown", StringComparison.InvariantCultureIgnoreCase))
                {
                    _status = 4;
                    DeploymentDescriptionPanel.MergeStyle(new Style() { ForeColor = Color.Black, BackColor = ColorTranslator.FromHtml("#EBEBEB") });
                    DeploymentStatusLabel.Text = "Unknown";
                }
                else if (deploymentStatus.Equals("reqnotmet", StringComparison.InvariantCultureIgnoreCase))
                {
                    _status = 3;
                    DeploymentDescriptionPanel.MergeStyle(new Style() { ForeColor = Color.Black, BackColor = ColorTranslator.FromHtml("#B3F2FF") });
                    DeploymentStatusLabel.Text = "Req. Not Met";
                }
                else if (deploymentStatus.Equals("success", StringComparison.InvariantCultureIgnoreCase))
                {
                    _status = 1;
                    DeploymentDescriptionPanel.MergeStyle(new Style() { ForeColor = Color.Black, BackColor = ColorTranslator.FromHtml("#AAFF99") });
                    DeploymentStatusLabel.Text = "Success";
                }
            }
            else
            {
                // Without a status the banner uses the plain dark style, whether or not zoom mode
                // is on.
                DeploymentDescriptionPanel.MergeStyle(new Style() { ForeColor = Color.White, BackColor = ColorTranslator.FromHtml("#29363D") });
            }

            // Entering zoom mode drops the cached user list and check-all state so the grid is
            // rebuilt from the deployment query instead of showing the previous full list.
            if (_useDeploymentFilter)
            {
                Caching.RemoveCustom("SoftwareViewCheckAll", Page.User.Identity.Name);
                Caching.RemoveCustom("UserView", Page.User.Identity.Name);
            }
            else
            {
                DeploymentDescriptionPanel.Visible = false;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The access check runs before anything else and outside the try block, so it is not
            // caught by the notification handler below.
            Security.HasAccessToPage("BrowseUsers");
            RadGridUsers.HeaderContextMenu.ItemCreated += HeaderContextMenu_ItemCreated;
           
            try
            {
                // Order matters: the combo fields must be found before anything reads them, and
                // the permission flags must be set before EnableOptions and the grid item binding
                // use them.
                RevokeControls();
                SetPermissions();
                HiddenServerValue.Value = Settings.ConfigMgr_Server;
                RadPersistenceManagerUsersView.StorageProvider = new GridColumnStorageProvider();
                Session["Category"] = "Package";
                HiddenFieldCommunityEdition.Value = false.ToString();
                
                if (!IsPostBack)
                {
                    // Views are bound before the grid rebinds because NeedDataSource only supplies
                    // data when the views combo has items or zoom mode is on; the view filter is
                    // then applied, and the overview and query-string selection read the bound
                    // rows.
                    LoadViews();
                    RadGridUsers.Rebind();
                    LoadCurrentView();
                    LoadOverview();
                    CheckQueryString();
                }
                else
                {
                    // Client script raises manual postbacks whose target starts with "$$", and
                    // these are routed here rather than through normal control events.
                    string target = Request["__EVENTTARGET"];
                    string param = Request["__EVENTARGUMENT"];

                    if (!String.IsNullOrEmpty(target))
                    {
                        if (target.StartsWith("$$RadMenu1_"))
                        {
                            // The menu value is the text after the first underscore, so
                            // "$$RadMenu1_delete" calls RadMenu1_Action with "delete"; the
                            // argument is true only when it is exactly "true".
                            RadMenu1_Action(target.Substring(target.IndexOf("_", StringComparison.OrdinalIgnoreCase) + 1), param == "true" ? true : false);
                        }
                        else if (target.StartsWith("$$OnClientCloseEvent"))
                        {
                            // Posted after the password dialog opened by the "password" menu
                            // action closes through its OnClientClose callback.
                            if (param == "PasswordChanged")
                            {
                                gui.ShowNotification("The password for the user has been changed.", RadAlertIconType.Information, Page);
                            }
                        }
                    }

                    if (RadComboBoxViews != null)
                    {
                        // An empty views combo on postback means its items were not restored, so
                        // the same bind sequence as first load is repeated.
                        if (RadComboBoxViews.Items.Count == 0)
                        {
                            LoadViews();
                            RadGridUsers.Rebind();
                            LoadCurrentView();
                        }
                    }
                    else
                    {
                        gui.ShowNotification("Error: Filter view dropdown not found. ", RadAlertIconType.Error, Page);
                    }
                }

                // Runs on both first load and postback so menu state is set again on every
                // request.
                EnableOptions();
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Error loading data. " + ex.Message, RadAlertIconType.Error, Page);
            }
        }
        
        /// <summary>
        /// Hides the grid header menu's grouping entries and removes the item just before each of
        /// them in the menu.
        /// </summary>
        private void HeaderContextMenu_ItemCreated(object sender, RadMenuEventArgs e)
        {
            switch (e.Item.Text)
            {
                case "Group By":
                case "Ungroup":
                    {
                        e.Item.Style.Add("display", "none");
                        ((sender as RadContextMenu).Items[e.Item.Index - 1]).Remove();
                        break;
                    }
            }
        }
        
        /// <summary>
        /// Lets a link open the page on one user and tab, as in
        /// ?user=NAME&amp;tab=active-directory. The user is matched on the grid's Name key among
        /// the rows bound so far, and the tab name is lower-cased with dashes turned to spaces
        /// before lookup.
        /// </summary>
        private void CheckQueryString()
        {
            if (Request.QueryString["user"] != null)
            {
                // The array order must match the tab and page view indexes, since the index found
                // here selects both.
                var tabs = new[] { "overview", "active directory", "primary devices", "available software", "deployments" };
                var userName = Request.QueryString["user"];
                var url = new Uri(HttpContext.Current.Request.Url.AbsoluteUri).OriginalString;
                var redirectUrl = String.Empty;

                var row = RadGridUsers.MasterTableView.FindItemByKeyValue("Name", userName);
                if (row != null)
                {
                    //Select row and navigate tabs
                    HiddenFieldSelectedResourceID.Value = row["ResourceID"].Text;

                    var deploymentTabEventArgs = new RadTabStripEventArgs(RadTabStripProperties.Tabs[0]);

                    if (Request.QueryString["tab"] != null)
                    {
                        // For example "Primary-Devices" becomes "primary devices" and maps to
                        // index 2.
                        var tabTitle = Request.QueryString["tab"].ToLower().Replace('-', ' ');
                        var tabIndex = Array.FindIndex(tabs, tab => tab == tabTitle);

                        if (tabIndex != -1)
                        {
                            deploymentTabEventArgs = new RadTabStripEventArgs(RadTabStripProperties.Tabs[tabIndex]);
                            RadTabStripProperties.SelectedIndex = tabIndex;
                            RadMultiPageUsers.PageViews[tabIndex].Selected = true;
                        }
                        else
                        {
                            // An unknown tab name reloads the URL cut at its last "&", which drops
                            // the final parameter, expected to be the tab, and keeps the user.
                            redirectUrl = url.Substring(0, url.LastIndexOf("&"));
                            Response.Redirect(redirectUrl);
                        }
                    }

                    // Calling the click handler directly loads the chosen tab's data for the
                    // selected user, as a real click would.
                    RadTabStripProperties_TabClick(RadTabStripProperties, deploymentTabEventArgs);

                    row.Selected = true;
                }
                else
                {
                    // An unknown user name reloads the page with the whole query string removed.
                    redirectUrl = url.Substring(0, url.LastIndexOf("?"));
                    Response.Redirect(redirectUrl);
                }

                requestQuery = true;
            }

            pageHelper.QueryCheck_RadWizard(false);
        }

        /// <summary>
        /// Sets the context menu for the licence and the caller's deployment rights, and disables
        /// the views combo in zoom mode.
        /// </summary>
        private void EnableOptions()
        {
            var argh = RadMenu1.FindItemByValue("deploy");                                    // New
            var deploySoftwareFull = RadMenu1.FindItemByValue("deployswfull");                // New deploy
            var deploySoftwareQuick = RadMenu1.FindItemByValue("deployswquick");              // Quick deploy
            var uda = RadMenu1.FindItemByValue("uda");

            // With an empty licence every non-separator menu item is disabled and marked with a
            // lock icon, and both deployment entries are hidden.
            if (GarneRel.Core.Settings.EmptyLicense)
            {
                HiddenFieldCommunityEdition.Value = true.ToString();

                // Hide New deploy and Quick deploy, lock all other items
                deploySoftwareFull.Visible = false;   
                deploySoftwareQuick.Visible = false;
                var allMenuItems = RadMenu1.GetAllItems();
                foreach (var item in allMenuItems)
                {
                    if (item.IsSeparator) continue;
                    item.Enabled = false;
                    item.SpriteCssClass = "fa fa-lock cui-mr-1";
                }

                argh.ToolTip = "";
                uda.ToolTip = "";

            }

            else
            {
                if (Security.IsPortalSuperAdmin() == false)
                {
                    // A non-super-admin gets the deploy entry when either deployment page area is
                    // granted.
                    argh.Enabled = GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull") || GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick");  // New deploy and quick deploy Software

                    // Show New deploy and Quick deploy only when both are allowed
                    var noBoth = GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull") && GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick");

                    // The separate full and quick entries are shown only when both areas are
                    // granted; the parent "deploy" item is then made non-clickable through CSS so
                    // the two children are used instead.
                    deploySoftwareFull.Visible = noBoth;
                    deploySoftwareQuick.Visible = noBoth;

                    // Invisible Deploy
                    if (noBoth) argh.CssClass = "pointer-event-none";

                    // Client script reads this as "true" or "false".
                    HiddenFieldIsDeploymentSoftware.Value = argh.Enabled.ToString().ToLower();
                }
                else
                {
                    // Enable New deploy and Quick deploy
                    argh.Enabled = true;
                    deploySoftwareFull.Visible = true;
                    deploySoftwareQuick.Visible = true;
                    
                    // Invisible Deploy
                    argh.CssClass = "pointer-event-none";
                    
                    HiddenFieldIsDeploymentSoftware.Value = "true";
                }
            }
            
            RadComboBoxViews.Enabled = !_useDeploymentFilter;
            RadComboBoxViews.ToolTip = _useDeploymentFilter ? "Filtered Views are disabled while in Deployment zoom mode" : string.Empty;
        }

        /// <summary>
        /// Each flag is computed once per page and then read back from ViewState on postbacks.
        /// System admin or the class manage permission grants every flag; otherwise each flag needs
        /// its own class permission. The flags are also copied to hidden fields for client script.
        /// </summary>
        private void SetPermissions()
        {
            // The field is null on every new page instance, so the system class is looked up on
            // each request.
            if (scItem == null) scItem = SystemClass.GetItem("users");

            if (ViewState["ViewPermission"] == null)
            {
                this.ViewPermission = IsSystemAdmin || HasClassPermission(scItem.Id, Security.PermissionType.view) || HasClassPermission(scItem.Id, Security.PermissionType.manage);
                ViewState["ViewPermission"] = this.ViewPermission;
            }
            else
            {
                this.ViewPermission = (bool)ViewState["ViewPermission"];
            }

            if (ViewState["CreatePermission"] == null)
            {
                this.CreatePermission = IsSystemAdmin || HasClassPermission(scItem.Id, Security.PermissionType.create) || HasClassPermission(scItem.Id, Security.PermissionType.manage);
                ViewState["CreatePermission"] = this.CreatePermission;
            }
            else
            {
                this.CreatePermission = (bool)ViewState["CreatePermission"];
            }

            if (ViewState["ModifyPermission"] == null)
            {
                this.ModifyPermission = IsSystemAdmin || HasClassPermission(scItem.Id, Security.PermissionType.modify) || HasClassPermission(scItem.Id, Security.PermissionType.manage);
                ViewState["ModifyPermission"] = this.ModifyPermission;
            }
            else
            {
                this.ModifyPermission = (bool)ViewState["ModifyPermission"];
            }

            if (ViewState["DeletePermission"] == null)
            {
                this.DeletePermission = IsSystemAdmin || HasClassPermission(scItem.Id, Security.PermissionType.delete) || HasClassPermission(scItem.Id, Security.PermissionType.manage);
                ViewState["DeletePermission"] = this.DeletePermission;
            }
            else
            {
                this.DeletePermission = (bool)ViewState["DeletePermission"];
            }

            if (ViewState["ManagePermission"] == null)
            {
                this.ManagePermission = IsSystemAdmin || HasClassPermission(scItem.Id, Security.PermissionType.manage);
                ViewState["ManagePermission"] = this.ManagePermission;
            }
            else
                this.ManagePermission = (bool)ViewState["ManagePermission"];

            HiddenFieldHasClassViewPermissions.Value = this.ViewPermission.ToString();
            HiddenFieldHasClassCreatePermissions.Value = this.CreatePermission.ToString();
            HiddenFieldHasClassModifyPermissions.Value = this.ModifyPermission.ToString();
            HiddenFieldHasClassDeletePermissions.Value = this.DeletePermission.ToString();
            HiddenFieldHasClassManagePermissions.Value = this.ManagePermission.ToString();
        }

        /// <summary>
        /// Resolves the combos and tree placed inside toolbar item templates.
        /// </summary>
        private void RevokeControls()
        {
            RadComboBoxViews = (RadComboBox)RadToolBarUsers.FindItemByValue("RadComboBoxViewsButton").FindControl("RadComboBoxViews");
            RadDropDownTreeContainers = (RadDropDownTree)RadToolBarUsers.FindItemByValue("RadDropDownTreeContainersButton").FindControl("RadDropDownTreeContainers");
            RadComboBoxComputers = (RadComboBox)RadToolBarUsers.FindItemByValue("RadComboBoxLoginsButton").FindControl("RadComboBoxComputers");

            if (!IsPostBack)
            {
                // On first load the CSV and PDF buttons are registered as full postback controls
                // so the export responses are sent as whole-page postbacks rather than partial
                // AJAX updates.
                RadScriptManager master = (RadScriptManager)Page.Master.FindControl("RadScriptManager_Global");

                if (master != null)
                {
                    var btnExportToPDF = RadToolBarUsers.FindItemByValue("PDF");
                    var btnExportToCSV = RadToolBarUsers.FindItemByValue("CSV");

                    master.RegisterPostBackControl(btnExportToPDF);
                    master.RegisterPostBackControl(btnExportToCSV);
                }
            }
        }

        protected void RadGridUsers_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Records each bound row by ResourceID and sets the row-level menu items from the
            // modify permission.
            string eventName = e.EventInfo.EventName;

            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;

                // Record this grid item in the current filtered list
                if(!string.IsNullOrWhiteSpace(item["ResourceID"].Text) && !currentFilteredList.ContainsKey(item["ResourceID"].Text)) 
                {
                    currentFilteredList.Add(item["ResourceID"].Text, item);
                    this.ViewState["currentFilteredList"] = currentFilteredList;
                }

                RadMenuItem rmi = null;

                // These three items are set again for every data row, always to the same modify
                // permission value.
                rmi = RadMenu1.FindItemByValue("lock");
                if (rmi != null) rmi.Enabled = this.ModifyPermission;

                rmi = RadMenu1.FindItemByValue("password");
                if (rmi != null) rmi.Enabled = this.ModifyPermission;

                rmi = RadMenu1.FindItemByValue("uda");
                if (rmi != null) rmi.Enabled = this.ModifyPermission;
            }

        }

        protected void RadGridUsers_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "filter":
                    Pair args = (Pair)e.CommandArgument;

                    // When "NoFilter" is chosen on a column that hides its filter icon, the
                    // function is swapped so the typed text still filters: Contains for string
                    // columns and Equals for any other type.
                    if (args.First.ToString() == "NoFilter")
                    {
                        GridColumn col = ((RadGrid)sender).MasterTableView.Columns.FindByUniqueNameSafe(args.Second.ToString());
                        if (col != null)
                        {
                            if (!col.ShowFilterIcon)
                            {
                                switch (col.DataTypeName)
                                {
                                    case "System.String":
                                        args.First = "Contains";
                                        break;
                                    default:
                                        args.First = "Equals";
                                        break;
                                }
                            }
                        }
                    }
                    break;
                    case "passwordchanged":
                        gui.ShowNotification("The password for the user has been changed.", RadAlertIconType.Information, Page);
                        break;
            }
        }

        /// <summary>
        /// Builds the grid source. In zoom mode it first gathers the targeted user names from the
        /// deployment status queries, then filters the portal user list, or the users linked to the
        /// chosen computer, down to those names.
        /// </summary>
        protected void RadGridUsers_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            List<string> allowedUserNames = new List<string>();

            if (_useDeploymentFilter)
            {
                var deploymentStatus = new DeploymentStatus();

                // Application deployments can be queried per status; with no status given each
                // code from 1 to 5 is queried in turn and the names are merged without duplicates.
                if (_deploymentIntent.Equals("Application", StringComparison.OrdinalIgnoreCase))
                {
                    if (_status.HasValue)
                    {
                        allowedUserNames = deploymentStatus.GetTargetedAppDeployments(_deploymentId, _status, _policyModelId, _collectionId, DeploymentStatus.ResourceType.User);
                    }
                    else
                    {
                        //Retrieve all statuses
                        for (int i = 1; i < 6; i++)
                        {
                            var list = deploymentStatus.GetTargetedAppDeployments(_deploymentId, i, _policyModelId, _collectionId, DeploymentStatus.ResourceType.User);

                            foreach (var device in list)
                            {
                                if (!allowedUserNames.Contains(device))
                                    allowedUserNames.Add(device);
                            }
                        }
                    }
                }
                else
                {
                    // Classic deployments are queried once, with the status passed as given, null
                    // included.
                    allowedUserNames = deploymentStatus.GetTargetedClassicDeployments(_deploymentId, _status, _collectionId, DeploymentStatus.ResourceType.User);
                }
            }

            // Outside zoom mode the grid gets data only when views are available; otherwise the
            // user is told no view is selected and no data source is set.
            if (RadComboBoxViews.Items.Count != 0 || _useDeploymentFilter)
            {
                // The list is rebuilt when it has not been loaded in this request, and always in
                // zoom mode so the deployment names are applied.
                if (allowedUsers == null || _useDeploymentFilter)
                {
                    // get from cache
                    allowedUsers = (IList<UserItem>)Caching.GetCustom("UserView", Page.User.Identity.Name) ?? new List<UserItem>();
                
                    // A computer name in the combo means the list should be the users linked to
                    // that computer, restored from ViewState when this request did not load them.
                    if (!string.IsNullOrEmpty(RadComboBoxComputers.Text))
                    {
                        if (UDAUsers == null)
                        {
                            if (ViewState["UDAUsers"] != null)
                                UDAUsers = ViewState["UDAUsers"] as List<UserItem>;
                        }
                    }

                    var listUsers = string.IsNullOrEmpty(RadComboBoxComputers.Text) ? GlobalSettings.PortalUserList() : UDAUsers;
                    if (_useDeploymentFilter && listUsers != null)
                    {
                        // Users are matched on UniqueName against the deployment names.
                        allowedUsers = listUsers.Where(allowedItem => allowedUserNames.Contains(allowedItem.UniqueName)).ToList();
                    }
                    else
                    {
                        allowedUsers = listUsers;
                    }
                }
                
                // The result is cached per signed-in user so tab clicks and other handlers can
                // rebind the grid without rebuilding it.
                Caching.AddCustom("UserView", Page.User.Identity.Name, allowedUsers);
                RadGridUsers.DataSource = allowedUsers;
                SetColumnFilterFunctions();
            }
            else
            {
                gui.ShowNotification("No view is selected. If you have no views available, contact your administrator to gain access.", RadAlertIconType.Warning, Page);
            }
        }

        /// <summary>
        /// Fills the views combo with the views the caller may use, caching the list in ViewState
        /// so the permission checks run once per page.
        /// </summary>
        private void LoadViews()
        {
            var securityGroups = GlobalSettings.UserSecurityGroups();

            List<UserViewItem> allowedUserViews = null;
            bool hasClassViewPermission = false;
            if (ViewState["allowedUserViews"] == null)
            {
                SystemClassItem scItem = SystemClass.GetItem("userview");
                // Class view permission or system admin grants every view; otherwise each view
                // needs an instance permission for one of the caller's security groups.
                hasClassViewPermission = HasClassPermission(scItem.Id, Security.PermissionType.view) || IsSystemAdmin;

                var userViews = UserView.GetAll();
                allowedUserViews = new List<UserViewItem>();
                foreach (UserViewItem view in userViews)
                {
                    if (!hasClassViewPermission)
                    {
                        foreach (var group in securityGroups)
                        {
                            SecurityInstancePermissionItem item = SecurityInstancePermission.GetItem(scItem.Id, view.Id.ToString(), group.Key);

                            if (item != null)
                            {
                		var permissions = item.Permissions;
                                // Permissions are a bit set; the view is added when the first
                                // group whose item has the view bit set is found, and the break
                                // keeps it from being added once per group.
                                if ((permissions & (int)Security.PermissionType.view) != 0)
                                {
                                    Logging.Trace(LogLevel.Information, "User View", "Security Group '" + group.Value + "' has access to User View '" + view.Name + "', adding to list.");
                                    allowedUserViews.Add(view);
                                    break;
                                }
                                else
                                {
                                    Logging.Trace(LogLevel.Information, "User View", "Security Group '" + group.Value + "' does not have access to User View '" + view.Name + "'.");
                                }
                            }
                        }
                    }
                    else
                    {
                        Logging.Trace(LogLevel.Information, "User View", Page.User.Identity.Name + " has class permissions access to User View '" + view.Name + "'. (IsSuperAdmin : " + IsSystemAdmin.ToString() + ")");
                        allowedUserViews.Add(view);
                    }
                }

                // With no granted views, or in zoom mode, the view whose filter is "UserView_1" is
                // used; zoom mode clears the list first, so that view is the only one offered.
                // Nothing is added if the filter or the view is not found.
                if (allowedUserViews.Count == 0 || _useDeploymentFilter)
                {
                    // No access granted to any of the views, set to default
                    var defaultFilter = Filter.GetItem("UserView_1");
                    
                    if (defaultFilter != null)
                    {
                        var firstUserView = userViews.FirstOrDefault(x => x.FK_FilterID == defaultFilter.Id);

                        if (firstUserView != null)
                        {
                            if (_useDeploymentFilter)
                            {
                                allowedUserViews.Clear();
                            }

                            allowedUserViews.Add(firstUserView);
                        }
                    }
                }

                ViewState["allowedUserViews"] = allowedUserViews;
            }
            else
            {
                allowedUserViews = ViewState["allowedUserViews"] as List<UserViewItem>;    
            }

            Logging.Trace(LogLevel.Information, "User View", Page.User.Identity.Name + " has access to " + allowedUserViews.Count + " User Views.");

            RadComboBoxViews.DataSource = allowedUserViews;
            RadComboBoxViews.DataTextField = UserViewItem.Field.Name.ToString();
            RadComboBoxViews.DataValueField = UserViewItem.Field.ID.ToString();
            RadComboBoxViews.DataBind();
        }

        /// <summary>
        /// Applies the selected view: its saved column layout and, outside zoom mode, its filter
        /// expression. ViewState keeps the view and filter while the selected name is unchanged, so
        /// they are reloaded only after a view change or a cache reset.
        /// </summary>
        private void LoadCurrentView()
        {
            if (RadComboBoxViews.Items.Count > 0 && RadComboBoxViews.SelectedItem != null)
            {
                UserViewItem currentUserView = null;
                Logging.Trace(LogLevel.Information, "User View", "Processing current User View '" + RadComboBoxViews.SelectedItem.Text + "'");

                // test to see if current view name and current view filter is in state
                if (ViewState["currentUserViewName"] != null && ViewState["currentUserView"] != null)
                {
                    // test to see if the user is still using the same view
                    if (ViewState["currentUserViewName"].ToString() == RadComboBoxViews.SelectedItem.Text)
                    {
                        currentUserView = ViewState["currentUserView"] as UserViewItem;
                    }
                }

                // test to see if both are not null now if they are empty then we reload
                if (currentUserView == null)
                {
                    // The combo value is the view's ID, as set in LoadViews, so it parses as an
                    // integer.
                    currentUserView = UserView.GetItem(int.Parse(RadComboBoxViews.SelectedItem.Value));
                    ViewState["currentUserView"] = currentUserView;
                }

                // continue to proceed if the currentUserView is not null, just in case
                if (currentUserView != null)
                {
                    Logging.Trace(LogLevel.Information, "User View", "Loading User View column definition for view having id '" + RadComboBoxViews.SelectedItem.Value + "'");
                    if (!currentUserView.ColumnDataKey.Equals(Guid.Empty))
                    {
                        // The saved column layout is loaded only when no view name is recorded
                        // yet, that is on first load or after a view change or refresh cleared it,
                        // so later postbacks keep the user's own column changes.
                        if (ViewState["currentUserViewName"] == null)
                        {
                            if (ViewState["currentUserView"] != null || GridColumnStorageProvider.ExistStateFromStorage(currentUserView.ColumnDataKey.ToString()))
                            {
                                try
                                {
                                    // The persistence manager reads the layout stored under the
                                    // view's column data key.
                                    RadPersistenceManagerUsersView.StorageProviderKey = currentUserView.ColumnDataKey.ToString();
                                    RadPersistenceManagerUsersView.LoadState();
                                    RadGridUsers.MasterTableView.Rebind();
                                    RadGridUsers.Width = Unit.Percentage(100);
                                }
                                catch (Exception ex)
                                {
                                    gui.ShowNotification("There was an error loading the view '" + RadComboBoxViews.SelectedItem.Text + "' " + ex.Message, RadAlertIconType.Warning, Page);
                                }
                            }
                        }
                    }

                    // Zoom mode skips the view filter so every targeted user stays visible.
                    if (!_useDeploymentFilter)
                    {
                        Logging.Trace(LogLevel.Information, "User View", "Loading current filterexpression (ID " + currentUserView.FK_FilterID + ") for User View '" + RadComboBoxViews.SelectedItem.Text + "'");
                        if (currentUserView.FK_FilterID > 0)
                        {
                            FilterItem filterItem = null;
                            if (ViewState["currentUserViewFilter"] != null && ViewState["currentUserViewName"] != null && ViewState["currentUserViewName"].ToString() == RadComboBoxViews.SelectedItem.Text)
                            {
                                filterItem = ViewState["currentUserViewFilter"] as FilterItem;
                            }
                            else
                            {
                                filterItem = Filter.GetItem(currentUserView.FK_FilterID);
                                ViewState["currentUserViewFilter"] = filterItem;
                            }

                            if (filterItem != null)
                            {
                                try
                                {
                                    Logging.Trace(LogLevel.Information, "User View", "Processing filter for User View '" + RadComboBoxViews.SelectedItem.Text + "'");
                                    RadFilterView.LoadSettings(filterItem.Expression);
                                    RadFilterView.FireApplyCommand();

                                    // The grid's resulting filter expression is stored as the
                                    // enforced filter that PreRender joins to any filter the user
                                    // types.
                                    ViewState["CurrentViewFilterExpression"] = RadGridUsers.MasterTableView.FilterExpression;

                                    SetColumnFilterFunctions();
                                    Logging.Trace(LogLevel.Information, "User View", "Filter for User View '" + RadComboBoxViews.SelectedItem.Text + "' is now applied.");
                                }
                                catch (Exception ex)
                                {
                                    Logging.Trace(LogLevel.Error, "User View", "Error processing filter for User View '" + RadComboBoxViews.SelectedItem.Text + "'. " + ex.Message);
                                    gui.ShowNotification("There was an error loading the filtered Users items for the view '" + RadComboBoxViews.Text + "' " + ex.Message, RadAlertIconType.Warning, Page);
                                }
                            }
                        }
                    }
                }

                // Recording the name marks the view as applied, so the next pass reuses the cached
                // view and filter and skips the layout load.
                ViewState["currentUserViewName"] = RadComboBoxViews.SelectedItem.Text;
            }
        }

        /// <summary>
        /// String and other non-boolean columns default to Contains filtering; boolean columns keep
        /// their function and show the filter icon instead.
        /// </summary>
        private void SetColumnFilterFunctions()
        {
            foreach (GridColumn column in RadGridUsers.MasterTableView.Columns)
            {
                if (column.DataTypeName != "System.Boolean")
                {
                    column.CurrentFilterFunction = GridKnownFunction.Contains;
                }
                else
                {
                    column.ShowFilterIcon = true;
                }
            }
        }

        private void SetDefaultOverview()
        {
            LabelName.Text = "N/A";
            LabelFullName.Text = "N/A";
            LabelEmail.Text = "N/A";
            LabelDomain.Text = "N/A";
        }

        /// <summary>
        /// Fills the overview for the selected user when the grid has rows. With no selection, zoom
        /// mode opens the deployments tab for the first row, and other modes show the overview with
        /// "N/A" values. With no rows, the cached view state is reset and the views are bound
        /// again.
        /// </summary>
        private void LoadOverview()
        {
            if (RadGridUsers.MasterTableView.DataKeyValues.Count > 0)
            {
                var rowCount = RadGridUsers.MasterTableView.Items.Count;

                UserItem userItem = null;
                var selectedResourceID = HiddenFieldSelectedResourceID.Value;
                if (selectedResourceID != String.Empty)
                {
                    // The hidden field holds the ResourceID of the row selected on the client,
                    // matched against the full portal user list.
                    userItem = GlobalSettings.PortalUserList().FirstOrDefault(x => x.ResourceID == selectedResourceID);
                }

                if (userItem != null)
                {
                    LabelName.Text = !string.IsNullOrEmpty(userItem.Name) ? userItem.Name : "N/A";
                    LabelFullName.Text = !string.IsNullOrEmpty(userItem.FullName) ? userItem.FullName : "N/A";
                    LabelEmail.Text = !string.IsNullOrEmpty(userItem.Mail) ? userItem.Mail : "N/A";
                    LabelDomain.Text = !string.IsNullOrEmpty(userItem.Domain) ? userItem.Domain : "N/A";
                }
                else
                {
                    if (_useDeploymentFilter)
                    {
                        // use deployments page
                        RadTabStripProperties.SelectedIndex = 4;
                        RadPageViewDeployments.Selected = true;

                        if (RadGridUsers.Items.Count > 0)
                        {
                            foreach (GridDataItem item in RadGridUsers.Items)
                            {
                                item.Selected = false;
                            }
                            RadGridUsers.Items[0].Selected = true;

                            // An empty cell can render as "&nbsp;", so both forms are treated as
                            // no name.
                            if (RadGridUsers.Items[0]["UniqueName"].Text != string.Empty && RadGridUsers.Items[0]["UniqueName"].Text != "&nbsp;")
                            {
                                var status = new DeploymentStatus();

                                var appStatus = status.GetAppDeployments(RadGridUsers.Items[0]["UniqueName"].Text, DeploymentStatus.ResourceType.User, _deploymentId);
                                var classicStatus = status.GetClassicDeploymentDetails(RadGridUsers.Items[0]["UniqueName"].Text, DeploymentStatus.ResourceType.User, _deploymentId);
                                var combinedList = GetCombinedDeploymentList(appStatus, classicStatus);

                                RadGridDeployments.DataSource = combinedList;
                                RadGridDeployments.DataBind();
                            }
                        }
                    }
                    else
                    {
                        RadTabStripProperties.SelectedIndex = 0;
                        RadPageViewOverview.Selected = true;
                        SetDefaultOverview();
                    }
                }
            }
            else
            {
                // prevent issue after the last user is deleted
                // flush the cache and filter so no cannot apply errors on page load
                ViewState["currentUserViewFilter"] = null;
                ViewState["currentUserView"] = null;
                ViewState["currentUserViewName"] = null;
                Caching.RemoveCustom("UserView", Page.User.Identity.Name); // removes all items from cache
                LoadViews(); // reload the user views - populates combo
                RadGridUsers.Rebind();
                SetDefaultOverview();
            }
        }

        /// <summary>
        /// Handles the toolbar buttons by their item value.
        /// </summary>
        protected void RadToolBarUsers_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "filter":
                    gui.OpenRadWindow("/Pages/Lists/Filter_AddEdit.aspx", 550, 300, "Add Filter", true, Page);
                    break;
                case "ClearSearch":
                    // ClearSearch removes the computer filter, drops the cached user lists and
                    // rebinds, so NeedDataSource returns to the full portal user list.
                    RadComboBoxComputers.Text = null;
                    RadComboBoxComputers.ClearSelection();
                    Caching.RemoveCustom("UserView", Page.User.Identity.Name);
                    Caching.RemoveCustom("UDAUsers", Page.User.Identity.Name);

                    Caching.FlushUserCache(Page.User.Identity.Name);
                    allowedUsers = null;
                    RadGridUsers.DataSource = null;
                    RadGridUsers.Rebind();
                    RadGridUsers.MasterTableView.Rebind();

                    break;
                case "CSV":
                    // Flags the export in the per-user cache, makes the export include every row
                    // rather than the current page, hides the first grid column, and names the
                    // file after the current view.
                    Caching.AddCustom("skipget_userview", Page.User.Identity.Name, true);
                    RadGridUsers.ExportSettings.IgnorePaging = true;
                    RadGridUsers.ExportSettings.ExportOnlyData = true;
                    RadGridUsers.ExportSettings.Csv.EncloseDataWithQuotes = false;
                    RadGridUsers.ExportSettings.FileName = "Users (View=" + RadComboBoxViews.Text + ")";
                    RadGridUsers.ExportSettings.OpenInNewWindow = true;
                    RadGridUsers.Columns[0].Visible = false;
                    RadGridUsers.MasterTableView.ExportToCSV();
                    break;
                case "PDF":
                    Caching.AddCustom("skipget_userview", Page.User.Identity.Name, true);
                    RadGridUsers.ExportSettings.IgnorePaging = true;
                    RadGridUsers.ExportSettings.ExportOnlyData = true;
                    RadGridUsers.ExportSettings.Pdf.AllowPrinting = true;
                    RadGridUsers.ExportSettings.Pdf.Author = "Configuration Manager Portal";
                    // 297mm wide by 210mm high gives an A4 landscape page.
                    RadGridUsers.ExportSettings.Pdf.PageHeight = Unit.Parse("210mm");
                    RadGridUsers.ExportSettings.Pdf.PageWidth = Unit.Parse("297mm");
                    RadGridUsers.ExportSettings.FileName = "Users (View=" + RadComboBoxViews.Text + ")";
                    RadGridUsers.ExportSettings.OpenInNewWindow = true;
                    RadGridUsers.Columns[0].Visible = false;
                    RadGridUsers.MasterTableView.ExportToPdf();
                    break;
                case "Refresh":
                    // Refresh clears the cached view list and view so they are read again, and
                    // flushes the user cache before rebinding.
                    ViewState["allowedUserViews"] = null;
                    ViewState["currentUserViewName"] = null;
                    ViewState["currentUserView"] = null;

                    Caching.FlushUserCache(Page.User.Identity.Name);
                    allowedUsers = null;

                    RadGridUsers.Rebind();

                    break;
            }
        }

        /// <summary>
        /// Runs a context menu action for the user whose ResourceID is in
        /// HiddenFieldSelectedResourceID; if none matches, only an error notification is shown. The
        /// deploy and delete actions also act on the checked rows listed in
        /// HiddenFieldSelectedResourceIDs.
        /// </summary>
        protected void RadMenu1_Action(string menuValue, bool allowed)
        {
            var userItem = default(UserItem);
            var selectedResourceID = HiddenFieldSelectedResourceID.Value;
            if (selectedResourceID != String.Empty)
            {
                userItem = GlobalSettings.PortalUserList().FirstOrDefault(x => x.ResourceID == selectedResourceID);
            }

            if (userItem != null)
            {
                switch (menuValue)
                {
                    case "unlock":
                        // Modify permission is checked on the server as well as by the menu's
                        // enabled state.
                        if (!this.ModifyPermission)
                        {
                            gui.ShowNotification("You do not have permission to unlock users.", RadAlertIconType.Warning, Page);
                            break;
                        }
                        try
                        {
                            // The account is unlocked only if it is reported as locked, and each
                            // outcome gives its own notification.
                            if (AccountManagement.IsUserAccountLocked(userItem.UniqueName))
                            {
                                if (AccountManagement.UnlockUserAccount(userItem.UniqueName))
                                {
                                    gui.ShowNotification("Account for '" + userItem.Name + "' has been unlocked.", RadAlertIconType.Information, Page);
                                }
                                else
                                {
                                    gui.ShowNotification("Unable to unlock account for '" + userItem.Name + "'.", RadAlertIconType.Warning, Page);
                                }
                            }
                            else
                            {
                                gui.ShowNotification("Account for '" + userItem.Name + "' is not marked as locked.", RadAlertIconType.Warning, Page);
                            }
                        }
                        catch (Exception ex)
                        {
                            gui.ShowNotification("Cannot unlock user. " + ex.Message, RadAlertIconType.Error, Page);
                        }
                        break;
                    case "password":
                        // The dialog's OnClientClose callback leads to the "$$OnClientCloseEvent"
                        // postback handled in Page_Load.
                        gui.OpenRadWindow("/Pages/User/SetUserPassword.aspx?userid=" + userItem.Id.ToString(), 480, 360, "Set User Password", true, "OnClientClose", Page);
                        break;
                    case "deploy":  // New deploy
                    case "deployswfull":
                    case "deployswquick":
                        // Only the checked rows go into the deployment resource list; the
                        // right-clicked user is included only if its row is also checked. The
                        // checkboxes are cleared afterwards.
                        CaptureSelectedUsers();
                        if (ws == null) ws = new DistSelection();
                        ws.ClearResourceList();
                        ClearSelectedUsers();

                        foreach (UserItem user in checkedUsers)
                        {
                            ws.AddResource(user.Id, user.Name, "User");
                        }

                        var deploySoftwareFull = Security.IsPortalSuperAdmin() || GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick");
                        var deploySoftwareSoftwareQuick = Security.IsPortalSuperAdmin() || GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull");

                        var typeOfDeploy = String.Empty;
                        var nameOFDeploy = "Software Deployment";

                        // The wizard type is chosen from the two flags and the menu value: both
                        // flags let the entry pick standard, quick or both, and a single flag
                        // fixes the wizard to one type.
                        if (deploySoftwareFull && deploySoftwareSoftwareQuick)
                        {
                            if (menuValue == "deployswfull")
                            {
                                typeOfDeploy = "?wizardtype=standard";
                                nameOFDeploy = "Standard Software Deployment";
                            }
                            else if (menuValue == "deployswquick")
                            {
                                typeOfDeploy = "?wizardtype=quick";
                                nameOFDeploy = "Quick Software Deployment";
                            }
                            else
                            {
                                typeOfDeploy = "?wizardtype=both";
                                nameOFDeploy = "Software Deployment";
                            }
                        }
                        else if (deploySoftwareFull)
                        {
                            typeOfDeploy = "?wizardtype=quick";
                            nameOFDeploy = "Quick Software Deployment";
                        }
                        else if (deploySoftwareSoftwareQuick)
                        {
                            typeOfDeploy = "?wizardtype=standard";
                            nameOFDeploy = "Standard Software Deployment";
                        }



                        gui.OpenRadWindow("/pages/distribution/deploywizard.aspx" + typeOfDeploy, 1200, 650, nameOFDeploy, true, WindowBehaviors.Resize | WindowBehaviors.Move, false, Page);

                        // The cached view, filter and user list are cleared, and the Session marks
                        // the wizard as started from this view.
                        ViewState["currentUserViewFilter"] = null;
                        ViewState["currentUserView"] = null;
                        ViewState["currentUserViewName"] = null;
                        Session["fromView"] = "user";
                        Caching.RemoveCustom("UserView", Page.User.Identity.Name); // force again from DB for the allowed users - leave the filter
                        var userViews = UserView.GetAll();
                        var allowedUserViews = new List<UserViewItem>();
                        break;
                    case "delete":
                        if (!this.DeletePermission)
                        {
                            gui.ShowNotification("You do not have permission to delete users.", RadAlertIconType.Warning, Page);
                            break;
                        }
                        CaptureSelectedUsers();
                        ClearSelectedUsers();
                        // With zero or one checked row, the right-clicked user is deleted; with
                        // two or more, every checked user is deleted and the right-clicked user is
                        // not added.
                        if (checkedUsers == null || checkedUsers.Count <= 1)
                        {
                            DeleteUserThread dut = new DeleteUserThread(userItem);
                            dut.logUser = Page.User.Identity.Name;

                            // Deletion runs on a background thread, so the request returns at once
                            // and the notification only reports that it has started.
                            Thread t = new Thread(dut.DeleteUser);
                            t.Name = string.Format("DeleteUser|{0}|{1}|Portal|false", Page.User.Identity.Name, Guid.NewGuid());
                            t.Priority = ThreadPriority.AboveNormal;
                            t.IsBackground = true;
                            t.Start();
                            gui.ShowNotification("The user is now being deleted, please allow up to one minute before it completes.", RadAlertIconType.Information, Page);
                        }
                        else
                        {
                            if (checkedUsers != null)
                                DeleteMultiple(checkedUsers);
                        }
                        // Flushing the user cache makes the next bind read the user list again.
                        Caching.FlushUserCache(Page.User.Identity.Name);
                        break;
                    case "uda":
                        // The UDA editor is given the user's ResourceID, name and the target-users
                        // resource type as query values.
                        gui.OpenRadWindow("/pages/uda/uda_edit.aspx?resourceid=" + userItem.ResourceID + "&name=" + userItem.Name + "&resourcetype=" + ((int)PortalResourceType.TargetUsers).ToString(), 650, 540, "Edit User Device Affinity", true, WindowBehaviors.Resize | WindowBehaviors.Close | WindowBehaviors.Move, false, Page);
                        break;
                }
            }
            else
            {
                gui.ShowNotification("No selected user found.", RadAlertIconType.Error, Page);
            }
        }

        /// <summary>
        /// Starts one background delete thread per non-null user. The message counts every entry
        /// passed in, so 1 gives "Deleted 1 user." and 3 gives "Deleted 3 users."
        /// </summary>
        private void DeleteMultiple(List<UserItem> users)
        {
            foreach (UserItem item in users)
            {
                if (item != null)
                {
                    DeleteUserThread dut = new DeleteUserThread(item);
                    dut.logUser = Page.User.Identity.Name;
                    Thread t = new Thread(dut.DeleteUser);
                    t.Name = string.Format("DeleteUser|{0}|{1}|Portal|false", Page.User.Identity.Name, Guid.NewGuid());
                    t.Priority = ThreadPriority.AboveNormal;
                    t.IsBackground = true;
                    t.Start();
                }
            }
            gui.ShowNotification("Deleted " + users.Count + " user" + (users.Count > 1 ? "s" : "") + ". Please allow a few minutes before it completes.", RadAlertIconType.Information, Page);
        }

        /// <summary>
        /// Resolves each comma-separated ResourceID against the portal user list. IDs with no match
        /// are skipped, and an ID listed twice adds the user twice.
        /// </summary>
        private void CaptureSelectedUsers()
        {
            checkedUsers = new List<UserItem>();
            Dictionary<int, string> gr = new Dictionary<int, string>();
            List<string> r = HiddenFieldSelectedResourceIDs.Value.Split(',').ToList();

            foreach (string selectedResourceID in r)
            {
                UserItem li = GlobalSettings.PortalUserList().FirstOrDefault(x => x.ResourceID == selectedResourceID);
                if (li != null)
                {
                    checkedUsers.Add(li);
                }
            }
           
        }

        /// <summary>
        /// Unchecks the server-side checkbox in the ClientCheckColumn of each row currently in the
        /// grid.
        /// </summary>
        private void ClearSelectedUsers()
        {
            foreach (GridDataItem grdProcItem in RadGridUsers.Items)
            {
                CheckBox chkSelectProc = null;
                if (grdProcItem != null)
                {
                    GridDataItem item = grdProcItem;
                    chkSelectProc = (CheckBox)item["ClientCheckColumn"].Controls[0];
                }

                if ((chkSelectProc != null) && chkSelectProc.Checked)
                {
                    chkSelectProc.Checked = false;
                }
            }
        }

        /// <summary>
        /// Rebinds the grid from the cached list first so it stays filled during the tab postback,
        /// then loads the clicked tab's data for the selected user. Nothing is loaded when no row
        /// is selected or the user is not found.
        /// </summary>
        protected void RadTabStripProperties_TabClick(object sender, RadTabStripEventArgs e)
        {
            RadGridUsers.DataSource = Caching.GetCustom("UserView", Page.User.Identity.Name);
            RadGridUsers.Rebind();

            var selectedResourceID = HiddenFieldSelectedResourceID.Value;
            if (selectedResourceID != String.Empty)
            {
                var userItem = GlobalSettings.PortalUserList().FirstOrDefault(x => x.ResourceID == selectedResourceID);

                if (userItem != null)
                {
                    switch (e.Tab.Value)
                    {
                        case "overview":
                            LabelName.Text = string.IsNullOrEmpty(userItem.Name) ? "N/A" : userItem.Name;
                            LabelFullName.Text = !string.IsNullOrEmpty(userItem.FullName) ? userItem.FullName : "N/A";
                            LabelEmail.Text = !string.IsNullOrEmpty(userItem.Mail) ? userItem.Mail : "N/A";
                            LabelDomain.Text = !string.IsNullOrEmpty(userItem.Domain) ? userItem.Domain : "N/A";
                            break;
                        case "ad":
                            try
                            {
                                var userProperties = AccountManagement.GetUserProperties(userItem.UniqueName);
                                
                                RadGridUserProperties.DataSource = userProperties;
                                RadGridUserProperties.DataBind();
                            }
                            catch (Exception ex)
                            {
                                RadGridUserProperties.DataSource = null;
                                RadGridUserProperties.DataBind();
                                gui.ShowNotification("Unable to retrieve Active Directory properties. " + ex.Message, RadAlertIconType.Warning, Page);
                            }

                            break;
                        case "linked":
                            // Each linked computer becomes one row holding the user, the device
                            // name and its affinity type.
                            UserDeviceAffinity uda = new UserDeviceAffinity(Settings.ConfigMgr_Server);
                            Dictionary<ComputerItem, string> computerDictionary = uda.GetLinkedComputersWithAffinityTypes(userItem.UniqueName);

                            List<UDAList> list = new List<UDAList>();

                            foreach (KeyValuePair<ComputerItem, string> item in computerDictionary)
                            {
                                UDAList udaItem = new UDAList();
                                udaItem.ResourceID = userItem.ResourceID;
                                udaItem.UserName = userItem.Name;
                                udaItem.DeviceName = item.Key.Name;
                                udaItem.RelationType = item.Value;
                                list.Add(udaItem);
                            }
                            RadGridLinked.DataSource = list;
                            RadGridLinked.DataBind();
                            break;
                        case "software":
                            if (!string.IsNullOrEmpty(userItem.ResourceID))
                            {
                                // Skipped when the user has no ResourceID, so the grid keeps
                                // whatever it last showed.
                                RadGridAssigned.DataSource = Query.GetUserDeploymentSummary(userItem.ResourceID);
                                RadGridAssigned.DataBind();
                            }
                            break;
                        case "deployments":
                            if (!string.IsNullOrEmpty(userItem.UniqueName))
                            {
                                // In zoom mode only the zoomed deployment is listed; otherwise
                                // passing null lists all of the user's deployments.
                                if (_useDeploymentFilter) 
                                {
                                    var status = new DeploymentStatus();

                                    var appStatus = status.GetAppDeployments(userItem.UniqueName, DeploymentStatus.ResourceType.User, _deploymentId);
                                    var classicStatus = status.GetClassicDeploymentDetails(userItem.UniqueName, DeploymentStatus.ResourceType.User, _deploymentId);
                                    var combinedList = GetCombinedDeploymentList(appStatus, classicStatus);

                                    RadGridDeployments.DataSource = combinedList;
                                    RadGridDeployments.DataBind();
                                }
                                else
                                {
                                    var status = new DeploymentStatus();

                                    var appStatus = status.GetAppDeployments(userItem.UniqueName, DeploymentStatus.ResourceType.User, null);
                                    var classicStatus = status.GetClassicDeploymentDetails(userItem.UniqueName, DeploymentStatus.ResourceType.User, null);
                                    var combinedList = GetCombinedDeploymentList(appStatus, classicStatus);

                                    RadGridDeployments.DataSource = combinedList;
                                    RadGridDeployments.DataBind();
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the cached name and view makes LoadCurrentView load the new view's layout and
        /// filter.
        /// </summary>
        protected void RadComboBoxViews_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            ViewState["currentUserViewName"] = null;
            ViewState["currentUserView"] = null;
	
            LoadCurrentView();
        }

        protected void RadGridUsers_ItemCreated(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridHeaderItem)
            {
                GridHeaderItem item = (GridHeaderItem)e.Item;
                // The header checkbox posts back on change so the check-all state can be applied
                // on the server.
                CheckBox headerItem = (CheckBox)item["ClientCheckColumn"].Controls[0];
                headerItem.AutoPostBack = true;
                headerItem.CheckedChanged += new EventHandler(CheckAll_CheckedChanged);
            }
        }

        /// <summary>
        /// Applies check-all to every row, not just the visible page, by turning paging off and
        /// rebinding before setting each row checkbox and capturing the selection. Paging is then
        /// turned back on, and the header checkbox is restored from the value saved in the cache.
        /// </summary>
        protected void CheckAll_CheckedChanged(object sender, EventArgs e)
        {
            // The state is kept in the cache because the rebind recreates the header checkbox; the
            // entry is removed when the handler ends.
            Caching.AddCustom("UserViewCheckAll", Page.User.Identity.Name, ((CheckBox)sender).Checked);

            RadGridUsers.MasterTableView.AllowPaging = false;
            RadGridUsers.MasterTableView.Rebind();

            foreach (GridDataItem grdProcItem in RadGridUsers.Items)
            {
                CheckBox chkSelectProc = null;
                if (grdProcItem != null)
                {
                    GridDataItem item = grdProcItem;
                    chkSelectProc = (CheckBox)item["ClientCheckColumn"].Controls[0];
                }
                chkSelectProc.Checked = ((CheckBox)sender).Checked;
            }

            CaptureSelectedUsers();
            RadGridUsers.MasterTableView.AllowPaging = true;

            foreach (GridItem item in RadGridUsers.MasterTableView.GetItems((GridItemType.Header)))
            {
                GridHeaderItem headerItem = (GridHeaderItem)item;
                CheckBox headerCheckBox = (CheckBox)headerItem["ClientCheckColumn"].Controls[0];
                headerCheckBox.Checked = (bool)Caching.GetCustom("UserViewCheckAll", Page.User.Identity.Name);
            }

            Caching.RemoveCustom("UserViewCheckAll", Page.User.Identity.Name);
        }

        protected void RadGridUsers_ColumnCreated(object sender, GridColumnCreatedEventArgs e)
        {
            if (e.Column is GridBoundColumn)
            {
            }
        }

        /// <summary>
        /// On postbacks the view's enforced filter is joined with any filter the user typed. On
        /// first load the overview is filled unless CheckQueryString already chose the row and tab.
        /// </summary>
        protected void RadGridUsers_PreRender(object sender, EventArgs e)
        {
            if (Page.IsPostBack)
            {
                string filterExpression = RadGridUsers.MasterTableView.FilterExpression;
                string enforcedFilterExpression = ViewState["CurrentViewFilterExpression"] as string;

                // If the user typed nothing the enforced filter is used; if no view filter is
                // enforced the user's filter stands; otherwise both are joined, for example "(A)"
                // and "(B)" become "(A) AND (B)". The grid rebinds to apply the result.
                if (!filterExpression.Equals(ViewState["CurrentViewFilterExpression"]))
                {
                    if (string.IsNullOrEmpty(filterExpression))
                    {
                        RadGridUsers.MasterTableView.FilterExpression = enforcedFilterExpression;
                    }
                    else if (string.IsNullOrEmpty(enforcedFilterExpression))
                    {
                        RadGridUsers.MasterTableView.FilterExpression = filterExpression;
                    }
                    else
                    {
                        RadGridUsers.MasterTableView.FilterExpression = filterExpression + " AND " + ViewState["CurrentViewFilterExpression"];
                    }
                    RadGridUsers.MasterTableView.Rebind();
                }
            }
            else
            {
                if (!requestQuery)
                    LoadOverview();
                requestQuery = false;
            }

            if (RadGridUsers.MasterTableView.Items.Count > 0)
            {
                SetColumnFilterFunctions();
            }
        }
        
        /// <summary>
        /// Builds the combo footer text. For example an offset of 20 with 25 matches gives "Items
        /// 1-20 out of 25"; a total of zero or less gives "No matches".
        /// </summary>
        private static string GetStatusMessage(int offset, int total)
        {
            if (total <= 0)
                return "No matches";

            return string.Format("Items <b>1</b>-<b>{0}</b> out of <b>{1}</b>", offset, total);
        }

        /// <summary>
        /// Loads computer names on demand for the combo, matching the typed text anywhere in the
        /// name without regard to case. Each request adds the next block of ItemsPerRequest matches
        /// after those already shown.
        /// </summary>
        protected void RadComboBoxComputers_ItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
        {
            if (allComputers.Count == 0)
                allComputers = GlobalSettings.PortalComputerList();

            List<ComputerItem> matchedCollections = allComputers.Where(x => x.Name.IndexOf(e.Text, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();

            if (matchedCollections.Any())
            {
                // For example 10 items already shown, ItemsPerRequest 10 and 25 matches give end
                // offset 20, so items 10 to 19 are added and EndOfItems stays false.
                int itemOffset = e.NumberOfItems;
                int endOffset = Math.Min(itemOffset + ((RadComboBox)sender).ItemsPerRequest, matchedCollections.Count);
                e.EndOfItems = endOffset == matchedCollections.Count;

                for (int i = itemOffset; i < endOffset; i++)
                {
                    var comp = matchedCollections[i].Name;
                    if (comp != String.Empty)
                    {
                        // Names already in the combo are not added twice; the item value is the
                        // computer's ResourceID, which LoadUDAUsers receives.
                        RadComboBoxItem rcbi = ((RadComboBox)sender).Items.FindItemByText(comp);
                        if (rcbi == null)
                            ((RadComboBox)sender).Items.Add(new RadComboBoxItem(comp, matchedCollections[i].ResourceID));
                    }
                }
                e.Message = GetStatusMessage(endOffset, matchedCollections.Count);
            }
        }

        protected void RadComboBoxComputers_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // Picking a computer limits the grid to its linked users; the data source is cleared
            // so the rebind calls NeedDataSource, and the selection and tab are reset because the
            // old row may no longer be listed.
            if (((RadComboBox)sender).SelectedValue != null)
            {
                LoadUDAUsers(((RadComboBox)sender).SelectedValue);
                RadGridUsers.DataSource = null;
                RadGridUsers.Rebind();
                HiddenFieldSelectedResourceID.Value = string.Empty;
                RadTabStripProperties.SelectedIndex = 0;
                RadPageViewOverview.Selected = true;
            }
        }

        private void LoadUDAUsers(string resourceID)
        {
            UserDeviceAffinity uda = new UserDeviceAffinity(Settings.ConfigMgr_Server);
            UDAUsers = uda.GetLinkedUsers(resourceID);

            ViewState["UDAUsers"] = UDAUsers;
        }

        /// <summary>
        /// Replaces the numeric status with its text and colour, using the same codes as Page_Init.
        /// A value that is not a number parses to 0 and shows "No status".
        /// </summary>
        protected void RadGridDeployments_OnItemDataBound(object sender, GridItemEventArgs e)
        {
            var item = e.Item as GridDataItem;

            if (item != null)
            {
                string statusDescription;
                Color statusColor;
                var statusType = 0;
                int.TryParse(item["StatusType"].Text, out statusType);

                switch (statusType)
                {
                    case 1:
                        statusDescription = "Success";
                        statusColor = Color.FromArgb(156, 235, 141);
                        break;
                    case 2:
                        statusDescription = "In Progress";
                        statusColor = Color.FromArgb(242, 242, 121);
                        break;
                    case 3:
                        statusDescription = "Req. Not Met";
                        statusColor = Color.FromArgb(170, 230, 242);
                        break;
                    case 4:
                        statusDescription = "Unknown";
                        statusColor = Color.FromArgb(230, 230, 230);
                        break;
                    case 5:
                        statusDescription = "Error";
                        statusColor = Color.FromArgb(255, 173, 173);
                        break;
                    default:
                        statusDescription = "No status";
                        statusColor = Color.FromArgb(230, 230, 230);
                        break;
                }

                var statusLabel = item.FindControl("StatusLabel") as Label;

                if (statusLabel != null)
                {
                    statusLabel.Text = statusDescription;
                    statusLabel.MergeStyle(new Style() { BackColor = statusColor });
                }
            }
        }

        /// <summary>
        /// Clears the cached list and reloads the page without its query string, which leaves zoom
        /// mode.
        /// </summary>
        protected void RemoveFilterButton_OnCommand(object sender, CommandEventArgs e)
        {
            Caching.RemoveCustom("UserView", Page.User.Identity.Name);
            Response.Redirect(@"/pages/lists/users.aspx");
        }

        /// <summary>
        /// Turns the feature type codes 1, 2 and 7 into their names; any other value is shown as it
        /// is.
        /// </summary>
        protected void RadGridAssigned_OnItemDataBound(object sender, GridItemEventArgs e)
        {
            if (!(e.Item is GridDataItem))
                return;

            GridDataItem item = (GridDataItem)e.Item;

            var featureType = item["FeatureType"].Text;

            if (featureType == "1")
            {
                item["FeatureType"].Text = "Application";
            }

            if (featureType == "2")
            {
                item["FeatureType"].Text = "Package";
            }

            if (featureType == "7")
            {
                item["FeatureType"].Text = "Task Sequence";
            }
        }

        /// <summary>
        /// Removes the page-size entries from the grid's saved state before it is applied, so a
        /// stored layout does not change the page size. Nothing is removed when no grid settings
        /// are present.
        /// </summary>
        protected void RadPersistenceManagerUsersView_OnLoadSettings(object sender, PersistenceManagerLoadAllStateEventArgs e)
        {
            var settings = e.Settings.Find(s => s.UniqueId.Contains("RadGridUsers"));
            var pagers = settings?.ControlSettings.Where(s => s.Name.Contains("PageSize")).ToList();

            pagers?.ForEach(c => settings?.ControlSettings.Remove(c));
        }

        /// <summary>
        /// Maps application and classic deployment results into one row type for the deployments
        /// grid, application rows first. Application rows take their status description from the
        /// error code, and classic rows use the program name as the assignment, program and
        /// deployment name.
        /// </summary>
        private List<DeploymentStatus.CombinedDeploymentAssetDetail> GetCombinedDeploymentList(List<DeploymentStatus.CombinedAppDeploymentStatus> appDeploymentList, List<DeploymentStatus.ClassicDeploymentAssetDetail> classicDeploymentList)
        {
            List<DeploymentStatus.CombinedDeploymentAssetDetail> combinedList = new List<DeploymentStatus.CombinedDeploymentAssetDetail>();

            foreach (DeploymentStatus.CombinedAppDeploymentStatus item in appDeploymentList)
            {
                DeploymentStatus.CombinedDeploymentAssetDetail combinedItem = new DeploymentStatus.CombinedDeploymentAssetDetail()
                {
                    FeatureType = "Application",
                    SoftwareName = item.ApplicationName,
                    AssignmentName = item.AssignmentName,
                    ProgramOrDtName = item.DeploymentTypeName,
                    CollectionId = item.CollectionID,
                    CollectionName = item.CollectionName,
                    DeploymentId = item.AssignmentUniqueID,
                    DeploymentName = item.AssignmentName,
                    Intent = item.DeploymentIntentString,
                    DesiredConfig = item.DesiredConfigTypeString,
                    ResourceId = item.ResourceID,
                    ResourceName = item.ResourceName,
                    StatusDescription = item.ErrorCode,
                    StatusType = item.StatusType,
                    UserName = item.UserName
                };

                combinedList.Add(combinedItem);
            }

            foreach (DeploymentStatus.ClassicDeploymentAssetDetail item in classicDeploymentList)
            {

                DeploymentStatus.CombinedDeploymentAssetDetail combinedItem = new DeploymentStatus.CombinedDeploymentAssetDetail()
                {
                    FeatureType = item.FeatureTypeString,
                    SoftwareName = item.PackageName,
                    AssignmentName = item.ProgramName,
                    ProgramOrDtName = item.ProgramName,
                    CollectionId = item.CollectionId,
                    CollectionName = item.CollectionName,
                    DeploymentId = item.DeploymentId,
                    DeploymentName = item.ProgramName,
                    Intent = item.DeploymentIntentString,
                    DesiredConfig = item.DesiredConfigTypeString,
                    ResourceId = item.ResourceId,
                    ResourceName = item.ResourceName,
                    StatusDescription = item.StatusDescription,
                    StatusType = item.StatusType,
                    UserName = item.UserName
                };

                combinedList.Add(combinedItem);
            }
            return combinedList;
        }

        /// <summary>
        /// Row type for the linked devices grid, filled from the user-device affinity results in
        /// the linked tab.
        /// </summary>
        private class UDAList
        {
            public string ResourceID { get; set; }
            public string UserName { get; set; }
            public string DeviceName { get; set; }
            public string DeviceType { get; set; }
            public string RelationType { get; set; }
        }
    }
}
