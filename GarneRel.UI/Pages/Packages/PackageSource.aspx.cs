/*
 * Shows a package repository folder as a tree that loads on demand and lets the user pick packages
 * to import. On the first request, Page_Load fills the repository combo box and selects the
 * default repository. ResetTreeview then calls LoadStructure in its "root" state, which lists the
 * top folders, each with a "Loading..." placeholder. Expanding a top folder calls LoadStructure
 * again in its "L1" state. That pass looks for a wrapper file below each subfolder and hands each
 * subfolder to ProcessPackage, which adds platform child nodes. The repository path and the tree
 * state live in the session, so they persist across postbacks. The toolbar buttons copy the
 * selected nodes into the session through SetSessionPackages before they open an import dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.Security;
using GarneRel.Core.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Packages
{
    using Settings = GarneRel.Core.Settings;
    public class PackageSource : BasePage
    {
        protected RadScriptBlock RadScriptBlockjava;
        protected RadAjaxManagerProxy RadAjaxManagerPackageSource_Proxy;
        protected RadToolBar RadToolBarUpper;
        protected RadTreeView RadTreeSources;

        /// <summary>
        /// Kept in the session, so each user's repository choice is used only for that user's
        /// expansions.
        /// </summary>
        private String currentRepository { get { return Session["PackageSource.currentRepository"] as String ?? String.Empty; } set { Session["PackageSource.currentRepository"] = value; } }
        /// <summary>
        /// State machine for LoadStructure: "root" lists the top folders, then "L1" handles
        /// every later node expansion. Any other value makes LoadStructure do nothing. Kept
        /// in the session like currentRepository.
        /// </summary>
        private String currentFolderLevel { get { return Session["PackageSource.currentFolderLevel"] as String ?? "root"; } set { Session["PackageSource.currentFolderLevel"] = value; } }
        
        /// <summary>
        /// Only the first request builds the combo box and the tree; later postbacks reach this
        /// page through the combo box, expand and toolbar handlers instead.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //check for  packages in source folder
            if (!IsPostBack)
            {
                // Must run before LoadData: ResetTreeview loads folders only when the combo box
                // has a selected item, and LoadStructure needs currentRepository to be set.
                LoadRepositories();

                RadTreeSources.LoadingMessage = "Retrieving structure...";

                LoadData();

                Session["Category"] = "Packages";
            }
        }

        private void LoadData()
        {
            ResetTreeview();
        }

        /// <summary>
        /// Comparing with the session value means picking the repository already in use does not
        /// rebuild the tree.
        /// </summary>
        protected void RadComboBoxRepository_SelectedIndexChanged(object sender, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
        {            
            if (e.Value != currentRepository)
            {
                currentRepository = e.Value;
                ResetTreeview();
            }
        }

        /// <summary>
        /// Clears every node. If a repository is selected, it sets the state back to "root" and
        /// lists the top folders again; with no selection the tree stays empty and
        /// currentFolderLevel keeps its old value.
        /// </summary>
        private void ResetTreeview()
        {
            Thread.Sleep(400);

            RadTreeSources.Nodes.Clear();

            // The combo box is found inside the toolbar item by that item's text; if either lookup
            // returns null, this line throws.
            RadComboBox cbRepository = (RadComboBox)RadToolBarUpper.FindItemByText("RadComboBoxRepositoryButton").FindControl("RadComboBoxRepository");

            if (cbRepository.SelectedItem != null)
            {
                currentFolderLevel = "root";
                LoadStructure(null);
            }
        }

        /// <summary>
        /// Binds every repository with Name as the display text and RepPath as the value. The item
        /// whose text equals the default repository's name is selected, and its path becomes
        /// currentRepository. The loop does not break, so if several items share that name the last
        /// one wins. If none match, currentRepository keeps its earlier session value.
        /// </summary>
        private void LoadRepositories()
        {
            // Set Repositories combobox
            RadComboBox cbRepository = (RadComboBox)RadToolBarUpper.FindItemByText("RadComboBoxRepositoryButton").FindControl("RadComboBoxRepository");
            cbRepository.DataSource = Repository.GetAll(null);
            cbRepository.DataTextField = "Name";
            cbRepository.DataValueField = "RepPath";
            cbRepository.DataBind();

            RepositoryItem defaultRepository = Repository.GetDefaultCreate();

            // find default item. Make it selected
            foreach (RadComboBoxItem repo in cbRepository.Items)
            {
                // The tooltip shows the repository's path, because only the name is displayed.
                repo.ToolTip = repo.Value;

                if (repo.Text == defaultRepository.Name)
                {
                    repo.Selected = true;
                    currentRepository = repo.Value;
                }
            }
        }

        /// <summary>
        /// Raised by nodes whose ExpandMode is ServerSideCallBack, which only the top folders have;
        /// by this point LoadStructure is in its "L1" state.
        /// </summary>
        protected void RadTreeSources_NodeExpand(object sender, RadTreeNodeEventArgs e)
        {
            LoadStructure(e.Node);
        }

        /// <summary>
        /// Does nothing while currentRepository is empty or currentFolderLevel is neither "root"
        /// nor "L1". An exception that the inner handlers don't catch becomes an error
        /// notification, and nodes already added stay in the tree.
        /// </summary>
        private void LoadStructure(RadTreeNode currentNode)
        {
            try
            {
                if (currentRepository != string.Empty)
                {
                    switch (currentFolderLevel)
                    {
                        #region root

                        case "root":

                            string errorMessage = string.Empty;

                            string[] folders = null;
                            
                            try
                            {
                                // A listing failure is caught here so the tree can show it as a
                                // single red node instead of a notification.
                                folders = Directory.GetDirectories(currentRepository);
                            }
                            catch (Exception ex)
                            {
                                // Adds the request's user name so the message shows which account
                                // the folder access failed for.
                                errorMessage = ex.Message + " (user: " + Page.User.Identity.Name + ")";
                            }

                            if(folders != null)
                            {
                                foreach (string folder in folders)
                                    {
                                        RadTreeNode node = new RadTreeNode();
                                        node.Text = Path.GetFileName(folder);
                                        node.Value = Path.GetFileName(folder);
                                        node.ExpandMode = TreeNodeExpandMode.ServerSideCallBack;
                                        // The placeholder child lets the node show an expand arrow
                                        // before its children are known; it is removed on
                                        // expansion.
                                        node.Nodes.Add(new RadTreeNode("Loading...", "loading"));
                                        node.Expanded = false;

                                        RadTreeSources.Nodes.Add(node);
                                    }
                            }
                            else
                            {
                                RadTreeNode node = new RadTreeNode();
                                node.Text = "Unable to populate folder structure. " + errorMessage;
                                node.Value = "error";
                                node.ForeColor = System.Drawing.Color.Red;

                                RadTreeSources.Nodes.Add(node);
                            }

                            // Switches to "L1" even when the listing failed, so every later
                            // expansion takes the subfolder branch.
                            currentFolderLevel = "L1";
                            break;

                        #endregion

                        #region L1

                        case "L1":
                            #region initializing

                            System.Diagnostics.Stopwatch swStopWatch = new System.Diagnostics.Stopwatch();
                            swStopWatch.Start();

                            // Drops the placeholder before real children are added; if it is not
                            // found, nothing is removed.
                            RadTreeNode foundNode = currentNode.Nodes.FindNodeByValue("loading");
                            if (foundNode != null) foundNode.Remove();

                            bool isPackage = false;
                            string packageFolder = String.Empty;
                            string wrapperName = String.Empty;
                            List<string> wrapperNames = new List<string>();
                            // The order matters: the first wrapper name that matches wins, so
                            // Settings.PackageSettingsFilename is checked before "wrapper.xml" and
                            // "packagewrapper.xml".
                            wrapperNames.Add(Settings.PackageSettingsFilename);
                            wrapperNames.Add("wrapper.xml");
                            wrapperNames.Add("packagewrapper.xml");

                            #endregion

                            // The expanded node's text is resolved under the repository. If the
                            // result does not start with the repository path plus a separator, the
                            // break leaves the switch and nothing is loaded. For example, with
                            // repository C:\Repo and node text "..\x", the path resolves to C:\x
                            // and is rejected.
                            String levelFolder = Path.GetFullPath(currentRepository + "\\" + currentNode.Text);
                            if (!levelFolder.StartsWith(Path.GetFullPath(currentRepository + "\\"), StringComparison.OrdinalIgnoreCase)) break;
                            // Any exception from these directory listings is not caught in this
                            // case; it ends the whole expansion through the outer catch.
                            foreach (String folder in Directory.GetDirectories(levelFolder))
                            {
                                string curWrapper = string.Empty;
                                isPackage = false;
                                packageFolder = string.Empty;

                                // For each wrapper name, looks for
                                // <dir>\<PackageSourceFolder>\<wrapper> at three depths. For
                                // folder Repo\Top\App, the candidates are App itself, then each
                                // child such as App\1.0, then each grandchild such as App\1.0\x64.
                                foreach (String wrapper in wrapperNames)
                                {
                                    curWrapper = wrapper;

                                    #region Package type 1

                                    if (File.Exists(folder + "\\" + Settings.PackageSourceFolder + "\\" + wrapper))
                                    {
                                        packageFolder = folder;
                                        break;
                                    }

                                    #endregion

                                    foreach (var subfolder in Directory.GetDirectories(folder))
                                    {
                                        #region Package type 2

                                        if (File.Exists(subfolder + "\\" + Settings.PackageSourceFolder + "\\" + wrapper))
                                        {
                                            packageFolder = subfolder;
                                            // This break leaves only the loop over the children.
                                            break;
                                        }

                                        #endregion

                                        foreach (var subsubfolder in Directory.GetDirectories(subfolder))
                                        {
                                            #region Package type 3

                                            if (File.Exists(subsubfolder + "\\" + Settings.PackageSourceFolder + "\\" + wrapper))
                                            {
                                                packageFolder = subsubfolder;
                                                // This break leaves only the grandchild loop, so
                                                // later children are still checked, and a later
                                                // match replaces packageFolder.
                                                break;
                                            }

                                            #endregion
                                        }
                                    }

                                    // check results
                                    if (!String.IsNullOrEmpty(packageFolder))
                                    {
                                        // The wrapper name that matched is passed on, so
                                        // ProcessPackage reads that same file.
                                        ProcessPackage(currentNode, packageFolder, curWrapper);
                                        isPackage = true;
                                        break;
                                    }
                                }

                                // A subfolder with no wrapper at any depth is still listed, using
                                // the folder itself and an empty wrapper name.
                                if (!isPackage)
                                {
                                    #region type unknown

                                    ProcessPackage(currentNode, folder, string.Empty);

                                    #endregion
                                }
                            }

                            swStopWatch.Stop();
                            Logging.Trace(LogLevel.Information, "Loaded all subfolders from " + currentRepository + " in " + swStopWatch.ElapsedMilliseconds + " msecs");
                            break;
                        #endregion

                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors reach the user as a notification rather than as a failed request.
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, this.Page);
            }
        }

        /// <summary>
        /// Adds one application node under the expanded node, with a "Windows" child and optional
        /// "App-V 4" and "App-V 5" children. The Android, iOS, Windows Phone and Windows App
        /// entries are added as separate category nodes directly under the expanded node. Each
        /// block has its own catch that swallows errors. A missing platform folder makes
        /// Directory.GetFiles throw, so that platform is simply left out.
        /// </summary>
        private void ProcessPackage(RadTreeNode currentNode, string baseFolder, string wrapperName)
        {
            #region 
            bool isKnown = false;
            string firstFile = string.Empty;
            String appManufacturer = String.Empty;

            // Without a wrapper, the application name is the folder name. With a wrapper, it is
            // read from ApplicationName in baseFolder\Windows\<wrapper>.
            string appName = Path.GetFileName(baseFolder);
            string appVersion = currentNode.Text;

            if (!String.IsNullOrEmpty(wrapperName))
            {
                appVersion = SMSWrapper.ReadWrapperXMLElement(baseFolder + "\\Windows\\" + wrapperName, "ApplicationManufacturer");
                appName = SMSWrapper.ReadWrapperXMLElement(baseFolder + "\\Windows\\" + wrapperName, "ApplicationName");
            }

            #endregion

            #region Get known ConfigMgr apps

            // Marks the application as known when the user's portal software list has an entry
            // whose Manufacturer equals the expanded top folder's text and whose Name equals
            // appName.
            isKnown = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).Any(x => x.Manufacturer == currentNode.Text && x.Name == appName);

            #endregion

            #region Windows package
            // Value holds the package folder; SetSessionPackages later uses this value as the key
            // of each selected entry.
            RadTreeNode package = new RadTreeNode();

            package.Text = appName;
            package.Value = baseFolder;
            package.Expanded = true;

            if (isKnown)
            {
                package.ForeColor = System.Drawing.Color.Orange;
                package.ToolTip = "A software package with the name '" + appName + "' already exists in Configuration Manager.";
            }

            // If anything in this block throws, the Windows node and this block's attachment of
            // the package node are skipped.
            try
            {
                RadTreeNode codeNode = new RadTreeNode();

                codeNode.Text = "Windows";
                codeNode.Value = baseFolder;

                String appImg = "script";

                string file = String.Empty;
                if (!String.IsNullOrEmpty(wrapperName))
                {
                    // informative
                    file = SMSWrapper.ReadWrapperXMLElement(baseFolder + "\\Windows\\" + wrapperName, "Install", "File");

                    // The icon type comes from the extension of the Install File entry, compared
                    // without case: "setup.MSI" gives "msi", anything else keeps "script". A name
                    // without a dot compares the whole string.
                    if (file.Trim() != string.Empty)
                    {
                        if (file.Substring(file.LastIndexOf(".") + 1).ToLower() == "msi") appImg = "msi";

                        try
                        {
                            // Opening and closing the file checks that it exists and can be read;
                            // any failure only marks the node red and sets a tooltip.
                            FileStream fileTest = System.IO.File.OpenRead(baseFolder + "\\Windows\\" + file);
                            fileTest.Close();
                        }
                        catch (Exception)
                        {
                            codeNode.ToolTip = "'" + baseFolder + "\\" + file + "' was not found or is inaccessible.";
                            codeNode.ForeColor = System.Drawing.ColorTranslator.FromHtml("#CC0000");
                            codeNode.ImageUrl = "/gfx/icons/16x16/exclamation.png";
                        }
                    }
                }
                else // script without wrapper
                {
                    // Without a wrapper, the top level of baseFolder\Windows is searched if that
                    // folder exists, and otherwise baseFolder itself.
                    string subfolder = (System.IO.Directory.Exists(baseFolder + "\\Windows")) ? baseFolder + "\\Windows" : baseFolder;
                    string[] eachFoundFile = Directory.GetFiles(subfolder, "*.*", SearchOption.TopDirectoryOnly);

                    // guess app image type by checking for MSI
                    string fileSpec = "*.msi";
                    // "*.msi" becomes the pattern ".*.*\.msi". It is unanchored and ignores case,
                    // so any path containing ".msi" matches, including "a.msi.bak".
                    string filter = string.Format(".*{0}", fileSpec.Replace(".", "\\.").Replace("*", ".*"));

                    Regex fileSpecRegex = new Regex(filter, RegexOptions.IgnoreCase);

                    IEnumerable<string> items = eachFoundFile.Where(o => fileSpecRegex.IsMatch(o) == true);

                    bool add = false;

                    // Stops at the first match; add is true exactly when at least one file
                    // matched.
                    foreach (var match in items)
                    {
                        add = true;
                        break;
                    }

                    if (add)
                    {
                        appImg = "msi";
                    }
                    else
                    {
                        appImg = "script";
                    }
                }

                switch (appImg)
                {
                    case "msi":
                        codeNode.ImageUrl = "/gfx/icons/16x16/msi.png";
                        break;
                    case "script":
                        codeNode.ImageUrl = "/gfx/icons/16x16/product.png";
                        break;
                }

                package.Nodes.Add(codeNode);
                // Reached only when nothing above threw; the App-V blocks below may attach the
                // package node as well.
                currentNode.Nodes.Add(package);
            }
            catch
            {
            }
            #endregion

            #region App-V 4 package

            string folderAppV4 = baseFolder + "\\AppV4";

            try
            {
                // Only the presence of at least one .xml file at the top of the AppV4 folder is
                // tested.
                if (Directory.GetFiles(folderAppV4, "*.xml", SearchOption.TopDirectoryOnly).Length > 0)
                {
                    RadTreeNode AV4package = new RadTreeNode();

                    AV4package.Text = "App-V 4";
                    AV4package.Value = baseFolder;
                    AV4package.Checkable = true;
                    AV4package.ImageUrl = "/gfx/icons/16x16/product_in_progress2_16.png";

                    package.Nodes.Add(AV4package);
                    currentNode.Nodes.Add(package);
                }
            }
            catch
            {
            }

            #endregion

            #region App-V 5 package

            string folderAppV5 = baseFolder + "\\AppV5";

            try
            {
                // As for App-V 4, but it looks for .appv files in AppV5.
                if (Directory.GetFiles(folderAppV5, "*.appv", SearchOption.TopDirectoryOnly).Length > 0)
                {
                    RadTreeNode AV5package = new RadTreeNode();

                    AV5package.Text = "App-V 5";
                    AV5package.Value = baseFolder;
                    AV5package.Checkable = true;
                    AV5package.ImageUrl = "/gfx/icons/16x16/product_in_progress2_16.png";

                    package.Nodes.Add(AV5package);
                    currentNode.Nodes.Add(package);
                }
            }
            catch
            {
            }

            #endregion

            #region Android App

            string folderAndroid = baseFolder + "\\Android";

            try
            {
                // The mobile and app-store platforms get a non-checkable category node that holds
                // a checkable node named after the application.
                if (Directory.GetFiles(folderAndroid, "*.apk", SearchOption.TopDirectoryOnly).Length > 0)
                {
                    RadTreeNode AndroidCategory = new RadTreeNode();

                    AndroidCategory.Text = "Android";
                    AndroidCategory.Checkable = false;
                    AndroidCategory.Expanded = true;

                    RadTreeNode AndroidApp = new RadTreeNode();

                    AndroidApp.Text = appName;
                    AndroidApp.Value = baseFolder;
                    AndroidApp.Checkable = true;
                    AndroidApp.ImageUrl = "/gfx/icons/16x16/device.png";

                    AndroidCategory.Nodes.Add(AndroidApp);
                    currentNode.Nodes.Add(AndroidCategory);
                }
            }
            catch
            {
            }

            #endregion

            #region iOS App

            string folderIOS = baseFolder + "\\IOS";

            try
            {
                if (Directory.GetFiles(folderIOS, "*.ipa", SearchOption.TopDirectoryOnly).Length > 0)
                {
                    RadTreeNode IOSCategory = new RadTreeNode();

                    IOSCategory.Text = "IOS";
                    IOSCategory.Checkable = false;
                    IOSCategory.Expanded = true;

                    RadTreeNode IOSApp = new RadTreeNode();

                    IOSApp.Text = appName;
                    IOSApp.Value = baseFolder;
                    IOSApp.Checkable = true;
                    IOSApp.ImageUrl = "/gfx/icons/16x16/device.png";

                    IOSCategory.Nodes.Add(IOSApp);
                    currentNode.Nodes.Add(IOSCategory);
                }
            }
            catch
            {
            }

            #endregion 

            #region Windows Phone App

            string folderWin8Phone = baseFolder + "\\Win8Phone";

            try
            {
                if (Directory.GetFiles(folderWin8Phone, "*.xap", SearchOption.TopDirectoryOnly).Length > 0)
                {
                    RadTreeNode Win8Category = new RadTreeNode();

                    Win8Category.Text = "Windows Phone";
                    Win8Category.Checkable = false;
                    Win8Category.Expanded = true;

                    RadTreeNode Win8App = new RadTreeNode();

                    Win8App.Text = appName;
                    Win8App.Value = baseFolder;
                    Win8App.Checkable = true;
                    Win8App.ImageUrl = "/gfx/icons/16x16/device.png";

                    Win8Category.Nodes.Add(Win8App);
                    currentNode.Nodes.Add(Win8Category);
                }
            }
            catch
            {
            }

            #endregion

            #region Windows App

            string folderWinApp = baseFolder + "\\WinApp";

            try
            {
                if (Directory.GetFiles(folderWinApp, "*.appx", SearchOption.TopDirectoryOnly).Length > 0)
                {
                    RadTreeNode WinAppCategory = new RadTreeNode();

                    WinAppCategory.Text = "Windows App";
                    WinAppCategory.Checkable = false;
                    WinAppCategory.Expanded = true;

                    RadTreeNode WinApp = new RadTreeNode();

                    WinApp.Text = appName;
                    WinApp.Value = baseFolder;
                    WinApp.Checkable = true;
                    WinApp.ImageUrl = "/gfx/icons/16x16/product.png";

                    WinAppCategory.Nodes.Add(WinApp);
                    currentNode.Nodes.Add(WinAppCategory);
                }
            }
            catch
            {
            }

            #endregion
        }

        /// <summary>
        /// Walks exactly three levels: top folder, then application or category node, then platform
        /// node. For each selected platform node, it stores a one-entry dictionary that maps the
        /// middle node's Value to "&lt;top&gt; &lt;middle&gt; (&lt;platform&gt;)". For example, top
        /// "Vendor", middle "Tool" with value C:\Repo\Vendor\Tool and platform "App-V 5" give the
        /// key C:\Repo\Vendor\Tool and the text "Vendor Tool (App-V 5)".
        /// </summary>
        private void SetSessionPackages()
        {
            // register session object
            Session["SEL_PACKAGES"] = "";

            ArrayList folderArr = new ArrayList();

            foreach (RadTreeNode rootNode in RadTreeSources.Nodes)
            {
                foreach (RadTreeNode subNode in rootNode.Nodes)
                {
                    foreach (RadTreeNode item in subNode.Nodes)
                    {
                        if (item.Selected)
                        {
                            var myDict = new Dictionary<string, string>();
                            myDict.Add(subNode.Value, subNode.Parent.Text + " " + subNode.Text + " (" + item.Text + ")");

                            folderArr.Add(myDict);
                        }
                    }
                }
            }

            // Replaces the empty-string placeholder with the list, which may be empty when nothing
            // is selected.
            Session["SEL_PACKAGES"] = folderArr;
        }
        /// <summary>
        /// Expects each data item to be a DataRowView with "Name" and "PackageID" columns; any
        /// other item type throws an InvalidCastException.
        /// </summary>
        protected void RadComboBoxApplications_ItemDataBound(object sender, RadComboBoxItemEventArgs e)
        {
            e.Item.Text = ((DataRowView)e.Item.DataItem)["Name"].ToString();
            e.Item.Value = ((DataRowView)e.Item.DataItem)["PackageID"].ToString();
        }

        /// <summary>
        /// On a user's first call, builds the list of packages they may see and caches it under
        /// "AllowedApplications" keyed by user name; later calls reuse that cached list. Each
        /// space-separated term must then occur in the name, ignoring case. The result is a lazy
        /// query or null.
        /// </summary>
        private object GetApplications(string likeClause)
        {
            DataTable dt = new DataTable();

            #region Add Software to session

            List<SoftwareItem> foundSoftware = new List<SoftwareItem>();
            
            if(Caching.GetCustom("AllowedApplications", Page.User.Identity.Name) == null)
            {
                // get system permission
                bool isAdmin = IsSystemAdmin;

                // get class permissions
                var packageClass = SystemClass.GetItem("packages");
                bool hasReadPermission = HasClassPermission(packageClass.Id, PermissionType.view);

                IList<SoftwareItem> programs = Software.GetAll(Software.SoftwareType.Packages);

                // restrict list. Either Admin (no restrictions) or user has specifically been given permission
                foreach (SoftwareItem item in programs)
                {
                    // A package is kept when the user is a system admin, has view permission on
                    // the "packages" class, or has the package ID among their user packages.
                    if (isAdmin || hasReadPermission || GlobalSettings.UserPackages().ContainsValue(item.PackageId))
                    {
                        foundSoftware.Add(item);
                    }
                }

                Caching.AddCustom("AllowedApplications", Page.User.Identity.Name, foundSoftware);
            }
            else
            {
                foundSoftware = (List<SoftwareItem>)Caching.GetCustom("AllowedApplications", Page.User.Identity.Name);
            }


            #endregion

            object filteredList = null;
            // Splitting on single spaces means "micro office" needs both terms. An empty clause or
            // a doubled space yields an empty term, which IndexOf finds at 0, so that term matches
            // every name. Five or more terms match no case, and null is returned.
            string[] searchStrings = likeClause.Split(' ');
            switch (searchStrings.Length)
            {
                case 1:
                    filteredList = from sw in foundSoftware
                                   where sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1
                                   select sw;

                    break;
                case 2:
                    filteredList = from sw in foundSoftware
                                   where sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1  && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1
                                   select sw;

                    break;
                case 3:
                    filteredList = from sw in foundSoftware
                                   where sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1
                                   select sw;

                    break;
                case 4:
                    filteredList = from sw in foundSoftware
                                   where sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1 && sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1
                                   select sw;

                    break;
            }

            return filteredList;
        }

        /// <summary>
        /// The selection must be copied before ResetTreeview, because the reset clears the nodes
        /// whose selected state is read.
        /// </summary>
        protected void RadToolBarUpper_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            switch (e.Item.Value)
            {
                case "RadButtonImportApplication":
                    SetSessionPackages();
                    gui.OpenRadWindow("/pages/packages/publishapplication.aspx", 950, 530, "Import Application", true, Page);
                    ResetTreeview();

                    break;
                case "RadButtonImportPackage":
                    SetSessionPackages();
                    gui.OpenRadWindow("/pages/packages/publishpackage.aspx", 950, 530, "Import Package", true, Page);
                    ResetTreeview();

                    break;
            }
        }
    }
}
