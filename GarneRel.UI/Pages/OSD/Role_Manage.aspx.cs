namespace GarneRel.UI.Pages.OSD
{
    using Query = GarneRel.MDT.Query;
    #region

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using CodeEngine.Framework;

    using GarneRel.Core;
    using GarneRel.Core.DAL;
    using static GarneRel.Core.DAL.MetaData;
    using static GarneRel.Core.Security;
    using GarneRel.Core.UI;
    using GarneRel.MDT;

    using Telerik.Web.UI;

    #endregion

    /// <summary>
    /// State that must outlive a request is kept in ViewState (the linked list) or in Session (the
    /// source list, group state and staged ids), because every field here is rebuilt for each
    /// request.
    /// </summary>
    public class Role_Manage : BaseDialog
    {
        #region
        /// <summary>
        /// Working list of the role's linked packages and applications, in display order. After
        /// LoadPackages it is the same object stored in ViewState["LinkedSoftware"], and on
        /// postback Page_Load puts the ViewState object back here. That shared reference is why
        /// in-place Add and Remove calls are kept with the ViewState without reassigning it.
        /// </summary>
        private IList<CustomPackage> LinkedSoftware = new List<CustomPackage>();
        private IList<CustomPackage> AllSoftware = new List<CustomPackage>();
        /// <summary>
        /// Source grid rows for this request, either rebuilt or read from the user's session copy
        /// in RadGridSourcePackages_NeedDataSource.
        /// </summary>
        private List<ListPackage> currentItems;
        /// <summary>
        /// Per-request cache of all portal software, used by LoadPackages, AddPackage,
        /// RadBtnSave_Click and the source grid. While it is null, those methods look each item up
        /// in the software store instead.
        /// </summary>
        private IList<SoftwareItem> allPortalSoftware;
        /// <summary>
        /// Set in Page_Load when the user lacks write access. As a plain field it is recomputed on
        /// every request, and the add, remove, drop and save handlers check it.
        /// </summary>
        private bool readonlyState;
        #endregion

        #region Controls
        protected RadAjaxManagerProxy RadAjaxManagerProxy1;
        protected RadAjaxPanel RadAjaxPanelSoftware;
        protected Label LabelAvailDesc;
        protected Label LabelRoleDes;
        protected RadGrid RadGridSourcePackages;
        protected RadGrid grdPendingOrders;
        protected RadButton BtnMoveUp;
        protected RadButton BtnDown;
        protected RadButton RadBtnSaveWithMetadata;
        protected RadButton RadBtnSave;
        protected RadButton RadButtonCancel;
        #endregion

        #region Constructor
        public Role_Manage() { }
        #endregion

        #region
        /// <summary>
        /// InstantiateIn adds no controls, so any template slot given this type renders nothing.
        /// </summary>
        public class EmptyTemplate : ITemplate
        {
            #region ITemplate Members
            public void InstantiateIn(Control container)
            {
            }
            #endregion
        }
        #endregion

       #region "Variables"

        /// <summary>
        /// Role being edited; it stays 0 when the query string has no ID. Every query for the
        /// role's packages, applications, name and computers uses it.
        /// </summary>
        private int roleID = 0;
        /// <summary>
        /// Starts empty on each request, so Page_Load reads the name every time; LoadPackages and
        /// the save handlers read it again from the store.
        /// </summary>
        private string roleName = "";

        #endregion

        #region "Page Events"

        /// <summary>
        /// Runs before Page_Load, so roleID is set before the permission check and all loading. A
        /// missing or empty ID leaves 0, and a non-numeric one makes int.Parse throw
        /// FormatException.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(Request.QueryString["ID"]))
            {
                this.roleID = int.Parse(Request.QueryString["ID"]);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The collapsed group headers of the source grid are recorded first, before any rebind
            // this request could make replaces the grid's items.
            this.SaveGroupsExpandedState(RadGridSourcePackages);

            SystemClassItem myClass = SystemClass.GetItem("mdtroles");

            // Write access comes from modify permission on the class, system admin rights, or
            // being the role's owner. The owner name is compared exactly, case included.
            bool hasWritePermission = base.HasClassPermission(PermissionType.modify) || base.IsSystemAdmin ||
                             User.Identity.Name == UserToRole.GetOwnerName(this.roleID);

            if (!hasWritePermission)
            {
                // Without those, each of the user's security groups is checked for a per-instance
                // override on this role of the mdtroles class. The first override whose bits
                // include the modify flag grants write access and ends the loop; a group with no
                // override is skipped.
                var groups = GlobalSettings.UserSecurityGroups();
                foreach (var group in groups)
                {
                    SecurityInstancePermissionItem overrideItem = SecurityInstancePermission.GetItem(myClass.Id,
                                                                       this.roleID.ToString(),
                                                                       @group.Key);

                    if (overrideItem != null)
                    {
                        int permissions = overrideItem.Permissions;

                        if ((permissions & (int)PermissionType.modify) != 0)
                        {
                            hasWritePermission = true;
                            break;
                        }
                    }
                }
            }

            // An inline style hides the metadata save button but still renders it, unlike Visible
            // = false, which would leave it out of the page output.
            RadBtnSaveWithMetadata.Attributes.Add("style", "display:none");

            if (this.roleName == string.Empty)
            {
                this.roleName = Query.GetRoleName(this.roleID);
            }
            if (!IsPostBack)
            {
                this.Session["groupExpanded"] = "true";
                Logging.Trace(LogLevel.Debug, "Load", "Get Role name for role having id " + this.roleID);
                Logging.Trace(LogLevel.Debug, "Load", "Loading packages");

                // The cache is already null on a fresh page instance; setting it again keeps
                // LoadPackages on per-item store lookups.
                allPortalSoftware = null;
                LoadPackages();

                this.HeaderTitle = this.readonlyState
                                   ? @"View MDT Role: " + this.roleName
                                   : @"Manage MDT Role: " + this.roleName;
                Logging.Trace(LogLevel.Debug, "Load", "Role name is " + this.roleName);

                Logging.Trace(LogLevel.Debug, "Load", "Binding linked software");

                // The PDF export of the role grid records the current user as creator and uses the
                // role name in its title and file name, as given.
                this.grdPendingOrders.ExportSettings.Pdf.Creator = Page.User.Identity.Name;
                this.grdPendingOrders.ExportSettings.Pdf.PageTitle = "Packages and program for the MDT Role '" +
                                                                     this.roleName +
                                                                     "'";
                this.grdPendingOrders.ExportSettings.Pdf.Title = "MDT Role";
                this.grdPendingOrders.ExportSettings.Pdf.BorderType = GridPdfSettings.GridPdfBorderType.Single;
                this.grdPendingOrders.ExportSettings.Pdf.BorderStyle = GridPdfSettings.GridPdfBorderStyle.Solid;
                this.grdPendingOrders.ExportSettings.Pdf.PageLeftMargin = Unit.Point(60);
                this.grdPendingOrders.ExportSettings.FileName = "MDTRole_Report_" + this.roleName;

                Logging.Trace(LogLevel.Debug, "Load", "Load completed");
            }
            else
            {
                // On postback the lists come back from ViewState. If ViewState was lost, they stay
                // as the empty lists from the field initialisers, and the handlers treat the null
                // entry as a timed-out session and reload.
                if (this.ViewState["LinkedSoftware"] != null)
                {
                    this.LinkedSoftware = (List<CustomPackage>) this.ViewState["LinkedSoftware"];
                }

                if (this.ViewState["AllSoftware"] != null)
                {
                    this.AllSoftware = (List<CustomPackage>)this.ViewState["AllSoftware"];
                }
            }
            // Read-only mode hides the move buttons and the remove column. The handlers also check
            // readonlyState, so a command that still reaches them is refused with a notification.
            if (!hasWritePermission)
            {
                this.readonlyState = true;
                this.BtnMoveUp.Visible = false;
                this.BtnDown.Visible = false;
                this.grdPendingOrders.Columns.FindByUniqueName("ButtonRemove").Display = false;
            }
        }

        protected void grdPendingOrders_Prerender(object sender, EventArgs e)
        {
        }
        #endregion

        #region "Chkboxes - manages"

        /// <summary>
        /// Runs whenever the role grid rebinds, including from RebindLists and the move handlers,
        /// which set DataSource to null and call Rebind. That way the grid always shows the current
        /// LinkedSoftware.
        /// </summary>
        protected void RadGridRolePackages_OnNeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            this.grdPendingOrders.DataSource = this.LinkedSoftware;

            // Manage the GUI
            foreach (GridDataItem item in this.RadGridSourcePackages.Items)
            {
                // A source row is hidden when its trimmed packageID cell equals a linked package
                // id, so a package is not offered twice. The comparison is case-sensitive, and the
                // linked id is not trimmed.
                if (this.LinkedSoftware.Any(x => x.PackageID == item["packageID"].Text.Trim()))
                {
                    item.Visible = false;
                }
            }
        }
        #endregion

        #region "RadGrid - Populate"

        /// <summary>
        /// Binds the role grid straight from the stored role packages, sorted by Sequence. It is
        /// called only from RebindLists when ViewState is lost, and LoadPackages rebuilds
        /// LinkedSoftware right after it.
        /// </summary>
        private void PopulateRolePackages()
        {
            Logging.AddNew(LogType.System,
                           "Role_Manage: Loading packages linked to the role '" + this.roleName + "' with ID " +
                           this.roleID,
                           LogLevel.Information);

            Logging.Trace(LogLevel.Debug,
                          "PopulateRolePackages",
                          "Loading packages for role '" + this.roleName + "' having ID '" + this.roleID + "'");

            // Each Packages value must contain ':' and is read as id:program; for example
            // 'X1:Install' gives id 'X1' and program 'Install'. A value without a colon makes
            // Split(...)[1] throw IndexOutOfRangeException, and from 'X1:a:b' only 'a' is kept as
            // the program.
            DataTable table = Query.GetRolePackages(this.roleID);
            table.Columns.Add(new DataColumn("PackageName"));
            table.Columns.Add(new DataColumn("PackageProgram"));
            string id, programName;

            char[] splitter = { ':' };

            Logging.Trace(LogLevel.Debug, "PopulateRolePackages", "Processing role packages.");
            foreach (DataRow row in table.Rows)
            {
                id = row["Packages"].ToString().Split(splitter)[0];
                programName = row["Packages"].ToString().Split(splitter)[1];
                // The display name here comes from the ConfigMgr package name, not from the portal
                // software list that LoadPackages prefers.
                row["PackageName"] = GarneRel.ConfigMgr.Query.GetPackageFullName(id);
                row["PackageProgram"] = programName;
            }

            // Sorting the default view orders the bound rows without changing the table itself.
            DataView dv = table.DefaultView;
            dv.Sort = "Sequence ASC";

            Logging.Trace(LogLevel.Debug, "PopulateRolePackages", "Binding role packages");

            this.grdPendingOrders.DataSource = dv;
            this.grdPendingOrders.Rebind();
            Logging.Trace(LogLevel.Debug, "PopulateRolePackages", "Binding complete.");
        }
        #endregion

        #region "RadGrid"

        /// <summary>
        /// Rebuilds LinkedSoftware from the store and puts it in ViewState for later postbacks. All
        /// role packages come first and then all role applications, each keeping its stored
        /// Sequence string, so the list order is packages then applications whatever those values
        /// are.
        /// </summary>
        private void LoadPackages()
        {
            // Get this as a common platform for linked software
            char[] splitter = { ':' };
            // The name is read again because this method also runs from RebindLists and after
            // failed saves.
            this.roleName = Query.GetRoleName(this.roleID);
            Logging.AddNew(LogType.System,
                           "Role_Manage: Loading packages linked to MDT role \"" + this.roleName + "\" (ID: " +
                           this.roleID + ")",
                           LogLevel.Information);
            Logging.Trace(LogLevel.Debug, "LoadPackages", "Load packages for role having id " + this.roleID);
            DataTable table = Query.GetRolePackages(this.roleID);
            // The existing list object is cleared rather than replaced, so every reference to it,
            // including the ViewState entry it came from on postback, sees the rebuilt contents.
            this.LinkedSoftware.Clear();

            Logging.Trace(LogLevel.Debug, "LoadPackages", "Processing packages for role.");
            SoftwareItem portalApp = null;

            foreach (DataRow row in table.Rows)
            {
                // Reset for each row so a match from the previous row can't carry over.
                portalApp = null;
                // Same id:program parsing as PopulateRolePackages, with the same need for a colon
                // in every stored value.
                string packageID = row["Packages"].ToString().Split(splitter)[0];
                string programName = row["Packages"].ToString().Split(splitter)[1];
                string sequence = row["Sequence"].ToString();
                // The page's cache is searched when it is filled; otherwise each package costs a
                // separate lookup.
                if (allPortalSoftware != null)
                {
                    // Only the first portal item with this package id is used; any later ones with
                    // the same id are ignored.
                    IEnumerable<SoftwareItem> portalApps = allPortalSoftware.Where(item => item.PackageId == packageID);

                    foreach (SoftwareItem app in portalApps)
                    {
                        portalApp = app;
                        break;
                    }
                }
                else
                {
                    portalApp = Software.GetItemByPackageID(packageID);
                }

                // A package found in the portal takes its name from the portal item, and the
                // CustomPackage constructor takes its Id and PackageType from it too. A package
                // not found gets its ConfigMgr name and an empty Id and PackageType.
                if (portalApp != null)
                {
                    Logging.Trace(LogLevel.Debug,
                                  "LoadPackages",
                                  string.Format("Adding linked package. PackageID: {0}, SoftwareName: {1}, PackageType: {2}, SoftwareItemID: {3}, Sequence: {4}",
                                    packageID, portalApp.Name, programName, portalApp.Id, sequence));
                    this.LinkedSoftware.Add(new CustomPackage(packageID, portalApp.Name, programName, portalApp,
                                                              sequence));
                }
                else
                {
                    string packageName = GarneRel.ConfigMgr.Query.GetPackageFullName(packageID);
                    Logging.Trace(LogLevel.Debug,
                                  "LoadPackages",
                                  string.Format("Adding linked package. PackageID: {0}, SoftwareName: {1}, PackageType: {2}, SoftwareItemID: {3}, Sequence: {4}",
                                      packageID, packageName, programName, "null", sequence));
                    this.LinkedSoftware.Add(new CustomPackage(packageID, packageName, programName, null, sequence));
                }
            }

            Logging.Trace(LogLevel.Debug, "LoadPackages", "Load applications for role having id " + this.roleID);

            DataTable applicationsDataTable = Query.GetRoleApplications(this.roleID);

            foreach (DataRow row in applicationsDataTable.Rows)
            {
                portalApp = null;
                // Applications are stored by name, and every one is given the program 'Install'.
                string applicationName = row["Applications"].ToString();
                string sequence = row["Sequence"].ToString();
                if (allPortalSoftware != null)
                {
                    // From the cache, an application must have formatted type 'Application' and an
                    // exactly matching name. The store lookup below filters on name alone, so it
                    // can return a non-application item with that name.
                    IEnumerable<SoftwareItem> softwareItems =
                        allPortalSoftware.Where(
                            item => item.PackageTypeIdFormatted == "Application" && item.Name == applicationName);

                    foreach (SoftwareItem item in softwareItems)
                    {
                        portalApp = item;
                        break;
                    }
                }
                else
                {
                    IList<SoftwareItem> apps = Software.GetItemsByField(SoftwareItem.Field.Name,
                                                                        CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals,
                                                                        applicationName);
                    portalApp = apps.FirstOrDefault();
                }

                if (portalApp != null)
                {
                    Logging.Trace(LogLevel.Debug,
                                  "LoadPackages",
                                  string.Format("Adding linked application. PackageID: {0}, SoftwareName: {1}, PackageType: {2}, SoftwareItemID: {3}, Sequence: {4}",
                                      portalApp.PackageId, portalApp.Name, "Install", portalApp.Id, sequence));
                    // The entry takes the portal item's package id, so a source row with that id
                    // is hidden as already linked.
                    this.LinkedSoftware.Add(new CustomPackage(portalApp.PackageId, portalApp.Name, "Install", portalApp,
                                                              sequence));
                }
                else
                {
                    // An application with no portal software item gets package id "0:" and its
                    // name, so it matches no source row and no other such application; its type
                    // is still "Application", so a save writes it back as an application.
                    string packageID = "0:" + applicationName;
                    Logging.Trace(LogLevel.Debug,
                                  "LoadPackages",
                                  string.Format("Adding linked application. PackageID: {0}, SoftwareName: {1}, PackageType: {2}, SoftwareItemID: {3}, Sequence: {4}",
                                      packageID, applicationName, "Install", "null", sequence));
                    this.LinkedSoftware.Add(new CustomPackage(packageID, applicationName, "Install", null, sequence) { PackageType = "Application" });
                }
            }

            Logging.AddNew(LogType.System,
                           "Role_Manage: Done loading linked packages linked. Passing to viewstate.",
                           LogLevel.Information);
            Logging.Trace(LogLevel.Debug,
                          "LoadPackages",
                          "Done loading linked packages linked. Passing to viewstate.");
            // Storing the list lets Page_Load restore it on later postbacks; the add, remove and
            // move handlers then change that same object in place.
            ViewState["LinkedSoftware"] = this.LinkedSoftware;
        }

        /// <summary>
        /// Commands from the source grid. The command name is lower-cased first, so names match in
        /// any case.
        /// </summary>
        protected void RadGridPackages_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "add":
                    if (this.readonlyState)
                    {
                        gui.ShowNotification("Sorry, you do not have permissions to execute this action", GUI.RadAlertIconType.Warning, this.Page);
                        break;
                    }

                    // The program is whatever text RadGridPackages_i put on the row's Action
                    // button, which is expected as the control at index 1 of the Action cell.
                    GridDataItem gridItem = e.Item as GridDataItem;

                    AddPackage(gridItem["packageID"].Text, ((RadButton)gridItem["Action"].Controls[1]).Text);

                    // Hide the row
                    gridItem.Visible = false;
                    // With ViewState intact, RebindLists only rebinds the role grid and leaves the
                    // source grid's rows alone, so the row just hidden stays hidden.
                    this.RebindLists();

                    break;
                case "filter":
                    this.RebindLists();
                    break;
                case "rebindgrid":
                    // With the cache null, RadGridSourcePackages_NeedDataSource rebuilds the
                    // source list from all portal software and replaces the user's session copy.
                    allPortalSoftware = null;
                    RadGridSourcePackages.Rebind();
                    break;
            }
        }

        /// <summary>
        /// Commands from the role grid: remove one entry, or set column widths and alignment before
        /// an export.
        /// </summary>
        protected void RadGridRolePackages_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "remove":
                    if (this.readonlyState)
                    {
                        gui.ShowNotification("Sorry, you do not have permissions to execute this action", GUI.RadAlertIconType.Warning, this.Page);
                        break;
                    }

                    GridDataItem gridItem = e.Item as GridDataItem;
                    // Removal needs both the packageID and Program cells to match a linked entry
                    // exactly.
                    RemovePackage(gridItem["packageID"].Text, gridItem["Program"].Text);

                    // The first source row with the same package id is shown again so the package
                    // can be added back; the id match here is exact and untrimmed.
                    foreach (GridDataItem sourceItem in this.RadGridSourcePackages.Items)
                    {
                        if (sourceItem["packageID"].Text == gridItem["packageID"].Text)
                        {
                            sourceItem.Visible = true;
                            break;
                        }
                    }

                    this.RebindLists();
                    break;

                // Excel widths are 75 points for Sequence and Program and 350 for every other
                // column, with header and cell text left aligned.
                case "exporttoexcel":
                    foreach (GridColumn column in grdPendingOrders.MasterTableView.Columns)
                    {
                        if (column.UniqueName == "Sequence")
                        {
                            column.HeaderStyle.Width = Unit.Point(75);
                        }
                        else if (column.UniqueName == "Program")
                        {
                            column.HeaderStyle.Width = Unit.Point(75);
                        }
                        else
                        {
                            column.HeaderStyle.Width = Unit.Point(350);
                        }
                        column.HeaderStyle.HorizontalAlign = HorizontalAlign.Left;
                        column.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
                    }
                    break;

                // PDF widths differ from the Excel ones: Sequence gets 50 points, Program 100 and
                // every other column 300.
                case "exporttopdf":
                    foreach (GridColumn column in grdPendingOrders.MasterTableView.Columns)
                    {
                        if (column.UniqueName == "Sequence")
                        {
                            column.HeaderStyle.Width = Unit.Point(50);
                        }
                        else if (column.UniqueName == "Program")
                        {
                            column.HeaderStyle.Width = Unit.Point(100);
                        }
                        else
                        {
                            column.HeaderStyle.Width = Unit.Point(300);
                        }
                        column.HeaderStyle.HorizontalAlign = HorizontalAlign.Left;
                        column.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
                    }
                    break;
            }
        }
        #endregion
        #region "On Need DataSource"

        /// <summary>
        /// Supplies the source grid. On rebuild, an item is listed if the user is system admin, has
        /// its package among their packages, owns it (names compared case-insensitively) or has
        /// view permission on the packages class.
        /// </summary>
        protected void RadGridSourcePackages_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // The page's cache starts empty on every request, so the source list is rebuilt
            // unless an add in this request filled it; then this user's session copy is reused.
            if (!IsPostBack | allPortalSoftware == null | Session[this.Page.User.Identity.Name + "_role_packages"] == null)
            {
                List<ListPackage> itemsList = new List<ListPackage>();

                // Class id for the view-permission test made on each item.
                int mdtCriteriaId = SystemClass.GetItemID("packages");
                if (allPortalSoftware == null)
                {
                    // allPortalSoftware belongs to this page instance, so it is filled per request
                    // and is reset to null on first load and on "rebindgrid".
                    allPortalSoftware = Software.GetAll(SoftwareItem.Field.Name);
                }

                foreach (SoftwareItem portalSoftware in allPortalSoftware)
                {
                    if (IsSystemAdmin || GlobalSettings.UserPackages().ContainsValue(portalSoftware.PackageId)
                        || portalSoftware.Owner.ToLower() == Page.User.Identity.Name.ToLower() || HasClassPermission(mdtCriteriaId, PermissionType.view))
                    {
                        // Task sequence items are never offered for a role.
                        if (portalSoftware.PackageTypeId != (int)Software.SoftwareType.TaskSequence)
                        {
                            itemsList.Add(new ListPackage(portalSoftware.Id,
                                            portalSoftware.PackageId,
                                            portalSoftware.Name,
                                            portalSoftware.PackageTypeIdFormatted));
                        }
                    }
                }

                // Sorting by name gives the order the source grid starts from before any grid
                // sorting or grouping.
                itemsList = itemsList.OrderBy(o => o.Name).ToList();
                this.currentItems = itemsList;
                // The key holds only the user name, not the role, so the copy is shared by every
                // role dialog that user opens in the session.
                Session[Page.User.Identity.Name + "_role_packages"] = this.currentItems;
            }

            if (Session[this.Page.User.Identity.Name + "_role_packages"] != null)
            {
                this.currentItems = (List<ListPackage>)Session[this.Page.User.Identity.Name + "_role_packages"];
            }

            if (this.currentItems != null)
            {
                this.RadGridSourcePackages.DataSource = this.currentItems;
            }
        }
        #endregion

        #region "Check methods"

        /// <summary>
        /// Matches case-insensitively on both program and package id, so 'install' and 'Install'
        /// count as the same entry when the save compares the list with stored rows. An empty list
        /// returns false.
        /// </summary>
        private bool ExistSoftwareInList(IList<CustomPackage> soft, string packageId, string program)
        {
            foreach (CustomPackage item in soft)
            {
                if (item.Program.ToLower() == program.ToLower())
                {
                    if (item.PackageID.ToLower() == packageId.ToLower())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// True when any package in the list has stored software metadata. An empty list gives
        /// false, so the save then skips the metadata step.
        /// </summary>
        private bool ExistMedatadaForNewPackages(IList<CustomPackage> newPackages)
        {
            foreach (CustomPackage item in newPackages)
            {
                if (SoftwareToMetadata.HasSoftwareMetadata(item.PackageID))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region "ToolForRoles items - toobar"
        /// <summary>
        /// Adds every checked source row. The argument is compared lower-cased with 'addselected',
        /// so any casing of the command argument matches.
        /// </summary>
        protected void RadToolBarResourcesFooter_addselected(object sender, RadToolBarEventArgs e)
        {
            try
            {
                RadToolBarButton button = (RadToolBarButton)e.Item;

                if (button.CommandArgument.ToLower() == "addSelected".ToLower())
                {
                    foreach (GridDataItem item in RadGridSourcePackages.Items)
                    {
                        // The checkbox is expected as the first control of the ClientSelectColumn1
                        // cell.
                        CheckBox checkBox = (CheckBox)(item)["ClientSelectColumn1"].Controls[0];
                        if (checkBox.Checked)
                        {
                            // Lost ViewState stops the loop at the first checked row, and
                            // RebindLists below then reloads both lists from the store.
                            if (this.ViewState["LinkedSoftware"] != null)
                            {
                                AddPackage(item["packageID"].Text, ((RadButton)item["Action"].Controls[1]).Text);
                            }
                            else
                            {
                                gui.ShowNotification(
                                    "Your session has timed out. Reloading the lists.", GUI.RadAlertIconType.Information, this.Page);
                                break;
                            }
                        }
                    }
                    RebindLists();
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged. Rows added before the error stay in LinkedSoftware, but
                // RebindLists is skipped.
                Logging.AddNew(LogType.System,
                                "Role_Manage: Error in Pages.OSD.RadToolBarResourcesFooter_addselected: " +
                               ex.Message,
                               LogLevel.Error);
            }
        }
        
        /// <summary>
        /// Appends one portal package to LinkedSoftware with the given program and the next
        /// sequence; for example, with 3 linked entries the new one gets '4'.
        /// </summary>
        private void AddPackage(string packageId, string program)
        {
            try
            {
                if (ViewState["LinkedSoftware"] != null)
                {
                    Logging.AddNew(LogType.System,
                                   "About to add the package with PackageID " + packageId + ", program " + program +
                                   " to the linked software list.",
                                   LogLevel.Debug);

                    // A package missing from the portal's software is not added. The page's cache is
                    // filled once, so adding several selected packages reads the software once.
                    SoftwareItem portalApp = (allPortalSoftware = allPortalSoftware ?? Software.GetAll(SoftwareItem.Field.Name)).Where(x => x.PackageId == packageId).FirstOrDefault();
                    if (portalApp != null)
                    {
                        // The duplicate test looks at the package id only, so a package already
                        // linked under any program is not added again with another one.
                        if (!LinkedSoftware.Any(x => x.PackageID == packageId))
                        {
                            CustomPackage newPackage = new CustomPackage(packageId, portalApp.Name, program, portalApp,
                                                                         (LinkedSoftware.Count + 1).ToString());
                            Logging.AddNew(LogType.System,
                                           "Adding package " + newPackage.Name + " " + newPackage.Program +
                                           " to the linked software list.",
                                           LogLevel.Debug);
                            Logging.Trace(LogLevel.Debug,
                                          "Adding package " + newPackage.Name + " " + newPackage.Program +
                                          " to the linked software list.");

                            // Add to Generic List
                            LinkedSoftware.Add(newPackage);
                        }
                    }
                }
                else
                {
                    // Without ViewState the lists are reloaded from the store and this add is
                    // dropped.
                    RebindLists();
                    gui.ShowNotification("Your session has timed out. Reloading the lists.", GUI.RadAlertIconType.Information, this.Page);
                }
            }
            catch (Exception ex)
            {
                // Any error is logged, and the list is left as it stood when the error happened.
                Logging.AddNew(LogType.System,
                               "Role_Manage: Error in Pages.OSD.AddPackage: " + ex.Message,
                               LogLevel.Error);
            }
        }


        /// <summary>
        /// Removes the first linked entry that matches both package id and program exactly; with no
        /// match the list is unchanged. Remaining Sequence strings are not renumbered, but both
        /// saves number rows from grid order anyway.
        /// </summary>
        private void RemovePackage(string packageId, string program)
        {
            try
            {
                if (this.ViewState["LinkedSoftware"] != null)
                {
                    Logging.AddNew(LogType.System,
                                   "About to remove the package with PackageID " + packageId + ", program " + program +
                                   " from the linked software list.",
                                   LogLevel.Debug);
                    if (LinkedSoftware.Any(x => x.PackageID == packageId && x.Program == program))
                    {
                        CustomPackage packageToDelete =
                            LinkedSoftware.Where(x => x.PackageID == packageId && x.Program == program).FirstOrDefault();
                        Logging.AddNew(LogType.System,
                                       "Removing package " + packageToDelete.Name + " " + packageToDelete.Program +
                                       " from the linked software list.",
                                       LogLevel.Debug);
                        Logging.Trace(LogLevel.Debug,
                                      "Removing package " + packageToDelete.Name + " " + packageToDelete.Program +
                                      " from the linked software list.");
                        LinkedSoftware.Remove(packageToDelete);
                    }
                }
                else
                {
                    RebindLists();
                    gui.ShowNotification(
                        "Your session has timed out. Reloading the lists.", GUI.RadAlertIconType.Information, this.Page);
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System,
                               "Role_Manage: Error in Pages.OSD.removePackage: " + ex.Message,
                               LogLevel.Error);
            }
        }

        /// <summary>
        /// With ViewState present, the source grid's DataSource is cleared without a rebind, so its
        /// rows and their visibility stay as they are, and only the role grid is rebound from
        /// LinkedSoftware. With ViewState lost, both lists are reloaded from the store first.
        /// </summary>
        private void RebindLists()
        {
            if (this.ViewState["LinkedSoftware"] == null)
            {
                PopulateRolePackages();
                LoadPackages();
                RadGridSourcePackages.Rebind();
            }
            else
            {
                RadGridSourcePackages.DataSource = null;
            }
            grdPendingOrders.Rebind();
        }
        #endregion

        #region "Save - btns"
        /// <summary>
        /// Writes the linked list to the role. If a new package has metadata and the role has at
        /// least one computer with a resolvable name, ids are only staged and a client script is
        /// started, and nothing is written. Otherwise all stored packages and applications are
        /// deleted and each role grid row is written back with sequence 1, 2, 3 in grid order.
        /// </summary>
        protected void RadBtnSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.ViewState["LinkedSoftware"] != null)
                {
                    if (this.readonlyState)
                    {
                        GUI.CloseRadWindow(this.Page);
                    }
                    else
                    {
                        Logging.AddNew(LogType.System, "Saving MDT Role '" + this.roleName + "'", LogLevel.Information);

                        char[] splitter = { ':' };
                        IList<CustomPackage> orderToDelete = new List<CustomPackage>();
                        IList<CustomPackage> orderToAdd = new List<CustomPackage>();
                        IList<CustomPackage> allCurrentDBOrders = new List<CustomPackage>();

                        // Stored rows are resolved as in LoadPackages, but only packages are read.
                        // Every linked application is therefore absent from allCurrentDBOrders and
                        // counts as new in orderToAdd.
                        DataTable table = Query.GetRolePackages(this.roleID);

                        Logging.AddNew(LogType.System,
                                       "Getting " + table.Rows.Count + " existing role packages.",
                                       LogLevel.Debug);

                        foreach (DataRow row in table.Rows)
                        {
                            string packageID = row["Packages"].ToString().Split(splitter)[0];
                            string programName = row["Packages"].ToString().Split(splitter)[1];
                            string sequence = row["Sequence"].ToString();
                            SoftwareItem portalApp = null;
                            if (allPortalSoftware != null)
                            {
                                IEnumerable<SoftwareItem> applicationList =
                                    allPortalSoftware.Where(item => item.PackageId == packageID);
                                foreach (SoftwareItem app in applicationList)
                                {
                                    portalApp = app;
                                    break;
                                }
                            }
                            else
                            {
                                portalApp = Software.GetItemByPackageID(packageID);
                            }

                            if (portalApp != null)
                            {
                                CustomPackage toadd = new CustomPackage(packageID, portalApp.Name, programName,
                                                                        portalApp,
                                                                        sequence);
                                allCurrentDBOrders.Add(toadd);
                            }
                            else
                            {
                                string packageName = GarneRel.ConfigMgr.Query.GetPackageFullName(packageID);

                                CustomPackage toadd = new CustomPackage(packageID, packageName, programName, null,
                                                                        sequence);

                                allCurrentDBOrders.Add(toadd);
                            }
                        }

                        Logging.AddNew(LogType.System,
                                       "Getting " + this.LinkedSoftware.Count + " linked software packages.",
                                       LogLevel.Debug);

                        // Linked packages that are not yet stored for the role
                        foreach (CustomPackage order in this.LinkedSoftware)
                        {
                            if (!this.ExistSoftwareInList(allCurrentDBOrders, order.PackageID, order.Program))
                            {
                                Logging.AddNew(LogType.System,
                                               "The package " + order.Name + " with the program " + order.Program +
                                               " has been added to the MDT role.",
                                               LogLevel.Information);
                                orderToAdd.Add(order);
                            }
                        }

                        // Stored packages that are no longer linked
                        foreach (CustomPackage order in allCurrentDBOrders)
                        {
                            if (!this.ExistSoftwareInList(this.LinkedSoftware, order.PackageID, order.Program))
                            {
                                Logging.AddNew(LogType.System,
                                               "The package " + order.Name + " with the program " + order.Program +
                                               " has beed removed from the MDT role.",
                                               LogLevel.Information);
                                orderToDelete.Add(order);
                            }
                        }

                        Logging.AddNew(LogType.System, "Getting computers linked to the MDT role.", LogLevel.Debug);

                        DataTable computers = this.GetLinkedComputers();

                        // Both conditions must hold. A role with no computers whose names resolve
                        // is saved directly, even when new packages carry metadata.
                        if (this.ExistMedatadaForNewPackages(orderToAdd) && computers.Rows.Count > 0)
                        {
                            this.SetSessionPackages(orderToAdd);
                            this.SetSessionComputers(computers);

                            // The script runs on client load and calls
                            // showRadWindowAssignMetaDataRole; the role itself is not changed on
                            // this path.
                            var js = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(showRadWindowAssignMetaDataRole);</script>";
                            ClientScript.RegisterStartupScript(GetType(), "showRadWindowAssignMetaDataRole", js);
                        }
                        else
                        {
                            int sequence = 0;
                            Logging.AddNew(LogType.System,
                                           "About to update MDT role. First clearing the software from the role.",
                                           LogLevel.Debug);
                            // Everything is cleared and then rewritten, so rows dropped from the
                            // grid vanish and the grid order becomes the stored order. An
                            // exception after this point leaves only the rows written before it.
                            Query.DeletettingsPackages(this.roleID);
                            Query.DeleteSettingsApplications(this.roleID);

                            // An empty grid closes the dialog with the role left empty, and the
                            // loop below has nothing to do.
                            if (this.grdPendingOrders.Items.Count == 0)
                            {
                                GUI.CloseRadWindow(this.Page);
                            }

                            Logging.AddNew(LogType.System, "Adding " + this.grdPendingOrders.Items.Count + " packages to the role.", LogLevel.Debug);

                            foreach (GridDataItem item in this.grdPendingOrders.Items)
                            {
                                // The sequence counts grid rows from 1, so the stored order
                                // follows the grid, not the CustomPackage.Sequence values.
                                sequence++;
                                string id = (item)["packageID"].Text;
                                string program = (item)["program"].Text;
                                // The type comes from the grid's PackageType cell: 'Application'
                                // rows are stored by name as applications, and all other rows as
                                // 'id:program' packages.
                                string packageType = (item)["PackageType"].Text;
                                this.roleName = Query.GetRoleName(this.roleID);
                                Logging.Trace(LogLevel.Debug,
                                              "Adding " + packageType + " '" + item["name"].Text + " " + program +
                                              "' (sequence " + sequence + ") to the MDT role.");
                                // GetOrder matches exactly, so a grid row whose cells differ in
                                // case or spacing from its list entry is not found.
                                CustomPackage order = this.GetOrder(this.LinkedSoftware, id, program);

                                if (order != null)
                                {
                                    if (packageType == "Application")
                                    {
                                        Query.CreateRoleApplication(this.roleName, this.roleID, sequence, order.Name);
                                    }
                                    else
                                    {
                                        Query.CreateRolePackage(this.roleName,
                                                                this.roleID,
                                                                sequence,
                                                                order.PackageID + ":" + order.Program);
                                    }

                                    // all good, close the dialog
                                    GUI.CloseRadWindow(this.Page);
                                }
                                else
                                {
                                    Logging.Trace(LogLevel.Debug,
                                                  "Error adding package to the MDT role. Package could not be found in linked software list.");
                                    Logging.AddNew(LogType.System,
                                                   "Error adding package '" + item["name"].Text + " " + program +
                                                   "' (sequence " + sequence +
                                                   ") to the MDT role. Package could not be found in linked software list.",
                                                   LogLevel.Error);
                                    // After a miss, the linked list is reloaded from the store as
                                    // written so far, and the grids are rebound.
                                    this.LoadPackages();
                                    this.RebindLists();
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Lost ViewState means nothing is written; the lists are reloaded and the user
                    // is told the session timed out.
                    this.RebindLists();
                    gui.ShowNotification(
                        "Your session has timed out. Reloading the lists.", GUI.RadAlertIconType.Information, this.Page);
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged and shown to the user, and the dialog stays open.
                Logging.AddNew(LogType.System, "Failed to update Role! " + ex.Message, LogLevel.Error);
                gui.ShowNotification("Failed to update Role! " + ex.Message, GUI.RadAlertIconType.Error, this.Page);
            }
        }

        /// <summary>
        /// Stores the distinct portal ids of the new packages as a comma list under
        /// 'rolemanager_PACKAGES'. For example, ids '12', '12', '15' give '12' on the first pass,
        /// the second is found in ['12',''] and left out, and the third makes '12,15'.
        /// </summary>
        private void SetSessionPackages(IList<CustomPackage> newSoftware)
        {
            Session["rolemanager_PACKAGES"] = "";
            foreach (CustomPackage item in newSoftware)
            {
                // An id already in the list is left out; the empty entry the trailing ',' adds
                // also leaves out the empty id of a package with no portal software item.
                if (!(Session["rolemanager_PACKAGES"] + ",").Split(',').Contains(item.Id))
                {
                    if (Session["rolemanager_PACKAGES"].ToString() == "")
                        Session["rolemanager_PACKAGES"] = item.Id;
                    else
                        Session["rolemanager_PACKAGES"] = Session["rolemanager_PACKAGES"] + "," + item.Id;
                }
            }
        }

        /// <summary>
        /// Builds the same kind of comma list for the computers, from each row's Id column, under
        /// 'rolemanager_COMPUTERS'.
        /// </summary>
        private void SetSessionComputers(DataTable computers)
        {
            Session["rolemanager_COMPUTERS"] = "";
            foreach (DataRow item in computers.Rows)
            {
                string id = item["Id"].ToString();
                // An id already in the list is left out, as is an empty id.
                if (!(Session["rolemanager_COMPUTERS"] + ",").Split(',').Contains(id))
                {
                    if (Session["rolemanager_COMPUTERS"].ToString() == "")
                        Session["rolemanager_COMPUTERS"] = id;
                    else
                        Session["rolemanager_COMPUTERS"] = Session["rolemanager_COMPUTERS"] + "," + id;
                }
            }
        }



        /// <summary>
        /// Writes the role like RadBtnSave_Click, but without its ViewState check or metadata test,
        /// and then writes the staged computer variables. The role rows are written first, so a
        /// failed variable write leaves the role saved and any variables written before the failure
        /// in place.
        /// </summary>
        protected void RadBtnSaveWithMetadata_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.readonlyState)
                {
                    GUI.CloseRadWindow(this.Page);
                }
                else
                {
                    Logging.AddNew(LogType.System, "Note. Metadata/Package variables exists for packages in this role.", LogLevel.Debug);
                    Logging.AddNew(LogType.System, "About to update MDT role. First clearing the packages from the role.", LogLevel.Debug);
                    int sequence = 0;
                    // Packages and applications are cleared and recreated here, each grid row as
                    // its type, as in RadBtnSave_Click.
                    Query.DeletettingsPackages(this.roleID);
                    Query.DeleteSettingsApplications(this.roleID);
                    Logging.AddNew(LogType.System, "Adding " + this.grdPendingOrders.Items.Count + " packages to the role.", LogLevel.Debug);
                    foreach (GridDataItem item in this.grdPendingOrders.Items)
                    {
                        sequence++;
                        string id = item["packageID"].Text;
                        string program = item["program"].Text;
                        this.roleName = Query.GetRoleName(this.roleID);
                        Logging.Trace(LogLevel.Debug,
                                      "Adding package '" + item["name"].Text + " " + program + "' (sequence " +
                                      sequence + " to the MDT role.");
                        CustomPackage order = this.GetOrder(this.LinkedSoftware, id, program);

                        if (order != null)
                        {
                            // The grid row's PackageType decides between application and package,
                            // as in the plain save.
                            if (item["PackageType"].Text == "Application")
                                Query.CreateRoleApplication(this.roleName, this.roleID, sequence, order.Name);
                            else
                                Query.CreateRolePackage(this.roleName, this.roleID, sequence, order.PackageID + ":" + order.Program);
                        }
                        else
                        {
                            Logging.Trace(LogLevel.Debug,
                                          "Error adding package to the MDT role. Package could not be found in linked software list.");
                            Logging.AddNew(LogType.System,
                                           "Error adding package '" + item["name"].Text + " " + program +
                                           "' (sequence " + sequence +
                                           " to the MDT role. Package could not be found in linked software list.",
                                           LogLevel.Error);
                        }
                    }
                    Logging.Trace(LogLevel.Debug, "Done adding packages, saving Metadata.");
                    
                    // Save all metadata
                    if (this.SaveAllMetadata())
                    {
                        Logging.AddNew(LogType.System, "Role and Package variables was updated.", LogLevel.Error);
                        GUI.CloseRadWindow(this.Page);
                    }
                    else
                    {
                        Logging.Trace(LogLevel.Debug, "Role was updated but Package variables failed.");
                        Logging.AddNew(LogType.System, "Role was updated but Package variables failed.", LogLevel.Error);
                        gui.ShowNotification("Role was updated but Package variables failed.", GUI.RadAlertIconType.Information, this.Page);
                        Logging.Trace(LogLevel.Debug, "Refreshing list.");
                        // On failure the list is reloaded from the store, which already holds the
                        // rewritten role.
                        this.LoadPackages();
                        this.RebindLists();
                    }
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Failed to update Role." + ex.Message, GUI.RadAlertIconType.Warning, this.Page);
                Logging.AddNew(LogType.System,
                               "Role_Manage: Error in Pages.OSD.RadBtnSaveWithMetadata_Click: " + ex.Message,
                               LogLevel.Error);
            }
        }
        #endregion

        #region "Item data formating"
        /// <summary>
        /// Prepares each source row. A group header shows its group's Name value. For a data row,
        /// the Action button gets all choices joined with '|' in Value, and its Text becomes the
        /// default program that the add command later reads.
        /// </summary>
        protected void RadGridPackages_i(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridGroupHeaderItem)
            {
                GridGroupHeaderItem item = (GridGroupHeaderItem)e.Item;
                DataRowView groupDataRow = ((DataRowView)e.Item.DataItem);
                item.DataCell.Text = groupDataRow["Name"].ToString();
            }
            else if (e.Item is GridDataItem)
            {
                GridDataItem dataItem = e.Item as GridDataItem;

                RadButton btn = dataItem["Action"].Controls[1] as RadButton;
                if (btn != null)
                {
                    string value = "Install|Uninstall";
                    if (dataItem["PackageType"].Text != "Application")
                    {
                        value = string.Empty;
                        // A non-application's choices are the names in the global programs table
                        // whose PkgID equals the row's package id, in table order.
                        var query = from rows in GlobalSettings.GlobalPrograms().AsEnumerable()
                                    where rows.Field<string>("PkgID") == dataItem["PackageID"].Text
                                    select rows;
                        List<string> tmpList = new List<string>();
                        foreach (DataRow row in query)
                        {
                            string name = row.Field<string>("Name");
                            tmpList.Add(name);
                            if (value == string.Empty)
                            {
                                value = name;
                            }
                            else
                            {
                                value = (value + ("|" + name));
                            }
                        }

                        // The default prefers an 'install…' program, then a 'run…' one, then the
                        // first program, with prefixes matched case-insensitively. For example,
                        // ['Run silent', 'Install x64'] gives 'Install x64', and ['install',
                        // 'Uninstall'] gives 'install', because the exact 'Install' test below is
                        // case-sensitive.
                        string selectedParam = tmpList.FirstOrDefault(x => x.StartsWith("install", StringComparison.OrdinalIgnoreCase));
                        if(selectedParam == null)
                            selectedParam = tmpList.FirstOrDefault(x => x.StartsWith("run", StringComparison.OrdinalIgnoreCase));

                        if (selectedParam == null)
                        {
                            if (tmpList.Count > 0)
                                btn.Text = tmpList[0];
                        }
                        else
                        {
                            // An exact 'Install' wins over other install-prefixed names; for
                            // example, ['Install all', 'Install'] gives 'Install'.
                            if (tmpList.Contains("Install"))
                                btn.Text = "Install";
                            else
                                btn.Text = selectedParam;
                        }
                    }
                    else
                    {
                        // Applications always default to 'Install', with the choices
                        // 'Install|Uninstall'.
                        btn.Text = "Install";
                    }

                    btn.Value = value;
                    // A package with no programs ends with empty text, and its row is hidden so it
                    // can't be added.
                    if (String.IsNullOrEmpty(btn.Text))
                        e.Item.Display = false;
                }
            }
        }

        /// <summary>
        /// Group headers of the role grid show their group's Name value, as in the source grid.
        /// </summary>
        protected void RadGridRolePackages_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridGroupHeaderItem)
            {
                GridGroupHeaderItem item = (GridGroupHeaderItem)e.Item;
                DataRowView groupDataRow = ((DataRowView)e.Item.DataItem);
                item.DataCell.Text = groupDataRow["Name"].ToString();
            }
        }
        #endregion

        #region "Save TS Variables and computers for metadata"
        /// <summary>
        /// Writes every staged variable from the session list stored under the user name plus
        /// '_computerPackagesMetadata'. For each computer and each of its packages, the entries
        /// from GetMedatadaList are written one by one. It returns true only when every write
        /// succeeded; a missing session list throws inside the try and gives false.
        /// </summary>
        private bool SaveAllMetadata()
        {
            try
            {
                List<ComputerPackageMetadata> computerList = (List<ComputerPackageMetadata>)System.Web.HttpContext.Current.Session[this.Page.User.Identity.Name + "_computerPackagesMetadata"];
                
                foreach (ComputerPackageMetadata item in computerList)
                {
                    foreach (ComputerPackageMetadata.Package package in item.packageList)
                    {
                        List<ListEntry> tmpList = ComputerPackageMetadata.GetMedatadaList(computerList, item.computerId, package.PackageId);
                        
                        foreach (ListEntry entry in tmpList)
                        {
                            Logging.Trace(LogLevel.Debug, "Saving package variables " + entry.Variable + " = " + entry.Value + " to computer having id " + item.computerId + " on siteserver " + item.siteServer);
                            // A failed variable write ends the run and reports failure.
                            if (!this.SaveMetadataToComputer(entry, item.computerId, item.siteCode, item.siteServer))
                                return false;
                        }
                    }
                }
                Logging.Trace(LogLevel.Debug, "All package variables saved.");
                return true;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System,
                   "Role_Manage: Error in Pages.OSD.SaveAllMetadata: " + ex.Message,
                   LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Adds one variable to one computer on the given site. Any exception is logged and turned
        /// into false so the caller can stop.
        /// </summary>
        private bool SaveMetadataToComputer(ListEntry tmpMetadataItem, int computerId, string siteCode, string siteServer)
        {
            try
            {
                ComputerVariable compVar = new ComputerVariable();
                compVar.AddVariable(computerId, siteCode, siteServer, tmpMetadataItem.Variable, tmpMetadataItem.Value);
                return true;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System,
                   "Role_Manage: Error in Pages.OSD.SaveMetadataToComputer: " + ex.Message,
                   LogLevel.Error);
                return false;
            }
        }
        #endregion

        #region "Item move and sort"

        /// <summary>
        /// Reorders LinkedSoftware when role rows are dropped onto another row of the same grid;
        /// drops on HTML elements or from other grids change nothing.
        /// </summary>
        protected void grdPendingOrders_RowDrop(object sender, GridDragDropEventArgs e)
        {
            if (this.readonlyState)
            {
                gui.ShowNotification("Sorry, you do not have permissions to execute this action", GUI.RadAlertIconType.Warning, this.Page);
            }
            else
            {
                if (string.IsNullOrEmpty(e.HtmlElement))
                {
                    if (e.DraggedItems[0].OwnerGridID == this.grdPendingOrders.ClientID)
                    {
                        if (e.DestDataItem != null && e.DestDataItem.OwnerGridID == this.grdPendingOrders.ClientID)
                        {
                            Logging.Trace(LogLevel.Debug, "Reordering rows upon DragnDrop action.");
                            IList<CustomPackage> orderList = this.LinkedSoftware;

                            string destOrderId = e.DestDataItem["packageID"].Text;
                            string destOrderProg = e.DestDataItem["program"].Text;

                            CustomPackage dest = this.GetOrder(orderList, destOrderId, destOrderProg);
                            // The target's index in the list is used as its grid position, so the
                            // list order and the row order must match.
                            int destIndex = orderList.IndexOf(dest);

                            // destIndex is shifted so entries land on the drop side once their
                            // removal has moved the list. With [A,B,C,D] and A dropped above C, C
                            // is at 2 and 2 > 0, so destIndex becomes 1: removing A gives [B,C,D],
                            // and inserting at 1 gives [B,A,C,D]. D dropped above B needs no shift
                            // and gives [A,D,B,C].
                            if (e.DropPosition == GridItemDropPosition.Above &&
                                e.DestDataItem.ItemIndex > e.DraggedItems[0].ItemIndex)
                            {
                                destIndex--;
                            }
                            if (e.DropPosition == GridItemDropPosition.Below &&
                                e.DestDataItem.ItemIndex < e.DraggedItems[0].ItemIndex)
                            {
                                destIndex++;
                            }

                            // The moved entries come from the grid's selected rows, not from
                            // DraggedItems; rows that match no entry are skipped.
                            IList<CustomPackage> itemsList = new List<CustomPackage>();
                            foreach (GridDataItem item in
                                e.DestinationGrid.SelectedItems)
                            {
                                string itemId = (item)["packageID"].Text;
                                string itemProg = (item)["program"].Text;
                                CustomPackage order = this.GetOrder(orderList, itemId, itemProg);
                                if (order != null) itemsList.Add(order);
                            }

                            // Inserting in reverse at one fixed index keeps the moved entries in
                            // their original order.
                            itemsList = itemsList.Reverse().ToList();
                            foreach (CustomPackage item in itemsList)
                            {
                                orderList.Remove(item);
                                orderList.Insert(destIndex, item);
                            }

                            // Sequences are renumbered 1..n to follow the new order.
                            for (int i = 0; i < orderList.Count; i++)
                            {
                                orderList[i].Sequence = (i + 1).ToString();
                            }
                            // The reordered list is stored again, and the grid is rebound from it
                            // through NeedDataSource.
                            ViewState["LinkedSoftware"] = orderList;
                            LinkedSoftware = orderList;
                            this.grdPendingOrders.DataSource = null;
                            this.grdPendingOrders.Rebind();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry whose PackageID and Program equal the given values exactly
        /// (case-sensitive), or null; grid rows are mapped back to list entries this way.
        /// </summary>
        private CustomPackage GetOrder(IEnumerable<CustomPackage> ordersToSearchIn, string orderId, string program)
        {
            foreach (CustomPackage foundOrder in ordersToSearchIn)
            {
                if (foundOrder.PackageID == orderId.ToString() && foundOrder.Program == program)
                {
                    return foundOrder;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps in session the header texts of the grid's collapsed groups. A grid with no group
        /// headers leaves the earlier session value unchanged, and one with none collapsed stores
        /// an empty list.
        /// </summary>
        private void SaveGroupsExpandedState(RadGrid grid)
        {
            GridItem[] nestedViewItems = grid.MasterTableView.GetItems(GridItemType.GroupHeader);
            if (nestedViewItems.Length > 0)
            {
                List<string> tmpList = new List<string>();
                foreach (GridItem nestedItem in nestedViewItems)
                {
                    if (!nestedItem.Expanded)
                    {
                        GridGroupHeaderItem groupHeader = (GridGroupHeaderItem)nestedItem;
                        string text = groupHeader.DataCell.Text;
                        tmpList.Add(text);
                    }
                }
                Session["groupExpandedState"] = tmpList;
            }
        }

        /// <summary>
        /// Removes each checked role row from LinkedSoftware and then rebinds. Lost ViewState stops
        /// the loop at the first checked row and shows a notice.
        /// </summary>
        protected void RadToolBarResourcesFooter_removeselected(object sender, RadToolBarEventArgs e)
        {
            try
            {
                Logging.Trace(LogLevel.Debug, "Removing selected/checked packages...");

                foreach (GridDataItem item in grdPendingOrders.Items)
                {
                    CheckBox checkBox = (CheckBox)item["ClientSelectColumn1"].Controls[0];
                    if (checkBox.Checked)
                    {
                        if (this.ViewState["LinkedSoftware"] != null)
                        {
                            Logging.Trace(LogLevel.Debug, "Removing package " + item["name"].Text + " " + item["Program"].Text + ".");
                            this.RemovePackage(item["packageID"].Text, item["Program"].Text);
                        }
                        else
                        {
                            gui.ShowNotification(
                                "Your session has timed out. Reloading the lists.", GUI.RadAlertIconType.Information, this.Page);
                            break;
                        }
                    }
                }
                this.RebindLists();

                Session.Abandon();
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System,
                               "Role_Manage: Error in Pages.OSD.RadToolBarResourcesFooter_removeselected: " +
                               ex.Message,
                               LogLevel.Error);
            }
        }


        /// <summary>
        /// Returns the role's linked computer rows, keeping only those whose id resolves to a
        /// non-empty computer name. Each Id must parse as an int.
        /// </summary>
        private DataTable GetLinkedComputers()
        {
            Logging.AddNew(LogType.System,
                           "Role_Manage: Getting linked computers for this role (" + this.roleID + ").",
                           LogLevel.Debug);
            DataTable computers = Query.GetLinkedComputerIds(this.roleID.ToString());
            DataTable tmpTable = new DataTable();
            // Clone copies only the columns, so the kept rows are imported one by one.
            tmpTable = computers.Clone();
            foreach (DataRow item in computers.Rows)
            {
                string computerID = item["Id"].ToString();
                string computerName = GarneRel.ConfigMgr.Query.GetComputerNameByID(int.Parse(computerID));
                if (computerName != "")
                {
                    tmpTable.ImportRow(item);
                }
            }
            Logging.AddNew(LogType.System,
                           "Role_Manage: " + tmpTable.Rows.Count + " linked computers for this role.",
                           LogLevel.Debug);
            return tmpTable;
        }

        #endregion

        #region "Move items"

        /// <summary>
        /// Moves the selected rows up one place; the target is the first selected row's index minus
        /// one. With [A,B,C,D] and B and C selected, destIndex is 0, and inserting C then B at 0
        /// gives [B,C,A,D].
        /// </summary>
        protected void BtnMoveUp_Click(object sender, EventArgs e)
        {
            GridItemCollection items = this.grdPendingOrders.SelectedItems;
            IList<CustomPackage> orderList = this.LinkedSoftware;

            Logging.Trace(LogLevel.Debug, "Reordering rows upon button up action.");
            int destIndex = -1;
            try
            {
                // No selection makes items[0] throw ArgumentOutOfRangeException, which shows a
                // notice and leaves destIndex at -1.
                destIndex = items[0].ItemIndex - 1;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                gui.ShowNotification("Select an item to move! " + ex.Message, GUI.RadAlertIconType.Information, this);
            }
            // Selecting the top row also gives -1, so nothing moves and no notice is shown.
            if (destIndex >= 0)
            {
                IList<CustomPackage> itemsList = new List<CustomPackage>();
                foreach (GridDataItem item in items)
                {
                    string itemId = item["packageID"].Text;
                    string itemProg = item["program"].Text;
                    CustomPackage order = this.GetOrder(orderList, itemId, itemProg);
                    if (order != null) itemsList.Add(order);
                }

                itemsList = itemsList.Reverse().ToList();
                foreach (CustomPackage item in itemsList)
                {
                    orderList.Remove(item);
                    orderList.Insert(destIndex, item);
                }

                for (int i = 0; i < orderList.Count; i++)
                {
                    orderList[i].Sequence = (i + 1).ToString();
                }
                ViewState["LinkedSoftware"] = orderList;
                LinkedSoftware = orderList;
                this.grdPendingOrders.DataSource = null;
                this.grdPendingOrders.Rebind();
            }
        }

        /// <summary>
        /// Moves the selected rows down; the loop leaves destIndex at the last selected row's index
        /// plus one. With [A,B,C,D] and B selected, destIndex is 2: removing B gives [A,C,D], and
        /// inserting at 2 gives [A,C,B,D].
        /// </summary>
        protected void BtnDown_Click(object sender, EventArgs e)
        {
            GridItemCollection items = this.grdPendingOrders.SelectedItems;
            IList<CustomPackage> orderList = this.LinkedSoftware;

            Logging.Trace(LogLevel.Debug, "Reordering rows upon button down action.");
            int destIndex = -1;
            foreach (GridDataItem item in items)
            {
                destIndex = item.ItemIndex + 1;
            }

            // No selection (-1), or a last selected row already at the bottom, whose index plus
            // one is past the end, shows a notice instead.
            if (destIndex <= this.grdPendingOrders.Items.Count - 1 && destIndex != -1)
            {
                IList<CustomPackage> itemsList = new List<CustomPackage>();
                foreach (GridDataItem item in items)
                {
                    string itemId = item["packageID"].Text;
                    string itemProg = item["program"].Text;
                    CustomPackage order = this.GetOrder(orderList, itemId, itemProg);
                    if (order != null) itemsList.Add(order);
                }

                // Entries are inserted in selection order without reversing. With B and C selected
                // in [A,B,C,D], destIndex is 3 and the result is [A,D,B,C].
                foreach (CustomPackage item in itemsList)
                {
                    orderList.Remove(item);
                    orderList.Insert(destIndex, item);
                }

                for (int i = 0; i < orderList.Count; i++)
                {
                    orderList[i].Sequence = (i + 1).ToString();
                }
                ViewState["LinkedSoftware"] = orderList;
                LinkedSoftware = orderList;
                this.grdPendingOrders.DataSource = null;
                this.grdPendingOrders.Rebind();
            }
            else
            {
                gui.ShowNotification("Select an item to move!", GUI.RadAlertIconType.Information, this);
            }
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            // Closes the dialog without writing anything; changes held only in ViewState are lost.
            GUI.CloseRadWindow(this.Page);
        }

        /// <summary>
        /// The source grid's expand column is narrowed to 10 pixels on each render.
        /// </summary>
        protected void RadGridSourcePackages_PreRender(object sender, EventArgs e)
        {
            foreach (GridColumn column in RadGridSourcePackages.MasterTableView.RenderColumns)
            {
                if (column.ColumnType == "GridExpandColumn")
                {
                    ((GridExpandColumn)column).HeaderStyle.Width = Unit.Pixel(10);
                }
            }
        }
        #endregion

        #region
        /// <summary>
        /// Row type of the source grid, bound through its property names; lists of it are kept in
        /// the user's session.
        /// </summary>
        private class ListPackage
        {
            #region
            public string _PackageID = "";
            public string _Name = "";
            public string _PackageTypeIDFormatted = "";
            public int _ID = 0;
            #endregion

            #region constructor
            public ListPackage(int ID, string PackageID, string Name, string PackageTypeIDFormatted)
            {
                this._PackageID = PackageID;
                this._Name = Name;
                this._ID = ID;
                this._PackageTypeIDFormatted = PackageTypeIDFormatted;
            }
            #endregion

            #region variables
            public string Name
            {
                get { return this._Name; }
                set { this._Name = value; }
            }
            public string PackageID
            {
                get { return _PackageID; }
                set { _PackageID = value; }
            }

            public string PackageTypeIDFormatted
            {
                get { return _PackageTypeIDFormatted; }
                set { _PackageTypeIDFormatted = value; }
            }

            public int ID
            {
                get { return _ID; }
                set { _ID = value; }
            }
            #endregion
        }

        /// <summary>
        /// One linked package or application. It is marked serializable because lists of it are
        /// stored in ViewState.
        /// </summary>
        [Serializable]
        private class CustomPackage
        {
            #region
            public string _id = "";
            public string _packageID = "";
            public string _name = "";
            public string _program = "";
            public string _packageType = "";
            public SoftwareItem _package = null;
            public string _sequence = "";
            #endregion

            #region constructor
            public CustomPackage(string newPackageId, string newName, string newProgram, SoftwareItem newPackage, string newSequence)
            {
                this.PackageID = newPackageId;
                this.Name = newName;
                this.Program = newProgram;
                this.Package = newPackage;
                this.Sequence = newSequence;

                // Id and PackageType come only from a portal item. Without one, both stay empty
                // unless set afterwards, as LoadPackages does for applications.
                if (newPackage != null)
                {
                    this.Id = newPackage.Id.ToString();
                    this.PackageType = newPackage.PackageTypeIdFormatted;
                }
            }
			#endregion
			
            #region variables
            public string Name
            {
                get { return this._name; }
                set { this._name = value; }
            }
            public string Program
            {
                get { return _program; }
                set { _program = value; }
            }
            public string PackageID
            {
                get { return _packageID; }
                set { _packageID = value; }
            }

            public string PackageType
            {
                get { return _packageType; }
                set { _packageType = value; }
            }

            public SoftwareItem Package
            {
                get { return _package; }
                set { _package = value; }
            }

            public string Sequence
            {
                get { return _sequence; }
                set { _sequence = value; }
            }

            public string Id
            {
                get { return _id; }
                set { _id = value; }
            }
            #endregion
        }
        
        #endregion
    }
}
