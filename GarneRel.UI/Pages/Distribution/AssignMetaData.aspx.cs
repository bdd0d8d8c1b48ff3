/*
 * Builds a tree of computers, each with child nodes for the selected software packages, and stores
 * each computer's package metadata in session under the user's name. On first load it checks the
 * provider connection, creates the shared DistSelection if needed and fills the tree. It then
 * loads the first package into MetaDataView1. Clicking a child node shows that package's metadata,
 * and clicking a root node shows the computer's OSD metadata. OK saves metadata through
 * MetaDataView1 and stores a "true"/"false" string in session saying whether every variable is
 * set, and Cancel stores "false"; both close the window.
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using GarneRel.Core.UI;
using GarneRel.UI.Webservice;
using GarneRel.WebAPI.Content;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Distribution
{
    public partial class AssignMetaData : BaseDialog
    {
        /// <summary>
        /// Page instances are recreated per request, so these two ids start at zero on every
        /// postback until LoadTree or a node click sets them.
        /// </summary>
        private int resourceID = 0;
        private int packageID = 0;
        /// <summary>
        /// Static, so one DistSelection is shared by every page instance and user in the process
        /// once the first non-postback load creates it.
        /// </summary>
        private static DistSelection ws;
        private static Dictionary<int, IList<MetaDataItem>> packageMetaDict = new Dictionary<int, IList<MetaDataItem>>();
        /// <summary>
        /// Overwritten for each software item inside LoadTree's loop.
        /// </summary>
        private IList<MetaDataItem> packageMeta;
        private List<MetaData.ComputerPackageMetadata> computerList;
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // Recreated on every request, postbacks included, and filled only by LoadTree; later
            // requests rely on the session copy instead.
            computerList = new List<MetaData.ComputerPackageMetadata>();

            if (!this.IsPostBack)
            {
                if (this.CanConnect())
                {
                    if(ws == null)
                        ws = new DistSelection();
                    
                    LoadTree();
                }
                else
                    gui.ShowNotification("Unable to connect to sms provider!", RadAlertIconType.Error, this.Page);
            }
        }

        private void LoadTree()
        {
            foreach (DistributionResourceItem entry in ws.GetResourceList())
            {
                try
                {
                    // Resource entries with no matching portal computer are skipped without any
                    // log entry.
                    ComputerItem item = GarneRel.Core.GlobalSettings.PortalComputerList().Where(x => x.Id == entry.Id).FirstOrDefault();

                    if (item != null)
                    {
                        string computerName = item.Name;
                        string siteCode = item.SiteCode;

                        // Falls back to ConfigMgr when the portal has no site code; a non-numeric
                        // ResourceID throws here, outside the inner try, and the outer catch
                        // rethrows it.
                        if (siteCode == string.Empty)
                            siteCode = ConfigMgr.Query.GetComputerSiteCode(int.Parse(item.ResourceID));
                        
                        // Computers with no resolvable site code or site server get no tree node.
                        if (siteCode != string.Empty)
                        {
                            string server = GarneRel.ConfigMgr.Query.GetSiteServer(siteCode);

                            if (server != string.Empty)
                            {
                                try
                                {
                                    GarneRel.Core.Computer computer = new Core.Computer(server);
                                    // The id comes from WMI on the site server, and this value,
                                    // not the portal ResourceID, becomes the node value and the
                                    // metadata key.
                                    int resourceId = (int)computer.WMIComputerID(computerName);

                                    MetaData.ComputerPackageMetadata computerpackagesMetadata = new MetaData.ComputerPackageMetadata(resourceId, siteCode, server);

                                    RadTreeNode rtnComputer = new RadTreeNode();
                                    rtnComputer.Text = computerName;
                                    rtnComputer.Value = resourceId.ToString();
                                    rtnComputer.ImageUrl = "~/Gfx/Icons/16x16/Computer.png";

                                    // Every computer gets the same software list from the
                                    // selection service.
                                    foreach (DistributionSoftwareItem selectedSoftware in ws.GetSoftwareList())
                                    {
                                        SoftwareItem softwareItem = GarneRel.Core.DAL.Software.GetItem(selectedSoftware.Id);

                                        if (softwareItem != null)
                                        {
                                            // Get meta object
                                            packageMeta = GarneRel.Core.DAL.MetaData.GetAll(softwareItem.Id);
                                            // Collect all data
                                            computerpackagesMetadata.AddPackages(softwareItem, GarneRel.Core.DAL.MetaData.ListEntry.GetListEntries(packageMeta, softwareItem.Id, softwareItem.PackageId));

                                            // Add software
                                            if (!computerList.Contains(computerpackagesMetadata))
                                                computerList.Add(computerpackagesMetadata);
                                            
                                            string packageName = ConfigMgr.Query.GetPackageFullName(softwareItem.PackageId);

                                            RadTreeNode rtnPackage = new RadTreeNode();
                                            rtnPackage.Text = packageName;
                                            // The node value is the software item Id, not its
                                            // PackageId; the node click handler later parses it as
                                            // packageID.
                                            rtnPackage.Value = softwareItem.Id.ToString();
                                            rtnPackage.ImageUrl = "~/Gfx/Icons/16x16/Published Packages.png";
                                            rtnComputer.Nodes.Add(rtnPackage);
                                        }
                                    }

                                    // The computer node is added even when no software item
                                    // resolved, so it can have no children.
                                    RadTreeViewMenu.Nodes.Add(rtnComputer);
                                    // Called once for every computer that reaches this point.
                                    MetaDataView1.LoadMetadataOSDEditMetadata(resourceId, siteCode, server, true);
                                }
                                catch (Exception ex)
                                {
                                    // A failure for one computer logs and skips its node, but its
                                    // metadata object may already be in computerList if the error
                                    // came from the package loop.
                                    GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.System, "Unable to get package variables for the computer '" + computerName + "'. " + ex.Message);
                                    
                                    // Continue to next
                                    continue;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // Any error outside the inner try ends the whole load, so nothing is stored in
                    // session.
                    throw;
                }
            }

            // Set global object
            this.Session[this.Page.User.Identity.Name + "_computerPackagesMetadata"] = computerList;

            // Select first item.
            if (RadTreeViewMenu.Nodes.Count > 0 && RadTreeViewMenu.Nodes[0].Nodes.Count > 0)
            {
                // Only the first computer's first package is checked; if that computer has no
                // packages, nothing is selected even when later computers have some.
                RadTreeViewMenu.Nodes[0].Nodes[0].Selected = true;
                RadTreeViewMenu.Nodes[0].Expanded = true;

                // A package node's parent holds the WMI resource id.
                this.resourceID = int.Parse(RadTreeViewMenu.Nodes[0].Nodes[0].ParentNode.Value);
                this.packageID = int.Parse(RadTreeViewMenu.Nodes[0].Nodes[0].Value);

                MetaDataView1.LoadMetadataDistributeSoftware(this.packageID, this.resourceID);
                MetaDataView1.ResetGrid(true);
            }
        }
        
        protected void RadTreeViewMenu_NodeClick(object sender, RadTreeNodeEventArgs e)
        {
            // Package nodes have a parent, while computer nodes are roots.
            if (e.Node.ParentNode != null)
            {
                this.resourceID = int.Parse(e.Node.ParentNode.Value);
                this.packageID = int.Parse(e.Node.Value);

                MetaDataView1.LoadMetadataDistributeSoftware(this.packageID, this.resourceID);
            }
            else
            {   // OSD settings
                this.resourceID = int.Parse(e.Node.Value);

                // Site code and server are queried again from ConfigMgr using the WMI resource id
                // stored in the node.
                string siteCode = ConfigMgr.Query.GetComputerSiteCode(this.resourceID);
                string server = ConfigMgr.Query.GetSiteServer(siteCode);

                MetaDataView1.LoadMetadataOSDEditMetadata(this.resourceID, siteCode, server, true);
            }
        }
        #region Control events

        protected void CloseWindow(object sender, EventArgs e)
        {
            // Calls the base dialog overload with false.
            this.CloseWindow(false);
        }

        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            // Set to "false" first, so a save that fails validation leaves the flag false.
            this.Session[this.Page.User.Identity.Name + "_computerPackagesMetadataWasSaved"] = "false";

            // When checked, metadata is saved for all computers; otherwise only through
            // SaveAllMetadataToLocalCollection.
            if (CheckBox1.Checked)
                MetaDataView1.SaveAllMetadataForAllcomputersToLocalCollection();
            else
                MetaDataView1.SaveAllMetadataToLocalCollection();
            
            if (MetaDataView1.AllMetadataLocalCollectionIsSet())
            {
                this.Session[this.Page.User.Identity.Name + "_computerPackagesMetadataWasSaved"] = "true";
                // The window closes only after validation passes, through a client-side
                // CloseWindow function.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "key", "<script type='text/javascript'>CloseWindow();</script>", false);
            }
            else
                gui.ShowNotification("Please set all package variables before deploying.", RadAlertIconType.Error, this.Page);
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            this.Session[this.Page.User.Identity.Name + "_computerPackagesMetadataWasSaved"] = "false";
            // Cancel skips saving and closes right away.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "key", "<script type='text/javascript'>CloseWindow();</script>", false);
        }
        #endregion
        #region Private
        
        /// <summary>
        /// Determines whether this instance can establish connection to the SMS Provider.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can connect; otherwise, <c>false</c>.
        /// </returns>
        private bool CanConnect()
        {
            // A new Connection is created on each check.
            Core.Connection conn = new Core.Connection();
            return conn.CanConnect();
        }
        #endregion
    }
}
