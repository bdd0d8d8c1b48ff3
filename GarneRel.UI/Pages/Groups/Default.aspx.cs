/*
 * Dialog page that creates or edits a portal group, defined either by a RadFilter expression over
 * portal computers or by a collection picked from a tree. On the first request, the query-string
 * action ("add" or "edit") and name drive LoadData, which fetches the group or its parent and
 * fills the form. Per-user Session keys hold the loaded items, the computer list, the progress
 * context and a collections-loaded flag, and Page_Load copies them back into fields on every
 * request so later postbacks see them. ToggleType switches the visible rows and binds the
 * collection tree only when first needed; RadButtonSave_Click validates and stores the group and
 * its filter, and RadGridComputers_NeedDataSource fills the preview grid.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Telerik.Web;
using Telerik.Web.UI;
using GarneRel.Core.DAL;
using GarneRel.Core.Plugin;
using GarneRel.Core;
using GarneRel.Core.UI;
using GarneRel.Core.Exceptions;
using CodeEngine.Framework.QueryBuilder;
using System.Collections.Generic;


namespace GarneRel.UI.Pages.Groups
{
    public partial class DepartmentGroups_AddEdit : BaseDialog
    {
        /// <summary>
        /// Static, so one value is shared by every request in the application domain;
        /// GetAllCollections sets it just before DataBind, and RadTreeViewCollection_NodeDataBound
        /// reads it during that bind to choose between folder and collection handling.
        /// </summary>
        private static bool cm2012plus;
        /// <summary>
        /// Set from RadProgressContext.Current in GetAllCollections and kept in Session so later
        /// requests restore it; NodeDataBound writes progress text and counts through it.
        /// </summary>
        private RadProgressContext progress;
        /// <summary>
        /// Running count of collections bound during this request; it starts at zero on each
        /// request and only feeds the progress text.
        /// </summary>
        private int collLoaded;
        /// <summary>
        /// Mirrors the Session "_collectionsLoaded" key; once true, ToggleType skips
        /// GetAllCollections so the tree is not bound again on later postbacks.
        /// </summary>
        private bool collectionsLoaded = false;
        /// <summary>
        /// Either "add" or "edit" in the paths handled below; it is re-read from the query string
        /// on every request because it is not kept in view state.
        /// </summary>
        private string action = string.Empty;
        /// <summary>
        /// Portal computer list loaded once by GetComputers and cached in Session; null until the
        /// first preview or type switch needs it.
        /// </summary>
        private IList<ComputerItem> computers = null;
        /// <summary>
        /// The group being edited, or the one just created by a save; it stays null on add until
        /// the first successful save stores it in Session.
        /// </summary>
        private DepartmentItem depItem = null;
        /// <summary>
        /// On add it is the group named in the query string, under which the new group is created;
        /// on edit it is the edited group's parent when one exists.
        /// </summary>
        private DepartmentItem parentItem = null;
        /// <summary>
        /// On edit this is the name of the group to load; on add it is the name of the parent
        /// group.
        /// </summary>
        private string nodeName = string.Empty;

        /// <summary>
        /// The Session keys are cleared and LoadData runs before the restore lines at the end of
        /// this method, so on the first request the restore reads back exactly what LoadData
        /// stored.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The two if statements nest, so the script block runs only on postbacks that have a
            // selected type; the script is registered under the key "type" and passes the type and
            // a height to the client function SetSizeByComboType.
            if(!String.IsNullOrEmpty(RadComboBoxType.SelectedValue) && Page.IsPostBack)
            if (!Page.ClientScript.IsStartupScriptRegistered("SetSizeByComboType"))
            {
                int height = 0;
                try
                {

                    // Reaches into RadFilter's child controls to get the root group expression; if
                    // that control tree has a different shape, the exception is swallowed and
                    // height stays 0.
                    RadFilterGroupExpressionItem targetGroupExpressionItem = RadFilter1.Controls[0].Controls[0] as RadFilterGroupExpressionItem;
                    // Allows 30 pixels per filter expression plus 30 more; for example, three
                    // expressions give 3 * 30 + 30 = 120.
                    height = targetGroupExpressionItem.ChildItems.Count * 30 + 30;
                }
                catch { }
                // The selected value is JavaScript-string encoded because it is placed inside a
                // quoted argument of the generated script.
                Page.ClientScript.RegisterStartupScript(this.GetType(), "type", "SetSizeByComboType('" + HttpUtility.JavaScriptStringEncode(RadComboBoxType.SelectedValue) + "', " + height + ");", true);
            }
            nodeName = Request.QueryString["name"];
            action = Request.QueryString["action"];

            // Code that runs only on the first request: the header, the close button, clearing
            // per-user state and the initial load.
            if (!Page.IsPostBack)
            {

                HeaderTitle = "Create Portal Group Filter";                

                collectionsLoaded = false;
                // The close button runs the client function RadClose(true) and returns its result
                // to the browser's click handling.
                RadButtonClose.Attributes["onclick"] = "return RadClose(true);";

                // The keys combine the user name with a fixed suffix, so each open of the dialog
                // starts from empty state; two of these dialogs open at once for the same user
                // would share the same keys.
                Session[User.Identity.Name + "_Computers"] = null;
                Session[User.Identity.Name + "_collectionsLoaded"] = null;
                Session[User.Identity.Name + "_Progress"] = null;
                Session[User.Identity.Name + "_ParentItem"] = null;
                Session[User.Identity.Name + "_Item"] = null;
                // LoadData must run after the keys are cleared, or the items it stores would be
                // wiped straight away.
                LoadData();

            }

            // The flag is stored as a bool, so ToString gives "True" or "False", which bool.Parse
            // accepts; the other keys use as-casts, which leave the field null if a different type
            // is stored.
            if (Session[User.Identity.Name + "_collectionsLoaded"] != null) collectionsLoaded = bool.Parse(Session[User.Identity.Name + "_collectionsLoaded"].ToString());
            if (Session[User.Identity.Name + "_Computers"] != null) computers = Session[User.Identity.Name + "_Computers"] as IList<ComputerItem>;
            if (Session[User.Identity.Name + "_Progress"] != null) progress = Session[User.Identity.Name + "_Progress"] as RadProgressContext;
            if (Session[User.Identity.Name + "_ParentItem"] != null) parentItem = Session[User.Identity.Name + "_ParentItem"] as DepartmentItem;
            if (Session[User.Identity.Name + "_Item"] != null) depItem = Session[User.Identity.Name + "_Item"] as DepartmentItem;
        }
        protected void Page_Init(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Binds RadTreeViewCollection to either the folder hierarchy or the recursive collection
        /// hierarchy, adds a synthetic root row, expands the root and, on add, selects "All
        /// Systems". During DataBind, NodeDataBound fires once per row; on the folder path it adds
        /// each folder's device collections as child nodes.
        /// </summary>
        private void GetAllCollections()
        {
            // The progress context is stored before DataBind because NodeDataBound reports
            // progress through this field while the tree is being bound.
            progress = RadProgressContext.Current;
            Session[User.Identity.Name + "_Progress"] = progress;

            if (GlobalSettings.IsConfigMgr2012Plus())
            {
                // Must be set before DataBind, since NodeDataBound reads it for every node during
                // the bind.
                cm2012plus = true;

                DataTable foldersTable = GarneRel.ConfigMgr.Query.GetFolders();
                // Adds a root row with ContainerNodeID 0 and no parent; the tree nests a row under
                // the node whose DataFieldID equals that row's parent value, so folders whose
                // ParentContainerNodeID is 0 become children of this root.
                DataRow allFolders = foldersTable.Rows.Add();
                allFolders["ContainerNodeID"] = 0;
                allFolders["Name"] = "All Configuration Manager Collections";
                foldersTable.AcceptChanges();

                RadTreeViewCollection.DataSource = foldersTable;
                RadTreeViewCollection.DataFieldID = "ContainerNodeID";
                RadTreeViewCollection.DataFieldParentID = "ParentContainerNodeID";
                // The node value is the folder's ContainerNodeID, which NodeDataBound parses with
                // Int32.Parse to look up the folder's collections.
                RadTreeViewCollection.DataValueField = "ContainerNodeID";
                RadTreeViewCollection.DataTextField = "Name";
                RadTreeViewCollection.DataBind();
            }
            else
            {
                cm2012plus = false;
                DataTable rootCollectionTable = GarneRel.ConfigMgr.Query.GetSubCollectionsRecursive("COLLROOT",
                                                                                                     10, "COLLROOT");
                // Replaces each row's CollectionID with its CollectionPath, so the tree's node IDs
                // are path strings; parent values must hold matching strings for rows to nest.
                foreach (DataRow row in rootCollectionTable.Rows)
                {
                    row["CollectionID"] = row["CollectionPath"];
                }

                // The synthetic root gets the ID COLLROOT, so rows whose parentCollectionID is
                // COLLROOT hang directly under it.
                DataRow allCols = rootCollectionTable.Rows.Add();
                allCols["CollectionID"] = "COLLROOT";
                allCols["Name"] = "All Configuration Manager Collections";
                rootCollectionTable.AcceptChanges();

                RadTreeViewCollection.DataSource = rootCollectionTable;
                RadTreeViewCollection.DataFieldID = "CollectionID";
                RadTreeViewCollection.DataFieldParentID = "parentCollectionID";
                // Node values come from CurrentCollectionID rather than from the path-based ID;
                // those values are what the save and the preview read from SelectedValue.
                RadTreeViewCollection.DataValueField = "CurrentCollectionID";
                RadTreeViewCollection.DataTextField = "Name";
                RadTreeViewCollection.DataBind();
            }

            // Both branches give the root the same text, so this lookup finds it on either path;
            // it returns null if the root row did not bind.
            RadTreeNode rootNode = RadTreeViewCollection.Nodes.FindNodeByText("All Configuration Manager Collections");
            if (rootNode != null) rootNode.Expanded = true;

            // On add, a child of the root with the text "All Systems" is selected by default when
            // present.
            if(action == "add"){
				RadTreeNode NodeAllSystems = rootNode.Nodes.FindNodeByText("All Systems");
                if (NodeAllSystems != null) NodeAllSystems.Selected = true;
			}

            // Recorded in both the field and Session so that ToggleType on later postbacks does
            // not bind the tree again.
            collectionsLoaded = true;
            Session[User.Identity.Name + "_collectionsLoaded"] = collectionsLoaded;
        }






        /// <summary>
        /// Shows the filter rows for "filter" and the collection rows for any other value, binding
        /// the collection tree the first time it is shown; it then makes the combo's selection
        /// match the given type.
        /// </summary>
        private void ToggleType(string type)
        {
            if (type == "filter")
            {
                rowCollectionDesc.Visible = false;
                rowCollection.Visible = false;
                rowCollectionSpace.Visible = false;

                rowFilterDesc.Visible = true;
                rowFilter.Visible = true;
            }
            else
            {
                // Lazy bind: the tree's queries run only when the collection type is first shown,
                // not when a filter group is opened.
                if(!collectionsLoaded)GetAllCollections();
                rowCollectionDesc.Visible = true;
                rowCollection.Visible = true;
                rowCollectionSpace.Visible = true;

                rowFilterDesc.Visible = false;
                rowFilter.Visible = false;
            }

            // FindItemByValue returns null for an unknown type, so the selection is changed only
            // when a matching combo item exists.
            RadComboBoxItem newSelectedComboItem = RadComboBoxType.FindItemByValue(type);
            if (newSelectedComboItem != null) newSelectedComboItem.Selected = true;
        }
        /// <summary>
        /// First-request setup: on edit it loads the group by name and, if it has one, its parent;
        /// on add it loads the parent by name and starts in filter mode. Each item is stored in
        /// both the field and Session so postbacks can restore it.
        /// </summary>
        private void LoadData()
        {
            depItem = null;
            parentItem = null;
            if(action == "edit")
            {
                depItem = Core.DAL.Department.GetItem(nodeName);

                Session[User.Identity.Name + "_Item"] = depItem;

                // A Parent value of 0 or less means the group has no parent, and then no parent
                // lookup is done.
                if(depItem != null && depItem.Parent > 0){
                    parentItem = GarneRel.Core.DAL.Department.GetItem(depItem.Parent);
                    Session[User.Identity.Name + "_ParentItem"] = parentItem;
                }
            }
            // This check is separate from the one above, so "edit", and any other action or none,
            // falls into the else branch below.
            if(action == "add")
            {
                parentItem = GarneRel.Core.DAL.Department.GetItem(nodeName);

                Session[User.Identity.Name + "_ParentItem"] = parentItem;

                ToggleType("filter");
                // ToggleType has already selected this item; this line requires a "filter" item to
                // exist in the combo.
                RadComboBoxType.FindItemByValue("filter").Selected = true;
                RadTextBoxName.Focus();
            }
            else
            {

                // For anything other than add, the name box is disabled, but the save still writes
                // its text back into the group's Name.
                RadTextBoxName.Enabled = false;

                // If the group was not found, the form stays in filter mode under the default
                // "Create" header.
                if(depItem != null) {

                    HeaderTitle = "Edit Portal Group";

                    RadTextBoxName.Text = depItem.Name;
                    switch(depItem.Type)
                    {
                        case DepartmentItem.QueryType.Collection:
                            // Collection groups bind the tree straight away, so their stored
                            // collection can be found and selected below.
                            GetAllCollections();
                            collectionsLoaded = true;
                            Session[User.Identity.Name + "_collectionsLoaded"] = collectionsLoaded;
                            ToggleType("collection");

                            // Looks up the stored CollectionID among the node values:
                            // CurrentCollectionID values on the recursive path, or the
                            // CollectionID values that NodeDataBound gives to the nodes it adds on
                            // the folder path.
                            RadTreeNode cNode = RadTreeViewCollection.FindNodeByValue(depItem.CollectionID);
                            if(cNode != null){
                                cNode.Selected = true;
                                // Expands the node's ancestors so the preselected collection is
                                // visible in the tree.
                                cNode.ExpandParentNodes();
                                cNode.Focus();
                            }

                            break;
                        case DepartmentItem.QueryType.Filter:
                            ToggleType("filter");
                            // FK_FilterID links the group to its stored filter, whose Expression
                            // is a RadFilter settings string that LoadSettings restores into the
                            // editor.
                            FilterItem fItem = GarneRel.Core.DAL.Filter.GetItem(depItem.FK_FilterID);
                            if(fItem != null)RadFilter1.LoadSettings(fItem.Expression);
                            break;
                    }
                } else {
                    ToggleType("filter");
                }

            }
        }
        /// <summary>
        /// Validates the name on add, then either creates a group (plus a filter record in filter
        /// mode) or updates the loaded one, and closes the window; if any validation message was
        /// gathered, it is shown and nothing is saved.
        /// </summary>
        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            string msg = "";
            string portalGroupName = RadTextBoxName.Text;
            // Default collection ID that is kept unless collection mode is selected; the update
            // branch writes it to CollectionID even for filter groups.
            string collID = "SMS00001";

            // Takes the text after the last '-' in the selected node value, e.g. "A-B-C" gives
            // "C"; a value with no '-' is used whole.
            if (RadComboBoxType.SelectedValue == "collection") collID = RadTreeViewCollection.SelectedValue.Split(new Char[] { '-' })[RadTreeViewCollection.SelectedValue.Split(new Char[] { '-' }).Count() - 1];

            // Name checks apply only on add; GetItemID returns 0 when no group has that name, so
            // any other value means it is a duplicate.
            if (action == "add")
            {
                if (portalGroupName == "")
                {
                    msg += "Name is missing!\n";
                }
                else
                {
                    int checkid = Core.DAL.Department.GetItemID(portalGroupName);

                    if (checkid != 0)
                    {
                        msg += "A Portal group with that name already exists!\n";
                    }
                }


            }



            if (msg != "")
            {
                // Messages are joined with newlines, so both problems would appear in one
                // notification.
                gui.ShowNotification(msg, GarneRel.Core.GUI.RadAlertIconType.Error, Page, null, null);
            }
            else
            {

                // Parent ID passed to AddNew: 1 by default, the loaded parent's Id when there is
                // one, otherwise the loaded group's own Id.
                int portalGroupID = 1;

                if (parentItem != null) portalGroupID = parentItem.Id;
                else
                {
                    if (depItem != null)
                        portalGroupID = depItem.Id;
                }

                // depItem is null for a new group, either on add before the first save or on edit
                // when the lookup failed.
                if (depItem == null)
                {

                    if (RadComboBoxType.SelectedValue == "collection")
                    {
                        depItem = GarneRel.Core.DAL.Department.AddNew(portalGroupName, 1, portalGroupID, string.Empty);

                        // CollectionID is set on the new item and stored by the Save call below.
                        depItem.CollectionID = collID;
                    }
                    else
                    {
                        // The filter settings are serialized first so they can be stored in a
                        // filter record named after the group and linked through FK_FilterID.
                        string exp = RadFilter1.SaveSettings();
                        depItem = GarneRel.Core.DAL.Department.AddNew(portalGroupName, 0, portalGroupID, string.Empty);
                        FilterItem fItem = GarneRel.Core.DAL.Filter.AddNew("DepartmentFilter_" + portalGroupName, exp);
                        depItem.FK_FilterID = fItem.Id;
                    }

                    depItem.Save();
                    // Storing the saved item in Session means a second save in the same dialog
                    // restores it and takes the update branch instead of creating another group.
                    Session[User.Identity.Name + "_Item"] = depItem;
                }
                else
                {
                    depItem.Name = portalGroupName;
                    depItem.CollectionID = collID;
                    // Any combo value other than "collection" is saved as a filter group.
                    depItem.Type = RadComboBoxType.SelectedValue == "collection" ? DepartmentItem.QueryType.Collection : DepartmentItem.QueryType.Filter;

                    // Only filter mode touches the filter record; switching a group to collection
                    // mode leaves its FK_FilterID unchanged.
                    if (RadComboBoxType.SelectedValue == "filter")
                    {
                        FilterItem fItem = GarneRel.Core.DAL.Filter.GetItem(depItem.FK_FilterID);
                        // Tries the linked filter first, then one named "DepartmentFilter_" plus
                        // the group name, and otherwise creates an empty one; the expression is
                        // overwritten straight after in every case.
                        if (fItem == null) fItem = GarneRel.Core.DAL.Filter.GetItem("DepartmentFilter_" + portalGroupName) ?? GarneRel.Core.DAL.Filter.AddNew("DepartmentFilter_" + portalGroupName, string.Empty);
                        fItem.Expression = RadFilter1.SaveSettings();

                        fItem.Save();
                        depItem.FK_FilterID = fItem.Id;
                    }

                    depItem.Save();
                    Session[User.Identity.Name + "_Item"] = depItem;
                }

                GarneRel.Core.GUI.CloseRadWindow(Page);
            }
        }

        /// <summary>
        /// Fills the preview grid. In filter mode it binds the whole cached portal computer list.
        /// In collection mode it reads the selected collection's resources, keeps rows with
        /// ResourceType 5, and maps each one to the portal computer with the same ResourceID, or to
        /// a new ComputerItem built from the row. The step numbers are put into the wrapping
        /// exception message to show how far the code got.
        /// </summary>
        protected void RadGridComputers_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            int step = 0;
            string n = string.Empty;
            string d = string.Empty;

            try
            {
                if (RadComboBoxType.SelectedValue == "filter")
                {
                    RadGridComputers.DataSource = GetComputers();
                }
                else
                {
                    step = 12;

                    // GetComputers fills the computers field as a side effect; its return value is
                    // not needed here.
                    if (computers == null) GetComputers();

                    step = 13;

                    // The LINQ query is deferred, so it is evaluated again each time the inner
                    // loop below enumerates it.
                    IEnumerable<ComputerItem> cmComputers = from c in computers where !String.IsNullOrEmpty(c.ResourceID) select c;

                    step = 14;
                    // Only the selected node's value is queried, so the preview covers a single
                    // collection.
                    string[] coll = { RadTreeViewCollection.SelectedValue };
                    DataTable res = GarneRel.ConfigMgr.Query.GetResourcesFromCollections(coll);
                    DataView dv = new DataView(res);

                    step = 15;
                    dv.RowFilter = "ResourceType = 5";

                    step = 16;
                    if (cmComputers != null)
                    {
                        step = 17;
                        List<ComputerItem> cmp = new List<ComputerItem>();

                        step = 18;
                        // Starting value for IDs of rows with no portal match; each unmatched row
                        // adds one first, so the first such row gets this value plus one.
                        int count = 103566;
                        foreach (DataRow r in dv.ToTable().Rows)
                        {
                            step = 19;
                            if (r["ResourceID"] != null)
                            {
                                bool found = false;

                                step = 20;
                                // Linear search, so the cost is rows times computers; the first
                                // computer with an equal ResourceID wins.
                                foreach (ComputerItem c in cmComputers)
                                {
                                    if (!string.IsNullOrEmpty(c.ResourceID))
                                    {
                                        if (c.ResourceID == r["ResourceID"].ToString())
                                        {
                                            cmp.Add(c);
                                            found = true;
                                            break;
                                        }
                                    }
                                }

                                // Resources unknown to the portal still appear, built from the
                                // row's Name, ResourceID and Domain.
                                if (!found)
                                {
                                    step = 21;
                                    count++;
                                    ComputerItem nCmp = new ComputerItem(count);
                                    nCmp.Name = r["Name"].ToString();
                                    nCmp.ResourceID = r["ResourceID"].ToString();
                                    nCmp.Domain = r["Domain"].ToString();
                                    cmp.Add(nCmp);
                                }
                            }
                        }
                        
                        Logging.Trace(LogLevel.Debug, "RadGridComputers_NeedDataSource", "Filtering Portal computers returned " + cmp.Count + " computers.");

                        step = 23;
                        RadGridComputers.DataSource = cmp;
                    }
                    else
                    {
                        Logging.Trace(LogLevel.Debug, "RadGridComputers_NeedDataSource", "object cmComputers (LINQ filter) is null, returning core collection resources.");
                        step = 24;
                        RadGridComputers.DataSource = dv;
                    }

                }

            }
            catch (Exception ex)
            {
                // Rethrows with the last step number reached, keeping the original exception as
                // the inner exception.
                throw new Exception("Error on pos " + step + ", name: " + n, ex);
            }
        }
        /// <summary>
        /// Cancels the grid's built-in insert command and rebinds instead, so the insert form never
        /// opens.
        /// </summary>
        protected void RadGridComputers_ItemCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem item = e.Item as GridDataItem;
            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    e.Canceled = true;
                    RadGridComputers.Rebind();
                    break;
            }
        }

        /// <summary>
        /// Runs once per node during DataBind. On the folder path it updates progress, gives the
        /// node a folder icon, queries the device collections in that folder and adds each as a
        /// child node with its CollectionID as value; otherwise it only sets the collection icon
        /// and counts the node.
        /// </summary>
        protected void RadTreeViewCollection_NodeDataBound(object sender, RadTreeNodeEventArgs e)
        {
            if (cm2012plus)
            {
                progress.CurrentOperationText = "Loaded " + collLoaded + " collections so far..";
                progress.SecondaryValue = collLoaded;
                Session[User.Identity.Name + "_Progress"] = progress;
                e.Node.ImageUrl = "/gfx/Icons/16x16/ou.png";

                // Parses the node value set from ContainerNodeID; for the synthetic root this is
                // 0.
                DataTable sources = GarneRel.ConfigMgr.Query.GetCollectionsByFolderID(Int32.Parse(e.Node.Value), (int)GarneRel.ConfigMgr.Query.FolderType.SMS_Collection_Device);
                foreach (DataRow d in sources.Rows)
                {
                    RadTreeNode newNode = new RadTreeNode(d["Name"].ToString(), d["CollectionID"].ToString());
                    newNode.ImageUrl = "/gfx/Icons/16x16/collections.png";
                    e.Node.Nodes.Add(newNode);

                    collLoaded++;
                }
            }
            else
            {
                e.Node.ImageUrl = "/gfx/Icons/16x16/collections.png";
                collLoaded++;
            }
        }
        /// <summary>
        /// Changing the group type shows the matching rows and rebinds the preview so it follows
        /// the new mode.
        /// </summary>
        protected void RadComboBoxType_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            ToggleType(e.Value);
            RadGridComputers.Rebind();
        }

        /// <summary>
        /// Replaces the add-expression command so each new expression is a "starts with" condition
        /// on Name; cancelling stops the default add, and RecreateControl redraws the filter with
        /// the new expression.
        /// </summary>
        protected void RadFilter1_ItemCommand(object sender, RadFilterCommandEventArgs e)
        {
            if (e.CommandName == RadFilter.AddExpressionCommandName)
            {
                e.Canceled = true;
                RadFilterStartsWithFilterExpression newExp = new RadFilterStartsWithFilterExpression("Name");
                (e.ExpressionItem as RadFilterGroupExpressionItem).Expression.AddExpression(newExp);
                RadFilter1.RecreateControl();
            }



        }
        /// <summary>
        /// Filter mode fires the filter's apply command; collection mode rebinds the grid for the
        /// selected collection.
        /// </summary>
        protected void RadButtonPreview_Click(object sender, EventArgs e)
        {
            if (RadComboBoxType.SelectedValue == "filter")
            {
                RadFilter1.FireApplyCommand();
                string exp = RadFilter1.SaveSettings();
            }
            else
            {
                RadGridComputers.Rebind();
            }
        }


        /// <summary>
        /// Lazily loads the portal computer list once, caching it in the field and in Session under
        /// the user's "_Computers" key.
        /// </summary>
        private IList<ComputerItem> GetComputers()
        {
            if (computers == null)
            {
                computers = GlobalSettings.PortalComputerList();
                Session[User.Identity.Name + "_Computers"] = computers;
            }
            return computers;
        }
    }
}
