/*
 * Lets a user pick which collections, from a tree under the configured root, should hold a single
 * resource, and hands that choice back to the page that opened it. Page_Load works out the
 * resource ID from the query string. On first load, LoadTreeview builds the tree through
 * AddTreenode, and each node passes through CkeckNode so that collections already holding the
 * resource start checked. The OK and Cancel handlers write the result into HiddenField1 and emit a
 * startup call to RadClose.
 */
namespace GarneRel.UI.Pages.ServiceWindow
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Telerik.Web.UI;

    public class Collections : Core.UI.BasePage
    {
        protected HiddenField HiddenField1;
        protected RadScriptBlock ScriptBlock;
        protected RadTreeView RadTreeView1;
        protected RadButton RadButtonOK;
        protected RadButton RadButtonCancel;

        /// <summary>
        /// Resource whose membership is shown. Zero means none was resolved, and CkeckNode then
        /// checks no node.
        /// </summary>
        private uint ResourceID = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            string serial = Request.QueryString["MACAddress"];
            if (serial != null)
            {
                ResourceID = global::GarneRel.ConfigMgr.Query.GetComputerIDByMACAddress(serial);
            }

            // A RID value overrides any ID found from MACAddress. If it fails to parse, the
            // exception is swallowed and ResourceID keeps its earlier value, which is the MAC
            // lookup result or 0.
            try
            {
                string resource = Request.QueryString["RID"];
                if (resource != null)
                {
                    ResourceID = uint.Parse(resource);
                }
            }
            catch
            {
                
            }
            


            // The tree is built only on first load, so a postback does not reset the checks the
            // user has made.
            if (!IsPostBack)
            {
                LoadTreeview();
            }
        }

        private void LoadTreeview()
        {
            try
            {
                if (Core.Settings.ServiceWindowCollection.Trim() == "")
                {
                    gui.ShowNotification("Please set the 'Root Service Window Collection' in -> Settings -> Configuration Manager -> Collections", Core.GUI.RadAlertIconType.Warning, this.Page, null, null);
                }
                else
                {
                    string CollectionName = string.Empty;
                    string CollectionID = string.Empty;

                    Telerik.Web.UI.RadTreeNode treenode = new Telerik.Web.UI.RadTreeNode();

                    // In the IsConfigMgr2012Plus branch the root is a console folder looked up by
                    // the setting's name, and its numeric folder ID becomes the node value.
                    // Otherwise the root is a collection with its own name and ID.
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

                    

                    // Assumes the root has at least one child. Any error from this lookup is
                    // logged by the catch below.
                    RadTreeView1.Nodes[0].Nodes[0].Selected = true;

                    CkeckNode(treenode, CollectionID);
                    
                }
            }
            catch (Exception ex)
            {
                Core.Logging.AddNew(Core.LogType.System, "Error in Pages.ServiceWindow.LoadTreeview Error: " + ex.Message, Core.LogLevel.Error);
            }
        }
        

        private void AddTreenode(string parentCollectionID, Telerik.Web.UI.RadTreeNode treenode)
        {
            // The IsConfigMgr2012Plus branch adds only one level of folder members, with the
            // SiteID column as node value. The other branch recurses into every child collection.
            if (Core.GlobalSettings.IsConfigMgr2012Plus())
            {
                var ds = GarneRel.ConfigMgr.Query.GetFolderCollections(int.Parse(parentCollectionID));

                foreach (DataRow row in ds.Rows)
                {
                    RadTreeNode newTreenode = new RadTreeNode();
                    newTreenode.Text = row["CollectionName"].ToString();
                    newTreenode.Value = row["SiteID"].ToString();

                    newTreenode.ImageUrl = "~/Gfx/Icons/16x16/Computer.png";

                    treenode.Nodes.Add(newTreenode);

                    CkeckNode(newTreenode, row["SiteID"].ToString());
                }
            }
            else
            {
                foreach (var collection in global::GarneRel.ConfigMgr.Collections.collection.GetCollectionFromParent(parentCollectionID))
                {

                    RadTreeNode newTreenode = new RadTreeNode();
                    newTreenode.Text = collection.Name;
                    newTreenode.Value = collection.Id;

                    newTreenode.ImageUrl = "~/Gfx/Icons/16x16/Computer.png";

                    treenode.Nodes.Add(newTreenode);

                    // Recursion runs before the check, so a child's whole subtree is built and
                    // checked before the child itself; the root is checked last of all.
                    AddTreenode(collection.Id, newTreenode);
                    CkeckNode(newTreenode, collection.Id);
                }
            }
        }

        private void CkeckNode(Telerik.Web.UI.RadTreeNode node, string collectionID)
        {
            // Each node costs one membership query, made only when a resource was resolved.
            if (ResourceID != 0)
            {
                if (global::GarneRel.ConfigMgr.Query.ExistComputerInCollection(collectionID, ResourceID))
                {
                    node.Checked = true;
                }
            }
        }

        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            #region Code

            string val = "";

            // Each checked node appends Text;Value and a comma. Nodes A (X1) and B (X2) give
            // "A;X1,B;X2,", and no checked nodes give an empty string.
            foreach (RadTreeNode node in RadTreeView1.CheckedNodes)
            {
                val = val + node.Text + ";" + node.Value + ",";
            }

            HiddenField1.Value = val;

            this.ClientScript.RegisterStartupScript(this.GetType(), "RadClose", "RadClose();", true);
            #endregion
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            #region Code

            // Leaves the same empty value that OK produces when nothing is checked.
            HiddenField1.Value = "";

            this.ClientScript.RegisterStartupScript(this.GetType(), "RadClose", "RadClose();", true);
            #endregion
        }
    }
}
