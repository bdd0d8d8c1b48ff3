/*
 * Runs a multi-step wizard dialog that turns uploaded source files into a package definition and
 * starts a background import. An upload postback copies the files from a per-session temp folder
 * into a chosen Software Source share and records that share path in ViewState. The page then
 * reads the wrapper settings XML, or the properties of an uploaded MSI, to prefill package and
 * program fields. Each time the user moves between programs or wizard steps, every form control is
 * copied into a per-user cached dictionary keyed "General_" or "Program_<name>". On Finish the
 * page validates that dictionary and hands it to an ImportPackageThread.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using Telerik.Web.UI.Upload;

using GarneRel.Core;
using GarneRel.Core.Threads;
using GarneRel.Core.Extensions;
using GarneRel.ConfigMgr;
using DAL = GarneRel.Core.DAL;
using WebControls = System.Web.UI.WebControls;

namespace GarneRel.UI.Pages.Packages
{
    using Query = GarneRel.ConfigMgr.Query;
    public partial class PublishPackage : GarneRel.Core.UI.BaseDialog
    {
        #region Members

        /// <summary>
        /// Per-user list of existing packages bound to the "run another program first" search box;
        /// it is refilled from the data layer only when the "PackageList" cache entry is missing.
        /// </summary>
        private IList<GarneRel.Core.DAL.SoftwareItem> packages;

        /// <summary>
        /// The enum name becomes the key prefix in the package dictionary, so General with an empty
        /// name gives "General_" and Program with "Install" gives "Program_Install".
        /// </summary>
        private enum CacheType
        {
            General = 1,
            Program = 2,
            Deployment = 3,
            Package = 4
        }

        /// <summary>
        /// These plain fields are rebuilt on every request; only values kept in ViewState or the
        /// per-user cache survive a postback.
        /// </summary>
        private List<string> selectedDPs = new List<string>();
        private List<string> selectedDPGroups = new List<string>();
        private List<int> selectedPlatforms = new List<int>();
        private string packageSourceFolder = string.Empty;
        private string detectID = string.Empty;
        private string currentPackageID = string.Empty;
        /// <summary>
        /// Kept in ViewState because the search box's Search event sets it on one postback and
        /// AddResultToDictionary reads it on a later one; a missing entry reads as an empty string.
        /// </summary>
        private string preRunPackageID { get { return (string)ViewState["PreRunPackageID"] ?? string.Empty; } set { ViewState["PreRunPackageID"] = value; } }
        #endregion

        #region Methods
        /// <summary>
        /// Order matters here: the template reload and the postback dispatch run before the package
        /// list is bound, so the upload handler's LoadData has already refreshed the form when the
        /// search box and upload control are set up.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // __EVENTTARGET holds the ID of the control that raised a script-driven postback,
            // which is how the upload control and the hidden install-command field trigger server
            // handling.
            string eventTarget = Request["__EVENTTARGET"];
            string eventArgument = Request["__EVENTARGUMENT"];

            //If we already have a template selected when returning to the General page, make sure we load it
            if (RadComboBoxPubProfile.SelectedValue != "0" && RadComboBoxPubProfile.SelectedValue != "" && RadWizardPubWizard.ActiveStep.Title == "General")
            {
                // The "0" placeholder and an empty value are excluded above, so Parse only sees a
                // real template ID from the bound list.
                Int32 templateID = Int32.Parse(RadComboBoxPubProfile.SelectedValue);
                DAL.PackageTemplateItem t = GetCurrentTemplate(templateID);
            }

            // The first request fills templates, drives and sources and checks only the "Any
            // Platform" entry; later requests rely on ViewState to keep those controls.
            if (!IsPostBack)
            {
                LoadData();
                LoadPlatforms(new List<int>());
            }
            else
            {
                if (!string.IsNullOrEmpty(eventTarget))
                {
                    switch (eventTarget)
                    {
                        // After the upload the source folder is in ViewState, so LoadData can now
                        // read the wrapper XML and prefill the package name and programs.
                        case "RadAsyncUploadSource":
                            HandleUploadedFiles();
                            LoadData();
                            break;
                        // The hidden field carries the file picked in the file browser, and
                        // HandleInstallCommand turns it into a command line.
                        case "HiddenFieldInstallCommandFile":
                            HandleInstallCommand();
                            break;
                    }
                }
            }

            // The list is cached under the user's name, so it is queried from the database once
            // per user until the cache entry is removed.
            packages = (IList<DAL.SoftwareItem>)Caching.GetCustom("PackageList", Page.User.Identity.Name);
            if (packages == null)
            {
                packages = GarneRel.Core.DAL.Software.GetAll(DAL.Software.SoftwareType.Packages);
                // currentPackageID is initialised to empty and not set anywhere in this class, so
                // this branch does not run here.
                if (currentPackageID != string.Empty)
                {
                    DAL.SoftwareItem cp = GarneRel.Core.DAL.Software.GetItemByPackageID(currentPackageID);
                    packages.Remove(cp);
                }
                Caching.AddCustom("PackageList", Page.User.Identity.Name, packages);
            }


            // Text shows the package name while the value is its PackageID; the search event later
            // stores that ID in preRunPackageID.
            RadSearchBoxRunFirstPackage.DataSource = packages;
            RadSearchBoxRunFirstPackage.DataTextField = "Name";
            RadSearchBoxRunFirstPackage.DataValueField = "PackageID";
            RadSearchBoxRunFirstPackage.DataBind();

            // The hidden field is compared case-insensitively with "true"; any other value,
            // including empty, leaves the upload automatic.
            RadAsyncUpload u = this.RadAsyncUploadSource;
            if (this.HiddenFieldFileUpload.Value.ToString().ToLower() == "true")
            {
                u.ManualUpload = true;
            }
            else
            {
                u.ManualUpload = false;
            }
        }

        /// <summary>
        /// Loads templates, then, once files have been uploaded, prefills package fields and
        /// programs from the wrapper XML, then fills drives and the Software Source list and
        /// enables the upload only when the selected share accepts writes.
        /// </summary>
        private void LoadData()
        {
            LoadTemplates();

            // ViewState holds the source folder only after HandleUploadedFiles ran, so on the
            // first load this whole block is skipped.
            if (ViewState["PackageSourceFolder"] != null)
            {
                string sourceFolder = ViewState["PackageSourceFolder"].ToString();
                // The settings file is expected under a configured sub-folder of the upload
                // folder, for example "<source>\<wrapper>\<settings file>".
                string wrapperFolder = sourceFolder + "\\" + GarneRel.Core.Settings.PackageSourceFolder;
                string xmlPath = wrapperFolder + "\\" + GarneRel.Core.Settings.PackageSettingsFilename;

                // Find XML location, and look for alternative "Program File" folders
                if (!string.IsNullOrEmpty(xmlPath) && !File.Exists(xmlPath))
                {
                    // When the default location has no settings file, each non-blank alternative
                    // sub-folder is tried in order and the first one that holds the file becomes
                    // the wrapper folder; if none match, xmlPath is left pointing at the last one
                    // tried.
                    List<string> alternativeSourceFolders = GarneRel.Core.Settings.AlternativePackageSourceFolders;
                    foreach (string folder in alternativeSourceFolders)
                    {
                        if (folder.Trim() != string.Empty)
                        {
                            xmlPath = wrapperFolder + "\\" + folder + "\\" + GarneRel.Core.Settings.PackageSettingsFilename;
                            if (File.Exists(xmlPath))
                            {
                                wrapperFolder = wrapperFolder + "\\" + folder;
                                break;
                            }
                        }
                    }
                }


                // The name is built from XML elements according to three settings flags; with
                // manufacturer "Maker", name "Tool", version "2.1", release "EN" and only the
                // version flag on, the result is "Tool 2.1".
                if (!string.IsNullOrEmpty(xmlPath) && File.Exists(xmlPath))
                {
                    string appManufacturer = SMSWrapper.ReadWrapperXMLElement(xmlPath, "ApplicationManufacturer");
                    string appName = SMSWrapper.ReadWrapperXMLElement(xmlPath, "ApplicationName");
                    string appVersion = SMSWrapper.ReadWrapperXMLElement(xmlPath, "ApplicationVersion");
                    string appRelease = SMSWrapper.ReadWrapperXMLElement(xmlPath, "ApplicationRelease");
                    // Each optional part carries its own leading space (the manufacturer a
                    // trailing one), so switched-off parts leave no double spaces.
                    string packageName = (GarneRel.Core.Settings.PackageNamingIncludeManufacturer ? appManufacturer + " " : string.Empty) +
                                         appName +
                                         (GarneRel.Core.Settings.PackageNamingIncludeVersion ? " " + appVersion : string.Empty) +
                                         (GarneRel.Core.Settings.PackageNamingIncludeLanguage ? " " + appRelease : string.Empty);
                    RadTextBoxPackageName.Text = packageName;
                    RadTextBoxVersion.Text = appVersion;
                    RadTextBoxManufacturer.Text = appManufacturer;
                    RadTextBoxLanguage.Text = appRelease;
                }

                // This call also sets the packageSourceFolder field from ViewState, which
                // LoadProgramsAndDeployments on the next line needs when it reads the MSI product
                // code.
                AddResultToDictionary(CacheType.General, string.Empty);

                //Loading programs and deployments
                if (!string.IsNullOrEmpty(xmlPath)) LoadProgramsAndDeployments(xmlPath);
                // When the XML yields no program with a file, the combo gets default Install and
                // Uninstall entries with Install selected.
                if (RadComboBoxPrograms.Items.Count == 0)
                {
                    RadComboBoxPrograms.Items.Add(new RadComboBoxItem("Install", "install"));
                    RadComboBoxPrograms.Items.Add(new RadComboBoxItem("Uninstall", "uninstall"));
                    RadComboBoxItem installItem = RadComboBoxPrograms.Items.FindItemByValue("install");
                    if (installItem != null) installItem.Selected = true;
                }
                // Every program is snapshotted with the same current form values, so each has a
                // dictionary entry even if the user never visits it.
                foreach (RadComboBoxItem programItem in RadComboBoxPrograms.Items)
                {
                    AddResultToDictionary(CacheType.Program, programItem.Text);
                }
            }

            // Loading drives
            LoadDrives();

            // Getting package source
            List<DAL.RepositoryItem> list = GetAllowedRepositories();

            RadComboBoxPackageSource.DataSource = list;
            RadComboBoxPackageSource.DataTextField = "Name";
            RadComboBoxPackageSource.DataValueField = "RepPath";
            RadComboBoxPackageSource.DataBind();

            // The default create repository is matched to a combo item by display name, and each
            // item's tooltip shows its share path; with no default, nothing is preselected and no
            // tooltips are set.
            DAL.RepositoryItem repItem = DAL.Repository.GetDefaultCreate();
            if (repItem != null)
            {
                foreach (RadComboBoxItem item in RadComboBoxPackageSource.Items)
                {
                    item.ToolTip = item.Value;
                    if (item.Text == repItem.Name)
                    {
                        item.Selected = true;
                    }
                }
            }

            // The upload is enabled only when a share is selected and the probe file can be
            // written there; an empty list disables the upload and tells the user to define a
            // share.
            if (RadComboBoxPackageSource.Items.Count > 0 && !string.IsNullOrEmpty(RadComboBoxPackageSource.SelectedValue))
            {
                RadAsyncUploadSource.Enabled = CheckTargetWriteAccess(RadComboBoxPackageSource.SelectedValue, true);
            }
            else
            {
                RadAsyncUploadSource.Enabled = false;
                gui.ShowNotification("There are no Software Sources available. Please define a Software Source share in Software Settings.", GUI.RadAlertIconType.Warning, Page, null, null);
            }
        }

        /// <summary>
        /// Checks a posted share path against the user's allowed repositories, ignoring case, so a
        /// value not offered in the combo is refused; null or empty fails at once.
        /// </summary>
        private bool IsAllowedRepository(string path)
        {
            return !string.IsNullOrEmpty(path) && GetAllowedRepositories().Any(r => string.Equals(r.RepPath, path, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns every repository for system admins or holders of the class-level view
        /// permission; otherwise a repository is kept when any of the user's security groups has an
        /// instance permission with the lowest bit set.
        /// </summary>
        private List<DAL.RepositoryItem> GetAllowedRepositories()
        {
            List<DAL.RepositoryItem> data = DAL.Repository.GetAll(null);
            List<DAL.RepositoryItem> list = new List<DAL.RepositoryItem>();

            bool isAdmin = IsSystemAdmin;
            DAL.SystemClassItem sc = DAL.SystemClass.GetItem("softwaresources");
            Dictionary<int, string> securityGroups = GlobalSettings.UserSecurityGroups();
            // Computed once outside the loop because it does not depend on the repository.
            bool hasClassPermission = HasClassPermission(sc.Id, Security.PermissionType.view);
            foreach (DAL.RepositoryItem dr in data)
            {
                // Admins and class-permission holders skip the per-group permission lookups
                // entirely.
                if (isAdmin || hasClassPermission)
                {
                    list.Add(dr);
                }
                else
                {
                    foreach (KeyValuePair<int, string> item in securityGroups)
                    {
                        DAL.SecurityInstancePermissionItem permissionItem = DAL.SecurityInstancePermission.GetItem(sc.Id, dr.ID.ToString(), item.Key);
                        if (permissionItem != null)
                        {
                            int permission = permissionItem.Permissions;
                            // Only the lowest bit of the stored permission mask is tested; the
                            // class-permission part of this condition is already false in this
                            // branch.
                            if ((permission & 1) != 0 || hasClassPermission)
                            {
                                list.Add(dr);

                            }
                        }
                        else
                        {
                            if (hasClassPermission)
                            {
                                list.Add(dr);
                            }
                        }
                    }
                }
            }

            return list;
        }

        /// <summary>
        /// Fills the template combo with the templates the user may view, then puts the "Select a
        /// template" placeholder with value "0" first.
        /// </summary>
        private void LoadTemplates()
        {
            Dictionary<int, string> securityGroups = GlobalSettings.UserSecurityGroups();

            List<DAL.PackageTemplateItem> templates = null;

            bool hasClassPermission = false;
            // The filtered list is computed once per page and kept in ViewState, so later
            // postbacks reuse it without re-checking permissions.
            if (ViewState["allowedPackageTemplates"] == null)
            {
                DAL.SystemClassItem sc = DAL.SystemClass.GetItem("packagetemplate");
                hasClassPermission = HasClassPermission(sc.Id, Security.PermissionType.view) || IsSystemAdmin;
                IList<DAL.PackageTemplateItem> dbTemplates = DAL.PackageTemplate.GetAll();
                templates = new List<DAL.PackageTemplateItem>();
                foreach (DAL.PackageTemplateItem item in dbTemplates)
                {
                    if (!hasClassPermission)
                    {
                        foreach (KeyValuePair<int, string> group in securityGroups)
                        {
                            DAL.SecurityInstancePermissionItem permissionItem = DAL.SecurityInstancePermission.GetItem(sc.Id, item.Id.ToString(), group.Key);
                            if (permissionItem != null)
                            {
                                int permission = permissionItem.Permissions;
                                if ((permission & 1) != 0)
                                {
                                    Core.Logging.Trace(Core.LogLevel.Debug, "Package Template",
                                           "Security Group '" + group.Value + "' has access to Computer View '" + item.TemplateName + "', adding to list.");
                                    templates.Add(item);
                                }
                                else
                                {
                                    Core.Logging.Trace(Core.LogLevel.Debug, "Package Template",
                                           "Security Group '" + group.Value + "' does not have access to Computer View '" + item.TemplateName + "'.");
                                }
                            }
                        }
                    }
                    else
                    {
                        Core.Logging.Trace(Core.LogLevel.Debug, "Package Template",
                             Page.User.Identity.Name + " has class permissions access to Computer View '" + item.TemplateName + "'. (IsSuperAdmin : " + IsSystemAdmin.ToString() + ")");
                        templates.Add(item);
                    }
                }
                Core.Logging.Trace(Core.LogLevel.Debug, "Package Template", Page.User.Identity.Name + " has access to " + templates.Count + " Computer Views.");
                ViewState["allowedPackageTemplates"] = templates;
            }
            else
            {
                templates = ViewState["allowedPackageTemplates"] as List<DAL.PackageTemplateItem>;
            }
            // The bind field names come from the template item's field enum, so the combo value is
            // the template ID that Page_Load and LoadTemplateData parse.
            this.RadComboBoxPubProfile.DataSource = templates;
            this.RadComboBoxPubProfile.DataValueField = DAL.PackageTemplateItem.Field.ID.ToString();
            this.RadComboBoxPubProfile.DataTextField = DAL.PackageTemplateItem.Field.TemplateName.ToString();
            this.RadComboBoxPubProfile.DataBind();
            // The placeholder is inserted after DataBind because binding rebuilds the item list.
            this.RadComboBoxPubProfile.Items.Insert(0, new RadComboBoxItem("Select a template", "0"));
        }

        /// <summary>
        /// Tests write access by creating a GUID-named empty file with CreateNew and deleting it
        /// again; any exception, such as access denied or a missing path, returns false and
        /// optionally shows a warning.
        /// </summary>
        private bool CheckTargetWriteAccess(string path, bool notifyOnFail)
        {
            bool result = false;
            try
            {
                // A fresh GUID name means CreateNew will not collide with an existing file in the
                // share.
                string tempFile = Guid.NewGuid().ToString();
                using (FileStream fs = new FileStream(Path.Combine(path, tempFile), FileMode.CreateNew))
                { }
                File.Delete(Path.Combine(path, tempFile));
                result = true;
            }
            catch (Exception)
            {
                if (notifyOnFail) gui.ShowNotification("Unable to gain write access to the path '" + path + "'.", GUI.RadAlertIconType.Warning, Page, null, null);
            }
            return result;
        }

        /// <summary>
        /// Lists the drive letters a program can be mapped to.
        /// </summary>
        private void LoadDrives()
        {
            RadComboBoxDriveLetter.Items.Clear();
            // 'D' is 68 and 'Z' is 90, so the combo gets 23 items, D through Z, with each letter
            // as both text and value.
            for (int i = (int)'D'; i <= (int)'Z'; i++)
            {
                RadComboBoxDriveLetter.Items.Add(new RadComboBoxItem(((char)i).ToString(), ((char)i).ToString()));
            }
        }
        /// <summary>
        /// Adds each program named in the wrapper XML that has a non-empty File element, then
        /// derives the command line for the first program from its file.
        /// </summary>
        private void LoadProgramsAndDeployments(string xmlPath)
        {
            List<string> programNames = SMSWrapper.GetPrograms(xmlPath);
            foreach (string programName in programNames)
            {
                // Programs without a File element are left out of the combo.
                if (SMSWrapper.ReadWrapperXMLElement(xmlPath, programName, "File") != string.Empty)
                {
                    // Text lookup prevents duplicates with defaults or existing entries; the value
                    // is the lower-cased name.
                    if (RadComboBoxPrograms.FindItemByText(programName) == null) RadComboBoxPrograms.Items.Add(new RadComboBoxItem(programName, programName.ToLower()));
                }
            }

            // Only the first item drives the command line and MSI fields here; other programs get
            // theirs when the user selects them.
            if (RadComboBoxPrograms.Items.Count > 0)
            {
                RadComboBoxPrograms.Items[0].Selected = true;
                string cmdLine = SMSWrapper.ReadWrapperXMLElement(xmlPath, RadComboBoxPrograms.Items[0].Text, "File");
                // For an MSI, the product code is read from a temp copy of the package file in
                // packageSourceFolder; an unreadable file gives an empty code.
                if (cmdLine.ToLower().EndsWith(".msi"))
                {
                    string packageName = SMSWrapper.ReadWrapperXMLElement(xmlPath, "ApplicationName");
                    string productCode = GetFieldfromMsi(packageSourceFolder, cmdLine, "ProductCode");
                    RadTextBoxMsiFile.Text = cmdLine;
                    RadTextBoxProductCode.Text = productCode;
                    switch (RadComboBoxPrograms.Items[0].Text)
                    {
                        case "Install":
                            // For "app.msi" and application "Tool" this gives msiexec.exe /i
                            // app.msi /q /l*v "%SystemRoot%\Logs\Tool_Install.log"; a file name
                            // containing a space is wrapped in quotes.
                            cmdLine = "msiexec.exe /i " + (cmdLine.IndexOf(" ") > 0 ? "\"" + cmdLine + "\"" : cmdLine) + " /q /l*v  \"%SystemRoot%\\Logs\\" + packageName + "_" + RadComboBoxPrograms.Items[0].Text + ".log\"";
                            break;
                        case "Uninstall":
                            // Uninstall targets the product code rather than the file, so it stays
                            // empty if the code could not be read.
                            cmdLine = "msiexec.exe /x " + productCode + " /q /l*v \"%SystemRoot%\\Logs\\" + packageName + "_" + RadComboBoxPrograms.Items[0].Text + ".log\"";
                            break;
                    }
                }
                // Program names other than Install or Uninstall keep the raw File value as their
                // command line.
                if (cmdLine != string.Empty) RadTextBoxCommandLine.Text = cmdLine;
            }
        }

        /// <summary>
        /// Loads the template by ID, or creates an empty one when the ID is zero or less, and
        /// records it for the rest of the request and in ViewState.
        /// </summary>
        private DAL.PackageTemplateItem GetCurrentTemplate(int id)
        {
            DAL.PackageTemplateItem currentTemplateItem = null;

            if (id > 0)
            {
                currentTemplateItem = DAL.PackageTemplate.GetItem(id);
            }
            else
            {
                currentTemplateItem = new DAL.PackageTemplateItem();
            }

            // Context.Items is only filled when empty, so the first template loaded in a request
            // wins there, while the ViewState entry is overwritten on each call.
            if (Context.Items["CurrentTemplate"] == null) Context.Items.Add("CurrentTemplate", currentTemplateItem);
            if (Context.Items["IsLoadTemplate"] == null) Context.Items.Add("IsLoadTemplate", true);
            this.ViewState.Add("CurrentTemplate", currentTemplateItem);

            return currentTemplateItem;
        }

        /// <summary>
        /// Copies the selected template's program settings into the form and stores it in the
        /// per-user cache; choosing the placeholder parses to 0 and loads an empty template.
        /// </summary>
        private void LoadTemplateData()
        {
            int ID = int.Parse(RadComboBoxPubProfile.SelectedValue);
            DAL.PackageTemplateItem currentTemplateItem = GetCurrentTemplate(ID);
            if (currentTemplateItem != null)
            {
                RadComboBoxItem radItem = null;
                WebControls.ListItem radioItem = null;

                Caching.UpdateCustom("CurrentPackageTemplate", Page.User.Identity.Name, currentTemplateItem);

                LoadPlatforms(currentTemplateItem.ProgramPlatforms);

                RadTextBoxUserDescription.Text = currentTemplateItem.ProgramDescription;

                // A command line already derived from the upload is kept; the template's command
                // line only fills an empty box.
                if (RadTextBoxCommandLine.Text == string.Empty) RadTextBoxCommandLine.Text = currentTemplateItem.ProgramCommandLine;
                RadTextBoxStartIn.Text = currentTemplateItem.ProgramStartIn;

                // Each combo or radio selection is matched by the stored numeric value as text;
                // values not present in the list leave the current selection unchanged.
                radItem = RadComboBoxRun.Items.FindItemByValue(currentTemplateItem.ProgramRunType.ToString());
                if (radItem != null) radItem.Selected = true;

                radItem = RadComboBoxAfterRun.Items.FindItemByValue(currentTemplateItem.ProgramAfterRunAction.ToString());
                if (radItem != null) radItem.Selected = true;

                RadComboBoxCategory.Text = currentTemplateItem.ProgramCategory;
                RadNumericTextBoxDisSpace.Value = (double)currentTemplateItem.ProgramEstimatedDiskSpace;
                RadNumericTextBoxMaxRuntime.Value = (double)currentTemplateItem.ProgramEstimatedRunTimeMinutes;

                radItem = RadComboBoxRunMode.Items.FindItemByValue(currentTemplateItem.ProgramLogonRequirement.ToString());
                if (radItem != null) radItem.Selected = true;

                RadioButtonListRunMode.ClearSelection();
                radioItem = RadioButtonListRunMode.Items.FindByValue(currentTemplateItem.ProgramRunMode.ToString());
                if (radioItem != null) radioItem.Selected = true;

                RadioButtonListDriveMode.ClearSelection();
                radioItem = RadioButtonListDriveMode.Items.FindByValue(currentTemplateItem.ProgramDriveMode.ToString());
                if (radioItem != null) radioItem.Selected = true;

                RadComboBoxDriveLetter.Text = currentTemplateItem.ProgramDriveLetter;

                CheckBoxRunAnotherProgram.Checked = currentTemplateItem.ProgramPreRun;
                CheckBoxRunAnotherProgram.Checked = (currentTemplateItem.ProgramPreRunPackageID != string.Empty) ? true : false;
                // The package ID is turned into its display name through the global package table;
                // with no pre-run package the search box is cleared.
                RadSearchBoxRunFirstPackage.Text = currentTemplateItem.ProgramPreRunPackageID != string.Empty ? GarneRel.Core.GlobalSettings.GlobalPackages()
                                                                            .AsEnumerable()
                                                                            .FirstOrDefault(x => x.Field<string>("PackageID") == currentTemplateItem.ProgramPreRunPackageID)
                                                                            .Field<string>("Name") : string.Empty;
                preRunPackageID = currentTemplateItem.ProgramPreRunPackageID;

                // The pre-run program choices are the programs whose PkgID equals the template's
                // pre-run package ID, with name used as both text and value.
                RadComboBoxRunFirstProgram.DataSource = GarneRel.Core.GlobalSettings.GlobalPrograms()
                                                   .AsEnumerable()
                                                   .Where(x => x.Field<string>("PkgID") == currentTemplateItem.ProgramPreRunPackageID).Select(x => new { Name = x.Field<string>("Name") });


                RadComboBoxRunFirstProgram.DataTextField = "Name";
                RadComboBoxRunFirstProgram.DataValueField = "Name";
                RadComboBoxRunFirstProgram.DataBind();

                radItem = RadComboBoxRunFirstProgram.Items.FindItemByValue(currentTemplateItem.ProgramPreRunProgramName.ToString());
                if (radItem != null) radItem.Selected = true;

                CheckBoxAlwaysRunFirst.Checked = currentTemplateItem.ProgramAlwaysRunPreRun;

                radItem = RadComboBoxProgramWhenAssigned.Items.FindItemByValue(currentTemplateItem.ProgramRunBehavior.ToString());
                if (radItem != null) radItem.Selected = true;

                CheckBoxSuppresNotifications.Checked = currentTemplateItem.ProgramSuppressNotifications;
                CheckBoxProgramTS.Checked = currentTemplateItem.ProgramAllowAsTS;
                CheckBoxDisableOpsMgrAlerts.Checked = currentTemplateItem.ProgramDisableOpsMgrAlerts;
                CheckBoxGenerateAlerts.Checked = currentTemplateItem.ProgramOpsMgrAlertOnFailure;

                foreach (RadComboBoxItem item in RadComboBoxPrograms.Items)
                {
                    AddResultToDictionary(CacheType.Program, item.Text);
                }
            }
            else
            {
                LoadPlatforms(new List<int>());
            }

            // Clears the flag GetCurrentTemplate set for this request.
            Context.Items["IsLoadTemplate"] = null;
        }

        /// <summary>
        /// Snapshots all current form values into a new item and stores it in the per-user
        /// "PackageDictionary" cache under "&lt;type&gt;_&lt;Name&gt;", replacing any earlier entry
        /// with the same key.
        /// </summary>
        private void AddResultToDictionary(CacheType type, string Name)
        {
            GetSelectedPlatforms();
            packageSourceFolder = ViewState["PackageSourceFolder"] != null ? ViewState["PackageSourceFolder"].ToString() : string.Empty;

            DAL.PackageTemplateItem p = new DAL.PackageTemplateItem();
            p.PackageVersion = RadTextBoxVersion.Text;
            p.PackageManufacturer = RadTextBoxManufacturer.Text;
            p.PackageName = RadTextBoxPackageName.Text;
            p.PackageLanguage = RadTextBoxLanguage.Text;
            p.PackageSourceFolder = packageSourceFolder;

            // Distribution point and group selections are copied from the user control into the
            // same item, which the Finish handler later checks for at least one target.
            distributionPointOptions.UpdateModel(p);

            if (type == CacheType.Program) p.ProgramName = Name;
            p.ProgramName = Name;
            p.ProgramDescription = RadTextBoxUserDescription.Text;
            p.ProgramCommandLine = RadTextBoxCommandLine.Text;
            p.ProgramStartIn = RadTextBoxStartIn.Text;
            // Each combo and radio list parsed here must have a selected value that is a valid
            // integer, otherwise Parse throws and nothing is stored.
            p.ProgramRunType = Int32.Parse(RadComboBoxRun.SelectedValue);
            p.ProgramAfterRunAction = Int32.Parse(RadComboBoxAfterRun.SelectedValue);
            p.ProgramCategory = RadComboBoxCategory.Text;
            // An empty numeric box stores 0, and the cast drops any fraction, so 12.7 becomes 12.
            p.ProgramEstimatedDiskSpace = RadNumericTextBoxDisSpace.Value.HasValue ? (long)RadNumericTextBoxDisSpace.Value.Value : 0;
            p.ProgramEstimatedDiskSpaceType = RadComboBoxSpaceType.Text;
            p.ProgramEstimatedRunTimeMinutes = RadNumericTextBoxMaxRuntime.Value.HasValue ? (int)RadNumericTextBoxMaxRuntime.Value.Value : 0;
            p.ProgramPlatforms = selectedPlatforms;
            p.ProgramLogonRequirement = Int32.Parse(RadComboBoxRunMode.SelectedValue);
            p.ProgramRunMode = Int32.Parse(RadioButtonListRunMode.SelectedValue);
            p.ProgramDriveMode = Int32.Parse(RadioButtonListDriveMode.SelectedValue);
            // The drive letter is only kept when the drive mode value is 3; any other mode stores
            // an empty string.
            p.ProgramDriveLetter = Int32.Parse(RadioButtonListDriveMode.SelectedValue) == 3 ? RadComboBoxDriveLetter.Text : string.Empty;
            p.ProgramPreRun = CheckBoxRunAnotherProgram.Checked;
            // Pre-run package and program are stored only while the checkbox is checked, and the
            // program name also needs at least one choice in its combo.
            p.ProgramPreRunPackageID = CheckBoxRunAnotherProgram.Checked ? preRunPackageID : string.Empty;
            p.ProgramPreRunProgramName = CheckBoxRunAnotherProgram.Checked == true ? RadComboBoxRunFirstProgram.Items.Count > 0 ? RadComboBoxRunFirstProgram.SelectedValue : string.Empty : string.Empty;
            p.ProgramAlwaysRunPreRun = CheckBoxAlwaysRunFirst.Checked;
            p.ProgramRunBehavior = Int32.Parse(RadComboBoxProgramWhenAssigned.SelectedValue);
            p.ProgramSuppressNotifications = CheckBoxSuppresNotifications.Checked;
            p.ProgramAllowAsTS = CheckBoxProgramTS.Checked;

            p.ProgramDisableOpsMgrAlerts = CheckBoxDisableOpsMgrAlerts.Checked;
            p.ProgramOpsMgrAlertOnFailure = CheckBoxGenerateAlerts.Checked;

            // A missing cache entry starts a new dictionary, and the AddCustom below writes it
            // back so the new dictionary is kept.
            Dictionary<string, DAL.PackageTemplateItem> currentDictionary = Caching.GetCustom("PackageDictionary", Page.User.Identity.Name) as Dictionary<string, DAL.PackageTemplateItem>;
            if (currentDictionary == null) currentDictionary = new Dictionary<string, DAL.PackageTemplateItem>();
            // Removing before Add avoids the duplicate-key exception and lets the newest snapshot
            // win.
            if (currentDictionary.ContainsKey(type.ToString() + "_" + Name))
            {
                currentDictionary.Remove(type.ToString() + "_" + Name);
            }
            currentDictionary.Add(type.ToString() + "_" + Name, p);
            Caching.AddCustom("PackageDictionary", Page.User.Identity.Name, currentDictionary);
        }

        /// <summary>
        /// Sets every program control back to its default before another program's saved values are
        /// loaded, so fields that program never set do not keep the previous program's values.
        /// </summary>
        private void ResetProgramControlData()
        {
            RadTextBoxUserDescription.Text = string.Empty;
            RadTextBoxCommandLine.Text = string.Empty;
            RadTextBoxStartIn.Text = string.Empty;
            RadComboBoxRun.Items[0].Selected = true;
            RadComboBoxAfterRun.Items[0].Selected = true;
            RadComboBoxCategory.Text = string.Empty;
            RadNumericTextBoxDisSpace.Value = 0;
            RadNumericTextBoxMaxRuntime.Value = 0;
            // Relies on fixed list contents: the space type combo needs a second item and both
            // run-mode lists need an item with value "2", or these lines throw.
            RadComboBoxSpaceType.Items[1].Selected = true;
            RadComboBoxRunMode.Items.FindItemByValue("2").Selected = true;
            RadioButtonListRunMode.ClearSelection();
            RadioButtonListRunMode.Items.FindByValue("2").Selected = true;
            RadioButtonListDriveMode.ClearSelection();
            RadioButtonListDriveMode.Items[0].Selected = true;
            RadComboBoxDriveLetter.Text = "Z";
            CheckBoxRunAnotherProgram.Checked = false;
            RadSearchBoxRunFirstPackage.Text = string.Empty;
            preRunPackageID = string.Empty;
            RadComboBoxRunFirstProgram.DataSource = new string[] { };
            RadComboBoxRunFirstProgram.DataBind();
            CheckBoxAlwaysRunFirst.Checked = false;
            RadComboBoxProgramWhenAssigned.Items[0].Selected = true;
            CheckBoxSuppresNotifications.Checked = false;
            CheckBoxProgramTS.Checked = false;
            CheckBoxDisableOpsMgrAlerts.Checked = false;
            CheckBoxGenerateAlerts.Checked = false;
        }


        /// <summary>
        /// Refills the field from checked platform items; checking "Any Platform" and a platform
        /// with value 5 gives [0, 5].
        /// </summary>
        private void GetSelectedPlatforms()
        {
            selectedPlatforms.Clear();
            foreach (RadListBoxItem item in RadListBoxPlatforms.CheckedItems)
            {
                selectedPlatforms.Add(int.Parse(item.Value));
            }
        }

        #region Controls
        protected void RadButtonBrowseDevLimit_Click(Object sender, EventArgs e)
        {
            gui.OpenRadWindow("/dialogs/browsefolder.aspx?collections=true&software=false&devicecollections=true&usercollections=false&callerid=devlimit", 470, 480, "Browse Device Limiting Collection", true, Page);
        }
        #endregion

        /// <summary>
        /// Binds the platform list and checks the given IDs, with "Any Platform" (value "0")
        /// checked only when the list is empty.
        /// </summary>
        private void LoadPlatforms(List<int> currentPlatforms)
        {
            DataTable dt = Query.GetPackagePlatforms();
            // Rows with the same platform and display text are merged into one, keeping the row
            // with the lowest Id, so each platform appears once.
            DataTable dtOrderd = dt.AsEnumerable().GroupBy(r => new { o = r["OSPlatform"], t = r["DisplayText"] }).Select(g => g.OrderBy(r => r["Id"]).First()).CopyToDataTable();

            RadListBoxPlatforms.DataSource = dtOrderd;
            RadListBoxPlatforms.DataTextField = "Displaytext";
            RadListBoxPlatforms.DataValueField = "StringId";
            RadListBoxPlatforms.DataBind();
            RadListBoxItem lbi = new RadListBoxItem("Any Platform", "0");
            // The "Any Platform" item is added after DataBind, so it is not part of the data
            // source and must be inserted at index 0 by hand.
            if (currentPlatforms.Count == 0) lbi.Checked = true;
            RadListBoxPlatforms.Items.Insert(0, lbi);
            foreach (int id in currentPlatforms)
            {
                RadListBoxItem item = RadListBoxPlatforms.FindItemByValue(id.ToString());
                if (item != null) item.Checked = true;
            }
        }


        #region Buttons
        /// <summary>
        /// Saves the general and current program snapshots, drops entries for removed programs,
        /// validates targets, programs and command lines, then starts the import on a background
        /// thread and clears the per-user caches.
        /// </summary>
        protected void RadWizardPubWizard_FinishButtonClick(Object sender, WizardEventArgs e)
        {
            bool hasBrowseSoftwareAccess = Security.IsPortalSuperAdmin() ? true : Security.HasAccessToFeature("BrowseSoftware");

            // Nothing is imported until an upload has set the source folder; the dialog then stays
            // open.
            if (ViewState["PackageSourceFolder"] == null || string.IsNullOrEmpty(ViewState["PackageSourceFolder"].ToString()))
            {
                gui.ShowNotification("No source files has been uploaded. Please upload a zip file containing your source files.", GUI.RadAlertIconType.Warning, Page, null, null);
            }
            else
            {
                // These snapshots make sure "General_" exists and the currently shown program's
                // edits are saved before the dictionary is read back.
                AddResultToDictionary(CacheType.General, string.Empty);
                if (!string.IsNullOrEmpty(RadComboBoxPrograms.Text)) AddResultToDictionary(CacheType.Program, RadComboBoxPrograms.Text);


                Dictionary<string, DAL.PackageTemplateItem> dictionary = Caching.GetCustom("PackageDictionary", this.Page.User.Identity.Name) as Dictionary<string, DAL.PackageTemplateItem>;
                if (dictionary != null)
                {
                    // Remove deleted items
                    List<string> keysToRemove = new List<string>();
                    // Program entries whose name is no longer in the combo are collected first and
                    // removed afterwards, because the dictionary cannot be changed while it is
                    // being enumerated.
                    foreach (KeyValuePair<string, DAL.PackageTemplateItem> item in dictionary.Where(x => x.Key.Contains("Program_")).ToList())
                    {
                        RadComboBoxItem programItem = RadComboBoxPrograms.Items.FindItemByText(item.Value.ProgramName);
                        if (programItem == null)
                        {
                            keysToRemove.Add(item.Key);
                        }
                    }
                    foreach (string key in keysToRemove)
                    {
                        dictionary.Remove(key);
                    }

                    // Validating
                    DAL.PackageTemplateItem generalItem = dictionary["General_"];

                    // At least one distribution point or group is required; each failed check
                    // returns before the thread starts and keeps the dialog open.
                    if (generalItem.DistributionGroups.Count == 0 && generalItem.DistributionPoints.Count == 0)
                    {
                        gui.ShowNotification("No Distribution Points or groups selected! You need to select at least one Distribution Point in order to import.", GUI.RadAlertIconType.Warning, Page, null, null);
                        return;
                    }

                    if (RadComboBoxPrograms.Items.Count == 0)
                    {
                        gui.ShowNotification("No programs has been defined. Please define at least one program before creating the package.", GUI.RadAlertIconType.Warning, Page, null, null);
                        return;
                    }

                    // Validating programs
                    foreach (KeyValuePair<string, DAL.PackageTemplateItem> item in dictionary.Where(x => x.Key.Contains("Program_")).ToList())
                    {
                        if (string.IsNullOrEmpty(item.Value.ProgramCommandLine))
                        {
                            gui.ShowNotification("The program '" + item.Value.ProgramName + "' does not have a command line defined.", GUI.RadAlertIconType.Warning, Page, null, null);
                            return;
                        }
                    }

                    // The General entry is written once more right before the hand-off, after all
                    // validation passed.
                    AddResultToDictionary(CacheType.General, string.Empty);
                    ImportPackageThread o = null;
                    o = new ImportPackageThread(dictionary);
                    o.callerSessionID = Session.SessionID;
                    o.logUserName = Page.User.Identity.Name;
                    Core.SecurityScope ss = new Core.SecurityScope();
                    o.ConfigMgrSecurityScopeList = ss.GetSecurityScopes(Page.User);
                    // The import runs outside the request: the thread is a background thread, so
                    // it does not keep the process alive, and the response returns as soon as it
                    // is started.
                    System.Threading.Thread t = new System.Threading.Thread(o.ImportPackage);
                    t.Priority = System.Threading.ThreadPriority.AboveNormal;
                    t.IsBackground = true;
                    t.Start();
                    // The cache entries are removed only after the thread has been given the
                    // dictionary and started.
                    Caching.RemoveCustom("PackageDictionary", Page.User.Identity.Name);
                    Caching.RemoveCustom("SoftwareView", Page.User.Identity.Name);
                    HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalSoftwareObjects.ToString()] = null;

                }

                // Also reached when no dictionary was cached, in which case the dialog closes
                // without importing.
                GUI.CloseRadWindow(Page, hasBrowseSoftwareAccess);
            }
        }

        protected void RadButtonLoadTemplate_Click(Object sender, EventArgs e)
        {
            LoadTemplateData();
        }

        /// <summary>
        /// Handles a program switch: if the old program still exists its edits are saved, the form
        /// is reset and the new program's saved state and wrapper-derived command line are loaded;
        /// if the old program was removed its entry is dropped and the first program is shown.
        /// </summary>
        protected void RadComboBoxPrograms_SelectedIndexChanged(Object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (RadComboBoxPrograms.Items.Any(x => x.Text == e.OldText))
            // Old item is not removed, save it
            {
                // An empty old text means no program was shown before, so there is nothing to
                // save.
                if (e.OldText != string.Empty) AddResultToDictionary(CacheType.Program, e.OldText);

                ResetProgramControlData();
                LoadProgramData(e.Text);

                if (ViewState["PackageSourceFolder"] != null)
                {
                    string sourceFolder = ViewState["PackageSourceFolder"].ToString();
                    string wrapperFolder = sourceFolder + "\\" + GarneRel.Core.Settings.PackageSourceFolder;
                    string xmlPath = wrapperFolder + "\\" + GarneRel.Core.Settings.PackageSettingsFilename;

                    if (xmlPath != string.Empty)
                    {
                        // The command line is rebuilt from the wrapper XML and overrides what
                        // LoadProgramData restored.
                        string filename = SMSWrapper.ReadWrapperXMLElement(xmlPath, e.Text, "File");
                        string appName = SMSWrapper.ReadWrapperXMLElement(xmlPath, "ApplicationName");
                        string parameters = SMSWrapper.ReadWrapperXMLElement(xmlPath, "Parameters");
                        if (filename.ToLower().EndsWith(".msi"))
                        {
                            string productCode = GetFieldfromMsi(wrapperFolder, filename, "ProductCode");
                            RadTextBoxMsiFile.Text = filename;
                            RadTextBoxProductCode.Text = productCode;
                            // The file is quoted when it contains a space past the first
                            // character, for example "my app.msi" becomes "\"my app.msi\"".
                            string file = filename.IndexOf(" ") > 0 ? "\"" + filename + "\"" : filename;
                            switch (e.Text)
                            {
                                case "Install":
                                    filename = "msiexec.exe /i " + file + (parameters != string.Empty ? " " + parameters : "") + " /q /l*v \"%SystemRoot%\\Logs\\" + appName + "_install.log\"";
                                    break;
                                case "Uninstall":
                                    filename = "msiexec.exe /x " + productCode + (parameters != string.Empty ? " " + parameters : "") + " /q /l*v \"%SystemRoot%\\Logs\\" + appName + "_uninstall.log\"";
                                    break;
                                case "Reinstall":
                                    // Reinstall adds each missing property with a leading space;
                                    // empty parameters become " REINSTALLMODE=omus REINSTALL=ALL".
                                    if (!parameters.ToUpper().Contains("REINSTALLMODE=")) parameters = parameters + " REINSTALLMODE=omus";
                                    if (!parameters.ToUpper().Contains("REINSTALL=")) parameters = parameters + " REINSTALL=ALL";
                                    filename = "msiexec.exe /i " + file + (parameters != string.Empty ? " " + parameters : "") + " /q /l*v \"%SystemRoot%\\Logs\\" + appName + "_reinstall.log\"";
                                    break;
                                case "Repair":
                                    filename = "msiexec.exe /fa " + productCode + (parameters != string.Empty ? " " + parameters : "") + " /q /l*v \"%SystemRoot%\\Logs\\" + appName + "_repair.log\"";
                                    break;
                            }
                        }
                        else
                        {
                            // Non-MSI files use the raw File value.
                            filename = SMSWrapper.ReadWrapperXMLElement(xmlPath, e.Text, "File");
                        }
                        if (filename != string.Empty)
                        {
                            // A plain file path with a space is quoted, while msiexec command
                            // lines are left as built because their parts are already quoted.
                            string cmdLine = filename.IndexOf(" ") > 0 && !filename.StartsWith("msiexec.exe ") ? "\"" + filename + "\"" : filename;
                            RadTextBoxCommandLine.Text = cmdLine;
                        }
                    }
                }
            }
            else
            {
                // The old program is gone, so its saved snapshot is deleted and the first
                // remaining program, if any, is shown.
                ResetProgramControlData();
                Dictionary<string, DAL.PackageTemplateItem> currentDictionary = Caching.GetCustom("PackageDictionary", Page.User.Identity.Name) as Dictionary<string, DAL.PackageTemplateItem>;
                if (currentDictionary == null) currentDictionary = new Dictionary<string, DAL.PackageTemplateItem>();
                if (currentDictionary.ContainsKey("Program_" + e.OldText))
                {
                    currentDictionary.Remove("Program_" + e.OldText);
                }
                Caching.AddCustom("PackageDictionary", Page.User.Identity.Name, currentDictionary);
                if (RadComboBoxPrograms.Items.Count > 0)
                {
                    RadComboBoxPrograms.Items[0].Selected = true;
                    LoadProgramData(RadComboBoxPrograms.Items[0].Text);
                }


            }

            // Every program switch returns to the first program tab.
            RadTabStripPrograms.Tabs[0].Selected = true;
            RadMultiPagePrograms.PageViews[0].Selected = true;
        }

        /// <summary>
        /// Restores a program's saved form values from the per-user dictionary; with no entry for
        /// that name the controls keep their reset defaults.
        /// </summary>
        private void LoadProgramData(string programName)
        {
            Dictionary<string, DAL.PackageTemplateItem> data = Caching.GetCustom("PackageDictionary", Page.User.Identity.Name) as Dictionary<string, DAL.PackageTemplateItem>;
            if (data != null && data.ContainsKey("Program_" + programName))
            {
                DAL.PackageTemplateItem programPackageItem = data["Program_" + programName];
                if (programPackageItem != null)
                {
                    RadTextBoxCommandLine.Text = programPackageItem.ProgramCommandLine;

                    RadTextBoxUserDescription.Text = programPackageItem.ProgramDescription;

                    RadTextBoxStartIn.Text = programPackageItem.ProgramStartIn;

                    RadComboBoxItem radItem = RadComboBoxRun.Items.FindItemByValue(programPackageItem.ProgramRunType.ToString());
                    if (radItem != null) radItem.Selected = true;

                    radItem = RadComboBoxAfterRun.Items.FindItemByValue(programPackageItem.ProgramAfterRunAction.ToString());
                    if (radItem != null) radItem.Selected = true;

                    RadComboBoxCategory.Text = programPackageItem.ProgramCategory;
                    RadNumericTextBoxDisSpace.Value = (double)programPackageItem.ProgramEstimatedDiskSpace;
                    RadNumericTextBoxMaxRuntime.Value = (double)programPackageItem.ProgramEstimatedRunTimeMinutes;

                    radItem = RadComboBoxRunMode.Items.FindItemByValue(programPackageItem.ProgramLogonRequirement.ToString());
                    if (radItem != null) radItem.Selected = true;

                    RadioButtonListRunMode.ClearSelection();
                    WebControls.ListItem radioItem = RadioButtonListRunMode.Items.FindByValue(programPackageItem.ProgramRunMode.ToString());
                    if (radioItem != null) radioItem.Selected = true;

                    RadioButtonListDriveMode.ClearSelection();
                    radioItem = RadioButtonListDriveMode.Items.FindByValue(programPackageItem.ProgramDriveMode.ToString());
                    if (radioItem != null) radioItem.Selected = true;

                    RadComboBoxDriveLetter.Text = programPackageItem.ProgramDriveLetter;

                    CheckBoxRunAnotherProgram.Checked = programPackageItem.ProgramPreRun;
                    CheckBoxRunAnotherProgram.Checked = (programPackageItem.ProgramPreRunPackageID != string.Empty) ? true : false;
                    RadSearchBoxRunFirstPackage.Text = programPackageItem.ProgramPreRunPackageID != string.Empty ? GarneRel.Core.GlobalSettings.GlobalPackages()
                                                                            .AsEnumerable()
                                                                            .FirstOrDefault(x => x.Field<string>("PackageID") == programPackageItem.ProgramPreRunPackageID)
                                                                            .Field<string>("Name") : string.Empty;
                    preRunPackageID = programPackageItem.ProgramPreRunPackageID;

                    // Run first program
                    RadComboBoxRunFirstProgram.DataSource = GarneRel.Core.GlobalSettings.GlobalPrograms()
                                                       .AsEnumerable()
                                                       .Where(x => x.Field<string>("PkgID") == programPackageItem.ProgramPreRunPackageID).Select(x => new { Name = x.Field<string>("Name") });


                    RadComboBoxRunFirstProgram.DataTextField = "Name";
                    RadComboBoxRunFirstProgram.DataValueField = "Name";
                    RadComboBoxRunFirstProgram.DataBind();

                    radItem = RadComboBoxRunFirstProgram.Items.FindItemByValue(programPackageItem.ProgramPreRunProgramName.ToString());
                    if (radItem != null) radItem.Selected = true;

                    CheckBoxAlwaysRunFirst.Checked = programPackageItem.ProgramAlwaysRunPreRun;

                    radItem = RadComboBoxProgramWhenAssigned.Items.FindItemByValue(programPackageItem.ProgramRunBehavior.ToString());
                    if (radItem != null) radItem.Selected = true;

                    CheckBoxSuppresNotifications.Checked = programPackageItem.ProgramSuppressNotifications;
                    CheckBoxProgramTS.Checked = programPackageItem.ProgramAllowAsTS;
                    CheckBoxDisableOpsMgrAlerts.Checked = programPackageItem.ProgramDisableOpsMgrAlerts;
                    CheckBoxGenerateAlerts.Checked = programPackageItem.ProgramOpsMgrAlertOnFailure;
                }
            }
        }
        /// <summary>
        /// Stores the chosen package ID for later snapshots and fills the pre-run program combo
        /// with that package's programs, using each name as both key and value.
        /// </summary>
        protected void RadSearchBoxRunFirstPackage_Search(object sender, SearchBoxEventArgs e)
        {
            preRunPackageID = e.Value;
            EnumerableRowCollection<DataRow> dt = GarneRel.Core.GlobalSettings.GlobalPrograms()
                                                   .AsEnumerable()
                                                   .Where(x => x.Field<string>("PkgID") == e.Value);
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (DataRow dr in dt)
            {
                dictionary.Add(dr["Name"].ToString(), dr["Name"].ToString());
            }
            RadComboBoxRunFirstProgram.DataSource = dictionary;
            RadComboBoxRunFirstProgram.DataValueField = "Value";
            RadComboBoxRunFirstProgram.DataTextField = "Key";
            RadComboBoxRunFirstProgram.DataBind();
        }

        /// <summary>
        /// Saves the shown program before the step changes, so edits are not lost when the user
        /// moves between wizard steps.
        /// </summary>
        protected void RadWizardPubWizard_ActiveStepChanged(object sender, EventArgs e)
        {
            // Saving any pending changes before changing activestep
            if (RadComboBoxPrograms.Items.Count > 0 && RadComboBoxPrograms.SelectedItem != null) AddResultToDictionary(CacheType.Program, RadComboBoxPrograms.SelectedItem.Text);
        }
        /// <summary>
        /// The file browser opens at the uploaded source folder; without an upload there is nothing
        /// to browse and a warning is shown.
        /// </summary>
        protected void RadButtonBrowseCommand_Click(object sender, EventArgs e)
        {
            if (ViewState["PackageSourceFolder"] != null)
            {
                string path = ViewState["PackageSourceFolder"].ToString();
                gui.OpenRadWindow("/dialogs/fileexplorer.aspx?callerID=sourceFile&rootFolder=" + path, 700, 360, "Browse source file", true, Page);
            }
            else
            {
                gui.ShowNotification("Source file location is not defined. Please make sure you have uploaded content.", GUI.RadAlertIconType.Warning, Page, null, null);
            }
        }
        #endregion

        #region Upload
        /// <summary>
        /// Saves uploaded files into a per-session temp folder, then unzips a single zip into the
        /// chosen share or copies the files there, deletes the temp folder and records the share
        /// folder in ViewState.
        /// </summary>
        private void HandleUploadedFiles()
        {
            RadProgressContext progress = RadProgressContext.Current;
            progress.CurrentOperationText = "... Preparing content on server.";


            bool unzip = false;
            string repPath = RadComboBoxPackageSource.SelectedValue;
            // The posted share is re-checked against the user's allowed repositories before
            // anything is written.
            if (!IsAllowedRepository(repPath))
            {
                gui.ShowNotification("The selected Software Source is not available.", GUI.RadAlertIconType.Warning, Page, null, null);
                return;
            }
            string tempPath = GarneRel.Core.Settings.UploadFolder;
            // With no upload folder configured, files go under the application's App_Data folder.
            if (string.IsNullOrEmpty(tempPath)) tempPath = Server.MapPath(@"~/App_Data/RadUploadTemp");
            string sourceFolder = Path.Combine(tempPath, "pkg_" + Session.SessionID);
            if (!Directory.Exists(sourceFolder))
            {
                Directory.CreateDirectory(sourceFolder);
            }

            //Save all uploaded files for this session in the rad upload temp folder
            foreach (UploadedFile file in RadAsyncUploadSource.UploadedFiles)
            {
                string uploadedFileName = file.GetName();
                file.SaveAs(Path.Combine(sourceFolder, uploadedFileName), true);
            }

            // Only a single uploaded file with a .zip extension (any case) is unzipped; two files,
            // or one .msi, are copied as they are.
            unzip = RadAsyncUploadSource.UploadedFiles.Count == 1 && RadAsyncUploadSource.UploadedFiles[0].GetExtension().ToLower() == ".zip" ? true : false;

            // The target folder is named after the first upload without its extension, so
            // "MyApp.zip" goes to "<share>\MyApp".
            string targetFolder = Path.Combine(repPath, RadAsyncUploadSource.UploadedFiles[0].GetNameWithoutExtension());
            if (unzip)
            {
                UnzipSource(Path.Combine(sourceFolder, RadAsyncUploadSource.UploadedFiles[0].GetName()), targetFolder);
            }
            else
            {
                // MSI properties are read only on the copy path; a failure is logged and does not
                // stop the copy.
                PopulateFieldsfromMsi(sourceFolder, RadAsyncUploadSource.UploadedFiles[0].GetName());
                try
                {
                    Directory.CreateDirectory(targetFolder);
                }
                catch
                {
                }

                try
                {
                    foreach (UploadedFile file in RadAsyncUploadSource.UploadedFiles)
                        File.Copy(Path.Combine(sourceFolder, file.GetName()), Path.Combine(targetFolder, file.GetName()), true);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            // The temp folder is deleted only after unzip or copy has finished reading from it.
            DeleteUploadedFiles(sourceFolder);
            // This is the same folder as targetFolder; LoadData reads the wrapper XML from below
            // it.
            ViewState["PackageSourceFolder"] = Path.Combine(repPath, RadAsyncUploadSource.UploadedFiles[0].GetNameWithoutExtension());
            string fileName = RadAsyncUploadSource.UploadedFiles.Count > 0 ? RadAsyncUploadSource.UploadedFiles[0].GetName() : string.Empty;
            // The package name follows the first file's name, for example "MyApp.zip" gives
            // "MyApp", when the box is empty or the hidden field asks for a rename.
            if (string.IsNullOrEmpty(RadTextBoxPackageName.Text) || HiddenFieldIsChangeName.Value.ToString().ToLower() == "true") RadTextBoxPackageName.Text = Path.GetFileNameWithoutExtension(fileName);
        }



        /// <summary>
        /// Deletes a folder only when its path contains the current session ID, which limits
        /// deletion to this session's temp folder; a failed delete is ignored.
        /// </summary>
        private void DeleteUploadedFiles(string folder)
        {
            if (folder.Contains(Session.SessionID))
            {
                RadProgressContext progress = RadProgressContext.Current;
                progress.CurrentOperationText = "... Removing uploaded content from server.";
                try
                {
                    Directory.Delete(folder, true);
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Updates the progress text before extracting, since extraction runs while the upload
        /// request is still in progress.
        /// </summary>
        private void UnzipSource(string zipFile, string targetFolder)
        {
            RadProgressContext progress = RadProgressContext.Current;
            progress.CurrentOperationText = "... Unzipping, please wait.";
            Core.Zip.UnZip(zipFile, targetFolder);
        }

        /// <summary>
        /// Builds a command line for the file picked in the browser: an MSI gets an msiexec line
        /// depending on the selected program name, and any other file is used as its path, quoted
        /// when it contains a space.
        /// </summary>
        private void HandleInstallCommand()
        {
            string filename = HiddenFieldInstallCommandFile.Value;
            if (filename.ToLower().EndsWith(".msi"))
            {
                string commandLine = string.Empty;
                if (RadComboBoxPrograms.SelectedItem.Text == "Install")
                {
                    // For "my app.msi" this gives msiexec.exe /i "my app.msi" /qn /l*v
                    // %SystemRoot%\Logs\my app.msi_install.log; the log name keeps the full file
                    // name.
                    string file = (filename.IndexOf(" ") > 0) ? "\"" + filename + "\"" : filename;
                    commandLine = "msiexec.exe /i " + file + " /qn /l*v %SystemRoot%\\Logs\\" + filename + "_install.log";
                }
                else if (RadComboBoxPrograms.SelectedItem.Text == "Uninstall")
                {
                    // Uninstall prefers the product code read earlier and falls back to the file
                    // name when no code is known.
                    if (!string.IsNullOrEmpty(RadTextBoxProductCode.Text))
                    {
                        commandLine = "msiexec.exe /x " + RadTextBoxProductCode.Text + " /qn /l*v %SystemRoot%\\Logs\\" + filename + "_uninstall.log";
                    }
                    else
                    {
                        string file = (filename.IndexOf(" ") > 0) ? "\"" + filename + "\"" : filename;
                        commandLine = "msiexec.exe /x " + file + " /qn /l*v %SystemRoot%\\Logs\\" + filename + "_uninstall.log";
                    }
                }
                else
                {
                    // Any other program name installs the file and puts the program name into the
                    // log file name.
                    string file = (filename.IndexOf(" ") > 0) ? "\"" + filename + "\"" : filename;
                    commandLine = "msiexec.exe /i " + file + " /qn /l*v %SystemRoot%\\Logs\\" + filename + "_" + RadComboBoxPrograms.SelectedItem.Text + ".log";
                }
                RadTextBoxCommandLine.Text = commandLine;
            }
            else
            {
                string cmdLine = filename.IndexOf(" ") > 0 ? "\"" + filename + "\"" : filename;
                RadTextBoxCommandLine.Text = cmdLine;
            }
        }

        /// <summary>
        /// Reads manufacturer, product name, version and product code from a temp copy of the MSI
        /// and fills the matching boxes; any error is logged at debug level and the form keeps its
        /// values.
        /// </summary>
        private void PopulateFieldsfromMsi(string folder, string msiFile)
        {
            // The temp name gets an .msi extension before the package is copied to it.
            string tempFileName = Path.GetTempFileName().Replace(".tmp", ".msi");
            try
            {
                // Copying msi to random file to allow concurrent access to msi
                File.Copy(folder + "\\" + msiFile, tempFileName, true);

                // Read applicaition information
                string manufacturer = GarneRel.ConfigMgr.ApplicationManagement.GetMSIPropertyValue(tempFileName, "Manufacturer");
                string productName = GarneRel.ConfigMgr.ApplicationManagement.GetMSIPropertyValue(tempFileName, "ProductName");
                string productVersion = GarneRel.ConfigMgr.ApplicationManagement.GetMSIPropertyValue(tempFileName, "ProductVersion");
                string productCode = GarneRel.ConfigMgr.ApplicationManagement.GetMSIPropertyValue(tempFileName, "ProductCode");

                // Update fields (but don't overwrite with empty values)
                if (!string.IsNullOrEmpty(manufacturer)) RadTextBoxManufacturer.Text = manufacturer;
                if (!string.IsNullOrEmpty(productName)) RadTextBoxPackageName.Text = productName;
                if (!string.IsNullOrEmpty(productVersion)) RadTextBoxVersion.Text = productVersion;
                if (!string.IsNullOrEmpty(productCode)) RadTextBoxProductCode.Text = productCode;
                RadTextBoxMsiFile.Text = msiFile;

                File.Delete(tempFileName);
            }
            catch (Exception e)
            {
                Core.Logging.AddNew(Core.LogType.System, "Unable to read msi properties from '" + tempFileName + "'. " + e.Message, Core.LogLevel.Debug);
            }
        }

        /// <summary>
        /// Returns one MSI property read from a temp copy of the file, or an empty string if the
        /// copy or the read fails.
        /// </summary>
        private string GetFieldfromMsi(string folder, string msiFile, string property)
        {
            string propertyValue = string.Empty;
            string tempFileName = Path.GetTempFileName().Replace(".tmp", ".msi");
            try
            {
                // Copying msi to random file to allow concurrent access to msi
                File.Copy(folder + "\\" + msiFile, tempFileName, true);

                // Read applicaition information
                propertyValue = GarneRel.ConfigMgr.ApplicationManagement.GetMSIPropertyValue(tempFileName, property);

                // Cleanup
                File.Delete(tempFileName);
            }
            catch { }
            return propertyValue;
        }

        /// <summary>
        /// Opens the add-program dialog with the existing program names, so it can exclude them.
        /// </summary>
        protected void RadButtonProgramAdd_Click(object sender, EventArgs e)
        {
            string exclude = string.Empty;
            foreach (RadComboBoxItem item in RadComboBoxPrograms.Items)
            {
                // Names are joined with commas, so Install and Uninstall give "Install,Uninstall".
                exclude = exclude == string.Empty ? item.Text : exclude + "," + item.Text;
            }
            gui.OpenRadWindow("/pages/packages/program_add.aspx?exclude=" + exclude, 400, 220, "Add New Program", true, Page);
        }
        #endregion

        /// <summary>
        /// Drops the per-user dictionary and template cache so the next publish starts empty, then
        /// closes the dialog.
        /// </summary>
        protected void RadWizardPubWizard_CancelButtonClick(object sender, WizardEventArgs e)
        {
            Caching.RemoveCustom("PackageDictionary", Page.User.Identity.Name);
            Caching.RemoveCustom("CurrentPackageTemplate", Page.User.Identity.Name);
            GUI.CloseRadWindow(Page, false);
        }

        /// <summary>
        /// The &amp;&amp; skips the write probe for a share the user may not use, so no test file
        /// is created there.
        /// </summary>
        protected void RadComboBoxPackageSource_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadAsyncUploadSource.Enabled = IsAllowedRepository(e.Value) && CheckTargetWriteAccess(e.Value, true);
        }


        /// <summary>
        /// Opens the schedule dialog with caller "dpschedule".
        /// </summary>
        public void OpenDPSchedule()
        {
            gui.OpenRadWindow("/pages/packages/schedule.aspx?caller=dpschedule", 450, 470, "Add schedule", true, Page);
        }
        #endregion
    }
}
