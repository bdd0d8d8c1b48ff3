/*
 * Shows a tree of computers and their packages, built from comma-separated ID lists in session, so
 * package metadata can be entered per computer and package. On first load Page_Load checks the
 * provider connection and calls LoadTree. LoadTree resolves each computer's site server and WMI
 * ID, adds a child node for each package that has metadata, and stores the ComputerPackageMetadata
 * list in session under a per-user key. It then selects the first package node and calls the click
 * handler directly, so MetaDataView1 shows it at once. The footer toolbar saves entered values
 * into MetaDataView1's local collection and closes the dialog only once that collection is set.
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.UI.Webservice;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System;
using System.Collections.Generic;
using System.Management;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace GarneRel.UI.Pages.Packages
{
    public class AssignMetaDataRole : Core.UI.BaseDialog
    {
        protected Telerik.Web.UI.RadProgressManager RadProgressManager1;
        protected Telerik.Web.UI.RadAjaxLoadingPanel LoadingPanel1;
        protected Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
        protected System.Web.UI.HtmlControls.HtmlTable otherTable;
        protected Telerik.Web.UI.RadSplitter metaSplitter;
        protected Telerik.Web.UI.RadPane metaPaneMenu;
        protected Telerik.Web.UI.RadTreeView RadTreeViewMenu;
        protected Telerik.Web.UI.RadSplitBar metaSplitBarLeft;
        protected Telerik.Web.UI.RadPane metaPaneContent;
        protected GarneRel.UI.Controls.MetaDataView MetaDataView1;
        protected Telerik.Web.UI.RadToolBar RadToolBarResourcesFooter;

        /// <summary>
        /// Being static, this dictionary is shared by every request and every user in the
        /// application domain. LoadTree reads a package's metadata from it when the package ID is
        /// present, and otherwise falls back to MetaData.GetAll.
        /// </summary>
        private static Dictionary<int, IList<MetaDataItem>> packageMetaDict = new Dictionary<int,IList<MetaDataItem>>();
        /// <summary>
        /// Set by RadTreeViewMenu_NodeClick from the clicked node's parent value, which is the WMI
        /// computer ID. As an instance field it holds its value only for the current request.
        /// </summary>
        private int resourceID = 0;
        /// <summary>
        /// Set by RadTreeViewMenu_NodeClick from the clicked package node's value, which is the
        /// package ID taken from the session list.
        /// </summary>
        private int packageID = 0;
        private List<MetaData.ComputerPackageMetadata> computerList;

        protected void Page_Load(object sender, EventArgs e)
        {
            Page.Title = "medatada";
            // Recreated on every request, postbacks included, so it stays empty unless LoadTree
            // runs. Only the copy that LoadTree stores in session carries the list to later
            // requests.
            computerList = new List<MetaData.ComputerPackageMetadata>();
            if (!IsPostBack)
            {
                // The tree is built only when the provider connection succeeds. Otherwise the user
                // gets a notification and the tree stays empty.
                if (CanConnect())
                {
                    LoadTree();
                }
                else
                {
                    gui.ShowNotification("Unable to connect to sms provider!", GUI.RadAlertIconType.Information, Page);
                }
            }
        }
        
        // actually load the computers and packages inside the treelist
        private void LoadTree()
        {
            try
            {
                GarneRel.Core.ComputerVariable variableFramework = new ComputerVariable();
           
                // Both session values must hold comma-separated integer IDs, for example "12,15"
                // gives two IDs. A missing key throws on ToString, and an empty entry, such as one
                // left by a trailing comma, makes int.Parse throw. The outer catch logs either
                // failure and rethrows it.
                string[] _computerArray = Session["rolemanager_COMPUTERS"].ToString().Split(',');
                string[] _packageArray = Session["rolemanager_PACKAGES"].ToString().Split(',');

                foreach (string s in _computerArray)
                {
                    try
                    {
                        string _computerName = GarneRel.ConfigMgr.Query.GetComputerNameByID(int.Parse(s));
                        string _computerSiteCode = GarneRel.ConfigMgr.Query.GetComputerSiteCode(int.Parse(s));

                        // A computer with an empty site code or an empty site server is skipped
                        // without a message, and no node is added for it.
                        if (_computerSiteCode != string.Empty)
                        {
                            string _computerSiteServer = GarneRel.ConfigMgr.Query.GetSiteServer(_computerSiteCode);

                            if (_computerSiteServer != string.Empty)
                            {
                                try
                                {
                                    GarneRel.Core.Computer computer = new GarneRel.Core.Computer(_computerSiteServer);
                                    // The WMI ID is read through the site server and becomes the
                                    // node value, which the click handler later parses as
                                    // resourceID.
                                    int computerID = (int)computer.WMIComputerID(_computerName);
                                    MetaData.ComputerPackageMetadata computerMetadata = new MetaData.ComputerPackageMetadata(computerID, _computerSiteCode, _computerSiteServer);

                                    Telerik.Web.UI.RadTreeNode mainNode = new Telerik.Web.UI.RadTreeNode();
                                    mainNode.Text = _computerName;
                                    mainNode.Value = computerID.ToString();
                                    mainNode.ImageUrl = "~/Gfx/Icons/16x16/Computer.png";

                                    IList<SoftwareItem> softwareItems = new List<SoftwareItem>();

                                    foreach (string t in _packageArray)
                                    {
                                        bool locked = false;

                                        SoftwareItem softwareItem = Software.GetItem(int.Parse(t));
                                        softwareItems.Add(softwareItem);

                                        IList<MetaDataItem> packageMetadata;

                                        // Each package is looked up separately for every computer,
                                        // so the same package IDs are resolved once per computer.
                                        if (packageMetaDict.ContainsKey(int.Parse(t))) packageMetaDict.TryGetValue(int.Parse(t), out packageMetadata);
                                        else packageMetadata = MetaData.GetAll(int.Parse(t));

                                        // A package with null or empty metadata gets no child node
                                        // and is not added to computerMetadata.
                                        if (packageMetadata != null && packageMetadata.Count > 0)
                                        {
                                            computerMetadata.AddPackages(softwareItem, MetaData.ListEntry.GetListEntries(packageMetadata, softwareItem.Id, softwareItem.PackageId));
                                            // The same computerMetadata object is reused for every
                                            // package of this computer, so this check adds it to
                                            // the list only after its first package that has
                                            // metadata.
                                            if (!computerList.Contains(computerMetadata))
                                                computerList.Add(computerMetadata);

                                            Telerik.Web.UI.RadTreeNode subNode = new Telerik.Web.UI.RadTreeNode();
                                            string _packageName = ConfigMgr.Query.GetPackageFullName(softwareItem.PackageId);
                                            subNode.Text = _packageName;
                                            subNode.Value = t;

                                            if (locked) subNode.ForeColor = System.Drawing.Color.Red;
                                            else subNode.ForeColor = System.Drawing.Color.Green;

                                            subNode.ImageUrl = "~/Gfx/Icons/16x16/Published Packages.png";
                                            mainNode.Nodes.Add(subNode);
                                        }
                                    }
                                    // The computer node is added even when none of its packages
                                    // had metadata, so it can appear with no children.
                                    RadTreeViewMenu.Nodes.Add(mainNode);
                                }
                                catch (Exception hg)
                                {
                                    // A failure while handling one computer is logged, and the
                                    // loop goes on with the next computer.
                                    Logging.AddNew(LogType.Mail, "Unable to get package variables for the computer '" + _computerName + "'. " + hg.Message, LogLevel.Information);
                                }
                            }
                        }

                    }
                    catch (Exception)
                    {
                        throw;
                    }
                } 
                // The key begins with the user name, so each signed-in user keeps a separate list
                // in the shared session state.
                HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"] = computerList;
                // Only the first computer node is checked, so nothing is selected when that
                // computer has no package nodes, even if later computers have some.
                if (RadTreeViewMenu.Nodes.Count > 0 && RadTreeViewMenu.Nodes[0].Nodes.Count > 0)
                {
                    RadTreeViewMenu.Nodes[0].Nodes[0].Selected = true;
                    RadTreeViewMenu.Nodes[0].Expanded = true;
                    // The handler reads only its event argument, so a null sender is enough for
                    // this direct call.
                    RadTreeViewMenu_NodeClick(null, new Telerik.Web.UI.RadTreeNodeEventArgs(RadTreeViewMenu.Nodes[0].Nodes[0]));
                }
            }
            catch (Exception exc)
            {
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.System, "error in presentation.assignmetadata.LoadTree. error: " + exc.Message);
                throw;
            }
        }
               
        protected void RadTreeViewMenu_NodeClick(object sender, Telerik.Web.UI.RadTreeNodeEventArgs e)
        {
            // Only package nodes have a parent, so clicking a computer node leaves the view
            // unchanged.
            if (e.Node.ParentNode != null)
            {
                resourceID = int.Parse(e.Node.ParentNode.Value);
                packageID = int.Parse(e.Node.Value);
                MetaDataView1.LoadMetadataManageRoles(packageID, resourceID);
            }
        }

        protected void CloseWindow(object sender, EventArgs e)
        {
            CloseWindow(false);
        }

        protected void RadToolBarResourcesFooter_ButtonClick(object sender, Telerik.Web.UI.RadToolBarEventArgs e)
        {
            try
            {
                Telerik.Web.UI.RadToolBarButton button = (Telerik.Web.UI.RadToolBarButton)e.Item;
                if (button.CommandArgument == "saveall")
                {
                    Telerik.Web.UI.RadToolBarItemCollection items = RadToolBarResourcesFooter.Items;
                    // The checkbox sits inside a toolbar item found by its value. When it is
                    // checked, the values are saved for all computers instead of only the one
                    // shown.
                    Telerik.Web.UI.RadToolBarButton radio_useone = (Telerik.Web.UI.RadToolBarButton)RadToolBarResourcesFooter.FindItemByValue("CheckBox1");
                    CheckBox cb = (CheckBox)radio_useone.FindControl("CheckBox1");

                    if (cb.Checked)
                    {
                        MetaDataView1.SaveAllMetadataForAllcomputersToLocalCollection();
                    }
                    else
                    {
                        MetaDataView1.SaveAllMetadataToLocalCollection();
                    }
                }
                else if (button.CommandArgument == "savepackages")
                {
                    // The dialog closes through a client script only when every required package
                    // variable has been saved locally. Otherwise it stays open with a notice.
                    if (MetaDataView1.AllMetadataLocalCollectionIsSet())
                    {
                        Page.ClientScript.RegisterStartupScript(this.GetType(), "key", "<script type='text/javascript'>CloseWindow();</script>");
                    }
                    else
                    {
                        gui.ShowNotification("set all Package variables before saving packages!", GUI.RadAlertIconType.Information, Page);
                    }
                
                }
            }
            catch (Exception exc)
            {
                // Errors here are logged only, and the user sees no message.
                GarneRel.Core.Logging.AddNew(GarneRel.Core.LogType.System, "error in presentation.assignmetadata.radtoolbarresourcesfooter_buttonclick. error: " + exc.Message);
            }
        }

        private bool CanConnect()
        {
            Connection cm = new Connection();
            return cm.CanConnect();
        }
    }
}
