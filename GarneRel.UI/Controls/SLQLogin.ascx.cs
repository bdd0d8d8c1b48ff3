/*
 * A user control that edits and tests the SQL connection settings for one of four database areas,
 * chosen by _type, which the host must set before LoadSettings, TestConnection_Click, GetPassword
 * or SaveSettings run. LoadSettings fills the fields and keeps the stored password only in
 * ViewState, passed through DPAPICrypt.Encrypt, showing asterisks in its place.
 * TestConnection_Click checks the input, calls Query.TestDatabaseConnection and, on success, moves
 * the encrypted password into HiddenFieldPwd. SaveSettings then writes either to web.config
 * appSettings or to Settings properties, taking the password from the text box first and the
 * hidden field second. Page_Load creates gui, which every message here goes through.
 */
using System;
using System.Web.UI;
using System.Web.SessionState;
using System.Configuration;
using System.Web.Configuration;
using Telerik.Web.UI;
using GarneRel.Core;
using System.Web.UI.WebControls;

namespace GarneRel.UI.Controls
{
    public class SLQLogin : System.Web.UI.UserControl
    {
        /// <summary>
        /// Created in Page_Load for the hosting page and used by every handler to show messages.
        /// </summary>
        GUI gui;

        /// <summary>
        /// Specifies the DB portal type
        /// </summary>
        public enum Type { Portal, ConfigMgr, MDT, Reporting };

        /// <summary>
        /// Specifies the DB portal type
        /// </summary>
        public Type _type;

        protected Label LabelArea;
        protected Label LabelucdbServer;
        protected RadTextBox TextBoxServer;
        protected Label LabelucDatabase;
        protected RadTextBox TextBoxDatabase;
        protected Label LabelucAuthMode;
        protected RadComboBox RadComboAuthMode;
        protected Label LabelucDBUser;
        protected RadTextBox TextBoxUsername;
        protected Label LabelucSQLPassword;
        /// <summary>
        /// Holds the encrypted password after a successful test, so SaveSettings can still store it
        /// once the text box has been cleared.
        /// </summary>
        protected HiddenField HiddenFieldPwd;
        protected RadTextBox TextBoxPassword;
        protected RadButton buttonTestCon;

        #region Page Methods and Events

        protected void Page_Load(object sender, EventArgs e)
        {
            this.gui = new GUI(this.Page);
        }

        /// <summary>
        /// Fails only when exactly one of username and password is filled; both empty or both
        /// filled pass.
        /// </summary>
        private bool ValidateInput()
        {
            if (string.IsNullOrEmpty(TextBoxUsername.Text))
            {
                if (!string.IsNullOrEmpty(TextBoxPassword.Text))
                {
                    this.gui.ShowSystemMessage("Please enter username!", GUI.RadAlertIconType.Error);
                    return false;
                }
            }
            else if (string.IsNullOrEmpty(TextBoxPassword.Text))
            {
                if (!string.IsNullOrEmpty(TextBoxUsername.Text))
                {
                    this.gui.ShowSystemMessage("Please enter password!", GUI.RadAlertIconType.Error);
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Test Connection

        protected void TestConnection_Click(object sender, EventArgs e)
        {
            bool Result = false;
            string DBServer = TextBoxServer.Text;
            string DBName = TextBoxDatabase.Text;
            string Username = TextBoxUsername.Text;
            // GetEnteredPassword yields an encrypted value (freshly encrypted typed text, or the
            // ViewState copy), so decrypting here gives the plain password for the test call.
            string Password = DPAPICrypt.Decrypt(GetEnteredPassword());
            // Assumes an item is selected in the mode combo.
            string DBAuthenticationMode = RadComboAuthMode.SelectedItem.Value;
            string setdb = null;
            string DBstring = "";
            // setdb tells Query.TestDatabaseConnection which kind of database to expect; DBstring
            // is only used in the failure message.
            switch (_type)
            {
                case Type.Portal:
                    setdb = "sql server";
                    DBstring = "Portal";
                    break;
                case Type.ConfigMgr:
                    setdb = "configmgr";
                    DBstring = "Configuration Manager";
                    break;
                case Type.Reporting:
                    setdb = "reporting";
                    DBstring = "Reporting";
                    break;
                case Type.MDT:
                    setdb = "mdt database";
                    DBstring = "MDT";
                    break;
            }

            try
            {

                if (DBServer == string.Empty)
                {
                    this.gui.ShowNotification("You need to specify a SQL server.", GUI.RadAlertIconType.Error, this.Page);
                    return;
                }
                if (DBName == string.Empty)
                {
                    this.gui.ShowNotification("You need to specify a SQL database.", GUI.RadAlertIconType.Error, this.Page);
                    return;
                }
                // With Windows mode and no username, control reaches the final else and connects
                // with no mode or credentials.
                if (Username == string.Empty && DBAuthenticationMode == "SQL")
                {
                    this.gui.ShowNotification("A username and password is required when using SQL authentication.",
                        GUI.RadAlertIconType.Error, this.Page);
                    return;
                }
                // With a fresh password the test uses it and stores its encrypted form in
                // ViewState so later postbacks need not retype it; otherwise the ViewState copy
                // from LoadSettings or an earlier test is decrypted and used.
                if (Username != "")
                {
                    if (Password != "")
                    {

                            Result = Query.TestDatabaseConnection(DBServer, DBName, DBAuthenticationMode, Username, 
                                Password,
                                setdb);
                        this.ViewState["password"] = GetEnteredPassword();
                    }
                    else
                    {
                            Result = Query.TestDatabaseConnection(DBServer, DBName, DBAuthenticationMode, Username, DPAPICrypt.Decrypt(ViewState["password"].ToString()),
                                setdb);
                    }

                }
                else
                {
                    // Mode, user and password are all passed as null here, even if a mode is
                    // selected.
                    Result = Query.TestDatabaseConnection(DBServer, DBName, null, null, null, setdb);
                }
                    

                // A false result is reported as a database of the wrong kind, while connection
                // errors arrive in the catch block with the exception text appended.
                if (Result)
                {
                    this.gui.ShowNotification("Successfully connected to database '" + DBName + "' on SQL server '" + DBServer + "'.",
                    GUI.RadAlertIconType.Information, this.Page);
                    // On success the typed text is cleared and replaced by an equal-length mask,
                    // e.g. a 6-character password shows "******", while HiddenFieldPwd keeps the
                    // encrypted value for SaveSettings.
                    TextBoxPassword.Text = string.Empty;
                    TextBoxPassword.EmptyMessage = new string(char.Parse("*"), (Password ?? string.Empty).Length);
                    HiddenFieldPwd.Value = DPAPICrypt.Encrypt(Password);
                }
                else
                {
                    this.gui.ShowNotification("The database '" + DBName + "' doesn't seem to be a valid " + DBstring + " database.", GUI.RadAlertIconType.Error, this.Page);
                }
            }
            catch (Exception Ex)
            {
                this.gui.ShowNotification("Unable to connect to database '" + DBName + "' on SQL Server '" + DBServer + "'. " +
                    Ex.Message, GUI.RadAlertIconType.Error, this.Page);
            }

            return;
        }

        /// <summary>
        /// SQL mode enables both boxes and clears them; any other value clears them and makes both
        /// read-only, disabling only the username box.
        /// </summary>
        public void RadComboAuthMode_SelectionChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (e.Value == "SQL")
            {
                this.TextBoxUsername.ReadOnly = false;
                this.TextBoxPassword.ReadOnly = false;
                this.TextBoxUsername.Enabled = true;
                this.TextBoxPassword.Enabled = true;
                this.TextBoxPassword.Text = string.Empty;
                this.TextBoxUsername.Text = string.Empty;
                this.TextBoxPassword.EmptyMessage = string.Empty;
            }
            else
            {
                this.TextBoxUsername.Text = string.Empty;
                this.TextBoxPassword.Text = string.Empty;
                this.TextBoxPassword.EmptyMessage = string.Empty;
                this.TextBoxUsername.ReadOnly = true;
                this.TextBoxPassword.ReadOnly = true;
                this.TextBoxUsername.Enabled = false;
                this.TextBoxPassword.Enabled = true;
            }
        }
        #endregion

        #region Settings

        public void LoadSettings(string server, string database, string authenticationMode, string Username, string password)
        {

            switch (_type)
            {
                case Type.Portal:
                    LabelArea.Text = "Database settings for Portal";
                    break;
                case Type.ConfigMgr:
                    LabelArea.Text = "Database settings for Configuration Manager";
                    break;
                case Type.MDT:
                    LabelArea.Text = "Database settings for MDT";
                    break;
                case Type.Reporting:
                    LabelArea.Text = "Database settings for Reporting Services";
                    break;
            }
            // An empty mode falls back to "Windows"; the resulting value must match an item in the
            // mode combo for FindItemByValue.
            if (authenticationMode == string.Empty) authenticationMode = "Windows";
            this.TextBoxServer.Text = server;
            this.TextBoxDatabase.Text = database;
            this.RadComboAuthMode.FindItemByValue(authenticationMode).Selected = true;
            if (authenticationMode == "Windows")
            {
                this.TextBoxUsername.Text = string.Empty;
                this.TextBoxPassword.Text = string.Empty;
                this.TextBoxUsername.ReadOnly = true;
                this.TextBoxPassword.ReadOnly = true;
                this.TextBoxUsername.Enabled = false;
                this.TextBoxPassword.Enabled = false;
            }
            else
            {
                this.TextBoxUsername.Text = Username;
                // The stored password never goes into the text box; it is kept encrypted in
                // ViewState and shown only as asterisks of equal length through EmptyMessage.
                ViewState["password"]=GarneRel.Core.DPAPICrypt.Encrypt(password);
                string pswdString = new string(char.Parse("*"), password.Length);
                this.TextBoxPassword.EmptyMessage = pswdString;
            }   

        }

        /// <summary>
        /// Returns the stored plain password for the current area: Portal reads and decrypts the
        /// SQLPassword app setting when database configuration is on, otherwise the Settings
        /// property; an unmatched type gives "".
        /// </summary>
        public string GetPassword()
        {
            if (this._type  == Type.Portal)
            {
                if (GlobalSettings.UseDatabaseConfiguration) return DPAPICrypt.Decrypt(
                    ConfigurationManager.AppSettings["SQLPassword"]);
                else return Settings.Portal_DBPassword;
            }
            else if (this._type == Type.ConfigMgr)
            {
                return Settings.ConfigMgr_DBPassword;
            }
            else if (this._type == Type.MDT)
            {
                return Settings.MDT_DBPassword;
            }
            else if (this._type == Type.Reporting)
            {
                return Settings.Reporting_DBPassword;
            }
            else return "";
        }

        /// <summary>
        /// Validation problems are thrown as Exception with a message, before anything is written,
        /// so the caller must catch and show them.
        /// </summary>
        public void SaveSettings()
        {
            //check that authentication mode username & password is set.
            if (this.RadComboAuthMode.SelectedItem.Value == "SQL" &&
                this.TextBoxUsername.Text.Trim() == string.Empty)
            {
                throw new Exception("SQL Authentication requires a username and password.");
            }
            //check that password is set (if a username is provided).

            string password = GetEnteredPassword();
            // A username with an empty box fails only when no ViewState password exists either, so
            // a password from LoadSettings or a test is enough.
            if (this.TextBoxUsername.Text.Trim() != string.Empty && this.TextBoxPassword.Text.Trim() == string.Empty
                && GetEnteredPassword().Equals(""))
            {
                throw new Exception("The password field is not set.");
            }


            // Portal with UseDatabaseConfiguration writes to the root web.config; every other case
            // writes the area's Settings properties.
            if (this._type == Type.Portal)
            {
                if(GlobalSettings.UseDatabaseConfiguration)
                {
                    System.Configuration.Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
                    SetAppSetting(config, "SQLServerName", this.TextBoxServer.Text);
                    SetAppSetting(config, "SQLDatabaseName", this.TextBoxDatabase.Text);
                    SetAppSetting(config, "SQLAuthenticationMode", this.RadComboAuthMode.SelectedItem.Value);
                    SetAppSetting(config, "SQLUserName", this.TextBoxUsername.Text);
                    // web.config receives the encrypted form: typed text is encrypted here, the
                    // hidden-field value already is; with neither the key is emptied.
                    if (this.TextBoxPassword.Text != "")
                        SetAppSetting(config, "SQLPassword", DPAPICrypt.Encrypt(this.TextBoxPassword.Text));
                    else if (!string.IsNullOrEmpty(this.HiddenFieldPwd.Value))
                        SetAppSetting(config, "SQLPassword", this.HiddenFieldPwd.Value);
                    else
                        SetAppSetting(config, "SQLPassword", string.Empty);
                    // An empty username clears the stored password whatever was chosen above.
                    if (this.TextBoxUsername.Text == string.Empty)
                        SetAppSetting(config, "SQLPassword", string.Empty);
                    // RefreshSection makes later ConfigurationManager.AppSettings reads, such as
                    // in GetPassword, see the saved values.
                    config.Save(ConfigurationSaveMode.Modified);
                    ConfigurationManager.RefreshSection("appSettings");
                }
                else
                {
                    // In Settings the password is kept as plain text, hence the decrypt of the
                    // hidden-field value below.
                    Settings.Portal_DBAuthenticationMode = this.RadComboAuthMode.SelectedItem.Value;
                    Settings.Portal_DBServer = this.TextBoxServer.Text;
                    Settings.Portal_DBName = this.TextBoxDatabase.Text;
                    Settings.Portal_DBUser = this.TextBoxUsername.Text;

                    // The password is changed only in SQL mode with a username and some password
                    // source; otherwise the earlier stored one stays.
                    if (this.RadComboAuthMode.SelectedItem.Value == "SQL" && !string.IsNullOrEmpty(this.TextBoxUsername.Text))
                    {
                        if (this.TextBoxPassword.Text != "")
                        {
                            Settings.Portal_DBPassword = this.TextBoxPassword.Text;
                            
                        }
                         else if (!string.IsNullOrEmpty(this.HiddenFieldPwd.Value))
                        {
                            Settings.Portal_DBPassword = DPAPICrypt.Decrypt(this.HiddenFieldPwd.Value);
                            
                        }
                    }

                    // Windows mode clears the stored user and password for this area through the
                    // Settings flush call.
                    if (this.RadComboAuthMode.SelectedItem.Value == "Windows")
                    {
                        Settings.Portal_FlushUserAndPassword();
                    }
                }
            }
            else if (this._type == Type.ConfigMgr)
            {
                // Same pattern as the Portal Settings branch, for the ConfigMgr properties.
                Settings.ConfigMgr_DBServer = this.TextBoxServer.Text;
                Settings.ConfigMgr_DBName = this.TextBoxDatabase.Text;
                Settings.ConfigMgr_DBAuthenticationMode = this.RadComboAuthMode.SelectedItem.Value;
                Settings.ConfigMgr_DBUser = this.TextBoxUsername.Text;

                if (this.RadComboAuthMode.SelectedItem.Value == "SQL" && !string.IsNullOrEmpty(this.TextBoxUsername.Text))
                {
                    if (this.TextBoxPassword.Text != "")
                    {
                        Settings.ConfigMgr_DBPassword = this.TextBoxPassword.Text;
                    }
                        else if (!string.IsNullOrEmpty(this.HiddenFieldPwd.Value))
                    {
                        Settings.ConfigMgr_DBPassword = DPAPICrypt.Decrypt(this.HiddenFieldPwd.Value);
                    }
                }

                if (this.RadComboAuthMode.SelectedItem.Value == "Windows")
                {
                    Settings.ConfigMgr_FlushUserAndPassword();
                }
            }
            else if (this._type == Type.MDT)
            {

                // Same pattern as the Portal Settings branch, for the MDT properties.
                Settings.MDT_DBServer = this.TextBoxServer.Text;
                Settings.MDT_DBName = this.TextBoxDatabase.Text;
                Settings.MDT_DBAuthenticationMode = this.RadComboAuthMode.SelectedItem.Value;
                Settings.MDT_DBUser = this.TextBoxUsername.Text;

                if (this.RadComboAuthMode.SelectedItem.Value == "SQL" && !string.IsNullOrEmpty(this.TextBoxUsername.Text))
                {
                    if (this.TextBoxPassword.Text != "")
                    {
                        Settings.MDT_DBPassword = this.TextBoxPassword.Text;
                    }
                        else if (!string.IsNullOrEmpty(this.HiddenFieldPwd.Value))
                    {
                        Settings.MDT_DBPassword = DPAPICrypt.Decrypt(this.HiddenFieldPwd.Value);
                    }
                }

                if (this.RadComboAuthMode.SelectedItem.Value == "Windows")
                {
                    Settings.MDT_FlushUserAndPassword();
                }
            }
            else if (this._type == Type.Reporting)
            {
                // Same pattern as the Portal Settings branch, for the Reporting properties.
                Settings.Reporting_DBServer = this.TextBoxServer.Text;
                Settings.Reporting_DBName = this.TextBoxDatabase.Text;
                Settings.Reporting_DBAuthenticationMode = this.RadComboAuthMode.SelectedItem.Value;
                Settings.Reporting_DBUser = this.TextBoxUsername.Text;


                if (this.RadComboAuthMode.SelectedItem.Value == "SQL" && !string.IsNullOrEmpty(this.TextBoxUsername.Text))
                {
                    if (this.TextBoxPassword.Text != "")
                    {
                        Settings.Reporting_DBPassword = this.TextBoxPassword.Text;
                    }
                        else if (!string.IsNullOrEmpty(this.HiddenFieldPwd.Value))
                    {
                        Settings.Reporting_DBPassword = DPAPICrypt.Decrypt(this.HiddenFieldPwd.Value);
                    }
                }

                if (this.RadComboAuthMode.SelectedItem.Value == "Windows")
                {
                    Settings.Reporting_FlushUserAndPassword();
                }
            }
        }


        /// <summary>
        /// Always returns an encrypted value or "": typed text wins when it is not blank, then the
        /// ViewState copy; the blank check trims, but the untrimmed text is what gets encrypted.
        /// </summary>
        private string GetEnteredPassword()
        {
            if (this.TextBoxPassword.Text.Trim() != "")
            {
                
                return DPAPICrypt.Encrypt(this.TextBoxPassword.Text);
            }
            else if (this.ViewState["password"] != null && this.ViewState["password"].ToString() != "")
            {
                return this.ViewState["password"].ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// Adds the key if absent, else overwrites it; changes stay in the config object until
        /// config.Save.
        /// </summary>
        internal static void SetAppSetting(System.Configuration.Configuration config, string key, string value)
        {
            if (config.AppSettings.Settings[key] == null)
                config.AppSettings.Settings.Add(key, value);
            else
                config.AppSettings.Settings[key].Value = value;
        }

        /// <summary>
        /// Lets the host show or hide the test-connection button.
        /// </summary>
        public void SetBtnTextConnection(bool visible)
        {
            this.buttonTestCon.Visible = visible;
        }
        #endregion
    }
}
