/*
 * Lets a user pick a computer, see the software deployments that target it in RadGridPackages,
 * drop rows from that grid, and then start a background thread that cleans the computer from the
 * collections still listed. The field name carries the chosen computer through each request.
 * Page_Load sets it from the query string and then, on postback, from the combo box text, before
 * any control event runs, so the grid's NeedDataSource reads the current choice. The combo box
 * fills on demand from the portal computer list, twenty matches per request. Removing a row only
 * rebinds the grid in memory; the Clean button acts on whatever rows the grid holds at that
 * moment.
 */
using GarneRel.Core.UI;
using Telerik.Web.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core.DAL;
using GarneRel.Core.Threads;
using GarneRel.ConfigMgr;
using GarneRel.Core;

namespace GarneRel.UI.Pages.Distribution
{
    using Query = GarneRel.ConfigMgr.Query;
    public partial class Clean : BasePage
    {
        /// <summary>
        /// Used here only to test whether a bound row's collection is built in.
        /// </summary>
        private Collection collection = new Collection();
        private Core.Log log = new Core.Log();

        private string name = string.Empty;
        /// <summary>
        /// Rebuilt from the whole filtered list on every items request, so paging works by index
        /// into a fresh list and keeps nothing between requests.
        /// </summary>
        private List<ComputerItem> _currentBoostSourceComputerList;
        /// <summary>
        /// Page size for the on-demand combo box: each request adds at most this many items.
        /// </summary>
        private const int ItemsPerRequest = 20;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack) LoadData();

            // The query string gives the computer on the first visit; the line below overrides it
            // on postback because it is assigned second.
            if (!string.IsNullOrEmpty(Request.QueryString["name"])) name = Request.QueryString["name"].ToString();
            if (IsPostBack && !string.IsNullOrEmpty(RadComboBoxComputers.Text)) name = RadComboBoxComputers.Text;
        }

        private void LoadData()
        {
            // Runs only on the first GET, so the cached "CleanComputers" entry for this user is
            // cleared once per page visit and not on every paging postback.
            Caching.RemoveCustom("CleanComputers", Page.User.Identity.Name);
            Session["Category"] = "Distribution";
        }

        /// <summary>
        /// Returns the deployments from Query.GetSoftwareDeploymentsForMachine; the empty DataTable
        /// created first is replaced by the query result.
        /// </summary>
        private DataTable CreateSoftwareDT(string name)
        {
            string computer = name;
            DataTable packages = new DataTable();
            packages = Query.GetSoftwareDeploymentsForMachine(computer);

            return packages;
        }

        protected void RadGridNewPackages_ItemCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem gridItem = e.Item as GridDataItem;
            // Lower-casing lets the grid send "Remove" in any letter case.
            string commandName = e.CommandName.ToLower();

            switch (commandName)
            {
                case "remove":
                    RemovePackage(gridItem);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the grid from its current rows minus every row whose PackageName cell equals
        /// the clicked row's, so two rows for one package in different collections are both
        /// dropped. Binding dt directly keeps the removal, since going through NeedDataSource would
        /// fetch the full list for the computer again.
        /// </summary>
        private void RemovePackage(GridDataItem sender)
        {
            try
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("PackageName");
                dt.Columns.Add("Program");
                dt.Columns.Add("CollectionID");
                dt.Columns.Add("CollectionName");
                // Loop through datagrid and add the items to remain in datagrid 
                foreach (GridDataItem i in RadGridPackages.Items)
                {
                    if (sender["PackageName"].Text != i["PackageName"].Text)
                    {
                        DataRow dr = dt.NewRow();
                        dr["PackageName"] = i["PackageName"].Text.Trim();
                        // The grid's ProgramName cell is stored under the column Program.
                        dr["Program"] = i["ProgramName"].Text.Trim();
                        dr["CollectionID"] = i["CollectionID"].Text.Trim();
                        dr["CollectionName"] = i["CollectionName"].Text.Trim();
                        dt.Rows.Add(dr);
                    }
                }

                RadGridPackages.DataSource = dt;
                RadGridPackages.DataBind();
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Warning, Page);
            }
        }

        protected void RadComboBoxComputers_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // Takes the new selection and rebinds, so NeedDataSource loads the packages for the
            // newly picked computer.
            if (!string.IsNullOrEmpty(e.Text)) name = e.Text;
            RadGridPackages.Rebind();
        }

        /// <summary>
        /// Builds the combo box footer text: offset 20 and total 57 give "Items 1-20 out of 57"; a
        /// total of zero or less gives "No matches".
        /// </summary>
        private static string GetStatusMessage(int offset, int total)
        {
            if (total <= 0)
                return "No matches";
            else
                return string.Format("Items <b>1</b>-<b>{0}</b> out of <b>{1}</b>", offset, total);
        }

       
        protected void RadComboBoxComputers_ItemsRequested(object sender, RadComboBoxItemsRequestedEventArgs e)
        {
            // e.NumberOfItems is how many items the combo box already holds. With 57 matches, the
            // first request adds items 0 to 19 and the third adds 40 to 56, and then endIndex
            // equals the count, so EndOfItems is set. An empty list gives 0 to 0, EndOfItems true
            // and "No matches".
            _currentBoostSourceComputerList = GetComputerNames(e.Text);

            int startIndex = e.NumberOfItems;
            int endIndex = Math.Min(startIndex + ItemsPerRequest, _currentBoostSourceComputerList.Count);
            if (endIndex == _currentBoostSourceComputerList.Count)
            {
                e.EndOfItems = true;
            }
            else
            {
                e.EndOfItems = false;
            }

            for (int i = startIndex; i < endIndex; i++)
            {
                // Item text is the computer name and the value its ResourceID; the clean thread
                // later gets the name, not the value.
                RadComboBoxComputers.Items.Add(new RadComboBoxItem(_currentBoostSourceComputerList[i].Name, _currentBoostSourceComputerList[i].ResourceID));
            }

            e.Message = GetStatusMessage(endIndex, _currentBoostSourceComputerList.Count);

        }

        protected void RadButtonClean_Click(object sender, EventArgs e)
        {
            RadProgressContext progress = RadProgressContext.Current;

            // An empty grid means nothing to clean, so no thread is started.
            if (RadGridPackages.Items.Count == 0)
            {
                // No packages to cleanup!
                gui.ShowNotification("No packages to clean!", GUI.RadAlertIconType.Warning, Page);
            }
            else
            {
                // Get packages
                Dictionary<string, string> collectionIDNames = new Dictionary<string, string>();
                foreach (GridDataItem item in RadGridPackages.Items)
                {
                    // Keeps one entry per collection ID; when an ID appears on several rows, the
                    // first row's collection name is kept.
                    if (!collectionIDNames.ContainsKey(item["CollectionID"].Text)) collectionIDNames.Add(item["CollectionID"].Text, item["CollectionName"].Text);
                }

                DistributePackageThread distPack = new DistributePackageThread();
                distPack.logUserName = Page.User.Identity.Name;
                distPack.clientName = name;
                distPack.collectionIDNames = collectionIDNames;

                Thread thread = null;
                // The work runs on its own background thread, so the request returns at once, and
                // the thread does not keep the worker process alive. Its name joins the operation,
                // the user, a new GUID and two fixed fields with '|'.
                thread = new Thread(new ThreadStart(distPack.Clean));
                thread.Priority = ThreadPriority.Normal;
                thread.Name = "Clean|" + Page.User.Identity.Name + "|" + Guid.NewGuid().ToString() + "|" + "Portal" + "|" + "false";
                thread.IsBackground = true;
                thread.Start();

                // The button is disabled and the client function closeOnSuccess is queued to run
                // once the page loads in the browser.
                RadButtonClean.Enabled = false;
                string script = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(closeOnSuccess);</script>";
                Page.ClientScript.RegisterStartupScript(this.GetType(), "closeOnSuccess", script);
            }
        }

        protected List<ComputerItem> GetComputerNames(string searchPhrase)
        {
            IList<ComputerItem> computers = GlobalSettings.PortalComputerList();

            // Keeps only computers whose name starts with the phrase, ignoring case: "ab" matches
            // "ABC01" but not "XAB01". An empty phrase keeps every computer, and the result is
            // sorted by name.
            if (searchPhrase != string.Empty)
            {
                IEnumerable<ComputerItem> result = computers.Where(item => item.Name.IndexOf(searchPhrase, StringComparison.OrdinalIgnoreCase) == 0);
                computers = result.ToList();
            }

            var computerNames = from item in computers
                                orderby item.Name
                                select item;

            return computerNames.ToList();
        }

        protected void RadGridPackages_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // Uses the name field as set in Page_Load or the combo box change handler.
            RadGridPackages.DataSource = CreateSoftwareDT(name);
        }

        protected void RadGridPackages_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Disable built-in collections and deployments
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                // Rows in a built-in collection are greyed out and disabled, and their Remove
                // button loses its image and is disabled, so they stay in the grid and are passed
                // to the clean.
                if (collection.IsBuiltIn(item["CollectionID"].Text))
                {
                    foreach (GridColumn column in ((RadGrid)sender).MasterTableView.Columns)
                    {
                        if (column is GridBoundColumn)
                            item[column.UniqueName].ForeColor = System.Drawing.Color.DimGray; 
                    }
                    item.Enabled = false;
                    ImageButton remove = (ImageButton)item["Remove"].Controls[0];
                    if (remove != null) 
                    {
                        remove.ImageUrl = "";
                        remove.Enabled = false;
                    }
                }
                
            }
        }
    }
}
