/*
 * Code-behind for the deploy wizard's target-selection step, which fills the resource grid and the
 * collection browser. A department pick, a deployment scope or a WQL query yields computer or user
 * items, kept only when they match the portal's own user or computer lists. The results are
 * written to per-user cache entries keyed by the signed-in identity name. After each selection
 * change the grid's data source is cleared, CheckData runs and the grid rebinds. The collection
 * tree loads folders lazily on server callbacks, and each click fills RadGridCollections from a
 * member-count table filtered by the RBAC collection list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarneRel.Core;
using GarneRel.Core.DAL;
using System.Collections;
using Telerik.Web.UI;
using GarneRel.Core.Database;
using System.Data;
using GarneRel.ConfigMgr;

namespace GarneRel.UI.Pages.Distribution
{
    using Query = GarneRel.ConfigMgr.Query;
    using Settings = GarneRel.Core.Settings;
    public partial class DeployWizard : GarneRel.Core.UI.BaseDialog
    {
        #region Main methods

        /// <summary>
        /// Runs a WQL query for user resources on the configured server and returns the matching
        /// portal UserItems. Resource IDs with no portal user are dropped, and an ID returned twice
        /// adds its users twice.
        /// </summary>
        private List<UserItem> GetUserQueryResult(string wqlQueryExpression)
        {

            var result = new List<UserItem>();
            try
            {
                var Computer = new GarneRel.Core.Computer(Settings.ConfigMgr_Server);
                var allPortalUsers = GlobalSettings.PortalUserList();
                // The query yields resource IDs only, and the portal user list supplies the
                // UserItem objects.
                var ResourceIDList = Computer.WMIGetAllUsersFromQuery(wqlQueryExpression);

                // A null result from the query becomes an empty list, so callers never receive
                // null from this method.
                if (ResourceIDList == null)
                    return new List<UserItem>();

                foreach (var resourceID in ResourceIDList)
                {
                    // The IDs are compared as strings, because UserItem.ResourceID is a string.
                    var matchingUsers = allPortalUsers.Where(usr => usr.ResourceID == resourceID.ToString());
                    if (matchingUsers != null)
                    {
                        foreach (var usr in matchingUsers)
                            result.Add(usr);
                    }

                }
            }
            catch (Exception e)
            {
                // Any failure is rethrown as a plain Exception that carries only the original
                // message, so callers see no inner exception.
                throw new Exception(e.Message);
            }

            return result;
        }

        /// <summary>
        /// Runs a WQL query for user groups on the configured server and returns the group names
        /// unchanged, or an empty list when the query returns null.
        /// </summary>
        private List<string> GetUserGroupQueryResult(string wqlQueryExpression)
        {

            var result = new List<string>();
            try
            {
                var Computer = new GarneRel.Core.Computer(Settings.ConfigMgr_Server);
                var userGroupNames = Computer.WMIGetAllUserGroupsFromQuery(wqlQueryExpression);

                if (userGroupNames == null)
                    return new List<string>();

                result = userGroupNames.ToList<string>();
            }
            catch (Exception e)
            {
                throw new Exception(e.Message);
            }

            return result;
        }

        #endregion

        #region Main controls

        /// <summary>
        /// Sets the resource-count label before rendering from one of three sources: the grid's own
        /// filtered rows, the current filtered resource list, or the full resource list.
        /// </summary>
        protected void RadGridResource_PreRender(object sender, EventArgs e)
        {
            // When a filter is applied
            if (RadGridResource.MasterTableView.FilterExpression != String.Empty)
            {
                // With paging on, MasterTableView.Items would hold only the current page, so
                // paging is switched off and the grid rebound to count every row that passes the
                // filter. Paging is then restored and the grid rebound again for display.
                RadGridResource.AllowPaging = false;
                RadGridResource.Rebind();
                // The label uses the singular only for exactly one item, for example "1 resource"
                // but "0 resources" or "12 resources".
                labelResourceCount.Text = RadGridResource.MasterTableView.Items.Count + (RadGridResource.MasterTableView.Items.Count != 1 ? " resources" : " resource");
                RadGridResource.AllowPaging = true;
                RadGridResource.Rebind();
            }
            else if (currentFilterResourceList != null)
            {
                // When we have a filtered resource list
                labelResourceCount.Text = currentFilterResourceList.Count + (currentFilterResourceList.Count != 1 ? " resources" : " resource");
            }
            else
            {
                // With no data source or no resource list, the label keeps its earlier text.
                if(RadGridResource.DataSource != null && allResources != null)
                    labelResourceCount.Text = allResources.Count + (allResources.Count != 1 ? " resources" : " resource");
            }
        }

        #region Computers

        #region RootLevelComputers
        /// <summary>
        /// Handles a department chosen in the group tree. It caches the department's computers as
        /// the allowed computer list, then resets the other target pickers so that only one source
        /// is active.
        /// </summary>
        protected void RadDropDownTreeGroup_EntriesAdded(object sender, DropDownTreeEntriesEventArgs e)
        {
            var text = ((RadDropDownTree)sender).SelectedText;
            var id = ((RadDropDownTree)sender).SelectedValue;

            int value = 0;
            // A non-numeric tree value, or a department that is not found, clears the query type
            // and removes the cached allowed-computer entry.
            if (int.TryParse(id, out value))
            {
                var department = Department.GetItem(value);
                if (department != null)
                {
                    var dataSource = GarneRel.Core.DAL.Computer.GetFromDepartmentId(department.Id);
                    // This keeps only department computers that are not contained in
                    // GlobalSettings.PortalComputerList().
                    var departmentComputers = dataSource.Where(x => !GlobalSettings.PortalComputerList().Contains(x)).ToList();

                    // Cache entries are stored per user under the identity name, so concurrent
                    // users of the wizard do not share selections.
                    Caching.AddCustom("allowedComputer", Page.User.Identity.Name, departmentComputers);
                    currentQueryType = "Computer";
                }
                else
                {
                    currentQueryType = String.Empty;
                    Caching.RemoveCustom("allowedComputer", Page.User.Identity.Name);
                }
            }
            else
            { 
                currentQueryType = String.Empty;
                Caching.RemoveCustom("allowedComputer", Page.User.Identity.Name); 
            }

            // The query tree and the scope combo are cleared, and the cached distribution
            // resources are dropped. CheckData then runs and the grid rebinds from an empty data
            // source.
            RadDropDownTreeQueries.Entries.Clear();
            RadComboBoxDeploymentScopes.Text = String.Empty;
            Caching.RemoveCustom("allDistributionResources", Page.User.Identity.Name);
            RadGridResource.DataSource = null;
            CheckData();
            RadGridResource.Rebind();
        }


        /// <summary>
        /// Resolves the chosen deployment scope into computers or users, caches them as the allowed
        /// lists and sets currentQueryType to "Computer", "User" or empty.
        /// </summary>
        protected void RadComboBoxDeploymentScopes_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // This is set before any validation, so it stays true even when the scope turns out to
            // be invalid.
            scopeChanged = true;
            var text = ((RadComboBox)sender).Text;
            var id = ((RadComboBox)sender).SelectedValue;

            int value = 0;
            // The scope ID is the text after the last underscore, for example "scope_12" gives 12.
            // Without an underscore, LastIndexOf returns -1, so the whole value is parsed.
            if (int.TryParse(id.Substring(id.LastIndexOf("_") + 1), out value))
            {
                var scope = DistributionScope.GetItem(value);
                if (scope != null)
                {
                    var searchComputers = false;
                    var searchUsers = false;
                    isDeploymentScope = true;

                    // The "demand" method searches both kinds of resource. Otherwise the
                    // collection type decides, and any value other than "user" means computers.
                    if (RadioButtonListDeploymentMethod.SelectedValue == "demand")
                    {
                        searchComputers = true;
                        searchUsers = true;
                    }
                    else {
                        if (RadComboBoxCollectionType.SelectedValue == "user")
                            searchUsers = true;
                        else
                            searchComputers = true;
                    }

                    IList<ComputerItem> computers = new List<ComputerItem>();
                    IList<UserItem> users = new List<UserItem>();

                    // A filter scope is evaluated against the portal lists. Computers are tried
                    // first, and users are loaded only if no computers were found.
                    if (scope.Type == "Filter")
                    {
                        if (searchComputers && scope.ResourceType == (int)PortalResourceType.TargetComputers)
                        {
                            isComputerScope = true;
                            // A null result from the filter keeps the empty list, so the count
                            // checks below never meet null.
                            computers = (IList<GarneRel.Core.DAL.ComputerItem>)GarneRel.Core.DAL.Computer.GetFilteredResources3(scope.Filter, GlobalSettings.PortalComputerList()) ?? computers;
                        }

                        if (searchUsers && scope.ResourceType == (int)PortalResourceType.TargetUsers)
                        {
                            isUserScope = true;
                            if (computers.Count == 0)
                                users = (IList<GarneRel.Core.DAL.UserItem>)GarneRel.Core.DAL.User.GetFilteredUsers(scope.Filter, GlobalSettings.PortalUserList()) ?? users;
                        }
                    }
                    else {
                        // A collection scope reads the collection's resources and keeps the portal
                        // computers whose ResourceID matches a row. This happens regardless of
                        // searchComputers.
                        DataTable ScopeCollections = Query.GetResourcesFromCollection(scope.CollectionID);
                        foreach (DataRow DR in ScopeCollections.Rows)
                        {
                            // Is this a computer collection? Then check to see if we have the right to query on computers...
                            var matchingComputers = GlobalSettings.PortalComputerList().Where(cmp => cmp.ResourceID == DR["ResourceID"].ToString());
                            if (matchingComputers != null) {
                                foreach (var res in matchingComputers)
                                    computers.Add(res);
                            }
                        }

                        // The collection's users are read only when no computer matched, so a
                        // collection yields either computers or users, never both.
                        if (computers.Count == 0)
                        {
                            ScopeCollections = Query.GetUsersFromCollection(scope.CollectionID);
                            // if computers is empty, we might have user resources.
                            foreach (DataRow DR in ScopeCollections.Rows)
                            {
                                var matchingUsers = GlobalSettings.PortalUserList().Where(usr => usr.ResourceID == DR["ResourceID"].ToString());
                                if (matchingUsers != null)
                                {
                                    foreach (var usr in matchingUsers)
                                        users.Add(usr);
                                }
                            }
                        }                       
                    }

                    // None of the above, need to clear the current cached object lists
                    if(users.Count == 0 && computers.Count == 0)
                    { 
                        // Both lists are empty here, but the blocks below still run afterwards, so
                        // the final cache and query type come from them.
                        ClearDeploymentScope();
                        currentQueryType = String.Empty;
                        Caching.AddCustom("allowedComputers", Page.User.Identity.Name, new List<ComputerItem>());
                        Caching.AddCustom("allowedUsers", Page.User.Identity.Name, new List<UserItem>());
                        Caching.RemoveCustom("allDistributionResources", Page.User.Identity.Name);
                    }

                    // Computer scope:
                    if (searchComputers && users.Count == 0)
                    {
                        // This branch is taken whenever computers are searched and no users were
                        // found, even if the computer list is empty. The computers are cached and
                        // the user list is emptied.
                        Caching.AddCustom("allowedComputers", Page.User.Identity.Name, computers);
                        Caching.AddCustom("allowedUsers", Page.User.Identity.Name, new List<UserItem>());
                        Caching.RemoveCustom("allDistributionResources", Page.User.Identity.Name);

                        currentQueryType = "Computer";
                        isUserScope = false;
                    }// User scope now..
                    else
                    {
                        // Users win only when the method permits user targets, and the allowed
                        // computer list is then emptied.
                        if (searchUsers)
                        {
                            Caching.AddCustom("allowedUsers", Page.User.Identity.Name, users);
                            Caching.AddCustom("allowedComputers", Page.User.Identity.Name, new List<ComputerItem>());
                            Caching.RemoveCustom("allDistributionResources", Page.User.Identity.Name);
                            currentQueryType = "User";
                            isComputerScope = false;
                        }// Failsafe
                        else
                        {
                            // This is reached when users were found but only computers may be
                            // targeted. An example is a user collection chosen while the method is
                            // not "demand" and the collection type is not "user": the scope is
                            // cleared instead of targeting users.
                            ClearDeploymentScope();
                            currentQueryType = String.Empty;
                            Caching.AddCustom("allowedComputers", Page.User.Identity.Name, new List<ComputerItem>());
                            Caching.AddCustom("allowedUsers", Page.User.Identity.Name, new List<UserItem>());
                            Caching.RemoveCustom("allDistributionResources", Page.User.Identity.Name);
                        }
                    }
                }
                else
                {
                    // The scope ID was numeric but no scope exists for it, so all scope state and
                    // the allowed lists are reset.
                    ClearDeploymentScope();
                    currentQueryType = String.Empty;
                    Caching.AddCustom("allowedComputers", Page.User.Identity.Name, new List<ComputerItem>());
                    Caching.AddCustom("allowedUsers", Page.User.Identity.Name, new List<UserItem>());
                    Caching.RemoveCustom("allDistributionResources", Page.User.Identity.Name);
                }
            }
            else
            {
                // A scope value with no numeric suffix resets everything in the same way as an
                // unknown scope.
                ClearDeploymentScope();
                currentQueryType = String.Empty;
                Caching.AddCustom("allowedComputers", Page.User.Identity.Name, new List<ComputerItem>());
                Caching.AddCustom("allowedUsers", Page.User.Identity.Name, new List<UserItem>());
                Caching.RemoveCustom("allDistributionResources", Page.User.Identity.Name);
            }

            // Department and query selections are cleared so the scope is the only active source,
            // and then the grid is rebuilt as in the department handler.
            RadDropDownTreeGroup.Entries.Clear();
            RadDropDownTreeQueries.Entries.Clear();
            RadGridResource.DataSource = null;
            CheckData();
            RadGridResource.Rebind();

        }

        /// <summary>
        /// Resets the three scope flags and removes this user's cached scope resources. It leaves
        /// currentQueryType and the allowed lists to the caller.
        /// </summary>
        private void ClearDeploymentScope() {
            isComputerScope = false;
            isUserScope = false;
            isDeploymentScope = false;
            Caching.RemoveCustom("DSResources", Page.User.Identity.Name);
        }

        /// <summary>
        /// Lazily fills a tree node on a server-side callback expand. Root nodes load folders, plus
        /// collections for users, and refresh the collection grid. Other nodes load child folders.
        /// </summary>
        protected void RadTreeViewCollections_NodeExpand(object sender, RadTreeNodeEventArgs e)
        {           
            // Root nodes are recognised by their fixed values "UserRoot" and "DeviceRoot". Folder
            // nodes carry their numeric container ID as the value.
            switch (e.Node.Value)
            {
                case "UserRoot":
                    currentObjectType = Folder.SMS_Collection_User;
                    AddRootFolders(e.Node, currentObjectType);
                    AddRootCollections(e.Node, (int)Core.Collection.CollectionType.User);
                    // Get documented count for collections in the root of ConfigMgr.
                    DataTable dt = Query.GetRootCollectionMemberCount((int)Core.Collection.CollectionType.User);
                    // Rows are walked backwards so that deleting one does not shift the index of
                    // rows still to be visited. For example, with collection IDs 5, 7 and 9 and an
                    // RBAC list of {7}, rows 9 and 5 go and 7 stays.
                    for (int i = dt.Rows.Count - 1; (i >= 0); i--)
                    {
                        DataRow dr = dt.Rows[i];
                        // check to see if whe have the right to view one or more root-collections
                        if (!GlobalSettings.RBACCollections().Contains(int.Parse(dr["CollectionID"].ToString())))
                        {
                            dr.Delete();
                        }
                    }
                    // AcceptChanges commits the deletions so that the stored table holds only
                    // permitted rows. A non-numeric CollectionID would make int.Parse throw.
                    dt.AcceptChanges();
                    ViewState["CurrentCollectionResult"] = dt;                    
                    RadGridCollections.Rebind();

                    break;

                case "DeviceRoot":
                    // The device root is filled only while it is the only node in the tree. Once
                    // folders have been added, later expands of it do nothing.
                    if (RadTreeViewCollections.GetAllNodes().Count == 1)
                    { 
                        currentObjectType = Folder.SMS_Collection_Device;
                        AddRootFolders(e.Node, currentObjectType);
                        // Get documented count for collections in the root of ConfigMgr.
                        DataTable dtDevice = Query.GetRootCollectionMemberCount((int)Core.Collection.CollectionType.Device);
                        for (int i = dtDevice.Rows.Count - 1; (i >= 0); i--)
                        {
                            DataRow dr = dtDevice.Rows[i];
                            // check to see if whe have the right to view one or more root-collections
                            if (!GlobalSettings.RBACCollections().Contains(int.Parse(dr["CollectionID"].ToString())))
                            {
                                dr.Delete();
                            }
                        }
                        dtDevice.AcceptChanges();
                        ViewState["CurrentCollectionResult"] = dtDevice;
                        RadGridCollections.Rebind();
                    }
                    break;

                // The overview node has no children to load.
                case "RootOverview":
                    return;

                // Nodes whose icon is the device or user collection icon are collections and have
                // no children. Only folder nodes query for subfolders.
                default:
                    // Load child folders
                    if (!e.Node.ImageUrl.EndsWith("diversity_16.png") & !e.Node.ImageUrl.EndsWith("directive_board2_16.png"))
                        GetCollectionsOrFolders(e.Node, currentObjectType);
                    break;
            }
        }

        /// <summary>
        /// Builds both root nodes with callback expansion but adds only one to the tree: the device
        /// root when devices is true, otherwise the user root.
        /// </summary>
        private void GetRootCollections(bool devices)
        {
            var assetRoot = new RadTreeNode("Assets and Compliance", "AssetRoot");
            assetRoot.ImageUrl = "/gfx/Icons/16x16/personal_record_16.png";

            var softwareLibraryRoot = new RadTreeNode("Software Library", "SoftwareLibraryRoot");
            softwareLibraryRoot.ImageUrl = "/gfx/Icons/16x16/deploysw.png";

            // Both roots share the text "Root" and differ only by value and icon. The expand and
            // click handlers switch on these values.
            var userCollections = new RadTreeNode("Root", "UserRoot");
            var deviceCollections = new RadTreeNode("Root", "DeviceRoot");

            userCollections.ImageUrl = "/gfx/Icons/16x16/directive_board2_16.png";
            // ServerSideCallBack makes an expand post back to RadTreeViewCollections_NodeExpand
            // instead of expanding on the client.
            userCollections.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
            deviceCollections.ImageUrl = "/gfx/Icons/16x16/diversity_16.png";
            deviceCollections.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
            // User collections are within the assetroot in ConfigMgr
            assetRoot.Nodes.Add(userCollections);
            assetRoot.Nodes.Add(deviceCollections);

            // If we are searching for devices, then willL add our Device Collection RootNode
            if (devices)
                RadTreeViewCollections.Nodes.Add(deviceCollections);
            else
                RadTreeViewCollections.Nodes.Add(userCollections);
        }


        #endregion

        #region Recursive Collections

        /// <summary>
        /// Adds child folder nodes under currentNode. Despite its name, it creates no collection
        /// nodes.
        /// </summary>
        private void GetCollectionsOrFolders(RadTreeNode currentNode, int objectType)
        {
            var folderID = 0;
            // A node value that cannot be parsed leaves folderID at 0, which is then passed to the
            // folder query as the parent.
            int.TryParse(currentNode.Value, out folderID);
            DataTable folders = Query.GetChildFolders(folderID, objectType);
            if (folders.Rows.Count > 0)
            {
                foreach (DataRow dr in folders.Rows)
                {
                    var folderNode = new RadTreeNode(dr["Name"].ToString(), dr["ContainerNodeID"].ToString());
                    folderNode.ImageUrl = "/gfx/Icons/16x16/folder2_16.png";
                    folderNode.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                    // Category records the object type as a string on each folder node.
                    folderNode.Category = objectType.ToString();
                    currentNode.Nodes.Add(folderNode);
                }
            }
                
        }

        /// <summary>
        /// Adds a leaf node for each root collection of the given type that the RBAC collection
        /// list permits.
        /// </summary>
        private void AddRootCollections(RadTreeNode currentNode, int objectType)
        {
            DataTable collections = Query.GetRootCollections(objectType); 
            // Rows are removed backwards and then committed, in the same way as in the expand
            // handler.
            for (int i = collections.Rows.Count - 1; (i >= 0); i--)
            {
                DataRow dr = collections.Rows[i];
                // check to see if whe have the right to view one or more root-collections
                if (!GlobalSettings.RBACCollections().Contains(int.Parse(dr["CollectionID"].ToString())))
                {
                    dr.Delete();
                }
            }
            collections.AcceptChanges();

            foreach (DataRow collection in collections.Rows)
            {
                // The node value is the CollectionID. No expand mode is set, so the node does not
                // post back for children.
                var collectionNode = new RadTreeNode(collection["Name"].ToString(), collection["CollectionID"].ToString());
                if (objectType == Folder.SMS_Collection_Device)
                    collectionNode.ImageUrl = "/gfx/Icons/16x16/diversity_16.png";
                else
                    collectionNode.ImageUrl = "/gfx/Icons/16x16/directive_board2_16.png";

                // The icon set above is what NodeExpand's default branch uses to recognise this
                // node as a collection.
                collectionNode.Category = objectType.ToString();
                currentNode.Nodes.Add(collectionNode);
            }
        }

        /// <summary>
        /// Adds the top-level folders for an object type under currentNode, each able to expand
        /// through a server callback.
        /// </summary>
        private void AddRootFolders(RadTreeNode currentNode, int objectType)
        {
            DataTable folders = Query.GetRootFolders(objectType);
            foreach (DataRow dr in folders.Rows)
            {
                var folderNode = new RadTreeNode(dr["Name"].ToString(), dr["ContainerNodeID"].ToString());
                // Root folders get folder_16.png, while child folders from GetCollectionsOrFolders
                // get folder2_16.png.
                folderNode.ImageUrl = "/gfx/Icons/16x16/folder_16.png";
                folderNode.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                folderNode.Category = objectType.ToString();
                currentNode.Nodes.Add(folderNode);
            }
        }


        /// <summary>
        /// Fills RadGridCollections with member counts for the clicked node. Roots load root
        /// collections, and folders load the collections in that folder, always filtered by the
        /// RBAC collection list.
        /// </summary>
        protected void RadTreeViewCollections_NodeClick(object sender, RadTreeNodeEventArgs e)
        {
            switch (e.Node.Value)
            {
                case "UserRoot":
                    currentObjectType = Folder.SMS_Collection_User;
                    DataTable dt = Query.GetRootCollectionMemberCount((int)Core.Collection.CollectionType.User);
                    for (int i = dt.Rows.Count - 1; (i >= 0); i--)
                    {
                        DataRow dr = dt.Rows[i];
                        // check to see if whe have the right to view one or more root-collections
                        if (!GlobalSettings.RBACCollections().Contains(int.Parse(dr["CollectionID"].ToString())))
                        {
                            dr.Delete();
                        }
                    }
                    dt.AcceptChanges();
                    ViewState["CurrentCollectionResult"] = dt;                    
                    RadGridCollections.Rebind();
                    // Only the user-root branch also calls DataBind after Rebind.
                    RadGridCollections.DataBind();
                    break;

                case "DeviceRoot":
                    currentObjectType = Folder.SMS_Collection_Device;
                    DataTable dtDevice = Query.GetRootCollectionMemberCount((int)Core.Collection.CollectionType.Device);
                    for (int i = dtDevice.Rows.Count - 1; (i >= 0); i--)
                    {
                        DataRow dr = dtDevice.Rows[i];
                        // check to see if whe have the right to view one or more root-collections
                        if (!GlobalSettings.RBACCollections().Contains(int.Parse(dr["CollectionID"].ToString())))
                        {
                            dr.Delete();
                        }
                    }
                    dtDevice.AcceptChanges();
                    ViewState["CurrentCollectionResult"] = dtDevice;
                    RadGridCollections.Rebind();
                    break;

                case "RootOverview":
                    return;

                default:
                    // A folder value that cannot be parsed gives folder ID 0.
                    var folderID = 0;
                    int.TryParse(e.Node.Value, out folderID);
                    // The folder lookup uses currentObjectType as it was set earlier by a root
                    // click, a root expand or SetCollectionDataSource, so it must match the tree
                    // being browsed.
                    DataTable dtCollections = Query.GetCollectionsMemberCountByFolderID(folderID, currentObjectType);

                    for (int i = dtCollections.Rows.Count - 1; (i >= 0); i--)
                    {
                        DataRow dr = dtCollections.Rows[i];
                        // check to see if whe have the right to view one or more root-collections
                        if (!GlobalSettings.RBACCollections().Contains(int.Parse(dr["CollectionID"].ToString())))
                        {
                            dr.Delete();
                        }
                    }
                    dtCollections.AcceptChanges();
                    ViewState["CurrentCollectionResult"] = dtCollections;
                    RadGridCollections.Rebind();
                    
                    break;
            }
        }

        #endregion


        /// <summary>
        /// Rebuilds the collection tree for the chosen collection type, records the resource type
        /// in the hidden field, and loads the root collection counts into the grid.
        /// </summary>
        private void SetCollectionDataSource()
        {
            // The tree is cleared first, so GetRootCollections leaves exactly one root node and
            // the count check below passes.
            RadTreeViewCollections.Nodes.Clear();

            // The tree starts from the device root node for "device" and from the user root node
            // otherwise. The object type and the hidden field follow the same selection.
            GetRootCollections(RadComboBoxCollectionType.SelectedValue == "device");

            // Only the root node, add folders
            if (RadTreeViewCollections.Nodes.Count == 1)
            {

                // "device" maps to device collections and the "Computer" resource type. Any other
                // value maps to user collections and "User".
                if (RadComboBoxCollectionType.SelectedValue == "device")
                {
                    currentObjectType = Folder.SMS_Collection_Device;
                    HiddenFieldSelectedResourceType.Value = "Computer";
                }
                else
                {
                    currentObjectType = Folder.SMS_Collection_User;
                    HiddenFieldSelectedResourceType.Value = "User";
                }

                // Add the root folders
                AddRootFolders(RadTreeViewCollections.Nodes[0], currentObjectType);
                // Root folders are added before the tree is expanded, so a device root already
                // holds children and NodeExpand's single-node check will not reload it.
                RadTreeViewCollections.ExpandAllNodes();

                // Get documented count for collections in the root of ConfigMgr.
                DataTable dt = Query.GetRootCollectionMemberCount( currentObjectType == Folder.SMS_Collection_Device ? (int)Core.Collection.CollectionType.Device : (int)Core.Collection.CollectionType.User);
                // Only root collections the RBAC list permits stay in the table stored for the
                // grid.
                for (int i = dt.Rows.Count - 1; (i >= 0); i--)
                {
                    DataRow dr = dt.Rows[i];
                    // check to see if whe have the right to view one or more root-collections
                    if (!GlobalSettings.RBACCollections().Contains(int.Parse(dr["CollectionID"].ToString())))
                    {
                        dr.Delete();
                    }
                }
                dt.AcceptChanges();
                ViewState["CurrentCollectionResult"] = dt;
                RadGridCollections.Rebind();
            }
        }

        /// <summary>
        /// A change of collection type rebuilds the whole tree and grid.
        /// </summary>
        protected void RadComboBoxCollectionType_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            SetCollectionDataSource();
        }

        #region Popup buttons

        /// <summary>
        /// Opens the import page in an 800 by 500 modal window, with OnClientClose named as the
        /// client-side handler that runs when it closes.
        /// </summary>
        protected void RadButtonImport_Click(object sender, EventArgs e)
        {
            gui.OpenRadWindow("/pages/distribution/importresources.aspx", 800, 500, "Import resources", true, "OnClientClose", this.Page);
        }

        #endregion

        #endregion

        #endregion
    }
}
