/*
 * Backs a settings dialog that shows and saves portal-wide options: the display culture, caching
 * and lookup switches, the portal database login, and several sections of the application's own
 * web.config. Page_Load first resolves the controls nested in the RadPanelBarGeneralSetting items
 * into fields. On the first request it then binds the culture list and copies current values into
 * those controls. The save, trace and key-generation handlers read the same fields on postback.
 * Saving writes portal options to Core.Settings, hands the database fields to the SLQLogin
 * control, and writes debug and session timeout through a Configuration opened for the
 * application's virtual root. A grid handler lists version numbers of the UI assembly, its Core
 * reference and the installed services.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.Configuration;
using System.Security.Cryptography;

using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.UI.Controls;
using GarneRel.Core.DAL;
using static GarneRel.Core.Security;
using GarneRel.Core.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
    using Assembly = System.Reflection.Assembly;
    public partial class General : BaseDialog
    {
        /// <summary>
        /// These fields are filled by InstantiateControls on every request, because the controls
        /// live inside panel bar items rather than directly on the page; every handler that runs
        /// after Page_Load depends on them being set.
        /// </summary>
        private RadComboBox RadComboBoxCulture;
        private CheckBox CheckBoxCachedPages;
        private CheckBox CheckBoxWMICaching;
        private CheckBox CheckBoxSecurityCaching;
        private CheckBox CheckBoxADLookup;
        private SLQLogin SLQLogin1;
        private CheckBox CheckBoxDebug;
        private CheckBox CheckBoxTrace;
        private HyperLink HyperLinkTrace;
        private Label LabelAppPoolUser;
        private Label LabelMachineKeyState;
        private Label LabelInstallDate;
        private RadNumericTextBox RadNumericTextBoxSessionTimeout;

        #region Page_Load

        /// <summary>
        /// Controls are resolved before the IsPostBack check so postback handlers such as
        /// ButtonSave_Click see populated fields; binding and value loading run only on the first
        /// request, so user edits carried in view state are not overwritten.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            InstantiateControls();

            if (!IsPostBack)
            {
                // LoadControlData must run before LoadData, because LoadData selects the stored
                // culture by searching the combo box items bound here.
                LoadControlData();
                LoadData();
                Session["Category"] = "Settings";
            }
        }

        #endregion

        #region Get controls / LoadControlData

        private void LoadControlData()
        {
            RadComboBox RadComboBoxCulture = (RadComboBox)RadPanelBarGeneralSetting.FindItemByValue("Layout").FindControl("RadComboBoxCulture");

            DataTable dt = new DataTable();
            dt.Columns.Add("LCID", typeof(string));
            dt.Columns.Add("Name", typeof(string));
            dt.Columns.Add("DisplayName", typeof(string));
            
            dt.AcceptChanges();

            // Only specific cultures are listed, that is ones tied to a region such as "en-US"
            // rather than neutral ones such as "en". LCID is stored in each row but never bound.
            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                DataRow dr = dt.NewRow();
                dr["LCID"] = ci.LCID;
                dr["Name"] = ci.Name;
                dr["DisplayName"] = ci.DisplayName;

                dt.Rows.Add(dr);
            }
            
            DataView dv = dt.DefaultView;
            // Sorting through the default view orders the combo box alphabetically by display name
            // without reordering the table's rows.
            dv.Sort = "DisplayName ASC";
            
            RadComboBoxCulture.DataSource = dv;
            // The culture name, for example "de-DE", is the item value, so it has to match the
            // form stored in Core.Settings.Culture for LoadData to find and select it.
            RadComboBoxCulture.DataValueField = "Name";
            RadComboBoxCulture.DataTextField = "DisplayName";
            RadComboBoxCulture.DataBind();
        }

        private void InstantiateControls()
        {
            // Each lookup chains the panel item value with the control ID, so both strings must
            // match the markup exactly for the cast to receive the control.
            RadComboBoxCulture = (RadComboBox)RadPanelBarGeneralSetting.FindItemByValue("Layout").FindControl("RadComboBoxCulture");

            CheckBoxCachedPages = (CheckBox)RadPanelBarGeneralSetting.FindItemByValue("Defaults").FindControl("CheckBoxCachedPages");
            CheckBoxWMICaching = (CheckBox)RadPanelBarGeneralSetting.FindItemByValue("Defaults").FindControl("CheckBoxWMICaching");
            CheckBoxSecurityCaching = (CheckBox)RadPanelBarGeneralSetting.FindItemByValue("Defaults").FindControl("CheckBoxSecurityCaching");
            CheckBoxADLookup = (CheckBox)RadPanelBarGeneralSetting.FindItemByValue("Defaults").FindControl("CheckBoxADLookup");

            SLQLogin1 = (SLQLogin)RadPanelBarGeneralSetting.FindItemByValue("Database").FindControl("SLQLogin1");
            
            CheckBoxDebug = (CheckBox)RadPanelBarGeneralSetting.FindItemByValue("IIS").FindControl("CheckBoxDebug");
            CheckBoxTrace = (CheckBox)RadPanelBarGeneralSetting.FindItemByValue("IIS").FindControl("CheckBoxTrace");
            HyperLinkTrace = (HyperLink)RadPanelBarGeneralSetting.FindItemByValue("IIS").FindControl("HyperLinkTrace");
            LabelAppPoolUser = (Label)RadPanelBarGeneralSetting.FindItemByValue("IIS").FindControl("LabelAppPoolUser");
            LabelMachineKeyState = (Label)RadPanelBarGeneralSetting.FindItemByValue("IIS").FindControl("LabelMachineKeyState");
            RadNumericTextBoxSessionTimeout = (RadNumericTextBox)RadPanelBarGeneralSetting.FindItemByValue("IIS").FindControl("RadNumericTextBoxSessionTimeout");

            LabelInstallDate = (Label)RadPanelBarGeneralSetting.FindItemByValue("Defaults").FindControl("LabelInstallDate");
        }
        #endregion


        /// <summary>
        /// Any exception from the settings, the config file or the install-date query stops the
        /// remaining assignments and is shown as an error notification, so later controls keep
        /// their markup defaults.
        /// </summary>
        private void LoadData()
        {
            try
            {
                // The login control is told which database settings it represents before
                // LoadSettings fills it with the portal values.
                SLQLogin1._type = SLQLogin.Type.Portal;
                CheckBoxTrace.Checked = this.Trace.IsEnabled;
                // The trace link is clickable only while tracing is on for this page.
                HyperLinkTrace.Enabled = this.Trace.IsEnabled;

                // Portal settings
                CheckBoxCachedPages.Checked = Core.Settings.AllowCachedPages;
                CheckBoxWMICaching.Checked = Core.Settings.UseWMIConnectionPool;
                CheckBoxADLookup.Checked = Core.Settings.AllowADFullNameLookup;
                CheckBoxSecurityCaching.Checked = Core.Settings.AllowSecurityCaching;
                
                // IIS Settings
                Configuration cfg = WebConfigurationManager.OpenWebConfiguration(HostingEnvironment.ApplicationVirtualPath);
                // The debug flag is read from the compilation section of the application's own
                // web.config, opened for its virtual root.
                CompilationSection cs = (CompilationSection)cfg.GetSection("system.web/compilation");
                CheckBoxDebug.Checked = cs.Debug;
                LabelAppPoolUser.Text = Core.GlobalSettings.ApplicationPoolUserName;

                // Portal Culture
                RadComboBoxItem selectedCulture = RadComboBoxCulture.Items.FindItemByValue(Core.Settings.Culture);
                // A stored culture that is not among the listed specific cultures selects nothing,
                // leaving the combo box on its default item.
                if (selectedCulture != null) selectedCulture.Selected = true;

                // Load SQL settings
                SLQLogin1.LoadSettings(Core.Settings.Portal_DBServer, Core.Settings.Portal_DBName, Core.Settings.Portal_DBAuthenticationMode, Core.Settings.Portal_DBUser, Core.Settings.Portal_DBPassword);


                MachineKeySection mks = (MachineKeySection)cfg.GetSection("system.web/machineKey");
                if (mks != null)
                {
                    string dKey = mks.DecryptionKey;
                    string vKey = mks.ValidationKey;
                    if (!string.IsNullOrEmpty(dKey) && !dKey.Contains("AutoGenerate")) LabelMachineKeyState.Text = "Present";
                }

                // 20 minutes is shown when no sessionState section is returned. With a section,
                // TotalMinutes is truncated, so a 90-second timeout shows as 1.
                int sessionTimeout = 20;
                SessionStateSection sss = (SessionStateSection)cfg.GetSection("system.web/sessionState");
                if (sss != null)
                {
                    TimeSpan ts = sss.Timeout;
                    sessionTimeout = (int)ts.TotalMinutes;
                }
                RadNumericTextBoxSessionTimeout.Value = (double)sessionTimeout;


                DateTime installDate = Core.Query.GetInstallDate();
                // The date is formatted in the long date pattern of the current thread culture.
                LabelInstallDate.Text = installDate.ToLongDateString();
            }
            catch (Exception ex)
            {
                string outMsg = "Error loading settings:\n" + ex.Message;
                gui.ShowNotification(outMsg, GarneRel.Core.GUI.RadAlertIconType.Error, this.Page);
            }
        }

        #region ButtonSave_Click
        /// <summary>
        /// Portal settings and the database login are written before web.config, so a failure while
        /// saving the config file leaves the earlier values stored, and the error message does not
        /// say which steps completed.
        /// </summary>
        protected void ButtonSave_Click(object sender, System.EventArgs e)
        {
            try
            {
                //  Portal Culture
                Core.Settings.Culture = RadComboBoxCulture.SelectedValue;

                //  Portal Settings
                Core.Settings.AllowCachedPages = CheckBoxCachedPages.Checked;
                Core.Settings.UseWMIConnectionPool = CheckBoxWMICaching.Checked;
                Core.Settings.AllowADFullNameLookup = CheckBoxADLookup.Checked;
                Core.Settings.AllowSecurityCaching = CheckBoxSecurityCaching.Checked;

                SLQLogin1.SaveSettings();

                // IIS Settings
                Configuration cfg = WebConfigurationManager.OpenWebConfiguration(HostingEnvironment.ApplicationVirtualPath);
                CompilationSection cs = (CompilationSection)cfg.GetSection("system.web/compilation");

                // The compilation section is written only when the checkbox differs from the file.
                // A locked section skips the save, so the change is not persisted, yet the success
                // notification still appears.
                if (cs.Debug != CheckBoxDebug.Checked)
                {
                    cs.Debug = CheckBoxDebug.Checked;
                    if (cs.SectionInformation.IsLocked == false) cfg.Save();
                }

                // Set session timeout
                SessionStateSection sss = (SessionStateSection)cfg.GetSection("system.web/sessionState");
                // The timeout is built from whole minutes: a value of 15.7 becomes 15. This second
                // Save writes every section modified on cfg so far.
                sss.Timeout = new TimeSpan(0, (int)RadNumericTextBoxSessionTimeout.Value, 0);
                if (sss.SectionInformation.IsLocked == false) cfg.Save();

                gui.ShowNotification("Settings saved!", GarneRel.Core.GUI.RadAlertIconType.OK, this.Page);
            }
            catch (Exception ex)
            {
                string outMsg = "Error saving settings:\n" + ex.Message;
                gui.ShowNotification(outMsg, GarneRel.Core.GUI.RadAlertIconType.Error, this.Page);
            }
        }
        #endregion

        /// <summary>
        /// The trace setting takes effect at once, without the Save button. It switches tracing for
        /// this page and writes the trace section to keep only the 500 most recent requests,
        /// viewable locally.
        /// </summary>
        protected void CheckBoxTrace_CheckedChanged(object sender, EventArgs e)
        {
            HyperLinkTrace.Enabled = CheckBoxTrace.Checked;
            this.Trace.IsEnabled = CheckBoxTrace.Checked;

            Configuration cfg = WebConfigurationManager.OpenWebConfiguration(HostingEnvironment.ApplicationVirtualPath);
            TraceSection ts = (TraceSection)cfg.GetSection("system.web/trace");

            if(ts != null)
            {
                ts.Enabled = CheckBoxTrace.Checked;
                ts.LocalOnly = true;
                ts.RequestLimit = 500;
                ts.MostRecent = true;

                if (ts.SectionInformation.IsLocked == false) cfg.Save();
            }
        }
        

        #region RadButtonGenerateKey_Click
        protected void RadButtonGenerateKey_Click(object sender, EventArgs e)
        {
            GenerateMachineKey();
            // Changing web.config makes ASP.NET restart the application, which is when the new
            // keys take effect; the redirect leaves this dialog for the site root.
            Response.Redirect("/default.aspx");
        }
        #endregion

        #region GenerateMachineKey

        /// <summary>
        /// 24 random bytes become a 48-character hex decryption key and 48 bytes a 96-character
        /// validation key. ",IsolateApps" is appended to both, and validation is set to SHA1 before
        /// saving, unless the section is locked.
        /// </summary>
        private void GenerateMachineKey()
        {
            byte[] b = new byte[24];
            RNGCryptoServiceProvider rngCSP = new RNGCryptoServiceProvider();
            rngCSP.GetBytes(b);
            string decryptionKey = BytesToHexString(b);

            b = new byte[48];
            rngCSP = new RNGCryptoServiceProvider();
            rngCSP.GetBytes(b);
            string validationKey = BytesToHexString(b);

            Configuration cfg = WebConfigurationManager.OpenWebConfiguration(HostingEnvironment.ApplicationVirtualPath);
            MachineKeySection mks = (MachineKeySection)cfg.GetSection("system.web/machineKey");

            if (mks != null)
            {
                string name = mks.SectionInformation.Name;
                mks.ValidationKey = validationKey + ",IsolateApps";
                mks.DecryptionKey = decryptionKey + ",IsolateApps";
                mks.Validation = MachineKeyValidation.SHA1;

                if (mks.SectionInformation.IsLocked == false) cfg.Save();
                LabelMachineKeyState.Text = "Present";
            }
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits, for example 10 becomes "0A", so the result
        /// is twice as long as the input; the capacity of 64 only pre-sizes the builder.
        /// </summary>
        private static string BytesToHexString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(64);

            for (int i = 0; i < bytes.Length; i++)
            {
                sb.Append(String.Format("{0:X2}", bytes[i]));
            }

            return sb.ToString();
        }
        #endregion

        #region RadGridAssembly_NeedDataSource

        /// <summary>
        /// Builds a name-to-version dictionary that the grid binds directly. The UI version prefers
        /// the file's product version and falls back to the assembly version when that is empty.
        /// Only the first referenced assembly whose full name contains "Core" is listed. Each
        /// service row is added only when its lookup returns an object. Dictionary.Add throws on a
        /// repeated key, so each label must stay distinct.
        /// </summary>
        protected void RadGridAssembly_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            var versions = new Dictionary<string, string>();

            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            string version = string.Empty;

            if (executingAssembly.Location != null)
            {
                version = FileVersionInfo.GetVersionInfo(executingAssembly.Location).ProductVersion;
                if (string.IsNullOrEmpty(version))
                {
                    version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }
            }
            else
            {
                version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }


            versions.Add("UI Assembly (" + Assembly.GetExecutingAssembly().ManifestModule.Name + ")", version);

            foreach (AssemblyName name in Assembly.GetExecutingAssembly().GetReferencedAssemblies())
            {
                // Loading each reference by its full name brings it into the application domain so
                // its version can be read.
                Assembly a = Assembly.Load(name.ToString());
                if (a.GetName().FullName.Contains("Core"))
                {
                    versions.Add("Core Assembly (" + a.ManifestModule.Name + ")", a.GetName().Version.ToString());
                    break;
                }
            }

            HostingService hs = HostingService.GetFromServicename("Hosting Service");
            if (hs != null) versions.Add("Hosting Service (ConfigMgr Portal Hosting Service.exe)", hs.ProductVersion);

            HostedServices hsvc = HostedServices.GetFromName("Caching Service");
            if (hsvc != null) versions.Add("Caching Service (ConfigMgr Portal Caching Service.dll)", hsvc.ProductVersion);
            
            hsvc = HostedServices.GetFromName("Deployment Service");
            if (hsvc != null) versions.Add("Deployment Service (ConfigMgr Portal Deployment Service.dll)", hsvc.ProductVersion);

            ((RadGrid)sender).DataSource = versions;
        }
        #endregion
    }
}
