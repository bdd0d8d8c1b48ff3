/*
 * Manages direct membership of resources in the collections under the configured root: a tree
 * lists the collections, and two grids show the resources inside and outside the selected one. On
 * first load LoadTreeview builds the tree, selects the root's first child and calls
 * RadTreeViewMenu_NodeClick, which rebinds both grids. Each grid's NeedDataSource then queries by
 * RadTreeView1.SelectedNode.Value, so every grid read depends on a node being selected. Toolbar
 * handlers add or remove the checked rows through AddComputer and RemoveComputer, list any
 * failures in a notification, and refresh through ReselectTreenode. A context menu opens the
 * schedule page for a node.
 */
#region Imports

using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using System.Threading;


#endregion

namespace GarneRel.UI.Pages.ServiceWindow
{
    public class collection : Core.UI.BasePage
    {
        #region Controls

        protected RadCodeBlock RadCodeBlock1;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelServiceWindows;
        protected RadTreeView RadTreeView1;
        protected RadTreeViewContextMenu MainContextMenu;
        protected RadToolBar RadToolBar1;
        protected RadAjaxPanel RadAjaxPanelServiceWindows1;
        protected RadGrid RadDataGridAvailableComputers;
        protected RadToolBar RadToolBar2;
        protected RadAjaxPanel RadAjaxPanel2;
        protected RadGrid RadDataGridLinkedComputers;
        protected RadToolBar RadToolBar6;

        #endregion

        #region Variables

        DataTable computersInCollection = new DataTable();
        DataTable computersNotInCollection = new DataTable();
        DataTable _computerDt = new DataTable();
        bool ViewPermission = false;

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Computed on every request, postbacks included, from admin status or class-level
                // view permission.
                ViewPermission = IsSystemAdmin || HasClassPermission(global::GarneRel.Core.Security.PermissionType.view);

                if (!IsPostBack)
                {
                    LoadTreeview();
                }
            }
            catch (Exception ex)
            {
                Core.Logging.AddNew(Core.LogType.System, "Error in Pages.ServiceWindow.Page_Load Error: " + ex.Message, Core.LogLevel.Error);
            }
        }

        protected void CheckAll_CheckChanged(object sender, EventArgs e)
        {
           
        }

        #region Datagrids

        /// <summary>
        /// Raised whenever the grid needs data, including after Rebind. A failed query yields null
        /// from the helper, so the grid gets no data.
        /// </summary>
        protected void RadDataGridAvailableComputers_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            RadDataGridAvailableComputers.DataSource = GetComputersNotInCollection();
        }

        protected void RadDataGridAvailableComputers_ItemCreated(object sender, GridItemEventArgs e)
        {
            

        }

        protected void RadDataGridAvailableComputers_ItemCommand(object sender, GridCommandEventArgs e)
        {

         
        }
        /// <summary>
        /// ResourceType arrives as a numeric code and is replaced with a label and matching icon: 3
        /// becomes User Group, 4 User and 5 System. Any other code becomes unknown and keeps the
        /// default icon. The add handler later reads this label back from the cell.
        /// </summary>
        protected void RadDataGridAvailableComputers_ItemDataBound(object sender, GridItemEventArgs e)
        {
            try
            {

                if (e.Item is GridDataItem)
                {
                    GridDataItem item = (GridDataItem)e.Item;

                    Image image = (Image)item["Image"].FindControl("Image1");
                    string _resourceType = item["ResourceType"].Text;
                    if (_resourceType.ToLower() == "3")
                    {
                        item["ResourceType"].Text = "User Group";
                        image.ImageUrl = "~/Gfx/Icons/16x16/ad_cn.png";
                    }
                    else if (_resourceType.ToLower() == "4")
                    {
                        item["ResourceType"].Text = "User";
                        image.ImageUrl = "~/Gfx/Icons/16x16/User.png";
                    }
                    else if (_resourceType.ToLower() == "5")
                    {
                        item["ResourceType"].Text = "System";
                        image.ImageUrl = "~/Gfx/Icons/16x16/Computer.png";
                    }
                    else
                    {
                        item["ResourceType"].Text = "unknown";
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        protected void RadDataGridLinkedComputers_ItemCreated(object sender, GridItemEventArgs e)
        {
        }

        protected void RadDataGridLinkedComputers_ItemCommand(object sender, GridCommandEventArgs e)
        {


        }
        protected void RadDataGridLinkedComputers_ItemCreated1(object sender, GridItemEventArgs e)
        {
        }

        /// <summary>
        /// Same code-to-label mapping as the available grid, so both grids show the same labels.
        /// </summary>
        protected void RadDataGridLinkedComputers_ItemDataBound(object sender, GridItemEventArgs e)
        {
            try
            {

                if (e.Item is GridDataItem)
                {
                    GridDataItem item = (GridDataItem)e.Item;

                    Image image = (Image)item["Image"].FindControl("Image1");
                    string _resourceType = item["ResourceType"].Text;
                    if (_resourceType.ToLower() == "3")
                    {
                        item["ResourceType"].Text = "User Group";
                        image.ImageUrl = "~/Gfx/Icons/16x16/ad_cn.png";
                    }
                    else if (_resourceType.ToLower() == "4")
                    {
                        item["ResourceType"].Text = "User";
                        image.ImageUrl = "~/Gfx/Icons/16x16/User.png";
                    }
                    else if (_resourceType.ToLower() == "5")
                    {
                        item["ResourceType"].Text = "System";
                        image.ImageUrl = "~/Gfx/Icons/16x16/Computer.png"; ;
                    }
                    else
                    {
                        item["ResourceType"].Text = "unknown";
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }

        }

        protected void RadDataGridLinkedComputers_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            RadDataGridLinkedComputers.DataSource = GetComputersFromCollection();

        }

        #endregion

        /// <summary>
        /// Errors, for example from there being no selected node, are logged and turn into a null
        /// data source instead of failing the request.
        /// </summary>
        private DataTable GetComputersNotInCollection()
        {
            try
            {
                return global::GarneRel.ConfigMgr.Query.GetComputersNotInCollection(RadTreeView1.SelectedNode.Value);
            }
            catch (Exception ex)
            {
                Core.Logging.AddNew(Core.LogType.System, "Error in Pages.ServiceWindow.GetComputersNotInCollection Error: " + ex.Message, Core.LogLevel.Error);
                return null;
            }
        }

        private DataTable GetComputersFromCollection()
        {
            try
            {
                return global::GarneRel.ConfigMgr.Query.GetComputersFromCollection(RadTreeView1.SelectedNode.Value);
            }
            catch (Exception ex)
            {
                Core.Logging.AddNew(Core.LogType.System, "Error in Pages.ServiceWindow.GetComputersFromCollection Error: " + ex.Message, Core.LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Rebind makes each grid raise NeedDataSource again, which queries afresh for the node
        /// selected at that moment.
        /// </summary>
        private void RebindLists()
        {
            computersInCollection = GetComputersFromCollection();
            computersNotInCollection = GetComputersNotInCollection();

            RadDataGridLinkedComputers.Rebind();
            RadDataGridAvailableComputers.Rebind();

        }

        private void LoadTreeview()
        {
            try
            {
                // An empty root setting shows only a warning and leaves the tree and grids empty.
                if(Core.Settings.ServiceWindowCollection.Trim() == "")
                {
                    gui.ShowNotification("Please set the 'Root Service Window Collection' in -> Settings -> Configuration Manager -> Collections", Core.GUI.RadAlertIconType.Warning, this.Page, null, null);
                }
                else
                {
                    string CollectionName = string.Empty;
                    string CollectionID = string.Empty;

                    Telerik.Web.UI.RadTreeNode treenode = new Telerik.Web.UI.RadTreeNode();

                    // Root lookup follows two branches: in the IsConfigMgr2012Plus branch the
                    // root's node value is a console folder ID, otherwise it is a collection ID.
                    if (Core.GlobalSettings.IsConfigMgr2012Plus())
                    {
                        var folder = new GarneRel.Core.Folder();
                        string FolderName = GarneRel.Core.Settings.ServiceWindowCollection;
                        int FolderID = folder.GetConsoleFolderID(FolderName, (int)GarneRel.ConfigMgr.Query.FolderType.SMS_Collection_Device);
                        CollectionName = FolderName;
                        CollectionID = FolderID.ToString();
                       
                    }
                    else
                    {
                        GarneRel.ConfigMgr.Collections.collection RootColection = GarneRel.ConfigMgr.Collections.collection.GetServiceWindowCollection();
                        CollectionName = RootColection.Name;
                        CollectionID = RootColection.Id;
                    }

                    treenode.Text = CollectionName;
                    treenode.Value = CollectionID;
                    treenode.Expanded = true;
                    treenode.ImageUrl = "~/Gfx/Icons/16x16/Computer.png";
                    RadTreeView1.Nodes.Add(treenode);

                    AddTreenode(CollectionID, treenode);

                    // The root's first child becomes the initial selection, and its grids load at
                    // once through a direct call to the click handler. This assumes the root has a
                    // child; any error here is caught and logged below.
                    RadTreeView1.Nodes[0].Nodes[0].Selected = true;
                    RadTreeViewMenu_NodeClick(null, new Telerik.Web.UI.RadTreeNodeEventArgs(RadTreeView1.Nodes[0].Nodes[0]));
                }

            }
            catch (Exception ex)
            {
                Core.Logging.AddNew(Core.LogType.System, "Error in Pages.ServiceWindow.LoadTreeview Error: " + ex.Message, Core.LogLevel.Error);
            }
        }


        /// <summary>
        /// Ignores its arguments, because the grids follow RadTreeView1.SelectedNode; callers must
        /// select the node before calling it.
        /// </summary>
        protected void RadTreeViewMenu_NodeClick(object sender, Telerik.Web.UI.RadTreeNodeEventArgs e)
        {
            RebindLists();
        }

        /// <summary>
        /// Refreshes both grids for the node still selected after an add or a remove.
        /// </summary>
        private void ReselectTreenode()
        {
            try
            {
                RadTreeViewMenu_NodeClick(null, new Telerik.Web.UI.RadTreeNodeEventArgs(RadTreeView1.SelectedNode));
            }
            catch (Exception)
            {
                
                throw;
            }
            
        }

        private void AddTreenode(string parentCollectionID, Telerik.Web.UI.RadTreeNode treenode)
        {
            // One level of folder members with SiteID as value in the IsConfigMgr2012Plus branch;
            // the other branch recurses through child collections to full depth.
            if (Core.GlobalSettings.IsConfigMgr2012Plus())
            {
                var ds = GarneRel.ConfigMgr.Query.GetFolderCollections(int.Parse(parentCollectionID));

                foreach (DataRow row in ds.Rows)
                {
                    Telerik.Web.UI.RadTreeNode newTreenode = new Telerik.Web.UI.RadTreeNode();
                    newTreenode.Text = row["CollectionName"].ToString();
                    newTreenode.Value = row["SiteID"].ToString();

                    newTreenode.ImageUrl = "~/Gfx/Icons/16x16/Computer.png";

                    treenode.Nodes.Add(newTreenode);
                }
            }
            else
            {
                foreach (var collection in global::GarneRel.ConfigMgr.Collections.collection.GetCollectionFromParent(parentCollectionID))
                {

                    Telerik.Web.UI.RadTreeNode newTreenode = new Telerik.Web.UI.RadTreeNode();
                    newTreenode.Text = collection.Name;
                    newTreenode.Value = collection.Id;

                    newTreenode.ImageUrl = "~/Gfx/Icons/16x16/Computer.png";

                    treenode.Nodes.Add(newTreenode);

                    AddTreenode(collection.Id, newTreenode);
                }
            }
        }

        protected void RadToolBarResourcesFooter_AvailableComputers(object sender, RadToolBarEventArgs e)
        {

            int count = 0;
            string computers = "The following resources was not added to the collection!<br>";
            RadToolBarButton item = (RadToolBarButton)e.Item;
            // Command names are compared case-insensitively, and any other button on this toolbar
            // does nothing.
            if (item.CommandArgument.ToLower() == "AddComputers".ToLower())
            {
                foreach (GridDataItem gridItem in RadDataGridAvailableComputers.Items)
                {
                    // The first control in the select column is taken as the row checkbox, and
                    // only checked rows are sent to AddComputer.
                    CheckBox check = (CheckBox)gridItem["ClientSelectColumn1"].Controls[0];

                    if (check.Checked)
                    {
                        // ResourceType here is the label written in ItemDataBound, which
                        // AddComputer maps back to a class name.
                        if (!AddComputer(gridItem["ResourceId"].Text, gridItem["ResourceType"].Text, RadTreeView1.SelectedNode.Value))
                        {
                            count += 1;
                            computers = computers + gridItem["ResourceId"].Text + "<br>";

                        }
                    }
                }

                // If rows with IDs 10 and 11 fail, the warning lists both under its heading line.
                // With no failures, the success notice shows instead.
                if (count > 0)
                {
                    gui.ShowNotification(computers, Core.GUI.RadAlertIconType.Warning, this.Page, null, null);
                }
                else
                {
                    gui.ShowNotification("All resources was successfully added.", Core.GUI.RadAlertIconType.OK, this.Page, null, null);
                }
                ReselectTreenode();
                
            }
    
        }

        protected void RadToolBarResourcesFooter_LinkedComputers(object sender, RadToolBarEventArgs e)
        {

            int count = 0;
            string computers = "The following resources was not removed from the collection!<br>";
            RadToolBarButton item = (RadToolBarButton)e.Item;
            // Unlike the add handler, the notification and refresh below run for every button.
            // With any other command argument no row is processed and count stays 0, so the
            // success notice shows.
            if (item.CommandArgument.ToLower() == "RemoveComputers".ToLower())
            {
                foreach (GridDataItem gridItem in RadDataGridLinkedComputers.Items)
                {
                    CheckBox check = (CheckBox)gridItem["ClientSelectColumn1"].Controls[0];

                    if (check.Checked)
                    {
                        // Removal goes by the name column, not by the resource ID used when
                        // adding.
                        if (!RemoveComputer(gridItem["name"].Text, RadTreeView1.SelectedNode.Value))
                        {
                            count += 1;
                            computers = computers + gridItem["name"].Text + "<br>";

                        }
                    }
                }
            }
            if (count > 0)
            {
                gui.ShowNotification(computers, Core.GUI.RadAlertIconType.Warning, this.Page, null, null);
            }
            else
            {
                gui.ShowNotification("All resources was successfully removed.", Core.GUI.RadAlertIconType.OK, this.Page, null, null);

            }
            Thread.Sleep(3000);
            ReselectTreenode();
        }


        #region Computer / Device

        /// <summary>
        /// Maps a label back to a class name; an unknown label leaves an empty string, which is
        /// passed on unchanged. A non-numeric ID makes uint.Parse throw inside the try, so the row
        /// counts as failed. Membership is updated right after the rule is created. Any failure is
        /// logged and gives false.
        /// </summary>
        private bool AddComputer(string resourceId, string ResourceType, string collectionId)
        {
            string _resourceType = "";
            if (ResourceType == "User Group")
            {
                _resourceType = "SMS_R_UserGroup";
            }
            else if (ResourceType == "User")
            {
                _resourceType = "SMS_R_User";
            }
            else if (ResourceType == "System")
            {
                _resourceType = "SMS_R_System";
            }

            try
            {
                GarneRel.Core.Collection col = new Core.Collection();
                col.CreateDirectRule(collectionId, _resourceType, uint.Parse(resourceId));
                col.UpdateCollectionMembership(collectionId);
                
                return true;
            }
            catch (Exception ex)
            {
                Core.Logging.AddNew(Core.LogType.System, "Error in Pages.ServiceWindow.AddComputer Error: " + ex.Message, Core.LogLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Deletes the direct rule by name through a Computer object bound to the configured
        /// server. No membership update is requested here. Any exception is logged and gives false.
        /// </summary>
        private bool RemoveComputer(string name, string collectionId)
        {
            try
            {
                GarneRel.Core.Computer col = new Core.Computer(Core.Settings.ConfigMgr_Server);
                
                col.DeleteDirectRule(collectionId, name);
                
                return true;
            }
            catch (Exception ex)
            {
                Core.Logging.AddNew(Core.LogType.System, "Error in Pages.ServiceWindow.RemoveComputer Error: " + ex.Message, Core.LogLevel.Error);
            }
            return false;
        }

        #endregion

        #region Headers

        protected void RadToolBarResourcesHeader_ButtonClick(object sender, RadToolBarEventArgs e)
        {
        }


        #endregion

        /// <summary>
        /// Only the maintainceWindows item has any effect. It opens the schedule page in a movable,
        /// closable, resizable window, with the clicked node's value passed as collectionId; other
        /// menu values are ignored.
        /// </summary>
        protected void RadTreeView1_ContextMenuItemClick(object sender, Telerik.Web.UI.RadTreeViewContextMenuEventArgs e)
        {
            Telerik.Web.UI.RadTreeNode node = e.Node;

            string value = e.MenuItem.Value;

            switch (value)
            {
                case "maintainceWindows":
                    gui.OpenRadWindow("/pages/servicewindow/schedule.aspx?collectionId=" + e.Node.Value, 500, 650, "Schedule", true, Telerik.Web.UI.WindowBehaviors.Move | Telerik.Web.UI.WindowBehaviors.Close | Telerik.Web.UI.WindowBehaviors.Resize, false, this.Page);
                    
                    break;
            }
        }
    }
}
