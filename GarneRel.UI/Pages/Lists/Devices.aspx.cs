/*
 * Drives a page that lists computers in a RadGrid, lets the user pick a saved view (a stored
 * column layout plus a filter), and shows the selected computer's properties in tabs below the
 * grid. On the first request Page_Load fills the view combo, rebinds the grid, applies the chosen
 * view, builds the container tree and checks the caching service heartbeat. On every request it
 * adds two popup windows and shows any notice that a popup page left in session.
 * RadGridDevices_NeedDataSource keeps the device list in a per-user cache and refetches it unless
 * the one-shot "skipget_DeviceView" flag was set by an earlier action. Checked rows are captured
 * into the per-user "DeviceView" cache entry and the checkedDevices field, and tab clicks fill the
 * property grids from the first selected row through the ConfigMgr and MDT query classes.
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using GarneRel.Core.Providers;
using static GarneRel.Core.Security;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.UI;
using Telerik.Web.UI;
using System.Web.UI.WebControls;
using System.Reflection;
using CodeEngine.Framework.QueryBuilder.Enums;
using GarneRel.Core.Threads;

namespace GarneRel.UI.Pages.Lists
{
    public partial class Devices : GarneRel.Core.UI.BasePage
    {
        #region Fields and constants
        /// <summary>
        /// Permission flags are page fields, so a new page instance starts each request with them
        /// false until Page_Load sets them. RadGridDevices_ItemDataBound reads them to enable
        /// context menu entries, and RadGridMDT_ItemDataBound reads ModifyPermission to hide edit
        /// buttons.
        /// </summary>
        private bool ViewPermission = false;
        private bool ModifyPermission = false;
        private bool DeletePermission = false;
        private bool CreatePermission = false;

        public Devices()
            : base() { }

        /// <summary>
        /// These two controls live inside toolbar item templates, so they have no designer fields.
        /// RevokeControls looks them up at the start of every request, and they stay null until it
        /// has run, which is why it is the first call in Page_Load.
        /// </summary>
        private RadComboBox RadComboBoxViews;
        private RadDropDownTree RadDropDownTreeContainers;
        /// <summary>
        /// Holds the device records behind the checked rows. CaptureSelectedDevices rebuilds it,
        /// and it lasts only for the current request.
        /// </summary>
        private List<Core.DAL.DeviceItem> checkedDevices;

        /// <summary>
        /// Maps a ConfigMgr resource ID to a comma-separated list of the OSD collection names it
        /// belongs to, for example 1677 -&gt; "Pending, Reimage". It is built lazily by
        /// GetOSDCollectionAndMembers, and OSDCollectionMembersRetrieved records that the build has
        /// run in this request.
        /// </summary>
        Dictionary<int, string> allOSDCollectionMembers;
        /// <summary>
        /// The list bound to the device grid. RadGridDevices_NeedDataSource fills it from the
        /// per-user cache or from Device.GetAll, and it is reset to null when the computer table
        /// reports a change.
        /// </summary>
        private IList<Core.DAL.DeviceItem> allowedDevices;
        private bool OSDCollectionMembersRetrieved;
        /// <summary>
        /// Read by RadGridOSDReady_ItemDataBound. An empty tooltip shows "Ready" in green.
        /// Otherwise Orange shows "In Progress" and any other color shows "Not Ready", with the
        /// tooltip text attached to the cell.
        /// </summary>
        private string advTooltip = string.Empty;
        private Color advTooltipColor;
        private string OSDReadinessLoadFailed;
        #endregion

        #region Load events
        /// <summary>
        /// Runs in a fixed order. The toolbar controls must be found before anything reads
        /// RadComboBoxViews, the persistence provider must be set before LoadCurrentView calls
        /// LoadState, and the permission flags must be set before the grid binds, because its
        /// ItemDataBound reads them.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Revoke non needed secrurity controls from Page controlls collection
            RevokeControls();

            // Puts the configured ConfigMgr server name into a hidden field rendered with the
            // page.
            HiddenServerValue.Value = GarneRel.Core.Settings.ConfigMgr_Server;

            // Load persistence manager
            RadPersistenceManagerDeviceView.StorageProvider = new GridColumnStorageProvider();

            SystemClassItem currentClass = SystemClass.GetItem("osd");

            // security
            ViewPermission = IsSystemAdmin || HasClassPermission(PermissionType.None);
            // A system admin gets all four flags regardless of class permissions, because of the
            // short-circuiting ||.
            CreatePermission = IsSystemAdmin || HasClassPermission(PermissionType.None);
            ModifyPermission = IsSystemAdmin || HasClassPermission(PermissionType.None);
            DeletePermission = IsSystemAdmin || HasClassPermission(PermissionType.None);

            Session["Category"] = "Computer";

            // LoadViews must come before Rebind, because RadGridDevices_NeedDataSource only
            // assigns data when the view combo has items. Without views it shows a warning
            // instead. LoadCurrentView then applies the selected view's layout and filter.
            if (!IsPostBack)
            {
                IList<DeviceViewItem> itemsx = DeviceView.GetAll();
                List<DeviceViewItem> allowed = new List<DeviceViewItem>();

                LoadViews();

                RadGridDevices.Rebind();
                LoadCurrentView();
                LoadContainers();
                CheckService();
            }

            // These run on postbacks too. The popup windows are added to the master page's window
            // manager on each request. The three session checks show, once, any notice a popup
            // page stored for this user and then remove its key.
            SetRadWindowCollections();
            SetRadwindowAdbrowser();
            CheckReinstallReturn();
            CheckInstallReturn();
            CheckRegisterReturn();
        }

        /// <summary>
        /// Treats the caching service as reachable if any of its hosting service records has a
        /// heartbeat less than two hours old. If no hosted service has that name, or no record is
        /// recent enough, allUp stays false and an error notification is shown.
        /// </summary>
        private void CheckService()
        {
            bool allUp = false;
            HostedServices hsCheck = HostedServices.GetFromName("ConfigMgr Portal Caching Service");
            if (hsCheck != null)
            {
                List<HostingService> hostServices = HostingService.GetFromId(hsCheck.HostingService_id);
                foreach (HostingService hsService in hostServices)
                {
                    if (hsService != null)
                    {
                        DateTime lastBeat = hsService.HeartBeat;
                        TimeSpan span = DateTime.Now.Subtract(lastBeat);
                        // Example: a heartbeat 90 minutes ago gives TotalHours 1.5, so the service
                        // counts as up and the loop stops. A heartbeat 3 hours ago gives 3.0 and
                        // the next record is tried.
                        if (span.TotalHours < 2)
                        {
                            allUp = true;
                            break;
                        }
                    }
                }

            }
            if (!allUp)
            {
                gui.ShowNotification(@"The required service 'ConfigMgr Portal Caching Service' cannot be contacted. The information in list of computer will not be accurate. Please contact the administrator.", RadAlertIconType.Error, Page);
            }
        }
        #endregion

        #region Misc methods

        /// <summary>
        /// Prevent postback from RadComboBox and RadDropDownTree controls on the Tollbar
        /// </summary>
        private void RevokeControls()
        {

            // Get the RadComboBox controls nested in the toolbar controls (needed to prevent OnPostBack)
            RadComboBoxViews = (RadComboBox)RadToolBarDevices.FindItemByValue("RadComboBoxViewsButton").FindControl("RadComboBoxViews");
            // Both lookups chain FindItemByValue into FindControl, so if a toolbar item's value in
            // the markup changes, the chain finds nothing and the cast or the next call fails at
            // this point.
            RadDropDownTreeContainers = (RadDropDownTree)RadToolBarDevices.FindItemByValue("RadDropDownTreeContainersButton").FindControl("RadDropDownTreeContainers");

            // Get the right controls
            if (!IsPostBack)
            {
                //Revoke OnPostback events attached to these controls since we're not doing AjaxPostback anymore
                RadScriptManager _RadScriptManager_Global = (RadScriptManager)Page.Master.FindControl("RadScriptManager_Global");
                // Failsafe
                if (_RadScriptManager_Global != null)
                {
                    // The PDF and CSV buttons are registered as full postback controls so that
                    // their click handlers can send the exported file as the response. An AJAX
                    // request cannot deliver a file download.
                    RadButton pdfButton = (RadButton)RadToolBarDevices.FindItemByValue("RadButtonPdfButton").FindControl("RadButtonPdf");
                    RadButton csvButton = (RadButton)RadToolBarDevices.FindItemByValue("RadButtonCSVButton").FindControl("RadButtonCSV");
                    _RadScriptManager_Global.RegisterPostBackControl(pdfButton);
                    _RadScriptManager_Global.RegisterPostBackControl(csvButton);
                }
            }
        }

        /// <summary>
        /// The session key is the user name plus "_reinstall", and its value is a device count. A
        /// value of "3" gives "Reinstallation for 3 computers...", while "1" gives "computer". A
        /// value that does not parse shows nothing, but the key is still removed, so a notice
        /// appears at most once per stored value.
        /// </summary>
        private void CheckReinstallReturn()
        {
            if (System.Web.HttpContext.Current.Session[Thread.CurrentPrincipal.Identity.Name + "_reinstall"] != null)
            {
                int deviceCount = 0;
                if (int.TryParse(System.Web.HttpContext.Current.Session[Thread.CurrentPrincipal.Identity.Name + "_reinstall"].ToString(), out deviceCount))
                {
                    gui.ShowNotification("Reinstallation for " + deviceCount.ToString() + " " + (deviceCount > 1 ? "computers" : "computer") + " has started in the background.", RadAlertIconType.Information, this.Page);
                }
                System.Web.HttpContext.Current.Session.Remove(Thread.CurrentPrincipal.Identity.Name + "_reinstall");
            }
        }

        /// <summary>
        /// The "_install" session value is the computer name, quoted in the notice. The key is
        /// removed after showing it, so the message does not repeat on the next postback.
        /// </summary>
        private void CheckInstallReturn()
        {
            if (System.Web.HttpContext.Current.Session[Thread.CurrentPrincipal.Identity.Name + "_install"] != null)
            {
                String computerName = System.Web.HttpContext.Current.Session[Thread.CurrentPrincipal.Identity.Name + "_install"].ToString();
                gui.ShowNotification("Installation of the computer '" + computerName + "' has started in the background.", RadAlertIconType.Information, this.Page);
                System.Web.HttpContext.Current.Session.Remove(Thread.CurrentPrincipal.Identity.Name + "_install");
            }
        }

        /// <summary>
        /// The presence of the "_register" key alone triggers a fixed notice. The key is then
        /// removed.
        /// </summary>
        private void CheckRegisterReturn()
        {
            if (System.Web.HttpContext.Current.Session[Thread.CurrentPrincipal.Identity.Name + "_register"] != null)
            {
                String computerName = System.Web.HttpContext.Current.Session[Thread.CurrentPrincipal.Identity.Name + "_register"].ToString();
                gui.ShowNotification("The computer has been registered and is ready for F12 installation.", RadAlertIconType.Information, this.Page);
                System.Web.HttpContext.Current.Session.Remove(Thread.CurrentPrincipal.Identity.Name + "_register");
            }
        }

        #endregion

        #region Grid events
        /// <summary>
        /// For each data row, colors the State cell and builds a tooltip that lists the reasons for
        /// an Inactive or Conflict state. Active is green, Registered orange, Inactive gray and
        /// Conflict red. Any other state text keeps the default color and gets an empty tooltip.
        /// </summary>
        protected void RadGridDevices_ItemDataBound(object sender, GridItemEventArgs e)
        {
            string test = e.EventInfo.EventName;

            if (e.Item is GridDataItem)
            {
                var item = e.Item as GridDataItem;
                string toolTip = string.Empty;
                switch (item["State"].Text)
                {
                    case "Active":
                        item["state"].ForeColor = System.Drawing.Color.Green;
                        break;
                    case "Registered":
                        item["state"].ForeColor = System.Drawing.Color.Orange;
                        break;
                    case "Inactive":
                        bool isActivex = false;
                        // If TryParse fails, for example on "&nbsp;" (how the grid renders an
                        // empty cell), it leaves the value false. So a computer with an empty
                        // Active cell gets the "marked as inactive" line, while empty Obsolete and
                        // CMDecommissioned cells add nothing.
                        bool.TryParse(item["Active"].Text, out isActivex);
                        bool isObsolete = false;
                        bool.TryParse(item["Obsolete"].Text, out isObsolete);
                        bool isDecomm = false;
                        bool.TryParse(item["CMDecommissioned"].Text, out isDecomm);

                        if (!isActivex) toolTip += "The computer is marked as inactive in ConfigMgr." + Environment.NewLine;
                        if (isObsolete) toolTip += "The computer is marked as obsolete in ConfigMgr." + Environment.NewLine;
                        if (isDecomm) toolTip += "The computer is marked as decommisioned in ConfigMgr." + Environment.NewLine;
                        item["state"].ForeColor = System.Drawing.Color.Gray;
                        break;
                    case "Conflict":
                        string smbiosCM = item["smbios"].Text.ToUpper();
                        string mdtsmbios = item["MDTsmbios"].Text.ToUpper();
                        string mdtid = item["MdtID"].Text;
                        string resourceid = item["ResourceID"].Text;
                        string macaddresscm = item["macAddress"].Text;
                        string macaddressmdt = item["MDTMacAddress"].Text;


                        // determine whether the computer is in CM
                        bool computerInCM = item["CMPresent"].Text.ToLower() == "true";

                        int mid = 0;
                        int resid = 0;

                        // IDs that fail to parse stay 0, so 0 means "no ID" in the checks below.
                        int.TryParse(mdtid, out mid);
                        int.TryParse(resourceid, out resid);
                        

                        item["state"].ForeColor = System.Drawing.Color.Red;
                        // Example: ResourceID "&nbsp;" gives resid 0, so the "not present in
                        // ConfigMgr" line is added even when CMPresent is true.
                        if (resid == 0 || !computerInCM)
                            toolTip += "The computer is not present in ConfigMgr." + Environment.NewLine;
                        if (mid == 0)
                            toolTip += "The computer is not present in MDT." + Environment.NewLine;

                        // The single & binds tighter than &&, so this reads as (the ConfigMgr GUID
                        // is present) && (the MDT GUID is present). Only when either GUID is
                        // missing or "&nbsp;" does the code fall back to comparing MAC addresses.
                        // For example, GUID "AB12" in ConfigMgr with an empty MDT GUID leads to
                        // the MAC comparison.
                        if (smbiosCM != string.Empty & smbiosCM != "&nbsp;" && mdtsmbios != string.Empty & mdtsmbios != "&nbsp;")
                        {
                            if (smbiosCM.ToUpper() != mdtsmbios.ToUpper())
                                toolTip += "BIOS GUID in ConfigMgr is different from MDT." + Environment.NewLine;
                        }
                        else
                        {
                            if (macaddresscm != string.Empty & macaddresscm != "&nbsp;" && macaddressmdt != string.Empty & macaddressmdt != "&nbsp;")
                            {
                                if (macaddresscm.ToUpper() != macaddressmdt.ToUpper())
                                    toolTip += "MAC Address in ConfigMgr is different from MDT." + Environment.NewLine;
                            }
                        }

                        item["state"].ForeColor = System.Drawing.Color.Red;
                        break;
                    default:
                        break;
                }

                // Set for every data row, so Active and Registered rows get an empty tooltip.
                item["state"].ToolTip = toolTip;

                // RadMenu1 is a single context menu shared by the whole grid, so these settings
                // depend only on the permission flags and come out the same for every row.
                RadMenuItem menuItem = null;

                menuItem = RadMenu1.FindItemByValue("reinstall");
                if (menuItem != null) menuItem.Enabled = ModifyPermission;

                menuItem = RadMenu1.FindItemByValue("clearpxe");
                if (menuItem != null) menuItem.Enabled = ModifyPermission;

                menuItem = RadMenu1.FindItemByValue("edit");
                if (menuItem != null) menuItem.Enabled = ModifyPermission;

                menuItem = RadMenu1.FindItemByValue("delete");
                if (menuItem != null) menuItem.Enabled = DeletePermission;

            }
        }

        /// <summary>
        /// A "filter" command sets the one-shot skip flag, so the rebind it causes reuses the
        /// cached device list. "CheckWindowReturn", compared in lower case, reruns the session
        /// notice checks during that postback.
        /// </summary>
        protected void RadGridDevices_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "filter":
                    // apply a filter, no need to retrieve all from cache
                    Caching.AddCustom("skipget_DeviceView", Page.User.Identity.Name, true);
                    break;
                case "checkwindowreturn":
                    CheckReinstallReturn();
                    CheckInstallReturn();
                    CheckRegisterReturn();
                    break;
            }
        }

        /// <summary>
        /// Device list source. If the database reports that the computer table changed, the user's
        /// computer cache is flushed and the field dropped. When the field is null, the cached list
        /// is read, and Device.GetAll replaces it unless the skip flag is true. The result is
        /// cached and the flag is reset to false, so a skip lasts for one bind. Example: applying a
        /// filter sets the flag, that bind uses the cache, and the next bind refetches.
        /// </summary>
        protected void RadGridDevices_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // only get data if there are any views
            if (RadComboBoxViews.Items.Count != 0)
            {
                IList<Core.DAL.DeviceItem> deviceItems = new List<Core.DAL.DeviceItem>();

                // Dropping allowedDevices here forces the branch below to run, even if the field
                // was set earlier in this request.
                if (Query.IsDatabaseComputerTableUpdated())
                {
                    Caching.FlushComputerCache(Page.User.Identity.Name);
                    allowedDevices = null;
                }


                if (allowedDevices == null)
                {
                    allowedDevices = (IList<Core.DAL.DeviceItem>)Caching.GetCustom("allowedDevices", Page.User.Identity.Name);
                    // Falls back to an empty list, so a bind that skips the fetch with nothing
                    // cached shows an empty grid rather than a null source.
                    if (allowedDevices == null) allowedDevices = new List<Core.DAL.DeviceItem>();

                    // this always re fetched when user changes which clients to select in
                    bool skipget = false;
                    if (Caching.GetCustom("skipget_DeviceView", Page.User.Identity.Name) != null)
                    {
                        // The flag is stored as an object. Any text other than a parsable "True"
                        // leaves skipget false and causes a refetch.
                        bool.TryParse(Caching.GetCustom("skipget_DeviceView", Page.User.Identity.Name).ToString(), out skipget);
                    }

                    if (!skipget)
                    {
                        GridRebindReason rebindReason = e.RebindReason;

                        SystemClassItem currentClass = SystemClass.GetItem("distribution");
                        bool ViewPermission = IsSystemAdmin || HasClassPermission(currentClass.Id, Core.Security.PermissionType.None);

                        allowedDevices = Device.GetAll();

                    }

                    // Add the found installations to cache
                    Caching.AddCustom("allowedDevices", Page.User.Identity.Name, allowedDevices);
                    // Consumes the one-shot flag, so the next bind without a new request to skip
                    // fetches fresh data.
                    Caching.AddCustom("skipget_DeviceView", Page.User.Identity.Name, false);
                }


                try
                {
                    RadGridDevices.DataSource = allowedDevices;
                }
                catch (Exception ex)
                {
                    gui.ShowNotification("Unable to populate device list. " + ex.Message, RadAlertIconType.Error, this.Page);
                }
            }
            else
            {
                // Notify user of need for selecting a view.
                gui.ShowNotification("No view is selected. If you have no views available, contact your administrator to gain access.", RadAlertIconType.Warning, this.Page);
            }
        }


        #endregion

        #region Tollbar methods
        /// <summary>
        /// Cache all the available views
        /// </summary>
        private void LoadViews()
        {
            // Users with view permission on the deviceview class, and system admins, get every
            // view. Everyone else gets a view only if at least one of their security groups has an
            // instance permission on that view with the view bit set. A group with no instance
            // permission record is skipped.
            Dictionary<int, string> securityGroups = Core.GlobalSettings.UserSecurityGroups();

            SystemClassItem deviceViewClass = SystemClass.GetItem("deviceview");
            bool hasClassPermission = base.HasClassPermission(deviceViewClass.Id, PermissionType.view) || base.IsSystemAdmin;

            IList<DeviceViewItem> views = DeviceView.GetAll();

            // insert the list of views we'll show
            List<DeviceViewItem> allowed = new List<DeviceViewItem>();

            foreach (DeviceViewItem dvItem in views)
            {
                // check if user has the system administrator or deviceview class permissions
                if (!hasClassPermission)
                {
                    // iterate through the users groups
                    foreach (KeyValuePair<int, string> secGroup in securityGroups)
                    {
                        // retrieve the permission item for the current class, item and group
                        SecurityInstancePermissionItem instancePermission = SecurityInstancePermission.GetItem(deviceViewClass.Id, dvItem.Id.ToString(), secGroup.Key);

                        // check if null
                        if (instancePermission != null)
                        {
                            // get int value from item
                            int perm = instancePermission.Permissions;

                            // apply permission binary
                            if ((perm & (int)PermissionType.view) != 0)
                            {
                                Core.Logging.Trace(Core.LogLevel.Debug, "Device View", "Security Group '" + secGroup.Value + "' has access to Device View '" + dvItem.Name + "', adding to list.");
                                allowed.Add(dvItem);
                                // Stops after the first group that grants access, so a view is
                                // added only once even if several of the user's groups grant it.
                                break;
                            }
                            else
                            {
                                Core.Logging.Trace(Core.LogLevel.Debug, "Device View", "Security Group '" + secGroup.Value + "' does not have access to Device View '" + dvItem.Name + "'.");
                            }
                        }
                    }
                }
                else
                {
                    Core.Logging.Trace(Core.LogLevel.Debug, "Device View", Page.User.Identity.Name + " has class permissions access to Device View '" + dvItem.Name + "'. (IsSuperAdmin : " + base.IsSystemAdmin + ")");
                    allowed.Add(dvItem);
                }
            }

            Core.Logging.Trace(Core.LogLevel.Debug, "Device View", Page.User.Identity.Name + " has access to " + allowed.Count + " Device Views.");

            // The combo's values are the view IDs, which LoadCurrentView later parses back to int
            // to load the view.
            RadComboBoxViews.DataSource = allowed;
            RadComboBoxViews.DataTextField = DeviceViewItem.Field.Name.ToString();
            RadComboBoxViews.DataValueField = DeviceViewItem.Field.ID.ToString();
            RadComboBoxViews.DataBind();

        }

        /// <summary>
        /// Applies the combo's selected view in two independent steps: the saved column layout is
        /// restored through the persistence manager, then the saved filter expression is applied.
        /// The layout step is skipped when the view's ColumnDataKey is Guid.Empty or has no stored
        /// state, and the filter step when FK_FilterID is 0 or less or no filter is found. Errors
        /// in either step become warnings, so the page still renders.
        /// </summary>
        private void LoadCurrentView()
        {
            // Make sure the selecteditem exists, and not -1 (nothing selected)
            if (RadComboBoxViews.Items.Count > 0 && RadComboBoxViews.SelectedItem != null)
            {
                Core.Logging.Trace(Core.LogLevel.Debug, "Device View", "Processing current Device View '" + RadComboBoxViews.SelectedItem.Text + "'");

                // Safe to parse only because LoadViews binds the view ID field as the combo value.
                DeviceViewItem deviceViewItem = DeviceView.GetItem(int.Parse(RadComboBoxViews.SelectedItem.Value));

                if (deviceViewItem != null)
                {
                    // Load the columns configuration for the selected view
                    Core.Logging.Trace(Core.LogLevel.Debug, "Device View", "Loading Device View column definition for view having id '" + RadComboBoxViews.SelectedItem.Value + "'");

                    if (!deviceViewItem.ColumnDataKey.Equals(Guid.Empty))
                    {
                        if (GridColumnStorageProvider.ExistStateFromStorage(deviceViewItem.ColumnDataKey.ToString()))
                        {
                            try
                            {
                                // The key must be set before LoadState, because the persistence
                                // manager passes it to the storage provider to pick which saved
                                // layout to read.
                                RadPersistenceManagerDeviceView.StorageProviderKey = deviceViewItem.ColumnDataKey.ToString();
                                RadPersistenceManagerDeviceView.LoadState();

                                //re-setting the grid width in case that
                                RadGridDevices.Width = Unit.Percentage(100);

                                //resetting the 'ClientCheck' column index to be the first column - we want it to always be the first column
                                GridColumn myGridColumn = RadGridDevices.Columns.FindByUniqueName("ClientCheckColumn");
                                if (myGridColumn != null) myGridColumn.OrderIndex = 0;

                            }
                            catch (Exception ex)
                            {
                                gui.ShowNotification("There was an error loading the view '" + RadComboBoxViews.Text + "' " + ex.Message, RadAlertIconType.Warning, Page);
                            }
                        }

                    }

                    // Reload filter expression for the selected view
                    Core.Logging.Trace(Core.LogLevel.Debug, "Device View", "Loading current filterexpression (ID " + deviceViewItem.FK_FilterID + ") for Device View '" + RadComboBoxViews.SelectedItem.Text + "'");
                    if (deviceViewItem.FK_FilterID > 0)
                    {
                        FilterItem selectedFilter = Filter.GetItem(deviceViewItem.FK_FilterID);
                        if (selectedFilter != null)
                        {
                            try
                            {
                                Core.Logging.Trace(Core.LogLevel.Debug, "Device View", "Processing filter for Device View '" + RadComboBoxViews.SelectedItem.Text + "'");
                                // Loads the stored expression into the filter control and fires
                                // its apply command, so the filter takes effect without the user
                                // pressing apply.
                                RadFilterView.LoadSettings(selectedFilter.Expression);
                                RadFilterView.FireApplyCommand();
                                Core.Logging.Trace(Core.LogLevel.Debug, "Device View", "Filter for Device View '" + RadComboBoxViews.SelectedItem.Text + "' is now applied.");
                            }
                            catch (Exception ex)
                            {
                                Core.Logging.Trace(LogLevel.Error, "Device View", "Error processing filter for Device View '" + RadComboBoxViews.SelectedItem.Text + "'. " + ex.Message);
                                gui.ShowNotification("There was an error loading the filtered computer items for the view '" + RadComboBoxViews.Text + "' " + ex.Message, RadAlertIconType.Warning, Page);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the container drop-down tree from all departments. Each item's ID field is the
        /// node key and its Parent field names the parent node, which gives the tree its nesting.
        /// </summary>
        private void LoadContainers()
        {
            List<ContainerStructure> hierarchy = new List<ContainerStructure>();

            IList<DepartmentItem> containers = Department.GetAll();
            ContainerStructure root = new ContainerStructure();
            int counter = 0;

            foreach (DepartmentItem container in containers)
            {
                ContainerStructure node = new ContainerStructure();
                node.ParentID = container.Parent;
                node.ID = counter++;
                node.ContainerID = container.Id;
                node.Name = container.Name;
                node.GroupType = "Portal Group";
                hierarchy.Add(node);
            }

            RadDropDownTreeContainers.DataSource = containers;
            RadDropDownTreeContainers.DataTextField = "Name";
            RadDropDownTreeContainers.DataValueField = "ID";
            RadDropDownTreeContainers.DataFieldID = "ID";
            RadDropDownTreeContainers.DataFieldParentID = "Parent";

            RadDropDownTreeContainers.DataBind();

        }

        /// <summary>
        /// Makes sure a row is treated as selected and fills the overview labels from it. It uses
        /// the first selected row, or else the first row of the grid. "&amp;nbsp;" cells show as
        /// "N/A". When the grid has no rows, every overview label is reset to "N/A".
        /// </summary>
        private void LoadOverview()
        {
            // ad hock ensure row is selected
            GridItem activeRow = null;
            if (RadGridDevices.SelectedItems.Count > 0)
            {
                activeRow = RadGridDevices.SelectedItems[0];
                activeRow.Selected = true;
            }
            else
            {
                RadGridDevices.SelectedIndexes.Clear();
                if (RadGridDevices.Items.Count > 0)
                {
                    activeRow = RadGridDevices.Items[0];
                    RadGridDevices.Items[0].Selected = true;
                }
            }

            if (activeRow != null)
            {
                if (activeRow is GridDataItem)
                {
                    GridDataItem item = (GridDataItem)activeRow;
                    LabelName.Text = item["name"].Text != "&nbsp;" ? item["name"].Text : "N/A";
                    LabelResourceID.Text = item["ResourceID"].Text != "&nbsp;" ? item["ResourceID"].Text : "N/A";
                }
            }
            else
            {
                LabelName.Text = "N/A";
                LabelResourceID.Text = "N/A";
                LabelMdtID.Text = "N/A";
                LabelOS.Text = "N/A";
                LabelMAC.Text = "N/A";
                LabelSMBIOS.Text = "N/A";
                LabelDomain.Text = "N/A";
                LabelRegistered.Text = "N/A";
            }
        }

        /// <summary>
        /// Toolbar buttons open popup pages in RadWindows, with width and height in pixels (for
        /// example 550 by 580 for Add Computer). Add Computer and Register also set the skip flag
        /// and pass "OnClientClose" as the client-side close handler.
        /// </summary>
        protected void RadToolBarDevices_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "filter":
                    gui.OpenRadWindow("/Pages/Lists/Filter_AddEdit.aspx", 550, 300, "Add Filter", true, this.Page);
                    break;
                case "AddComputer":
                    // do not get from cache. We are already leaving page and don't want to ask db before
                    Caching.AddCustom("skipget_DeviceView", Page.User.Identity.Name, true);
                    gui.OpenRadWindow("/Pages/Lists/Computer_Add.aspx", 550, 580, "Add Computer", true, "OnClientClose", this.Page);
                    break;

                case "Register":
                    // do not get from cache. We are already leaving page and don't want to ask db before
                    Caching.AddCustom("skipget_DeviceView", Page.User.Identity.Name, true);
                    gui.OpenRadWindow("/Pages/OSD/RegisterComputer.aspx", 500, 250, "Pre-register Computer", true, "OnClientClose", this.Page);
                    break;

                case "Import":
                    gui.OpenRadWindow("/Pages/OSD/Import.aspx", 1024, 700, "Import Computers", true, this.Page);


                    break;
            }
        }

        #endregion

        #region Menu actions
        /// <summary>
        /// Context menu actions work on the first selected row or on the checked rows. Edit passes
        /// the row's MDT ID, MAC address, BIOS GUID and resource ID to the edit page in the query
        /// string. Delete and deploy first capture the checked rows, then uncheck them.
        /// </summary>
        protected void RadMenu1_ItemClick(object sender, RadMenuEventArgs e)
        {
            // get the clicked row index
            int rowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);

            // get selected item
            GridDataItem activeRow = null;

            if (RadGridDevices.SelectedItems.Count > 0)
            {
                activeRow = (GridDataItem)RadGridDevices.SelectedItems[0];
            }

            switch (e.Item.Value)
            {
                case "edit":
                    Caching.AddCustom("skipget_DeviceView", Page.User.Identity.Name, true);
                    gui.OpenRadWindow("/pages/osd/computer_edit.aspx?ID=" + activeRow["MdtID"].Text + "&MACAddress="+activeRow["macAddress"].Text + "&UUID=" + activeRow["smbios"].Text + "&RID=" + activeRow["ResourceID"].Text, 560, 580, "Edit Computer", true, WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Resize, false, "OnClientClose", this.Page);
                    break;
                case "delete":
                    Caching.AddCustom("skipget_DeviceView", Page.User.Identity.Name, true);
                    // Capture selected rows
                    CaptureSelectedDevices();

                    // clear the client selection
                    ClearSelectedComputers();

                    // This is the dictionary that CaptureSelectedDevices has just stored, so a
                    // non-empty result means at least one row on the current page was checked.
                    Dictionary<int, string> selected = Caching.GetCustom("DeviceView", Page.User.Identity.Name) as Dictionary<int, string>;
                    if (selected != null && selected.Count > 0)
                    {
                        if (checkedDevices != null) DeleteMultiple(checkedDevices);
                    }

                    // Flushing the user's computer cache makes the next bind fetch the device list
                    // again, showing the effect of the delete request.
                    Caching.FlushComputerCache(Page.User.Identity.Name);
                    break;
                case "deploysw":
                    // Capture selected rows
                    CaptureSelectedDevices();

                    // clear the client selection
                    ClearSelectedComputers();

                    gui.OpenRadWindow("/pages/distribution/deploywizard.aspx", 1185, 630, "Deploy Software", true, WindowBehaviors.Move | WindowBehaviors.Resize, false, this.Page);
                    // Besides this session marker, the checked devices stay in the per-user
                    // "DeviceView" cache entry that CaptureSelectedDevices wrote.
                    Session["fromView"] = "devices";
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the selection from the checkboxes of the rows currently in the grid: only the
        /// current page, unless paging was switched off, as CheckAll_CheckedChanged does. The cache
        /// entry maps MDT ID to "Name|ResourceID". For example, MdtID 12, name PC01 and resource
        /// 1677 give 12 -&gt; "PC01|1677". checkedDevices gets the device record for each checked
        /// row.
        /// </summary>
        private void CaptureSelectedDevices()
        {
            checkedDevices = new List<Core.DAL.DeviceItem>();
            Dictionary<int, string> selected = new Dictionary<int, string>();
            Caching.RemoveCustom("DeviceView", Page.User.Identity.Name);

            foreach (GridDataItem row in RadGridDevices.Items)
            {
                int mdtid = 0;
                // An MdtID that does not parse becomes 0. Several such checked rows then share key
                // 0, and only the first is kept in the dictionary, though checkedDevices still
                // gets a record for each.
                int.TryParse(row["MdtID"].Text, out mdtid);
                // get the selected checkbox
                CheckBox cb = null;

                if (row is GridDataItem)
                {
                    cb = (CheckBox)row["ClientCheckColumn"].FindControl("CheckBox1");
                }

                if (!cb.Checked)
                {
                    if (selected.ContainsKey(mdtid))
                    {
                        selected.Remove(mdtid);
                    }
                }
                else
                {
                    Core.DAL.DeviceItem item = Device.GetItem(int.Parse(row["ID"].Text));
                    checkedDevices.Add(item);
                }

                if (cb != null && cb.Checked && !selected.ContainsKey(mdtid))
                {

                    selected.Add(mdtid, row["Name"].Text + "|" + row["ResourceID"].Text);
                }
            }

            Caching.AddCustom("DeviceView", Page.User.Identity.Name, selected);
        }

        /// <summary>
        /// Unchecks the server-side checkboxes of the current rows, so the checked state is not
        /// carried into the next render.
        /// </summary>
        private void ClearSelectedComputers()
        {

            foreach (GridDataItem row in RadGridDevices.Items)
            {
                CheckBox cb = null;
                if (row is GridDataItem)
                {
                    cb = (CheckBox)row["ClientCheckColumn"].FindControl("CheckBox1");
                }

                if (cb != null && cb.Checked)
                {
                    cb.Checked = false;
                }
            }

        }

        private void DeleteMultiple(List<Core.DAL.DeviceItem> devices)
        {
            foreach (Core.DAL.DeviceItem device in devices)
            {
                if (device != null)
                {
                }
            }

            // Pluralizes on the count: 1 gives "device", while 0 or more than one adds "s".
            gui.ShowNotification("Deleted " + devices.Count.ToString() + "  device" + (devices.Count > 1 ? "s" : "") + ". Please allow a few minutes before it completes.", RadAlertIconType.Information, this.Page);
        }

        /// <summary>
        /// Each tab fills its panel from the first selected row and does nothing when no row is
        /// selected. Before using a cell as an ID or name, the tabs check that it is neither empty
        /// nor "&amp;nbsp;", which is how an empty grid cell renders.
        /// </summary>
        protected void RadTabStripProperties_TabClick(object sender, RadTabStripEventArgs e)
        {
            switch (e.Tab.Value)
            {
                case "overview":
                    if (RadGridDevices.SelectedItems.Count > 0)
                    {
                        GridDataItem row = (GridDataItem)RadGridDevices.SelectedItems[0];
                        LabelName.Text = row["name"].Text;
                        LabelOS.Text = row["os"].Text;
                        LabelMAC.Text = row["macAddress"].Text;
                        LabelSMBIOS.Text = row["smbios"].Text;
                        LabelDomain.Text = row["Domain"].Text;
                        LabelRegistered.Text = row["CMCreationDate"].Text;
                        LabelMdtID.Text = row["MdtID"].Text;
                        LabelResourceID.Text = row["ResourceID"].Text;
                    }
                    break;
                case "mdt":
                    if (RadGridDevices.SelectedItems.Count > 0)
                    {
                        GridDataItem rowMdt = (GridDataItem)RadGridDevices.SelectedItems[0];
                        // Binding a dictionary gives one grid row per KeyValuePair, whose Key and
                        // Value properties feed the "Key" and "Value" columns that the MDT grid's
                        // edit and data bound handlers read.
                        RadGridMDT.DataSource = GetMDTProperties(rowMdt["MdtID"].Text);
                        RadGridMDT.Rebind();
                    }
                    break;
                case "cm":
                    if (RadGridDevices.SelectedItems.Count > 0)
                    {
                        GridDataItem rowCM = (GridDataItem)RadGridDevices.SelectedItems[0];
                        // Same as Text != "" && Text != "&nbsp;": a ResourceID must be non-empty
                        // and not the placeholder for an empty cell.
                        bool validRID = rowCM["ResourceID"].Text != string.Empty ? rowCM["ResourceID"].Text != "&nbsp;" : false;
                        if (validRID)
                        {
                            RadGridCM.DataSource = GetCMProperties(rowCM["ResourceID"].Text, rowCM["name"].Text, rowCM["smbios"].Text);
                        }
                        else
                        {
                            // Binding an empty array clears the properties left from a previously
                            // selected computer.
                            RadGridCM.DataSource = new string[] { };
                        }
                        RadGridCM.DataBind();
                    }
                    break;
                case "mdtroles":
                    if (RadGridDevices.SelectedItems.Count > 0)
                    {
                        GridDataItem rowRolesMdt = (GridDataItem)RadGridDevices.SelectedItems[0];
                        bool validMID = rowRolesMdt["MdtID"].Text != string.Empty ? rowRolesMdt["MdtID"].Text != "&nbsp;" : false;
                        if (validMID)
                        {
                            RadGridMDTRoles.DataSource = GetComputerMDTRoles(rowRolesMdt["MdtID"].Text);
                            RadGridMDTRoles.DataBind();
                        }
                    }
                    break;
                case "software":
                    if (RadGridDevices.SelectedItems.Count > 0)
                    {
                        GridDataItem assignedSoftware = (GridDataItem)RadGridDevices.SelectedItems[0];
                        bool validName = assignedSoftware["Name"].Text != string.Empty ? assignedSoftware["Name"].Text != "&nbsp;" : false;
                        if (validName)
                        {
                            RadGridAssigned.DataSource = CreateSoftwareDT(assignedSoftware["Name"].Text);
                            RadGridAssigned.DataBind();
                        }

                    }
                    break;
                case "addremove":
                    if (RadGridDevices.SelectedItems.Count > 0)
                    {
                        GridDataItem software = (GridDataItem)RadGridDevices.SelectedItems[0];
                        bool validCMID = software["ResourceID"].Text != string.Empty ? software["ResourceID"].Text != "&nbsp;" : false;
                        if (validCMID)
                        {
                            RadGridAddRemove.DataSource = GarneRel.ConfigMgr.Query.GetInstalledSoftware(int.Parse(software["ResourceID"].Text));
                            RadGridAddRemove.DataBind();
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns the software assigned to the named computer. Before ConfigMgr 2012 it lists
        /// packages distributed under the configured software root collection and drops the
        /// ResourceID and Name columns from the result. From 2012 on it resolves the computer's
        /// resource ID by name and lists the collections that hold it through direct rules.
        /// </summary>
        private DataTable CreateSoftwareDT(string name)
        {
            string hostname = name;
            DataTable dt = new DataTable();
            if (!GlobalSettings.IsConfigMgr2012Plus())
            {
                dt = GarneRel.ConfigMgr.Query.GetDistributedPackages(hostname, GarneRel.Core.Settings.SoftwareRootCollection);

                dt.Columns.Remove("ResourceID");
                dt.Columns.Remove("Name");

                // Commits the column removals on the table before it is returned for binding.
                dt.AcceptChanges();               
            }
            else
            {
                int resourceID = GarneRel.ConfigMgr.Query.GetComputerIDByName(hostname);
                dt = GarneRel.ConfigMgr.Query.GetDirectRuleCollections(resourceID);
            }
            return dt;
        }

        /// <summary>
        /// Returns an empty dictionary when the MDT ID does not parse, for example "&amp;nbsp;".
        /// Each returned row adds the same seven keys, so the code expects at most one row: on a
        /// second row, Dictionary.Add would throw on the repeated "ComputerName" key.
        /// </summary>
        private Dictionary<string, string> GetMDTProperties(string mdtID)
        {
            Dictionary<string, string> mdtProperties = new Dictionary<string, string>();
            int parsedMdtID;
            if (!int.TryParse(mdtID, out parsedMdtID)) return mdtProperties;
            DataTable table = GarneRel.MDT.Query.GetComputerProperties(parsedMdtID);

            foreach (DataRow row in table.Rows)
            {
                mdtProperties.Add("ComputerName", row["ComputerName"] != null ? row["ComputerName"].ToString() : "N/A");
                mdtProperties.Add("ID", mdtID.ToString());
                mdtProperties.Add("UUID", row["UUID"] != null ? row["UUID"].ToString() : "N/A");
                mdtProperties.Add("SerialNumber", row["SerialNumber"] != null ? row["SerialNumber"].ToString() : "N/A");
                mdtProperties.Add("MacAddress", row["MacAddress"] != null ? row["MacAddress"].ToString() : "N/A");
                mdtProperties.Add("JoinDomain", row["JoinDomain"] != null ? row["JoinDomain"].ToString() : "N/A");
                mdtProperties.Add("MachineObjectOU", row["MachineObjectOU"] != null ? row["MachineObjectOU"].ToString() : "N/A");
            }

            return mdtProperties;
        }

        /// <summary>
        /// Collects ConfigMgr details in this order: last PXE advertisement, OSD collections,
        /// default gateway, SMSID from the grid row, previous SMSID and site codes. Only the PXE
        /// lookup is guarded: a failure there shows "&lt;unable to retrieve status&gt;", while any
        /// other query failure propagates to the caller.
        /// </summary>
        private Dictionary<string, string> GetCMProperties(string resourceID, string computerName, string biosguid)
        {
            Dictionary<string, string> cmProperties = new Dictionary<string, string>();

            GridDataItem row = (GridDataItem)RadGridDevices.SelectedItems[0];

            // retrieve the last execution time of the latest advertisement
            try
            {
                DateTime execTime;
                // The lookup goes by BIOS GUID only on 2012 or later and only when the GUID text
                // is non-empty. The placeholder "&nbsp;" counts as non-empty here, so it would
                // take the GUID path.
                if (biosguid != string.Empty && GlobalSettings.IsConfigMgr2012Plus())
                    execTime = GarneRel.ConfigMgr.Query.GetLastPXEAdvertisementByBIOSGUID(biosguid);
                else
                    execTime = GarneRel.ConfigMgr.Query.GetLastPXEAdvertisementByName(computerName);
                // DateTime.MinValue from the query means no advertisement was found.
                if (execTime > DateTime.MinValue)
                    cmProperties.Add("PXE Advertisement", execTime.ToString());
                else
                    cmProperties.Add("PXE Advertisement", "No advertisements");
            }
            catch (Exception)
            {
                cmProperties.Add("PXE Advertisement", "<unable to retrieve status>");
            }

            //  retrieve the collections of which the computer is a member of from the current system drift folders
            string collections = string.Empty;
            // The collection map is built at most once per page instance, so showing this tab for
            // another computer within the same request does not repeat the collection queries.
            if (!OSDCollectionMembersRetrieved) GetOSDCollectionAndMembers();


            // A resource in no OSD collection keeps the empty string, so the row still appears,
            // with a blank value.
            if (allOSDCollectionMembers.ContainsKey(int.Parse(resourceID)))
            {
                allOSDCollectionMembers.TryGetValue(int.Parse(resourceID), out collections);
            } 
            cmProperties.Add("OSD Collections", collections);          

            // retrieve the default gateway
            string defaultGateway = GarneRel.ConfigMgr.Query.GetDefaultGateway(resourceID);
            cmProperties.Add("Default Gateway", defaultGateway);

            cmProperties.Add("SMSID", row["CMUniqueIdentifier"].Text);

            // retreive the last smsid

            string lastSMSID = GarneRel.ConfigMgr.Query.GetLastSMSID(resourceID);
            cmProperties.Add("Previous SMSID", lastSMSID);

            string sitecodes = string.Empty;
            DataTable sitecodetable = GarneRel.ConfigMgr.Query.GetComputerSiteCodes(int.Parse(resourceID));
            foreach (DataRow dr in sitecodetable.Rows)
            {
                sitecodes += dr["SiteCodes"].ToString() + ";";
            }
            // Removes the trailing separator. For example, rows P01 and S02 give "P01;S02;", which
            // becomes "P01;S02". No rows give an empty string.
            if (sitecodes.EndsWith(";")) sitecodes = sitecodes.Substring(0, sitecodes.Length - 1);
            cmProperties.Add("SiteCodes", sitecodes);

            return cmProperties;
        }

        /// <summary>
        /// Returns one role name per row of the MDT roles query. The caller checks the ID text
        /// first, so int.Parse sees only a cell that is neither empty nor "&amp;nbsp;".
        /// </summary>
        private List<string> GetComputerMDTRoles(string mdtID)
        {
            List<string> roles = new List<string>();
            DataTable table = GarneRel.MDT.Query.GetRolesByComputer(int.Parse(mdtID));
            foreach (DataRow row in table.Rows)
            {
                roles.Add(row["Role"].ToString());
            }
            return roles;
        }

        #region DeviceView ToolBar Items
        protected void RadComboBoxViews_ItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
        }

        protected void RadComboBoxViews_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // Re-applies the layout and the filter of the newly selected view.
            LoadCurrentView();
        }
        #endregion

        #endregion

        #region Grid Property events
        /// <summary>
        /// Saves an edited MDT property. The data key "Key" is the property name, the old value
        /// comes from the item's saved values and the new value is extracted from the edit form.
        /// The change is logged with the computer name before it is written to MDT under the
        /// selected computer's MdtID. Example: editing JoinDomain from "A" to "B" logs "MDT
        /// Computer property 'JoinDomain' changed from 'A' to 'B'...".
        /// </summary>
        protected void RadGridMDT_UpdateCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem selectedDevice = (GridDataItem)RadGridDevices.SelectedItems[0];
            GridEditableItem editedItem = (GridEditableItem)e.Item;

            object key = editedItem.GetDataKeyValue("Key");

            Hashtable oldvalues = new Hashtable();
            Hashtable newvalues = new Hashtable();
            oldvalues = (Hashtable)editedItem.SavedOldValues;
            e.Item.OwnerTableView.ExtractValuesFromItem(newvalues, editedItem);

            // add logging
            string cur = oldvalues["Value"] == null ? "" : oldvalues["Value"].ToString();
            Logging.AddNew(GarneRel.Core.LogType.System, "MDT Computer property '" + key + "' changed from '" + cur + "' to '" + newvalues["Value"].ToString() + "' for computer '" + selectedDevice["Name"].Text + "'.", Core.LogLevel.Information);


            // change parameetr in mdt.
            GarneRel.MDT.Query.UpdateComputerProperty(int.Parse(selectedDevice["MdtID"].Text), key.ToString(), newvalues["Value"].ToString());

        }

        /// <summary>
        /// Deletes a computer through a DeleteComputerThread built from its name, MAC and MDT ID.
        /// The current user's name is set as logUser before DeleteComputer is called.
        /// </summary>
        private void DeleteComputerUnconditional(int mdtComputerID, string computerName, string macAddress)
        {
            DeleteComputerThread deletec = new DeleteComputerThread(computerName, macAddress, mdtComputerID);
            deletec.logUser = Page.User.Identity.Name;
            deletec.DeleteComputer();
        }
        #endregion

        #region Properties data events
        /// <summary>
        /// Builds allOSDCollectionMembers. On 2012 and later it lists the collections in the folder
        /// named by the OSD root collection setting. Earlier versions list the child collections of
        /// that root collection. Either way, the members of each collection are merged into the
        /// map. The retrieved flag is set first, so a failing query is not retried within the same
        /// request.
        /// </summary>
        private void GetOSDCollectionAndMembers()
        {
            OSDCollectionMembersRetrieved = true;
            allOSDCollectionMembers = new Dictionary<int, string>();

            if (GlobalSettings.IsConfigMgr2012Plus())
            {
                int folderID = GarneRel.ConfigMgr.Query.GetFolderID(Core.Settings.OSDRootCollection);
                DataTable collections = GarneRel.ConfigMgr.Query.GetFolderCollections(folderID);

                foreach (DataRow row in collections.Rows)
                {
                    string folderName = row["Folder"].ToString();
                    string colName = row["CollectionName"].ToString();
                    // The "SiteID" column of the folder query is what is passed as the collection
                    // ID to the members query.
                    string colID = row["SiteID"].ToString();

                    DataTable resources = GarneRel.ConfigMgr.Query.GetResourcesFromCollection(colID);
                    Dictionary<int, string> members = new Dictionary<int, string>();

                    foreach (DataRow res in resources.Rows)
                    {
                        string resourceID = res["ResourceID"].ToString();
                        string memberName = res["Name0"].ToString();
                        members.Add(int.Parse(resourceID), memberName);

                        // A resource already in the map gets the collection name appended. For
                        // example, "Pending" then "Reimage" becomes "Pending, Reimage". The entry
                        // is removed and added again rather than updated.
                        if (!allOSDCollectionMembers.ContainsKey(int.Parse(resourceID)))
                        {
                            allOSDCollectionMembers.Add(int.Parse(resourceID), colName);
                        }
                        else
                        {
                            string existingvalue = string.Empty;
                            allOSDCollectionMembers.TryGetValue(int.Parse(resourceID), out existingvalue);
                            existingvalue = existingvalue + ", " + colName;
                            allOSDCollectionMembers.Remove(int.Parse(resourceID));
                            allOSDCollectionMembers.Add(int.Parse(resourceID), existingvalue);
                        }

                    }
                }
            }
            else
            {
                // retrieve all the subcollections and their members. The assumption is that only non complete OSD deployments exist in the subfolders.
                DataTable collections = GarneRel.ConfigMgr.Query.GetChildCollections(Core.Settings.OSDRootCollection);
                foreach (DataRow row in collections.Rows)
                {
                    // get all members of that collection
                    DataTable members = GarneRel.ConfigMgr.Query.GetResourcesFromCollection(row["CollectionID"].ToString());
                    Dictionary<int, string> result = new Dictionary<int, string>();
                    foreach (DataRow member in members.Rows)
                    {
                        string resourceid = member["ResourceID"].ToString();
                        string name = member["Name0"].ToString();

                        result.Add(int.Parse(resourceid), name);
                        // Same merge as the 2012 branch, but the collection name here comes from
                        // the child collection's "Name" column.
                        if (!allOSDCollectionMembers.ContainsKey(int.Parse(resourceid)))
                        {
                            allOSDCollectionMembers.Add(int.Parse(resourceid), row["Name"].ToString());
                        }
                        else
                        {
                            string existingvalue = string.Empty;
                            allOSDCollectionMembers.TryGetValue(int.Parse(resourceid), out existingvalue);
                            existingvalue = existingvalue + ", " + row["Name"].ToString();
                            allOSDCollectionMembers.Remove(int.Parse(resourceid));
                            allOSDCollectionMembers.Add(int.Parse(resourceid), existingvalue);
                        }
                    }
                }
            }
        }
        #endregion

        #region Select DeSelect All
        /// <summary>
        /// Checks or unchecks every row, across all pages. Paging is switched off and the grid
        /// rebound, so Items holds every row, each checkbox is set and the selection captured, and
        /// then paging is restored. The header checkbox is then reset from the cached state, since
        /// the rebind recreated the header. The cache entry is removed at the end.
        /// </summary>
        protected void CheckAll_CheckedChanged(object sender, EventArgs e)
        {
            // save the status
            Caching.AddCustom("DeviceViewCheckAll", Page.User.Identity.Name, ((CheckBox)sender).Checked);

            // Avoid getting from cache while destroying an re-creating the items
            RadGridDevices.MasterTableView.AllowPaging = false;
            // The rebind goes through RadGridDevices_NeedDataSource, so the skip flag and the
            // cache rules apply to it as well.
            RadGridDevices.MasterTableView.Rebind();

            foreach (GridDataItem row in RadGridDevices.Items)
            {
                CheckBox cb = null;
                if (row is GridDataItem)
                {
                    cb = (CheckBox)row["ClientCheckColumn"].FindControl("CheckBox1");
                }
                cb.Checked = ((CheckBox)sender).Checked;
            }

            // Captured while paging is off, so the "DeviceView" cache entry covers every row and
            // not only the visible page.
            CaptureSelectedDevices();

            // resume paging
            RadGridDevices.MasterTableView.AllowPaging = true;

            // go through each header element in the grid
            foreach (GridItem item in RadGridDevices.MasterTableView.GetItems(GridItemType.Header))
            {
                GridHeaderItem headerempl = (GridHeaderItem)item;

                // get the checkboox from the checkcolumn
                CheckBox cball = (CheckBox)headerempl["ClientCheckColumn"].FindControl("CheckAll");

                // change it's state so that we don't trigger the onchecked event again
                cball.Checked = (bool)Caching.GetCustom("DeviceViewCheckAll", Page.User.Identity.Name);
            }

            // redisable save setting status
            Caching.RemoveCustom("DeviceViewCheckAll", Page.User.Identity.Name);
        }
        #endregion

        #region Grid Design events
        protected void RadGridDevices_ColumnCreated(object sender, GridColumnCreatedEventArgs e)
        {
            // For each bound column the grid creates, the filter box takes 60% of the column
            // width.
            if (e.Column is GridBoundColumn)
            {
                e.Column.FilterControlWidth = Unit.Percentage(60);
            }
        }

        /// <summary>
        /// Only the "OSD Ready" row is restyled, and its text and color come from advTooltip and
        /// advTooltipColor. Example: an empty tooltip gives "Ready" in green. A non-empty tooltip
        /// with Orange gives "In Progress", and with any other color gives "Not Ready" in that
        /// color.
        /// </summary>
        protected void RadGridOSDReady_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                var item = e.Item as GridDataItem;
                if (item["Key"].Text == "OSD Ready")
                {
                    if (advTooltip != string.Empty)
                    {
                        if(advTooltipColor == Color.Orange)
                        {
                            item["Value"].Text = "In Progress";
                            item["Value"].ForeColor = advTooltipColor;
                        }
                        else
                        {
                            item["Value"].Text = "Not Ready";
                            item["Value"].ForeColor = advTooltipColor;
                        }
                    }
                    else
                    {
                        item["Value"].Text = "Ready";
                        item["Value"].ForeColor = Color.Green;
                    }
                    item["Value"].ToolTip = advTooltip;
                }
            }
        }

        /// <summary>
        /// Reloads the MDT properties when the MDT grid needs data, such as after an edit, from the
        /// first selected device. A device whose ID cell is "&amp;nbsp;" leaves the grid without a
        /// new source.
        /// </summary>
        protected void RadGridMDT_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            if (RadGridDevices.SelectedItems.Count > 0)
            {
                if (((GridEditableItem)(GridDataItem)RadGridDevices.SelectedItems[0])["ID"].Text != "&nbsp;")
                {
                    GridDataItem selectedDevice = (GridDataItem)RadGridDevices.SelectedItems[0];
                    RadGridMDT.DataSource = GetMDTProperties(selectedDevice["MdtID"].Text);
                }
            }
        }

        protected void RadGridMDT_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is Telerik.Web.UI.GridEditableItem && e.Item.IsInEditMode)
            {
                GridEditableItem item = (GridEditableItem)e.Item;
                TextBox txtEditArea = (TextBox)item["Value"].Controls[0];
                txtEditArea.Width = Unit.Pixel(300);

            }
            else if (e.Item is GridDataItem)
            {
                var item = e.Item as GridDataItem;
                // Disable edit button on restricted fields
                if (ModifyPermission)
                {
                    switch (item["Key"].Text)
                    {
                        case "ID":
                            item["editButton"].Controls[0].Visible = false;
                            break;
                        case "ComputerName":
                            item["editButton"].Controls[0].Visible = false;
                            break;
                    }
                }
                else
                {
                    item["editButton"].Controls[0].Visible = false;
                }
            }
        }
        #endregion

        #region Export
        protected void RadButtonPdf_Click(object sender, EventArgs e)
        {
            // The skip flag makes the export's rebind reuse the cached list. IgnorePaging exports
            // every row, and the page size is A4 landscape (297 by 210 mm). The grid's first
            // column is hidden for the export, and the file name carries the current view name.
            Caching.AddCustom("skipget_DeviceView", Page.User.Identity.Name, true);
            RadGridDevices.ExportSettings.IgnorePaging = true;
            RadGridDevices.ExportSettings.ExportOnlyData = true;
            RadGridDevices.ExportSettings.Pdf.AllowPrinting = true;
            RadGridDevices.ExportSettings.Pdf.Author = "Configuration Manager Portal";
            RadGridDevices.ExportSettings.Pdf.PageHeight = Unit.Parse("210mm");
            RadGridDevices.ExportSettings.Pdf.PageWidth = Unit.Parse("297mm");
            RadGridDevices.ExportSettings.FileName = "Computers (View=" + RadComboBoxViews.Text + ")";
            RadGridDevices.ExportSettings.OpenInNewWindow = true;
            RadGridDevices.Columns[0].Visible = false;
            RadGridDevices.ClientSettings.Virtualization.ItemsPerView = 2000;
            RadGridDevices.MasterTableView.ExportToPdf();
        }

        protected void RadButtonCSV_Click(object sender, EventArgs e)
        {
            // Same setup as the PDF export, but the CSV values are written without surrounding
            // quotes.
            Caching.AddCustom("skipget_DeviceView", Page.User.Identity.Name, true);
            RadGridDevices.ExportSettings.IgnorePaging = true;
            RadGridDevices.ExportSettings.ExportOnlyData = true;
            RadGridDevices.ExportSettings.Csv.EncloseDataWithQuotes = false;
            RadGridDevices.ExportSettings.FileName = "Computers (View=" + RadComboBoxViews.Text + ")";
            RadGridDevices.ExportSettings.OpenInNewWindow = true;
            RadGridDevices.Columns[0].Visible = false;
            RadGridDevices.ClientSettings.Virtualization.ItemsPerView = 2000;
            RadGridDevices.MasterTableView.ExportToCSV();
        }
        #endregion

        #region RadWindow Creation
        /// <summary>
        /// Adds a modal 435 by 615 window to the master page's global window manager when that
        /// manager is found. Each dimension is capped at the known screen size, and 0 means
        /// unknown, so no cap is applied. Example: a screen height of 600 gives a height of 600,
        /// while a screen width of 0 keeps 435.
        /// </summary>
        private void SetRadWindowCollections()
        {
            RadWindowManager RadWindowManager_Global = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");
            if (RadWindowManager_Global != null)
            {
                RadWindow rWindow = new RadWindow();
                rWindow.ID = "RadWindowCollections";
                int width = 435;
                int height = 615;

                if (width > GarneRel.Core.GlobalSettings.CurrentScreenWidth && GarneRel.Core.GlobalSettings.CurrentScreenWidth != 0)
                {
                    width = GarneRel.Core.GlobalSettings.CurrentScreenWidth;
                }

                if (height > GarneRel.Core.GlobalSettings.CurrentScreenHeight && GarneRel.Core.GlobalSettings.CurrentScreenHeight != 0)
                {
                    height = GarneRel.Core.GlobalSettings.CurrentScreenHeight;
                }
                rWindow.Width = new Unit(width);
                rWindow.Height = new Unit(height);
                rWindow.Title = "Maintenance Windows";
                rWindow.Modal = true;
                rWindow.Behaviors = WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Resize;
                rWindow.EnableShadow = true;
                rWindow.EnableTheming = true;
                rWindow.ShowContentDuringLoad = false;
                rWindow.VisibleOnPageLoad = false;
                rWindow.VisibleStatusbar = false;
                rWindow.KeepInScreenBounds = true;

                rWindow.CssClass = "windowcss";

                RadWindowManager_Global.Windows.Add(rWindow);
            }
        }

        /// <summary>
        /// Same screen-size capping as SetRadWindowCollections, for a 450 by 660 window that also
        /// allows reload. This one sets no CSS class and no KeepInScreenBounds.
        /// </summary>
        private void SetRadwindowAdbrowser()
        {
            string id = "RadwindowAdbrowser";

            RadWindowManager RadWindowManager_Global = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");

            if (RadWindowManager_Global != null)
            {
                RadWindow rWindow = new RadWindow();
                rWindow.ID = id;
                int width = 450;
                int height = 660;

                if (width > GarneRel.Core.GlobalSettings.CurrentScreenWidth && GarneRel.Core.GlobalSettings.CurrentScreenWidth != 0)
                {
                    width = GarneRel.Core.GlobalSettings.CurrentScreenWidth;
                }

                if (height > GarneRel.Core.GlobalSettings.CurrentScreenHeight && GarneRel.Core.GlobalSettings.CurrentScreenHeight != 0)
                {
                    height = GarneRel.Core.GlobalSettings.CurrentScreenHeight;
                }
                rWindow.Width = new Unit(width);
                rWindow.Height = new Unit(height);
                rWindow.Title = "AD browser";
                rWindow.Modal = true;
                rWindow.Behaviors = WindowBehaviors.Resize | WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Reload;
                rWindow.EnableShadow = true;
                rWindow.EnableTheming = true;
                rWindow.ShowContentDuringLoad = false;
                rWindow.VisibleOnPageLoad = false;
                rWindow.VisibleStatusbar = false;
                RadWindowManager_Global.Windows.Add(rWindow);
            }
        }



        #endregion

        /// <summary>
        /// Runs after data binding, so the rows exist. Selects the first row when none is selected,
        /// so the overview labels show a device instead of "N/A".
        /// </summary>
        protected void RadGridDevices_PreRender(object sender, EventArgs e)
        {
            // Load Overview items as well, since it's being initialized during pageload before the grid
            if (RadGridDevices.MasterTableView.Items.Count > 0 && RadGridDevices.SelectedIndexes.Count == 0) RadGridDevices.MasterTableView.Items[0].Selected = true;
            LoadOverview();
        }

        #region Helper classes
        /// <summary>
        /// Node shape for the container tree: ID is a running number from LoadContainers and
        /// ContainerID is the department's own ID.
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
        /// This nested type hides Core.DAL.DeviceItem inside the page class, which is why the
        /// fields and methods above spell out Core.DAL.DeviceItem in full.
        /// </summary>
        public class DeviceItem
        {
            public String Name { get; set; }
            public String OS { get; set; }
            public bool active { get; set; }
            public String PrimaryUser { get; set; }
            public String SMBIOS { get; set; }
            public String MACAddress { get; set; }
        }
        #endregion
    }


}
