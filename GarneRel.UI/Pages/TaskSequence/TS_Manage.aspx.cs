/*
 * Backs a dialog that edits the ordered steps of one task sequence, chosen by the "ID" query
 * string. Page_Init reads that id. Page_Load works out whether the user may modify the sequence
 * and loads the current item. On the first request it fills LinkedSoftware from the sequence's
 * steps and stores it in ViewState; on post backs it reads that list back. Add, remove, drag-drop
 * and up/down commands change LinkedSoftware and renumber each Sequence from 1, and both grids
 * rebind from it. RadBtnSave_Click turns the list into step properties in list order and writes
 * them back, with one retry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Collections;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Microsoft.ConfigurationManagement.ManagementProvider;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.Security;
using GarneRel.Core.Data;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;
using System.Data.SqlTypes;
using System.Data;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.TaskSequence
{

    public class TS_Manage : GarneRel.Core.UI.BaseDialog
    {
        /// <summary>
        /// Reads the steps in PopulateTSList. RadBtnSave_Click replaces it with a new instance
        /// before each save attempt.
        /// </summary>
        GarneRel.Core.TaskSequence taskSequence = new GarneRel.Core.TaskSequence();
        /// <summary>
        /// Steps in their current order; after each edit the Sequence strings run "1".."n". On a
        /// post back this variable points at the same list instance that was read from ViewState,
        /// so in-place Add/Remove calls change that stored object.
        /// </summary>
        IList<CustomPackage> LinkedSoftware = new List<CustomPackage>();
        IList<CustomPackage> AllSoftware = new List<CustomPackage>();
        /// <summary>
        /// Stays 0 when the query string has no "ID". It is used both for the software lookup and
        /// for the per-instance permission check.
        /// </summary>
        int swID = 0;
        /// <summary>
        /// Starts empty on every request because each request gets a new page instance. Page_Load
        /// fills it from the current item, and it feeds the header, the log lines and the export
        /// file name.
        /// </summary>
        string TSName = "";
        /// <summary>
        /// Rows the source grid binds to: cached available packages minus those already linked.
        /// </summary>
        List<ListPackage> _currentItems;
        private SoftwareItem _currentSWItem;
        /// <summary>
        /// Task-sequence software fetched in RadGridSourcePackages_NeedDataSource, minus packages
        /// linked at fetch time. It has no initializer and is set only in this class, so it is null
        /// at the start of each request.
        /// </summary>
        private List<SoftwareItem> allPortalSoftware;
        /// <summary>
        /// Set only at the end of Page_Load. Event handlers run after Page_Load, so they see the
        /// final value.
        /// </summary>
        private bool readonlyState;

        protected RadAjaxManagerProxy RadAjaxManagerProxy1;
        protected System.Web.UI.WebControls.Label LabelAvailDesc;
        protected System.Web.UI.WebControls.Label LabelRoleDes;
        protected RadGrid RadGridSourcePackages;
        protected RadGrid grdPendingOrders;
        protected RadButton BtnMoveUp;
        protected RadButton BtnDown;
        protected RadButton RadBtnSaveWithMetadata;
        protected RadButton RadBtnSave;
        protected RadButton RadButtonCancel;

        /// <summary>
        /// Template that adds no controls to its container.
        /// </summary>
        public class EmptyTemplate : ITemplate
        {
            public void InstantiateIn(Control container)
            {
            }
        }

        /// <summary>
        /// Row type for the source package grid. Lists of it are cached in Session per user name.
        /// </summary>
        private class ListPackage
        {
            public string _PackageID = "";
            public string _Name = "";
            public string _PackageTypeIDFormatted = "";
            public int _ID = 0;

            public ListPackage(int ID, string PackageID, string Name, string PackageTypeIDFormatted)
            {
                _PackageID = PackageID;
                _Name = Name;
                _ID = ID;
                _PackageTypeIDFormatted = PackageTypeIDFormatted;
            }

            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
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
        }

        /// <summary>
        /// One step of the sequence being edited. It is marked Serializable so LinkedSoftware can
        /// live in ViewState. StepProperties holds the original step for rows read from the
        /// sequence, and is null for rows added on this page. PackageID is empty for steps that
        /// have no software item.
        /// </summary>
        [Serializable]
        private class CustomPackage
        {
            public string _id = "";
            public string _packageID = "";
            public string _name = "";
            public string _program = "";
            public string _packageType = "";
            public string _typeName = "";
            public GarneRel.Core.TaskSequence.PortalTSStepProperties _stepProperties;
            public SoftwareItem _package = null;
            public string _sequence = "";
            /// <summary>
            /// Id and PackageType are copied from newPackage only when it is non-null; otherwise
            /// they keep their empty-string defaults.
            /// </summary>
            public CustomPackage(string newPackageId, string newName, string newProgram, SoftwareItem newPackage, string newSequence, string typeName, GarneRel.Core.TaskSequence.PortalTSStepProperties stepProperties)
            {
                PackageID = newPackageId;
                Name = newName;
                Program = newProgram;
                Package = newPackage;
                Sequence = newSequence;
                TypeName = typeName;
                if (newPackage != null)
                {
                    Id = newPackage.Id.ToString();
                    PackageType = newPackage.PackageTypeIdFormatted;
                }
                StepProperties = stepProperties;
            }

            public string Name
            {
                get { return _name; }
                set { _name = value; }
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

            public string TypeName
            {
                get { return _typeName; }
                set { _typeName = value; }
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

            public GarneRel.Core.TaskSequence.PortalTSStepProperties StepProperties
            {
                get { return _stepProperties; }
                set { _stepProperties = value; }
            }
        }

        /// <summary>
        /// Runs before Page_Load, so swID is set before the permission and item lookups.
        /// Int32.Parse throws on a non-numeric value; an empty or missing value leaves 0.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(Request.QueryString["ID"]))
            {
                swID = Int32.Parse(Request.QueryString["ID"]);
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {

            // Permissions
            GarneRel.Core.DAL.SystemClassItem classItem = GarneRel.Core.DAL.SystemClass.GetItem("tasksequence");

            // Class-level modify permission or system admin is enough. Otherwise each of the
            // user's security groups is checked for a per-instance permission on this sequence.
            bool hasPermission = this.HasClassPermission(PermissionType.modify) || this.IsSystemAdmin;
            if (!hasPermission)
            {
                var groups = GarneRel.Core.GlobalSettings.UserSecurityGroups();
                foreach (KeyValuePair<int, string> group in groups)
                {
                    // The instance key is the software id as a string, looked up under the
                    // "tasksequence" class id for this group.
                    SecurityInstancePermissionItem instancePermission = SecurityInstancePermission.GetItem(classItem.Id, swID.ToString(), group.Key);
                    if (instancePermission != null)
                    {
                        int Permissions = instancePermission.Permissions;
                        // Permissions is a bit mask; any overlap with the modify flag grants
                        // access and stops the search.
                        if ((Permissions & (int)PermissionType.modify) != 0)
                        {
                            hasPermission = true;
                            break;
                        }
                    }
                }
            }
           
            RadBtnSaveWithMetadata.Attributes.Add("style", "display:none");

            // Looked up on every request, post backs included. PopulateTSList and RadBtnSave_Click
            // read its PackageId.
            _currentSWItem = Software.GetItem(swID);

            if (TSName == string.Empty)
            {
                if (_currentSWItem != null)
                    TSName = _currentSWItem.Name;
            }

            // If this page is not being rendered from a post back do this.. 
            if (!Page.IsPostBack)
            {
                GarneRel.Core.Logging.Trace(LogLevel.Debug, "Load", "Get name for TS having id " + swID.ToString());
                GarneRel.Core.Logging.Trace(LogLevel.Debug, "Load", "Loading packages");
                // Cleared so the source grid's data source is rebuilt from the database on first
                // display.
                allPortalSoftware = null;
                // Needs _currentSWItem; if the lookup returned null, the resulting exception is
                // caught inside PopulateTSList and shown as a notification.
                PopulateTSList();

                HeaderTitle = (readonlyState) ? "View Task Sequence: " + TSName : "Manage Task Sequence: " + TSName;
                GarneRel.Core.Logging.Trace(LogLevel.Debug, "Load", "TS name is " + TSName);
                GarneRel.Core.Logging.Trace(LogLevel.Debug, "Load", "Binding linked software");
                

                // PDF export settings, set only on the first request; the title and file name both
                // include the sequence name.
                grdPendingOrders.ExportSettings.Pdf.Creator = Page.User.Identity.Name;
                grdPendingOrders.ExportSettings.Pdf.PageTitle = "Software and program for the TaskSequence '" + TSName + "'";
                grdPendingOrders.ExportSettings.Pdf.Title = "Task Sequence Report";
                grdPendingOrders.ExportSettings.Pdf.BorderType = GridPdfSettings.GridPdfBorderType.SingleBorder;
                grdPendingOrders.ExportSettings.Pdf.BorderStyle = GridPdfSettings.GridPdfBorderStyle.Double;
                grdPendingOrders.ExportSettings.Pdf.PageLeftMargin = Unit.Point(60);
                grdPendingOrders.ExportSettings.FileName = "TS_Report_" + TSName;

                GarneRel.Core.Logging.Trace(LogLevel.Debug, "Load", "Load completed");
            }
            else
            {
                // Post backs work on the lists kept in ViewState rather than re-reading the
                // sequence, so unsaved edits survive between requests.
                if (ViewState["LinkedSoftware"] != null)
                {
                    LinkedSoftware = (List<CustomPackage>)ViewState["LinkedSoftware"];
                }
                if (ViewState["AllSoftware"] != null)
                {
                    AllSoftware = (List<CustomPackage>)ViewState["AllSoftware"];
                }
            }

            // Runs on every request, because readonlyState starts false on each new page instance.
            // It hides the reorder buttons and the remove column, and later handlers refuse edits.
            if (!hasPermission)
            {
                readonlyState = true;
                BtnMoveUp.Visible = false;
                BtnDown.Visible = false;
                grdPendingOrders.Columns.FindByUniqueName("ButtonRemove").Display = false;
            }
        }

        /// <summary>
        /// Binds the step list as it is. grdPendingOrders_ItemDataBound then hides rows whose
        /// TypeName is not an install step.
        /// </summary>
        protected void RadGridRolePackages_OnNeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            grdPendingOrders.DataSource = LinkedSoftware;
        }
      
        /// <summary>
        /// Rebuilds LinkedSoftware from the saved steps, in the order the sequence returns them,
        /// and stores it in ViewState. If reading fails, the error is shown. LinkedSoftware may
        /// then hold only part of the steps, and ViewState is not written.
        /// </summary>
        private void PopulateTSList()
        {
            try
            {
                LinkedSoftware.Clear();

                Logging.AddNew(LogType.TaskSequence, "TS_Manage: Loading steps for the TaskSequence '" + TSName + "' with ID " + swID.ToString(), LogLevel.Debug);
                // get all steps in the TS
                IList<GarneRel.Core.TaskSequence.PortalTSStepProperties> allSteps = taskSequence.GetTaskSequence(_currentSWItem.PackageId);

                foreach (GarneRel.Core.TaskSequence.PortalTSStepProperties step in allSteps)
                {
                    string packageID = string.Empty;
                    string program = step.Deployment;
                    string name = step.Name;
                    // A step with an empty Deployment is shown with the program "Install".
                    if (program == string.Empty) program = "Install";

                    if (step.SoftwareItem != null)
                    {
                        packageID = step.SoftwareItem.PackageId;
                    }

                    // Sequence comes from the step's own number and TypeName from its friendly
                    // type name. The step itself is kept so its ObjectClass can be reused on save.
                    CustomPackage tmpPackage = new CustomPackage(packageID, name, program, step.SoftwareItem, step.Step.ToString(), step.friendlyTypeName, step);
                    LinkedSoftware.Add(tmpPackage);
                }

                ViewState["LinkedSoftware"] = LinkedSoftware;

                GarneRel.Core.Logging.Trace(LogLevel.Debug, "PopulateTSList", "Binding complete.");
            }
            catch (SmsException sex)
            {
                gui.ShowNotification("There was an error opening the Task Sequence. " + sex.Details, RadAlertIconType.Error, Page);
            }
            catch (Exception ex)
            {
                gui.ShowNotification("There was an error opening the Task Sequence. " + ex.Message, RadAlertIconType.Error, Page);
            }
            
        }

        /// <summary>
        /// Commands from the source package grid. "add" links a package, "filter" rebinds both
        /// grids, and "rebindgrid" forces a fresh fetch of available software.
        /// </summary>
        protected void RadGridPackages_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "add":
                    if (readonlyState)
                    {
                        gui.ShowNotification("Sorry, you do not have permissions to execute this action", RadAlertIconType.Information, Page);
                        return;
                    }
                    GridDataItem item = e.Item as GridDataItem;

                    // The program is the text of the RadButton in the Action cell, which holds the
                    // program picked in that row. RadGridPackages_i fills that button's choices.
                    AddPackage(item["packageID"].Text, ((RadButton)item["Action"].Controls[1]).Text);
                    RebindLists();
                    break;

                case "filter":
                    RebindLists();
                    break;

                case "rebindgrid":
                    // Nulling the field makes the next NeedDataSource call rebuild the list and
                    // the per-user session cache.
                    allPortalSoftware = null;
                    RadGridSourcePackages.Rebind();
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Commands from the linked-steps grid: remove a step, or set column widths before an Excel
        /// or PDF export.
        /// </summary>
        protected void RadGridRolePackages_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "remove":
                    if (readonlyState)
                    {
                        gui.ShowNotification("Sorry, you do not have permissions to execute this action", RadAlertIconType.Information, Page);
                        return;
                    }
                    GridDataItem item = e.Item as GridDataItem;
                    // The row is identified by its displayed name, program and sequence text.
                    // RemoveTSEntry decides which of these to match on.
                    RemoveTSEntry(item["name"].Text, item["Program"].Text, item["Sequence"].Text);
                    RebindLists();
                    break;

                case "exporttoexcel":
                    // For Excel the Sequence and Program columns get 75 points and every other
                    // column 350, all left aligned.
                    foreach (GridColumn column in grdPendingOrders.MasterTableView.Columns)
                    {
                        if (column.UniqueName == "Sequence")
                            column.HeaderStyle.Width = Unit.Point(75);
                        else if (column.UniqueName == "Program")
                            column.HeaderStyle.Width = Unit.Point(75);
                        else
                            column.HeaderStyle.Width = Unit.Point(350);

                        column.HeaderStyle.HorizontalAlign = HorizontalAlign.Left;
                        column.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
                    }

                    break;

                case "exporttopdf":
                    // For PDF the widths are 50 points for Sequence, 100 for Program and 300 for
                    // the rest.
                    foreach (GridColumn column in grdPendingOrders.MasterTableView.Columns)
                    {
                        if (column.UniqueName == "Sequence")
                            column.HeaderStyle.Width = Unit.Point(50);
                        else if (column.UniqueName == "Program")
                            column.HeaderStyle.Width = Unit.Point(100);
                        else
                            column.HeaderStyle.Width = Unit.Point(300);

                        column.HeaderStyle.HorizontalAlign = HorizontalAlign.Left;
                        column.ItemStyle.HorizontalAlign = HorizontalAlign.Left;
                    }

                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Supplies the available packages. The three tests use the non-short-circuit "|", so all
        /// of them are evaluated. Because allPortalSoftware is null at the start of each request,
        /// the first call in any request rebuilds the list and overwrites the session cache.
        /// </summary>
        protected void RadGridSourcePackages_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            if (!Page.IsPostBack | allPortalSoftware == null | Session[Page.User.Identity.Name + "_ts_packages"] == null)
            {
                List<ListPackage> tmpSoftware = new List<ListPackage>();
                int ObjectClassId = SystemClass.GetItemID("packages");

                if (allPortalSoftware == null)
                {
                    // Packages already linked are left out by PackageID before any permission
                    // filtering.
                    if (LinkedSoftware.Count > 0)
                        allPortalSoftware = Software.GetAllTaskSequenceSoftwareItems(SoftwareItem.Field.Name).Where(s => LinkedSoftware.All(linkedSoftware => linkedSoftware.PackageID != s.PackageId)).ToList();
                    else
                        allPortalSoftware = Software.GetAllTaskSequenceSoftwareItems(SoftwareItem.Field.Name).ToList();
                }
                foreach (SoftwareItem software in allPortalSoftware)
                {
                    // A package is offered if the user is admin, has it among their packages, owns
                    // it (case-insensitive name match), or has view permission on the packages
                    // class.
                    if (IsSystemAdmin || GlobalSettings.UserPackages().ContainsValue(software.PackageId) || software.Owner.ToLower() == Page.User.Identity.Name.ToLower() || HasClassPermission(ObjectClassId, PermissionType.view))
                    {
                        if (software.PackageTypeId != 2)  // Program Group
                        {
                            tmpSoftware.Add(new ListPackage(software.Id, software.PackageId, software.Name, software.PackageTypeIdFormatted));
                        }
                    }
                }
                // The list is sorted by name before it is cached under a key built from the user
                // name.
                tmpSoftware = tmpSoftware.OrderBy(o => o.Name).ToList();
                _currentItems = tmpSoftware;
                Session[Page.User.Identity.Name + "_ts_packages"] = _currentItems;
            }
                 
            // Linked packages are removed again on every bind, so a package just added disappears
            // at once. For example, with cache {P2, P3} and P2 newly linked, the grid shows only
            // P3.
            if (Session[Page.User.Identity.Name + "_ts_packages"] != null) _currentItems = (((List<ListPackage>)Session[Page.User.Identity.Name + "_ts_packages"]).Where(s => LinkedSoftware.All(linkedSoftware => linkedSoftware.PackageID != s.PackageID))).ToList();
            if (_currentItems != null) RadGridSourcePackages.DataSource = _currentItems;
            
        }

        // also check for the program
        private bool ExistSoftwareInList(IList<CustomPackage> soft, string packageId, string program)
        {
            // Both program and PackageID must match, compared without case; the first match ends
            // the loop.
            foreach (CustomPackage tmp in soft)
            {
                if (tmp.Program.ToLower() == program.ToLower())
                {
                    if (tmp.PackageID.ToLower() == packageId.ToLower())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool ExistMedatadaForNewPackages(IList<CustomPackage> newPackages)
        {
            // Returns true as soon as one package has metadata. An empty list gives false.
            foreach (CustomPackage tmp in newPackages)
            {
                if (SoftwareToMetadata.HasSoftwareMetadata(tmp.PackageID))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends a package to the end of LinkedSoftware. A missing ViewState entry is treated as
        /// an expired session, and the lists are reloaded instead.
        /// </summary>
        private void AddPackage(string packageId, string program)
        {
            try
            {
                if (ViewState["LinkedSoftware"] != null)
                {
                    Logging.AddNew(LogType.TaskSequence, "About to add the package with PackageID " + packageId + ", program " + program + " to the linked software list.", LogLevel.Debug);
                    // Uses the list already fetched in this request if there is one; otherwise it
                    // fetches all task-sequence software again. An unknown PackageID adds nothing.
                    SoftwareItem package = (allPortalSoftware ?? Software.GetAllTaskSequenceSoftwareItems(SoftwareItem.Field.Name).ToList()).Where(x => x.PackageId == packageId).FirstOrDefault();
                    if (package != null)
                    {
                        // Duplicates are checked by PackageID only, so the same package with a
                        // different program is not added.
                        if (!LinkedSoftware.Any(x => x.PackageID == packageId))
                        {
                            // The new step goes last; with three steps it gets Sequence "4".
                            // TypeName depends on PackageTypeId 6000. StepProperties stays null,
                            // so RadBtnSave_Click picks the ObjectClass from PackageType.
                            CustomPackage newPackage = new CustomPackage(packageId, package.Name, program, package, (LinkedSoftware.Count + 1).ToString(), (package.PackageTypeId == 6000) ? "InstallApplication" : "InstallSoftware", null);
                            Logging.AddNew(LogType.TaskSequence, "Adding package " + newPackage.Name + " " + newPackage.Program + " to the linked software list.", LogLevel.Debug);
                            Logging.Trace(LogLevel.Debug, "Adding package " + newPackage.Name + " " + newPackage.Program + " to the linked software list.");
                            LinkedSoftware.Add(newPackage);
                        }
                    }
                }
                else
                {
                    RebindLists();
                    gui.ShowNotification("Your session has timed out. Reloading the lists.", RadAlertIconType.Warning, Page);
                }
            }
            catch(Exception ex)
            {
                // Failures are only logged; the user gets no notification, and the grids are still
                // rebound by the caller.
                Logging.AddNew(LogType.TaskSequence, "TS_Manage: Error in AddPackage: " + ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Removes at most one step, the first that matches, and then renumbers the rest.
        /// </summary>
        private void RemoveTSEntry(string entryName, string program, string sequenceNumber)
        {
            try
            {
                if (ViewState["LinkedSoftware"] != null)
                {
                    Logging.AddNew(LogType.TaskSequence, "About to remove the entry '" + entryName + "', program " + program + " from the linked list.", LogLevel.Debug);

                    // An empty name cell comes back from the grid as the text "&nbsp;", so such
                    // steps are found by their sequence number instead.
                    if (entryName == "&nbsp;")
                    {

                        CustomPackage itemToRemove = LinkedSoftware.Where(x => x.Sequence == sequenceNumber).FirstOrDefault();
                        Logging.AddNew(LogType.TaskSequence, "Removing TS entry " + itemToRemove.Name + " from the linked software list.", LogLevel.Debug);
                        Logging.Trace(LogLevel.Debug, "Removing TS entry " + itemToRemove.Name + " from the linked software list.");
                        LinkedSoftware.Remove(itemToRemove);
                    }
                    else
                    {
                        // With a real program, both name and program must match. Without one, the
                        // first step with that name is removed.
                        if (program != string.Empty && program != "&nbsp;")
                        {
                            if (LinkedSoftware.Any(x => x.Name == entryName && x.Program == program))
                            {
                                CustomPackage itemToRemove = LinkedSoftware.Where(x => x.Name == entryName && x.Program == program).FirstOrDefault();
                                Logging.AddNew(LogType.TaskSequence, "Removing TS entry " + itemToRemove.Name + " " + itemToRemove.Program + " from the linked software list.", LogLevel.Debug);
                                Logging.Trace(LogLevel.Debug, "Removing TS entry " + itemToRemove.Name + " " + itemToRemove.Program + " from the linked software list.");
                                LinkedSoftware.Remove(itemToRemove);
                            }
                        }
                        else
                        {
                            if (LinkedSoftware.Any(x => x.Name == entryName))
                            {
                                CustomPackage itemToRemove = LinkedSoftware.Where(x => x.Name == entryName).FirstOrDefault();
                                Logging.AddNew(LogType.TaskSequence, "Removing TS entry " + itemToRemove.Name + " from the linked software list.", LogLevel.Debug);
                                Logging.Trace(LogLevel.Debug, "Removing TS entry " + itemToRemove.Name + " from the linked software list.");
                                LinkedSoftware.Remove(itemToRemove);
                            }
                        }
                    }

                    // adjust the sequence numbers
                    int sequence = 0;
                    // Renumbers from 1 in list order. Removing "2" from 1, 2, 3 leaves the former
                    // 3 as "2".
                    foreach (CustomPackage package in LinkedSoftware)
                    {
                        sequence++;
                        package.Sequence = sequence.ToString();
                    }
                }
                else
                {
                    RebindLists();
                    gui.ShowNotification("Your session has timed out. Reloading the lists.", RadAlertIconType.Warning, Page);
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.TaskSequence, "TS_Manage: Error in removePackage: " + ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// With no list in ViewState, the steps are read again from the sequence. Otherwise
        /// clearing DataSource makes Rebind raise NeedDataSource, which re-filters the source list
        /// against the current links.
        /// </summary>
        private void RebindLists()
        {
            if (ViewState["LinkedSoftware"] == null)
            {
                PopulateTSList();
                RadGridSourcePackages.Rebind();
            }
            else
            {
                RadGridSourcePackages.DataSource = null;
                RadGridSourcePackages.Rebind();
            }
            grdPendingOrders.Rebind();
           
        }

        /// <summary>
        /// In read-only mode the dialog closes without saving. Otherwise every step in
        /// LinkedSoftware, hidden rows included, is written in list order.
        /// </summary>
        protected void RadBtnSave_Click(object sender, EventArgs e)
        {
            try
            {
                if (ViewState["LinkedSoftware"] != null)
                {
                    if (readonlyState)
                    {
                        GUI.CloseRadWindow(Page);
                        return;
                    }

                    Dictionary<SoftwareItem, string> newPackages = new Dictionary<SoftwareItem, string>();
                    List<GarneRel.Core.TaskSequence.PortalTSStepProperties> prop = new List<GarneRel.Core.TaskSequence.PortalTSStepProperties>();

                    foreach (CustomPackage package in LinkedSoftware)
                    {
                        GarneRel.Core.TaskSequence.PortalTSStepProperties taskSequenceEntry = new GarneRel.Core.TaskSequence.PortalTSStepProperties();
                        taskSequenceEntry.Name = package.Name;
                        // Steps read from the sequence keep their ObjectClass. Steps added here
                        // get the install-application class when PackageType is "Application", and
                        // the install-software class otherwise.
                        if (package.StepProperties != null)
                        {
                            taskSequenceEntry.ObjectClass = package.StepProperties.ObjectClass;
                        }
                        else
                        {
                            if (package.PackageType == "Application")
                            {
                                taskSequenceEntry.ObjectClass = "SMS_TaskSequence_InstallApplicationAction";
                            }
                            else
                            {
                                taskSequenceEntry.ObjectClass = "SMS_TaskSequence_InstallSoftwareAction";
                            }
                        }
                        // SoftwareItem and Deployment are set only when the step has a package, so
                        // the other steps carry just their name and class.
                        if (package.Package != null)
                        {
                            taskSequenceEntry.SoftwareItem = package.Package;
                            taskSequenceEntry.Deployment = package.Program;
                        }
                        prop.Add(taskSequenceEntry);

                    }

                    Logging.AddNew(LogType.TaskSequence, "Saving TaskSequence '" + TSName + "'", LogLevel.Debug);

                    // The first failure is logged as a warning and the save is tried once more on
                    // a new TaskSequence instance. After a second failure a notification is shown,
                    // and the dialog close below still runs.
                    try
                    {
                        taskSequence = new GarneRel.Core.TaskSequence();
                        taskSequence.AddTaskSequenceSoftwareItem(_currentSWItem.PackageId, prop);
                    }
                    catch (Exception ex1)
                    {
                        Logging.AddNew(LogType.TaskSequence, "Saving TaskSequence '" + TSName + "' failed once, retrying. Error was '" + ex1.Message + "'", LogLevel.Warning);
                        try
                        {
                            taskSequence = new GarneRel.Core.TaskSequence();
                            taskSequence.AddTaskSequenceSoftwareItem(_currentSWItem.PackageId, prop);
                        }
                        catch (Exception ex)
                        {
                            Logging.AddNew(LogType.TaskSequence, "Saving TaskSequence '" + TSName + "' failed twice, giving up. Error was '" + ex.Message + "'", LogLevel.Warning);
                            gui.ShowNotification("There was an error saving the Task Sequence. Please close the wizard and retry the edit.", RadAlertIconType.Error, Page);
                        }
                    }

                    GUI.CloseRadWindow(Page);
                }
                else
                {
                    RebindLists();
                    gui.ShowNotification("Your session has timed out. Reloading the lists.", RadAlertIconType.Warning, Page);
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.TaskSequence, "Failed to update TaskSequence! " + ex.Message, LogLevel.Error);
                gui.ShowNotification("Failed to update TaskSequence! " + ex.Message, RadAlertIconType.Error, Page);
            }
        }

        protected void RadBtnSaveWithMetadata_Click(object sender, EventArgs e)
        {
        }

        #region grid binding events
        /// <summary>
        /// For each source row, fills the program choices of the Action cell's RadButton as a
        /// "|"-separated string in its Value.
        /// </summary>
        protected void RadGridPackages_i(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridGroupHeaderItem)
            {
                GridGroupHeaderItem item = (GridGroupHeaderItem)e.Item;
                DataRowView groupDataRow = (DataRowView)e.Item.DataItem;
                item.DataCell.Text = groupDataRow["Name"].ToString();
            }
            else if (e.Item is GridDataItem)
            {
                GridDataItem dataItem = e.Item as GridDataItem;
                RadButton list = dataItem["Action"].Controls[1] as RadButton;

                if (list != null)
                {
                    // Packages default to "Install|Uninstall". For "Application" rows the list is
                    // rebuilt from the global programs whose PkgID equals the row's PackageID.
                    // Rows "A" and "B" give "A|B", and no rows give an empty string.
                    string programs = "Install|Uninstall";
                    if (dataItem["PackageType"].Text == "Application")
                    {
                        programs = string.Empty;
                        var results = from rows in GlobalSettings.GlobalPrograms().AsEnumerable()
                                      where rows.Field<string>("PkgID") == dataItem["PackageID"].Text
                                      select rows;

                        foreach (DataRow dr in results)
                        {
                            if (programs == string.Empty)
                            {
                                programs = dr.Field<string>("Name");
                            }
                            else
                            {
                                programs = programs + "|" + dr.Field<string>("Name");
                            }
                        }
                    }

                    list.Value = programs;
                }
            }
        }

        /// <summary>
        /// Group header rows show the grouped Name value.
        /// </summary>
        protected void RadGridRolePackages_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridGroupHeaderItem)
            {
                GridGroupHeaderItem item = (GridGroupHeaderItem)e.Item;
                DataRowView groupDataRow = (DataRowView)e.Item.DataItem;
                item.DataCell.Text = groupDataRow["Name"].ToString();
            }
        }

        /// <summary>
        /// Writes every metadata variable of every computer and package cached in the user's
        /// session. It returns false at the first variable that fails to save. It also returns
        /// false on any exception, including a missing session entry, which makes the foreach
        /// throw.
        /// </summary>
        private bool SaveAllMetadata()
        {
            try
            {
                List<GarneRel.Core.DAL.MetaData.ComputerPackageMetadata> computerPackagesMetadata = (List<GarneRel.Core.DAL.MetaData.ComputerPackageMetadata>)HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"];
                foreach (GarneRel.Core.DAL.MetaData.ComputerPackageMetadata computer in computerPackagesMetadata)
                {
                    foreach (GarneRel.Core.DAL.MetaData.ComputerPackageMetadata.Package package in computer.packageList)
                    {
                        List<GarneRel.Core.DAL.MetaData.ListEntry> listEntries = GarneRel.Core.DAL.MetaData.ComputerPackageMetadata.GetMedatadaList(computerPackagesMetadata, computer.computerId, package.PackageId);
                        foreach (GarneRel.Core.DAL.MetaData.ListEntry variable in listEntries)
                        {
                            Logging.Trace(LogLevel.Debug, "Saving package variables " + variable.Variable + " = " + variable.Value + " to computer having id " + computer.computerId + " on siteserver " + computer.siteServer);
                            if (!SaveMetadataToComputer(variable, computer.computerId, computer.siteCode, computer.siteServer))
                                return false;
                        }
                    }
                }
                Logging.Trace(LogLevel.Debug, "All package variables saved.");
                return true;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.TaskSequence, "TS_Manage: Error in SaveAllMetadata: " + ex.Message, LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Adds one variable to one computer on the given site. The result is true only when
        /// AddVariable does not throw.
        /// </summary>
        private bool SaveMetadataToComputer(GarneRel.Core.DAL.MetaData.ListEntry tmpMetadataItem, int computerId, string siteCode, string siteServer)
        {
            try
            {
                ComputerVariable cVar = new ComputerVariable();
                cVar.AddVariable(computerId, siteCode, siteServer, tmpMetadataItem.Variable, tmpMetadataItem.Value);

                return true;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.TaskSequence, "TS_Manage: SaveMetadataToComputer: " + ex.Message, LogLevel.Error);
                return false;
            }
        }

        // used when ordering the packages
        protected void grdPendingOrders_RowDrop(object sender, GridDragDropEventArgs e)
        {
            if (readonlyState)
            {
                gui.ShowNotification("Sorry, you do not have permissions to execute this action", RadAlertIconType.Information, Page);
                return;
            }

            if (string.IsNullOrEmpty(e.HtmlElement))
            {
                if (e.DraggedItems[0].OwnerGridID == grdPendingOrders.ClientID)
                {
                    if (e.DestDataItem != null && e.DestDataItem.OwnerGridID == grdPendingOrders.ClientID)
                    {

                        Logging.Trace(LogLevel.Debug, "Reordering rows upon DragnDrop action.");
                        IList<CustomPackage> _gridLinkedSoftware = LinkedSoftware;
                        // The target step is found by its displayed name, so with duplicate names
                        // the first one is used.
                        CustomPackage order = (GetOrder(_gridLinkedSoftware, ((GridEditableItem)e.DestDataItem)["name"].Text));

                        int currPos = _gridLinkedSoftware.IndexOf(order);

                        // Adjusts for the gap left when the dragged row is removed first. With
                        // A,B,C,D, dropping A above C gives position 2-1=1, so A is inserted after
                        // B: B,A,C,D. Dropping D below A gives 0+1=1: A,D,B,C.
                        if ((e.DropPosition == GridItemDropPosition.Above) && (e.DestDataItem.ItemIndex > e.DraggedItems[0].ItemIndex))
                        {
                            currPos--;
                        }

                        if ((e.DropPosition == GridItemDropPosition.Below) && (e.DestDataItem.ItemIndex < e.DraggedItems[0].ItemIndex))
                        {
                            currPos++;
                        }

                        //Move multiple selected items
                        IList<CustomPackage> selected = new List<CustomPackage>();
                        foreach (GridDataItem i in e.DestinationGrid.SelectedItems)
                        {
                            CustomPackage linkedPackage = GetOrder(_gridLinkedSoftware, ((GridEditableItem)i)["Name"].Text);
                            if (linkedPackage != null) selected.Add(linkedPackage);
                        }
                        // Inserting the reversed selection one by one at the same index leaves the
                        // selected steps in their original relative order.
                        selected = selected.Reverse().ToList();

                        foreach (CustomPackage item in selected)
                        {
                            _gridLinkedSoftware.Remove(item);
                            _gridLinkedSoftware.Insert(currPos, item);
                        }

                        // update sequence
                        for (int i = 0; i < _gridLinkedSoftware.Count; i++)
                        {
                            _gridLinkedSoftware[i].Sequence = (i + 1).ToString();
                        }

                        ViewState["LinkedSoftware"] = _gridLinkedSoftware;
                        LinkedSoftware = _gridLinkedSoftware;

                        grdPendingOrders.DataSource = null;
                        grdPendingOrders.Rebind();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first step whose Name equals the text exactly, or null when none does.
        /// </summary>
        private static CustomPackage GetOrder(IEnumerable<CustomPackage> ordersToSearchIn, string name)
        {
            foreach (CustomPackage tmpItem in ordersToSearchIn)
            {
                if (tmpItem.Name == name)
                {
                    return tmpItem;
                }
            }
            return null;
        }
        #endregion


        private DataTable GetLinkedComputers()
        {
            DataTable dt = new DataTable();
            return dt;
        }

        // buttons used to order packages
        protected void BtnMoveUp_Click(object sender, EventArgs e)
        {
            // Moves the selected steps one place up. SelectedItems[0] gives the anchor row, and
            // the steps are inserted just before it.
            GridItemCollection selectedTmp = grdPendingOrders.SelectedItems;
            IList<CustomPackage> gridLinkedSoftware = LinkedSoftware;

            // Execute the move up operation.
            Logging.Trace(LogLevel.Debug, "Reordering rows upon button up action.");
            int SwapItemIndex = -1;

            try
            {
                // With nothing selected the indexer throws. The warning is shown and SwapItemIndex
                // stays -1, so nothing moves. The first row selected also gives -1.
                SwapItemIndex = selectedTmp[0].ItemIndex - 1;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                gui.ShowNotification("Select an item to move! ", RadAlertIconType.Warning, this);
            }

            if (SwapItemIndex >= 0)
            {
                IList<CustomPackage> selected = new List<CustomPackage>();
                foreach (GridDataItem i in selectedTmp)
                {
                    CustomPackage linkedPackage = GetOrder(gridLinkedSoftware, ((GridEditableItem)i)["name"].Text);
                    if (linkedPackage != null) selected.Add(linkedPackage);
                }
                selected = selected.Reverse().ToList();

                // With A,B,C and C selected, SwapItemIndex is 1; removing C and inserting at 1
                // gives A,C,B.
                foreach (CustomPackage item in selected)
                {
                    gridLinkedSoftware.Remove(item);
                    gridLinkedSoftware.Insert(SwapItemIndex, item);
                }

                // update sequence
                for (int i = 0; i < gridLinkedSoftware.Count; i++)
                {
                    gridLinkedSoftware[i].Sequence = (i + 1).ToString();
                }

                ViewState["LinkedSoftware"] = gridLinkedSoftware;
                LinkedSoftware = gridLinkedSoftware;

                grdPendingOrders.DataSource = null;
                grdPendingOrders.Rebind();
            }
        }

        /// <summary>
        /// Moves the selected steps one place down. The target index is one past the last selected
        /// row, and it must stay within the grid's item count.
        /// </summary>
        protected void BtnDown_Click(object sender, EventArgs e)
        {
            GridItemCollection selectedTmp = grdPendingOrders.SelectedItems;
            IList<CustomPackage> gridLinkedSoftware = LinkedSoftware;

            // Execute the move down operation.
            Logging.Trace(LogLevel.Debug, "Reordering rows upon button down action.");
            int swapItemIndex = -1;

            foreach (GridDataItem item in selectedTmp)
            {
                // Only the last selected row sets the index. With A,B,C and A selected, the index
                // is 1; removing A and inserting at 1 gives B,A,C.
                swapItemIndex = item.ItemIndex + 1;
            }
            // No selection leaves -1, and selecting the last row gives an index past the end; both
            // cases show a warning instead of moving.
            if (swapItemIndex <= grdPendingOrders.Items.Count - 1 && swapItemIndex != -1)
            {
                IList<CustomPackage> selected = new List<CustomPackage>();
                foreach (GridDataItem i in selectedTmp)
                {
                    CustomPackage linkedPackage = GetOrder(gridLinkedSoftware, ((GridEditableItem)i)["name"].Text);
                    if (linkedPackage != null) selected.Add(linkedPackage);
                }
                foreach (CustomPackage item in selected)
                {
                    gridLinkedSoftware.Remove(item);
                    gridLinkedSoftware.Insert(swapItemIndex, item);
                }
                
                // update sequence
                for (int i = 0; i < gridLinkedSoftware.Count; i++)
                {
                    gridLinkedSoftware[i].Sequence = (i + 1).ToString();
                }

                ViewState["LinkedSoftware"] = gridLinkedSoftware;
                LinkedSoftware = gridLinkedSoftware;

                grdPendingOrders.DataSource = null;
                grdPendingOrders.Rebind();
            }
            else
            {
                gui.ShowNotification("Select an item to move!", RadAlertIconType.Warning, this);
            }
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }

        /// <summary>
        /// Narrows the expand column of the source grid to 10 pixels.
        /// </summary>
        protected void RadGridSourcePackages_PreRender(object sender, EventArgs e)
        {
            foreach (GridColumn column in RadGridSourcePackages.MasterTableView.RenderColumns)
            {
                if (column.ColumnType == "GridExpandColumn")
                {
                    column.HeaderStyle.Width = Unit.Pixel(10);
                }
            }
        }

        /// <summary>
        /// Only steps whose TypeName is "InstallApplication" or "InstallSoftware" are displayed.
        /// Other steps stay in LinkedSoftware, keep their place in the order, and are still written
        /// on save.
        /// </summary>
        protected void grdPendingOrders_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem dataItem = e.Item as GridDataItem;
                string packageType = dataItem["TypeName"].Text;
                switch (packageType)
                {
                    case "InstallApplication":
                    case "InstallSoftware":
                        e.Item.Display = true;
                        break;

                    default:
                        e.Item.Display = false;
                        break;
                }
            }
        }
    }
}
