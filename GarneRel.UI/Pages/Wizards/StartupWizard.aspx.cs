using System;
using System.Data;
using System.Threading;
using System.Configuration;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.Configuration;

using GarneRel.Core;

using GarneRel.Core.DAL;

using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Wizards
{
	using DAL = GarneRel.Core.DAL;
	using Settings = GarneRel.Core.Settings;
	using SLQLogin = GarneRel.UI.Controls.SLQLogin;
	public partial class StartupWizard : System.Web.UI.Page
	{
        private GUI gui;
		private readonly string userName = Thread.CurrentPrincipal.Identity.Name;
        private static bool isLicenseValid = false;

        // Custom RadAlertIconType to only have icons for the selected types
        private enum RadAlertIconType
        {
            Information,
            Warning,
            Error,
            OK
        };

        #region Events

        #region OnInit

        /// <summary>
        /// On Page Initialize 
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // The GUI helper is built from this page before base.OnInit runs, so it already exists
            // when the rest of the page life cycle starts.
            gui = new GUI(Page);
            base.OnInit(e);
        }

        #endregion OnInit

        #region OnLoad

        protected void Page_Load(Object sender, EventArgs e)
        {
            var eventArgument = Request[postEventArgumentID];

            // Runs only on the first request; on postbacks the active step and header come from
            // the navigation handlers instead.
            if (!IsPostBack)
            {
                if (Request.QueryString["step"] != null)
                {
                    var query = Request.QueryString["step"].ToString();
                    // The step value is lower-cased first, so ?step=License and ?step=LICENSE both
                    // jump straight to the License step; any other value leaves the wizard where
                    // it starts and sets no header.
                    switch (query.ToLower())
                    {
                        case "license":
                            SetTitle("License Key");
                            WizardStartup.MoveTo(License);
                            break;
                    }
                }
                else
                {
                    SetTitle("Welcome to True Control Center Configuration Wizard");
                }
            }
        }

        #endregion OnLoad
        #region load data
        /// <summary>
        /// Fills the license box from the stored key when entering the License step and warns if
        /// that key does not validate. An empty stored key leaves the box untouched and shows
        /// nothing. A validation exception is shown as a warning and does not stop navigation.
        /// </summary>
        private void LoadLicenseData()
        {
            string license = Settings.LicenseKey;
            if (license != "")
            {
                TextBoxLicense.Text = license;
                try
                {
                    // Only the copy passed to Validate is formatted; the text box keeps the stored
                    // text as it is.
                    license = FormatLicense(license);
                    isLicenseValid = Core.License.Validation.Validate(license);
                    if (isLicenseValid == false)
                    {
                        ShowNotification("The current license key is not valid. Please enter a valid license key.", RadAlertIconType.Warning);
                    }
                }
                catch (Exception ex)
                {
                    ShowNotification("The current license key is not valid. Please enter a valid license key.\n\n" + ex.Message, RadAlertIconType.Warning);
                }
            }
        }

        /// <summary>
        /// Lets the user check a key without leaving the step. It only reports; the check that
        /// actually stops navigation is the portal-step case in LoadStep, which repeats these
        /// tests. They run in order (Validate, then IsActivated, then ExpirationDate against the
        /// local clock), and the first failure decides the message.
        /// </summary>
        protected void ButtonValidate_Click(object sender, EventArgs e)
        {
            // Input that is blank after trimming, or equal to the literal key made of zero groups,
            // goes to the blank-key warning and is never passed to validation.
            if (!String.IsNullOrEmpty(TextBoxLicense.Text.Trim()) && TextBoxLicense.Text.Trim() != "00000-00000-00000-00000-00000")
            {
                string maskedLicense = FormatLicense(TextBoxLicense.Text);
                try
                {
                    isLicenseValid = Core.License.Validation.Validate(maskedLicense);
                    if (isLicenseValid == false)
                    {
                        ShowNotification("The license key entered is not valid.", RadAlertIconType.Warning);
                    }
                    else
                    {
                        if (Core.License.Validation.IsActivated(maskedLicense) == false)
                        {
                            ShowNotification("The license key is not yet activated.", RadAlertIconType.Warning);
                        }
                        else
                        {
                            // The expired message converts the date with ToLocalTime, while the
                            // valid message prints the value ExpirationDate returned.
                            if (Core.License.Validation.ExpirationDate(maskedLicense) < DateTime.Now)
                            {
                                ShowNotification("The license key expired " + Core.License.Validation.ExpirationDate(maskedLicense).ToLocalTime(), RadAlertIconType.Warning);
                            }
                            else
                            {
                                ShowNotification("Your license is valid until " + Core.License.Validation.ExpirationDate(maskedLicense), RadAlertIconType.Information);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ShowNotification("The license key entered is not valid\n\n" + ex.Message, RadAlertIconType.Warning);
                }
            }
            else
            {
                ShowNotification("The license license key cannot be blank, please enter a valid license key.", RadAlertIconType.Warning);
                isLicenseValid = false;
            }
        }

        /// <summary>
        /// Normalizes a key to dashed 5-5-5-5-5 form, or returns an empty string when there is
        /// nothing usable to format.
        /// </summary>
        private string FormatLicense(string maskedLicense)
        {
  
            if (!String.IsNullOrEmpty(maskedLicense))
            {
                // Null, empty, or shorter than 25 characters all give an empty string, which the
                // callers then pass on to validation or store.
                if (maskedLicense.Length < 25) return string.Empty;
                // Input already containing any dash is returned unchanged, whatever its grouping.
                if (!maskedLicense.Contains("-"))
                {
                    var sb = new System.Text.StringBuilder(maskedLicense);
                    // Each index accounts for the dashes already inserted: dashes go in at 5, 11,
                    // 17 and 23, and the loop stops at 29. Example: ABCDEFGHIJKLMNOPQRSTUVWXY (25
                    // characters) becomes ABCDE-FGHIJ-KLMNO-PQRST-UVWXY (29). Longer input without
                    // dashes gets the same four dashes, and the extra characters stay in the last
                    // group.
                    for (int i = 5; i <= 25; i += 6)
                    {
                        sb.Insert(i, Convert.ToChar("-"));
                    }
                    return sb.ToString();
                }
                else return maskedLicense;
            }
            else return string.Empty;
        }

        /// <summary>
        /// Prepares the portal database step from Settings.
        /// </summary>
        private void LoadPortalDatabaseSettings()
        {
            TextBoxServer.Text = Settings.Portal_DBServer;
            TextBoxDatabase.Text = Settings.Portal_DBName;
            string Auth = Settings.Portal_DBAuthenticationMode;
            // A blank stored mode selects the Windows item in the combo box.
            if (Auth == String.Empty) Auth = "Windows";
            RadComboAuthMode_Boost.FindItemByValue(Auth).Selected = true;
            TextBoxSQLUser_Boost.Text = Settings.Portal_DBUser;
            // The password stays out of the box. It is kept DPAPI-encrypted in
            // ViewState["password"] for the save and test paths, and EmptyMessage shows one
            // asterisk per stored character, so a 10-character password appears as ten asterisks
            // while Text stays empty.
            ViewState["password"] = DPAPICrypt.Encrypt(Settings.Portal_DBPassword);
            string pass = new string(char.Parse("*"), Settings.Portal_DBPassword.Length);
            TextBoxDatabasePassword_Boost.EmptyMessage = pass;
        }

        /// <summary>
        /// Same pattern as the portal loader, for the Configuration Manager step.
        /// </summary>
        private void LoadConfigMgrSettings()
        {
            TextBoxSCCMServer.Text = Settings.ConfigMgr_Server;
            TextBoxSCCMSQLServer.Text = Settings.ConfigMgr_DBServer;
            TextBoxSCCMDbName.Text = Settings.ConfigMgr_DBName;
            string Auth = Settings.ConfigMgr_DBAuthenticationMode;
            if (Auth == String.Empty) Auth = "Windows";
            RadComboAuthMode_SCCM.FindItemByValue(Auth).Selected = true;
            TextBoxSCCMDbUsername.Text = Settings.ConfigMgr_DBUser;
            // SaveCurrentSettings and the Finish handler decrypt ViewState["SCCMPassword"] when
            // this password box is left blank.
            ViewState["SCCMPassword"] = DPAPICrypt.Encrypt(Settings.ConfigMgr_DBPassword);
            string pass = new string(char.Parse("*"), Settings.ConfigMgr_DBPassword.Length);
            TextBoxSCCMDbPassword.EmptyMessage = pass;
        }

        /// <summary>
        /// Tests the Configuration Manager server named in TextBoxSCCMServer, not its SQL server.
        /// On failure the message appends the text of Core.Connection.lastException.
        /// </summary>
        protected void buttonTestSccmCon_Click(object sender, EventArgs e)
		{
            try
			{
                if (Core.Connection.CanConnect(TextBoxSCCMServer.Text))
                    ShowNotification("Successfully connected to '" + TextBoxSCCMServer.Text + "'", RadAlertIconType.Information);
                else
                    ShowNotification("Unable to connect to '" + TextBoxSCCMServer.Text + "'\n" + Core.Connection.lastException.Message, RadAlertIconType.Warning);
            }
			catch(Exception)
			{
				throw;
			}
		}

        /// <summary>
        /// Checks the comma- or semicolon-separated admin entries against Active Directory.
        /// Exceptions are caught for each call, and only the last message is kept for the not-found
        /// warning.
        /// </summary>
        protected void buttonValidateADGroup_Click(object sender, EventArgs e)
        {
            bool isADGroupValid = false;
            bool isADUserValid = false;
            string ADUser = string.Empty;
            bool isADGroupMember = false;
            // Entries are not trimmed, so "Admins; Ops" passes " Ops", with its leading space, to
            // the lookups.
            char[] delys = new char[] { ',', ';' };
            string exceptionMessage = string.Empty;
            string[] ADGroups = RadTextBoxAdminGroup.Text.Split(delys);

            foreach (string ADGroup in ADGroups)
            {
                // Entries are tried as groups only until one exists; after that the flag stays
                // true and no further group or user lookups happen.
                if (!isADGroupValid)
                {
                    try
                    {
                        isADGroupValid = AccountManagement.GroupExists(ADGroup);
                    }
                    catch (Exception ex)
                    {
                        exceptionMessage = ex.Message;
                    }
                }

                // Once a group exists, each further entry is checked for the current user's
                // membership until one check succeeds.
                if (isADGroupValid)
                {
                    if (!isADGroupMember)
                    {
                        try
                        {   
                            isADGroupMember = AccountManagement.IsMemberOf(ADGroup);
                        }
                        catch (Exception ex)
                        {
                            exceptionMessage = ex.Message;
                        }
                    }
                }
                else
                {
                    // Entries tried before any group is found are also tried as users. Each try
                    // overwrites isADUserValid and ADUser, so only the last such entry counts.
                    try
                    {
                        isADUserValid = AccountManagement.UserExists(ADGroup);
                        ADUser = ADGroup;
                    }
                    catch (Exception ex)
                    {
                        exceptionMessage = ex.Message;
                    }
                }
            }

            // Example: with "Admins,Ops", where Admins exists and the current user belongs to it,
            // the first pass sets both group flags and the second pass makes no lookups, so only
            // the membership confirmation is sent. Backslashes in names are doubled because
            // ShowNotification halves them.
            if (!isADGroupValid && !isADUserValid)
            {
                ShowNotification("The specified group or user '" + RadTextBoxAdminGroup.Text.Replace("\\", "\\\\") + "' could not be found. (" + exceptionMessage + ")", RadAlertIconType.Warning);
            }
            else
            {
                if (isADGroupValid)
                {
                    if (!isADGroupMember)
                    {
                        ShowNotification("Warning the current user '" + HttpContext.Current.User.Identity.Name.Replace("\\", "\\\\") + "' is not member of the specified Active Directory group.", RadAlertIconType.Warning);
                    }
                }
            }

            // When a group exists but the user is not a member, and an earlier entry also
            // validated as a user, both the warning above and the grant message here go to the
            // same notification control, and the later call's text is what appears.
            if (isADGroupValid & isADGroupMember)
                ShowNotification("Current user '" + HttpContext.Current.User.Identity.Name.Replace("\\", "\\\\") + "' is a member of one or more of the specified Active Directory groups.", RadAlertIconType.Information);
            else if (isADUserValid) ShowNotification("The user '" + ADUser + "' will be granted Global Administrator rights to the portal.", RadAlertIconType.Information);
        }

        /// <summary>
        /// Loads the MDT step. The inner try reports failures in the password handling (encrypting
        /// into ViewState["MDTPassword"] and building the mask) separately from failures reading
        /// the other MDT settings, which the outer try reports.
        /// </summary>
        private void LoadMDTSettings()
        {
            try
            {
                CheckBoxMDT.Checked = Settings.MDT_Enabled;
                RadTextBoxMDTSQLServer.Text = Settings.MDT_DBServer;
                RadTextBoxMDTDatabase.Text = Settings.MDT_DBName;
                string Auth = Settings.MDT_DBAuthenticationMode;
                if (Auth == String.Empty) Auth = "Windows";
                RadComboBoxMDTAuthMode.FindItemByValue(Auth).Selected = true;
                RadTextBoxMDTDbUser.Text = Settings.MDT_DBUser;
                try
                {
                    var pass = DPAPICrypt.Encrypt(Settings.MDT_DBPassword);
                    ViewState["MDTPassword"] = DPAPICrypt.Encrypt(Settings.MDT_DBPassword);
                    string mask = new string(char.Parse("*"), Settings.MDT_DBPassword.Length);
                    RadTextBoxMDTDBPassword.EmptyMessage = mask;
                }
                catch (Exception ex)
                {
                    ShowNotification("The password stored for the MDT SQL user seems to be invalid. " + "Error: " + ex.Message, RadAlertIconType.Error);
                }
            }
            catch (Exception ex)
            {
                ShowNotification("There was an error loading MDT settings from configuration.xml. " + ex.Message, RadAlertIconType.Error);
            }
        }

        private void LoadAdminGroupSettings()
        {
            RadTextBoxAdminGroup.Text = Settings.SystemAdministratorGroup;
        }

        #endregion load data

        #region Wizard Navigation

        /// <summary>
        /// Back loads the step before the current one. Returning to the License step refills the
        /// key from Settings, and returning to the portal step runs the license check in LoadStep
        /// again.
        /// </summary>
        protected void startupWizard_PrevButtonClick(object sender, WizardNavigationEventArgs e)
        {
                LoadStep(sender, e, e.CurrentStepIndex - 1);
        }

        /// <summary>
        /// Next passes the index of the step about to be shown. Setting e.Cancel inside LoadStep
        /// keeps the wizard on the current step.
        /// </summary>
        protected void startupWizard_NextButtonClick(object sender, WizardNavigationEventArgs e)
        {
                LoadStep(sender, e, e.NextStepIndex);
        }

        /// <summary>
        /// Prepares the step with index num: each case sets the header and loads that step's
        /// controls. The headers give the order: 1 License, 2 portal database, 3 Configuration
        /// Manager, 4 MDT, 5 administrators, 6 completion. Other indexes, such as 0, do nothing.
        /// </summary>
        private void LoadStep(object sender, WizardNavigationEventArgs e, int num)
        {
            switch (num)
            {
                case 1:
                    SetTitle("License Key");
                    LoadLicenseData();
                    break;
                case 2:
                    // The License header is set first so that a cancelled move leaves it in place.
                    // It is replaced only after every check below passes.
                    SetTitle("License Key");
                    bool licenseValid = false;
                    // Entering the portal step is the license check. An empty, invalid, inactive
                    // or expired key, or any exception from validation, shows an error and sets
                    // e.Cancel, and break leaves the switch so the portal settings are not loaded.
                    try
                    {
                        if (TextBoxLicense.Text != String.Empty)
                        {
                            string maskedLicense = FormatLicense(TextBoxLicense.Text);
                            licenseValid = Core.License.Validation.Validate(maskedLicense);
                            if (licenseValid)
                            {
                                if (Core.License.Validation.IsActivated(maskedLicense) == false)
                                {
                                    ShowNotification("The entered license key is not yet active. You must have a valid and active license in order to continue.", RadAlertIconType.Error);
                                    e.Cancel = true;
                                    break;
                                }

                                // The test is strictly greater, so a key whose expiration equals
                                // the current time still passes.
                                DateTime expiration = Core.License.Validation.ExpirationDate(maskedLicense);
                                if (DateTime.Now > expiration)
                                {
                                    ShowNotification("The entered license key has expired. You must have a valid and active license in order to continue.", RadAlertIconType.Error);
                                    e.Cancel = true;
                                    break;
                                }
                            }
                            else
                            {
                                ShowNotification("The entered license key is not valid. You must have a valid license key in order to continue.", RadAlertIconType.Error);
                                e.Cancel = true;
                                break;
                            }
                        }
                        else
                        {
                            ShowNotification("The license license key cannot be blank, please enter a valid license key.", RadAlertIconType.Warning);
                            e.Cancel = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        ShowNotification("The entered license key is not valid. You must have a valid license key in order to continue. Error message: " + ex.Message, RadAlertIconType.Error);
                        e.Cancel = true;
                        break;
                    }
                    try
                    {
                        // licenseValid is always true here, because every failing path above
                        // breaks out first. A failure while loading the settings also cancels the
                        // move, so the step is not shown half-filled.
                        if (licenseValid) LoadPortalDatabaseSettings();
                    }
                    catch (Exception ex)
                    {
                        ShowNotification("Error loading Database Settings. Error message: " + ex.Message, RadAlertIconType.Error);
                        e.Cancel = true;
                        break;
                    }
                    SetTitle("Portal Database");
                    break;
                case 3:
                    SetTitle("Configuration Manager");
                    LoadConfigMgrSettings();
                    break;
                case 4:
                    SetTitle("Microsoft Deployment Toolkit");
                    LoadMDTSettings();
                    break;
                case 5:
                    SetTitle("Administrators Group");
                    // Values from steps 2 to 4 are saved before the administrators step loads, so
                    // they are stored even if Finish is never pressed.
                    SaveCurrentSettings();
                    LoadAdminGroupSettings();
                    break;
                case 6:
                    SetTitle("Wizard Complete");
                    break;
            }
        }

        /// <summary>
        /// Runs the mandatory dbTables.sql script and maps its return code to a notification. -3
        /// and -2 give errors, values below -5 mean the script ran without changes, and positive
        /// values mean success. Any exception is caught and ignored, so the caller carries on
        /// without a message.
        /// </summary>
        private void RunUpgradeMandatory()
        {
            try
            {
                string msg = "";
                int returnCode = Settings.RunScript("dbTables.sql");
                RadAlertIconType icon = RadAlertIconType.OK;

                if (returnCode == -3)
                {
                    msg += "There were problems communicating with the data source while running the dbTables script! ";
                    icon = RadAlertIconType.Error;
                }
                else if (returnCode == -2)
                {
                    msg += "There were errors encountered while running the dbTables script! ";
                    icon = RadAlertIconType.Error;
                }
                else if (returnCode < -5)
                {
                    msg += "The dbTables script ran successfully, but no changes were made! ";
                    icon = RadAlertIconType.OK;
                }
                else if (returnCode > 0)
                {
                    msg += "The dbTables script ran successfully! ";
                    icon = RadAlertIconType.OK;
                }

                ShowNotification(msg, icon);

            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the configuration entered so far in the wizard.
        /// </summary>
        private void SaveCurrentSettings()
        {
            // With database configuration on, only the portal connection goes to web.config;
            // otherwise the Configuration Manager and MDT values go to Settings. In both cases the
            // portal values below are then written to Settings.
            if (GlobalSettings.UseDatabaseConfiguration)
            {
                #region Save to Web.Config
                // Boost data
                System.Configuration.Configuration webConfig = WebConfigurationManager.OpenWebConfiguration("~");
                SLQLogin.SetAppSetting(webConfig, "SQLServerName", TextBoxServer.Text);
                SLQLogin.SetAppSetting(webConfig, "SQLDatabaseName", TextBoxDatabase.Text);
                SLQLogin.SetAppSetting(webConfig, "SQLAuthenticationMode", RadComboAuthMode_Boost.SelectedItem.Value);
                SLQLogin.SetAppSetting(webConfig, "SQLUserName", TextBoxSQLUser_Boost.Text);
                // web.config receives an encrypted password either way: a typed one is encrypted
                // here, and a blank box reuses the ViewState value, which is already
                // DPAPI-encrypted.
                if (TextBoxDatabasePassword_Boost.Text != "")
                    SLQLogin.SetAppSetting(webConfig, "SQLPassword", DPAPICrypt.Encrypt(TextBoxDatabasePassword_Boost.Text));
                else
                    SLQLogin.SetAppSetting(webConfig, "SQLPassword", ViewState["password"].ToString());
                webConfig.Save();
                #endregion Save to Web.Config
            }
            else
            {
                #region Save to Database
                // SCCM data
                Settings.ConfigMgr_Server = TextBoxSCCMServer.Text.Trim();
                Settings.ConfigMgr_DBServer = TextBoxSCCMSQLServer.Text.Trim();
                Settings.ConfigMgr_DBName = TextBoxSCCMDbName.Text.Trim();
                Settings.ConfigMgr_DBAuthenticationMode = RadComboAuthMode_SCCM.SelectedItem.Value;
                // User and password are written only for SQL authentication; any other mode leaves
                // the stored user and password as they were.
                if (RadComboAuthMode_SCCM.SelectedValue == "SQL")
                {
                    Settings.ConfigMgr_DBUser = TextBoxSCCMDbUsername.Text;
                    // A blank box means keep the stored password. The mask is only EmptyMessage,
                    // so Text is empty and the value decrypted from ViewState is stored instead.
                    if (TextBoxSCCMDbPassword.Text.Equals(""))
                        Settings.ConfigMgr_DBPassword = DPAPICrypt.Decrypt(ViewState["SCCMPassword"].ToString());
                    else
                        Settings.ConfigMgr_DBPassword = TextBoxSCCMDbPassword.Text;
                }

                // MDT data
                Settings.MDT_Enabled = CheckBoxMDT.Checked;
                // With MDT unchecked only the flag is saved, and the earlier MDT server, database
                // and credentials stay as they were.
                if (CheckBoxMDT.Checked)
                {
                    Settings.MDT_DBServer = RadTextBoxMDTSQLServer.Text.Trim();
                    Settings.MDT_DBName = RadTextBoxMDTDatabase.Text.Trim();
                    Settings.MDT_DBAuthenticationMode = RadComboBoxMDTAuthMode.SelectedItem.Value;
                    if (RadComboBoxMDTAuthMode.SelectedValue == "SQL")
                    {
                        Settings.MDT_DBUser = RadTextBoxMDTDbUser.Text;
                        if (RadTextBoxMDTDBPassword.Text.Equals(""))
                            Settings.MDT_DBPassword = DPAPICrypt.Decrypt(ViewState["MDTPassword"].ToString());
                        else
                            Settings.MDT_DBPassword = RadTextBoxMDTDBPassword.Text;
                    }
                }
                #endregion Save to Database
            }

            // Portal data
            Settings.LicenseKey = FormatLicense(TextBoxLicense.Text.Trim());
            Settings.Portal_DBServer = TextBoxServer.Text.Trim();
            Settings.Portal_DBName = TextBoxDatabase.Text.Trim();
            // Portal credentials follow the same rule: written only for SQL mode, with a blank
            // password box falling back to the decrypted ViewState["password"].
            if (RadComboAuthMode_Boost.SelectedValue == "SQL")
            {
                Settings.Portal_DBUser = TextBoxSQLUser_Boost.Text;
                if (TextBoxDatabasePassword_Boost.Text.Equals(""))
                    Settings.Portal_DBPassword = DPAPICrypt.Decrypt(ViewState["password"].ToString());
                else
                    Settings.Portal_DBPassword = TextBoxDatabasePassword_Boost.Text;
            }
        }

        #endregion

        #endregion Events

        #region History Back

        /// <summary>
        /// Called on each step change and on the first request, so the header always matches the
        /// step being prepared.
        /// </summary>
        private void SetTitle(string title)
        {
            LabelHeader.Text = title;
            LabelHeader.Font.Size = FontUnit.Medium;
        }

        #endregion

        #region Wizard Finish

        /// <summary>
        /// Stores the whole wizard. It writes the portal connection to web.config, then all
        /// sections to Settings, then the configuration version, then optionally moves repositories
        /// into the database, raises the JSON limit, and finally closes the window through client
        /// script. An exception outside the inner empty catch blocks skips the remaining steps and
        /// is shown as an error, so the window stays open.
        /// </summary>
        protected void startupWizard_FinishButtonClick(object sender, WizardNavigationEventArgs e)
        {
            try
            {
                // Web.Config SQL data
                #region Save to Web.Config
                System.Configuration.Configuration webConfig = WebConfigurationManager.OpenWebConfiguration("~");
                SLQLogin.SetAppSetting(webConfig, "SQLServerName", TextBoxServer.Text);
                SLQLogin.SetAppSetting(webConfig, "SQLDatabaseName", TextBoxDatabase.Text);
                SLQLogin.SetAppSetting(webConfig, "SQLAuthenticationMode", RadComboAuthMode_Boost.SelectedItem.Value);
                SLQLogin.SetAppSetting(webConfig, "SQLUserName", TextBoxSQLUser_Boost.Text);
                // A blank password box here keeps the stored password, taken encrypted from
                // ViewState.
                if (TextBoxDatabasePassword_Boost.Text != "")
                    SLQLogin.SetAppSetting(webConfig, "SQLPassword", DPAPICrypt.Encrypt(TextBoxDatabasePassword_Boost.Text));
                else
                    SLQLogin.SetAppSetting(webConfig, "SQLPassword", ViewState["password"].ToString());
                webConfig.Save();
                #endregion Save to Web.Config
                
                // Portal data
                Settings.LicenseKey = FormatLicense(TextBoxLicense.Text.Trim());

                Settings.Portal_DBServer = TextBoxServer.Text.Trim();
                Settings.Portal_DBName = TextBoxDatabase.Text.Trim();
                Settings.Portal_DBAuthenticationMode = RadComboAuthMode_Boost.SelectedItem.Value;
                // Same credential rule as in SaveCurrentSettings, except that this path also
                // stores Portal_DBAuthenticationMode just above.
                if (RadComboAuthMode_Boost.SelectedValue == "SQL")
                {
                    Settings.Portal_DBUser = TextBoxSQLUser_Boost.Text;
                    if (TextBoxDatabasePassword_Boost.Text.Equals(""))
                        Settings.Portal_DBPassword = DPAPICrypt.Decrypt(ViewState["password"].ToString());
                    else
                        Settings.Portal_DBPassword = TextBoxDatabasePassword_Boost.Text;
                }

                // SCCM data
                Settings.ConfigMgr_Server = TextBoxSCCMServer.Text.Trim();
                Settings.ConfigMgr_DBServer = TextBoxSCCMSQLServer.Text.Trim();
                Settings.ConfigMgr_DBName = TextBoxSCCMDbName.Text.Trim();
                Settings.ConfigMgr_DBAuthenticationMode = RadComboAuthMode_SCCM.SelectedItem.Value;
                if (RadComboAuthMode_SCCM.SelectedValue == "SQL")
                {
                    Settings.ConfigMgr_DBUser = TextBoxSCCMDbUsername.Text;
                    if (TextBoxSCCMDbPassword.Text.Equals(""))
                        Settings.ConfigMgr_DBPassword = DPAPICrypt.Decrypt(ViewState["SCCMPassword"].ToString());
                    else
                        Settings.ConfigMgr_DBPassword = TextBoxSCCMDbPassword.Text;
                }

                // MDT data
                Settings.MDT_Enabled = CheckBoxMDT.Checked;
                if (CheckBoxMDT.Checked)
                {
                    Settings.MDT_DBServer = RadTextBoxMDTSQLServer.Text.Trim();
                    Settings.MDT_DBName = RadTextBoxMDTDatabase.Text.Trim();
                    Settings.MDT_DBAuthenticationMode = RadComboBoxMDTAuthMode.SelectedItem.Value;
                    if (RadComboBoxMDTAuthMode.SelectedValue == "SQL")
                    {
                        Settings.MDT_DBUser = RadTextBoxMDTDbUser.Text;
                        if (RadTextBoxMDTDBPassword.Text.Equals(""))
                            Settings.MDT_DBPassword = DPAPICrypt.Decrypt(ViewState["MDTPassword"].ToString());
                        else
                            Settings.MDT_DBPassword = RadTextBoxMDTDBPassword.Text;
                    }
                }

                GlobalSettings.ConfigurationVersion = GlobalSettings.CurrentVersion;
                Settings.DistributionKeepSelections = true;

                // If the Boost database is already present we can add the distribution share and the language..
                bool boostDbInstalled = false;
                try
                {
                    // The portal database counts as installed when DAL.Repository.GetAll(null)
                    // returns without throwing. Any exception leaves boostDbInstalled false and
                    // skips the move below.
                    DAL.Repository.GetAll(null);
                    boostDbInstalled = true;
                }
                catch (Exception) { }
                if (boostDbInstalled)
                {
                    // DistributionShares
                    try
                    {
                        // Each PackageShares row (Name, Path) becomes a repository. A row whose
                        // name matches the default create or default import share is flagged as
                        // that default, and one row can be both.
                        foreach (DataRow row in Settings.PackageShares.Rows)
                        {
                            RepositoryItem repo = DAL.Repository.NewRepository(row["Name"].ToString(), row["Path"].ToString());

                            if (repo.Name == Settings.DefaultCreatePackageShare)
                            {
                                DAL.Repository.SetDefaultCreate(repo.ID, true);
                            }
                            if (repo.Name == Settings.DefaultImportPackageShare)
                            {
                                DAL.Repository.SetDefaultImport(repo.ID, true);
                            }
                        }
                        // Each LanguageAndCountry Value becomes a database entry, and the one
                        // matching DefaultLanguage is marked as default.
                        foreach (DataRow row in Settings.LanguageAndCountry.Rows)
                        {
                            LanguageAndCountryItem lng = LanguageAndCountry.NewLanguageAndCountry(row["Value"].ToString());
                            if (lng.Value == Settings.DefaultLanguage)
                            {
                                LanguageAndCountry.SetDefault(lng.LACID, true);
                            }
                        }

                        // The nodes are deleted only after both loops finish. An exception in
                        // either loop jumps to the empty catch and skips the deletion, so both
                        // nodes remain in Settings.
                        Settings.DeleteNode("PackageShares");
                        Settings.DeleteNode("LanguageAndCountry");
                    }
                    catch (Exception) { }
                }

                // Raise the max JSON length to avoid exceptions in ajax calls
                System.Configuration.Configuration appConfig;
                string appPath;
                System.Web.Configuration.ScriptingJsonSerializationSection jsonConfig;

                // The JSON serialization section is read from the configuration at the
                // application's root path.
                appPath = HttpContext.Current.Request.ApplicationPath.ToString();
                appConfig = WebConfigurationManager.OpenWebConfiguration(appPath);
                jsonConfig = (System.Web.Configuration.ScriptingJsonSerializationSection)appConfig.GetSection("system.web.extensions/scripting/webServices/jsonSerialization");
                if (jsonConfig == null)
                {
                    jsonConfig = new System.Web.Configuration.ScriptingJsonSerializationSection();
                }
                // The limit is in characters: 5,000,000. web.config is written only when the limit changes.
                bool jsonLimitChanged = jsonConfig.MaxJsonLength != 5000000;
                jsonConfig.MaxJsonLength = 5000000;
                if (jsonLimitChanged) appConfig.Save();

                // Registering the script is the last step in the try, so the client-side
                // CloseWindow call is emitted only when everything above succeeded.
                ClientScript.RegisterClientScriptBlock(typeof(string),"CloseWindow","<script type='text/javascript'>CloseWindow();</script>");
            }
            catch (Exception ex)
            {
                ShowNotification("The was an error saving the data entered. " + ex.Message, RadAlertIconType.Error);
            }
        }

        #endregion Wizard Finish

        #region Global Events

        /// <summary>
        /// Display a RadNotification message
        /// </summary>
        /// <param name="text">Message to display</param>
        /// <param name="type">Type of notification message to be displayed (information, warning, error or OK)</param>
        private void ShowNotification(string text, RadAlertIconType type)
        {
            // Every message on the page goes through this one control, so a later call in the same
            // request overwrites the text, title and icon of an earlier one.
            RadNotification rn = RadNotification_startup;
            text = text.Replace("\\\\", "\\");

            rn.Text = text;
            rn.TitleIcon = "none"; 
            rn.ShowCloseButton = false;

            // Information and OK leave the close button hidden. Warning and Error show it, and
            // Error also sets AutoCloseDelay to 0.
            switch (type)
            {
                case RadAlertIconType.Information:
                    rn.Title = "Portal Information";
                    rn.ContentIcon = "info";
                    break;
                case RadAlertIconType.Warning:
                    rn.Title = "Portal Warning";
                    rn.ShowCloseButton = true;
                    rn.ContentIcon = "warning"; 
                    break;
                case RadAlertIconType.Error:
                    rn.Title = "Portal Error";
                    rn.ShowCloseButton = true;
                    rn.ContentIcon = "delete"; 
                    rn.AutoCloseDelay = 0;
                    break;
                case RadAlertIconType.OK:
                    rn.Title = "Portal Confirmation";
                    rn.ContentIcon = "ok";
                    break;
            }
            rn.Show();
        }

        #endregion

        /// <summary>
        /// Runs dbTables.sql first, then every script from GetDatabaseScripts that has no row with
        /// the same Name in the already-run table. Example: scripts a.sql and b.sql with only a.sql
        /// recorded runs just b.sql.
        /// </summary>
        public void ButtonRunDBScriptsClick(Object sender, EventArgs e)
        {
            RunUpgradeMandatory();
            DataTable scriptsRun = Settings.GetDatabaseScriptsAlreadyRun();
            foreach (string script in Settings.GetDatabaseScripts())
                if (scriptsRun.Select("Name = '" + script + "'").Length == 0) Settings.RunScript(script);
        }

        /// <summary>
        /// SQL mode enables the credential boxes, clears the password text so the asterisk
        /// EmptyMessage shows, and prefills the user and mask from the stored portal database
        /// credentials. Any other mode disables the boxes and puts the current user's name in the
        /// user box. The save paths write credentials only in SQL mode.
        /// </summary>
        public void RadComboAuthMove_SCCM_SelectionChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (e.Value == "SQL")
            {
                TextBoxSCCMDbUsername.Enabled = true;
                TextBoxSCCMDbPassword.Enabled = true;
                TextBoxSCCMDbPassword.Text = "";
                TextBoxSCCMDbUsername.Text = Settings.Portal_DBUser;
                string pass = new string(char.Parse("*"), Settings.Portal_DBPassword.Length);
                TextBoxSCCMDbPassword.EmptyMessage = pass;
            }
            else
            {
                TextBoxSCCMDbUsername.Enabled = false;
                TextBoxSCCMDbPassword.Enabled = false;
                TextBoxSCCMDbUsername.Text = HttpContext.Current.User.Identity.Name;
            }
        }

        /// <summary>
        /// Same behaviour for the portal step, except that SQL mode prefills the user and mask from
        /// the stored Configuration Manager credentials.
        /// </summary>
        public void RadComboAuthMove_Boost_SelectionChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (e.Value == "SQL")
            {
                TextBoxSQLUser_Boost.Enabled = true;
                TextBoxDatabasePassword_Boost.Enabled = true;
                TextBoxDatabasePassword_Boost.Text = "";
                TextBoxSQLUser_Boost.Text = Settings.ConfigMgr_DBUser;
                string pass = new string(char.Parse("*"), Settings.ConfigMgr_DBPassword.Length);
                TextBoxDatabasePassword_Boost.EmptyMessage = pass;
            }
            else
            {
                TextBoxSQLUser_Boost.Text = HttpContext.Current.User.Identity.Name;
                TextBoxDatabasePassword_Boost.Enabled = false;
                TextBoxSQLUser_Boost.Enabled = false;
            }
        }

        /// <summary>
        /// Same behaviour for the MDT step, prefilled from the stored MDT credentials.
        /// </summary>
        protected void RadComboBoxMDTAuthMode_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (e.Value == "SQL")
            {
                RadTextBoxMDTDbUser.Enabled = true;
                RadTextBoxMDTDBPassword.Enabled = true;
                RadTextBoxMDTDBPassword.Text = "";
                RadTextBoxMDTDbUser.Text = Settings.MDT_DBUser;
                string pass = new string(char.Parse("*"), Settings.MDT_DBPassword.Length);
                RadTextBoxMDTDBPassword.EmptyMessage = pass;
            }
            else
            {
                RadTextBoxMDTDbUser.Text = HttpContext.Current.User.Identity.Name;
                RadTextBoxMDTDBPassword.Enabled = false;
                RadTextBoxMDTDbUser.Enabled = false;
            }
        }

        /// <summary>
        /// Test if the connection is valid using the values found in the text
        /// fields. SCCM and Boost are both supported at the same time.
        /// </summary>
        protected void TestConnection_Click(object sender, EventArgs e)
        {
            bool ConnectionSuccess = false;
            string sqlServer = "";
            string sqlDatabase = "";
            string sqlAuthType = "";
            string sqlUserName = "";
            string sqlPassword = "";
            string database_type = "";

            // The field set is chosen by the active step's lower-cased title: "sql server" for the
            // portal, "configmgr" and "mdt database". A title matching none leaves every field
            // empty, so the first check below reports a missing server.
            string tabtitle = WizardStartup.ActiveStep.Title.ToLower();

            try
            {
                switch (tabtitle)
                {
                    case "sql server":
                        sqlServer = TextBoxServer.Text;
                        sqlDatabase = TextBoxDatabase.Text;
                        sqlAuthType = RadComboAuthMode_Boost.SelectedItem.Value;
                        sqlUserName = TextBoxSQLUser_Boost.Text;
                        sqlPassword = TextBoxDatabasePassword_Boost.Text;
                        database_type = "Portal";
                        break;
                    case "configmgr":
                        sqlServer = TextBoxSCCMSQLServer.Text;
                        sqlDatabase = TextBoxSCCMDbName.Text;
                        sqlAuthType = RadComboAuthMode_SCCM.SelectedItem.Value;
                        sqlUserName = TextBoxSCCMDbUsername.Text;
                        sqlPassword = TextBoxSCCMDbPassword.Text;
                        database_type = "Configuration Manager";
                        break;
                    case "mdt database":
                        sqlServer = RadTextBoxMDTSQLServer.Text;
                        sqlDatabase = RadTextBoxMDTDatabase.Text;
                        sqlAuthType = RadComboBoxMDTAuthMode.SelectedItem.Value;
                        sqlUserName = RadTextBoxMDTDbUser.Text;
                        sqlPassword = RadTextBoxMDTDBPassword.Text;
                        database_type = "MDT";
                        break;
                }

                // Checks run in order: server, then database, then a user name but only for SQL
                // authentication. The first failure warns and returns without testing.
                if (sqlServer == String.Empty)
                {
                    ShowNotification("You need to specify a SQL server.", RadAlertIconType.Warning);
                    return;
                }
                else if (sqlDatabase == String.Empty)
                {
                    ShowNotification("You need to specify a SQL database.", RadAlertIconType.Warning);
                    return;
                }
                else if (sqlUserName == String.Empty && sqlAuthType == "SQL")
                {
                    ShowNotification("A username is required when using SQL authentication.", RadAlertIconType.Warning);
                    return;
                }

                // When a user name is given, credentials are sent. A typed password is used and
                // then stored encrypted in ViewState["password"] (the same key whichever step is
                // tested); a blank one reuses the decrypted ViewState value. With no user name,
                // null auth type, user and password are passed.
                if (sqlUserName != "")
                {
                    if (sqlPassword != "")
                    {
                        ConnectionSuccess = Query.TestDatabaseConnection(sqlServer, sqlDatabase, sqlAuthType, sqlUserName, sqlPassword, tabtitle);
                        ViewState["password"] = DPAPICrypt.Encrypt(sqlPassword);
                    }
                    else
                    {
                        ConnectionSuccess = Query.TestDatabaseConnection(sqlServer, sqlDatabase, sqlAuthType, sqlUserName, DPAPICrypt.Decrypt(ViewState["password"].ToString()), tabtitle);
                    }
                }
                else
                {
                    ConnectionSuccess = Query.TestDatabaseConnection(sqlServer, sqlDatabase, null, null, null, tabtitle);
                }

                // A false result is reported as the database not being of the expected kind, while
                // an exception is caught below and reported as a connection failure.
                if (ConnectionSuccess)
                {
                    ShowNotification("Successfully connected to the " + database_type + " database on SQL server '" + sqlServer + "'.", RadAlertIconType.Information);
                }
                else
                {
                    ShowNotification("The database '" + sqlDatabase + "' doesn't seem to be a valid " + database_type + " database.", RadAlertIconType.Warning);
                }
            }
            catch (Exception ex)
            {
                ShowNotification("Unable to connect to " + database_type + " database on SQL Server '" + sqlServer + "'. " + ex.Message, RadAlertIconType.Warning);
            }
        }
	}
}
