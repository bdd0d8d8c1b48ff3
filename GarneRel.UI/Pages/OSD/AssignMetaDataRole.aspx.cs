/*
 * Builds a tree of computers and their packages from comma-separated IDs the opener stored in
 * session, and lets the user edit role metadata for one package per computer in MetaDataView1. On
 * the first request Page_Load checks the provider connection and then calls LoadTree. LoadTree
 * puts only packages that have metadata under each computer node, and it stores the collected
 * ComputerPackageMetadata list in session under a key made from the user's name. It then selects
 * the first package and calls RadTreeViewMenu_NodeClick directly, so the metadata view starts
 * filled in. Toolbar buttons save into MetaDataView1's local collection, and the window closes
 * only once that collection is complete.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.SMS;
using System.Collections;
using GarneRel.Core.UI;
using GarneRel.Core.Exceptions;
using System.Drawing;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.OSD
{
    using Query = GarneRel.ConfigMgr.Query;
    public partial class AssignMetaDataRole : BaseDialog
    {
        /// <summary>
        /// Set by RadTreeViewMenu_NodeClick from the clicked node; a new page instance is built for
        /// each request, so these start at 0 every time.
        /// </summary>
        private int resourceID = 0;
        private int packageID = 0;
        /// <summary>
        /// Rebuilt empty on every request but filled only by LoadTree on the first load; the copy
        /// kept in session is what outlives the request.
        /// </summary>
        private List<Core.DAL.MetaData.ComputerPackageMetadata> computerList;
        /// <summary>
        /// Static, so one instance is shared by every request and user in the application domain;
        /// LoadTree reads it by package ID before falling back to MetaData.GetAll.
        /// </summary>
        private static Dictionary<int, IList<MetaDataItem>> packageMetaDict = new Dictionary<int, IList<MetaDataItem>>();

        protected void Page_Load(object sender, EventArgs e)
        {
            computerList = new List<Core.DAL.MetaData.ComputerPackageMetadata>();
            if (!IsPostBack)
            {
                if (CanConnect())
                {
                    LoadTree();
                }
                else
                {
                    gui.ShowNotification("Unable to connect to sms provider!", RadAlertIconType.Information, Page);
                }
            }
        }

        /// <summary>
        /// Both session keys must hold comma-separated integers; each part goes through int.Parse,
        /// so an empty or non-numeric entry throws, is logged by the outer catch and rethrown. For
        /// example, computers "12,15" and packages "7" give up to two computer nodes with up to one
        /// child each.
        /// </summary>
        private void LoadTree()
        {
            try
            {
                ComputerVariable pv = new ComputerVariable();
                string[] computers = this.Session["rolemanager_COMPUTERS"].ToString().Split(',');
                string[] packages = this.Session["rolemanager_PACKAGES"].ToString().Split(',');
                foreach (string computer in computers)
                {
                    try
                    {
                        string computerName = Query.GetComputerNameByID(int.Parse(computer));
                        string siteCode = Query.GetComputerSiteCode(int.Parse(computer));
                        // A computer with no site code or no site server is skipped without a node
                        // or a log entry.
                        if (siteCode != string.Empty)
                        {
                            string cServerName = Query.GetSiteServer(siteCode);
                            if (cServerName != string.Empty)
                            {
                                // A failure for one computer is logged at Debug level and the loop
                                // moves to the next computer; the node is added only at the end of
                                // this try, so a failing computer leaves no partial node.
                                try
                                {
                                    Core.Computer c = new Core.Computer(cServerName);
                                    // The node value and the metadata entry use the resource ID
                                    // returned by WMI, not the ID from session; NodeClick later
                                    // parses this value as resourceID.
                                    int rID = (int)c.WMIComputerID(computerName);
                                    Core.DAL.MetaData.ComputerPackageMetadata computerMetadata = new Core.DAL.MetaData.ComputerPackageMetadata(rID, siteCode, cServerName);
                                    // add computer to tree
                                    RadTreeNode compNode = new RadTreeNode();
                                    compNode.Text = computerName;
                                    compNode.Value = rID.ToString();
                                    compNode.ImageUrl = "~/Gfx/Icons/16x16/Computer.png";
                                    IList<SoftwareItem> packagesList = new List<SoftwareItem>();
                                    // Every package is resolved again for each computer, so the
                                    // same package gets its own SoftwareItem and metadata lookup
                                    // per computer.
                                    foreach (string package in packages)
                                    {
                                        bool pAdvertised = false;
                                        SoftwareItem item = Software.GetItem(int.Parse(package));
                                        packagesList.Add(item);
                                        IList<MetaDataItem> metadata;

                                        if (packageMetaDict.ContainsKey(int.Parse(package)))
                                            packageMetaDict.TryGetValue(int.Parse(package), out metadata);
                                        else
                                            metadata = Core.DAL.MetaData.GetAll(int.Parse(package));

                                        // A package with no metadata gets no child node and does
                                        // not add the computer to computerList, but the computer
                                        // node itself is still added, possibly with no children.
                                        if (metadata != null && metadata.Count > 0)
                                        {
                                            computerMetadata.AddPackages(item, Core.DAL.MetaData.ListEntry.GetListEntries(metadata, item.Id, item.PackageId));

                                            // The same computerMetadata object comes here for each
                                            // package that has metadata, and this check keeps it
                                            // in the list once.
                                            if (!computerList.Contains(computerMetadata))
                                                computerList.Add(computerMetadata);
                                            string pName = Query.GetPackageFullName(item.PackageId);

                                            RadTreeNode packageTreeItem = new RadTreeNode();
                                            packageTreeItem.Text = pName;
                                            // The value is the raw ID string from session, the one
                                            // passed to Software.GetItem, and NodeClick parses it
                                            // back as packageID.
                                            packageTreeItem.Value = package;
                                            if (pAdvertised)
                                                packageTreeItem.ForeColor = System.Drawing.Color.Red;
                                            else
                                                packageTreeItem.ForeColor = System.Drawing.Color.Green;
                                            packageTreeItem.ImageUrl = "~/Gfx/Icons/16x16/Published Packages.png";
                                            compNode.Nodes.Add(packageTreeItem);
                                        }
                                    }
                                    RadTreeViewMenu.Nodes.Add(compNode);
                                }
                                catch (Exception exx)
                                {
                                    Logging.AddNew(LogType.System, "Unable to get package variables for the computer '" + computerName + "'. " + exx.Message, LogLevel.Debug);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        throw;
                    }


                }

                // The list is stored per user name, so two dialogs open for the same user share
                // and overwrite this entry.
                HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"] = computerList;
                // The first package is selected only when the first computer has at least one
                // package child.
                if (RadTreeViewMenu.Nodes.Count > 0 && RadTreeViewMenu.Nodes[0].Nodes.Count > 0)
                {
                    RadTreeViewMenu.Nodes[0].Nodes[0].Selected = true;
                    RadTreeViewMenu.Nodes[0].Expanded = true;
                    // Called with a null sender because only e.Node is read; this loads the first
                    // package's metadata without a user click.
                    RadTreeViewMenu_NodeClick(null, new RadTreeNodeEventArgs(RadTreeViewMenu.Nodes[0].Nodes[0]));
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "error in presentation.assignmetadata.LoadTree. error: " + ex.Message, LogLevel.Debug);
                throw;
            }
        }

        // First step.. 
        protected void RadTreeViewMenu_NodeClick(object sender, RadTreeNodeEventArgs e)
        {
            //Load package metadata
            if (e.Node.ParentNode != null)
            {
                // Only package nodes have a parent node, so clicks on computer nodes are ignored;
                // the parent value is the WMI resource ID set in LoadTree.
                resourceID = int.Parse(e.Node.ParentNode.Value);
                packageID = int.Parse(e.Node.Value);
                MetaDataView1.LoadMetadataManageRoles(packageID, resourceID);
            }
        }

        protected void CloseWindow(object sender, EventArgs e)
        {
            // Passes false to the base dialog's close routine.
            base.CloseWindow(false);
        }

        /// <summary>
        /// Event handler used to save all variables or the variables set in the current TAB
        /// </summary>
        protected void RadToolBarResourcesFooter_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            try
            {
                RadToolBarButton button = (RadToolBarButton)e.Item;
                if (button.CommandArgument == "saveall")
                {

                    RadToolBarItemCollection toolBarCollection = RadToolBarResourcesFooter.Items;
                    RadToolBarButton rtb = (RadToolBarButton)RadToolBarResourcesFooter.FindItemByValue("CheckBox1");

                    // The checkbox sits inside a toolbar item found by value; when checked, the
                    // current metadata is copied for every computer, otherwise only for the one
                    // being shown.
                    CheckBox cb = (CheckBox)rtb.FindControl("CheckBox1");
                    // save all metadata in TAB to localCollection
                    if (cb.Checked)
                    {
                        MetaDataView1.SaveAllMetadataForAllcomputersToLocalCollection();
                    }
                    else
                    {
                        MetaDataView1.SaveAllMetadataToLocalCollection();
                    }
                }
                else
                    if (button.CommandArgument == "savepackages")
                    {

                        // The window closes through a client-side startup script only when every
                        // package's metadata is set in the local collection; otherwise the user is
                        // told to finish first.
                        if (MetaDataView1.AllMetadataLocalCollectionIsSet())
                        {
                            Page.ClientScript.RegisterStartupScript(GetType(), "key", "<script type='text/javascript'>CloseWindow();</script>", false);
                        }
                        else
                        {
                            gui.ShowNotification("set all Package variables before saving packages!", RadAlertIconType.Information, Page);
                        }
                    }
            }
            catch (Exception ex)
            {
                // Errors here are only logged at Debug level and the user gets no notification.
                Logging.AddNew(LogType.System, "error in presentation.assignmetadata.radtoolbarresourcesfooter_buttonclick. error: " + ex.Message, LogLevel.Debug);
            }
        }

        private bool CanConnect()
        {
            Core.Connection connection = new Core.Connection();
            // Opens a connection object only to test whether the provider can be reached;
            // Page_Load uses the result to choose between building the tree and showing a notice.
            return connection.CanConnect();
        }
    }
}
