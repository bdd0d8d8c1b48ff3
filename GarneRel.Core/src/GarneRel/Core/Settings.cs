/*
 * Exposes the application's settings as static typed properties over a two-level Category/Variable
 * store, which is either the Configuration SQL table or an XML file, chosen on each call by
 * GlobalSettings.UseDatabaseConfiguration. Most properties go through ReadValue and WriteValue.
 * ReadValue hands back an empty string for a missing entry, so each getter supplies its own
 * fallback (false, 0 or a default name) while parsing that text. In XML mode, reads parse the text
 * cached in GlobalSettings.SettingsXml, and writes reload the file, save it and refresh that
 * cache. ConvertXmlToTable copies the file into the table once, and the wizard helpers list, check
 * and run setup SQL scripts.
 */
using System;
using System.Configuration;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Threading;
using System.Data.SqlClient;
using System.Data.OleDb;

using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.ManagementProvider;

using System.Data;
using GarneRel.Core.DAL;
using System.Web;
using System.Web.Hosting;
using System.Linq;

namespace GarneRel.Core
{
    /// <summary>
    /// Everything here is static. Apart from the two load-once flags, every getter call queries the
    /// store again, so in database mode a property that combines several settings runs one query
    /// per setting it reads.
    /// </summary>
    public class Settings
    {
        #region Properties

        #region General Settings

        public static string AdminEmail
        {
            get { return ReadValue("General", "AdminEmail"); }
            set { WriteValue("General", "AdminEmail", value); }
        }

        public static string SMTPServer
        {
            get { return ReadValue("General", "SMTPServer"); }
            set { WriteValue("General", "SMTPServer", value); }
        }

        /// <summary>
        /// Both accessors rewrite only the two spellings 'ldap:' and 'Ldap:' to 'LDAP:'. A stored
        /// 'ldap:' prefix therefore comes back as 'LDAP:', while another mix such as 'lDAP:' passes
        /// through unchanged. Replace rewrites every occurrence in the string, not only the prefix.
        /// </summary>
        public static string LDAPPath
        {
            get
            {
                string val = ReadValue("General", "LDAPPath");
                if (!string.IsNullOrEmpty(val))
                {
                    val = val.Replace("ldap:", "LDAP:");
                    val = val.Replace("Ldap:", "LDAP:");
                }
                return val;
            }
            set
            {
                string val = value;
                if (!string.IsNullOrEmpty(val))
                {
                    val = val.Replace("ldap:", "LDAP:");
                    val = val.Replace("Ldap:", "LDAP:");
                }
                WriteValue("General", "LDAPPath", val);
            }
        }

        public static string Portal_DBServer
        {
            get { return ReadValue("General", "DBServer"); }
            set { WriteValue("General", "DBServer", value); }
        }
        public static string Portal_DBName
        {
            get { return ReadValue("General", "DataBase"); }
            set { WriteValue("General", "DataBase", value); }
        }
        public static string Portal_DBAuthenticationMode
        {
            get { return ReadValue("General", "AuthenticationMode"); }
            set { WriteValue("General", "AuthenticationMode", value); }
        }
        public static string Portal_DBUser
        {
            get { return ReadValue("General", "DBUser"); }
            set { WriteValue("General", "DBUser", value); }
        }
        public static string Portal_DBPassword
        {
            // The store holds DPAPICrypt.Encrypt output, never the plain password, and each read
            // runs Decrypt again on the stored text. Portal_FlushUserAndPassword writes its empty
            // string straight through WriteValue, so that value never passes through Encrypt.
            get { return Core.DPAPICrypt.Decrypt( ReadValue("General", "DBPassword")); }
            set { WriteValue("General", "DBPassword", Core.DPAPICrypt.Encrypt(value)); }
        }

        /// <summary>
        /// Clearing DBUser matters to Portal_DBConnString. With an empty user name the password is
        /// no longer copied into the connection string, so after a flush only the server, database
        /// and authentication mode remain.
        /// </summary>
        public static void Portal_FlushUserAndPassword()
        {
            WriteValue("General", "DBPassword", string.Empty);
            WriteValue("General", "DBUser", string.Empty);
        }

        public static string Portal_DBConnString
        {
            // Built fresh on each get. That takes five or six ReadValue calls: DBUser is read
            // twice, and the password is read only when a user is stored.
            get {
                SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder();
                cs.DataSource = Portal_DBServer;
                cs.InitialCatalog = Portal_DBName;
                cs.UserID = Portal_DBUser;
                // ReadValue gives an empty string rather than null for a missing key, so a missing
                // DBUser skips the password rather than throwing.
                if(Portal_DBUser!= string.Empty) cs.Password = Portal_DBPassword;
                // The mode test is case-insensitive through ToLower, so 'Windows' or 'WINDOWS'
                // selects integrated security. Any other text, including an empty or missing mode,
                // gives SQL authentication with the user and password set above. ToLower can't
                // meet null here, because ReadValue returns an empty string for missing entries.
                if (Portal_DBAuthenticationMode.ToLower() == "windows")
                    cs.IntegratedSecurity = true;
                else
                    cs.IntegratedSecurity = false;
                // This builder tags the connection with the application name 'WebConsole', as the
                // MDT and Reporting builders do; ConfigMgr_DBConnString uses 'WebPortal' instead.
                cs.ApplicationName = "WebConsole";
                return cs.ConnectionString;
            }
        }

        public static string LicenseKey
        {
            get { return ReadValue("General", "LicenseKey"); }
            set { WriteValue("General", "LicenseKey", value); }
        }

        public static string SiteIdentity
        {
            get { return ReadValue("General", "SiteIdentity"); }
            set { WriteValue("General", "SiteIdentity", value); }
        }

        public static string SiteIdentityColor
        {
            get { return ReadValue("General", "SiteIdentityColor"); }
            set { WriteValue("General", "SiteIdentityColor", value); }
        }

        public static string BorderColor
        {
            get { return ReadValue("General", "BorderColor"); }
            set { WriteValue("General", "BorderColor", value); }
        }

        public static string Skin
        {
            get { return ReadValue("General", "Skin"); }
            set { WriteValue("General", "Skin", value); }
        }

        public static string Culture
        {
            get
            {
                // An empty stored culture falls back to the calling thread's culture, so the
                // answer can vary per request. For example, a thread running as 'fr-FR' gets
                // 'fr-FR' when nothing is stored. The fallback is never written back to the store.
                string culture = ReadValue("General", "Culture");
                if (culture == "")
                    culture = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                return culture;
            }
            set { WriteValue("General", "Culture", value); }
        }

        /// <summary>
        /// The parsed value and its 'Called' flag are process-wide statics shared by every request.
        /// The flag says whether the value has been loaded since start-up or since the last set.
        /// </summary>
        private static bool _useCachedPagesSetting = false;
        private static bool _useCachedPagesSettingCalled = false;
        public static bool AllowCachedPages
        {
            get
            {
                bool val = _useCachedPagesSetting;
                // Only the first get after start-up or after a set reads and parses the store;
                // later gets return the held value without a query. bool.TryParse leaves false for
                // anything it can't parse, such as 'yes' or an empty string, and that false is
                // held as well.
                if (!_useCachedPagesSettingCalled)
                {
                    // Default with false
                    bool.TryParse(ReadValue("General", "AllowCachedPages"), out val);
                    _useCachedPagesSetting = val;
                    _useCachedPagesSettingCalled = true;
                }
                return val;
            }
            set
            {
                // The setter doesn't store the new value in the fields; it only drops the held
                // one, so the next get rereads whatever WriteValue saved. The flag is reset before
                // the write, so even if WriteValue throws, the next get still rereads the store.
                _useCachedPagesSettingCalled = false;
                WriteValue("General", "AllowCachedPages", value.ToString());
            }
        }

        private static bool _useCachedSecuritySetting = false;
        private static bool _useCachedSecuritySettingCalled = false;
        public static bool AllowSecurityCaching
        {
            get
            {
                // Outside an HTTP request, such as a background thread or a non-web host, this
                // answers false before the held value is consulted. Whatever is stored, security
                // caching is off there.
                if (HttpContext.Current == null) return false;
                bool val = _useCachedSecuritySetting;
                // This uses the same load-once pattern as AllowCachedPages. Because of the early
                // return above, only a call made inside a request ever fills the held value.
                if (!_useCachedSecuritySettingCalled)
                {
                    // Default with false
                    bool.TryParse(ReadValue("General", "AllowSecurityCaching"), out val);
                    _useCachedSecuritySetting = val;
                    _useCachedSecuritySettingCalled = true;
                }
                return val;
            }
            set
            {
                _useCachedSecuritySettingCalled = false;
                WriteValue("General", "AllowSecurityCaching", value.ToString());
            }
        }

        /// <summary>
        /// Unlike the two held flags above, TryParse-based flags such as this one query the store
        /// on every get. They give false for missing or unparsable text.
        /// </summary>
        public static bool UseWMIConnectionPool
        {
            get
            {
                bool useWMIConnectionPool = false;
                bool.TryParse(ReadValue("General", "UseWMIConnectionPool"), out useWMIConnectionPool);
                return useWMIConnectionPool;
            }
            set { WriteValue("General", "UseWMIConnectionPool", value.ToString()); }
        }

        public static bool AllowADFullNameLookup
        {
            get
            {
                bool AllowADFullNameLookup = false;
                bool.TryParse(ReadValue("General", "AllowADFullNameLookup"), out AllowADFullNameLookup);
                return AllowADFullNameLookup;
            }
            set { WriteValue("General", "AllowADFullNameLookup", value.ToString()); }
        }

        public static string TreadNotification
        {
            get { return ReadValue("General", "TreadNotification"); }
            set { WriteValue("General", "TreadNotification", value); }
        }

        public static string CustomerKey
        {
            get { return ReadValue("General", "CustomerKey"); }
            set { WriteValue("General", "CustomerKey", value); }
        }

        public static bool DevelopmentMode
        {
            // This flag comes from the host's appSettings, not from the settings store, and has no
            // setter. Only the text 'true', in any letter case, turns it on; a missing key, 'yes'
            // or '1' all give false.
            get
            {
                bool value = false;
                if(ConfigurationManager.AppSettings["DevelopmentMode"] != null)
                {
                    // Development mode is true if enabled
                    value = (ConfigurationManager.AppSettings["DevelopmentMode"].ToLower() == "true" ? true : false);
                }
                return value;
            }
        }

        public static string UploadFolder
        {
            get { return ReadValue("General", "UploadFolder"); }
            set { WriteValue("General", "UploadFolder", value); }
        }

        /// <summary>
        /// Resolved against the web root through HostingEnvironment.MapPath on each get.
        /// SetConfigPath treats that same call as able to return null when there is no ASP.NET
        /// host.
        /// </summary>
        public static string PortalCompanySettingsContentLocation { get { return HostingEnvironment.MapPath("~/CompanySettings.xml"); } }

        public static bool EmptyLicense
        {
            get
            {
                // This reads the raw LicenseKey entry directly rather than through the property.
                // It gives true only for a missing or empty key or for an exact match of the
                // literal compared below; any other text, even a near match with extra spaces,
                // counts as a key being present.
                string sValue = ReadValue("General", "LicenseKey");
                bool bValue = false;
                if (string.IsNullOrEmpty(sValue) || sValue == "00000-00000-00000-00000-00000") bValue = true;
                return bValue;
            }
        }

        #endregion

        #region Distribution

        public static bool DistributionKeepSelections
        {
            // The Boolean.Parse-inside-try getters from here on turn unparsable text into their
            // catch value. A missing key arrives from ReadValue as an empty string, Parse throws
            // FormatException on it, and the catch returns false. Parse ignores case and
            // surrounding white space, so ' TRUE ' reads as true, and the setter writes 'True' or
            // 'False', which parse back unchanged.
            get { try { return Boolean.Parse(ReadValue("Distribution", "KeepSelections")); } catch { return false; } }
            set { WriteValue("Distribution", "KeepSelections", value.ToString()); }
        }

        #endregion

        #region ConfigMgr

        public static string ConfigMgr_Server
        {
            get { return ReadValue("ConfigMgr", "Server"); }
            set { WriteValue("ConfigMgr", "Server", value); }
        }

        public static string InstalledSoftwareSQLTable
        {
            get { return ReadValue("ConfigMgr", "InstalledSoftwareSQLTable"); }
            set { WriteValue("ConfigMgr", "InstalledSoftwareSQLTable", value); }
        }

        public static string InstalledSoftwareWQLTable
        {
            get { return ReadValue("ConfigMgr", "InstalledSoftwareWQLTable"); }
            set { WriteValue("ConfigMgr", "InstalledSoftwareWQLTable", value); }
        }

        public static string ConfigMgr_ReportingURL
        {
            get { return ReadValue("ConfigMgr", "ReportingURL"); }
            set { WriteValue("ConfigMgr", "ReportingURL", value); }
        }
        public static bool ConfigMgr_AppModel
        {
            get
            {
                bool useAppModel = false;
                bool.TryParse(ReadValue("ConfigMgr", "UseAppModel"), out useAppModel);
                return useAppModel;
            }
            set { WriteValue("ConfigMgr", "UseAppModel", value.ToString()); }
        }
        public static bool ConfigMgr_UseFriendlyDPNames
        {
            get
            {
                bool useFriendlyDPNames = false;
                bool.TryParse(ReadValue("ConfigMgr", "UseFriendlyDPNames"), out useFriendlyDPNames);
                return useFriendlyDPNames;
            }
            set { WriteValue("ConfigMgr", "UseFriendlyDPNames", value.ToString()); }
        }

        public static string ConfigMgr_DBServer
        {
            get { return ReadValue("ConfigMgr", "DBServer"); }
            set { WriteValue("ConfigMgr", "DBServer", value); }
        }
        public static string ConfigMgr_DBName
        {
            get { return ReadValue("ConfigMgr", "DataBase"); }
            set { WriteValue("ConfigMgr", "DataBase", value); }
        }
        public static string ConfigMgr_DBAuthenticationMode
        {
            get { return ReadValue("ConfigMgr", "AuthenticationMode"); }
            set { WriteValue("ConfigMgr", "AuthenticationMode", value); }
        }
        public static string ConfigMgr_DBUser
        {
            get { return ReadValue("ConfigMgr", "DBUser"); }
            set { WriteValue("ConfigMgr", "DBUser", value); }
        }
        public static string ConfigMgr_DBPassword
        {
            get { return Core.DPAPICrypt.Decrypt(ReadValue("ConfigMgr", "DBPassword")); }
            set { WriteValue("ConfigMgr", "DBPassword", Core.DPAPICrypt.Encrypt(value)); }
        }

        public static void ConfigMgr_FlushUserAndPassword()
        {
            WriteValue("ConfigMgr", "DBPassword", string.Empty);
            WriteValue("ConfigMgr", "DBUser", string.Empty);
        }

        public static string ConfigMgr_DBConnString
        {
            get
            {
                // The same assembly rules as Portal_DBConnString apply, using the ConfigMgr
                // section's server, database, user, password and mode.
                SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder();
                cs.DataSource = ConfigMgr_DBServer;
                cs.InitialCatalog = ConfigMgr_DBName;
                cs.UserID = ConfigMgr_DBUser;
                if (ConfigMgr_DBUser != string.Empty) cs.Password = ConfigMgr_DBPassword;
                if (ConfigMgr_DBAuthenticationMode.ToLower() == "windows")
                    cs.IntegratedSecurity = true;
                else
                    cs.IntegratedSecurity = false;
                cs.ApplicationName = "WebPortal";
                return cs.ConnectionString;
            }
        }

        /// <summary>
        /// Although it sits with the ConfigMgr settings, this flag is stored in the General
        /// section, so look it up or migrate it as General/UseInstallNow.
        /// </summary>
        public static bool ConfigMgr_UseInstallNow
        {
            get
            {
                bool value = false;
                bool.TryParse(ReadValue("General", "UseInstallNow"), out value);
                return value;
            }
            set { WriteValue("General", "UseInstallNow", value.ToString()); }
        }

        public static bool ConfigMgr_UseRBAC
        {
            get
            {
                bool value = false;
                bool.TryParse(ReadValue("ConfigMgr", "UseRBAC"), out value);
                return value;
            }
            set { WriteValue("ConfigMgr", "UseRBAC", value.ToString()); }
        }

        public static string ConfigMgr_CustomAccount
        {
            // Stored encrypted in the same way as the passwords: the setter passes the value
            // through DPAPICrypt.Encrypt, and every get decrypts it again.
            get { return Core.DPAPICrypt.Decrypt(ReadValue("ConfigMgr", "CustomAccount")); }
            set { WriteValue("ConfigMgr", "CustomAccount", Core.DPAPICrypt.Encrypt(value)); }
        }

        /// <summary>
        /// Held as one delimited string, parsed by GetStringList and written by SetStringList. A
        /// set followed by a get keeps the order but drops repeats: [a, b, a] is saved as 'a;b;a'
        /// and read back as [a, b].
        /// </summary>
        public static List<string> DisabledSiteServers
        {
            get { return GetStringList("ConfigMgr", "DisabledSiteServers"); }
            set { SetStringList("ConfigMgr", "DisabledSiteServers", value); }
        }
        public static List<string> ConfigMgr_ExcludedSecurityScopes
        {
            get { return GetStringList("ConfigMgr", "ExcludedSecurityScopes"); }
            set { SetStringList("ConfigMgr", "ExcludedSecurityScopes", value); }
        }

        public static string ConfigMgr_RerunMethod
        {
            get { return ReadValue("ConfigMgr", "RerunMethod"); }
            set { WriteValue("ConfigMgr", "RerunMethod", value); }
        }

        #endregion

        #region Microsoft Deployment Toolkit

        public static bool MDT_Enabled
        {
            get { try { return Boolean.Parse(ReadValue("MDT", "Enabled")); } catch { return false; } }
            set { WriteValue("MDT", "Enabled", value.ToString()); }
        }

        public static bool MDT_EnableUSMT
        {
            get { try { return Boolean.Parse(ReadValue("MDT", "EnableUSMT")); } catch { return false; } }
            set { WriteValue("MDT", "EnableUSMT", value.ToString()); }
        }

        public static bool MDT_AllowInstall
        {
            get { try { return Boolean.Parse(ReadValue("MDT", "AllowInstall")); } catch { return false; } }
            set { WriteValue("MDT", "AllowInstall", value.ToString()); }
        }

        public static bool MDT_UseScanner
        {
            get { try { return Boolean.Parse(ReadValue("MDT", "UseScanner")); } catch { return false; } }
            set { WriteValue("MDT", "UseScanner", value.ToString()); }
        }

        public static string MDT_DBServer
        {
            get { return ReadValue("MDT", "DBServer"); }
            set { WriteValue("MDT", "DBServer", value); }
        }
        public static string MDT_DBName
        {
            get { return ReadValue("MDT", "DataBase"); }
            set { WriteValue("MDT", "DataBase", value); }
        }
        public static string MDT_DBAuthenticationMode
        {
            get { return ReadValue("MDT", "AuthenticationMode"); }
            set { WriteValue("MDT", "AuthenticationMode", value); }
        }
        public static string MDT_DBUser
        {
            get { return ReadValue("MDT", "DBUser"); }
            set { WriteValue("MDT", "DBUser", value); }
        }
        public static string MDT_DBPassword
        {
            get { return Core.DPAPICrypt.Decrypt(ReadValue("MDT", "DBPassword")); }
            set { WriteValue("MDT", "DBPassword", Core.DPAPICrypt.Encrypt(value)); }
        }

        public static void MDT_FlushUserAndPassword()
        {
            WriteValue("MDT", "DBPassword", string.Empty);
            WriteValue("MDT", "DBUser", string.Empty);
        }

        public static string MDT_ComputerBackupLocation
        {
            get { return ReadValue("MDT", "ComputerBackupLocation"); }
            set { WriteValue("MDT", "ComputerBackupLocation", value); }
        }
        public static string MDT_BackupShare
        {
            get { return ReadValue("MDT", "BackupShare"); }
            set { WriteValue("MDT", "BackupShare", value); }
        }

        public static string MDT_BackupDirectory
        {
            get { return ReadValue("MDT", "BackupDirectory"); }
            set { WriteValue("MDT", "BackupDirectory", value); }
        }

        public static bool MDT_DeleteFromMDT
        {
            // This flag and MDT_DeleteFromConfigMgr fall back to true when the entry is missing or
            // unparsable, while MDT_DeleteFromAD and the other flags fall back to false. In
            // database mode a failed query also reaches this getter as an empty string, so an
            // unreachable configuration database makes these two answer true.
            get { try { return Boolean.Parse(ReadValue("MDT", "DeleteFromMDT")); } catch { return true; } }
            set { WriteValue("MDT", "DeleteFromMDT", value.ToString()); }
        }
        public static bool MDT_DeleteFromConfigMgr
        {
            get { try { return Boolean.Parse(ReadValue("MDT", "DeleteFromConfigMgr")); } catch { return true; } }
            set { WriteValue("MDT", "DeleteFromConfigMgr", value.ToString()); }
        }
        public static bool MDT_DeleteFromAD
        {
            get { try { return Boolean.Parse(ReadValue("MDT", "DeleteFromAD")); } catch { return false; } }
            set { WriteValue("MDT", "DeleteFromAD", value.ToString()); }
        }

        /// <summary>
        /// The same assembly rules as Portal_DBConnString apply, using the MDT section's settings
        /// and the 'WebConsole' name.
        /// </summary>
        public static string MDT_DBConnString
        {
            get
            {
                SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder();
                cs.DataSource = MDT_DBServer;
                cs.InitialCatalog = MDT_DBName;
                cs.UserID = MDT_DBUser;
                if (MDT_DBUser != string.Empty) cs.Password = MDT_DBPassword;
                if (MDT_DBAuthenticationMode.ToLower() == "windows")
                    cs.IntegratedSecurity = true;
                else
                    cs.IntegratedSecurity = false;
                cs.ApplicationName = "WebConsole";
                return cs.ConnectionString;
            }
        }

        #endregion

        #region Reporting Database

        public static string Reporting_DBServer
        {
            get { return ReadValue("Reporting", "DBServer"); }
            set { WriteValue("Reporting", "DBServer", value); }
        }
        public static string Reporting_DBName
        {
            get { return ReadValue("Reporting", "DataBase"); }
            set { WriteValue("Reporting", "DataBase", value); }
        }
        public static string Reporting_DBAuthenticationMode
        {
            get { return ReadValue("Reporting", "AuthenticationMode"); }
            set { WriteValue("Reporting", "AuthenticationMode", value); }
        }
        public static string Reporting_DBUser
        {
            get { return ReadValue("Reporting", "DBUser"); }
            set { WriteValue("Reporting", "DBUser", value); }
        }
        public static string Reporting_DBPassword
        {
            get { return Core.DPAPICrypt.Decrypt(ReadValue("Reporting", "DBPassword")); }
            set { WriteValue("Reporting", "DBPassword", Core.DPAPICrypt.Encrypt(value)); }
        }

        public static void Reporting_FlushUserAndPassword()
        {
            WriteValue("Reporting", "DBPassword", string.Empty);
            WriteValue("Reporting", "DBUser", string.Empty);
        }

        /// <summary>
        /// The same assembly rules as Portal_DBConnString apply, using the Reporting section's
        /// settings.
        /// </summary>
        public static string Reporting_DBConnString
        {
            get
            {
                SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder();
                cs.DataSource = Reporting_DBServer;
                cs.InitialCatalog = Reporting_DBName;
                cs.UserID = Reporting_DBUser;
                if (Reporting_DBUser != string.Empty) cs.Password = Reporting_DBPassword;
                if (Reporting_DBAuthenticationMode.ToLower() == "windows")
                    cs.IntegratedSecurity = true;
                else
                    cs.IntegratedSecurity = false;
                cs.ApplicationName = "WebConsole";
                return cs.ConnectionString;
            }
        }

        #endregion

        #region Collections

        public static string OSDRootCollection
        {
            get { return ReadValue("Collection", "OSDRootCollection"); }
            set { WriteValue("Collection", "OSDRootCollection", value); }
        }

        public static string SoftwareRootCollection
        {
            get { return ReadValue("Collection", "SoftwareRootCollection"); }
            set { WriteValue("Collection", "SoftwareRootCollection", value); }
        }

        public static string RootSearchCollection
        {
            get { return ReadValue("Collection", "SearchCollection"); }
            set { WriteValue("Collection", "SearchCollection", value); }
        }

        public static string SearchCollectionFilters
        {
            get { return ReadValue("Collection", "SearchCollectionFilters"); }
            set { WriteValue("Collection", "SearchCollectionFilters", value); }
        }

        public static bool ReplicateToSubSites
        {
            get { try { return Boolean.Parse(ReadValue("Collection", "ReplicateToSubSites")); } catch { return false; } }
            set { WriteValue("Collection", "ReplicateToSubSites", value.ToString()); }
        }

        public static string ServiceWindowCollection
        {
            get { return ReadValue("Collection", "ServiceWindowCollection"); }
            set { WriteValue("Collection", "ServiceWindowCollection", value); }
        }

        public static string UserCollectionsQueryIntervalType
        {
            // This setting and its companion value below have no setter in this class; they are
            // only read here.
            get { return ReadValue("Collection", "UserCollectionsQueryIntervalType"); }
        }

        public static int UserCollectionsQueryIntervalValue
        {
            // There is no fallback here. A missing entry arrives as an empty string and int.Parse
            // throws FormatException to the caller. Non-numeric text also throws FormatException,
            // and a value outside the int range throws OverflowException.
            get { return int.Parse(ReadValue("Collection", "UserCollectionsQueryIntervalValue")); }
        }

        public static string ADGroupQueryIntervalType
        {
            get { return ReadValue("Collection", "ADGroupQueryIntervalType"); }
            set { WriteValue("Collection", "ADGroupQueryIntervalType", value); }
        }

        public static int ADGroupQueryIntervalValue
        {
            get
            {
                // Default with 24
                int tmpint = 24;
                // The try only matters when ReadValue itself throws, for example when the XML file
                // can't be loaded. int.TryParse never throws on bad text.
                try
                {
                    int.TryParse(ReadValue("Collection", "ADGroupQueryIntervalValue"), out tmpint);
                }
                catch { }
                // The initial 24 never survives a failed parse, because int.TryParse sets its out
                // argument to 0 on failure; this check is what restores 24. For example, '12'
                // gives 12; '', 'abc' or '0' give 0 and then 24; '-5' stays -5.
                if (tmpint == 0) tmpint = 24;
                return tmpint;
            }
            set { WriteValue("Collection", "ADGroupQueryIntervalValue", value.ToString()); }
        }

        public static bool UseWQLQueries
        {
            get { try { return Boolean.Parse(ReadValue("Collection", "UseWQLQueries")); } catch { return false; } }
            set { WriteValue("Collection", "UseWQLQueries", value.ToString()); }
        }

        public static int OnDemandDeviceCollectionRootFolderID
        {
            get
            {
                int tmpint = 0;
                // A missing or unparsable entry gives 0, which callers can't tell apart from a
                // stored 0.
                int.TryParse(ReadValue("Collection", "OnDemandDeviceCollectionRootFolderID"), out tmpint);
                return tmpint;
            }
            set { WriteValue("Collection", "OnDemandDeviceCollectionRootFolderID", value.ToString()); }
        }
        public static string OnDemandDeviceCollectionRootFolder
        {
            get
            {
                string val = ReadValue("Collection", "OnDemandDeviceCollectionRootFolder");
                // Only an exactly empty entry falls back to the default folder name, and that
                // default isn't written back. White space or any other text is returned as stored.
                return (val != string.Empty ? val : "Device Collections");
            }
            set { WriteValue("Collection", "OnDemandDeviceCollectionRootFolder", value); }
        }

        public static string OnDemandUserCollectionRootFolder
        {
            get
            {
                string val = ReadValue("Collection", "OnDemandUserCollectionRootFolder");
                return (val != string.Empty ? val : "User Collections");
            }
            set { WriteValue("Collection", "OnDemandUserCollectionRootFolder", value); }
        }
        public static int OnDemandUserCollectionRootFolderID
        {
            get
            {
                int tmpint = 0;
                int.TryParse(ReadValue("Collection", "OnDemandUserCollectionRootFolderID"), out tmpint);
                return tmpint;
            }
            set { WriteValue("Collection", "OnDemandUserCollectionRootFolderID", value.ToString()); }
        }

        public static bool CreateOnDemandCollectionsInManufacturerFolder
        {
            get { try { return Boolean.Parse(ReadValue("Collection", "CreateOnDemandCollectionsInManufacturerFolder")); } catch { return false; } }
            set { WriteValue("Collection", "CreateOnDemandCollectionsInManufacturerFolder", value.ToString()); }
        }
        #endregion

        #region DNS
        public static bool DNS_DeleteOnComputerDelete
        {
            get { try { return Boolean.Parse(ReadValue("DNS", "DeleteOnComputerDelete")); } catch { return false; } }
            set { WriteValue("DNS", "DeleteOnComputerDelete", value.ToString()); }
        }
        public static bool DNS_DeleteOnInstall
        {
            get { try { return Boolean.Parse(ReadValue("DNS", "DeleteOnInstall")); } catch { return false; } }
            set { WriteValue("DNS", "DeleteOnInstall", value.ToString()); }
        }
        public static bool DNS_DeleteOnReinstall
        {
            get { try { return Boolean.Parse(ReadValue("DNS", "DeleteOnReinstall")); } catch { return false; } }
            set { WriteValue("DNS", "DeleteOnReinstall", value.ToString()); }
        }
        public static bool DNS_DeleteOnDemand
        {
            get { try { return Boolean.Parse(ReadValue("DNS", "DeleteOnDemand")); } catch { return false; } }
            set { WriteValue("DNS", "DeleteOnDemand", value.ToString()); }
        }
        #endregion

        #region Packages

        public static string PackageRootFolder
        {
            get
            {
                string val = ReadValue("Package", "PackageRootFolder");
                // As with the collection folders, the default path is only substituted on read and
                // never stored.
                return (val != string.Empty ? val : "Application Management/Packages");
            }
            set { WriteValue("Package", "PackageRootFolder", value); }
        }

        public static int PackageRootFolderID
        {
            get
            {
                int tmpint = 0;
                int.TryParse(ReadValue("Package", "PackageRootFolderID"), out tmpint);
                return tmpint;
            }
            set { WriteValue("Package", "PackageRootFolderID", value.ToString()); }
        }

        public static bool PackageCategorizeByManufacturer
        {
            get { try { return Boolean.Parse(ReadValue("Package", "PackageCategorizeByManufacturer")); } catch { return false; } }
            set { WriteValue("Package", "PackageCategorizeByManufacturer", value.ToString()); }
        }

        public static bool PackageNamingIncludeManufacturer
        {
            get { try { return Boolean.Parse(ReadValue("Package", "PackageNamingIncludeManufacturer")); } catch { return false; } }
            set { WriteValue("Package", "PackageNamingIncludeManufacturer", value.ToString()); }
        }

        public static bool PackageNamingIncludeVersion
        {
            get { try { return Boolean.Parse(ReadValue("Package", "PackageNamingIncludeVersion")); } catch { return false; } }
            set { WriteValue("Package", "PackageNamingIncludeVersion", value.ToString()); }
        }

        public static bool PackageNamingIncludeLanguage
        {
            get { try { return Boolean.Parse(ReadValue("Package", "PackageNamingIncludeLanguage")); } catch { return false; } }
            set { WriteValue("Package", "PackageNamingIncludeLanguage", value.ToString()); }
        }

        #endregion

        //Applications
        public static int ApplicationRootFolderID
        {
            get
            {
                int tmpint = 0;
                int.TryParse(ReadValue("Package", "ApplicationRootFolderID"), out tmpint);
                return tmpint;
            }
            set { WriteValue("Package", "ApplicationRootFolderID", value.ToString()); }
        }

        public static string ApplicationRootFolder
        {
            get
            {
                string val = ReadValue("Package", "ApplicationRootFolder");
                return (val != string.Empty ? val : "Application Management/Applications");
            }
            set { WriteValue("Package", "ApplicationRootFolder", value); }
        }

        public static bool ApplicationCategorizeByManufacturer
        {
            get { try { return Boolean.Parse(ReadValue("Package", "ApplicationCategorizeByManufacturer")); } catch { return false; } }
            set { WriteValue("Package", "ApplicationCategorizeByManufacturer", value.ToString()); }
        }

        public static bool ApplicationNamingIncludeManufacturer
        {
            get { try { return Boolean.Parse(ReadValue("Package", "ApplicationNamingIncludeManufacturer")); } catch { return false; } }
            set { WriteValue("Package", "ApplicationNamingIncludeManufacturer", value.ToString()); }
        }

        public static bool ApplicationNamingIncludeVersion
        {
            get { try { return Boolean.Parse(ReadValue("Package", "ApplicationNamingIncludeVersion")); } catch { return false; } }
            set { WriteValue("Package", "ApplicationNamingIncludeVersion", value.ToString()); }
        }

        public static bool ApplicationNamingIncludeLanguage
        {
            get { try { return Boolean.Parse(ReadValue("Package", "ApplicationNamingIncludeLanguage")); } catch { return false; } }
            set { WriteValue("Package", "ApplicationNamingIncludeLanguage", value.ToString()); }
        }

        public static uint PackageFlags
        {
            // uint.Parse throws for empty, negative, non-numeric or too-large text, such as '-1'
            // or '4294967296'. The catch turns every such case into 0, which can't be told apart
            // from a stored '0'.
            get { try { return uint.Parse(ReadValue("Package", "PackageFlags")); } catch { return 0; } }
            set { WriteValue("Package", "PackageFlags", value.ToString()); }
        }

        public static uint VirtualPackageFlags
        {
            get { try { return uint.Parse(ReadValue("Package", "VirtualFlags")); } catch { return 0; } }
            set { WriteValue("Package", "VirtualFlags", value.ToString()); }
        }

        public static bool PackageImportGUID
        {
            get { try { return Boolean.Parse(ReadValue("Package", "ImportGUID")); } catch { return false; } }
            set { WriteValue("Package", "ImportGUID", value.ToString()); }
        }

        public static bool PackageUseCommonPackageShare
        {
            get { try { return Boolean.Parse(ReadValue("Package", "UseCommonPackageShare")); } catch { return false; } }
            set { WriteValue("Package", "UseCommonPackageShare", value.ToString()); }
        }

        public static string LimitingDeviceCollectionName
        {
            get
            {
                string val = ReadValue("Package", "LimitingDeviceCollectionName");
                return (val != string.Empty ? val : "All Systems");
            }
            set { WriteValue("Package", "LimitingDeviceCollectionName", value); }
        }

        public static string LimitingUserCollectionName
        {
            get
            {
                string val = ReadValue("Package", "LimitingUserCollectionName");
                return (val != string.Empty ? val : "All Users and User Groups");
            }
            set { WriteValue("Package", "LimitingUserCollectionName", value); }
        }

        public static string LimitingDeviceCollectionID
        {
            get
            {
                string val = ReadValue("Package", "LimitingDeviceCollectionID");
                // Falls back to a fixed collection ID when empty. It is stored separately from
                // LimitingDeviceCollectionName, so setting one of the pair never changes the
                // other.
                return (val != string.Empty ? val : "SMS00001");
            }
            set { WriteValue("Package", "LimitingDeviceCollectionID", value); }
        }

        public static string LimitingUserCollectionID
        {
            get
            {
                string val = ReadValue("Package", "LimitingUserCollectionID");
                return (val != string.Empty ? val : "SMS00004");
            }
            set { WriteValue("Package", "LimitingUserCollectionID", value); }
        }


        #region Programs

        public static string InstallProgramName
        {
            get { return ReadValue("Program", "InstallProgramName"); }
            set { WriteValue("Program", "InstallProgramName", value); }
        }
        public static string InstallNowProgramName
        {
            get
            {
                string out_value = ReadValue("Program", "InstallNowProgramName");
                // Unlike InstallProgramName, which returns an empty string when unset, this one
                // substitutes 'InstallNow' for an empty entry on every read.
                if (out_value == String.Empty) out_value = "InstallNow";
                return out_value;
            }
            set { WriteValue("Program", "InstallNowProgramName", value); }
        }


        public static string InstallCommandLine
        {
            get { return ReadValue("Program", "InstallCommandLine"); }
            set { WriteValue("Program", "InstallCommandLine", value); }
        }
        public static uint InstallProgramFlags
        {
            get { try { return uint.Parse(ReadValue("Program", "InstallProgramFlags")); } catch { return 0; } }
            set { WriteValue("Program", "InstallProgramFlags", value.ToString()); }
        }

        public static string ReinstallProgramName
        {
            get { return ReadValue("Program", "ReinstallProgramName"); }
            set { WriteValue("Program", "ReinstallProgramName", value); }
        }
        public static string ReinstallCommandLine
        {
            get { return ReadValue("Program", "ReinstallCommandLine"); }
            set { WriteValue("Program", "ReinstallCommandLine", value); }
        }
        public static uint ReinstallProgramFlags
        {
            get { try { return uint.Parse(ReadValue("Program", "ReinstallProgramFlags")); } catch { return 0; } }
            set { WriteValue("Program", "ReinstallProgramFlags", value.ToString()); }
        }

        public static string UninstallProgramName
        {
            get { return ReadValue("Program", "UninstallProgramName"); }
            set { WriteValue("Program", "UninstallProgramName", value); }
        }
        public static string UninstallCommandLine
        {
            get { return ReadValue("Program", "UninstallCommandLine"); }
            set { WriteValue("Program", "UninstallCommandLine", value); }
        }
        public static uint UninstallProgramFlags
        {
            get { try { return uint.Parse(ReadValue("Program", "UninstallProgramFlags")); } catch { return 0; } }
            set { WriteValue("Program", "UninstallProgramFlags", value.ToString()); }
        }

        public static string RepairProgramName
        {
            get { return ReadValue("Program", "RepairProgramName"); }
            set { WriteValue("Program", "RepairProgramName", value); }
        }
        public static string RepairCommandLine
        {
            get { return ReadValue("Program", "RepairCommandLine"); }
            set { WriteValue("Program", "RepairCommandLine", value); }
        }
        public static uint RepairProgramFlags
        {
            get { try { return uint.Parse(ReadValue("Program", "RepairProgramFlags")); } catch { return 0; } }
            set { WriteValue("Program", "RepairProgramFlags", value.ToString()); }
        }

        public static string PatchProgramName
        {
            get { return ReadValue("Program", "PatchProgramName"); }
            set { WriteValue("Program", "PatchProgramName", value); }
        }
        public static string PatchCommandLine
        {
            get { return ReadValue("Program", "PatchCommandLine"); }
            set { WriteValue("Program", "PatchCommandLine", value); }
        }
        public static uint PatchProgramFlags
        {
            get { try { return uint.Parse(ReadValue("Program", "PatchProgramFlags")); } catch { return 0; } }
            set { WriteValue("Program", "PatchProgramFlags", value.ToString()); }
        }

        public static string CustomCommandLine
        {
            get { return ReadValue("Program", "CustomCommandLine"); }
            set { WriteValue("Program", "CustomCommandLine", value); }
        }
        public static uint CustomProgramFlags
        {
            get { try { return uint.Parse(ReadValue("Program", "CustomProgramFlags")); } catch { return 0; } }
            set { WriteValue("Program", "CustomProgramFlags", value.ToString()); }
        }

        public static uint VirtualProgramFlags
        {
            get { try { return uint.Parse(ReadValue("Program", "VirtualProgramFlags")); } catch { return 0; } }
            set { WriteValue("Program", "VirtualProgramFlags", value.ToString()); }
        }

        #endregion

        #region Advertissements

        public static string AdvertisementRootFolder
        {
            get { return ReadValue("Advertisement", "RootFolder"); }
            set { WriteValue("Advertisement", "RootFolder", value); }
        }

        public static uint AdvertisementFlags
        {
            get { try { return uint.Parse(ReadValue("Advertisement", "AdvertisementFlags")); } catch { return 0; } }
            set { WriteValue("Advertisement", "AdvertisementFlags", value.ToString()); }
        }

        public static uint AdvertisementRemoteClientFlags
        {
            // Here the catch returns 72 rather than 0, so a missing or unparsable entry yields 72.
            // Explicitly storing 0 writes '0', which parses and comes back as 0.
            get { try { return uint.Parse(ReadValue("Advertisement", "RemoteClientFlags")); } catch { return 72; } }
            set { WriteValue("Advertisement", "RemoteClientFlags", value.ToString()); }
        }

        public static uint VirtualAdvertisementFlags
        {
            get { try { return uint.Parse(ReadValue("Advertisement", "VirtualAdvertisementFlags")); } catch { return 0; } }
            set { WriteValue("Advertisement", "VirtualAdvertisementFlags", value.ToString()); }
        }

        public static bool AdvertisementMandatoryAssignment
        {
            get { try { return Boolean.Parse(ReadValue("Advertisement", "MandatoryAssignment")); } catch { return false; } }
            set { WriteValue("Advertisement", "MandatoryAssignment", value.ToString()); }
        }

        #endregion

        #region Task Sequence

        public static string TaskSequenceDefaultManufacturer
        {
            get { return ReadValue("TaskSequence", "DefaultManufacturer"); }
            set { WriteValue("TaskSequence", "DefaultManufacturer", value); }
        }

        public static string TaskSequencePrefix
        {
            get { return ReadValue("TaskSequence", "TaskSequencePrefix"); }
            set { WriteValue("TaskSequence", "TaskSequencePrefix", value); }
        }

        public static uint TSProgramFlags
        {
            get { try { return uint.Parse(ReadValue("TaskSequence", "ProgramFlags")); } catch { return 0; } }
            set { WriteValue("TaskSequence", "ProgramFlags", value.ToString()); }
        }

        public static uint TSAdvertisementFlags
        {
            get { try { return uint.Parse(ReadValue("TaskSequence", "AdvertisementFlags")); } catch { return 0; } }
            set { WriteValue("TaskSequence", "AdvertisementFlags", value.ToString()); }
        }

        public static uint TSAdvertisementRemoteClientFlags
        {
            // As with AdvertisementRemoteClientFlags, the catch supplies a non-zero value, here
            // 4384, for missing or unparsable text, while a stored '0' reads back as 0.
            get { try { return uint.Parse(ReadValue("TaskSequence", "RemoteClientFlags")); } catch { return 4384; } }
            set { WriteValue("TaskSequence", "RemoteClientFlags", value.ToString()); }
        }

        public static int TSRootFolderID
        {
            get
            {
                int tmpint = 0;
                // From here on the task-sequence folder and naming settings live in the Package
                // section under TS-prefixed names, not in the TaskSequence section.
                int.TryParse(ReadValue("Package", "TSRootFolderID"), out tmpint);
                return tmpint;
            }
            set { WriteValue("Package", "TSRootFolderID", value.ToString()); }
        }

        public static string TSRootFolder
        {
            get
            {
                string val = ReadValue("Package", "TSRootFolder");
                return (val != string.Empty ? val : "Operating Systems/Task Sequences");
            }
            set { WriteValue("Package", "TSRootFolder", value); }
        }

        public static bool TSCategorizeByManufacturer
        {
            get { try { return Boolean.Parse(ReadValue("Package", "TSCategorizeByManufacturer")); } catch { return false; } }
            set { WriteValue("Package", "TSCategorizeByManufacturer", value.ToString()); }
        }

        public static bool TSNamingIncludeManufacturer
        {
            get { try { return Boolean.Parse(ReadValue("Package", "TSNamingIncludeManufacturer")); } catch { return false; } }
            set { WriteValue("Package", "TSNamingIncludeManufacturer", value.ToString()); }
        }

        public static bool TSNamingIncludeVersion
        {
            get { try { return Boolean.Parse(ReadValue("Package", "TSNamingIncludeVersion")); } catch { return false; } }
            set { WriteValue("Package", "TSNamingIncludeVersion", value.ToString()); }
        }

        public static bool TSNamingIncludeLanguage
        {
            get { try { return Boolean.Parse(ReadValue("Package", "TSNamingIncludeLanguage")); } catch { return false; } }
            set { WriteValue("Package", "TSNamingIncludeLanguage", value.ToString()); }
        }

        #endregion

        #region Folders


        /// <summary>
        /// A comma-separated list exposed as a Value/Text table; see CreateList for its limit on
        /// duplicates.
        /// </summary>
        public static DataTable Platforms
        {
            get { return CreateList("Folders", "Platforms"); }
            // The setter stores the table's Value column joined by commas through CreateString. An
            // empty or null table becomes an empty string, which CreateList reads back as an empty
            // table.
            set { WriteValue("Folders", "Platforms", CreateString(value)); }
        }

        public static DataTable Bits
        {
            get { return CreateList("Folders", "Bits"); }
            set { WriteValue("Folders", "Bits", CreateString(value)); }
        }

        public static DataTable LanguageAndCountry
        {
            get { return CreateList("Folders", "LanguageAndCountry"); }
            set { WriteValue("Folders", "LanguageAndCountry", CreateString(value)); }
        }

        public static string DefaultPlatform
        {
            get { return ReadValue("Folders", "DefaultPlatform"); }
            set { WriteValue("Folders", "DefaultPlatform", value); }
        }


        public static string DefaultBit
        {
            get { return ReadValue("Folders", "DefaultBit"); }
            set { WriteValue("Folders", "DefaultBit", value); }
        }

        public static string DefaultLanguage
        {
            get { return ReadValue("Folders", "DefaultLanguage"); }
            set { WriteValue("Folders", "DefaultLanguage", value); }
        }

        public static string PackageSourceFolder
        {
            get
            {
                string out_value = ReadValue("Software", "PackageSourceFolder");
                // Only an exactly empty entry yields 'Windows'; stored white space is returned
                // unchanged.
                if (out_value == "")
                    out_value = "Windows";
                return out_value;
            }
            set { WriteValue("Software", "PackageSourceFolder", value); }
        }

        public static List<string> AlternativePackageSourceFolders
        {
            get
            {
                string out_value = ReadValue("Software", "AlternativePackageSourceFolders");
                if (out_value == "")
                    out_value = "Pkg";
                // The text is split on commas only, with no trimming and no removal of repeats, so
                // 'Pkg, Src' gives 'Pkg' and ' Src'. An empty store gives ['Pkg']. Storing an
                // empty list writes '', which also reads back as ['Pkg'].
                return out_value.Split(',').ToList<string>();
            }
            set { WriteValue("Software", "AlternativePackageSourceFolders", String.Join(",", value.ToArray())); }
        }

        public static string PackageSettingsFilename
        {
            get
            {
                string out_value = ReadValue("Software", "PackageSettingsFilename");
                if (out_value == "")
                    out_value = "Package.xml";
                return out_value;
            }
            set { WriteValue("Software", "PackageSettingsFilename", value); }
        }

        public static List<int> DefaultImportCategories
        {
            get
            {
                // Parsed by GetList: either ',' or ';' separates items, non-numeric parts are
                // dropped, and an empty store gives an empty list.
                return GetList("Software", "DefaultImportCategories");
            }
            set { SetList("Software", "DefaultImportCategories", value); }
        }

        public static List<int> DefaultImportOSTypes
        {
            get
            {
                return GetList("Software", "DefaultImportOSTypes");
            }
            set { SetList("Software", "DefaultImportOSTypes", value); }
        }
        #endregion

        #region Package Shares

        public static DataTable PackageShares
        {
            // Unlike the scalar settings, this table is always read from and written to the XML
            // file by LoadDT and SaveDT, even when GlobalSettings.UseDatabaseConfiguration is
            // true. Each row is one PackageShare element, with one attribute per column.
            get { return LoadDT("PackageShares", "PackageShare"); }
            set { SaveDT("PackageShares", "PackageShare", value); }
        }

        public static string DefaultImportPackageShare
        {
            get { return ReadValue("PackageShares", "DefaultImportPackageShare"); }
            set { WriteValue("PackageShares", "DefaultImportPackageShare", value); }
        }

        public static string DefaultCreatePackageShare
        {
            get { return ReadValue("PackageShares", "DefaultCreatePackageShare"); }
            set { WriteValue("PackageShares", "DefaultCreatePackageShare", value); }
        }
        #endregion

        #region Security

        public static string SystemAdministratorGroup
        {
            get { return ReadValue("Security", "SystemAdministratorGroup"); }
            set { WriteValue("Security", "SystemAdministratorGroup", value); }
        }

        /// <summary>
        /// Because the Obsolete attribute's second argument is true, any code that reads or writes
        /// this property fails to compile. An entry already in the store stays untouched.
        /// </summary>
        [Obsolete("Is controlled by Deployment Scopes", true)]
        public static string ServerOperatorGroup
        {
            get { return ReadValue("Security", "ServerOperatorGroup"); }
            set { WriteValue("Security", "ServerOperatorGroup", value); }
        }

        public static string ManualSoftwareCreatorGroup
        {
            get { return ReadValue("Security", "ManualSoftwareCreatorGroup"); }
            set { WriteValue("Security", "ManualSoftwareCreatorGroup", value); }
        }
        #endregion

        #region SoftwareOrder

        public static string SoftwareOrderCurrency
        {
            get { return ReadValue("SoftwareOrder", "Currency"); }
            set { WriteValue("SoftwareOrder", "Currency", value); }
        }
        public static bool SoftwareOrderCurrencyIsPrefixed
        {
            get { try { return Boolean.Parse(ReadValue("SoftwareOrder", "CurrencyIsPrefixed")); } catch { return false; } }
            set { WriteValue("SoftwareOrder", "CurrencyIsPrefixed", value.ToString()); }
        }
        public static string SoftwareOrderAdminEmail
        {
            get { return ReadValue("SoftwareOrder", "AdminEmail"); }
            set { WriteValue("SoftwareOrder", "AdminEmail", value); }
        }
        public static string SoftwareOrderSystemEmail
        {
            get { return ReadValue("SoftwareOrder", "SystemEmail"); }
            set { WriteValue("SoftwareOrder", "SystemEmail", value); }
        }

        public static int MachinePolicyTrigDelay
        {
            get
            {
                int tmpint = 0;
                string val = ReadValue("SoftwareOrder", "MachinePolicyTrigDelay");
                // An empty or unparsable entry gives 0. For example, '30' gives 30 and '30s' gives
                // 0.
                if (val != string.Empty) int.TryParse(val, out tmpint);
                return tmpint;
            }
            set { WriteValue("SoftwareOrder", "MachinePolicyTrigDelay", value.ToString()); }
        }


        public static List<int> SoftwareOrderCategories
        {
            get { return GetList("SoftwareOrder", "Categories"); }
            set { SetList("SoftwareOrder", "Categories", value); }
        }
        public static bool SoftwareOrderUseMail
        {
            get { try { return Boolean.Parse(ReadValue("SoftwareOrder", "UseMail")); } catch { return false; } }
            set { WriteValue("SoftwareOrder", "UseMail", value.ToString()); }
        }
        public static string SoftwareOrderRequestMailSubject
        {
            get { return ReadValue("SoftwareOrder", "RequestMailSubject"); }
            set { WriteValue("SoftwareOrder", "RequestMailSubject", value); }
        }
        public static string SoftwareOrderStatusMailSubject
        {
            get { return ReadValue("SoftwareOrder", "StatusMailSubject"); }
            set { WriteValue("SoftwareOrder", "StatusMailSubject", value); }
        }
        public static string SoftwareOrderRequestMailUrl
        {
            get { return ReadValue("SoftwareOrder", "RequestMailUrl"); }
            set { WriteValue("SoftwareOrder", "RequestMailUrl", value); }
        }
        public static string SoftwareOrderStatusMailUrl
        {
            get { return ReadValue("SoftwareOrder", "StatusMailUrl"); }
            set { WriteValue("SoftwareOrder", "StatusMailUrl", value); }
        }

        #endregion

        #region Commence 
        public static string NamingMethod
        {
            get { return ReadValue("Commence", "NamingMethod"); }
            set { WriteValue("Commence", "NamingMethod", value); }
        }


        public static string NamingPrefix
        {
            get { return ReadValue("Commence", "NamingPrefix"); }
            set { WriteValue("Commence", "NamingPrefix", value); }
        }
        #endregion

        #region Change Platform

        public static string PlatformEndPoint
        {
            get { return ReadValue("Platform", "PlatformEndPoint"); }
            set { WriteValue("Platform", "PlatformEndPoint", value); }
        }

        #endregion

        #region Service
        public static bool AutoFillMDTBIOSGUID
        {
            get
            {
                bool out_value = false;
                bool.TryParse(ReadValue("Service", "AutoFillMDTBIOSGUID"), out out_value);
                return out_value;
            }
            set { WriteValue("Service", "AutoFillMDTBIOSGUID", value.ToString()); }
        }

        public static bool ClearMDTMACOnBIOSMerge
        {
            get
            {
                bool out_value = false;
                bool.TryParse(ReadValue("Service", "ClearMDTMACOnBIOSMerge"), out out_value);
                return out_value;
            }
            set { WriteValue("Service", "ClearMDTMACOnBIOSMerge", value.ToString()); }
        }
        #endregion

        #region Performance Test
        /// <summary>
        /// The performance-test values have no setters in this class, and each gives false or 0
        /// when its entry is missing or unparsable.
        /// </summary>
        public static bool PerfTest
        {
            get
            {
                bool outValue = false;
                bool.TryParse(ReadValue("PerfTest", "Enabled"), out outValue);
                return outValue;
            }
        }
        public static int PerfTest_Computers
        {
            get
            {
                int outValue = 0;
                int.TryParse(ReadValue("PerfTest", "Computers"), out outValue);
                return outValue;
            }
        }
        public static int PerfTest_Users
        {
            get
            {
                int outValue = 0;
                int.TryParse(ReadValue("PerfTest", "Users"), out outValue);
                return outValue;
            }
        }
        public static int PerfTest_Packages
        {
            get
            {
                int outValue = 0;
                int.TryParse(ReadValue("PerfTest", "Packages"), out outValue);
                return outValue;
            }
        }
        public static int PerfTest_Applications
        {
            get
            {
                int outValue = 0;
                int.TryParse(ReadValue("PerfTest", "Applications"), out outValue);
                return outValue;
            }
        }
        public static int PerfTest_TaskSequences
        {
            get
            {
                int outValue = 0;
                int.TryParse(ReadValue("PerfTest", "TaskSequences"), out outValue);
                return outValue;
            }
        }
        #endregion
        #endregion

        #region Supporting Methods

        /// <summary>
        /// Set by the static field initializer through SetConfigPath, which also assigns this field
        /// itself. A later SetConfigPath(file) call redirects every XML read and write. It does not
        /// clear GlobalSettings.SettingsXml, which ReadValue prefers while that text is non-empty.
        /// </summary>
        private static string _settingsFile = SetConfigPath();
        private static int readcounter = 0;

        /// <summary>
        /// Returns the text stored under Category/Variable, never null when it returns normally. A
        /// missing section, key or row, and in database mode any failing query, all come back as an
        /// empty string, which each property turns into its own default. The storage choice is read
        /// on every call, so changing GlobalSettings.UseDatabaseConfiguration redirects the next
        /// read without any reload.
        /// </summary>
        private static String ReadValue(string parentNodeName, string childNodeName)
        {
            String result = String.Empty;
            readcounter++;

            if( GlobalSettings.UseDatabaseConfiguration == true )
            {
                try
                {
                    // A new SQLHelper and query builder are created per read against
                    // GlobalSettings.ConnectionString. The query filters on Category and Variable
                    // and selects the Value column of the matching row.
                    SQLHelper _dirDB = new SQLHelper(GlobalSettings.ConnectionString);
                    string qTable = "Configuration";
                    SelectQueryBuilder qry = new SelectQueryBuilder();
                    qry.SelectFromTable(String.Format("[{0}]", qTable));
                    qry.AddWhere("Category", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, parentNodeName);
                    qry.AddWhere("Variable", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, childNodeName);
                    qry.SelectColumn("Value");
                    result = _dirDB.ExecuteScalar<string>(qry.BuildQuery());
                    // A null or empty Value counts as unset. It triggers a second query from the
                    // same builder after SelectColumn("DefaultValue") is called on it. With no row
                    // at all, both queries come back empty and the result ends as an empty string.
                    if( result == null || result == string.Empty )
                    {
                        // Try default
                        qry.SelectColumn("DefaultValue");
                        result = _dirDB.ExecuteScalar<string>(qry.BuildQuery());
                    }
                    if (result == null)
                        result = string.Empty;
                }
                catch (Exception)
                {
                    // Every failure here is swallowed: an unreachable server, a missing table or a
                    // bad connection string. Callers therefore receive the same empty string as
                    // for an unset value and fall back to their defaults.
                    result = String.Empty;
                }
            }
            else
            {
                XmlDocument xmldoc = null;
                string Xml = string.Empty;

                // The cached text is preferred over the file whenever it is non-empty. Each read
                // reparses that string with LoadXml rather than keeping a parsed document.
                if (!string.IsNullOrEmpty(GlobalSettings.SettingsXml))
                    Xml = GlobalSettings.SettingsXml;

                if (Xml != string.Empty)
                {
                    xmldoc = new XmlDocument();
                    xmldoc.LoadXml(Xml);
                }
                else
                {
                    // The file is loaded only when the cache is empty, and its text is stored for
                    // later reads. File or parse errors on these lines are outside the try below
                    // and reach the caller.
                    xmldoc = ConfigXMLDoc();
                    GlobalSettings.SettingsXml = xmldoc.InnerXml;
                }

                try
                {
                    XmlElement root = xmldoc.DocumentElement;
                    // The element indexers return the first child with that name, or null. Reading
                    // through a null throws, and the catch turns a missing section or key into an
                    // empty string. An element that exists but is empty also gives ''.
                    XmlElement parentNode = root[parentNodeName];
                    XmlElement childNode = parentNode[childNodeName];

                    result = childNode.InnerText;
                }
                catch
                {
                    result = "";
                }
            }

            return result;
        }

        /// <summary>
        /// Stores one Category/Variable value in the store chosen by
        /// GlobalSettings.UseDatabaseConfiguration, creating the entry when it is missing. Unlike
        /// ReadValue, this method lets failures reach the caller.
        /// </summary>
        private static void WriteValue(string parentNodeName, string childNodeName, string value)
        {
            if (GlobalSettings.UseDatabaseConfiguration == true)
            {
                try
                {
                    SQLHelper _dirDB = new SQLHelper(GlobalSettings.ConnectionString);
                    string qTable = "Configuration";
                    SelectQueryBuilder qry = new SelectQueryBuilder();
                    qry.SelectFromTable(String.Format("[{0}]", qTable));
                    qry.AddWhere("Category", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, parentNodeName);
                    qry.AddWhere("Variable", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, childNodeName);
                    qry.SelectColumn("Value");
                    // The existence check reads the SELECT's first value: no row gives null, while
                    // an existing row gives its Value, or DBNull when that is NULL.
                    object x = _dirDB.ExecuteScalar<object>(qry.BuildQuery());
                    // Any non-null result, DBNull included, counts as an existing row, and only
                    // its Value column is updated. DefaultValue is left as it is.
                    if (x != null)
                    {
                        UpdateQueryBuilder uqry = new UpdateQueryBuilder();
                        uqry.Table = qTable;
                        uqry.AddWhere("Category", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, parentNodeName);
                        uqry.AddWhere("Variable", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, childNodeName);

                        uqry.SetField("Value", value);
                        _dirDB.ExecuteNonQuery(uqry.BuildQuery());
                    }
                    else
                    {
                        // A new row receives only Category, Variable and Value; this path sets no
                        // DefaultValue.
                        InsertQueryBuilder iqry = new InsertQueryBuilder();
                        iqry.Table = qTable;
                        iqry.SetField("Category", parentNodeName);
                        iqry.SetField("Variable", childNodeName);
                        iqry.SetField("Value", value);

                        _dirDB.ExecuteNonQuery(iqry.BuildQuery());
                    }
                }
                catch (Exception)
                {
                    // Database errors are rethrown unchanged, unlike read errors, which ReadValue
                    // swallows.
                    throw;
                }
            }
            else
            {
                // The XML path loads the file itself rather than the cached text, so each write
                // starts from what is on disk, and the whole document is saved on every call.
                XmlDocument xmldoc = ConfigXMLDoc();
                try
                {
                    XmlElement root = xmldoc.DocumentElement;
                    XmlElement parentNode;
                    string NodeValue;
                    try
                    {
                        // Reading InnerText here is only a probe. When the section is missing the
                        // indexer gives null, the read throws, and the catch creates the section
                        // as the root's last child. The child lookup below uses the same probe.
                        parentNode = root[parentNodeName];
                        NodeValue = parentNode.InnerText;
                    }
                    catch
                    {
                        parentNode = xmldoc.CreateElement(parentNodeName);
                        root.InsertAfter(parentNode, root.LastChild);
                    }

                    XmlElement childNode;
                    try
                    {
                        childNode = parentNode[childNodeName];
                        NodeValue = childNode.InnerText;
                    }
                    catch
                    {
                        childNode = xmldoc.CreateElement(childNodeName);
                        parentNode.InsertAfter(childNode, parentNode.LastChild);
                    }
                    childNode.InnerText = value;

                    // The save happens before the cache refresh. If saving fails, the cached text
                    // stays as it was and the error leaves through the catch below.
                    xmldoc.Save(_settingsFile);
                    GlobalSettings.SettingsXml = xmldoc.OuterXml;
                }
                catch (Exception Exp)
                {
                    // Errors are rethrown as a plain Exception carrying only the message. The
                    // original type, such as UnauthorizedAccessException from Save, and its stack
                    // trace do not reach the caller.
                    throw new Exception(Exp.Message);
                }
            }
        }

        /// <summary>
        /// Builds a table with Value and Text columns from a comma-separated setting; both columns
        /// hold the trimmed item. Value is the primary key, and DataTable compares keys
        /// case-insensitively by default. A repeat such as 'x86, X86' therefore makes Rows.Add
        /// throw a ConstraintException, and the catch returns null instead of a table.
        /// </summary>
        private static DataTable CreateList(string parentNodeName, string childNodeName)
        {
            try
            {
                DataColumn[] pk = new DataColumn[1];
                DataColumn column = new DataColumn();
                column.ColumnName = "Value";
                column.DataType = typeof(string);
                pk[0] = column;

                DataTable Data = new DataTable();
                Data.Columns.Add(column);
                Data.Columns.Add("Text", typeof(string));
                Data.PrimaryKey = pk;

                string ConfStr = ReadValue(parentNodeName, childNodeName);
                // An empty string produces an empty table.
                if (ConfStr != "")
                {
                    string[] Items = ConfStr.Split(",".ToCharArray());
                    foreach (string item in Items)
                    {
                        DataRow dr = Data.NewRow();
                        dr["Text"] = item.Trim();
                        dr["Value"] = item.Trim();
                        Data.Rows.Add(dr);
                    }
                }
                // Setting Sort orders only the DefaultView, not the Rows collection. Code bound to
                // the table's default view sees Text order, while a loop over Rows, as in
                // CreateString, keeps the stored order.
                DataView dv = Data.DefaultView;
                dv.Sort = "Text Asc";

                return Data;
            }
            catch { return null; }
        }

        /// <summary>
        /// Joins the Value column by appending a comma after each row and then cutting the last
        /// character. Rows 'x86' and 'x64' build 'x86,x64,' and return 'x86,x64'. With no rows,
        /// Substring(0, -1) throws and the catch returns '', as it also does for a null table.
        /// </summary>
        private static string CreateString(DataTable Data)
        {
            try
            {
                string outString = "";

                foreach (DataRow dr in Data.Rows)
                {
                    outString += dr["Value"].ToString() + ",";
                }

                return outString.Substring(0, (outString.Length - 1));
            }
            catch { return ""; }
        }

        /// <summary>
        /// Splits the text on both ',' and ';' and keeps each distinct piece once, in first-seen
        /// order. Comparison is exact: case-sensitive and untrimmed. For example, 'a;b,a' gives [a,
        /// b], 'a, b' gives ['a', ' b'], and an empty store gives a one-item list holding ''.
        /// </summary>
        private static List<string> GetStringList(string parentNodeName, string childNodeName)
        {
            List<string> list = new List<string>();
            char[] marks = new char[] { ',', ';' };
            string[] stringArray = ReadValue(parentNodeName, childNodeName).Split(marks);
            foreach (string s in stringArray)
            {
                if (!list.Contains(s))
                    list.Add(s);
            }

            return list;
        }
        /// <summary>
        /// Always joins with ';', whichever separator was read, so a value stored as 'a,b' becomes
        /// 'a;b' after a read-modify-write. The separator is added only once joined is non-empty,
        /// so leading empty items disappear: ['', 'x'] is written as 'x'.
        /// </summary>
        private static void SetStringList(string parentNodeName, string childNodeName, List<string> list)
        {
            string joined = "";
            foreach (string s in list)
            {

                if (joined != "")
                {
                    joined = joined + ";";
                }
                joined = joined + s.ToString();
            }
            WriteValue(parentNodeName, childNodeName, joined);
        }
        /// <summary>
        /// Splits on ',' or ';' and keeps only the pieces int.TryParse accepts; it allows
        /// surrounding white space and a sign. For example, '3; 5,x,,-2' gives [3, 5, -2]. Repeated
        /// numbers are kept, and an empty store gives an empty list.
        /// </summary>
        private static List<int> GetList(string parentNodeName, string childNodeName)
        {

            List<int> list = new List<int>();
            char[] marks = new char[] { ',', ';' };
            string[] stringArray = ReadValue(parentNodeName, childNodeName).Split(marks);
            foreach (string s in stringArray)
            {
                int newInt = 0;
                if (int.TryParse(s, out newInt))
                {
                    list.Add(newInt);
                }

            }

            return list;
        }
        /// <summary>
        /// Joins the numbers with ';'. An empty list writes '', which GetList reads back as an
        /// empty list.
        /// </summary>
        private static void SetList(string parentNodeName, string childNodeName, List<int> list)
        {
            string joined = "";
            foreach (int i in list)
            {

                if (joined != "")
                {
                    joined = joined + ";";
                }
                joined = joined + i.ToString();
            }
            WriteValue(parentNodeName, childNodeName, joined);
        }


        /// <summary>
        /// Turns each matching element into a row, adding a string column for each new attribute
        /// name as it is met. Rows added before a column existed, and rows lacking that attribute,
        /// hold DBNull in that column. This reads the XML file directly, bypassing the cached text.
        /// </summary>
        private static DataTable LoadDT(string parentNodeName, string childNodeName)
        {
            XmlDocument xmldoc = ConfigXMLDoc();
            try
            {
                DataTable data = new DataTable();

                XmlElement root = xmldoc.DocumentElement;
                XmlNodeList nodelist = root.GetElementsByTagName(parentNodeName);
                // The missing section is created only in this in-memory document, which is never
                // saved, so a read doesn't change the file. It lets the lookup below find an empty
                // section and return an empty table.
                if (nodelist.Count == 0)
                {
                    XmlElement parentNode = xmldoc.CreateElement(parentNodeName);
                    root.AppendChild(parentNode);
                }

                XmlElement parentNodeVar = root[parentNodeName];
                // GetElementsByTagName matches elements at any depth under the section, not only
                // direct children. Any error inside this try returns null rather than a table.
                nodelist = parentNodeVar.GetElementsByTagName(childNodeName);
                for (int i = 0; i < nodelist.Count; i++)
                {
                    XmlAttributeCollection xac = nodelist.Item(i).Attributes;

                    foreach (XmlAttribute n in xac)
                    {
                        if (!data.Columns.Contains(n.Name))
                            data.Columns.Add(n.Name);
                    }

                    DataRow dr = data.NewRow();
                    foreach (XmlAttribute n in xac)
                    {
                        dr[n.Name] = n.Value;
                    }
                    data.Rows.Add(dr);
                }
                return data;
            }
            catch { return null; }
        }


        /// <summary>
        /// Removes the first element with this name found anywhere in the XML file, then saves.
        /// When nothing matches, the list indexer gives null, the resulting error inside the try is
        /// swallowed, and nothing is saved. GlobalSettings.SettingsXml is not refreshed here.
        /// </summary>
        public static void DeleteNode(string NodeName)
        {
            XmlDocument xmldoc = ConfigXMLDoc();

            XmlElement root = xmldoc.DocumentElement;
            XmlNode parent = root.GetElementsByTagName(NodeName)[0];
            try
            {
                parent.ParentNode.RemoveChild(parent);
                xmldoc.Save(_settingsFile);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Replaces every element named childNodeName under the section with one element per
        /// DataRow, writing each column as an attribute, then saves the file.
        /// </summary>
        private static void SaveDT(string parentNodeName, string childNodeName, DataTable data)
        {
            XmlDocument xmldoc = ConfigXMLDoc();
            XmlElement root = xmldoc.DocumentElement;

            XmlNodeList nodelist = root.GetElementsByTagName(parentNodeName);
            if (nodelist.Count == 0)
            {
                XmlElement parentNode = xmldoc.CreateElement(parentNodeName);
                root.AppendChild(parentNode);
            }

            nodelist = root[parentNodeName].GetElementsByTagName(childNodeName);
            if (nodelist.Count > 0)
            {
                // The count is taken once and the first match is removed that many times, because
                // the node list is live and shrinks as elements go. With three matches, Item(0) is
                // removed three times.
                for (int i = root[parentNodeName].GetElementsByTagName(childNodeName).Count, j = 0; j < i; j++)
                    root[parentNodeName].RemoveChild(root[parentNodeName].GetElementsByTagName(childNodeName).Item(0));
            }

            string strVal = "";
            foreach (DataRow dr in data.Rows)
            {
                XmlElement childNode = xmldoc.CreateElement(childNodeName);
                foreach (DataColumn dc in data.Columns)
                {
                    // A cell holding DBNull gives '' through ToString, so empty cells are written
                    // as empty attributes rather than left out.
                    if (dr[dc.ColumnName] != null)
                        strVal = dr[dc.ColumnName].ToString();
                    else
                        strVal = "";
                    childNode.SetAttribute(dc.ColumnName, strVal);
                }
                root[parentNodeName].AppendChild(childNode);
            }
            // The file is saved directly, and GlobalSettings.SettingsXml keeps its earlier text
            // until a WriteValue call in XML mode replaces it.
            xmldoc.Save(_settingsFile);
        }

        /// <summary>
        /// Parses the file at _settingsFile on every call, with no caching. A missing or malformed
        /// file throws to the caller, for example FileNotFoundException or XmlException.
        /// </summary>
        private static XmlDocument ConfigXMLDoc()
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.Load(_settingsFile);
            return xmldoc;
        }

        /// <summary>
        /// Performs the same find-or-create write as WriteValue's XML path, but against the config
        /// file of the hosting service named by HostingService._ServiceName. When no such service
        /// is found, nothing is written. Errors are rethrown carrying only their message, and the
        /// settings cache is left alone.
        /// </summary>
        private static void ConfigXMLDocHostingService(string parentNodeName, string childNodeName, string value)
        {
            try
            {
                XmlDocument xmldoc = new XmlDocument();

                HostingService svc = HostingService.GetFromServicename(HostingService._ServiceName);
                if (svc != null)
                {
                    xmldoc.Load(svc.ConfigLocation);
                    XmlElement root = xmldoc.DocumentElement;
                    XmlElement parentNode;
                    string NodeValue;
                    try
                    {
                        parentNode = root[parentNodeName];
                        NodeValue = parentNode.InnerText;
                    }
                    catch
                    {
                        parentNode = xmldoc.CreateElement(parentNodeName);
                        root.InsertAfter(parentNode, root.LastChild);
                    }

                    XmlElement childNode;
                    try
                    {
                        childNode = parentNode[childNodeName];
                        NodeValue = childNode.InnerText;
                    }
                    catch
                    {
                        childNode = xmldoc.CreateElement(childNodeName);
                        parentNode.InsertAfter(childNode, parentNode.LastChild);
                    }
                    childNode.InnerText = value;

                    xmldoc.Save(svc.ConfigLocation);
                }
            }
            catch (Exception exp)
            {
                throw new Exception(exp.Message);
            }
        }

        public static void Flush()
        {
            Logging.Trace(LogLevel.Debug, "Removing Configuration Data from cache");
        }

        /// <summary>
        /// Copies the XML file into the Configuration table once. Each element under each top-level
        /// section becomes a Category/Variable/Value row, and then General/DataConverted = 'True'
        /// is inserted so later calls stop at the check. The rows are plain INSERTs with no
        /// existence test.
        /// </summary>
        public static void ConvertXmlToTable()
        {
            // The file is loaded before the converted check, so a missing or malformed file throws
            // even when the conversion has already run.
            XmlDocument xmldoc = ConfigXMLDoc();
            #region Import to database
            // Convert old data to database tables
            try
            {
                #region CheckIfConverted
                SQLHelper _dirDB = new SQLHelper(GlobalSettings.ConnectionString);
                string qTable = "Configuration";
                SelectQueryBuilder qry = new SelectQueryBuilder();
                qry.SelectFromTable(String.Format("[{0}]", qTable));
                qry.AddWhere("Category", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, "General");
                qry.AddWhere("Variable", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, "DataConverted");
                qry.SelectColumn("Value");
                string c = _dirDB.ExecuteScalar<string>(qry.BuildQuery());
                if (c != null)
                {
                    // The marker is compared case-insensitively, so 'True', 'true' or 'TRUE' stop
                    // the copy. Any other value, or no row at all, lets the copy run.
                    if (c.ToLower() == "true")
                        return;
                }
                #endregion CheckIfConverted
                XmlElement root = xmldoc.DocumentElement;
                XmlNodeList parentnodes = root.ChildNodes;

                #region setGeneralSettingValue
                foreach (XmlNode parentnode in parentnodes)
                {
                    string parentname = parentnode.Name;
                    XmlNodeList childNodes = parentnode.ChildNodes;
                    foreach (XmlNode childNode in childNodes)
                    {
                        string childval = childNode.Name + " = " + childNode.InnerText;
                        InsertQueryBuilder iqry = new InsertQueryBuilder();
                        iqry.Table = qTable;
                        iqry.SetField("Category", parentname);
                        iqry.SetField("Variable", childNode.Name);
                        // Only element names and InnerText are copied, and attributes are dropped.
                        // Attribute-only entries, such as the PackageShare elements SaveDT writes,
                        // become rows with an empty Value. InnerText also flattens any nested
                        // elements into one string.
                        iqry.SetField("Value", childNode.InnerText);

                        _dirDB.ExecuteNonQuery(iqry.BuildQuery());
                    }
                }
                // Mark transition done
                InsertQueryBuilder iquery = new InsertQueryBuilder();
                iquery.Table = qTable;
                iquery.SetField("Category", "General");
                iquery.SetField("Variable", "DataConverted");
                iquery.SetField("Value", "True");
                _dirDB.ExecuteNonQuery(iquery.BuildQuery());
                #endregion setGeneralSettingValue
            }
            catch (Exception)
            {
                throw;
            }
            #endregion Import to database
        }
        #endregion Supporting Methods

        #region Configration Wizard
        /// <summary>
        /// With a file argument, this redirects all XML reads and writes to that file. Without one,
        /// it looks for Configuration.xml under the web root, or, when MapPath gives null outside
        /// ASP.NET hosting, under the BaseFolder app setting or else the application base
        /// directory. Either way it assigns _settingsFile and returns it.
        /// </summary>
        public static string SetConfigPath(string file = null)
        {
            if (file != null)
                _settingsFile = file;
            else
            {
                string path = HostingEnvironment.MapPath("~/Configuration.xml");
                if (path == null)
                {
                    // For example, with BaseFolder set to D:\Portal the path becomes
                    // D:\Portal\Configuration.xml; with BaseFolder missing or empty, the AppDomain
                    // base directory is used instead.
                    path = System.IO.Path.Combine(!string.IsNullOrEmpty(ConfigurationManager.AppSettings["BaseFolder"]) ? ConfigurationManager.AppSettings["BaseFolder"] : AppDomain.CurrentDomain.BaseDirectory, "Configuration.xml");
                }
                _settingsFile = path;
                if (_settingsFile == null)
                    throw new FileNotFoundException(string.Format("Cannot find Configuration.xml.  Invalid AppSetting: {0}", System.IO.Path.Combine(ConfigurationManager.AppSettings["BaseFolder"], "Configuration.xml")));
            }
            return _settingsFile;
        }

        /// <summary>
        /// Lists the names of the .sql files in the setup folder under the web root, in name order (dbSeed.sql,
        /// whose root page the other seeds' pages hang under, first) whatever order the file system keeps. This needs
        /// ASP.NET hosting, because otherwise MapPath gives null and DirectoryInfo throws.
        /// </summary>
        public static List<string> GetDatabaseScripts()
        {
            List<string> getDatabaseScripts = new List<string>();
            DirectoryInfo dir = new DirectoryInfo(HostingEnvironment.MapPath("~/_Setup/Database/"));
            foreach (FileInfo file in dir.GetFiles("*.sql"))
            {
                getDatabaseScripts.Add(file.Name);
            }
            // StringComparer.Ordinal compares by character code, so the order is case-sensitive
            // with capitals first, for example 'dbZ.sql' before 'dba.sql', whatever the current
            // culture.
            getDatabaseScripts.Sort(StringComparer.Ordinal);
            return getDatabaseScripts;
        }
        public static System.Data.DataTable GetDatabaseScriptsAlreadyRun()
        {
            // This uses GlobalSettings.DBConnString, not the GlobalSettings.ConnectionString used
            // by the settings queries. The returned table holds the Name and Timestamp columns of
            // DatabaseHistory, which a caller can match against the names from GetDatabaseScripts.
            GarneRel.Core.DAL.SQLHelper dl = new GarneRel.Core.DAL.SQLHelper(Core.GlobalSettings.DBConnString);
            return dl.ExecuteDataTable("SELECT Name,[Timestamp] FROM [dbo].[DatabaseHistory]");
        }
        public static int RunScript(string script)
        {
            DirectoryInfo dir = new DirectoryInfo(HostingEnvironment.MapPath("~/_Setup/Database/"));
            // The script name is passed to GetFiles as a search pattern, so any wildcard in it
            // would match other files. When nothing matches, indexing [0] throws
            // IndexOutOfRangeException.
            FileInfo file = dir.GetFiles(script)[0];
            StreamReader reader = file.OpenText();
            string sql = reader.ReadToEnd();
            reader.Dispose();
            GarneRel.Core.DAL.SQLHelper dl = new GarneRel.Core.DAL.SQLHelper(Core.GlobalSettings.DBConnString);
            // Only the exact, case-sensitive name 'dbTables.sql' runs through
            // ExecuteBatchNonQuery; every other script goes through ExecuteTransaction. The int
            // returned is whatever the chosen helper returns.
            if (script.Equals("dbTables.sql"))
                return dl.ExecuteBatchNonQuery(sql);
            else
                return dl.ExecuteTransaction(sql);
        }

        #endregion

    }
}
