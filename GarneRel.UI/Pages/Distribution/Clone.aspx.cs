/*
 * Lets the user copy one computer's software deployments to another. Two combo boxes load matching
 * computer names page by page, and picking a computer fills a grid with its deployments from
 * ConfigMgr.Query.GetSoftwareDeploymentsForMachine. A third grid holds the merged list to apply:
 * Append and Remove rebuild it from the grid's current rows, and choosing computers can reload it
 * from the source. Clone takes the destination out of its non-built-in collections, then starts a
 * background DistributePackageThread with the non-built-in rows of the merged list. The three
 * DataTable fields live for one request only, and each grid's NeedDataSource binds whichever table
 * a handler set before calling Rebind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Threading;
using Telerik.Web.UI;
using System.Drawing;

using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.Threads;


namespace GarneRel.UI.Pages.Distribution
{
    public partial class Clone : Core.UI.BaseDialog
    {
        /// <summary>
        /// Shared helper for every collection check and change on this page. IsBuiltIn decides
        /// which rows are greyed out and which are skipped when cloning.
        /// </summary>
        private Collection collection = new Collection();

        private string sourceComputer = string.Empty;
        private string targetComputer = string.Empty;
        
        /// <summary>
        /// Per-request tables read by the NeedDataSource handlers. Each stays null unless a handler
        /// in the same request assigns it before its grid rebinds.
        /// </summary>
        DataTable dtSourcePackages = null;
        DataTable dtTargetPackages = null;
        DataTable dtNewPackages = null;

        private List<ComputerItem> _portalComputers;
        /// <summary>
        /// Filtered, sorted computer list for the current ItemsRequested callback. It is rebuilt on
        /// each callback and indexed by the item offsets.
        /// </summary>
        private IList<ComputerItem> _currentPortalSourceComputerList;
        private IList<ComputerItem> _currentPortalDestinationComputerList;

        /// <summary>
        /// Page size for the combo boxes' on-demand loading: each ItemsRequested callback adds at
        /// most this many items.
        /// </summary>
        private const Int32 ItemsPerRequest = 20;


		/// <summary>
		/// When the query string has a name, the source combo is preset and the source grid filled.
		/// Setting Form.Action to the bare path drops the query string, so later postbacks arrive
		/// without a name and this block does not reset a source the user has since changed.
		/// </summary>
		protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["name"] != null)
            {
                RadComboBoxSource.Text = Request.QueryString["name"].ToString();
                Form.Action = Request.Url.AbsolutePath;

                PopulateRadGrid(RadComboBoxSource, RadGridSourcePackages);
            }
            
            if (!IsPostBack) LoadData();
        }


        /// <summary>
        /// First-request setup only: calls Core.Caching.RemoveCustom for the "CloneComputers" key
        /// of the current user, nulls _portalComputers and sets Session["Category"].
        /// </summary>
        private void LoadData()
        {
            //Clear cached data
            Core.Caching.RemoveCustom("CloneComputers", Page.User.Identity.Name);
            _portalComputers = null;

            Session["Category"] = "Distribution";
        }


        /// <summary>
        /// Loads the chosen computer's deployments into either the source or the destination table,
        /// choosing by comparing the combo's ClientID with the source combo's, then rebinds that
        /// grid.
        /// </summary>
        private void PopulateRadGrid(RadComboBox radComboBox, RadGrid radGrid)
        {
            string strSource = RadComboBoxSource.Text;
            string strTarget = RadComboBoxDestination.Text;

            if (radComboBox.ClientID == RadComboBoxSource.ClientID)
            {
                dtSourcePackages = CreateSoftwareDT(radComboBox.Text);
                RadGridSourcePackages.Rebind();
            }
            else
            {
                dtTargetPackages = CreateSoftwareDT(radComboBox.Text);
                RadGridDestinationPackages.Rebind();
            }

            // reload the new packages from the source computer when the source is cleared or both computers are chosen...
            if (strSource == "" || (strSource != "" && strTarget != ""))
            {
                // For example, choosing source PC1 with no destination leaves the merged grid
                // alone. Choosing destination PC2 afterwards resets the merged grid to PC1's
                // deployments, dropping any earlier appends and removals.
                dtNewPackages = CreateSoftwareDT(strSource);
                RadGridNewPackages.Rebind();
            }
        }


        #region Events

            /// <summary>
            /// Returns the ConfigMgr.Query result unchanged, with no filtering or sorting.
            /// </summary>
            private DataTable CreateSoftwareDT(string name)
            {
                string strName = name;

                // Get items from SCCM...
                DataTable dtReturn = ConfigMgr.Query.GetSoftwareDeploymentsForMachine(strName);

                return dtReturn;
            }
        
            /// <summary>
            /// Only the "remove" command is handled, compared without regard to case after ToLower;
            /// any other command name is ignored.
            /// </summary>
            protected void RadGridNewPackages_ItemCommand(object sender, GridCommandEventArgs e)
            {
                GridDataItem dataItem = e.Item as GridDataItem;

                switch (e.CommandName.ToLower())
                {
                    case "remove":
                        RemovePackage(dataItem);
                        break;
                }
            }
        
            /// <summary>
            /// Rebuilds the merged table from the grid's current rows, leaving out every row whose
            /// PackageName text equals the clicked row's. If two rows share a package name in
            /// different collections, removing one removes both. Any exception is shown as an error
            /// notification and the grid keeps its rows.
            /// </summary>
            private void RemovePackage(GridDataItem sender)
            {
                try
                {
                    // Emtpy table structure for later use...
                    DataTable dt = new DataTable();
                    dt.Columns.Add("PackageName");
                    dt.Columns.Add("ProgramName");
                    dt.Columns.Add("CollectionID");
                    dt.Columns.Add("CollectionName");

                    foreach (GridDataItem item in RadGridNewPackages.Items)
                    {
                        if (sender["PackageName"].Text != item["PackageName"].Text)
                        {
                            DataRow newRow = dt.NewRow();
                            newRow["PackageName"] = item["PackageName"].Text.Trim();
                            newRow["ProgramName"] = item["ProgramName"].Text.Trim();
                            newRow["CollectionID"] = item["CollectionID"].Text.Trim();
                            newRow["CollectionName"] = item["CollectionName"].Text.Trim();

                            dt.Rows.Add(newRow);
                        }
                    }

                    dtNewPackages = dt;
                    RadGridNewPackages.Rebind();
                }
                catch (Exception ex)
                {
                    gui.ShowNotification(ex.Message, Core.GUI.RadAlertIconType.Error, Page);
                }
            }
        
            /// <summary>
            /// Copies the header checkbox state onto the CheckBoxPackage of every destination row.
            /// </summary>
            protected void CheckBoxCheckAll_CheckChanged(object sender, EventArgs e)
            {
                foreach (GridDataItem item in RadGridDestinationPackages.Items)
                {
                    var chkRow = item.FindControl("CheckBoxPackage") as CheckBox;
                    chkRow.Checked = ((CheckBox)sender).Checked;
                }
            }

            /// <summary>
            /// Starts from a copy of the merged grid's rows, then appends each checked destination
            /// row whose PackageName is not already among them. For example, merged {A, B} with
            /// destination rows B and C checked gives {A, B, C}.
            /// </summary>
            protected void ButtonAppend_Click(object sender, EventArgs e)
            {
                // Emtpy table structure for later use...
                DataTable dt = new DataTable();
                dt.Columns.Add("PackageName");
                dt.Columns.Add("ProgramName");
                dt.Columns.Add("CollectionID");
                dt.Columns.Add("CollectionName");


                // First, add all already present packages to temporary data table...
                foreach (GridDataItem item in RadGridNewPackages.Items)
                {
                    DataRow newRow = dt.NewRow();
                    newRow["PackageName"] = item["PackageName"].Text.Trim();
                    newRow["ProgramName"] = item["ProgramName"].Text.Trim();
                    newRow["CollectionID"] = item["CollectionID"].Text.Trim();
                    newRow["CollectionName"] = item["CollectionName"].Text.Trim();
                    dt.Rows.Add(newRow);
                }

                dt.AcceptChanges();
                // iRows is fixed before appending, so the duplicate check compares only against
                // rows that were already in the merged grid. Two checked destination rows with the
                // same package name are therefore both added.
                int iRows = dt.Rows.Count;
                
                foreach (GridDataItem item in RadGridDestinationPackages.Items)
                {
                    CheckBox chkRow = (CheckBox)item.FindControl("CheckBoxPackage");

                    if (chkRow != null)
                    {
                        if (chkRow.Checked)
                        {
                            Boolean bInsert = true;
                            for (int i = 0; i < iRows; i++)
                            {
                                if (((GridEditableItem)item)["PackageName"].Text.Trim() == dt.Rows[i]["PackageName"].ToString())
                                {
                                    bInsert = false;
                                    break;
                                }
                            }

                            if (bInsert)
                            {
                                DataRow newRow = dt.NewRow();
                                newRow["PackageName"] = item["PackageName"].Text.Trim();
                                newRow["ProgramName"] = item["ProgramName"].Text.Trim();
                                newRow["CollectionID"] = item["CollectionID"].Text.Trim();
                                newRow["CollectionName"] = item["CollectionName"].Text.Trim();
                                dt.Rows.Add(newRow);
                                dt.AcceptChanges();
                            }
                        }
                    }
                }

                // Binding the table goes through its DefaultView, so the grid lists rows by
                // PackageName while the rows themselves stay in insertion order.
                DataView dv =  dt.DefaultView;
                dv.Sort = "PackageName ASC";

                dtNewPackages = dt;
                RadGridNewPackages.Rebind();
            }

            /// <summary>
            /// Only warns when the merged grid is empty. Otherwise, within this request, it removes
            /// the destination computer from each non-built-in collection in its destination grid
            /// and logs each removal. It then hands the non-built-in merged rows to a background
            /// thread and registers a script that runs closeOnSuccess when the client loads.
            /// </summary>
            protected void RadButtonClone_Click(object sender, EventArgs e)
            {
                if (RadGridNewPackages.Items.Count == 0)
                {
                    gui.ShowNotification("No packages available for cloning!", Core.GUI.RadAlertIconType.Warning, Page);
                }
                else
                {
                    string strComputerName = RadComboBoxDestination.Text.Trim();

                    // Empty table structure for later use...
                    DataTable dt = new DataTable();
                    dt.Columns.Add("PackageName");
                    dt.Columns.Add("CollectionID");
                    dt.Columns.Add("CollectionName");

                    // First all existing packages...
                    foreach (GridDataItem item in RadGridDestinationPackages.Items)
                    {
                        // Built-in collections are left alone here and are also dropped from the
                        // list passed to the thread, matching the rows greyed out in
                        // RadGridNewPackages_ItemDataBound.
                        if (!collection.IsBuiltIn(((GridEditableItem)item)["CollectionID"].Text))
                        {
                            Core.Logging.AddNew(LogType.User, "Removing computer '" + strComputerName + "' from collection having ID " + ((GridEditableItem)item)["CollectionID"].Text);

                            collection.DeleteDirectRule(((GridEditableItem)item)["CollectionID"].Text.Trim(), strComputerName);
                            collection.RemoveComputerFromListOfWQL(((GridEditableItem)item)["CollectionID"].Text, strComputerName);
                        }
                    }

                    // ... and then every new package that is not in a builtin collection
                    foreach (GridDataItem item in RadGridNewPackages.Items)
                    {
                        if (!collection.IsBuiltIn(((GridEditableItem)item)["CollectionID"].Text))
                        {
                            DataRow newRow = dt.NewRow();
                            newRow["PackageName"] = ((GridEditableItem)item)["PackageName"].Text.Trim();
                            newRow["CollectionID"] = ((GridEditableItem)item)["CollectionID"].Text.Trim();
                            newRow["CollectionName"] = ((GridEditableItem)item)["CollectionName"].Text.Trim();

                            dt.Rows.Add(newRow);
                        }
                    }

                    // The table passed here has no ProgramName column, unlike the grid tables.
                    DistributePackageThread dpt = new DistributePackageThread(dt, strComputerName, true);
                    dpt.logUserName = Page.User.Identity.Name;

                    // The thread is marked as a background thread, so the request returns at once
                    // without waiting for the clone. Its name joins the operation, user name, a
                    // new GUID and two more fields with "|".
                    Thread t = new Thread(new System.Threading.ThreadStart(dpt.Clone));
                        t.Priority = System.Threading.ThreadPriority.AboveNormal;
                        t.Name = "Clone|" + Page.User.Identity.Name + "|" + Guid.NewGuid() + "|Portal|false";
                        t.IsBackground = true;
                        t.Start();

                    string script = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(closeOnSuccess);</script>";
                    Page.ClientScript.RegisterStartupScript(this.GetType(), "closeOnSuccess", script);
                }
            }


            /// <summary>
            /// Returns portal computers whose name starts with the search phrase, ignoring case,
            /// sorted by name; an empty phrase returns every computer. For example, "ws" matches
            /// "WS01" but not "LAB-WS01".
            /// </summary>
            protected IList<ComputerItem> GetComputerNames(string searchPhrase)
            {
                IList<ComputerItem> computers;

                computers = GlobalSettings.PortalComputerList();

                // Filter by supplied value
                if (searchPhrase != string.Empty)
                {
                    var filtered = computers.Where(item => item.Name.IndexOf(searchPhrase, StringComparison.OrdinalIgnoreCase) == 0);
                    computers = filtered.ToList();
                }

                // Sort the list
                var sortedLocations = computers.OrderBy(item => item.Name);

                return sortedLocations.ToList();
            }

            protected void RadComboBoxSource_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
            {
                PopulateRadGrid((RadComboBox)sender, RadGridSourcePackages);
            }

            /// <summary>
            /// Serves one page of the combo's on-demand list, where e.NumberOfItems is how many
            /// items the client already has. With 45 matches, the first call adds items 0 to 19 and
            /// reports "Items 1-20 out of 45". The third call starts at 40, stops at min(60, 45) =
            /// 45 and sets EndOfItems. With no matches, endOffset is 0, EndOfItems is true and the
            /// message is "No matches".
            /// </summary>
            protected void RadComboBoxSource_ItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
            {
                _currentPortalSourceComputerList = GetComputerNames(e.Text);

                var itemOffset = e.NumberOfItems;
                var endOffset = Math.Min(itemOffset + ItemsPerRequest, _currentPortalSourceComputerList.Count);
                e.EndOfItems = endOffset == _currentPortalSourceComputerList.Count;

                // Populate items for the requested range
                for (var i = itemOffset; i < endOffset; i++)
                {
                    RadComboBoxSource.Items.Add(new RadComboBoxItem(_currentPortalSourceComputerList[i].Name, _currentPortalSourceComputerList[i].ResourceID));
                }

                e.Message = GetStatusMessage(endOffset, _currentPortalSourceComputerList.Count);
            }
            
            protected void RadComboBoxDestination_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
            {
                PopulateRadGrid((RadComboBox)sender, RadGridDestinationPackages);
            }

            /// <summary>
            /// Uses the same paging as the source combo, over its own filtered list.
            /// </summary>
            protected void RadComboBoxDestination_ItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
            {
                _currentPortalDestinationComputerList = GetComputerNames(e.Text);

                var itemOffset = e.NumberOfItems;
                var endOffset = Math.Min(itemOffset + ItemsPerRequest, _currentPortalDestinationComputerList.Count);
                e.EndOfItems = endOffset == _currentPortalDestinationComputerList.Count;

                // Populate items for the requested range
                for (int i = itemOffset; i < endOffset; i++)
                {
                    RadComboBoxDestination.Items.Add(new RadComboBoxItem(_currentPortalDestinationComputerList[i].Name, _currentPortalDestinationComputerList[i].ResourceID));
                }

                e.Message = GetStatusMessage(endOffset, _currentPortalDestinationComputerList.Count);
            }



            /// <summary>
            /// The range always starts at 1 because the combo keeps earlier pages, so offset is the
            /// count loaded so far.
            /// </summary>
            private static string GetStatusMessage(int offset, int total)
            {
                if (total <= 0)
                {
                    return "No matches";
                }

                return String.Format("Items <b>1</b>-<b>{0}</b> out of <b>{1}</b>", offset, total);
            }

            /// <summary>
            /// Binds the table as it stands in this request; it is null unless PopulateRadGrid
            /// filled it earlier in the request.
            /// </summary>
            protected void RadGridSourcePackages_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
            {
                RadGridSourcePackages.DataSource = dtSourcePackages;
            }

            /// <summary>
            /// Binds the destination table as it stands in this request; it is null unless
            /// PopulateRadGrid filled it earlier in the request.
            /// </summary>
            protected void RadGridDestinationPackages_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
            {
                RadGridDestinationPackages.DataSource = dtTargetPackages;
            }

            /// <summary>
            /// Binds the merged table set earlier in this request by PopulateRadGrid, RemovePackage
            /// or ButtonAppend_Click.
            /// </summary>
            protected void RadGridNewPackages_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
            {
                RadGridNewPackages.DataSource = dtNewPackages;
            }

            /// <summary>
            /// Rows in built-in collections are greyed, disabled and have their remove image
            /// hidden, so they cannot be removed here; RadButtonClone_Click skips them as well.
            /// </summary>
            protected void RadGridNewPackages_ItemDataBound(object sender, GridItemEventArgs e)
            {
                if (e.Item is GridDataItem)
                {
                    GridDataItem dataItem = e.Item as GridDataItem;

                    if (collection.IsBuiltIn(((GridEditableItem)dataItem)["CollectionID"].Text))
                    {
                        // Style any column values in light grey...
                        foreach (GridColumn column in ((RadGrid)sender).MasterTableView.Columns)
                        {
                            if (column is GridBoundColumn) ((GridEditableItem)dataItem)[column.UniqueName].ForeColor = Color.DimGray;
                        }

                        // Disable row from being clicked...
                        dataItem.Enabled = false;

                        // Hide "Delete" PNG image to fool user not to delete builtin collection memberships...
                        ImageButton imgDelete = ((ImageButton)((GridEditableItem)dataItem)["Remove"].Controls[0]);
                        if (imgDelete != null)
                        {
                            imgDelete.ImageUrl = "";
                            imgDelete.Enabled = false;
                        }
                    }
                }
            }
        
            #endregion
    }
}
