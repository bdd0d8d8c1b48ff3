/*
 * Dialog that creates a new package's source folders in a chosen repository and writes a wrapper
 * settings XML into them. On the first load it fills the repository, language and vendor lists.
 * Vendors are the subfolders of the selected repository path, and they are reloaded whenever the
 * repository changes. Create checks the vendor and application name, then calls CreateFolders,
 * which builds the package name, asks FolderStructure for the folders and, on success, writes the
 * wrapper XML plus one program entry per checked program. CreateFolders sets canClose, and the
 * click handler reads it in the same postback to decide whether to close the window.
 */
#region

using System;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System.IO;
using Telerik.Web.UI;
using GarneRel.UI.Pages.Packages;
using SMS = GarneRel.Core.SMSWrapper;

#endregion

namespace
    GarneRel.UI.Pages.Packages
{
    public partial class NewPackage : BaseDialog
    {
        /// <summary>
        /// Used twice: LoadVendors uses it to list vendor subfolders, and CreateFolders uses it to
        /// create the package folders.
        /// </summary>
        private FolderStructure folderStructure = new FolderStructure();
        /// <summary>
        /// Set by CreateFolders and read right after by RadButtonCreate_Click; a new page instance
        /// starts it at false on every request.
        /// </summary>
        bool canClose = false;

        #region **Events**
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps postbacks from rebinding the lists and
            // resetting the user's selections.
            if (!Page.IsPostBack)
                LoadData();
        }

        private void LoadData()
        {
            // Order matters: the default repository is selected here before LoadVendors reads
            // DropDownListPackageShares.SelectedValue to list its vendor subfolders.
            PopulatePackageShare();
            PopulateLanguage();
            LoadVendors();
            Session["Category"] = "Packages";
        }

        private void LoadVendors()
        {
            // SelectedValue is the repository's RepPath; each vendor item uses the subfolder's
            // FolderName as both text and value.
            RadComboBoxVendors.DataSource = folderStructure.GetSubFolders(DropDownListPackageShares.SelectedValue.Trim());
            RadComboBoxVendors.DataTextField = "FolderName";
            RadComboBoxVendors.DataValueField = "FolderName";
            RadComboBoxVendors.DataBind();
        }

        private void PopulateLanguage()
        {
            try
            {
                Logging.Trace(LogLevel.Information, "Populating Languages");
                // Text and value are both the language Value string, which CreateFolders later
                // reads back as the combo's Text.
                RadDropDownListLanguageAndCountry.DataSource = GarneRel.Core.DAL.LanguageAndCountry.GetAll(null);
                RadDropDownListLanguageAndCountry.DataTextField = "Value";
                RadDropDownListLanguageAndCountry.DataValueField = "Value";
                RadDropDownListLanguageAndCountry.DataBind();

                Logging.Trace(LogLevel.Information, "Getting Default Language");
                LanguageAndCountryItem langDefault = GarneRel.Core.DAL.LanguageAndCountry.GetDefault();
                foreach (RadComboBoxItem item in RadDropDownListLanguageAndCountry.Items)
                {
                    // Matching is on display text and the loop does not stop at the first hit; a
                    // null default would throw here and end in the catch below.
                    if (item.Text == langDefault.Value)
                    {
                        Logging.Trace(LogLevel.Information, "Default Language found. Setting as selected.");
                        item.Selected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged at Information level and shown as an error alert, and the
                // page still renders with whatever was bound.
                Logging.Trace(LogLevel.Information, "Error while populating languages. Error: " + ex.Message);
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, this.Page);
            }
        }

        private void PopulatePackageShare()
        {
            try
            {
                Logging.Trace(LogLevel.Information, "Populating Repositories");
                DropDownListPackageShares.DataSource = GarneRel.Core.DAL.Repository.GetAll(null);
                DropDownListPackageShares.DataTextField = "Name";
                DropDownListPackageShares.DataValueField = "RepPath";
                DropDownListPackageShares.DataBind();

                Logging.Trace(LogLevel.Information, "Finished populating. Getting Default Create Repository.");
                RepositoryItem repDefault = GarneRel.Core.DAL.Repository.GetDefaultCreate();
                // Matched by the repository Name shown as text, not by its RepPath value.
                foreach (RadComboBoxItem item in DropDownListPackageShares.Items)
                {
                    if (item.Text == repDefault.Name)
                    {
                        Logging.Trace(LogLevel.Information, "Default Create found. Setting as selected.");
                        item.Selected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.Trace(LogLevel.Information, "Error while populating repositories! " + ex.Message);
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, this.Page);
            }
        }

        private bool CheckTextFields()
        {
            // Only vendor and application name are required; vendor is checked first, and only one
            // warning is shown per click.
            if (RadComboBoxVendors.Text == "")
            {
                gui.ShowNotification("Vendor is missing!", GUI.RadAlertIconType.Warning, this.Page);
                RadComboBoxVendors.Focus();
                return false;
            }
            else if (TextBoxApplicationName.Text == "")
            {
                gui.ShowNotification("Application name is missing!", GUI.RadAlertIconType.Warning, this.Page);
                TextBoxApplicationName.Focus();
                return false;
            }
            else return true;
        }

        private void CreateFolders()
        {
            Logging.AddNew(LogType.Packages, "****************** New Package ******************");

            Guid notificationID = Guid.NewGuid();

            try
            {
                // packageType stays 0, so the switch below takes its default branch and
                // applicationType is set to 0.
                int packageType = 0;

                //Initiate variables from user input
                string rpID = DropDownListPackageShares.SelectedValue.ToString().Trim();
                string lang = RadDropDownListLanguageAndCountry.Text;
                string vendor = RadComboBoxVendors.Text.ToString().Trim();
                string appName = TextBoxApplicationName.Text.ToString().Trim();
                string version = TextBoxPackageVersion.Text.ToString().Trim();

                // For example, vendor "Acme", name "Tool", version "2.1" and language "EN-US" give
                // "Acme Tool 2.1_EN-US"; with empty version and language the result is "Acme
                // Tool".
                string packagename = vendor + " " + appName + (!string.IsNullOrEmpty(version) ? " " + version : "") + (!string.IsNullOrEmpty(lang) ? "_" + lang : "");

                folderStructure.logUser = Page.User.Identity.Name;
                folderStructure.packageType = packageType;
                // A return value of "-1" is handled below as the package folder already existing;
                // any other value is the package folder path.
                string pkgShare = folderStructure.CreateFolderStructure(rpID, vendor, appName, version, lang);

                // These paths are built before the "-1" check but are used only in the success
                // branch.
                string pkgSource = Path.Combine(pkgShare, Core.Settings.PackageSourceFolder);
                string xmlPath = Path.Combine(pkgSource, Core.Settings.PackageSettingsFilename);

                if (pkgShare != "-1")
                {
                    SMS sms = new SMS();
                    sms.name = packagename;
                    sms.applicationName = appName;
                    sms.applicationManufacturer = vendor;
                    sms.applicationVersion = version;
                    // The language string is stored as the application release.
                    sms.applicationRelease = lang;
                    sms.useWrapper = SMS.UseWrapperType.Yes;
                    sms.logUser = Page.User.Identity.Name;

                    switch (packageType)
                    {
                        case 1:
                            sms.applicationType = 7;
                            // The wrapper XML is written before the program loop below, which
                            // passes the same xmlPath to WriteNewProgram.
                            sms.WriteWrapperXML(xmlPath);
                            break;
                        default:
                            sms.applicationType = packageType;
                            sms.WriteWrapperXML(xmlPath);
                            break;
                    }

                    // Each checked item in the programs combo gets one WriteNewProgram call, in
                    // list order; unchecked items are skipped.
                    foreach (RadComboBoxItem item in RadComboBoxPrograms.Items)
                    {
                        if (item.Checked)
                        {
                            sms.WriteNewProgram(xmlPath, item.Text);
                        }
                    }

                    // Name, version and vendor are cleared so a further package can be entered if
                    // the dialog stays open; repository and language keep their selection.
                    TextBoxApplicationName.Text = string.Empty;
                    TextBoxPackageVersion.Text = string.Empty;
                    RadComboBoxItem selectedVendor = RadComboBoxVendors.SelectedItem;
                    // SelectedItem is null when no list item is selected, for example when the
                    // vendor text was typed.
                    if (selectedVendor != null) selectedVendor.Selected = false;
                    RadComboBoxVendors.Text = string.Empty;

                    Logging.AddNew(LogType.Packages, "Package folder successfully created!");

                    if (CheckBoxKeepOpen.Checked)
                        gui.ShowNotification("New package folder has been created!", GUI.RadAlertIconType.Information, this.Page);

                    // notificationID is created fresh for each CreateFolders call, before the try
                    // block.
                    GarneRel.Core.Caching.Notification.Add(notificationID
                                            , "Prepare"
                                            , "Package"
                                            , GarneRel.Core.Caching.Notification.State.Completed
                                            , "Source folders for '" + appName + "' created."
                                            , this.Page.User.Identity.Name);

                    canClose = true;
                }
                else
                {
                    gui.ShowNotification("Package folder already exists!", GUI.RadAlertIconType.Warning, this.Page);
                    canClose = false;
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged, with no alert to the user, and canClose stays
                // false, so the dialog stays open.
                Logging.AddNew(LogType.Packages, "Creating package folder failed! Error: " + ex.Message, LogLevel.Error);
                canClose = false;
            }
        }
        #endregion

        #region **Events**
        protected void DropDownListPackageShares_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Rebinds vendors from the newly chosen repository path.
            LoadVendors();
        }

        protected void RadButtonCreate_Click(object sender, EventArgs e)
        {
            if (CheckTextFields())
            {
                CreateFolders();

                // A single & evaluates both operands; the window closes only after a successful
                // create with keep-open unchecked, and otherwise CreateFolders has shown its own
                // message.
                if (!CheckBoxKeepOpen.Checked & canClose == true)
                    GUI.CloseRadWindow(this.Page);
            }
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(this.Page);
        }

        protected void RadButtonAddProgram_Click(object sender, EventArgs e)
        {
            // Builds a comma-separated list of the existing program texts, for example
            // "Install,Uninstall"; an empty list gives "exclude=" in the URL.
            string excludeProgs = string.Empty;

            foreach (RadComboBoxItem item in RadComboBoxPrograms.Items)
            {
                if (excludeProgs == string.Empty)
                    excludeProgs = item.Text;
                else
                    excludeProgs = excludeProgs + "," + item.Text;
            }

            // Opens the add-program dialog at 400 by 40, passing the current programs in the
            // exclude query value.
            gui.OpenRadWindow(string.Format("/pages/packages/program_add.aspx?exclude={0}", excludeProgs), 400, 40, "Add new program", true, this.Page);
        }

        #endregion
    }
}
