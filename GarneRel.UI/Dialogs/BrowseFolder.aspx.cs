/*
 * Shows a tree from which the user picks a folder, or a collection when collections are allowed,
 * and hands the choice back to the page that opened the dialog. Page_Init reads the query-string
 * flags on every request, and Page_Load builds the fixed root nodes on the first request only.
 * Each server-side expansion runs RadTreeViewCollection_NodeExpand, which loads root folders, root
 * collections or child items through ConfigMgr.Query. Every loaded node carries its object type as
 * a string in Category, which later expansions and the save handler parse back. Saving puts the
 * selection in Session["BrowseFolderResult"] and closes the window with a "$$"-joined result,
 * while closing clears that entry.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;

using Telerik.Web.UI;

namespace GarneRel.UI.Dialogs
{
    public partial class BrowseFolder : BaseDialog
    {
        public string hat = "EnHat";
        /// <summary>
        /// Each include flag stays false unless its query-string key is present and non-empty.
        /// Page_Init sets them again on every request, postbacks included, because node expansion
        /// reads them during postbacks.
        /// </summary>
        private Boolean includeCollections = false;
        private Boolean includeDeviceCollections = false;
        private Boolean includeUserCollections = false;
        private Boolean includeSoftware = false;
        private Boolean includeApplications = false;
        private Boolean includePackages = false;
        private Boolean includeTaskSequence = false;
        /// <summary>
        /// Passed back unchanged as the last "$$" field of the close argument. It stays empty when
        /// the query string has no callerid.
        /// </summary>
        private String callerID = String.Empty;
        
        protected void Page_Init(object sender, EventArgs e)
        {
            // Boolean.Parse accepts only "true" or "false", in any case and with surrounding
            // spaces allowed. Any other value, such as "1", throws a FormatException and fails the
            // request.
            if (!String.IsNullOrEmpty(Request.QueryString["collections"]))
            {
                includeCollections = Boolean.Parse(Request.QueryString["collections"]);
            }

            if (!String.IsNullOrEmpty(Request.QueryString["software"]))
            {
                includeSoftware = Boolean.Parse(Request.QueryString["software"]);
            }
            
            if (!String.IsNullOrEmpty(Request.QueryString["devicecollections"]))
            {
                includeDeviceCollections = Boolean.Parse(Request.QueryString["devicecollections"]);
            }

            if (!String.IsNullOrEmpty(Request.QueryString["usercollections"]))
            {
                includeUserCollections = Boolean.Parse(Request.QueryString["usercollections"]);
            }

            if (!String.IsNullOrEmpty(Request.QueryString["packages"]))
            {
                includePackages = Boolean.Parse(Request.QueryString["packages"]);
            }

            if (!String.IsNullOrEmpty(Request.QueryString["applications"]))
            {
                includeApplications = Boolean.Parse(Request.QueryString["applications"]);
            }

            if (!String.IsNullOrEmpty(Request.QueryString["tasksequence"]))
            {
                includeTaskSequence = Boolean.Parse(Request.QueryString["tasksequence"]);
            }

            if (!String.IsNullOrEmpty(Request.QueryString["callerid"]))
            {
                callerID = Request.QueryString["callerid"].ToString();
            }
            // Only folders can be chosen when collections are not included
            if (!includeCollections) LabelCollDesc.Text = "Choose a folder";
        }

        /// <summary>
        /// The root nodes are added only on the first request, so a postback does not add them a
        /// second time.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack) GetRootCollections();
        }

        /// <summary>
        /// Builds the fixed top level from the include flags. Assets and Compliance holds User and
        /// Device Collections, Application Management holds Applications and Packages, and
        /// Operating Systems holds Task Sequences. Only those leaf roots are marked for server-side
        /// expansion, so expanding one of them is what first queries ConfigMgr.Query.
        /// </summary>
        private void GetRootCollections()
        {
            RadTreeNode rtAssetLibrary = new RadTreeNode("Assets and Compliance", "AssetRoot");
                rtAssetLibrary.ImageUrl = "/gfx/Icons/16x16/personal_record_16.png";

            RadTreeNode rtSoftwareLibrary = new RadTreeNode("Software Library", "SoftwareLibraryRoot");
                rtSoftwareLibrary.ImageUrl = "/gfx/Icons/16x16/deploysw.png";
            RadTreeNode rtUserCollections = new RadTreeNode("User Collections", "UserRoot");
            RadTreeNode rtDeviceCollections = new RadTreeNode("Device Collections", "DeviceRoot");
            RadTreeNode rtSoftware = new RadTreeNode("Application Management", "SoftwareRoot");
            RadTreeNode rtOperatingSystemRoot = new RadTreeNode("Operating Systems", "OperatingSystemRoot");
                rtOperatingSystemRoot.ImageUrl = "/gfx/Icons/16x16/folder_16.png";

                rtUserCollections.ImageUrl = "/gfx/Icons/16x16/directive_board2_16.png";
                rtUserCollections.ExpandMode = TreeNodeExpandMode.ServerSide;
                rtDeviceCollections.ImageUrl = "/gfx/Icons/16x16/diversity_16.png";
                rtDeviceCollections.ExpandMode = TreeNodeExpandMode.ServerSide;
                rtSoftware.ImageUrl = "/gfx/Icons/16x16/folder_16.png";

            RadTreeNode rtApplication = new RadTreeNode("Applications", "ApplicationRoot");
                rtApplication.ImageUrl = "/gfx/Icons/16x16/product.png";
                rtApplication.ExpandMode = TreeNodeExpandMode.ServerSide;
            RadTreeNode rtPackage = new RadTreeNode("Packages", "PackageRoot");
                rtPackage.ImageUrl = "/gfx/Icons/16x16/sw.png";
                rtPackage.ExpandMode = TreeNodeExpandMode.ServerSide;
            RadTreeNode rtTaskSequences = new RadTreeNode("Task Sequences", "TaskSequencesRoot");
                rtTaskSequences.ImageUrl = "/gfx/Icons/16x16/product.png";
                rtTaskSequences.ExpandMode = TreeNodeExpandMode.ServerSide;


            if (includeUserCollections) rtAssetLibrary.Nodes.Add(rtUserCollections);
            if (includeDeviceCollections) rtAssetLibrary.Nodes.Add(rtDeviceCollections);
            if (includeApplications) rtSoftware.Nodes.Add(rtApplication);
            if (includePackages) rtSoftware.Nodes.Add(rtPackage);
            if (includeTaskSequence) rtOperatingSystemRoot.Nodes.Add(rtTaskSequences);
            rtSoftwareLibrary.Nodes.Add(rtSoftware);

            // The Assets root appears when any collection flag is set, even if it then has no
            // children. For example, collections=true alone shows an empty Assets root, while
            // usercollections=true shows it with only User Collections under it.
            if (includeCollections || includeDeviceCollections || includeUserCollections) RadTreeViewCollection.Nodes.Add(rtAssetLibrary);
            // Application Management is added only when software=true. Setting applications=true
            // or packages=true without it builds those child nodes but never shows them.
            if (includeSoftware) RadTreeViewCollection.Nodes.Add(rtSoftware);
            // The task sequence flag controls both the Operating Systems root and its one child,
            // so that root is never shown empty.
            if (includeTaskSequence) RadTreeViewCollection.Nodes.Add(rtOperatingSystemRoot);
        }

        /// <summary>
        /// Holds the object type of the node being expanded. RadTreeViewCollection_NodeExpand sets
        /// it before any query and passes it down to the loaders, and it is 0 when a node's
        /// Category cannot be parsed.
        /// </summary>
        private Int32 currentObjectType = 0;

        /// <summary>
        /// Adds the collections at the top level of the given collection type as leaf nodes; no
        /// expand mode is set, so they are not expanded through the server. Each node's value is
        /// the CollectionID. Its Category holds the collection-type value passed in, which
        /// RadButtonSave_Click later parses into FolderType.
        /// </summary>
        private void AddRootCollections(RadTreeNode currentNode, Int32 objectType)
        {
            var dtRootFolders = ConfigMgr.Query.GetRootCollections(objectType);

            foreach (DataRow dr in dtRootFolders.Rows)
            {
                RadTreeNode newNode = new RadTreeNode(dr["Name"].ToString(), dr["CollectionID"].ToString());
                
                    // An objectType of 5000 gets the same icon as the Device Collections root, and
                    // any other value gets the user-collection icon. NodeExpand relies on these
                    // two icons to tell collections from folders.
                    if (objectType == 5000)
                        newNode.ImageUrl = "/gfx/Icons/16x16/diversity_16.png";
                    else
                        newNode.ImageUrl = "/gfx/Icons/16x16/directive_board2_16.png";

                    newNode.Category = objectType.ToString();

                    currentNode.Nodes.Add(newNode);
                }
        }
        
        /// <summary>
        /// Adds the top-level folders of one folder type. Each node's value is the ContainerNodeID
        /// and its Category is the folder type, which the default branch of NodeExpand parses to
        /// load that folder's children.
        /// </summary>
        private void AddRootFolders(RadTreeNode currentNode, Int32 objectType)
        {
            var dtRootFolders = ConfigMgr.Query.GetRootFolders(objectType);

            foreach (DataRow dataRow in dtRootFolders.Rows)
            {
                RadTreeNode newNode = new RadTreeNode(dataRow["Name"].ToString(), dataRow["ContainerNodeID"].ToString());
                    newNode.ImageUrl = "/gfx/Icons/16x16/folder_16.png";
                    newNode.ExpandMode = TreeNodeExpandMode.ServerSide;
                    newNode.Category = objectType.ToString();
                    
                    currentNode.Nodes.Add(newNode);
            }
        }
        
        /// <summary>
        /// The fixed root values map to a folder type and load that type's root folders; for user
        /// and device roots, root collections are also loaded when includeCollections is set. Any
        /// other value is treated as an already loaded node: its type comes back from Category and
        /// its children are loaded, unless its icon marks it as a collection. For example,
        /// expanding a folder with Value "42" and Category "7" calls GetCollectionsOrFolders with
        /// 42 and 7.
        /// </summary>
        protected void RadTreeViewCollection_NodeExpand(object sender, RadTreeNodeEventArgs e)
        {
            switch (e.Node.Value)
            {
                case "UserRoot":
                    currentObjectType = (int)ConfigMgr.Query.FolderType.SMS_Collection_User;
                    AddRootFolders(e.Node, currentObjectType);
                    if (includeCollections) AddRootCollections(e.Node, (int)Collection.CollectionType.User);
                    break;
                case "DeviceRoot":
                    currentObjectType = (int)ConfigMgr.Query.FolderType.SMS_Collection_Device;
                    AddRootFolders(e.Node, currentObjectType);
                    if (includeCollections) AddRootCollections(e.Node, (int)Collection.CollectionType.Device);
                    break;
                case "ApplicationRoot":
                    currentObjectType = (int)ConfigMgr.Query.FolderType.SMS_ApplicationLatest;
                    AddRootFolders(e.Node, currentObjectType);
                    break;
                case "PackageRoot":
                    currentObjectType = (int)ConfigMgr.Query.FolderType.SMS_Package;
                    AddRootFolders(e.Node, currentObjectType);
                    break;
                case "TaskSequencesRoot":
                    currentObjectType = (int)ConfigMgr.Query.FolderType.SMS_TaskSequencePackage;
                    AddRootFolders(e.Node, currentObjectType);
                    break;
                case "RootOverview":
                    break;
                default:
                    Int32.TryParse(e.Node.Category, out currentObjectType);
                    // Collection nodes are recognised only by these icon file names. Changing the
                    // collection icons in AddRootCollections or GetCollectionsOrFolders without
                    // changing this check would let a collection be queried as a folder.
                    if (!e.Node.ImageUrl.EndsWith("diversity_16.png") & !e.Node.ImageUrl.EndsWith("directive_board2_16.png"))
                    {
                        GetCollectionsOrFolders(e.Node, currentObjectType);
                    }
                    break;
            }
        }

        /// <summary>
        /// Loads the contents of one folder: first its subfolders, each expandable and tagged with
        /// the same type, then the collections in that folder as leaf nodes, but only when
        /// includeCollections is set. The folder id comes from the node's value, and a non-numeric
        /// value parses to 0.
        /// </summary>
        private void GetCollectionsOrFolders(RadTreeNode currentNode, Int32 objectType)
        {
            var currentID = 0;
            Int32.TryParse(currentNode.Value, out currentID);
            var dtFolders = ConfigMgr.Query.GetChildFolders(currentID, objectType);

            if (dtFolders.Rows.Count > 0)
            {
                foreach (DataRow drFolder in dtFolders.Rows)
                {
                    RadTreeNode tnFolder = new RadTreeNode(drFolder["Name"].ToString(), drFolder["ContainerNodeID"].ToString());
                        tnFolder.ImageUrl = "/gfx/Icons/16x16/folder2_16.png";
                        tnFolder.ExpandMode = TreeNodeExpandMode.ServerSide;
                        tnFolder.Category = objectType.ToString();
                    currentNode.Nodes.Add(tnFolder);
                }
            }

            if (includeCollections)
            {
                var dtCollections = ConfigMgr.Query.GetCollectionsByFolderID(currentID, objectType);

                foreach (DataRow drCollection in dtCollections.Rows)
                {
                    RadTreeNode tnCollection = new RadTreeNode(drCollection["Name"].ToString(), drCollection["CollectionID"].ToString());
                        // Only the device folder type gets the device icon. Every other type, user
                        // folders included, gets the user-collection icon, which NodeExpand also
                        // treats as a collection.
                        if (objectType == (int)ConfigMgr.Query.FolderType.SMS_Collection_Device)
                            tnCollection.ImageUrl = "/gfx/Icons/16x16/diversity_16.png";
                        else
                            tnCollection.ImageUrl = "/gfx/Icons/16x16/directive_board2_16.png";


                        tnCollection.Category = objectType.ToString();
                    currentNode.Nodes.Add(tnCollection);
                }
            }
        }

        /// <summary>
        /// When a node is selected, stores a BrowseFolderCollectionItem in
        /// Session["BrowseFolderResult"] and passes name, FullPath, value and callerID joined by
        /// "$$" to CloseRadWindow, for example "Servers$$&lt;path&gt;$$42$$c1". With nothing
        /// selected the first three fields are empty, giving "$$$$$$c1", and the Session entry
        /// keeps whatever it held before.
        /// </summary>
        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            var name = string.Empty;
            var strFolderIDToStore = string.Empty;
            var fullPath = string.Empty;

            if (RadTreeViewCollection.SelectedNode != null)
            {
                name = RadTreeViewCollection.SelectedNode.Text;
                strFolderIDToStore = RadTreeViewCollection.SelectedNode.Value;
                fullPath = RadTreeViewCollection.SelectedNode.FullPath;
                var currentSelectedFolder = new BrowseFolderCollectionItem();
                currentSelectedFolder.Name = name;
                currentSelectedFolder.FolderID = strFolderIDToStore;
                
                Int32 objectType;
                // FolderType is set only when Category parses as an integer. The fixed root nodes
                // get no Category here, so choosing one leaves FolderType at its default.
                if (Int32.TryParse(RadTreeViewCollection.SelectedNode.Category, out objectType))
                    currentSelectedFolder.FolderType = objectType;

                Session["BrowseFolderResult"] = currentSelectedFolder;
            }

            Core.GUI.CloseRadWindow(Page, name + "$$" + fullPath + "$$" + strFolderIDToStore + "$$" + callerID);
        }
        
        /// <summary>
        /// Clears the Session result before closing, so a result from an earlier save is not left
        /// behind for the opener.
        /// </summary>
        protected void RadButtonClose_Click(object sender, EventArgs e)
        {
            Session["BrowseFolderResult"] = null;
            Core.GUI.CloseRadWindow(Page);
        }		
	}
}
