/*
 * Lists the task sequences the user may see in a Telerik grid and runs the actions of a context
 * menu on the selected rows. On the first request it checks page access, binds the grid, publishes
 * permission flags to hidden fields, registers several pop-up windows with the master page's
 * window manager and checks the query string. On a postback whose event target starts with the
 * menu prefix, the text after the first underscore is run through RadMenuTS_Action. The grid's
 * data comes from GetTaskSequences, which filters the portal software list by the ConfigMgr task
 * sequences and by class, owner and per-group instance permissions. Multi-row actions read the
 * comma-separated package IDs in a hidden field through CaptureSelectedTaskSequences, which also
 * stores the matching items in ViewState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.UI;
using Telerik.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using GarneRel.Core;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.TaskSequence
{
    using Settings = GarneRel.Core.Settings;
    public partial class TaskSequence : Core.UI.BasePage
    {
        /// <summary>
        /// Compared in the deploy branch with the two "create-…-deployment" values to choose a
        /// wizard type when only one deployment kind is allowed.
        /// </summary>
        private string action = string.Empty;
        /// <summary>
        /// Being static, the one instance is shared by every request in the application. It is
        /// created on first use and its list is cleared before each deployment fills it.
        /// </summary>
        private static GarneRel.UI.Webservice.DistSelection ws = null;
        /// <summary>
        /// Filled again by CaptureSelectedTaskSequences on each action. Across postbacks it
        /// survives only through the "CheckedTaskSequences" ViewState entry.
        /// </summary>
        private List<SoftwareItem> checkedSoftware = new List<SoftwareItem>();

        /// <summary>
        /// EnableOptions runs at the end of every request, first load and postback alike. The only
        /// exception is a first load that returns early on a "NoFilter" argument.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Subscribe to the header context menu's ItemCreated event to hide "Group By" options where user is not allowed to Group.
            ((RadMenu)RadGridDefault.HeaderContextMenu).ItemCreated += new RadMenuEventHandler(HeaderContextMenu_ItemCreated);

            // The service reference is added only while the page's ScriptManager has no services
            // registered, so repeated loads do not register it twice.
            if (ScriptManager.GetCurrent(this.Page).Services.Count == 0)
            {
                string serviceUrl = ResolveUrl("~/Webservice/InstancePermissions.asmx");
                ScriptManager.GetCurrent(this.Page).Services.Add(new ServiceReference(serviceUrl));
            }

            if (!Page.IsPostBack)
            {
                // Redirect the page if user does not have permissions to access it.
                Security.HasAccessToPage("BrowseTS");

                // Exposes the signed-in user's name to client script through a hidden field.
                HiddenFieldCurrentUser.Value = this.Page.User.Identity.Name;

                // Binding on the first request raises NeedDataSource, which fills the grid through
                // GetTaskSequences.
                RadGridDefault.Rebind();

                Session["Category"] = "TaskSequence";

                string eventArgument = Request["__EVENTARGUMENT"];

                if (!string.IsNullOrEmpty(eventArgument))
                {
                    // A "NoFilter" argument returns before the permission fields, pop-up windows
                    // and query string check are set up, and before EnableOptions runs.
                    if (eventArgument.Contains("NoFilter"))
                        return;
                }

                LoadControlPermissions();
                SetRadWindowAssignMetaDataRole();
                LoadRadWindowControl();
                LoadEditRadWindowControl();
                LoadRadWindowSchedule();
                CheckQueryString();
            }
            else
            {
                // User clicked on RadMenu item
                string eventTarget = Request["__EVENTTARGET"];
                string eventArgument = Request["__EVENTARGUMENT"];

                if (!string.IsNullOrEmpty(eventTarget))
                {
                    if (eventTarget.StartsWith("$$RadMenuTS_"))
                    {
                        // Takes the text after the first underscore as the menu value. For
                        // example, "$$RadMenuTS_delete" gives "delete". The second argument is
                        // true only when the event argument is exactly "true".
                        RadMenuTS_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1), eventArgument == "true");
                    }
                }
            }

            EnableOptions();
        }

        /// <summary>
        /// Hides the grouping entries of the header context menu. The entry just before each one is
        /// taken to be its separator and is removed.
        /// </summary>
        private void HeaderContextMenu_ItemCreated(object sender, RadMenuEventArgs e)
        {
            string text = e.Item.Text;
            if (text == "Group By" || text == "Ungroup")
            {
                // Removing Items[e.Item.Index - 1] depends on the separator sitting directly
                // before the item. If "Group By" were the first item, the index would be -1.
                e.Item.Style.Add("display", "none"); //Hide the item You can also remove the item if you wish
                (sender as RadContextMenu).Items[e.Item.Index - 1].Remove(); //Remove the associated separator
            }
        }

        /// <summary>
        /// Sets which deploy entries of the context menu are enabled or visible from the license
        /// state, super-admin status and the page areas granted to the user. Each FindItemByValue
        /// result is used without a null check, so all seven values must exist in the menu.
        /// </summary>
        private void EnableOptions()
        {
            var cm_deploy = RadMenuTS.FindItemByValue("deploy");
            var cm_deployswFull = RadMenuTS.FindItemByValue("deployswfull");
            var cm_deployswQuick = RadMenuTS.FindItemByValue("deployswquick");
            var cm_edit = RadMenuTS.FindItemByValue("edit");
            var cm_delete = RadMenuTS.FindItemByValue("delete");
            var cm_properties = RadMenuTS.FindItemByValue("properties");
            var cm_permissions = RadMenuTS.FindItemByValue("permissions");

            // With an empty license, every non-separator item is disabled and given a lock icon,
            // and only the deploy entry keeps an explanatory tooltip.
            if (Settings.EmptyLicense)
            {
                IList<RadMenuItem> rmItems = RadMenuTS.GetAllItems();
                foreach (var item in rmItems)
                {
                    if (!item.IsSeparator)
                    {
                        item.Enabled = false;
                        item.SpriteCssClass = "fa fa-lock cui-mr-1";
                    }
                }
                cm_deploy.ToolTip = "Unlock this feature with Team. Upgrade Now.";
                cm_edit.ToolTip = "";
                cm_delete.ToolTip = "";
                cm_properties.ToolTip = "";
                cm_permissions.ToolTip = "";
            }
            else
            {
                // For anyone who is not a super admin, the two page areas decide the deploy
                // entries. With only "NewDeploySWFull" granted, bothIsDisabled and bothIsEnabled
                // are both false, so deploy stays enabled and both sub-items are hidden. With both
                // areas granted, both sub-items show.
                if (!Security.IsPortalSuperAdmin())
                {
                    bool bothIsDisabled = (
                            GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull") == false 
                            && GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick") == false
                          );

                    bool bothIsEnabled = (
                            GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull") == true
                            && GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick") == true
                         );

                    cm_deploy.Enabled = !bothIsDisabled;
                    cm_deployswFull.Visible = bothIsEnabled;
                    cm_deployswQuick.Visible = bothIsEnabled;

                    // When both sub-items are shown, the parent deploy entry gets the
                    // "pointer-event-none" class. A super admin always gets the same layout.
                    if (bothIsEnabled == true)
                        cm_deploy.CssClass = "pointer-event-none";
                }
                else
                {
                    cm_deploy.Enabled = true;
                    cm_deployswFull.Visible = true;
                    cm_deployswQuick.Visible = true;
                    cm_deploy.CssClass = "pointer-event-none";
                }
            }
        }

        private void CheckQueryString()
        {
            // Passes the query string check to the shared page helper for the task sequence
            // wizard.
            pageHelper.QueryCheck_RadWizard(Core.UI.PageHelper.BaseRadWizard.TaskSequence, "", false);
        }

        /// <summary>
        /// Publishes the class-level permissions of the "tasksequence" system class to hidden
        /// fields for client script. A system admin gets true for every kind, because IsSystemAdmin
        /// is checked first and the class check is then skipped.
        /// </summary>
        private void LoadControlPermissions()
        {
            SystemClassItem sc = SystemClass.GetItem("tasksequence");
            bool HasClassViewPermissions = IsSystemAdmin || base.HasClassPermission(sc.Id, Security.PermissionType.view);
            bool HasClassCreatePermissions = IsSystemAdmin || base.HasClassPermission(sc.Id, Security.PermissionType.create);
            bool HasClassModifyPermissions = IsSystemAdmin || base.HasClassPermission(sc.Id, Security.PermissionType.modify);
            bool HasClassDeletePermissions = IsSystemAdmin || base.HasClassPermission(sc.Id, Security.PermissionType.delete);
            bool HasClassManagePermissions = IsSystemAdmin || base.HasClassPermission(sc.Id, Security.PermissionType.manage);

            HiddenFieldClassID.Value = sc.Id.ToString();
            HiddenFieldIsSystemAdmin.Value = IsSystemAdmin.ToString();
            HiddenFieldHasClassViewPermissions.Value = HasClassViewPermissions.ToString();
            HiddenFieldHasClassCreatePermissions.Value = HasClassCreatePermissions.ToString();
            HiddenFieldHasClassModifyPermissions.Value = HasClassModifyPermissions.ToString();
            HiddenFieldHasClassDeletePermissions.Value = HasClassDeletePermissions.ToString();
            HiddenFieldHasClassManagePermissions.Value = HasClassManagePermissions.ToString();
        }

        /// <summary>
        /// The grid requests data whenever it rebinds, so every Rebind call in this page re-runs
        /// the permission filtering in GetTaskSequences.
        /// </summary>
        protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RadGridDefault.DataSource = GetTaskSequences();
        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "rebindgrid":
                    // Clears both the session entry and the per-user cache for packages before
                    // rebinding, so the next bind reads fresh data.
                    HttpContext.Current.Session[Caching.OBJECT_TYPE.Packages.ToString()] = null;
                    Caching.Remove(Caching.OBJECT_TYPE.Packages, this.Page.User.Identity.Name);
                    RadGridDefault.DataSource = null;
                    RadGridDefault.Rebind();
                    break;

                case "filter":
                    Pair pair = (Pair)e.CommandArgument;
                    // Rewrites a "NoFilter" filter command only for a column found by unique name
                    // whose filter icon is hidden. String columns then filter with "Contains" and
                    // all other types with "Equals".
                    if (pair.First.ToString() == "NoFilter")
                    {
                        // default create query builder
                        GridColumn column = ((RadGrid)sender).MasterTableView.Columns.FindByUniqueNameSafe(pair.Second.ToString());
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
            }
        }

        protected void RadGridDefault_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem dataBoundItem = e.Item as GridDataItem;
                // Only a positive price gets the currency. For example, price "15" becomes
                // currency + "15" when the currency is prefixed, or "15 " + currency otherwise.
                // Zero is left as is, and text that is not an integer makes Convert.ToInt32 throw.
                if (Convert.ToInt32(dataBoundItem["Price"].Text) > 0)
                {
                    if(Settings.SoftwareOrderCurrencyIsPrefixed == true)
                        dataBoundItem["Price"].Text = Settings.SoftwareOrderCurrency + dataBoundItem["Price"].Text;
                    else
                        dataBoundItem["Price"].Text = dataBoundItem["Price"].Text + " " + Settings.SoftwareOrderCurrency;
                }
            }
        }

        /// <summary>
        /// Runs a context-menu action against the item whose PackageId is in
        /// HiddenFieldSelectedPackageID. An empty field, or an ID missing from the user's software
        /// list, leads to the warning in the else branch. The allowed parameter is not read here.
        /// </summary>
        protected void RadMenuTS_Action(string menuValue, bool allowed)
        {
            SoftwareItem selectedSoftwareItem = null;
            string selectedPackageID = HiddenFieldSelectedPackageID.Value;
            if (selectedPackageID != string.Empty)
                selectedSoftwareItem = GlobalSettings.PortalSoftwareList(this.Page.User.Identity.Name).FirstOrDefault(x => x.PackageId == selectedPackageID);

            if (selectedSoftwareItem != null)
            {
                switch (menuValue)
                {
                    case "properties":
                        // Properties, edit and permissions all use the item's numeric Id in the
                        // query string, not its PackageId.
                        gui.OpenRadWindow("/Pages/Packages/Properties.aspx?ID=" + selectedSoftwareItem.Id, 590, 630, "Software Properties", true, WindowBehaviors.Close | WindowBehaviors.Move, false, "ClientClose", this);
                        break;
                    case "edit":
                        // The category is compared case-insensitively. "Software Task Sequences"
                        // opens the manage page, and any other category opens the step viewer.
                        if (selectedSoftwareItem.TaskSequenceCategory.ToLower() == "software task sequences")
                        {
                            gui.OpenRadWindow("/Pages/TaskSequence/TS_Manage.aspx?ID=" + selectedSoftwareItem.Id, 1285, 650, "Edit Task Sequence", true, "", this);
                        }
                        else
                        {
                            gui.OpenRadWindow("/Pages/TaskSequence/TaskSequence_AddEdit.aspx?ID=" + selectedSoftwareItem.Id, 1024, 750, "View Task Sequence steps", true, "", this);
                        }
                        break;
                    case "deploy":
                    case "deployswfull":
                    case "deployswquick":

                        // Captures the hidden-field selection into ViewState before the grid
                        // checkboxes are cleared at the end of this case.
                        CaptureSelectedTaskSequences();

                        if (ws == null)
                            ws = new Webservice.DistSelection();

                        ws.ClearSoftwareList();

                        // Add rows that user explicity checked.
                        foreach (GridDataItem row in RadGridDefault.Items)
                        {
                            CheckBox checkBox = (System.Web.UI.WebControls.CheckBox)row["ClientCheckColumn"].Controls[0];
                            // The right-clicked row is included even when its checkbox is not
                            // checked. Each row is looked up again by Id in the portal software
                            // list, and rows not found there are skipped.
                            if (checkBox.Checked || row["ID"].Text == selectedSoftwareItem.Id.ToString())
                            {
                                string rowId = row["ID"].Text;
                                SoftwareItem tsp = GlobalSettings.PortalSoftwareList(this.Page.User.Identity.Name).FirstOrDefault(x => x.Id.ToString() == rowId);
                                if (tsp != null)
                                    ws.AddSoftware(tsp.Id, tsp.Name, tsp.PackageTypeId.ToString(), "Install");
                            }
                                
                        }

                        // A super admin always passes both checks. Anyone else needs the matching
                        // page area.
                        var canCreateQuickTs = Security.IsPortalSuperAdmin() || GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWQuick");
                        var canCreateFullTs = Security.IsPortalSuperAdmin() || GlobalSettings.GetPageAreas().Any(x => x.Area == "NewDeploySWFull");
                        string wizardType = string.Empty;
                        string title = "Software Deployment";

                        // With both rights, the clicked entry picks the wizard type, and the
                        // parent "deploy" entry asks for "both". With only one right, a type is
                        // set only when the action field matches. Otherwise the query string stays
                        // empty and the title stays "Software Deployment".
                        if (canCreateQuickTs && canCreateFullTs)
                        {
                            if (menuValue == "deployswfull")
                            {
                                wizardType = "?wizardtype=standard";
                                title = "Standard Software Deployment";
                            }
                            else if (menuValue == "deployswquick")
                            {
                                wizardType = "?wizardtype=quick";
                                title = "Quick Software Deployment";
                            }
                            else
                            {
                                wizardType = "?wizardtype=both";
                                title = "Software Deployment";
                            }
                        }
                        else if (canCreateQuickTs && this.action == "create-quick-deployment")
                        {
                            wizardType = "?wizardtype=quick";
                            title = "Quick Software Deployment";
                        }
                        else if (canCreateFullTs && this.action == "create-standard-deployment")
                        {
                            wizardType = "?wizardtype=standard";
                            title = "Standard Software Deployment";
                        }

                        gui.OpenRadWindow("/pages/distribution/deploywizard.aspx" + wizardType, 1200, 650, title, true, WindowBehaviors.Resize | WindowBehaviors.Move, false, Page);

                        // After the software has been pushed to the wizard, clear the added software from the grid.
                        ClearSelectedTaskSequences();
                        break;
                    // Deletes either the checked set or the single selected item. Each one is
                    // removed only when the user has the class delete right or the instance delete
                    // right for that item.
                    case "delete":
                        SystemClassItem tsClass = SystemClass.GetItem("tasksequence");
                        bool HasClassDeletePermissions = IsSystemAdmin || base.HasClassPermission(tsClass.Id, Security.PermissionType.delete);

                        CaptureSelectedTaskSequences();
                        // The checkboxes are cleared right after the capture, so the delete relies
                        // only on the ViewState list.
                        ClearSelectedTaskSequences();
                        
                        if (this.ViewState["CheckedTaskSequences"] != null)
                        {
                            checkedSoftware = this.ViewState["CheckedTaskSequences"] as List<SoftwareItem>;
                            // Only more than one captured item goes to DeleteMultiple. With zero
                            // or one captured, the right-clicked item is deleted instead.
                            if (checkedSoftware != null && checkedSoftware.Count > 1)
                            {
                                if (checkedSoftware != null)
                                    DeleteMultiple(checkedSoftware.Where(x => HasClassDeletePermissions || HasInstancePermission(tsClass.Id, x.Id.ToString(), Security.PermissionType.delete)).ToList());
                            }
                            else
                            {
                                SoftwareItem tsp = GlobalSettings.PortalSoftwareList(this.Page.User.Identity.Name).FirstOrDefault(x => x.Id == selectedSoftwareItem.Id);
                                if (tsp != null && (HasClassDeletePermissions || HasInstancePermission(tsClass.Id, tsp.Id.ToString(), Security.PermissionType.delete)))
                                {
                                    // The single delete goes through Core.TaskSequence by
                                    // PackageId with the user name set for logging, and the grid
                                    // rebinds afterwards. The multiple path goes through the
                                    // unpublish thread and does not rebind.
                                    Core.TaskSequence ts = new Core.TaskSequence(tsp.PackageId);
                                    ts.logUser = this.Page.User.Identity.Name;
                                    ts.DeleteTaskSequence();
                                    RadGridDefault.Rebind();
                                }
                            }
                        }
                        break;
                    case "permissions":
                        SystemClassItem sc = SystemClass.GetItem("tasksequence");
                        // Opens the instance permissions dialog with type "I", the class Id and
                        // the item's Id as the key.
                        string qsPermissions = string.Format("/Dialogs/Permissions.aspx?type={0}&id={1}&key={2}", "I", sc.Id, selectedSoftwareItem.Id);
                        gui.OpenRadWindow(qsPermissions, 500, 400, "", true, this);
                        break;
                }
            }
            else
                gui.ShowNotification("An error occured opening the selected item. Please refresh the list and try again.", Core.GUI.RadAlertIconType.Warning, Page);
        }

        /// <summary>
        /// Turns the comma-separated PackageIDs in HiddenFieldSelectedPackageIDs into SoftwareItems
        /// taken from GetTaskSequences. IDs not in that filtered list are dropped, so an empty
        /// field, which splits to one empty string, yields an empty list. For example, "P1,P2"
        /// gives up to two items, in field order.
        /// </summary>
        private void CaptureSelectedTaskSequences()
        {
            checkedSoftware = new List<SoftwareItem>();

            Dictionary<int, string> softwareList = new Dictionary<int, string>();
            List<string> packageIDs = HiddenFieldSelectedPackageIDs.Value.Split(',').ToList();

            List<SoftwareItem> taskSequences= GetTaskSequences();

            foreach (string selectedPackageID in packageIDs)
            {
                SoftwareItem tsp = taskSequences.FirstOrDefault(x => x.PackageId == selectedPackageID);
                if (tsp != null)
                {
                    checkedSoftware.Add(tsp);
                    if (!softwareList.ContainsKey(tsp.Id))
                        softwareList.Add(tsp.Id, tsp.Name);
                }
            }
            // The list goes into ViewState, so SoftwareItem must be serializable for the page to
            // save its state.
            this.ViewState["CheckedTaskSequences"] = checkedSoftware;
        }

        /// <summary>
        /// Only the server-side checkbox state is reset. The hidden package ID field is left as it
        /// is.
        /// </summary>
        private void ClearSelectedTaskSequences()
        {
            // Un check all check box columns on the list.
            foreach (GridDataItem row in RadGridDefault.Items)
            {
                CheckBox rowCheckBox = (System.Web.UI.WebControls.CheckBox)row["ClientCheckColumn"].Controls[0];
                if (rowCheckBox.Checked == true)
                    rowCheckBox.Checked = false;
            }
        }

        /// <summary>
        /// Unpublishes each item on its own UnpublishPackageThread with the user name for logging.
        /// The notification text uses the count of the whole list and is shown once per non-null
        /// item.
        /// </summary>
        private void DeleteMultiple(List<SoftwareItem> tsPackages)
        {
            foreach (SoftwareItem tp in tsPackages)
            {
                if (tp != null)
                {
                    Core.Threads.UnpublishPackageThread thread = new Core.Threads.UnpublishPackageThread(new List<SoftwareItem> { tp });
                    thread.logUserName = this.Page.User.Identity.Name;

                    thread.Unpublish();
                    gui.ShowNotification("Deleted " + tsPackages.Count + " Task Sequence Package" + (tsPackages.Count > 1 ? "s." : ".") + " Please allow a few minutes before it completes.", Core.GUI.RadAlertIconType.Information, Page);
                }
            }
        }

        /// <summary>
        /// Builds the visible task sequence list from the user's portal software with PackageTypeId
        /// 2 that also appears in the ConfigMgr query. A system admin sees every such item.
        /// Otherwise per-group instance permissions decide, and each one found is also recorded in
        /// instancePermissions.
        /// </summary>
        private List<SoftwareItem> GetTaskSequences()
        {
            var tsPackages = new List<SoftwareItem>();

            try
            {
                bool IsSystemAdmin = base.IsSystemAdmin;
                SystemClassItem sc = SystemClass.GetItem("tasksequence");

                bool HasClassViewPermissions = base.HasClassPermission(sc.Id, Security.PermissionType.view);
                Dictionary<int, string> userSecurityGroups = GlobalSettings.UserSecurityGroups();

                DataTable tsdt = ConfigMgr.Query.GetTaskSequences();
                Webservice.InstancePermissions instancePermissions = new Webservice.InstancePermissions();

                List<SoftwareItem> pItems = GlobalSettings.PortalSoftwareList(this.Page.User.Identity.Name).Where(x => x.PackageTypeId == 2).ToList();

                foreach (SoftwareItem pi in pItems)
                {
                    // The PackageId is placed between single quotes in a DataTable filter
                    // expression. Items with no matching row are skipped entirely.
                    DataRow[] foundRows = tsdt.Select("PackageID = '" + pi.PackageId + "'");
                    if (foundRows.Length > 0)
                    {
                        // Class view rights or ownership (user name compared case-insensitively)
                        // lets an item through, but for a non-admin it is added only inside the
                        // group loop. With no security groups, such an item is not added.
                        if (IsSystemAdmin || HasClassViewPermissions || pi.Owner.ToLower() == this.Page.User.Identity.Name.ToLower())
                        {
                            if (IsSystemAdmin == false)
                            {
                                foreach (KeyValuePair<int, string> item in userSecurityGroups)
                                {
                                    SecurityInstancePermissionItem sp = SecurityInstancePermission.GetItem(sc.Id, pi.Id.ToString(), item.Key);
                                    if (sp != null)
                                    {
                                        instancePermissions.AddInstancePermissionItem(sc.Id, pi.Id, sp.Permissions);
                                        // An item is added once per group that matches, so one
                                        // item can enter the list several times. The lowest
                                        // permission bit of a group's entry also lets an item
                                        // through on its own.
                                        if ((sp.Permissions & 1) != 0 || HasClassViewPermissions == true || pi.Owner.ToLower() == this.Page.User.Identity.Name.ToLower())
                                        {
                                            tsPackages.Add(pi);
                                        }
                                    }
                                    else
                                    {
                                        if (HasClassViewPermissions == true || pi.Owner.ToLower() == this.Page.User.Identity.Name.ToLower()) 
                                        {
                                            tsPackages.Add(pi);
                                        }
                                    }
                                }
                            }
                            else
                                tsPackages.Add(pi);
                        }
                        else
                        {
                            // Without class view rights or ownership, only a group whose instance
                            // permissions have the lowest bit set adds the item.
                            foreach (KeyValuePair<int, string> item in userSecurityGroups)
                            {
                                SecurityInstancePermissionItem sp = SecurityInstancePermission.GetItem(sc.Id, pi.Id.ToString(), item.Key);
                                if (sp != null)
                                {
                                    instancePermissions.AddInstancePermissionItem(sc.Id, pi.Id, sp.Permissions);
                                    if ((sp.Permissions & 1) != 0)
                                    {
                                        tsPackages.Add(pi);
                                    }
                                }
                            }
                        }
                    }
                }
                // The same SoftwareItem object can be added once per security group, so Distinct
                // removes those repeats.
                return tsPackages.Distinct().ToList();
            }
            catch (Exception ex)
            {
                gui.ShowNotification("An error occured while getting task sequence list. " + ex.Message, Core.GUI.RadAlertIconType.Warning, Page);
                // On any failure the warning is shown and the caller gets null instead of a list.
                return null;
            }
        }

        /// <summary>
        /// Adds the modal "Package Properties" window to the master page's global window manager,
        /// with the "ClientClose" client handler. Nothing is added if the master has no such
        /// control.
        /// </summary>
        private void LoadRadWindowControl()
        {
            RadWindowManager radWindowManager = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");
            if (radWindowManager != null)
            {
                Telerik.Web.UI.RadWindow radWindowProperties = new Telerik.Web.UI.RadWindow();
                radWindowProperties.ID = "radWindowProperties";
                radWindowProperties.Width = new Unit("640px");
                radWindowProperties.Height = new Unit("650px");
                radWindowProperties.Title = "Package Properties";
                radWindowProperties.Modal = true;
                radWindowProperties.Behaviors = WindowBehaviors.Close | WindowBehaviors.Move;
                radWindowProperties.EnableShadow = true;
                radWindowProperties.EnableTheming = true;
                radWindowProperties.ShowContentDuringLoad = true;
                radWindowProperties.OnClientClose = "ClientClose";
                radWindowProperties.VisibleStatusbar = false;
                radWindowManager.Windows.Add(radWindowProperties);
            }
        }

        /// <summary>
        /// Adds the resizable "Package Variables" window with the ID radWindowNewMetaData and the
        /// "ClientClose" handler. Nothing is added without the master's manager.
        /// </summary>
        private void LoadEditRadWindowControl()
        {
            RadWindowManager radWindowManager = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");
            if (radWindowManager != null)
            {
                Telerik.Web.UI.RadWindow radWindowNewMetaData = new Telerik.Web.UI.RadWindow();
                radWindowNewMetaData.ID = "radWindowNewMetaData";
                radWindowNewMetaData.Width = new Unit("570px");
                radWindowNewMetaData.Height = new Unit("520px");
                radWindowNewMetaData.Title = "Package Variables";
                radWindowNewMetaData.Modal = true;
                radWindowNewMetaData.Behaviors = WindowBehaviors.Close | WindowBehaviors.Reload | WindowBehaviors.Move | WindowBehaviors.Resize;
                radWindowNewMetaData.EnableShadow = true;
                radWindowNewMetaData.EnableTheming = true;
                radWindowNewMetaData.ShowContentDuringLoad = true;
                radWindowNewMetaData.VisibleStatusbar = false;
                radWindowNewMetaData.OnClientClose = "ClientClose";
                radWindowManager.Windows.Add(radWindowNewMetaData);
            }
        }

        /// <summary>
        /// Adds a wider "Package Variables" window that is hidden on load and has no close handler.
        /// It shares the title of radWindowNewMetaData but has its own ID.
        /// </summary>
        private void SetRadWindowAssignMetaDataRole()
        {
            RadWindowManager radWindowManager = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");
            if (radWindowManager != null)
            {
                Telerik.Web.UI.RadWindow radWindowAssignMetaDataRole = new Telerik.Web.UI.RadWindow();
                radWindowAssignMetaDataRole.ID = "RadWindowAssignMetaDataRole";
                radWindowAssignMetaDataRole.Width = new Unit("1100px");
                radWindowAssignMetaDataRole.Height = new Unit("570px");
                radWindowAssignMetaDataRole.Title = "Package Variables";
                radWindowAssignMetaDataRole.Modal = true;
                radWindowAssignMetaDataRole.Behaviors = WindowBehaviors.Close | WindowBehaviors.Reload | WindowBehaviors.Move;
                radWindowAssignMetaDataRole.EnableShadow = true;
                radWindowAssignMetaDataRole.EnableTheming = true;
                radWindowAssignMetaDataRole.ShowContentDuringLoad = false;
                radWindowAssignMetaDataRole.VisibleOnPageLoad = false;
                radWindowAssignMetaDataRole.VisibleStatusbar = false;
                radWindowManager.Windows.Add(radWindowAssignMetaDataRole);
            }
        }

        /// <summary>
        /// Adds the modal "Schedule" window to the global manager. Like the others, it is
        /// registered only on the first request.
        /// </summary>
        private void LoadRadWindowSchedule()
        {
            RadWindowManager radWindowManager = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");
            if (radWindowManager != null)
            {
                Telerik.Web.UI.RadWindow radWindowSchedule = new Telerik.Web.UI.RadWindow();
                radWindowSchedule.ID = "radWindowSchedule";
                radWindowSchedule.Width = new Unit("540px");
                radWindowSchedule.Height = new Unit("600px");
                radWindowSchedule.Title = "Schedule";
                radWindowSchedule.Modal = true;
                radWindowSchedule.Behaviors = WindowBehaviors.Close | WindowBehaviors.Move;
                radWindowSchedule.EnableShadow = true;
                radWindowSchedule.EnableTheming = true;
                radWindowSchedule.ShowContentDuringLoad = false;
                radWindowSchedule.VisibleStatusbar = false;
                radWindowManager.Windows.Add(radWindowSchedule);
            }
        }

        /// <summary>
        /// Opens the custom or OSD task sequence wizard for the matching toolbar value. "Refresh"
        /// flushes the software cache before rebinding, so GetTaskSequences reads fresh data.
        /// </summary>
        protected void RadToolBarTaskSequences_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "AddGeneric_TS":
                    gui.OpenRadWindow("/Pages/TaskSequence/TSWizard.aspx", 900, 580, "New Custom Task Sequence", true, "ClientClose", this.Page);
                    break;
                case "AddOSD_TS":
                    gui.OpenRadWindow("/Pages/TaskSequence/TSOSDWizard.aspx", 900, 650, "New OSD Task Sequence", true, "ClientClose", this.Page);
                    break;
                case "Refresh":
                    Caching.FlushSoftwareCache();
                    RadGridDefault.Rebind();
                    break;
            }
        }
    }
}
