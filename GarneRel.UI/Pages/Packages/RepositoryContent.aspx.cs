/*
 * Shows the folders of a file-system package repository in a Telerik tree view. On the first
 * request the repository combo box is bound, and the default repository's path is stored in view
 * state. ResetTreeview then lists that repository's root folders. Expanding a root folder calls
 * back to LoadStructure, which walks three folder levels below it and adds one node per
 * third-level folder, either marked as an msi or script package or flagged for an over-long source
 * path. The view-state level flag switches LoadStructure from root mode to expand mode, so
 * ResetTreeview must run before any node is expanded.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System.IO;
using GarneRel.Core;
using static GarneRel.Core.GUI;
using System.Threading;


namespace GarneRel.UI.Pages.Packages
{
    using Settings = GarneRel.Core.Settings;
    public partial class RepositoryContent : BasePage
    {
        /// <summary>
        /// Kept in the view state of this page, so each user and page has its own values. The level
        /// goes from "root" to "L1" once the root folders are loaded, and stays at "L1" until
        /// ResetTreeview sets it back.
        /// </summary>
        private string currentRepository
        {
            // Holds the RepPath value of the selected combo item, which is the directory that
            // LoadStructure lists; an empty value makes LoadStructure add nothing.
            get { return (string)ViewState["currentRepository"] ?? string.Empty; }
            set { ViewState["currentRepository"] = value; }
        }
        private string currentFolderLevel
        {
            get { return (string)ViewState["currentFolderLevel"] ?? "root"; }
            set { ViewState["currentFolderLevel"] = value; }
        }


        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the first request; postbacks rely on the combo items, tree nodes and
            // view-state values kept from then on.
            if (!IsPostBack)
            {
                LoadRepositories();
                RadTreeSources.LoadingMessage = "Retrieving structure...";
                Session["Category"] = "Packages";
                // Must follow LoadRepositories, because it reads the combo's selected item and
                // LoadStructure reads the currentRepository value set there.
                this.ResetTreeview();
            }
        }

        private void LoadRepositories()
        {
            RadComboBox rcb = (RadComboBox)RadToolBarUpper.FindItemByText("RadComboBoxRepositoryButton").FindControl("RadComboBoxRepository");
            rcb.DataSource = Repository.GetAll(null);
            rcb.DataTextField = "Name";
            // The value is the repository path, so both the tooltip and currentRepository carry
            // the full directory path.
            rcb.DataValueField = "RepPath";
            rcb.DataBind();

            // The default repository is matched by display name; if no item has that name,
            // currentRepository stays empty.
            RepositoryItem ri = Repository.GetDefaultCreate();
            foreach (RadComboBoxItem item in rcb.Items)
            {
                // Needed for the tooltip
                item.ToolTip = item.Value;

                if (item.Text == ri.Name)
                {
                    item.Selected = true;
                    currentRepository = item.Value;
                }
            }
        }

        protected void RadComboBoxRepository_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBox rcb = sender as RadComboBox;
            // Ignores a posted value that is not one of the bound items, so currentRepository only
            // ever holds a listed repository path.
            if (rcb == null || rcb.Items.FindItemByValue(e.Value) == null)
            {
                return;
            }

            // Picking the repository already shown leaves the tree and its expanded nodes as they
            // are.
            if (e.Value != currentRepository)
            {
                currentRepository = e.Value;

                // Reset tree
                this.ResetTreeview();
            }
        }

        protected void RadTreeSources_NodeExpand(object sender, RadTreeNodeEventArgs e)
        {
            this.LoadStructure(e.Node);
        }

        /// <summary>
        /// Reloads the tree with the root folders of the repository
        /// </summary>
        private void ResetTreeview()
        {
            // Blocks the request thread for 400 ms on every reset, including the first page load.
            Thread.Sleep(400);
            RadTreeSources.Nodes.Clear();
            RadComboBox rcb = (RadComboBox)RadToolBarUpper.FindItemByText("RadComboBoxRepositoryButton").FindControl("RadComboBoxRepository");

            // Proceed if there are any repositories
            if (rcb.SelectedItem != null)
            {
                // Puts LoadStructure in root mode for the call below, which then switches the
                // level to "L1".
                currentFolderLevel = "root";

                // First load the root folder
                this.LoadStructure(null);

                // Runs right after the root folder nodes are added; those nodes have no children
                // until expanded.
                RadTreeSources.ExpandAllNodes();
            }
        }

        /// <summary>
        /// This method loads the structure of the repository for folders
        /// On the package level it also determines the type ("msi" or "script") of the package
        /// </summary>
        /// <param name="currentNode">The node to load the subfolders for, null for the root</param>
        private void LoadStructure(RadTreeNode currentNode)
        {
            try
            {
                // With no repository path, neither root nor expand mode touches the file system or
                // the tree.
                if (currentRepository != string.Empty)
                {
                    switch (currentFolderLevel)
                    {
                        case "root":

                            string ex = string.Empty;
                            string[] folders = null;

                            try
                            {
                                // An error while listing the root leaves folders null, so no nodes
                                // are added and the error is not shown.
                                folders = Directory.GetDirectories(currentRepository);
                            }
                            catch (Exception erex)
                            {
                                ex = erex.Message;
                            }

                            if (folders != null)
                            {
                                foreach (string folder in folders)
                                {
                                    // Create node
                                    RadTreeNode nd = new RadTreeNode();

                                    // Takes the last path segment.
                                    nd.Text = Path.GetFileName(folder);
                                    nd.Value = Path.GetFileName(folder);
                                    nd.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;

                                    RadTreeSources.Nodes.Add(nd);
                                }
                            }

                            // Set even when listing failed, so every later call, which comes from
                            // a node expand with a non-null node, takes the "L1" branch.
                            currentFolderLevel = "L1";

                            break;

                        case "L1":

                            // This determines folders withing the folder
                            Stopwatch sw = new Stopwatch();
                            sw.Start();

                            // Rejects empty text, "." and "..", and any name with an invalid file
                            // name character, such as a path separator, so the node text adds only
                            // one segment under the repository path.
                            if (!IsSingleFolderName(currentNode.Text))
                            {
                                throw new ArgumentException("Invalid folder name.");
                            }

                            string[] L1 = Directory.GetDirectories(currentRepository + @"\" + currentNode.Text);

                            foreach (string L1folder in L1)
                            {
                                // Load every folder within the first folder
                                foreach (string L2folder in Directory.GetDirectories(L1folder))
                                {
                                    // Load every folder within the second folder
                                    foreach (string L3folder in Directory.GetDirectories(L2folder))
                                    {
                                        // Construct key
                                        string tmpKey = Path.GetFileName(L1folder) + " " +
                                                        Path.GetFileName(L2folder) + " " +
                                                        Path.GetFileName(L3folder);

                                        // Get folder itself
                                        string tmpPath = L3folder + @"\" + Settings.PackageSourceFolder;

                                        // Create node
                                        RadTreeNode nd = new RadTreeNode();

                                        // The label joins the three folder names below the
                                        // expanded folder with spaces, e.g. "Vendor", "Product"
                                        // and "1.0" give "Vendor Product 1.0"; the value keeps the
                                        // full third-level path.
                                        nd.Text = tmpKey;
                                        nd.Value = L3folder;

                                        // Handle path that's too long
                                        if (tmpPath.Length > 245)
                                        {
                                            // Applies when the path of the package's Source folder
                                            // exceeds 245 characters; such a node is shown red and
                                            // cannot be checked.
                                            nd.ToolTip = "Package source path is more than 245 characters long. The portal allows only 245 characters to prevent package replication errors!";
                                            nd.ForeColor = System.Drawing.ColorTranslator.FromHtml("#CC0000");
                                            nd.Checkable = false;
                                            nd.ImageUrl = "/gfx/icons/16x16/exclamation.png";
                                        }
                                        else
                                        {
                                            // First check if the "Source" folder contains a PackageSettings.xml file, then find it's startup executable to see if it's an MSI package.
                                            string tmpPackageType = "script";
                                            // Without a settings file in the source folder, the
                                            // package keeps the "script" type.
                                            if (File.Exists(tmpPath + @"\" + Settings.PackageSettingsFilename))
                                            {
                                                string tmpInstallString = SMSWrapper.ReadWrapperXMLElement(tmpPath + @"\" + Settings.PackageSettingsFilename, "Install", "File");
                                                // Compares the text after the last dot, in lower
                                                // case, so "setup.MSI" counts as msi; with no dot,
                                                // LastIndexOf gives -1 and the whole string is
                                                // compared.
                                                if (tmpInstallString.Substring(tmpInstallString.LastIndexOf(".") + 1).ToLower() == "msi") tmpPackageType = "msi";
                                            }

                                            // Set icon
                                            switch (tmpPackageType)
                                            {
                                                case "msi":
                                                    nd.ImageUrl = "/gfx/icons/16x16/msi.png";
                                                    break;
                                                case "script":
                                                    nd.ImageUrl = "/gfx/icons/16x16/script.png";
                                                    break;
                                            }

                                            // Only nodes with a source path of up to 245
                                            // characters can be checked.
                                            nd.Checkable = true;
                                        }

                                        // Nodes are added as the scan goes, so an exception part
                                        // way leaves the nodes already added and skips the rest.
                                        currentNode.Nodes.Add(nd);
                                    }
                                }
                            }

                            sw.Stop();
                            // The logged time covers the whole three-level scan below one expanded
                            // folder.
                            Logging.Trace(LogLevel.Debug, "Loaded all subfoldes from " + currentRepository +
                                                          " in " + sw.ElapsedMilliseconds + " msecs");

                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception in either mode, including the invalid folder name, ends the load
                // and is shown to the user as an error notification.
                gui.ShowNotification(ex.Message, RadAlertIconType.Error, Page, null, null);
            }
        }

        private static bool IsSingleFolderName(string name)
        {
            // Path.GetInvalidFileNameChars includes both slash characters, so a name that passes
            // cannot climb out of or reach past the repository folder.
            return !string.IsNullOrEmpty(name)
                && name != "."
                && name != ".."
                && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0;
        }
    }
}
