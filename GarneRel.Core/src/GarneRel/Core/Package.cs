/*
 * Creates, changes, deletes and looks up Configuration Manager SMS_Package objects. Each write
 * method opens its own Connection and either creates or fetches an SMS_Package instance through
 * the WQL provider. It then sets properties and calls Put; the create methods follow with Get to
 * read back the server-assigned PackageID, and every method disposes the connection in finally.
 * Public fields on the instance feed CreateVirtualPackage and the optional MIF and address values
 * of the template-based create, so callers set them first. Lookups either run WQL queries or run
 * parameterized SQL against the v_Package view using Settings.ConfigMgr_DBConnString.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using GarneRel.Core.DAL;
using System.Collections.Generic;
using System.Runtime.Caching;

namespace GarneRel.Core
{
    /// <summary>
    /// Holds package settings as public fields plus the operations that push them to the site; an
    /// instance carries no connection state between calls, since each method connects and disposes
    /// on its own.
    /// </summary>
    public class Package
    {
        /// <summary>
        /// Package type values; PackageType below starts as SOFTWARE_PACKAGE and is what both the
        /// template-based create and CreateVirtualPackage write.
        /// </summary>
        public const int SOFTWARE_PACKAGE = 0;
        public const int DRIVER_PACKAGE = 3;
        public const int TASK_SEQUENCE_PACKAGE = 4;
        public const int SOFTGRID_PACKAGE = 7;

        // Source file flags
        public const int STORAGE_NEEDS_SPECIFYING = 0;
        /// <summary>
        /// The template-based CreatePackage always writes STORAGE_DIRECT; the other create methods
        /// take the source flag from the caller or from PkgSourceFlag.
        /// </summary>
        public const int STORAGE_NO_SOURCE = 1;
        public const int STORAGE_DIRECT = 2;
        public const int STORAGE_COMPRESS = 3;
        public const int STORAGE_LOCAL = 4;

        // Share type flags
        public const UInt32 COMMON_DISTRIBUTION_FOLDER = 1; // This is a "normal" share
        /// <summary>
        /// The template-based CreatePackage picks SHARED_DISTRIBUTION_FOLDER only when the template
        /// enables a custom share name, otherwise COMMON_DISTRIBUTION_FOLDER.
        /// </summary>
        public const UInt32 SHARED_DISTRIBUTION_FOLDER = 2; // This is a custom share

        // Program priority flags
        public const UInt32 HIGH = 1;
        public const UInt32 NORMAL = 2;
        public const UInt32 LOW = 3;

        //Properties
        public string Description = null;

        public uint ForcedDisconnectDelay = 5;
        public bool ForcedDisconnectEnabled = false;
        public uint ForcedDisconnectNumRetries = 2;

        public ushort[] ExtendedData;
        public UInt32 ExtendedDataSize;

        public ushort[] Icon;
        public UInt32 IconSize;

        public bool IgnoreAddressSchedule;

        public ushort[] ISVData;
        public UInt32 ISVDataSize;

        public string Language = null;

        public string Manufacturer = null;
        public string MIFFilename = null;
        public string MIFName = null;
        public string MIFPublisher = null;
        public string MIFVersion = null;
        public string Name = null;

        /// <summary>
        /// Read by the template-based CreatePackage and by CreateVirtualPackage; the plain
        /// CreatePackage overloads never set PackageType, so the provider's default applies there.
        /// </summary>
        public uint PackageType = SOFTWARE_PACKAGE;
        public uint PkgFlags = 0;

        /// <summary>
        /// Has no initializer, so CreateVirtualPackage writes 0 (STORAGE_NEEDS_SPECIFYING) unless
        /// the caller assigns it first.
        /// </summary>
        public uint PkgSourceFlag;
        public string PkgSourcePath = null;

        public string PreferredAddressType = null;
        public uint Priority = NORMAL;

        public bool RefreshPkgSourceFlag = false;
        public object[] RefreshSchedule;

        public uint ShareType;
        public string ShareName = null;

        public uint StoredPkgVersion;
        public string StoredPkgPath = null;

        public string Version = null;

        // Package Flags
        public bool DO_NOT_DOWNLOAD = false;
        public bool PERSIST_IN_CACHE = false;
        public bool USE_BINARY_DELTA_REP = false;
        public bool NO_PACKAGE = false;
        public bool USE_SPECIAL_MIF = false;
        public bool DISTRIBUTE_ON_DEMAND = false;

        public Package()
        {
        }

        /// <summary>
        /// Makes a value fit inside a single-quoted WQL literal, and a null becomes an empty
        /// literal. Backslashes are doubled before quotes are escaped; in the other order the
        /// backslash added for a quote would itself be doubled. Example: a'b\c becomes a\'b\\c.
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            if (value == null) { return ""; }
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Builds a new SMS_Package from a template and returns its PackageID, or "" if any step
        /// throws. userIndentity selects the caller's cached schedule tokens. PackageType and the
        /// MIF and address fields come from this instance; everything else comes from the template.
        /// </summary>
        public string CreatePackage(PackageTemplateItem packageProperties, string userIndentity)
        {
            Connection cp = new Connection();
            try
            {
                cp.Connect();

                // CreateInstance only builds the object locally; nothing exists on the site until
                // Put runs.
                IResultObject newPackage = cp.WqlConnection.CreateInstance("SMS_Package");

                newPackage["PackageType"].LongValue = PackageType;
                // Null or empty template strings are skipped, so the provider keeps its own
                // default for that property instead of receiving "".
                if (!String.IsNullOrEmpty(packageProperties.PackageName)) { newPackage["Name"].StringValue = packageProperties.PackageName; }
                if (!String.IsNullOrEmpty(packageProperties.PackageVersion)) { newPackage["Version"].StringValue = packageProperties.PackageVersion; }
                if (!String.IsNullOrEmpty(packageProperties.PackageManufacturer)) { newPackage["Manufacturer"].StringValue = packageProperties.PackageManufacturer; }
                if (!String.IsNullOrEmpty(packageProperties.PackageLanguage)) { newPackage["Language"].StringValue = packageProperties.PackageLanguage; }
                if (!String.IsNullOrEmpty(packageProperties.ProgramDescription)) { newPackage["Description"].StringValue = packageProperties.ProgramDescription; }
                // A template cannot choose another source mode.
                newPackage["PkgSourceFlag"].LongValue = STORAGE_DIRECT;
                if (!String.IsNullOrEmpty(packageProperties.PackageSourceFolder)) { newPackage["PkgSourcePath"].StringValue = packageProperties.PackageSourceFolder; }

                if (packageProperties.PackageUpdateDPOnSchedule)
                {
                    newPackage["RefreshPkgSourceFlag"].BooleanValue = true;

                    List<IResultObject> AllowedScheduleResultObjects = new List<IResultObject>();
                    // The cache entry keyed by "ScheduleTokens" and the user identity maps a
                    // schedule name to a prepared schedule object. If no entry exists,
                    // RefreshSchedule is left unset even though the refresh flag is on.
                    Dictionary<string, IResultObject> ScheduleTokens = Caching.GetCustom("ScheduleTokens", userIndentity) as Dictionary<string, IResultObject>;
                    if (ScheduleTokens != null)
                    {
                        IResultObject resultObject;
                        // A null PackageDPSchedule makes TryGetValue throw ArgumentNullException,
                        // which the outer catch logs before returning "". An unknown name leaves
                        // the list empty, so an empty RefreshSchedule array is written.
                        if (ScheduleTokens.TryGetValue(packageProperties.PackageDPSchedule, out resultObject))
                        {
                            AllowedScheduleResultObjects.Add(resultObject);
                        }
                        newPackage.SetArrayItems("RefreshSchedule", AllowedScheduleResultObjects);
                    }
                } 

                if (packageProperties.PackageCustomShareNameEnabled)
                {
                    // A share name is only sent with the custom share type.
                    newPackage["ShareType"].LongValue = SHARED_DISTRIBUTION_FOLDER;
                    // PackageCustomShareName is written as given, including null or empty.
                    newPackage["ShareName"].StringValue = packageProperties.PackageCustomShareName;
                }
                else
                {
                    newPackage["ShareType"].LongValue = COMMON_DISTRIBUTION_FOLDER;
                }

                // Disconnect, retry and priority values are taken from the template, not from this
                // instance's ForcedDisconnect fields or its Priority field.
                newPackage["ForcedDisconnectEnabled"].BooleanValue = packageProperties.PackageDisconnectUsers;
                newPackage["ForcedDisconnectDelay"].LongValue = packageProperties.PackageDisconnectInterval;
                newPackage["ForcedDisconnectNumRetries"].LongValue = packageProperties.PackageDisconnectRetries;
                newPackage["Priority"].LongValue = packageProperties.PackagePriority;

                // These come from instance fields and are written only when non-null, so set them
                // on the Package before calling.
                if (PreferredAddressType != null) { newPackage["PreferredAddressType"].StringValue = PreferredAddressType; }
                if (MIFFilename != null) { newPackage["MIFFilename"].StringValue = MIFFilename; }
                if (MIFName != null) { newPackage["MIFName"].StringValue = MIFName; }
                if (MIFVersion != null) { newPackage["MIFVersion"].StringValue = MIFVersion; }
                if (MIFPublisher != null) { newPackage["MIFPublisher"].StringValue = MIFPublisher; }

                // Flags are derived from the template's booleans and prestaging choice, not from
                // the DO_NOT_DOWNLOAD-style fields on this instance.
                newPackage["PkgFlags"].LongValue = CalculatePackageFlags(packageProperties);
                // Put commits the object and Get reloads it, which is what fills the
                // server-assigned PackageID read on the next line.
                newPackage.Put();
                newPackage.Get();
                return newPackage["PackageID"].StringValue;
            }
            catch (Exception ex)
            {
                // Every exception type is caught here, so callers detect failure only by the empty
                // return value.
                Logging.AddNew(LogType.Packages, "Error in Package.CreatePackage. Error: " + ex.Message, LogLevel.Error);
                return "";
            }
            finally
            {
                cp.Dispose();
            }

        }

        /// <summary>
        /// Builds PkgFlags by adding bit values. PackagePrestagedContent selects one value: 2 adds
        /// 16, 1 adds 32, 3 adds 16777216, and any other number adds nothing. Each boolean adds its
        /// own power of two, all distinct, so the sum equals a bitwise OR. Example: prestaged 1
        /// with persist and binary replication on gives 32 + 33554432 + 67108864 = 100663328.
        /// </summary>
        private long CalculatePackageFlags(PackageTemplateItem packageProperties)
        {
            uint result = 0;

            if (packageProperties.PackagePrestagedContent == 2) { result += 16; }
            if (packageProperties.PackagePrestagedContent == 1) { result += 32; }
            if (packageProperties.PackagePrestagedContent == 3) { result += 16777216; }
            if (packageProperties.PackagePersistContent) { result += 33554432; }
            if (packageProperties.PackageBinaryReplication) { result += 67108864; }
            if (packageProperties.PackageDistributeToPreferredDPEnabled) { result += 1073741824; }
            if (packageProperties.PackageWinPEMulticast) { result += 134217728; }
            if (packageProperties.PackageWinPEEncrypt) { result += 2097152; }
            if (packageProperties.PackageWinPETranferMulticastOnly) { result += 1048576; }

            return result;
        }

        /// <summary>
        /// Values are assigned rather than added, so the later check wins. A logon requirement of 0
        /// gives 4 whether or not pre-run is set. Pre-run alone gives 2, and neither gives 0.
        /// </summary>
        private long CalculatePackageSourceFlags(PackageTemplateItem packageProperties)
        {
            uint result = 0;

            if (packageProperties.ProgramAlwaysRunPreRun)   { result = 2; }
            if (packageProperties.ProgramLogonRequirement == 0) { result = 4; }

            return result;
        }

        /// <summary>
        /// Creates a package entirely from this instance's fields and returns its PackageID, or ""
        /// on any error.
        /// </summary>
        public string CreateVirtualPackage()
        {
            Connection cp = new Connection();
            try
            {
                cp.Connect();

                IResultObject newPackage = cp.WqlConnection.CreateInstance("SMS_Package");
                newPackage["PackageType"].LongValue = PackageType;
                if (Name != null) { newPackage["Name"].StringValue = Name; }
                if (Version != null) { newPackage["Version"].StringValue = Version; }
                if (Manufacturer != null) { newPackage["Manufacturer"].StringValue = Manufacturer; }
                if (Language != null) { newPackage["Language"].StringValue = Language; }
                if (Description != null) { newPackage["Description"].StringValue = Description; }
                newPackage["PkgSourceFlag"].LongValue = PkgSourceFlag;
                // The source path gets a Virtual subfolder appended, so \\srv\src becomes
                // \\srv\src\Virtual; a null path leaves PkgSourcePath unset.
                if (PkgSourcePath != null) { newPackage["PkgSourcePath"].StringValue = PkgSourcePath + "\\Virtual"; }
                
                // PkgFlags comes from global settings rather than from the instance's flag fields.
                newPackage["PkgFlags"].LongValue = Settings.VirtualPackageFlags;
                newPackage.Put();
                newPackage.Get();
                return newPackage["PackageID"].StringValue;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error in Package.CreateVirtualPackage. Error: " + ex.Message, LogLevel.Error);
                return "";
            }
            finally
            {
                cp.Dispose();
            }

        }

        /// <summary>
        /// Creates a minimal package from four values and returns its PackageID, or "" on any
        /// error. All four properties are written unconditionally, null or empty included.
        /// </summary>
        public string CreatePackage(string newPackageName, string newPackageDescription, int newPackageSourceFlag, string newPackageSourcePath)
        {
            Connection cp = new Connection();
            try
            {
                cp.Connect();

                IResultObject newPackage = cp.WqlConnection.CreateInstance("SMS_Package");
                newPackage["Name"].StringValue = newPackageName;
                newPackage["Description"].StringValue = newPackageDescription;
                // Written through IntegerValue because the parameter is an int, unlike the
                // LongValue writes elsewhere.
                newPackage["PkgSourceFlag"].IntegerValue = newPackageSourceFlag;
                newPackage["PkgSourcePath"].StringValue = newPackageSourcePath;
                newPackage.Put();
                newPackage.Get();
                return newPackage["PackageID"].StringValue;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error in Package.CreatePackage. Error: " + ex.Message, LogLevel.Error);
                return "";
            }
            finally
            {
                cp.Dispose();
            }

        }

        /// <summary>
        /// Same as the four-value overload, plus a share type; the share name written is always the
        /// package name.
        /// </summary>
        public string CreatePackage(string newPackageName, string newPackageDescription, int newPackageSourceFlag, string newPackageSourcePath, UInt32 newShareType)
        {
            Connection cp = new Connection();
            try
            {
                cp.Connect();

                IResultObject newPackage = cp.WqlConnection.CreateInstance("SMS_Package");
                newPackage["Name"].StringValue = newPackageName;
                newPackage["Description"].StringValue = newPackageDescription;
                newPackage["PkgSourceFlag"].IntegerValue = newPackageSourceFlag;
                newPackage["PkgSourcePath"].StringValue = newPackageSourcePath;
                newPackage["PkgSourcePath"].StringValue = newPackageSourcePath;
                newPackage["ShareType"].LongValue = newShareType;
                // The share is named after the package, so two packages with the same name request
                // the same share name.
                newPackage["ShareName"].StringValue = newPackageName;
                newPackage.Put();
                newPackage.Get();
                return newPackage["PackageID"].StringValue;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error in Package.CreatePackage. Error: " + ex.Message, LogLevel.Error);
                return "";
            }
            finally
            {
                cp.Dispose();
            }
        }

        /// <summary>
        /// Loads the existing package by key and overwrites its name, description, source flag and
        /// source path in one Put.
        /// </summary>
        public void ConfigurePackageProperties(string newPackageName, string newPackageDescription, int newPackageSourceFlag, string newPackageSourcePath, string existingPackageID)
        {
            Connection cp = new Connection();
            try
            {
                cp.Connect();

                // The ID is escaped because it is spliced into a quoted WQL object path.
                IResultObject package = cp.WqlConnection.GetInstance("SMS_Package.PackageID='" + EscapeWqlValue(existingPackageID) + "'");
                package["Name"].StringValue = newPackageName;
                package["Description"].StringValue = newPackageDescription;
                package["PkgSourceFlag"].IntegerValue = newPackageSourceFlag;
                package["PkgSourcePath"].StringValue = newPackageSourcePath;
                package.Put();
            }
            catch (SmsException ex)
            {
                // Only SmsException is caught and logged; other exceptions pass to the caller
                // unlogged. The rethrow is a plain Exception that carries the original message.
                Logging.AddNew(LogType.Packages, "Error in Package.ConfigurePackageProperties. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to configure package. Error: " + ex.Message);
            }
            finally
            {
                cp.Dispose();
            }
        }

        /// <summary>
        /// Fetches the package by key and deletes it; it has the same catch and rethrow pattern as
        /// ConfigurePackageProperties.
        /// </summary>
        public void DeletePackage(string packageID)
        {
            Connection cp = new Connection();
            try
            {
                cp.Connect();

                IResultObject package = cp.WqlConnection.GetInstance("SMS_Package.PackageID='" + EscapeWqlValue(packageID) + "'");
                package.Delete();
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Packages, "Error in Package.DeletePackage. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to delete package. Error: " + ex.Message);
            }
            finally
            {
                cp.Dispose();
            }
        }

        /// <summary>
        /// Finds a package ID by exact name and type through WQL. If several packages match, the
        /// loop keeps overwriting the result, so the last one enumerated is returned; no match or
        /// an error returns "".
        /// </summary>
        public string GetPackageID(string name, uint packageType)
        {
            Connection cp = new Connection();
            try
            {
                //Make the connection
                cp.Connect();

                //Execute the query
                string result = "";
                // The numeric type is also placed inside quotes, and only the name needs escaping
                // because packageType is a uint.
                string query = "SELECT PackageID from SMS_Package WHERE Name = '" + EscapeWqlValue(name) + "' AND PackageType = '" + packageType + "'";
                IResultObject queryResult = cp.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject queryObject in queryResult)
                {
                    result = queryObject["PackageID"].StringValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error in Package.GetPackageID. Error: " + ex.Message, LogLevel.Error);
                return "";
            }
            finally
            {
                cp.Dispose();
            }
        }

        /// <summary>
        /// Reads a package's type via WQL. It returns 0 both when nothing matches and on error,
        /// which cannot be told apart from SOFTWARE_PACKAGE.
        /// </summary>
        public int GetPackageType(string packageID)
        {
            Connection cp = new Connection();
            try
            {
                //Make the connection
                cp.Connect();

                //Execute the query
                int result = 0;
                string query = "SELECT PackageType from SMS_Package WHERE PackageID = '" + EscapeWqlValue(packageID) + "'";
                IResultObject queryResult = cp.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject queryObject in queryResult)
                {
                    // With more than one row the last value read wins; a key lookup normally
                    // yields at most one.
                    result = queryObject["PackageType"].IntegerValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error in Package.GetPackageType. Error: " + ex.Message, LogLevel.Error);
                return 0;
            }
            finally
            {
                cp.Dispose();
            }
        }

        /// <summary>
        /// Finds a package ID in the site database by manufacturer, name, version, language and
        /// type. It returns "" when nothing matches, and on failure it logs and throws a plain
        /// Exception.
        /// </summary>
        public string GetPackageID(string ApplicationVendor, string ApplicationName, string ApplicationVersion, string ApplicationLanguage, int ApplicationPackageType)
        {
            try
            {
                string sqlPackage = "SELECT TOP 1 PackageID FROM v_Package ";
                sqlPackage = sqlPackage + " WHERE Manufacturer = @Manufacturer";
                sqlPackage = sqlPackage + " AND Name = @Name";
                sqlPackage = sqlPackage + " AND Version = @Version";
                sqlPackage = sqlPackage + " AND Language = @Language";
                // The type is an int, so appending its text directly cannot change the query's
                // shape; the string values go in as parameters.
                sqlPackage = sqlPackage + " AND PackageType = " + ApplicationPackageType.ToString();

                // Fill opens the closed connection itself and closes it again afterwards, so no
                // explicit Open is needed.
                SqlConnection sqlConnection = new SqlConnection(Settings.ConfigMgr_DBConnString);
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlPackage, sqlConnection);
                // A null argument becomes "", which matches only columns holding an empty string,
                // because SQL equality never matches NULL.
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@Manufacturer", ApplicationVendor ?? "");
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@Name", ApplicationName ?? "");
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@Version", ApplicationVersion ?? "");
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@Language", ApplicationLanguage ?? "");
                DataTable dataTable = new DataTable();
                sqlDataAdapter.Fill(dataTable);
                // TOP 1 limits the table to zero or one row, so this returns "" only when nothing
                // matched.
                return (dataTable.Rows.Count == 1 ? (string)dataTable.Rows[0]["PackageID"] : "");
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error in Package.GetPackageID. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }


        /// <summary>
        /// Same lookup without the type filter, so a match of any package type can be returned.
        /// </summary>
        public static string GetPackageID(string ApplicationVendor, string ApplicationName, string ApplicationVersion, string ApplicationLanguage)
        {
            
            try
            {
                string sqlPackage = "SELECT TOP 1 PackageID FROM v_Package ";
                sqlPackage = sqlPackage + " WHERE Manufacturer=@Manufacturer";
                sqlPackage = sqlPackage + " AND Name=@Name";
                sqlPackage = sqlPackage + " AND Version=@Version";
                sqlPackage = sqlPackage + " AND Language=@Language";

                SqlConnection sqlConnection = new SqlConnection(Settings.ConfigMgr_DBConnString);
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlPackage, sqlConnection);
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@Manufacturer", ApplicationVendor ?? "");
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@Name", ApplicationName ?? "");
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@Version", ApplicationVersion ?? "");
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@Language", ApplicationLanguage ?? "");
                DataTable dataTable = new DataTable();
                sqlDataAdapter.Fill(dataTable);
                return (dataTable.Rows.Count == 1 ? (string)dataTable.Rows[0]["PackageID"] : "");
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error in Package.GetPackageID. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
           
        }

        /// <summary>
        /// Returns manufacturer, name, version and language joined by single spaces, for example
        /// "Vendor Tool 2.1 EN", or "" when the ID does not match exactly one row.
        /// </summary>
        public static string GetPackageDescription(string PackageID)
        {

            try
            {
                // With SQL string +, a NULL in any of the four columns makes DisplayName NULL
                // under the default null-concatenation setting. Casting that DBNull to string then
                // throws, and the catch below turns it into the logged Exception.
                string sqlPackage = "SELECT (Manufacturer + ' ' + Name + ' ' + Version + ' ' + Language) AS DisplayName FROM v_Package ";
                sqlPackage = sqlPackage + " WHERE PackageID=@PackageID";

                SqlConnection sqlConnection = new SqlConnection(Settings.ConfigMgr_DBConnString);
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlPackage, sqlConnection);
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@PackageID", PackageID ?? "");
                DataTable dataTable = new DataTable();
                sqlDataAdapter.Fill(dataTable);
                return (dataTable.Rows.Count == 1 ? (string)dataTable.Rows[0]["DisplayName"] : "");
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error in Package.GetPackageDescription. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }

        }

        /// <summary>
        /// Returns the package's Manufacturer, or "" when the ID does not match exactly one row; a
        /// NULL column fails the string cast and surfaces as the thrown Exception.
        /// </summary>
        public static string GetPackageManufacturer(string PackageID)
        {

            try
            {
                string sqlPackage = "SELECT Manufacturer FROM v_Package ";
                sqlPackage = sqlPackage + " WHERE PackageID=@PackageID";

                SqlConnection sqlConnection = new SqlConnection(Settings.ConfigMgr_DBConnString);
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlPackage, sqlConnection);
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@PackageID", PackageID ?? "");
                DataTable dataTable = new DataTable();
                sqlDataAdapter.Fill(dataTable);
                return (dataTable.Rows.Count == 1 ? (string)dataTable.Rows[0]["Manufacturer"] : "");
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error in Package.GetPackageManufacturer. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }

        }

        /// <summary>
        /// Returns the package's source path from the database view. The method has the same
        /// empty-string and exception rules as GetPackageManufacturer.
        /// </summary>
        public static string GetPackagePath(string PackageID)
        {
            try
            {
                string sqlPackage = "SELECT PkgSourcePath FROM v_Package ";
                sqlPackage = sqlPackage + " WHERE PackageID=@PackageID";

                SqlConnection sqlConnection = new SqlConnection(Settings.ConfigMgr_DBConnString);
                SqlDataAdapter sqlDataAdapter = new SqlDataAdapter(sqlPackage, sqlConnection);
                sqlDataAdapter.SelectCommand.Parameters.AddWithValue("@PackageID", PackageID ?? "");
                DataTable dataTable = new DataTable();
                sqlDataAdapter.Fill(dataTable);
                return (dataTable.Rows.Count == 1 ? (string)dataTable.Rows[0]["PkgSourcePath"] : "");
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error in Package.GetPackagePath. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }
    }

}
