/*
 * Creates a new release folder for a chosen share, vendor, package and version, then writes a
 * settings file into it that records the release and whether a wrapper is used. On the first
 * request LoadData binds the share list and the chain of Populate calls fills every lower list
 * from folder names, each path built from the selections above it. PopulateRelease stores the
 * highest existing release number in LabelRelease and presets the wrapper checkbox, and
 * CreateFolders later adds one to that label to name the new release. The selection change
 * handlers re-enter the chain at the level below the list that changed.
 */
using System;
using System.Web;
using System.IO;
using GarneRel.Core;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Packages
{
    using Settings = GarneRel.Core.Settings;
    public partial class NewRelease : Core.UI.BaseDialog
    {
        /// <summary>
        /// Same cascading folder picker as NewPatch, stopping at the release level, plus a settings
        /// file written into the new release.
        /// </summary>
        FolderStructure folderStructure = new FolderStructure();
        /// <summary>
        /// PopulatePackageShare catches its own errors, so this catch only sees exceptions raised
        /// by LoadData's other steps.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            try
            {
                // Postbacks skip LoadData so the bound lists keep their contents and the user's
                // choices between requests.
                if (!IsPostBack) { LoadData(); }
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, Page);
            }
        }
        private void LoadData() {
            Session["Category"] = "Packages";
            PopulatePackageShare();
            RadDropDownListVendors.Focus();
        }
        /// <summary>
        /// Whether the dialog closes is decided inside CreateFolders, after a successful write, so
        /// a failed create leaves the dialog open.
        /// </summary>
        protected void RadButtonCreate_Click(object sender, EventArgs e) {
            CreateFolders();
        }
        /// <summary>
        /// Each handler rebinds only the levels below the changed list; the language handler goes
        /// straight to PopulateRelease, which also resets LabelRelease.
        /// </summary>
        protected void RadDropDownListPackageShares_SelectedIndexChanged(object sender, EventArgs e) {
            PopulateVendor();
        }
        protected void RadDropDownListVendors_SelectedIndexChanged(object sender, EventArgs e) {
            PopulatePackages();
        }
        protected void RadDropDownListPackages_SelectedIndexChanged(object sender, EventArgs e) {
            PopulateVersion();
        }
        protected void RadDropDownListPackageVersions_SelectedIndexChanged(object sender, EventArgs e) {
            PopulatePlatform();
        }
        protected void RadDropDownListPlatform_SelectedIndexChanged(object sender, EventArgs e) {
            PopulateLanguage();
        }
        protected void RadDropDownListLanguageAndCountry_SelectedIndexChanged(object sender, EventArgs e) {
            PopulateRelease();
        }
        /// <summary>
        /// Shares display their Name but carry RepPath as value, so every path built later starts
        /// with that repository path.
        /// </summary>
        private void PopulatePackageShare() {
            try {
                RadDropDownListPackageShares.DataSource = Repository.GetAll(null);
                RadDropDownListPackageShares.DataTextField = "Name";
                RadDropDownListPackageShares.DataValueField = "RepPath";
                RadDropDownListPackageShares.DataBind();
                // If no default share is returned, reading repItem.Name throws, the catch below
                // shows the message, and the vendor list stays unbound.
                RepositoryItem repItem = Repository.GetDefaultCreate();
                foreach (Telerik.Web.UI.RadComboBoxItem item in RadDropDownListPackageShares.Items)
                {
                    if (item.Text == repItem.Name)
                    {
                        item.Selected = true;
                    }
                }
                // Any exception in the cascade ends here, leaving the levels below the failing one
                // unbound.
                PopulateVendor();
            }
            catch (Exception ex) {
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, Page);
            }
        }
        private void PopulateVendor() {
            // Text and value are both the folder name, so each SelectedValue can be joined
            // directly into the next path.
            RadDropDownListVendors.DataSource = folderStructure.GetSubFolders(RadDropDownListPackageShares.SelectedValue);
            RadDropDownListVendors.DataTextField = "FolderName";
            RadDropDownListVendors.DataValueField = "FolderName";
            RadDropDownListVendors.DataBind();
            PopulatePackages();
        }
        private void PopulatePackages() {
            // Paths grow one level per list, for example share\Vendor then share\Vendor\Product.
            RadDropDownListPackages.DataSource = folderStructure.GetSubFolders(RadDropDownListPackageShares.SelectedValue + "\\" + RadDropDownListVendors.SelectedValue);
            RadDropDownListPackages.DataTextField = "FolderName";
            RadDropDownListPackages.DataValueField = "FolderName";
            RadDropDownListPackages.DataBind();
            PopulateVersion();
        }
        private void PopulateVersion() {
            RadDropDownListPackageVersions.DataSource = folderStructure.GetSubFolders(RadDropDownListPackageShares.SelectedValue + "\\" + RadDropDownListVendors.SelectedValue + "\\" + RadDropDownListPackages.SelectedValue);
            RadDropDownListPackageVersions.DataTextField = "FolderName";
            RadDropDownListPackageVersions.DataValueField = "FolderName";
            RadDropDownListPackageVersions.DataBind();
            PopulatePlatform();
        }
        private void PopulatePlatform() {
            // Platform, language and release all come from the subfolders of the version folder;
            // the "*" pattern passes all of them to GetPlatforms.
            RadDropDownListPlatform.DataSource = folderStructure.GetPlatforms(RadDropDownListPackageShares.SelectedValue + "\\" + RadDropDownListVendors.SelectedValue + "\\" + RadDropDownListPackages.SelectedValue + "\\" + RadDropDownListPackageVersions.SelectedValue, "*");
            RadDropDownListPlatform.DataTextField = "FolderName";
            RadDropDownListPlatform.DataValueField = "FolderName";
            RadDropDownListPlatform.DataBind();
            PopulateLanguage();
        }
        private void PopulateLanguage() {
            // For platform X86 the pattern is "X86_*", so only that platform's language folders
            // are listed.
            RadDropDownListLanguageAndCountry.DataSource = folderStructure.GetLanguages(RadDropDownListPackageShares.SelectedValue + "\\" + RadDropDownListVendors.SelectedValue + "\\" + RadDropDownListPackages.SelectedValue + "\\" + RadDropDownListPackageVersions.SelectedValue, RadDropDownListPlatform.SelectedValue + "_*");
            RadDropDownListLanguageAndCountry.DataTextField = "FolderName";
            RadDropDownListLanguageAndCountry.DataValueField = "FolderName";
            RadDropDownListLanguageAndCountry.DataBind();
            PopulateRelease();
        }
        private void PopulateRelease() {
            // The pattern joins platform and language, e.g. "X64_EN-US_*"; the listed values are
            // used later without the "R", which SetPackageType and CreateFolders add back.
            RadDropDownListRelease.DataSource = folderStructure.GetReleases(RadDropDownListPackageShares.SelectedValue + "\\" + RadDropDownListVendors.SelectedValue + "\\" + RadDropDownListPackages.SelectedValue + "\\" + RadDropDownListPackageVersions.SelectedValue, RadDropDownListPlatform.SelectedValue + "_" + RadDropDownListLanguageAndCountry.SelectedValue + "_*");
            RadDropDownListRelease.DataTextField = "FolderName";
            RadDropDownListRelease.DataValueField = "FolderName";
            RadDropDownListRelease.DataBind();
            // The last listed release is taken as the highest, so the new one gets that number
            // plus one.
            try
            {
                LabelRelease.Text = RadDropDownListRelease.Items[RadDropDownListRelease.Items.Count - 1].Text;
                // Runs only when a release exists; the wrapper checkbox is preset from that
                // release's settings file.
                SetPackageType();
            }
            catch
            {
                // An empty list throws on index -1 and falls back to "0", so the first release
                // created for a new platform and language is R1.
                LabelRelease.Text = "0";
            }
        }
        /// <summary>
        /// Presets the UseWrapper checkbox from the selected release's settings file. A missing
        /// file or a read error leaves the checkbox unchanged.
        /// </summary>
        private void SetPackageType()
        {
            try
            {
                // For release 3 this resolves to share\Vendor\Product\1.0\X64_EN-US_R3 followed by
                // the package source folder and the settings file name.
                string path = RadDropDownListPackageShares.SelectedValue
                    + "\\" + RadDropDownListVendors.SelectedValue
                    + "\\" + RadDropDownListPackages.SelectedValue
                    + "\\" + RadDropDownListPackageVersions.SelectedValue
                    + "\\" + RadDropDownListPlatform.SelectedValue
                    + "_" + RadDropDownListLanguageAndCountry.SelectedValue
                    + "_R" + RadDropDownListRelease.SelectedValue
                    + "\\" + Settings.PackageSourceFolder + "\\" + Settings.PackageSettingsFilename;

                if (File.Exists(path))
                {
                    // Only the exact value "Yes" checks the box; "No", any other value, or a
                    // different case all clear it.
                    switch (SMSWrapper.ReadWrapperXMLElement(path, "Package", "UseWrapper"))
                    {
                        case "Yes":
                            CheckBoxUseWrapper.Checked = true;
                            break;
                        case "No":
                            CheckBoxUseWrapper.Checked = false;
                            break;
                        default:
                            CheckBoxUseWrapper.Checked = false;
                            break;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reads every selection, names the next release, creates its folder, writes the settings
        /// file, then rebinds the release list and closes unless Keep Open is checked.
        /// </summary>
        private void CreateFolders() {
            Logging.AddNew(LogType.System, "****************** New Release ******************");
            
            try {
                // PackageType is never changed, so the folder helper always receives 0.
                int PackageType = 0;
                string repositoryShare;
                string platform;
                string languageAndCountry;
                string vendor;
                string package;
                string version;
                string release;
                string packageName;

                repositoryShare = RadDropDownListPackageShares.SelectedValue.ToString().Trim();
                // Platform and language are upper-cased while vendor, package and version keep
                // their case, so a platform x64 with language en-us yields the folder name
                // X64_EN-US.
                platform = RadDropDownListPlatform.SelectedValue.ToString().Trim().ToUpper();
                languageAndCountry = RadDropDownListLanguageAndCountry.SelectedValue.ToString().Trim().ToUpper();
                vendor = RadDropDownListVendors.SelectedValue.ToString().Trim();
                package = RadDropDownListPackages.SelectedValue.ToString().Trim();
                version = RadDropDownListPackageVersions.SelectedValue.ToString().Trim();
                // LabelRelease holds the highest existing release number; a non-numeric value
                // throws and is only logged.
                release = "R" + (Int32.Parse(LabelRelease.Text) + 1).ToString();
                // With LabelRelease "3", release becomes "R4" and packageName becomes "Vendor
                // Product 1.0 X64_EN-US_R4".
                packageName = vendor + " " + package + " " + version + " " + platform + "_" + languageAndCountry + "_" + release;
                // The user's identity name is given to the helper before CreateFolderStructure is
                // called.
                folderStructure.logUser = Page.User.Identity.Name;
                folderStructure.packageType = PackageType;
                // The folder is created before the settings file is written, so if the write fails
                // the empty release folder is left behind.
                string newFolder = folderStructure.CreateFolderStructure(repositoryShare, vendor, package, version, platform + "_" + languageAndCountry + "_" + release);
                // The settings file goes in the package source subfolder of the new release, the
                // same place SetPackageType reads it from.
                string packageSourceFolder = (newFolder + "\\" + Settings.PackageSourceFolder);
                string packageSettingsFile = packageSourceFolder + "\\" + Settings.PackageSettingsFilename;
                // The settings file records the same platform_language_release string as the
                // folder name, so file and folder describe the same release.
                SMSWrapper settingFile = new SMSWrapper();
                settingFile.name = packageName;
                settingFile.applicationName = package;
                settingFile.applicationManufacturer = vendor;
                settingFile.applicationVersion = version;
                settingFile.applicationRelease = platform + "_" + languageAndCountry + "_" + release;

                // The checkbox starts from the value SetPackageType read from the highest existing
                // release, unless the user changed it.
                if (CheckBoxUseWrapper.Checked)
                    settingFile.useWrapper = SMSWrapper.UseWrapperType.Yes;
                else
                    settingFile.useWrapper = SMSWrapper.UseWrapperType.No;

                settingFile.logUser = Page.User.Identity.Name;
                // The application type is always written as 0.
                settingFile.applicationType = 0;
                settingFile.WriteWrapperXML(packageSettingsFile);

                // These messages are reached only if both the folder creation and the file write
                // returned without throwing.
                Logging.AddNew(LogType.System, "Release folder successfully created!");
                gui.ShowNotification("New release folder has been created!", GUI.RadAlertIconType.Information, Page);
                // Rebinding makes the new release the last item, so the label moves up and a
                // repeated Create makes the next release.
                PopulateRelease();
                // The close happens only on this success path; an exception jumps to the catch and
                // the dialog stays open.
                if (!CheckBoxKeepOpen.Checked)
                {
                    GUI.CloseRadWindow(Page);
                }
            }
            catch (Exception ex) {
                // Failures are only logged; no notification is shown, so the user sees no message.
                Logging.AddNew(LogType.System, "Creating release folder failed! Error: " + ex.Message, LogLevel.Error);
            }            
        }
        /// <summary>
        /// Cancel closes the dialog without creating any folder or file.
        /// </summary>
        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
    }
}
