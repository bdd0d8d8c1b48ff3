/*
 * The page is a dialog for creating or editing a deployment scope record. A scope is either a
 * collection ID or a saved RadFilter expression over the portal computer list. Page_Load reads the
 * id from the query string and, on the first request, loads the record and shows the v2 or v3
 * filter and grid controls according to its Version. It also clears the per-user session caches,
 * then restores the computer list, the collections-loaded flag and the progress context from
 * session on every request. The grids fill through NeedDataSource handlers, and Save checks the
 * name and filter length, writes through the DAL, flushes caches and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using DAL = GarneRel.Core.DAL;
using GarneRel.Core.UI;
using GarneRel.ConfigMgr;

namespace GarneRel.UI.Pages.Settings
{
    public partial class DistributionScope_AddEdit : BaseDialog
    {
        #region private variables
        /// <summary>
        /// Set only when the id query value parses to a number above zero, and read only during the
        /// first request.
        /// </summary>
        private bool isInEditMode = false;
        /// <summary>
        /// Zero means create mode throughout; TryParse leaves it at 0 when the id is missing or not
        /// numeric, so "?id=abc" opens an empty create dialog.
        /// </summary>
        private int itemId = 0;
        /// <summary>
        /// Mirrored to the session key "&lt;user&gt;_collectionsLoaded" so the value survives
        /// postbacks; it becomes true when an existing collection scope is loaded.
        /// </summary>
        private bool collectionsLoaded = false;
        private string action = string.Empty;
        /// <summary>
        /// Portal computer list cached per user in session under "&lt;user&gt;_Computers" and
        /// filled lazily by GetComputers for the v2 grid.
        /// </summary>
        private IList<DAL.ComputerItem> computers = null;
        /// <summary>
        /// Data for the v3 grid. It is not kept in session, so each request that binds the grid
        /// builds it again.
        /// </summary>
        private IList<DAL.ComputerItem> allowedComputers;
        private IList<DAL.ComputerItem> allComputers;
        /// <summary>
        /// Restored from session on each request; the first request clears the stored value.
        /// </summary>
        private RadProgressContext progress;
        #endregion


        #region page events
        protected void Page_Load(object sender, EventArgs e)
        {
            // Default title; LoadData replaces it with the edit title when the record is found.
            HeaderTitle = "Create Deployment Scope";

            Int32.TryParse(Request.QueryString["id"], out itemId);
            if (itemId > 0)
                isInEditMode = true;

            // The hidden field carries the collection name across postbacks, so the label is
            // refilled from it on every request.
            LabelCollectionName.Text = HiddenFieldCollectionName.Value;

            this.action = Request.QueryString["action"];

            if (!Page.IsPostBack)
            {
                if (isInEditMode)
                {
                    // Only Version 2 exactly takes the v2 path below; any other version sets the
                    // type combo and uses the v3 grid and filter.
                    DAL.DistributionScopeItem Scope = DAL.DistributionScope.GetItem(this.itemId);

                    if (Scope != null)
                    {
                        // Exact, case-sensitive match on "Collection"; other Type values leave the
                        // hidden field untouched.
                        if (Scope.Type == "Collection")
                            HiddenFieldCollectionID.Value = Scope.CollectionID;

                        if (Scope.Version == 2)
                        {
                            RadGridComputers_v2.Rebind();
                            LoadExistingFilter(RadFilter_v2);
                        }
                        else
                        {
                            // Lowercasing maps stored Type values such as "Filter" to the combo
                            // item values "filter" and "collection".
                            RadComboBoxType.SelectedValue = Scope.Type.ToLower();
                            RadGridComputers_v3.Rebind();
                            LoadExistingFilter(RadFilter_v3);
                        }
                    }
                }

                // The keys are the user name plus a suffix, so every dialog opened by the same
                // user shares them; clearing them here stops a previous dialog's data from being
                // reused.
                Page.Session[Page.User.Identity.Name + "_Computers"] = null;
                this.collectionsLoaded = false;
                Page.Session[Page.User.Identity.Name + "_collectionsLoaded"] = null;
                Page.Session[Page.User.Identity.Name + "_Progress"] = null;

                // Must run after the reset above, because LoadData stores true in the
                // collections-loaded session key for collection scopes and the reset would
                // otherwise wipe it.
                LoadData();
                HideMDTStuff();
            }


            // Runs on every request, the first one included, so the fields reflect whatever the
            // session holds after the first-load reset and LoadData.
            if (Page.Session[Page.User.Identity.Name + "_collectionsLoaded"] != null)
                this.collectionsLoaded = Boolean.Parse(Page.Session[Page.User.Identity.Name + "_collectionsLoaded"].ToString());

            if (Page.Session[Page.User.Identity.Name + "_Computers"] != null)
                this.computers = Page.Session[Page.User.Identity.Name + "_Computers"] as IList<DAL.ComputerItem>;

            if (Page.Session[Page.User.Identity.Name + "_Progress"] != null)
                this.progress = Page.Session[Page.User.Identity.Name + "_Progress"] as RadProgressContext;
        }

        /// <summary>
        /// Only the exact value "filter" gives the filter layout; any other value hides the filter
        /// rows, disables both filters and shows the collection rows. With no scope the v3 filter
        /// is enabled; a scope below Version 3 enables the v2 filter instead.
        /// </summary>
        private void ToggleType(string type, DAL.DistributionScopeItem deploymentScopeItem)
        {
            if (type == "filter")
            {
                if (deploymentScopeItem != null)
                {
                    if (deploymentScopeItem.Version < 3)
                        RadFilter_v2.Enabled = true;
                    else
                        RadFilter_v3.Enabled = true;
                }
                else
                    RadFilter_v3.Enabled = true;

                rowCollection.Visible = false;
                rowCollectionSpace.Visible = false;
                rowFilterDesc.Visible = true;
                rowFilter.Visible = true;
                // The v3 grid is shorter in filter mode (200 px) than in collection mode (280 px)
                // to leave room for the filter rows.
                RadGridComputers_v3.Height = Unit.Pixel(200);
            }
            else
            {
                RadFilter_v2.Enabled = false;
                RadFilter_v3.Enabled = false;

                rowCollection.Visible = true;
                rowCollectionSpace.Visible = true;
                rowFilterDesc.Visible = false;
                rowFilter.Visible = false;
                RadGridComputers_v3.Height = Unit.Pixel(280);
            }

            // When the value is not a combo item, FindItemByValue returns null and the current
            // selection stays as it is.
            RadComboBoxItem listitem = RadComboBoxType.FindItemByValue(type);
            if (listitem != null)
                listitem.Selected = true;

        }

        /// <summary>
        /// With itemId 0 the dialog starts as a new v3 filter scope. Otherwise the stored record
        /// picks the control set by Version and the layout by Type, and its saved filter is
        /// reloaded into the matching filter control.
        /// </summary>
        private void LoadData()
        {
            if (itemId == 0) // we are creating a new item
            {
                ToggleType("filter", null);
                RadComboBoxType.FindItemByValue("filter").Selected = true;

                RadGridComputers_v2.Visible = false;
                RadFilter_v2.Visible = false;
                RadButtonPreview.Visible = false;

                RadToolBarComputers_v3.Visible = true;
                RadGridComputers_v3.Visible = true;
                RadGridComputers_v3.Enabled = true;
            }
            else
            {
                DAL.DistributionScopeItem item = DAL.DistributionScope.GetItem(itemId);
                if (item != null)
                {
                    HeaderTitle = "Edit Deployment Scope";
                    RadTextBoxName.Text = item.Name;

                    // Versions below 3 use the v2 grid, filter and preview button; Version 3 and
                    // above use the v3 toolbar, grid and filter.
                    if (item.Version < 3)
                    {
                        RadGridComputers_v2.Visible = true;
                        RadFilter_v2.Visible = true;
                        RadButtonPreview.Visible = true;

                        RadFilter_v3.Visible = false;
                        RadToolBarComputers_v3.Visible = false;
                        RadGridComputers_v3.Visible = false;
                        RadGridComputers_v3.Enabled = false;
                    }
                    else
                    {
                        RadGridComputers_v2.Visible = false;
                        RadFilter_v2.Visible = false;
                        RadButtonPreview.Visible = false;

                        RadFilter_v3.Visible = true;
                        RadToolBarComputers_v3.Visible = true;
                        RadGridComputers_v3.Visible = true;
                        RadGridComputers_v3.Enabled = true;
                    }

                    if (item.Type == "Collection")
                    {
                        LabelCollectionID.Text = item.CollectionID;
                        // Both the label and the hidden field are filled because Save checks the
                        // label but saves the hidden field's value.
                        HiddenFieldCollectionID.Value = item.CollectionID;
                        LabelCollectionName.Text = Query.GetCollectionName(item.CollectionID);
                        this.collectionsLoaded = true;
                        // Stored in session so later postbacks restore the flag in Page_Load.
                        Page.Session[Page.User.Identity.Name + "_collectionsLoaded"] = this.collectionsLoaded;
                        ToggleType("collection", item);
                    }
                    else
                    {
                        ToggleType("filter", item);

                        if (item.Version < 3)
                        {
                            // The stored filter is the RadFilter SaveSettings string and is loaded
                            // into the control version that produced it.
                            RadFilter_v2.LoadSettings(item.Filter);
                        }
                        else
                        {
                            RadFilter_v3.LoadSettings(item.Filter);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting Display to false hides each column whose UniqueName starts with "MDT" while
        /// keeping it in the grid's column collection.
        /// </summary>
        private void HideMDTStuff()
        {
            foreach (GridColumn column in RadGridComputers_v3.MasterTableView.Columns)
            {
                if (column.UniqueName.StartsWith("MDT"))
                    column.Display = false;
            }
        }

        /// <summary>
        /// Order: the collection check returns early, then name errors are collected, then the
        /// record is created or updated, then caches are flushed and the window closes.
        /// </summary>
        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            string sError = "";
            string name = RadTextBoxName.Text;
            // Filter scopes keep this default collection ID; it is passed to AddNew and written to
            // CollectionID on edit.
            string collectionID = "SMS00001";

            if (RadComboBoxType.SelectedValue == "collection")
            {
                // The label shows whether a collection was chosen, but the ID that is saved comes
                // from the hidden field that loading the scope or the browse window fills.
                if (LabelCollectionID.Text != string.Empty)
                {
                    collectionID = HiddenFieldCollectionID.Value;
                }
                else
                {
                    gui.ShowNotification("You need to select a collection holding your resources.", Core.GUI.RadAlertIconType.Error, Page);
                    return;
                }
            }

            // Only the exact empty string counts as missing; a name made of spaces passes.
            if (name == "")
            {
                sError += "- Name is missing!\n";
            }
            else
            {
                // A nonzero result means a Target Computers scope with this name exists. If it
                // matches itemId, the same record is being saved again: editing record 7 named
                // "Lab" gets 7 back and passes, while creating (itemId 0) and getting 7 is an
                // error.
                int iID = DAL.DistributionScope.GetItemID(name, (int)Core.PortalResourceType.TargetComputers);
                if (iID != 0)
                {
                    if (iID != itemId)
                    {
                        sError += "- Deployment Scope with same name already exists!\n";
                    }
                }
            }

            // All validation messages are shown together as one warning and nothing is written.
            if (sError != "")
            {
                gui.ShowNotification(sError, Core.GUI.RadAlertIconType.Warning, Page);
            }
            else
            {
                DAL.DistributionScopeItem item;
                // A null result from GetItem takes the create path; otherwise the existing record
                // is updated in place.
                item = DAL.DistributionScope.GetItem(itemId);
                if (item == null)
                {
                    if (RadComboBoxType.SelectedValue == "collection")
                        item = DAL.DistributionScope.AddNew(name, collectionID, (int)Core.PortalResourceType.TargetComputers);
                    else
                    {
                        // New filter scopes are always built from the v3 filter control.
                        string filter = RadFilter_v3.SaveSettings();
                        // Filters of 7168 characters or more are rejected: a 7168-character string
                        // shows the warning and returns before AddNew, so nothing is saved.
                        if (filter.Length < 7168)
                            item = DAL.DistributionScope.AddNew(name, collectionID, filter, (int)Core.PortalResourceType.TargetComputers);
                        else
                        {
                            gui.ShowNotification("The specificed filter is too big to fit the database table. Please split your filter into two filters.", Core.GUI.RadAlertIconType.Warning, Page);
                            return;
                        }
                    }

                    item.Save();
                }
                else
                {
                    item.Name = name;
                    item.CollectionID = collectionID;
                    // On edit the filter is read from the control matching the record's Version,
                    // so v2 records keep v2 filter settings.
                    if (RadComboBoxType.SelectedValue == "filter")
                    {
                        string filter = string.Empty;
                        if (item.Version < 3)
                            filter = RadFilter_v2.SaveSettings();
                        else
                            filter = RadFilter_v3.SaveSettings();

                        item.Filter = filter;
                        item.Type = "Filter";
                    }
                    else
                    {
                        // Switching a filter scope to a collection clears the stored filter, so
                        // only one kind of definition remains.
                        if (item.Type == "Filter")
                            item.Filter = string.Empty;

                        item.Type = "Collection";
                    }

                    item.Save();
                }

                // Runs for both create and edit, after the record is saved, so later readers
                // reload scope collections and this user's computer list.
                Core.Caching.RemoveAll(Core.Caching.OBJECT_TYPE.DistributionScopeCollections);
                Core.Caching.FlushComputerCache(Page.User.Identity.Name);
                Core.GUI.CloseRadWindow(Page);
            }
        }

        protected void RadButtonClose_Click(object sender, EventArgs e)
        {
            Core.GUI.CloseRadWindow(Page);
        }
        #endregion

        #region Page-related functions
        /// <summary>
        /// In filter mode the whole portal list is bound. In collection mode the collection's
        /// client resources are matched against that list by ResourceID.
        /// </summary>
        protected void RadGridComputers_v2_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            // pos records the last step reached so the wrapped exception below shows where the
            // failure happened.
            int pos = 0;
            string name = string.Empty;

            try
            {
                if (RadComboBoxType.SelectedValue == "filter")
                {
                    RadGridComputers_v2.DataSource = GetComputers();
                }
                else // return members of collection
                {
                    pos = 12;
                    // GetComputers fills the computers field and the session copy; its return
                    // value is not needed here.
                    if (computers == null)
                        GetComputers();

                    pos = 13;
                    // Only portal computers with a ResourceID can match a collection row.
                    IEnumerable<DAL.ComputerItem> cmComputers = computers.Where(c => !string.IsNullOrEmpty(c.ResourceID));

                    pos = 14;
                    // The v2 grid reads the collection ID from the label, while the v3 grid reads
                    // it from the hidden field.
                    string[] collectionIDs = new[] { LabelCollectionID.Text };
                    DataTable resourcesFromCollection = Query.GetResourcesFromCollections(collectionIDs);
                    DataView dvResourcesFromCollection = new DataView(resourcesFromCollection);

                    pos = 15;
                    dvResourcesFromCollection.RowFilter = "ResourceType = 5"; // only load up client resources

                    pos = 16;
                    if (cmComputers != null)
                    {
                        pos = 17;
                        List<DAL.ComputerItem> comps = new List<DAL.ComputerItem>();

                        pos = 18;
                        // Each collection member with no portal match gets a new ComputerItem
                        // whose id counts up from this start: the first becomes 103567, the next
                        // 103568.
                        int counter = 103566;
                        foreach (DataRow row in dvResourcesFromCollection.ToTable().Rows)
                        {
                            pos = 19;
                            if (row["ResourceID"] != null)
                            {
                                bool found = false;

                                pos = 20;
                                // Linear scan of the portal list for each row; the first computer
                                // with an equal ResourceID is used.
                                foreach (DAL.ComputerItem c in cmComputers)
                                {
                                    if (!string.IsNullOrEmpty(c.ResourceID))
                                    {
                                        if (c.ResourceID == row["ResourceID"].ToString())
                                        {
                                            comps.Add(c);
                                            found = true;
                                            break;
                                        }
                                    }
                                }

                                // Members missing from the portal list are still shown, built from
                                // the row's Name, ResourceID and Domain.
                                if (!found)
                                {
                                    pos = 21;
                                    counter = counter + 1;
                                    DAL.ComputerItem item = new DAL.ComputerItem(counter);
                                    item.Name = row["Name"].ToString();
                                    item.ResourceID = row["ResourceID"].ToString();
                                    item.Domain = row["Domain"].ToString();

                                    comps.Add(item);
                                }
                            }
                        }

                        Core.Logging.Trace(Core.LogLevel.Debug, "RadGridComputers_NeedDataSource", "Filtering Portal computers returned " + comps.Count + " computers.");

                        pos = 23;
                        RadGridComputers_v2.DataSource = comps;
                    }
                    else
                    {
                        Core.Logging.Trace(Core.LogLevel.Debug, "RadGridComputers_NeedDataSource", "object cmComputers (LINQ filter) is null, returning core collection resources.");
                        pos = 24;
                        RadGridComputers_v2.DataSource = dvResourcesFromCollection;
                    }
                }
            }
            catch (Exception ex)
            {
                // The original exception is kept as InnerException, and the message adds the step
                // number.
                throw new Exception("Error on pos " + pos + ", name: " + name, ex);
            }
        }

        /// <summary>
        /// The insert command is cancelled and the grid is rebound, so the grid never opens its
        /// insert form.
        /// </summary>
        protected void RadGridComputers_v2_ItemCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem dataItem = e.Item as GridDataItem;

            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    e.Canceled = true;
                    RadGridComputers_v2.Rebind();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The v3 grid is used when there is no record or its Version is 3 or more, and the v2 grid
        /// otherwise. Column filters and the filter expression are cleared before toggling and
        /// rebinding, so filters typed for the old type do not hide rows of the new data.
        /// </summary>
        protected void RadComboBoxType_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            DAL.DistributionScopeItem item = DAL.DistributionScope.GetItem(itemId);

            if (item == null || item.Version >= 3)
            {
                foreach (GridColumn column in ((GridTableViewBase)RadGridComputers_v3.MasterTableView).OwnerGrid.Columns)
                {
                    column.CurrentFilterFunction = GridKnownFunction.NoFilter;
                    column.CurrentFilterValue = string.Empty;
                }
                RadGridComputers_v3.MasterTableView.FilterExpression = string.Empty;

                ToggleType(e.Value, item);
                RadGridComputers_v3.Rebind();
            }
            else
            {
                foreach (GridColumn column in ((GridTableViewBase)RadGridComputers_v2.MasterTableView).OwnerGrid.Columns)
                {
                    column.CurrentFilterFunction = GridKnownFunction.NoFilter;
                    column.CurrentFilterValue = string.Empty;
                }
                RadGridComputers_v2.MasterTableView.FilterExpression = string.Empty;

                ToggleType(e.Value, item);
                RadGridComputers_v2.Rebind();
            }
        }
        #endregion

        #region Filter-related functions
        /// <summary>
        /// The default AddExpression is cancelled and replaced by a StartsWith expression on the
        /// Name field. RecreateControl then rebuilds the filter so the new expression shows.
        /// </summary>
        protected void RadFilter_v2_ItemCommand(object sender, RadFilterCommandEventArgs e)
        {
            if (e.CommandName == "AddExpression")
            {
                e.Canceled = true;
                RadFilterStartsWithFilterExpression startsWithExp = new RadFilterStartsWithFilterExpression("Name");
                (e.ExpressionItem as RadFilterGroupExpressionItem).Expression.AddExpression(startsWithExp);
                RadFilter_v2.RecreateControl();
            }
        }

        protected void RadButtonPreview_Click(object sender, EventArgs e)
        {
            // Passing no scope makes ApplyFilter take the type from the combo, and true makes it
            // check the saved filter's length.
            ApplyFilter(null, true);
        }

        /// <summary>
        /// A given scope's Type decides filter versus collection; otherwise the combo selection
        /// decides. Filter mode runs the v3 filter's apply command, and collection mode rebinds the
        /// v3 grid.
        /// </summary>
        private void ApplyFilter(DAL.DistributionScopeItem currentScope, bool saveFilter)
        {
            bool isFilter = false;

            if (currentScope != null)
            {
                isFilter = (currentScope.Type.ToLower() == "filter") ? true : false;
            }
            else
            {
                isFilter = (RadComboBoxType.SelectedValue == "filter") ? true : false;
            }

            if (isFilter)
            {
                RadFilter_v3.FireApplyCommand();

                if (saveFilter)
                {
                    string filter = RadFilter_v3.SaveSettings();
                    // Here an oversized filter only triggers a warning; nothing is blocked or
                    // saved.
                    if (filter.Length > 7168)
                        gui.ShowNotification("The specificed filter is too big to fit the database table. Please split your filter into two filters.", Core.GUI.RadAlertIconType.Warning, Page);
                }
            }
            else
            {
                RadGridComputers_v3.Rebind();
            }
        }

        /// <summary>
        /// Fetches the portal list once per session value and stores it under
        /// "&lt;user&gt;_Computers"; later calls return the cached list.
        /// </summary>
        private IList<DAL.ComputerItem> GetComputers()
        {
            if (computers == null)
            {
                computers = Core.GlobalSettings.PortalComputerList();
                Page.Session[Page.User.Identity.Name + "_Computers"] = computers;
            }

            return computers;
        }
        #endregion

        #region Browse Resource Collections
        protected void RadButtonBrowseCollections_Click(object sender, EventArgs e)
        {
            // Opens the collection browser in a 470 by 500 window, with query flags limiting it to
            // device collections.
            gui.OpenRadWindow("/dialogs/browsefolder.aspx?collections=true&software=false&devicecollections=true&usercollections=false&callerid=collection", 470, 500, "Browse For Collection", true, Page);
        }
        #endregion

        /// <summary>
        /// Reloads the record by itemId and skips records with an empty filter. A load failure
        /// becomes a warning notification, so the page still renders.
        /// </summary>
        private void LoadExistingFilter(RadFilter filterControl)
        {
            DAL.DistributionScopeItem Scope = DAL.DistributionScope.GetItem(this.itemId);

            if (Scope != null)
            {
                if (Scope.Filter != string.Empty)
                {
                    try
                    {
                        // The control is rebuilt, then given the stored settings, then applied.
                        filterControl.RecreateControl();
                        filterControl.LoadSettings(Scope.Filter);
                        filterControl.FireApplyCommand();
                    }
                    catch (Exception ex)
                    {
                        gui.ShowNotification("The was an error loading the filter for the Deployment Scope '" + Scope.Name + "'. " + ex.Message, Core.GUI.RadAlertIconType.Warning, Page);
                    }
                }
            }
        }

        protected void RadGridComputers_v3_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            IList<DAL.ComputerItem> comps = new List<DAL.ComputerItem>();

            // Because the field is not kept across requests, this block runs on the first bind of
            // each request; a second bind in the same request reuses the list.
            if (allowedComputers == null)
            {
                if (allowedComputers == null) allowedComputers = new List<DAL.ComputerItem>();
                IList<DAL.ComputerItem> cmComputers = new List<DAL.ComputerItem>();

                allComputers = Core.GlobalSettings.PortalComputerList();

                if (RadComboBoxType.SelectedValue == "filter")
                {
                    // In filter mode the grid gets the full list, which the RadFilter then
                    // narrows.
                    cmComputers = allComputers;
                }
                else // return members of collection
                {
                    string[] collectionIDs = new[] { HiddenFieldCollectionID.Value };
                    DataTable resourcesFromCollection = Query.GetResourcesFromCollections(collectionIDs);
                    DataView dvResourcesFromCollection = new DataView(resourcesFromCollection);
                    dvResourcesFromCollection.RowFilter = "ResourceType = 5"; // only load up client resources

                    // Unlike the v2 grid, collection members missing from the portal list are
                    // dropped here rather than added as new items.
                    foreach (DataRow row in dvResourcesFromCollection.ToTable().Rows)
                    {
                        if (row["ResourceID"] != null)
                        {
                            foreach (DAL.ComputerItem c in allComputers)
                            {
                                if (!string.IsNullOrEmpty(c.ResourceID))
                                {
                                    if (c.ResourceID == row["ResourceID"].ToString())
                                    {
                                        cmComputers.Add(c);
                                        break;
                                    }
                                }
                            }
                        }
                    }

                }

                allowedComputers = cmComputers;
            }

            try
            {
                RadGridComputers_v3.DataSource = allowedComputers;
            }
            catch (Exception ex)
            {
                gui.ShowNotification("Unable to populate computers. " + ex.Message, Core.GUI.RadAlertIconType.Warning, Page);
            }
        }

        /// <summary>
        /// "filter" applies the v3 filter and warns when its saved settings exceed 7168 characters,
        /// and "collection" rebinds the v3 grid.
        /// </summary>
        protected void RadToolBarComputers_v3_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "filter":
                    RadFilter_v3.FireApplyCommand();
                    string filter = RadFilter_v3.SaveSettings();
                    if (filter.Length > 7168)
                        gui.ShowNotification("The specificed filter is too extensive to fit the database table.", Core.GUI.RadAlertIconType.Warning, Page);

                    break;
                case "collection":
                    RadGridComputers_v3.Rebind();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Copying the ID into the label is what lets Save accept the collection, because Save
        /// checks the label before reading the hidden field.
        /// </summary>
        protected void HiddenFieldCollectionID_OnValueChanged(object sender, EventArgs e)
        {
            LabelCollectionID.Text = HiddenFieldCollectionID.Value;
        }

        /// <summary>
        /// Caps the filter's context menu at 400 px and turns on scrolling so long field lists stay
        /// reachable.
        /// </summary>
        protected void RadFilter_v3_PreRender(object sender, EventArgs e)
        {
            RadContextMenu contextMenu = RadFilter_v3.FindControl("rfContextMenu") as RadContextMenu;
            contextMenu.DefaultGroupSettings.Height = Unit.Pixel(400);
            contextMenu.EnableAutoScroll = true;
        }
    }
}
