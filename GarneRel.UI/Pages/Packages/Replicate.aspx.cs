/*
 * Dialog for picking software packages and distribution targets, then starting a background add,
 * refresh or remove of content on them. RadGrid1 gets its rows from a per-user cache entry,
 * "SoftwareView", which NeedDataSource builds once from the portal software list filtered by the
 * user's rights. Package checks must survive paging, so they live as PackageID strings in
 * Session["PackagesSelected"]. CaptureSelectedPackages copies the visible checkboxes into that
 * list on page changes, on select-all and before replicating, and RadGrid1_ItemCreated checks rows
 * again from it. ReplicatePackage turns off paging so every row is reachable, builds package and
 * target tables, and hands them to a ReplicatePackageThread on a background thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using GarneRel.Core.Threads;
using GarneRel.UI.Controls;
using Telerik.Web.UI;
using GarneRel.Core.Data;
using GarneRel.Core.UI;

namespace GarneRel.UI.Pages.Packages
{
    using Query = GarneRel.ConfigMgr.Query;
    public partial class Replicate : BaseDialog
    {
        private static DataTable _dtApplications;
        /// <summary>
        /// Per-request list filled only when the user's cache entry is missing; after that the grid
        /// reads the cached copy.
        /// </summary>
        IList<SoftwareItem> allowedSoftware;

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    LoadData();
                }
                else
                {
                    // Postbacks raised by client script are recognised from the raw form fields
                    // rather than from a server control event.
                    string eventTarget = System.Web.HttpContext.Current.Request["__EVENTTARGET"];
                    string eventArgument = System.Web.HttpContext.Current.Request["__EVENTARGUMENT"];
                    // Check for RadMenu Event.
                    if (!string.IsNullOrEmpty(eventTarget))
                    {
                        // The menu value is whatever follows the first underscore, so a target of
                        // "$$RadMenuReplicate_dp" gives "dp", and an argument of exactly "true"
                        // sets allowed.
                        if (eventTarget.StartsWith("$$RadMenuReplicate_"))
                            RadMenuReplicate_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1),
                                                    (eventArgument == "true"));
                    }
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, RadAlertIconType.Error, Page);
            }
        }

        #region Load Data
        private void LoadData()
        {
            Session["Category"] = "Packages";
            // These values, "add", "refresh" and "remove", reach the replication thread through
            // SelectedValue.
            RadComboBoxReplicateType.Items.Add(new RadComboBoxItem("Add selected software if missing", "add"));
            RadComboBoxReplicateType.Items.Add(new RadComboBoxItem("Refresh selected software if exists", "refresh"));
            RadComboBoxReplicateType.Items.Add(new RadComboBoxItem("Remove selected software if exists", "remove"));

            RadComboBoxDistGroups.DataSource = Query.GetGroups(true);
            RadComboBoxDistGroups.DataBind();
            // The empty-valued "-Select-" entry is inserted and selected only when groups exist;
            // with no groups SelectedItem may be null and the group check below is skipped.
            if (RadComboBoxDistGroups.Items.Count > 0)
            {
                RadComboBoxDistGroups.Items.Insert(0, new RadComboBoxItem("-Select-", ""));
                RadComboBoxDistGroups.Items[0].Selected = true;
            }
            // The distribution point grid must be bound before CheckDistGroups, because that
            // method walks its rows.
            LoadDistributionPoints(false);

            if (RadComboBoxDistGroups.SelectedItem != null)
                CheckDistGroups(RadComboBoxDistGroups.SelectedItem.Text);
        }
        private void LoadDistributionPoints(bool includePXEServers)
        {
            DataView dt = null;
            if (includePXEServers)
                dt = Query.GetInformationPXE();
            else
                dt = Query.GetInformation();

            RadGridDistributionPoints.DataSource = dt;
            RadGridDistributionPoints.DataBind();
        }
        protected void RadGrid1_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            // The filtered list is built only when the user has no cached entry, so permission or
            // ownership changes show up only once that entry is gone.
            if (GarneRel.Core.Caching.GetCustom("SoftwareView", Page.User.Identity.Name) == null)
            {
                if (allowedSoftware == null)
                    allowedSoftware = new List<SoftwareItem>();

                var _psitemsBlocking = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name);
                SystemClassItem sc = SystemClass.GetItem("packages");
                // A user who is system admin or has view or manage rights on the "packages" class
                // sees everything; other users see only items they own (compared
                // case-insensitively) or whose PackageId appears among the values of UserPackages.
                bool showAll = (IsSystemAdmin || HasClassPermission(sc.Id, Security.PermissionType.view) || HasClassPermission(sc.Id, Security.PermissionType.manage));
                foreach (SoftwareItem i in _psitemsBlocking)
                {
                    if (showAll || (i.Owner.ToLower() == Page.User.Identity.Name.ToLower()) || GlobalSettings.UserPackages().ContainsValue(i.PackageId))
                        allowedSoftware.Add(i);
                }
                GarneRel.Core.Caching.AddCustom("SoftwareView", Page.User.Identity.Name, allowedSoftware);

            }

            RadGrid1.DataSource = GarneRel.Core.Caching.GetCustom("SoftwareView", Page.User.Identity.Name);
        }

        #endregion

        #region Grid Table RadGrid1
        protected void RadGrid1_ItemCommand(object source, GridCommandEventArgs e)
        {
            var item = e.Item as GridDataItem;
            string packageType = string.Empty;

            switch (e.CommandName)
            {
                case "Page":
                    // Saves the checks on the current page into session before the grid moves to
                    // another page and drops those rows.
                    CaptureSelectedPackages();
                    break;

                case "Filter":
                    var filterItem = (Pair)e.CommandArgument;
                    // For a "NoFilter" command on a column with no filter icon, the function
                    // becomes "Contains" for string columns and "Equals" for others, so text typed
                    // there still filters. For example, a column with DataTypeName "System.String"
                    // gets "Contains".
                    if (filterItem.First.ToString() == "NoFilter")
                    {
                        var column = ((RadGrid)source).MasterTableView.Columns.FindByUniqueNameSafe(filterItem.Second.ToString());

                        if (column != null && !column.ShowFilterIcon)
                        {
                            switch (column.DataTypeName)
                            {
                                case "System.String":
                                    filterItem.First = "Contains";
                                    break;
                                default:
                                    filterItem.First = "Equals";
                                    break;
                            }
                        }
                    }
                    break;
                case "RebindGrid":
                    this.RadGrid1.Rebind();
                    break;

                case "DP":
                    // Grid handling is cancelled, and a startup script calls showRadDPManage once
                    // the client application has loaded.
                    e.Canceled = true;
                    var scriptStartUp =
                        "<script language='javascript' type='text/javascript'>Sys.Application.add_load(showRadDPManage);</script>";
                    ClientScript.RegisterStartupScript(GetType(), "showRadDPManage", scriptStartUp);
                    break;
            }
        }
        private DataTable GetApplications()
        {
            var allowed = IsSystemAdmin;
            var isAppManager = HasClassPermission(Security.PermissionType.view);
            var _psitems = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name);
            int dpCount = Query.GetDistributionPoints().Rows.Count;
            _dtApplications = Query.GetPackagesAndDistributionPointCount();
            _dtApplications.Columns.Add("DPCountFormatted");
            _dtApplications.Columns.Add("ID", typeof(int));

            foreach (DataRow r in _dtApplications.Rows)
            {
                bool packageAllowed = false;

                foreach (SoftwareItem item in _psitems)
                {
                    if ((allowed || isAppManager || item.Owner.ToLower() == Page.User.Identity.Name.ToLower()) || GlobalSettings.UserPackages().ContainsValue(item.PackageId))
                    {
                        if (item.PackageId.ToLower() == r["PackageID"].ToString().ToLower())
                        {
                            r["ID"] = item.Id;

                            if (item.PackageTypeId == (int)Software.SoftwareType.Packages || item.PackageTypeId == (int)Software.SoftwareType.AppV)
                                packageAllowed = true;
                            break;
                        }
                    }
                }

                if (!packageAllowed)
                {
                    r.Delete();
                }
            }

            _dtApplications.AcceptChanges();

            return _dtApplications;
        }
        #endregion

        #region Software
        protected void RadComboBoxDistGroups_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            CheckDistGroups(e.Text);
        }
        private void CaptureSelectedPackages()
        {

            // Holds only PackageID strings; rows missing from RadGrid1.Items, such as those on
            // other pages, keep whatever state they already had in the list.
            var packagesSelected = Session["PackagesSelected"] as List<string>;
            if (packagesSelected == null)
            {
                packagesSelected = new List<string>();
            }
            foreach (GridDataItem row in RadGrid1.Items)
            {
                var clientCheckColumn = (CheckBox)row["ClientCheckColumn"].Controls[0];
                // An unchecked row is removed and a checked row is added once. For example, with
                // ["A","B"] stored and a page showing A unchecked and C checked, the result is
                // ["B","C"].
                if (!clientCheckColumn.Checked)
                {
                    if (packagesSelected.Contains(row["PackageID"].Text))
                    {
                        packagesSelected.Remove(row["PackageID"].Text);
                    }
                }
                if (clientCheckColumn != null && clientCheckColumn.Checked && (!packagesSelected.Contains(row["PackageID"].Text)))
                {
                    packagesSelected.Add(row["PackageID"].Text);
                }
            }
            Session["PackagesSelected"] = packagesSelected;
        }
        private void CheckDistGroups(string groupName)
        {
            try
            {
                // Every distribution point checkbox is cleared first, then one is checked when its
                // DistributionShare text equals the share derived from a group member's NALPath,
                // so the grid ends up showing exactly that group's members.
                DataTable dt = Query.GetDistributionPoints(groupName);

                foreach (GridDataItem item in RadGridDistributionPoints.Items)
                {
                    // Controls[1] depends on the template layout of the DistributionPointCheck
                    // column; ReplicatePackage reads the checkbox at the same index.
                    var check = item["DistributionPointCheck"].Controls[1] as CheckBox;
                    check.Checked = false;

                    foreach (DataRow row in dt.Rows)
                    {
                        if (item["DistributionShare"].Text == Query.NALPathToDistributionShare(row["NALPath"].ToString()))
                            check.Checked = true;
                    }
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, RadAlertIconType.Error, Page);
            }
        }
        private void ReplicatePackage()
        {
            try
            {
                // The order matters: capture the current page's checks, then rebind without paging
                // so RadGrid1.Items holds every row and rows on any page can be matched against
                // the selection.
                CaptureSelectedPackages();

                List<string> packagesSelected = Session["PackagesSelected"] as List<string>;

                RadGrid1.MasterTableView.AllowPaging = false;

                RadGrid1.MasterTableView.Rebind();

                if (packagesSelected.Count == 0)
                {
                    gui.ShowNotification("You have to select at least one software item in order to distribute content.", RadAlertIconType.Warning, Page);
                    return;
                }

                bool dpSelected = false;

                foreach (GridDataItem item in RadGridDistributionPoints.Items)
                {
                    var check = item["DistributionPointCheck"].Controls[1] as CheckBox;

                    if (check.Checked)
                    {
                        dpSelected = true;
                        break;
                    }
                }

                // Groups are counted from the combo's checked items, which is separate from the
                // selected item used by CheckDistGroups.
                bool dpGroupSelected = (RadComboBoxDistGroups.CheckedItems.Count > 0);

                if (!dpSelected && !dpGroupSelected)
                {
                    gui.ShowNotification("You have to check at least one Distribution Point or Distribution Point Group in order to remove the content.", RadAlertIconType.Warning, Page);
                    return;
                }

                DataTable dtPackages = new DataTable();
                dtPackages.Columns.Add("PackageID");
                dtPackages.Columns.Add("PackageName");

                DataTable dtDP = new DataTable();
                dtDP.Columns.Add("Checked", typeof(bool));
                dtDP.Columns.Add("DistributionShare");
                dtDP.Columns.Add("NalPath");
                dtDP.Columns.Add("RoleName");
                dtDP.Columns.Add("ResourceType");
                dtDP.Columns.Add("ServerName");
                dtDP.Columns.Add("SiteCode");
                dtDP.Columns.Add("IsGroup", typeof(bool));
                dtDP.Columns.Add("GroupName");

                foreach (GridDataItem row in RadGrid1.Items)
                {
                    if (packagesSelected.Contains(row["PackageID"].Text))
                    {
                        DataRow newRow = dtPackages.NewRow();
                        newRow["PackageID"] = row["PackageID"].Text;
                        // The display name joins four grid columns with single spaces, for example
                        // "Maker App 2.0 EN".
                        newRow["PackageName"] = row["Manufacturer"].Text + " " + row["Name"].Text + " " + row["Version"].Text + " " + row["Language"].Text;

                        dtPackages.Rows.Add(newRow);
                    }

                }

                foreach (GridDataItem item in RadGridDistributionPoints.Items)
                {
                    var check = item["DistributionPointCheck"].Controls[1] as CheckBox;

                    if (check.Checked)
                    {
                        DataRow row = dtDP.NewRow();
                        row["Checked"] = check.Checked;
                        row["DistributionShare"] = item["DistributionShare"].Text;
                        row["NalPath"] = item["NalPath"].Text;
                        row["RoleName"] = item["RoleName"].Text;
                        row["ResourceType"] = item["ResourceType"].Text;
                        row["ServerName"] = item["ServerName"].Text;
                        row["SiteCode"] = item["SiteCode"].Text;
                        // Single distribution points carry their grid values with IsGroup false
                        // and no GroupName; group rows below set only Checked, IsGroup and
                        // GroupName, leaving the other columns empty.
                        row["IsGroup"] = false;

                        dtDP.Rows.Add(row);
                    }
                }

                foreach (RadComboBoxItem item in RadComboBoxDistGroups.CheckedItems)
                {
                    DataRow row = dtDP.NewRow();
                    row["Checked"] = true;
                    row["IsGroup"] = true;
                    row["GroupName"] = item.Text;

                    dtDP.Rows.Add(row);
                }

                // The thread gets both tables and the mode value chosen in the replicate type
                // combo.
                ReplicatePackageThread replicatePackageThread = new ReplicatePackageThread(dtPackages, dtDP, RadComboBoxReplicateType.SelectedValue);
                replicatePackageThread.logUserName = Page.User.Identity.Name;
                System.Threading.Thread workerThread = new System.Threading.Thread(new System.Threading.ThreadStart(replicatePackageThread.Replicate));
                workerThread.Priority = System.Threading.ThreadPriority.AboveNormal;
                // The name joins "ReplicatePackage", the user, a new GUID, "Portal" and "false"
                // with pipes; the GUID gives each run a distinct name.
                workerThread.Name = "ReplicatePackage|" + Page.User.Identity.Name + "|" +
                                    Guid.NewGuid().ToString() + "|Portal|false";
                // A background thread does not keep the process alive, and the request returns
                // without waiting for replication to finish.
                workerThread.IsBackground = true;
                workerThread.Start();

                // The selection is cleared before the rebinds, so no rows come back checked, and
                // paging is restored afterwards.
                Session["PackagesSelected"] = null;
                Session["AllSelected"] = null;
                RadGrid1.Rebind();
                RadGrid1.MasterTableView.AllowPaging = true;
                RadGrid1.MasterTableView.Rebind();

                string operationType = RadComboBoxReplicateType.Text;
                string operation = "";
                // The word in the message comes from the combo's display text, so "Refresh
                // selected software if exists" gives "refresh" and the "add" entry falls through
                // to "distribution".
                if (operationType.ToLower().Contains("refresh"))
                    operation = "refresh";
                else if (operationType.ToLower().Contains("remove"))
                    operation = "removal";
                else
                    operation = "distribution";

                gui.ShowNotification("Content " + operation + " is now running in the background. Please allow some time for the software items to be updated on the Distribution Points.", RadAlertIconType.Information, Page);
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, RadAlertIconType.Error, Page);
            }
        }
        #endregion
        #region Grid CheckBox
        protected void CheckAll_CheckChanged(object sender, EventArgs e)
        {
            // The header state goes into session first so PreRender and the code below can restore
            // it after rebinds recreate the header.
            Session["AllSelected"] = ((CheckBox)sender).Checked;

            // Paging is turned off so every row's checkbox can be set and captured, and then
            // turned back on with another rebind.
            RadGrid1.MasterTableView.AllowPaging = false;
            RadGrid1.MasterTableView.Rebind();

            foreach (GridDataItem row in RadGrid1.Items)
            {
                var clientCheckColumn = (CheckBox)row["ClientCheckColumn"].Controls[0];
                clientCheckColumn.Checked = ((CheckBox)sender).Checked;
            }

            CaptureSelectedPackages();

            RadGrid1.MasterTableView.AllowPaging = true;
            RadGrid1.MasterTableView.Rebind();

            if (Session["AllSelected"] != null)
            {
                foreach (GridItem item in
                    RadGrid1.MasterTableView.GetItems(GridItemType.Header))
                {
                    var headerItem = (GridHeaderItem)item;
                    var cb = (CheckBox)headerItem["ClientCheckColumn"].Controls[0];
                    cb.Checked = (bool)Session["AllSelected"];
                }
            }
        }
        protected void RadButtonReplicate_Click(object sender, EventArgs e)
        {
            ReplicatePackage();
        }
        protected void RadGrid1_ItemCreated(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                // A missing selection list is created and stored here, so later reads of the
                // session entry find a list.
                var packagesSelected = Session["PackagesSelected"] as List<string>;

                if (packagesSelected == null)
                {
                    packagesSelected = new List<string>();
                    Session["PackagesSelected"] = packagesSelected;
                }

                var item = e.Item as GridDataItem;
                if (item["PackageID"].Text != "")
                {
                    var cb = (CheckBox)item["ClientCheckColumn"].Controls[0];
                    // The key text is cut down to the bare ID by removing backslashes,
                    // "{PackageID:", quotes and "}", so {PackageID:"P1"} becomes P1 and can be
                    // matched against the stored strings.
                    cb.Checked = (packagesSelected.Contains(item.KeyValues.Replace("\\", "").Replace("{PackageID:", "").Replace("\"", "").Replace("}", "").Trim()));
                }
            }
        }
        protected void RadGrid1_PreRender(object sender, EventArgs e)
        {
            // Applied on every render while the select-all state is stored, because the header
            // checkbox is recreated whenever the grid rebinds.
            if (Session["AllSelected"] != null)
            {
                foreach (GridItem item in
                    RadGrid1.MasterTableView.GetItems(GridItemType.Header))
                {
                    var headerItem = (GridHeaderItem)item;
                    var cb = (CheckBox)headerItem["ClientCheckColumn"].Controls[0];
                    cb.Checked = (bool)Session["AllSelected"];
                }
            }
        }
        #endregion

        protected void RadMenuReplicate_Action(string menuValue, bool allowed)
        {
            int selectedIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);

            // The row is found by the package ID the client wrote into the hidden field, not by
            // the clicked row index.
            GridDataItem item = RadGrid1.MasterTableView.FindItemByKeyValue("PackageID", HiddenFieldPackageID.Value);

            switch (menuValue)
            {
                case "dp":
                    // The "dp" entry opens the distribution point status page for that package in
                    // an 800 by 500 window.
                    gui.OpenRadWindow("/pages/packages/DP_View.aspx?PackageID=" + item["PackageID"].Text, 800, 500, "Content Status", true, Page);
                    break;
            }
        }
    }
}
