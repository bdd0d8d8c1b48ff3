/*
 * Walks a chain of combo boxes from a repository share down through vendor, package, version,
 * platform, language and release folders, then creates the next numbered patch folder under the
 * chosen release. Each Populate method binds one list from folderStructure, using the values
 * already selected above it, and then calls the next one. Changing any level therefore refills
 * every level beneath it, down to the patch list. PopulatePatch puts the last existing patch
 * folder's text into LabelPatch. CreateFolders adds one to that number, asks folderStructure to
 * create the folder, and then re-reads the patches so the label shows the new number.
 */
using System;
using System.Web;
using GarneRel.Core;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Packages
{
    public partial class NewPatch : Core.UI.BaseDialog
    {
        /// <summary>
        /// One instance serves every folder lookup and the create call; its logUser is set just
        /// before CreateFolders uses it.
        /// </summary>
        FolderStructure folderStructure = new FolderStructure();
        protected void Page_Load(object sender, EventArgs e) {
            // Binding only on the first request keeps postbacks from rebinding the lists, which
            // would reset every selection the user made.
            if (!IsPostBack) { LoadData(); }
        }
        private void LoadData() {
            Session["Category"] = "Packages";
            PopulatePackageShare();
            RadDropDownListVendors.Focus();
        }
        protected void RadButtonCreate_Click(object sender, EventArgs e) {
            CreateFolders();
            // CreateFolders catches its own exceptions and reports a failed create only through a
            // notification. The dialog therefore closes after any attempt unless Keep Open is
            // checked.
            if (!CheckBoxKeepOpen.Checked)
            {
                GUI.CloseRadWindow(Page);
            }            
        }
        /// <summary>
        /// Each SelectedIndexChanged handler starts the refill at the level just below the list
        /// that changed. The Populate chain then carries it on to the patch list.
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
        protected void RadDropDownListRelease_SelectedIndexChanged(object sender, EventArgs e) {
            PopulatePatch();
        }
        private void PopulatePackageShare() {
            try {
                // Names are shown, but the value is RepPath, which becomes the root of every
                // folder path built below.
                RadDropDownListPackageShares.DataSource = Repository.GetAll(null);
                RadDropDownListPackageShares.DataTextField = "Name";
                RadDropDownListPackageShares.DataValueField = "RepPath";
                RadDropDownListPackageShares.DataBind();
                RepositoryItem repItem = Repository.GetDefaultCreate();
                // Selects the item whose text equals the default create repository's name. If no
                // item matches, the combo keeps its own default selection.
                foreach (Telerik.Web.UI.RadComboBoxItem item in RadDropDownListPackageShares.Items)
                {
                    if (item.Text == repItem.Name)
                    {
                        item.Selected = true;
                    }
                }
                PopulateVendor();
            }
            catch (Exception ex) {
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, Page);
            }
        }
        private void PopulateVendor() {
            // The share value is a RepPath, so its direct subfolders are offered as vendors.
            RadDropDownListVendors.DataSource = folderStructure.GetSubFolders(RadDropDownListPackageShares.SelectedValue);
            RadDropDownListVendors.DataTextField = "FolderName";
            RadDropDownListVendors.DataValueField = "FolderName";
            RadDropDownListVendors.DataBind();
            PopulatePackages();
        }
        private void PopulatePackages() {
            // Levels are joined with a backslash. For example, share "\\srv\pkgs" and vendor
            // "VendorA" give "\\srv\pkgs\VendorA".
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
            // Platforms are looked up in the version folder with the pattern "*".
            RadDropDownListPlatform.DataSource = folderStructure.GetPlatforms(RadDropDownListPackageShares.SelectedValue + "\\" + RadDropDownListVendors.SelectedValue + "\\" + RadDropDownListPackages.SelectedValue + "\\" + RadDropDownListPackageVersions.SelectedValue, "*");
            RadDropDownListPlatform.DataTextField = "FolderName";
            RadDropDownListPlatform.DataValueField = "FolderName";
            RadDropDownListPlatform.DataBind();
            PopulateLanguage();
        }
        private void PopulateLanguage() {
            // Looks in the same version folder with the pattern platform + "_*". For example,
            // platform "X64" gives "X64_*".
            RadDropDownListLanguageAndCountry.DataSource = folderStructure.GetLanguages(RadDropDownListPackageShares.SelectedValue + "\\" + RadDropDownListVendors.SelectedValue + "\\" + RadDropDownListPackages.SelectedValue + "\\" + RadDropDownListPackageVersions.SelectedValue, RadDropDownListPlatform.SelectedValue + "_*");
            RadDropDownListLanguageAndCountry.DataTextField = "FolderName";
            RadDropDownListLanguageAndCountry.DataValueField = "FolderName";
            RadDropDownListLanguageAndCountry.DataBind();
            PopulateRelease();
        }
        private void PopulateRelease() {
            // The pattern adds the language. For example, "X64" and "EN-US" give "X64_EN-US_*".
            RadDropDownListRelease.DataSource = folderStructure.GetReleases(RadDropDownListPackageShares.SelectedValue + "\\" + RadDropDownListVendors.SelectedValue + "\\" + RadDropDownListPackages.SelectedValue + "\\" + RadDropDownListPackageVersions.SelectedValue, RadDropDownListPlatform.SelectedValue + "_" + RadDropDownListLanguageAndCountry.SelectedValue + "_*");
            RadDropDownListRelease.DataTextField = "FolderName";
            RadDropDownListRelease.DataValueField = "FolderName";
            RadDropDownListRelease.DataBind();
            PopulatePatch();
        }
        private void PopulatePatch() {
            // The release folder sits beside the version's other folders and is named
            // PLATFORM_LANGUAGE_R<release>. Patches are listed under its PackageSourceFolder
            // subfolder. For example, release "2" gives "...\1.0\X64_EN-US_R2\" followed by that
            // folder name.
            string path = RadDropDownListPackageShares.SelectedValue;
            path = path + "\\" + RadDropDownListVendors.SelectedValue;
            path = path + "\\" + RadDropDownListPackages.SelectedValue;
            path = path + "\\" + RadDropDownListPackageVersions.SelectedValue;
            path = path + "\\" + RadDropDownListPlatform.SelectedValue;
            path = path + "_" + RadDropDownListLanguageAndCountry.SelectedValue;
            path = path + "_R" + RadDropDownListRelease.SelectedValue;
            path = path + "\\" + Core.Settings.PackageSourceFolder;

            RadDropDownListPatch.DataSource = folderStructure.GetPatches(path,  "Patch*");
            RadDropDownListPatch.DataTextField = "FolderName";
            RadDropDownListPatch.DataValueField = "FolderName";
            RadDropDownListPatch.DataBind();
            // The last bound item is taken as the current patch number. With no items the index is
            // -1 and indexing throws, so the label falls back to "0" and the first patch created
            // is 1.
            try
            {
                LabelPatch.Text = RadDropDownListPatch.Items[RadDropDownListPatch.Items.Count - 1].Text;
            }
            catch
            {
                LabelPatch.Text = "0";
            }
        }
        private void CreateFolders() {
            Logging.AddNew(LogType.System, "******************* New Patch *******************");
            try {
                string repositoryShare;
                string platform;
                string languageAndCountry;
                string vendor;
                string package;
                string version;
                string release;
                string patch;

                // Platform and language are upper-cased, while vendor, package and version
                // keep their case.
                repositoryShare = RadDropDownListPackageShares.SelectedValue.ToString().Trim();
                platform = RadDropDownListPlatform.SelectedValue.ToString().Trim().ToUpper();
                languageAndCountry = RadDropDownListLanguageAndCountry.SelectedValue.ToString().Trim().ToUpper();
                vendor = RadDropDownListVendors.SelectedValue.ToString().Trim();
                package = RadDropDownListPackages.SelectedValue.ToString().Trim();
                version = RadDropDownListPackageVersions.SelectedValue.ToString().Trim();
                // Adds the "R" prefix so the folder name matches the "_R" form that PopulatePatch
                // reads back.
                release = "R" + RadDropDownListRelease.SelectedValue.ToString().Trim();

                // The next patch is the label's value plus one, so "3" becomes "4". Label text
                // that is not an integer makes Int32.Parse throw, and the catch below only logs
                // it.
                patch = (Int32.Parse(LabelPatch.Text.Trim())+1).ToString();
                folderStructure.logUser = Page.User.Identity.Name;
                // The last segment is built as PLATFORM_LANGUAGE_Rn, the same shape that
                // PopulatePatch searches.
                string newFolder = folderStructure.CreatePatchFolder(repositoryShare, vendor, package, version, platform + "_" + languageAndCountry + "_" + release, patch);
                // CreatePatchFolder returns "-1" to signal that no folder was made.
                if (newFolder != "-1")
                {                        
                    Logging.AddNew(LogType.System, "Patch folder successfully created!");
                    gui.ShowNotification("New patch folder has been created!", GUI.RadAlertIconType.Information, Page); 
                }
                else {
                    Logging.AddNew(LogType.System, "Error, could not create patch folder!");
                    gui.ShowNotification("Could not create patch folder!", GUI.RadAlertIconType.Error, Page);
                }
                // Rebinding updates LabelPatch, so repeated creates with Keep Open checked produce
                // successive numbers.
                PopulatePatch();
            }
            catch (Exception ex) {
                Logging.AddNew(LogType.System, "Creating patch folder failed! Error: " + ex.Message, LogLevel.Error);
            }            
        }

        protected void RadDropDownListPatch_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            // Closes without creating anything.
            GUI.CloseRadWindow(Page);
        }
    }
}
