/*
 * Registers, reinstalls and looks up computers in ConfigMgr, keeping an MDT database record and a
 * local DAL computer record in step with the ConfigMgr resource. The instance fields, filled by
 * the constructors and the SMBios property, describe one computer and the site server that the WMI
 * helpers target; each WMI helper opens its own Connection to serverName and disposes it in a
 * finally block. CreateComputerThread finds, reuses or imports the resource, waits for it at the
 * central site, then adds it to the OSD and maintenance collections before saving package
 * variables and the DAL record. ReinstallComputerThread moves an existing computer into one OSD
 * collection, clears PXE flags and requests policy. The static ComputerExists overloads read the
 * ConfigMgr SQL views instead of WMI.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;
using System.Collections.Generic;
using Microsoft.ConfigurationManagement.ManagementProvider;
using GarneRel.Core.DAL;
using static GarneRel.Core.DAL.MetaData;
using GarneRel.ConfigMgr;
using System.Threading;

namespace GarneRel.Core
{
    public class Computer
    {
        /// <summary>
        /// MDT role table handed to MDT.Query.AddComputerRole by both thread methods; it stays null
        /// unless one of the full constructors supplies it.
        /// </summary>
        DataTable mdtRoles = null;
        /// <summary>
        /// Set only by the ComputerItem constructor. ReinstallComputerThread reads its name, MAC,
        /// SMBIOS GUID, MdtID, ResourceID and SiteCode, so that method needs an instance built with
        /// that constructor; with a null item the first read throws and the outer catch logs a
        /// failed reinstall.
        /// </summary>
        ComputerItem computerItem = null;
        /// <summary>
        /// Copied into the ResourceClassName property of every direct membership rule that
        /// CreateDirectRule builds.
        /// </summary>
        string resourceClassName = "SMS_R_System"; // for SCCM Device resource, can be "SMS_R_User" if addin user collection
        /// <summary>
        /// Passed along with the log entries that take a user, and used in CreateComputerThread as
        /// the key of the user-specific resource list the new computer name is appended to.
        /// </summary>
        public string logUser = "";
        /// <summary>
        /// Read only by ReinstallComputerThread: when false, the reinstall writes just OSInstall to
        /// MDT and leaves the OU, JoinDomain, roles and UserDataLocation as they are.
        /// </summary>
        public bool UpdateMDTSettings = false;
        /// <summary>
        /// Site server that every WMI Connection in this class is opened against;
        /// CreateComputerThread also compares its site code with the central one to decide whether
        /// to wait for the resource at the central site.
        /// </summary>
        private string serverName = "";
        private string computerName = "";
        private string macAddress = "";
        private string assetTag = "";
        private string collectionID = "";
        private string computerOU = "";
        /// <summary>
        /// Becomes MDT property OSInstall: true writes "YES", false writes "NO".
        /// </summary>
        private bool allowInstall = false;
        /// <summary>
        /// Becomes MDT property UserDataLocation: true writes "AUTO", false writes "NONE".
        /// </summary>
        private bool usmt = false;
        /// <summary>
        /// An empty value makes both thread methods skip the user device affinity step; the
        /// constructor that takes an asset tag leaves it empty.
        /// </summary>
        private string primaryUser = "";
        /// <summary>
        /// No constructor sets this field, so callers assign SMBios before CreateComputerThread;
        /// left empty, creation matches and imports the computer by MAC address only.
        /// </summary>
        private string _SMBios = "";
        private uint _ResourceID = 0;
        Log log = new Log();
        /// <summary>
        /// Extra collections the new computer is added to after its OSD collection; null skips that
        /// step entirely.
        /// </summary>
        public List<string> collectionIds = null;

        /// <summary>
        /// Leaves every field at its default, including an empty serverName for any Connection
        /// opened later.
        /// </summary>
        public Computer()
        {
        }

        /// <summary>
        /// Instance used for lookups, rule and PXE operations against one site; the thread methods
        /// build these for the central server and for site servers.
        /// </summary>
        public Computer(string ServerName)
        {
            serverName = ServerName;
        }

        /// <summary>
        /// Full settings for a new computer including a primary user; assetTag stays empty, so
        /// MDT.Query.CreateComputer receives an empty asset tag.
        /// </summary>
        public Computer(string ServerName, string ComputerName, string MacAddress, string CollectionID, string ComputerOU,
            DataTable MdtRoles, bool AllowInstall, bool Usmt, string PrimaryUser)
        {
            serverName = ServerName;
            computerName = ComputerName;
            macAddress = MacAddress;
            collectionID = CollectionID;
            computerOU = ComputerOU;
            mdtRoles = MdtRoles;
            allowInstall = AllowInstall;
            usmt = Usmt;
            primaryUser = PrimaryUser;
        }

        /// <summary>
        /// Full settings with an asset tag but no primary user, so primaryUser stays empty and
        /// affinity creation is skipped.
        /// </summary>
        public Computer(string ServerName, string ComputerName, string MacAddress, string AssetTag, string CollectionID, string ComputerOU,
            DataTable MdtRoles, bool AllowInstall, bool Usmt)
        {
            serverName = ServerName;
            computerName = ComputerName;
            macAddress = MacAddress;
            assetTag = AssetTag;
            collectionID = CollectionID;
            computerOU = ComputerOU;
            mdtRoles = MdtRoles;
            allowInstall = AllowInstall;
            usmt = Usmt;
        }

        /// <summary>
        /// Builds the instance used by ReinstallComputerThread; name and MAC come from the item, so
        /// computer must be non-null because its properties are read at once.
        /// </summary>
        public Computer(string ServerName, ComputerItem computer, string CollectionID, string ComputerOU,
            DataTable MdtRoles, bool AllowInstall, bool Usmt, string PrimaryUser)
        {
            serverName = ServerName;
            computerItem = computer;
            computerName = computer.Name;
            macAddress = computer.MACAddress;
            collectionID = CollectionID;
            computerOU = ComputerOU;
            mdtRoles = MdtRoles;
            allowInstall = AllowInstall;
            usmt = Usmt;
            primaryUser = PrimaryUser;
        }

        /// <summary>
        /// CreateComputerThread tests SMBios.Length &gt; 0, so a null value makes that test throw,
        /// which the outer catch there logs as a failed creation.
        /// </summary>
        public string SMBios
        {
            get { return _SMBios; }
            set { _SMBios = value; }
        }

        public uint ResourceID
        {
            get { return _ResourceID; }
            set { _ResourceID = value; }
        }

        /// <summary>
        /// Returns the ResourceID of one non-obsolete system whose given column equals Value, or 0
        /// when none matches; every error is also logged and returned as 0, so 0 cannot tell "not
        /// found" from "failed".
        /// </summary>
        public static int ComputerExists(string ColumnName, string Value)
        {
            try
            {
                SqlConnection conn = new SqlConnection(Settings.ConfigMgr_DBConnString);
                // The join yields one row per MAC address of a system; TOP 1 keeps a single row,
                // so one ResourceID comes back even when several systems match.
                string query = "SELECT TOP 1 SYS.Name0, SYS.ResourceID FROM v_R_System AS SYS WITH (NOLOCK) ";
                query += " INNER JOIN v_RA_System_MACAddresses AS MAC WITH (NOLOCK) ON MAC.ResourceID = SYS.ResourceID";
                // ColumnName is placed into the text by string.Format and must be a column
                // reference valid in this join; only Value travels as the @Value parameter.
                query += " WHERE Obsolete0 = 0 AND {0} = @Value";
                query = string.Format(query, ColumnName);

                SqlDataAdapter da = new SqlDataAdapter(query, conn);
                // A null Value is sent as an empty string, so it matches only rows whose column is
                // empty.
                da.SelectCommand.Parameters.AddWithValue("@Value", Value ?? string.Empty);
                DataTable dt = new DataTable();
                da.Fill(dt);

                if (dt.Rows.Count < 1) return 0;

                // The (int) cast expects an integer ResourceID column; another type throws
                // InvalidCastException, which the generic catch turns into 0.
                return (int)dt.Rows[0]["ResourceID"];
            }
            catch (SqlException ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.ComputerExists. Error: " + ex.Message, LogLevel.Error);
                return 0;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.ComputerExists. Error: " + ex.Message, LogLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// Same lookup as the first overload, but includeObsolete decides whether obsolete systems
        /// may match; errors still come back as 0.
        /// </summary>
        public static int ComputerExists(string ColumnName, string Value, bool includeObsolete)
        {
            try
            {
                SqlConnection conn = new SqlConnection(Settings.ConfigMgr_DBConnString);
                string query = "SELECT TOP 1 SYS.Name0, SYS.ResourceID FROM v_R_System AS SYS WITH (NOLOCK) ";
                query += " INNER JOIN v_RA_System_MACAddresses AS MAC WITH (NOLOCK) ON MAC.ResourceID = SYS.ResourceID";
                query += " WHERE {0} = @Value";

                // The obsolete filter is appended after the {0} placeholder and before formatting,
                // e.g. includeObsolete false gives "WHERE {0} = @Value AND Obsolete0 = 0".
                if (!includeObsolete)
                    query += " AND Obsolete0 = 0";
                query = string.Format(query, ColumnName);

                SqlDataAdapter da = new SqlDataAdapter(query, conn);
                da.SelectCommand.Parameters.AddWithValue("@Value", Value ?? string.Empty);
                DataTable dt = new DataTable();
                da.Fill(dt);

                // TOP 1 limits the result to at most one row, so a count of one is the "found"
                // case.
                if (dt.Rows.Count == 1)
                    return (int)dt.Rows[0]["ResourceID"];

                return 0;
            }
            catch (SqlException ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.ComputerExists. Error: " + ex.Message, LogLevel.Error);
                return 0;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.ComputerExists. Error: " + ex.Message, LogLevel.Error);
                return 0;
            }
        }

        /// <summary>
        /// Checks that the given resource has a joined row whose column equals Value and returns
        /// its ResourceID, else 0; there is no obsolete filter, and unlike the other overloads
        /// errors are rethrown.
        /// </summary>
        public static int ComputerExists(uint ResourceID, string ColumnName, string Value)
        {
            try
            {
                SqlConnection conn = new SqlConnection(Settings.ConfigMgr_DBConnString);
                string query = "SELECT TOP 1 * FROM v_R_System s ";
                query += "INNER JOIN v_RA_System_MACAddresses a ON a.ResourceID = s.ResourceID ";
                // With an inner join these extra ON conditions filter rows the same way a WHERE
                // clause would.
                query += "AND {0} = @Value ";
                query += "AND s.ResourceID = '{1}'";
                // ColumnName and ResourceID are both formatted into the text; ResourceID ends up
                // inside quotes, e.g. s.ResourceID = '16777220'.
                query = string.Format(query, ColumnName, ResourceID);

                SqlDataAdapter da = new SqlDataAdapter(query, conn);
                da.SelectCommand.Parameters.AddWithValue("@Value", Value ?? string.Empty);
                DataTable dt = new DataTable();
                da.Fill(dt);

                if (dt.Rows.Count == 1)
                    return (int)dt.Rows[0]["ResourceID"];

                return 0;
            }
            catch (SqlException ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.ComputerExists. Error: " + ex.Message, LogLevel.Error);
                // The new Exception carries only the message text, so callers must catch it; a
                // SqlException surfaces as a plain Exception.
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.ComputerExists. Error: " + ex.Message, LogLevel.Error);
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }

        /// <summary>
        /// Adds a direct membership rule for ResourceID to the collection and requests a refresh;
        /// returns true when both calls finish without throwing and false, after logging, on any
        /// failure.
        /// </summary>
        public bool CreateDirectRule(string CollectionID, uint ResourceID)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                // Get the ConfigMgr object
                IResultObject collection = conn.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(CollectionID) + "'");

                // Create a direct membership rule
                IResultObject newRule = conn.WqlConnection.CreateInstance("SMS_CollectionRuleDirect");

                // Resource class is SMS_R_System (device)
                newRule["ResourceClassName"].StringValue = this.resourceClassName;
                // LongValue takes a 64-bit value; every uint fits, so the conversion keeps the ID
                // unchanged. The rule name set next comes from WMIComputerName over a second
                // connection, and is empty when the resource is missing or obsolete.
                newRule["ResourceID"].LongValue = Convert.ToInt64(ResourceID);

                // Create friendly name for the direct rule
                newRule["RuleName"].StringValue = WMIComputerName(ResourceID, false);

                // Add rule to collection
                Dictionary<string, object> inParams = new Dictionary<string, object>();
                inParams.Add("collectionRule", newRule);
                // Success is judged only by the absence of an exception; DeleteDirectRule later
                // finds rules by the RuleName set above.
                IResultObject addOutput = collection.ExecuteMethod("AddMembershipRule", inParams);

                Dictionary<string, object> outParams = new Dictionary<string, object>();
                // Sites older than 2012 get IncludeSubCollections set to false for RequestRefresh;
                // newer sites get the call with no parameters.
                if (!GlobalSettings.IsConfigMgr2012Plus())
                {
                    // Request collection update
                    outParams.Add("IncludeSubCollections", false);
                    collection.ExecuteMethod("RequestRefresh", outParams);
                }
                else
                {
                    collection.ExecuteMethod("RequestRefresh", null);
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including a collection ID that cannot be resolved, lands here and
                // turns into false for the caller.
                Logging.AddNew(LogType.Computer, "An unknown error occurred when creating direct membership rule" + ex.Message, LogLevel.Error, this.logUser);
                return false;
            }
            finally
            {
                // Runs on every exit, so each call releases its own connection.
                conn.Dispose();
            }
        }

        /// <summary>
        /// Removes every rule of the collection whose RuleName equals netBiosName; nothing happens
        /// when none matches, and failures are rethrown as a plain Exception.
        /// </summary>
        public void DeleteDirectRule(string collectionID, string netBiosName)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                // Get the ConfigMgr object
                IResultObject collection = conn.WqlConnection.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");

                //Enumerate rules
                List<IResultObject> rules = collection.GetArrayItems("CollectionRules");

                // All rules are enumerated and every match is deleted, so duplicate rules for the
                // same name are all removed in one call.
                foreach (IResultObject rule in rules)
                {
                    // String.Equals is ordinal and case-sensitive: "PC01" does not match "pc01".
                    if (rule["RuleName"].StringValue.Equals(netBiosName))
                    {
                        Dictionary<string, object> inParams = new Dictionary<string, object>();
                        inParams.Add("collectionRule", rule);
                        collection.ExecuteMethod("DeleteMembershipRule", inParams);
                    }
                }
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.DeleteDirectRule. Error: " + ex.Message, LogLevel.Error, this.logUser);
                // Callers here do not catch locally: in ReinstallComputerThread and in
                // DeleteFromMaintenanceCollection the exception reaches the outer catch of the
                // thread method, which ends that run.
                throw new Exception("Failed to delete collection membership. Error: " + ex.Message);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.DeleteDirectRule. Error: " + ex.Message, LogLevel.Error, this.logUser);
                throw new Exception("Failed to delete collection membership. Error: " + ex.Message);
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Imports a machine entry through SMS_Site.ImportMachineEntry and returns the new
        /// ResourceID, or 0 after logging on any failure.
        /// </summary>
        public uint CreateComputer(string NetBiosName, string MacAddress, string SMBios, bool overwriteRecord)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();
                bool hasSmBios = false;

                //Import computer into SCCM
                Dictionary<string, object> inParams = new Dictionary<string, object>();

                // Dashes are ignored for the emptiness test: "" or "----" counts as no GUID, so
                // the MAC address is sent instead. A null SMBios throws here and returns 0.
                if (!string.IsNullOrEmpty(SMBios.Replace("-", string.Empty))) hasSmBios = true;

                if (!hasSmBios)
                {
                    // Dashes become colons before the import, e.g. 00-11-22-33-44-55 is sent as
                    // 00:11:22:33:44:55.
                    MacAddress = MacAddress.Replace("-", ":");
                    inParams.Add("MACAddress", MacAddress);
                }

                // Same test as above; when a GUID is present it is sent as given, dashes included,
                // and the MAC address is not sent at all.
                if (!string.IsNullOrEmpty(SMBios.Replace("-", string.Empty)))
                {
                    inParams.Add("SMBIOSGUID", SMBios);
                }
                inParams.Add("NetbiosName", NetBiosName);
                // CreateComputerThread passes false here, since its autoApprove flag is never set
                // to true.
                inParams.Add("OverwriteExistingRecord", overwriteRecord);
                IResultObject computer = conn.WqlConnection.ExecuteMethod("SMS_Site", "ImportMachineEntry", inParams);

                Logging.AddNew(LogType.Computer, "Successfully created computer: " + NetBiosName + " (" + (hasSmBios ? "" : "MAC Address: " + MacAddress + ",") + " SMBIOS: " + SMBios + ") in ConfigMgr on Site Server " + this.serverName + ".", LogLevel.Information, this.logUser);

                Logging.AddNew(LogType.Computer, "Returning resourceid " + computer["ResourceID"].LongValue.ToString(), LogLevel.Debug, this.logUser);

                // LongValue is 64-bit and is narrowed to the uint that the callers expect.
                return (uint)computer["ResourceID"].LongValue;
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Computer, "Failed to create computer: " + NetBiosName + ". Error: " + ex.Message, LogLevel.Error, this.logUser);
                // CreateComputerThread continues with 0 after this, and its wait loop then finds
                // nothing unless a later lookup succeeds.
                return 0;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Failed to create computer: " + NetBiosName + ". Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Deletes the SMS_R_System resource with the given ID; failures are logged and rethrown as
        /// a plain Exception.
        /// </summary>
        public void DeleteComputer(uint ResourceID)
        {
            Connection conn = new Connection(this.serverName);

            try
            {
                conn.Connect();
                // Get the SCCM object
                IResultObject machines = conn.WqlConnection.GetInstance("SMS_R_SYSTEM.ResourceID='" + ResourceID + "'");

                // The instance returned by GetInstance is enumerated, and each item it yields is
                // deleted, with one log entry per item.
                foreach (IResultObject machine in machines)
                {
                    Logging.AddNew(LogType.Computer, "Deleting resource having ResourceID " + ResourceID + " on site server " + this.serverName, LogLevel.Information, this.logUser);
                    machine.Delete();
                }
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.DeleteComputer. Error: " + ex.Message, LogLevel.Error, this.logUser);
                // CreateComputerThread calls this while cleaning up stale records, so a failed
                // delete ends its first stage through the outer catch.
                throw new Exception("Failed to delete the computer! Details: " + ex.Message);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.DeleteComputer. Error: " + ex.Message, LogLevel.Error, this.logUser);
                throw new Exception("Failed to delete the computer! Details: " + ex.Message);
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Clears the last PXE advertisement for one resource through the static
        /// SMS_Collection.ClearLastNBSAdvForMachines method; true only for a zero StatusCode.
        /// </summary>
        public bool ClearPxeAdvertisement(uint ResourceID)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                List<uint> resIDs = new List<uint>();
                resIDs.Add(ResourceID);
                Dictionary<string, object> inParams = new Dictionary<string, object>();
                // The method takes an array of IDs, so the single ID is wrapped in a one-element
                // array.
                inParams.Add("ResourceIDs", resIDs.ToArray());
                IResultObject ret = conn.WqlConnection.ExecuteMethod("SMS_Collection", "ClearLastNBSAdvForMachines", inParams);

                // A null result or any non-zero StatusCode is reported as false;
                // ReinstallComputerThread logs false as "no PXE advertisement record".
                if (ret == null || ret["StatusCode"].IntegerValue != 0)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (SmsException ex)
            {
                // SMS errors are logged with only their message, other errors with the method
                // name; both yield false.
                Logging.AddNew(LogType.Computer, ex.Message, LogLevel.Error, this.logUser);
                return false;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.ClearPxeAdvertisement. Error: " + ex.Message, LogLevel.Error);
                return false;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Resolves a name to the last matching non-obsolete ResourceID via WMIComputerID and
        /// clears its PXE flag; an unknown name, or a lookup error, returns false without a clear
        /// call.
        /// </summary>
        public bool ClearPxeAdvertisement(string NetBiosName)
        {
            uint resID = WMIComputerID(NetBiosName);
            if (resID != 0)
            {
                Logging.AddNew(LogType.Computer, "PXE ResourceID: " + resID, LogLevel.Debug, this.logUser);
                return this.ClearPxeAdvertisement(resID);
            }
            else
                return false;
        }

        /// <summary>
        /// Reinstalls an existing computer described by computerItem: updates MDT, moves it into
        /// the selected OSD collection, clears PXE flags on the central and assigned site, links
        /// the primary user and requests policy. Every failure is logged and ends the run without
        /// rethrowing, and the closing separator line is written on every exit.
        /// </summary>
        public void ReinstallComputerThread()
        {
            try
            {
                // Used only at the end for RefreshMachinePolicy.
                Distribution d = new Distribution();
                Logging.AddNew(LogType.Computer, "**************** Reinstalling Computer ****************", LogLevel.Information, this.logUser);

                //Create, update and add role in MDT
                if (Settings.MDT_Enabled)
                {
                    // A stored MdtID is preferred; 0 falls back to an MDT lookup whose Description
                    // equals the computer name.
                    int mdtID = computerItem.MdtID;
                    if (mdtID == 0)
                        mdtID = MDT.Query.ComputerExists("Description", computerItem.Name);
                    

                    if (mdtID == 0)
                    {
                        Logging.AddNew(LogType.Computer, "Creating computer '" + computerItem.Name + " in MDT database.", LogLevel.Debug, this.logUser);
                        // The MAC address is sent only when the item has no SMBIOS GUID, mirroring
                        // the GUID-or-MAC choice used for ConfigMgr imports.
                        MDT.Query.CreateComputer(computerItem.Name, assetTag, computerItem.SMBIOSGUID, "", computerItem.SMBIOSGUID != string.Empty ? string.Empty : computerItem.MACAddress);
                        // The new MDT ID is read back by Description; if that still gives 0 the
                        // reinstall stops before any ConfigMgr change.
                        mdtID = MDT.Query.ComputerExists("Description", computerItem.Name);
                        if (mdtID == 0)
                        {
                            Logging.AddNew(LogType.Computer, "Unable to create computer in MDT", LogLevel.Error, this.logUser);
                            return;
                        }
                        Logging.AddNew(LogType.Computer, "Successfully created computer in MDT", LogLevel.Information, this.logUser);
                    }

                    if (mdtID != 0)
                    {
                        // OSInstall is written on every reinstall, even when UpdateMDTSettings is
                        // false.
                        if (allowInstall)
                            MDT.Query.UpdateComputerProperty(mdtID, "OSInstall", "YES");
                        else
                            MDT.Query.UpdateComputerProperty(mdtID, "OSInstall", "NO");

                        if (this.UpdateMDTSettings)
                        {
                            MDT.Query.UpdateComputerProperty(mdtID, "MachineObjectOU", computerOU);
                            // For an OU like "OU=Desktops,DC=Lab,DC=Local" the domain is
                            // "lab.local"; an OU without dc= parts gives an empty domain, and
                            // JoinDomain is then left unchanged.
                            string domain = GetDomainFromLDAP(computerOU);
                            Logging.AddNew(LogType.Computer, "JoinDomain : " + domain, LogLevel.Debug, this.logUser);
                            if (domain != string.Empty) MDT.Query.UpdateComputerProperty(mdtID, "JoinDomain", domain);
                            MDT.Query.AddComputerRole(mdtID, mdtRoles);
                            if (usmt)
                                MDT.Query.UpdateComputerProperty(mdtID, "UserDataLocation", "AUTO");
                            else
                                MDT.Query.UpdateComputerProperty(mdtID, "UserDataLocation", "NONE");
                        }
                    }
                }

                //Add computer to collection and update membership
                Logging.AddNew(LogType.Computer, "Resource ID: " + computerItem.ResourceID + ", MAC Address: " + computerItem.MACAddress + ", SMBios GUID: " + computerItem.SMBIOSGUID + "; Collection ID: " + collectionID, LogLevel.Debug, this.logUser);
                // All collection work below goes through the central server from Settings, not
                // through serverName.
                Collection coll = new Collection(Settings.ConfigMgr_Server);
                // Collects every collection in the folder found under the OSD root collection
                // setting; the loop below uses this list.
                int folderId = ConfigMgr.Query.GetFolderID(Settings.OSDRootCollection, Folder.SMS_Collection_Device);
                DataTable dt = ConfigMgr.Query.GetFolderCollections(folderId);
                // The computer is first removed from every collection in that folder, both its
                // direct rule and its ListOf WQL entry, so after the add below it sits in the
                // selected collection only; removing after adding would also drop the new
                // membership when the target is in the folder.
                foreach (DataRow dr in dt.Rows)
                {
                    // The row's SiteID value is what is passed as the collection ID for both
                    // removals.
                    this.DeleteDirectRule(dr["SiteID"].ToString(), computerName);
                    coll.RemoveComputerFromListOfWQL(dr["SiteID"].ToString(), computerName);
                }

                // UseWQLQueries selects between the ListOf WQL rule and a direct membership rule,
                // the same choice CreateComputerThread makes.
                if (Settings.UseWQLQueries)
                {
                    Logging.AddNew(LogType.Computer, "Adding computer '" + computerName + "' to ListOf WQL rule for OSD Collection at Central Site " + Settings.ConfigMgr_Server, LogLevel.Information, this.logUser);
                    coll.AddComputerToListOfWQL(collectionID, computerName);
                }
                else
                {
                    // uint.Parse needs a numeric stored ResourceID; otherwise it throws
                    // FormatException and the outer catch ends the reinstall before the PXE and
                    // policy steps.
                    if (this.CreateDirectRule(collectionID, uint.Parse(computerItem.ResourceID)))
                    {
                        Logging.AddNew(LogType.Computer, "Successfully added computer '" + computerName + "' to OSD Collection at Central Site " + Settings.ConfigMgr_Server, LogLevel.Information, this.logUser);
                        Logging.AddNew(LogType.Computer, "Requesting Collection Update for selected OSD Collection (" + collectionID.ToString() + ").", LogLevel.Information, this.logUser);
                        // A membership update is requested only after a successful direct rule;
                        // the WQL path makes no separate request here.
                        coll.UpdateCollectionMembership(collectionID.ToString());
                    }
                    else
                    {
                        Logging.AddNew(LogType.Computer, "Error adding computer " + computerName + " to OSD Collection at Site " + Settings.ConfigMgr_Server, LogLevel.Error, this.logUser);
                    }
                }

                // Clear PXE on central site
                List<uint> resIDs = WMIGetAllComputerIDs(this.computerName, false);
                // With ObsoleteOnly false the lookup has no obsolete filter, so the PXE flag is
                // cleared for every record with this name, obsolete ones included.
                foreach (uint resID in resIDs)
                {
                    Logging.AddNew(LogType.Computer, "Clearing PXE flag on the computer '" + computerName + "' having Resource ID " + resID.ToString() + " on Central Site (" + Settings.ConfigMgr_Server + ").", LogLevel.Information, this.logUser);
                    // False is logged as a warning only; the loop goes on with the next ID.
                    if (this.ClearPxeAdvertisement(resID))
                    {
                        Logging.AddNew(LogType.Computer, "Successfully cleared PXE advertisement for " + computerName + " (" + resID.ToString() + ").", LogLevel.Information, this.logUser);
                    }
                    else
                    {
                        Logging.AddNew(LogType.Computer, "Failed to clear PXE advertisement for " + computerName + " (" + resID.ToString() + "). There is no PXE advertisement record for this computer.", LogLevel.Warning, this.logUser);
                    }
                }

                // Initiate site domain if site server has been setup. Objects created on NON central sites are not replicated down and are not visible on that other site server consle)
                Computer SiteComputer = new Computer(ConfigMgr.Query.GetSiteServer(computerItem.SiteCode));
                // The computer's assigned site server is resolved from its stored SiteCode, and
                // its site code is compared with the central server's code.
                string siteSiteCode = ConfigMgr.Query.GetSiteCode(SiteComputer.serverName);
                string centralSiteCode = ConfigMgr.Query.GetSiteCode(Settings.ConfigMgr_Server);
                string siteSiteName = ConfigMgr.Query.GetSiteName(siteSiteCode);
                string centralSiteName = ConfigMgr.Query.GetSiteName(centralSiteCode);
                // The comparison ignores case; when both codes match the central clear above
                // already covered the site, and nothing more is done.
                if (siteSiteCode.ToLower() != centralSiteCode.ToLower())
                {
                    // An empty site code means the server lookup gave nothing usable, so only a
                    // warning is logged.
                    if (siteSiteCode != string.Empty)
                    {
                        string fromSiteServer = ConfigMgr.Query.GetSiteServer(siteSiteCode);

                        Computer computer = new Computer(fromSiteServer);
                        // IDs are looked up on the site server resolved from the site code, and
                        // the clears go through SiteComputer's connection.
                        resIDs = computer.WMIGetAllComputerIDs(this.computerName, false);
                        foreach (uint resID in resIDs)
                        {
                            Logging.AddNew(LogType.Computer, "Clearing PXE flag on the computer '" + computerName + "' having Resource ID " + resID.ToString() + " on Site " + siteSiteName + " (" + SiteComputer.serverName + ").", LogLevel.Information, this.logUser);
                            if (SiteComputer.ClearPxeAdvertisement(resID))
                            {
                                Logging.AddNew(LogType.Computer, "Successfully cleared PXE advertisement for " + computerName + " (" + resID.ToString() + ").", LogLevel.Information, this.logUser);
                            }
                            else
                            {
                                Logging.AddNew(LogType.Computer, "Failed to clear PXE advertisement for " + computerName + " (" + resID.ToString() + "). There is no PXE advertisement record for this computer.", LogLevel.Warning, this.logUser);
                            }
                        }
                    }
                    else
                    {
                        Logging.AddNew(LogType.Computer, "Site code/server for computer '" + computerName + "' could not be evaluated.", LogLevel.Warning, this.logUser);
                    }
                }


                //Create User Device Affinity
                if (primaryUser != string.Empty)
                {
                    UserDeviceAffinity uda = new UserDeviceAffinity(this.serverName);
                    Logging.AddNew(LogType.Computer, "Creating User Device Affinity link between computer '" + computerName + "' and user '" + primaryUser + "'", LogLevel.Information, this.logUser);
                    // Existing links are read first, and AddRelation runs only when no linked
                    // user's UniqueName equals primaryUser exactly, so repeating a reinstall does
                    // not add a second link.
                    List<UserItem> currentUsers = uda.GetLinkedUsers(computerItem.ResourceID);
                    bool exists = currentUsers.Any(x => x.UniqueName == primaryUser);
                    if (!exists)
                    {
                        uda.AddRelation(uint.Parse(computerItem.ResourceID), primaryUser);
                    }
                }

                // Blocks this thread for 10 seconds after the membership and affinity requests
                // above have been sent and before policy download is requested.
                Thread.Sleep(10000);

                //Retrigger policy for client //Config Mgr WMI
                Logging.AddNew(LogType.Computer, "Initiating Policy download for computer '" + computerName + "'", LogLevel.Information, this.logUser);
                // The inner try keeps a failed policy download from skipping RefreshMachinePolicy
                // below; that failure is logged without its message.
                try
                {
                    coll.InitiatePolicyDownload(collectionID, computerItem.ResourceID);
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.Computer, "Failed to initiate policy download", LogLevel.Error, this.logUser);
                }

                // initialize client computer and call policy sync when available...
                d.RefreshMachinePolicy(computerName);
            }
            catch (Exception ex)
            {

                // Errors are logged and swallowed, so the method returns normally to whoever
                // started it.
                Logging.AddNew(LogType.Computer, "Failed to reinstall computer " + computerName + ". " + ex.Message, LogLevel.Error, this.logUser);
            }
            finally
            {
                // Written on every exit, including the early return when MDT creation fails.
                Logging.AddNew(LogType.Computer, "************************************************", LogLevel.Information, this.logUser);
            }
        }

        /// <summary>
        /// Creates or reuses a ConfigMgr record, with an MDT record when enabled, for the computer
        /// described by the fields, then joins collections and links the user. A second stage,
        /// reached only when the first ends without returning, saves package variables and updates
        /// the DAL record. The object parameter matches ParameterizedThreadStart; data is either
        /// null or a List of ComputerPackageMetadata.
        /// </summary>
        public void CreateComputerThread(object data)
        {
            // Carries the ConfigMgr ID through both stages; it stays 0 when nothing is found or
            // created.
            uint resID = 0;
            // Instance bound to the central server: the wait loop looks the computer up through it
            // and all direct rules are created through it, while the other lookups use this
            // instance's serverName.
            Computer computer = new Computer(Settings.ConfigMgr_Server);
            // Kept outside the try so both DAL saves can store the MDT ID.
            int mdtID = 0;

            try
            {
                Logging.AddNew(LogType.Computer, "**************** Creating Computer ****************", LogLevel.Information, this.logUser);
                Logging.AddNew(LogType.Computer, "ComputerName : " + computerName + ", MAC Address : " + macAddress + ", SMBIOS GUID : " + SMBios + ", Siteserver : " + this.serverName + ", CollectionID : " + collectionID, LogLevel.Information, this.logUser);

                // SMBIOS presence decides the matching path: a GUID is looked up first, otherwise
                // only the MAC address; hasMac is simply the opposite.
                bool hasSMBios = SMBios.Length > 0;
                bool hasMac = !hasSMBios;

                //Create Computer in MDT
                if (Settings.MDT_Enabled)
                {
                    string domain = GetDomainFromLDAP(computerOU);
                    Logging.AddNew(LogType.Computer, "OU : " + computerOU + ", JoinDomain : " + domain + ", AllowInstall : " + allowInstall.ToString() + ", USMT : " + usmt.ToString(), LogLevel.Debug, this.logUser);
                    // An existing MDT record found by Description is updated rather than created
                    // again.
                    mdtID = MDT.Query.ComputerExists("Description", computerName);
                    if (mdtID == 0)
                    {
                        Logging.AddNew(LogType.Computer, "Creating computer '" + computerName + " in MDT database.", LogLevel.Debug, this.logUser);
                        MDT.Query.CreateComputer(computerName, assetTag, SMBios, "", macAddress);
                        mdtID = MDT.Query.ComputerExists("Description", computerName);
                        if (mdtID == 0)
                        {
                            Logging.AddNew(LogType.Computer, "Unable to create computer in MDT", LogLevel.Error, this.logUser);
                            // This return runs the finally and leaves the method, so the second
                            // stage with package variables and the DAL save is skipped too.
                            return;
                        }
                        Logging.AddNew(LogType.Computer, "Successfully created computer in MDT", LogLevel.Information, this.logUser);
                    }
                    else
                    {
                        Logging.AddNew(LogType.Computer, "Computer '" + computerName + " already exists in MDT database, updating.", LogLevel.Debug, this.logUser);
                    }
                    Logging.AddNew(LogType.Computer, "Updating MDT with computer properties.", LogLevel.Debug, this.logUser);
                    //Update or enable deployment
                    if (allowInstall)
                        MDT.Query.UpdateComputerProperty(mdtID, "OSInstall", "YES");
                    else
                        MDT.Query.UpdateComputerProperty(mdtID, "OSInstall", "NO");

                    if (usmt)
                        MDT.Query.UpdateComputerProperty(mdtID, "UserDataLocation", "AUTO");
                    else
                        MDT.Query.UpdateComputerProperty(mdtID, "UserDataLocation", "NONE");

                    // An empty domain, from an OU without dc= parts, leaves JoinDomain untouched.
                    if (domain != string.Empty) MDT.Query.UpdateComputerProperty(mdtID, "JoinDomain", domain);
                    MDT.Query.UpdateComputerProperty(mdtID, "MachineObjectOU", computerOU);

                    

                    //Assign Role to computer
                    MDT.Query.AddComputerRole(mdtID, mdtRoles);

                    Logging.AddNew(LogType.Computer, "Successfully updated MDT with computer properties.", LogLevel.Debug, this.logUser);
                }

                Logging.AddNew(LogType.Computer, "Adding new computer to user specific cache to support view access to newly created computer.", LogLevel.Debug, this.logUser);
                // The list for logUser is fetched with a null second argument, the new name is
                // appended, and the list is passed back so this user can see the computer.
                List<string> list = GlobalSettings.UserSpecificResources(this.logUser, null);
                list.Add(computerName);
                GlobalSettings.UserSpecificResources(this.logUser, list);

                // The SMBIOS lookup with includeObsolete false requires Obsolete = 0, so records
                // whose Obsolete is null are not found here.
                if (hasSMBios)
                {
                    Logging.AddNew(LogType.Computer, "Getting computer from ConfigMgr based on matching SMBIOS GUID (" + SMBios + ") .", LogLevel.Debug, this.logUser);
                    resID = WMIComputerIDBySMBIOSGUID(SMBios, false);
                }

                // The MAC lookup also runs when a GUID was given but matched nothing; it turns
                // dashes into colons and requires Obsolete = 0.
                if (resID == 0)
                {
                    Logging.AddNew(LogType.Computer, "Getting computer from ConfigMgr based on matching MAC adresses (" + macAddress + ") .", LogLevel.Debug, this.logUser);
                    resID = WMIComputerIDByMACAddressOnlyActive(macAddress);
                }


                // No active record matched, so the code decides between using an existing record,
                // deleting stale ones and importing a new one.
                if (resID == 0)
                {
                    bool skipCreation = false;
                    bool reuseInactive = false;

                    // Never set to true in this method, so CreateComputer is always asked not to
                    // overwrite an existing record.
                    bool autoApprove = false;
                    uint inactiveComputerId = 0;
                    // The check below passes when a name lookup (flag true) returns a name, or
                    // when the SMBIOS GUID matches any record including obsolete ones, or, without
                    // a GUID, the MAC matches a record with Obsolete 0 or null; only then are
                    // stale records examined.
                    Logging.AddNew(LogType.Computer, "No active matching computers found based on " + (hasSMBios ? "SMBIOS GUID AND " : "") + "MAC Address, checking on inactive and obsolete.", LogLevel.Debug, this.logUser);
                    //If no results in "real" computers, we are assuming there is no risk for changing a "wrong" computer to a decommissioned device, and we are then allowing inactive or obsolete computers to be updated.
                    if (ConfigMgr.Query.GetComputerNameByName(computerName, true) != string.Empty ||
                    (hasSMBios ? WMIComputerIDBySMBIOSGUID(SMBios, true) != 0 : WMIComputerIDByMACAddress(macAddress) != 0) ||
                    (hasMac ? WMIComputerIDByMACAddress(macAddress) != 0 : WMIComputerIDBySMBIOSGUID(SMBios, true) != 0))
                    {
                        //Should never happen...
                        if (ConfigMgr.Query.GetComputerNameByName(computerName, false) != string.Empty)
                        {
                            // An active record with this name is used as it is: no import, and its
                            // ID is read by name further down.
                            Logging.AddNew(LogType.Computer, "An active computer matching the specified name was found in ConfigMgr, will not re-create, but use the existing.", LogLevel.Error, this.logUser);
                            skipCreation = true;
                        }
                        else
                        {
                            // Check for Inactive resource...
                            // this will find all discovered, but not registered, resources with matching name...
                            inactiveComputerId = WMIInactiveComputerID(computerName);
                            // A name match with Obsolete null was found, e.g. a record created
                            // earlier but never registered.
                            if (inactiveComputerId != 0)
                            {
                                // IDs above 20000000 are neither reused nor deleted; both flags
                                // stay false, so a new record is imported and the found one is
                                // left alone.
                                if (inactiveComputerId > 20000000)
                                {
                                    Logging.AddNew(LogType.Computer, "A discovered, but not active computer (" + computerName + ")  matching the name was found in ConfigMgr, ignoring this object that will be marked as obsolete or decommissioned.", LogLevel.Information, this.logUser);
                                }
                                else
                                {
                                    // Lower IDs are reused: this ID becomes resID further down and
                                    // only its PXE flag is cleared.
                                    reuseInactive = true;
                                    Logging.AddNew(LogType.Computer, "A registered, but not yet active computer (" + computerName + ")  matching the name was found in ConfigMgr, reusing this resourceid (" + inactiveComputerId.ToString() + ").", LogLevel.Information, this.logUser);
                                    Logging.AddNew(LogType.Computer, "Clearing PXE flag for the reusable computer object.", LogLevel.Debug, this.logUser);
                                    this.ClearPxeAdvertisement(inactiveComputerId);
                                }
                            }
                            else
                            {
                                //Look for computer with the same mac address that isn't active yet - clear flag for PXE and delete it
                                //This can be the case if you have created a device in ConfigMgr, that has not yet been discovered.
                                if (hasSMBios)
                                {
                                    // No name match: a record with this SMBIOS GUID and Obsolete
                                    // null is cleared and deleted before the import.
                                    inactiveComputerId = WMIInactiveComputerIDBySMBIOS(SMBios);
                                    if (inactiveComputerId != 0)
                                    {
                                        string resName = WMIInactiveComputerNameBySMBIOS(SMBios);
                                        Logging.AddNew(LogType.Computer, "A registered, but not yet active computer (" + resName + ")  matching the SMBIOS GUID was found in ConfigMgr, deleting this prior to creating new.", LogLevel.Information, this.logUser);
                                        Logging.AddNew(LogType.Computer, "Clearing PXE flag before deleting the computer object...", LogLevel.Debug, this.logUser);
                                        this.ClearPxeAdvertisement(inactiveComputerId);
                                        Logging.AddNew(LogType.Computer, "ResourceID for the registred computer (" + resName + ") is " + inactiveComputerId.ToString() + ", passing this id to deletion method.", LogLevel.Debug, this.logUser);
                                        // DeleteComputer rethrows on failure, which ends the first
                                        // stage through the outer catch.
                                        this.DeleteComputer(inactiveComputerId);
                                    }
                                }
                                // The MAC path runs when there is no GUID or the GUID matched no
                                // inactive record.
                                if (inactiveComputerId == 0)
                                {
                                    // The raw macAddress is used here with no dash conversion, so
                                    // it matches only when it has the stored format.
                                    inactiveComputerId = WMIInactiveComputerIDByMACAddress(macAddress);
                                    if (inactiveComputerId != 0)
                                    {
                                        string resName = WMIInactiveComputerNameByMACAddress(macAddress);

                                        Logging.AddNew(LogType.Computer, "A registered, but not yet active computer (" + resName + ")  matching the MAC Address was found in ConfigMgr, deleting this prior to creating new.", LogLevel.Information, this.logUser);
                                        Logging.AddNew(LogType.Computer, "Clearing PXE flag before deleting the computer object...", LogLevel.Debug, this.logUser);
                                        this.ClearPxeAdvertisement(inactiveComputerId);
                                        Logging.AddNew(LogType.Computer, "ResourceID for the registred computer (" + resName + ") is " + inactiveComputerId.ToString() + ", passing this id to deletion method.", LogLevel.Debug, this.logUser);
                                        this.DeleteComputer(inactiveComputerId);
                                    }
                                    else
                                    {
                                        //Look for obsolete computer 
                                        uint obsoleteCompid = WMIObsoleteComputerID(computerName);
                                        // Neither inactive lookup matched: an obsolete record with
                                        // the same name is cleared and deleted.
                                        if (obsoleteCompid != 0)
                                        {
                                            Logging.AddNew(LogType.Computer, "An obsolete computer (" + computerName + ")  matching the name was found in ConfigMgr, deleting and creating new computer object.", LogLevel.Information, this.logUser);
                                            Logging.AddNew(LogType.Computer, "Clearing PXE flag before deleting the computer object...", LogLevel.Debug, this.logUser);
                                            this.ClearPxeAdvertisement(obsoleteCompid);
                                            Logging.AddNew(LogType.Computer, "ResourceID for the obsolete computer (" + computerName + ") is " + obsoleteCompid.ToString() + ", passing this id to deletion method.", LogLevel.Debug, this.logUser);
                                            this.DeleteComputer(obsoleteCompid);
                                        }

                                        //Look for obsolete computer with the same mac address - clear flag for PXE and delete it
                                        else if (obsoleteCompid == 0)
                                        {
                                            // With no obsolete name match, an obsolete record with
                                            // the same MAC address is cleared and deleted instead.
                                            obsoleteCompid = WMIObsoleteComputerIDByMACAddress(macAddress);
                                          
                                            if (obsoleteCompid != 0)
                                            {
                                                // The name is fetched only for the log lines below.
                                                string resName = ConfigMgr.Query.GetComputerNameByID((int)obsoleteCompid, true);
                                                Logging.AddNew(LogType.Computer, "An obsolete computer (" + resName + ")  matching the MAC Address was found in ConfigMgr, deleting and creating new computer object.", LogLevel.Information, this.logUser);
                                                Logging.AddNew(LogType.Computer, "Clearing PXE flag before deleting the computer object...", LogLevel.Debug, this.logUser);
                                                this.ClearPxeAdvertisement(obsoleteCompid);
                                                Logging.AddNew(LogType.Computer, "ResourceID for the obsolete computer (" + resName + ") is " + obsoleteCompid.ToString() + ", passing this id to deletion method.", LogLevel.Debug, this.logUser);
                                                this.DeleteComputer(obsoleteCompid);
                                            }
                                        }
                                        else
                                        {
                                            Logging.AddNew(LogType.Computer, "ResourceID for the inactive or obsolete computer (" + computerName + ") could not be gathered by WMI on the site server " + this.serverName, LogLevel.Debug, this.logUser);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        Logging.AddNew(LogType.Computer, "No registered or obsolete computers found matching SMBIOS, MAC Address or name, proceeding with creating the computer.", LogLevel.Debug, this.logUser);
                    }

                    // Import only when no active record should be used and no inactive record is
                    // reused; & on two bools gives the same result as &&.
                    if (!skipCreation & !reuseInactive)
                    {
                        // The DAL record is created or updated before the import with CMPresent
                        // false; the second stage sets it true once a ResourceID is known.
                        ComputerItem compItem = DAL.Computer.GetItem(this.computerName);
                        if (compItem == null)
                            compItem = DAL.Computer.AddNew(this.computerName);
                        if (compItem != null)
                        {
                            if (Settings.MDT_Enabled)
                            {
                                compItem.MdtID = mdtID;
                                compItem.MDTOU = this.computerOU;
                                compItem.MDTSMBIOSGUID = this.SMBios;
                            }
                            compItem.MACAddress = this.macAddress;
                            compItem.SMBIOSGUID = this.SMBios;
                            compItem.CMPresent = false;
                            compItem.Save();
                        }
                        // A failed import returns 0, which the wait loop then has to overcome by
                        // its own lookups.
                        resID = this.CreateComputer(computerName, macAddress, SMBios, autoApprove);

                        Logging.AddNew(LogType.Computer, "Requesting Collection Update for All Systems", LogLevel.Information, this.logUser);
                        Collection coll = new Collection();
                        // The log text names SMS00001 as All Systems; the update goes through a
                        // Collection built with its parameterless constructor.
                        coll.UpdateCollectionMembership("SMS00001");
                    }
                    else
                    {
                        // A reused inactive ID is taken as is; otherwise the active record's ID is
                        // read by name and cast from int to uint.
                        if (reuseInactive && inactiveComputerId != 0)
                            resID = inactiveComputerId;
                        else
                            resID = (uint)ConfigMgr.Query.GetComputerIDByName(computerName, false);

                        Logging.AddNew(LogType.Computer, "Clearing PXE flag before using the computer object.", LogLevel.Information, this.logUser);
                        // The PXE flag is cleared on whichever existing record is used.
                        this.ClearPxeAdvertisement(resID);
                    }
                }
                else
                {
                    // An active match by SMBIOS GUID or MAC must carry the same name, compared
                    // without case; a different name, or an empty one from a failed lookup, stops
                    // creation.
                    string macComputerName = WMIComputerName(resID, false);
                    if (macComputerName.ToLower() != computerName.ToLower())
                    {
                        Logging.AddNew(LogType.Computer, "Error. A computer with the name '" + macComputerName + "' exists in ConfigMgr with the MAC Address '" + macAddress + "'.", LogLevel.Error, this.logUser);
                        // Returning runs the finally and skips collections, affinity and the
                        // second stage.
                        return;
                    }
                }

                Logging.AddNew(LogType.Computer, "Resource ID: " + resID.ToString() + ", MAC Address: " + macAddress + "; Collection ID: " + collectionID, LogLevel.Debug, this.logUser);

                string siteCode = GarneRel.ConfigMgr.Query.GetSiteCode(this.serverName);
                string centralSiteCode = GarneRel.ConfigMgr.Query.GetSiteCode(Settings.ConfigMgr_Server);
                // True when serverName belongs to a different site than the central server; only
                // then does the loop re-read the ID at the central site.
                bool isOnSiteServer = siteCode != centralSiteCode;
                string siteName = GarneRel.ConfigMgr.Query.GetSiteName(siteCode);
                string centralSiteName = GarneRel.ConfigMgr.Query.GetSiteName(centralSiteCode);

               
                // Up to 15 passes: a pass that finds nothing sleeps one minute, except the last,
                // so a computer never found costs 14 minutes before giving up with resID 0.
                for (int i = 0; i < 15; i++)
                {
                    // The central lookup replaces resID with the central ID; it uses the SMBIOS
                    // GUID including obsolete records, or without a GUID the MAC address with
                    // Obsolete 0 or null.
                    if (isOnSiteServer)
                    {
                        if (hasSMBios)
                            resID = computer.WMIComputerIDBySMBIOSGUID(SMBios, true);
                        else
                            resID = computer.WMIComputerIDByMACAddress(macAddress);
                    }
                    // When not on a site server resID is not re-read, so every pass sees the value
                    // from before the loop.
                    if (resID != 0 && collectionID.Equals(""))
                    {
                        Logging.AddNew(LogType.Computer, "Successfully created computer " + computerName, LogLevel.Information, this.logUser);
                        break;
                    }
                    else if (resID != 0 && !collectionID.Equals(""))
                    {
                        Logging.AddNew(LogType.Computer, "Successfully created computer " + computerName, LogLevel.Information, this.logUser);

                        //Add to OSD collection on the child site
                        Collection coll = new Collection(Settings.ConfigMgr_Server);
                        if (Settings.UseWQLQueries)
                        {
                            Logging.AddNew(LogType.Computer, "Adding computer '" + computerName + "' to ListOf WQL rule for OSD Collection at Central Site " + Settings.ConfigMgr_Server, LogLevel.Information, this.logUser);
                            coll.AddComputerToListOfWQL(collectionID, computerName);
                        }
                        else
                        {
                            // uint.Parse of resID's own text yields the same number.
                            if (computer.CreateDirectRule(collectionID, uint.Parse(resID.ToString())))
                            {
                                Logging.AddNew(LogType.Computer, "Successfully created computer " + computerName, LogLevel.Information, this.logUser);
                                Logging.AddNew(LogType.Computer, "Successfully added computer " + this.computerName + " to OSD Collection at Site " + Settings.ConfigMgr_Server + " (" + centralSiteName + ")", LogLevel.Information, this.logUser);
                                Logging.AddNew(LogType.Computer, "Requesting Collection Update for selected OSD Collection (" + collectionID.ToString() + ").", LogLevel.Information, this.logUser);
                                coll.UpdateCollectionMembership(collectionID.ToString());
                                // The loop ends only after a successful direct rule; a failed one
                                // moves on to the next pass without sleeping.
                                break;
                            }
                            else
                            {
                                Logging.AddNew(LogType.Computer, "Error adding computer " + this.computerName + " to OSD Collection at Site " + Settings.ConfigMgr_Server + " (" + centralSiteName + ")", LogLevel.Error, this.logUser);
                            }
                        }
                    }
                    else
                    {
                        // Index 14 is the fifteenth and last pass.
                        if (i == 14)
                        {
                            Logging.AddNew(LogType.Computer, "Computer " + computerName + " does not exist, exiting loop.", LogLevel.Error, this.logUser);
                            break;
                        }
                        else
                        {
                            Logging.AddNew(LogType.Computer, "Computer " + this.computerName + " was not found on Site " + Settings.ConfigMgr_Server + " (" + centralSiteName + ") based on its " + (hasSMBios ? "SMBIOS GUID or MAC Address" : "MAC Address") + " , retrying in 1 minute", LogLevel.Debug, this.logUser);
                            // 60000 ms is the one-minute wait named in the log line above.
                            Thread.Sleep(60000);
                        }
                    }
                }

                //Remove computer from maintenance collection
                GarneRel.ConfigMgr.Collections.collection parentColl = GarneRel.ConfigMgr.Collections.collection.GetServiceWindowCollection();
                // With no service window collection the maintenance clean-up is skipped.
                if (parentColl != null)
                {
                    Logging.AddNew(LogType.Computer, "Removing " + computerName + " from previous Maintenance Collections at Site " + Settings.ConfigMgr_Server + " (" + centralSiteName + ")", LogLevel.Information, this.logUser);
                    // Removes the computer from every collection below the parent where it is a
                    // member; a failed rule removal throws into the outer catch.
                    DeleteFromMaintenanceCollection(parentColl, computerName, resID);
                }

                // Each extra collection gets the same WQL-or-direct-rule choice as the OSD
                // collection, all at the central server.
                if (collectionIds != null)
                {
                    Collection coll = new Collection(Settings.ConfigMgr_Server);
                    foreach (string collId in collectionIds)
                    {
                        if (Settings.UseWQLQueries)
                        {
                            Logging.AddNew(LogType.Computer, "Adding computer '" + computerName + "' to ListOf WQL rule for Maintenance Collection at Central Site " + Settings.ConfigMgr_Server, LogLevel.Information, this.logUser);
                            coll.AddComputerToListOfWQL(collId, computerName);
                        }
                        else
                        {
                            // A failed rule here is logged and the loop goes on with the next
                            // collection.
                            if (computer.CreateDirectRule(collId, uint.Parse(resID.ToString())))
                            {
                                Logging.AddNew(LogType.Computer, "Successfully added computer " + this.computerName + " to Maintenance Collection '" + collId + "' at Site " + Settings.ConfigMgr_Server + " (" + centralSiteName + ")", LogLevel.Information, this.logUser);
                            }
                            else
                            {
                                Logging.AddNew(LogType.Computer, "Error adding computer " + this.computerName + " to Maintenance Collection '" + collId + "'  at Site " + Settings.ConfigMgr_Server + " (" + centralSiteName + ")", LogLevel.Error, this.logUser);
                            }
                        }
                    }
                }


                //Create User Device Affinity
                if (primaryUser != string.Empty)
                {
                    // Unlike the reinstall path, existing links are not checked first; the
                    // relation is added for the current resID.
                    Logging.AddNew(LogType.Computer, "Creating User Device Affinity link between computer '" + computerName + "' and user '" + primaryUser + "'", LogLevel.Information, this.logUser);
                    GarneRel.ConfigMgr.UserDeviceAffinity uda = new GarneRel.ConfigMgr.UserDeviceAffinity(this.serverName);
                    uda.AddRelation(resID, primaryUser);
                }
                
            }
            catch (Exception ex)
            {
                // A failure ends the first stage, and the return after the finally also skips the
                // second stage.
                Logging.AddNew(LogType.Computer, "Failed to create computer " + computerName + ". Error: " + ex.Message, LogLevel.Error, this.logUser);
                return;
            }
            finally
            {
                // Written on every exit of the first stage, including the early returns.
                Logging.AddNew(LogType.Computer, "************************************************", LogLevel.Information, this.logUser);
            }
            // Second stage: reached only when the first try finished without returning, it writes
            // package variables and the final DAL record.
            try
            {
                // The uint goes to int through its text; an ID above int.MaxValue throws
                // OverflowException, caught at the end of this stage.
                string resSiteCode = GarneRel.ConfigMgr.Query.GetComputerSiteCode(int.Parse(resID.ToString()));
                // An empty site code or server skips both the variables and the DAL update, so the
                // record keeps CMPresent false from the first save.
                if (resSiteCode != string.Empty)
                {
                    string resSiteServer = GarneRel.ConfigMgr.Query.GetSiteServer(resSiteCode);
                    if (resSiteServer != string.Empty)
                    {
                        Computer comp = new Computer(resSiteServer);
                        // The ID is looked up on the resource's own site server, first among
                        // non-obsolete records and then among records with Obsolete null.
                        uint compId = comp.WMIComputerID(computerName);
                        if (compId == 0)
                            compId = comp.WMIInactiveComputerID(computerName);

                        // Variables are written only when data was supplied and that site server
                        // knows the computer.
                        if (data != null && compId != 0)
                        {
                            Logging.AddNew(LogType.Computer, "Package variables have been identified for the computer with ID " + compId.ToString(), LogLevel.Debug, this.logUser);
                            try
                            {
                                // A data object of another type throws InvalidCastException here,
                                // which the inner catch logs; the DAL save below still runs.
                                List<ComputerPackageMetadata> allMetadata = (List<ComputerPackageMetadata>)data;
                                foreach (ComputerPackageMetadata compData in allMetadata)
                                {
                                    foreach (ComputerPackageMetadata.Package tmpPackage in compData.packageList)
                                    {
                                        // Get package metadata - compId for this computer stored in the environment and package id of the matched program
                                        List<ListEntry> metadataEntries = ComputerPackageMetadata.GetMedatadaList(allMetadata, compData.computerId, tmpPackage.PackageId);
                                        // Each package of each metadata entry is looked up with
                                        // that entry's computerId, and every returned variable is
                                        // written to compId on the resource's site.
                                        foreach (ListEntry metadataItem in metadataEntries)
                                        {
                                            Logging.AddNew(LogType.Computer, "ConfirMgr PackageID: " + metadataItem.PackagePackageId + " is ready to be saved to the computer.", LogLevel.Debug, this.logUser);
                                            // The int form of compId is obtained through its text,
                                            // like resID above.
                                            SaveMetadataToComputer(metadataItem, int.Parse(compId.ToString()), resSiteCode, resSiteServer);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                Logging.AddNew(LogType.Computer, "Error while saving metadata to computer. Error: " + ex.Message, LogLevel.Error, this.logUser);
                            }
                        }
                        // The DAL record is fetched or created again and filled with the final
                        // site, resource and user data.
                        ComputerItem compItem = DAL.Computer.GetItem(this.computerName);
                        if (compItem == null)
                            compItem = DAL.Computer.AddNew(this.computerName);
                        if (compItem != null)
                        {
                            if (Settings.MDT_Enabled)
                            {
                                compItem.MdtID = mdtID;
                                compItem.MDTOU = this.computerOU;
                                compItem.MDTSMBIOSGUID = this.SMBios;
                            }
                            compItem.SiteCode = resSiteCode;
                            // resID is stored as text, so a computer never found is saved with
                            // ResourceID "0".
                            compItem.ResourceID = resID.ToString();
                            compItem.MACAddress = this.macAddress;
                            compItem.SMBIOSGUID = this.SMBios;
                            compItem.PrimaryUser = this.primaryUser;
                            // CMPresent turns true only for a non-zero resID; otherwise the loaded
                            // value is kept.
                            if (resID != 0)
                                compItem.CMPresent = true;
                            compItem.Save();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The same log text is used whether the variables or the DAL save failed.
                Logging.AddNew(LogType.Computer, "Error while saving metadata to computer. Error: " + ex.Message, LogLevel.Error, this.logUser);
            }

        }

        /// <summary>
        /// Walks the child collections of parentColl depth-first and removes the computer's direct
        /// rule and ListOf WQL entry from each child that contains resID.
        /// </summary>
        private void DeleteFromMaintenanceCollection(GarneRel.ConfigMgr.Collections.collection parentColl, string netBiosName, uint resID)
        {
            Collection coll = new Collection();

            IList<GarneRel.ConfigMgr.Collections.collection> subColls = GarneRel.ConfigMgr.Collections.collection.GetCollectionFromParent(parentColl.Id);

            foreach (GarneRel.ConfigMgr.Collections.collection subColl in subColls)
            {
                // With resID 0 nothing is checked or removed and the recursion stops at the first
                // level.
                if (resID != 0)
                {
                    // Removal runs only where the membership query confirms the resource is
                    // present.
                    if (GarneRel.ConfigMgr.Query.ExistComputerInCollection(subColl.Id, resID))
                    {
                        this.DeleteDirectRule(subColl.Id, netBiosName);
                        coll.RemoveComputerFromListOfWQL(subColl.Id, netBiosName);
                    }
                    // Recursion enters every child, member or not, so membership deeper in the
                    // tree is still found.
                    this.DeleteFromMaintenanceCollection(subColl, netBiosName, resID);
                }
            }
        }

        /// <summary>
        /// Writes one package variable to the computer on the given site; returns false after
        /// logging when AddVariable throws.
        /// </summary>
        private bool SaveMetadataToComputer(ListEntry tmpMetadataItem, int computerId, string siteCode, string siteServer)
        {
            try
            {
                ComputerVariable compVariable = new ComputerVariable();
                compVariable.AddVariable(computerId, siteCode, siteServer, tmpMetadataItem.Variable, tmpMetadataItem.Value);
                return true;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error while saving metadata to computer(" + computerId + "," + siteCode + "," + siteServer + "). Error: " + ex.Message, LogLevel.Error, this.logUser);
                return false;
            }
        }

        /// <summary>
        /// Adds a PrimaryUser variable holding this instance's primaryUser; errors are logged, not
        /// thrown.
        /// </summary>
        private void SavePrimaryUserToComputer(int computerId, string siteCode, string siteServer)
        {
            try
            {
                ComputerVariable compVariable = new ComputerVariable();
                compVariable.AddVariable(computerId, siteCode, siteServer, "PrimaryUser", primaryUser);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error while saving primaryUser to computer(" + computerId + "," + siteCode + "," + siteServer + "). Value '" + primaryUser + "' Error: " + ex.Message, LogLevel.Error, this.logUser);
            }
        }

        /// <summary>
        /// Changes the value of an existing PrimaryUser variable to primaryUserName; errors are
        /// logged, not thrown.
        /// </summary>
        private void UpdatePrimaryUserToComputer(int computerId, string siteCode, string siteServer, string primaryUserName)
        {
            try
            {
                ComputerVariable compVariable = new ComputerVariable();
                compVariable.UpdateValue(computerId, siteCode, siteServer, "PrimaryUser", primaryUserName);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error while updating primaryUser to computer(" + computerId + "," + siteCode + "," + siteServer + "). Value '" + primaryUserName + "' Error: " + ex.Message, LogLevel.Error, this.logUser);
            }
        }

        /// <summary>
        /// Escapes a value for a single-quoted WQL string literal; null comes back as null.
        /// </summary>
        private static string EscapeWql(string value)
        {
            // Concatenating the null result gives an empty literal, so such a query compares
            // against ''.
            if (value == null)
                return null;
            // Backslashes are doubled before quotes are escaped, so the added backslashes are not
            // doubled again: O'Neil\a becomes O\'Neil\\a.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// True when any MAC address of the non-obsolete resource equals Value; errors and missing
        /// resources both give false.
        /// </summary>
        public bool WMICheckMacProperty(uint ResourceID, string Value)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                bool result = false;

                // ResourceID is a uint, so it can be concatenated into the quoted literal without
                // escaping.
                string query = "SELECT * FROM SMS_R_SYSTEM WHERE ResourceID = '" + ResourceID + "' AND (Obsolete = 0 OR Obsolete IS NULL)";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    string[] macs = ro["MACAddresses"].StringArrayValue;
                    // The comparison ignores case but not separators, so "00-11-22-33-44-55" does
                    // not match "00:11:22:33:44:55".
                    foreach (string mac in macs)
                        if (mac.ToLower() == Value.ToLower())
                            result = true;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMICheckMacProperty. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return false;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Returns the SMSUniqueIdentifier of the resource, an empty string when it is not found,
        /// or null after a logged error.
        /// </summary>
        public string WMIComputerSMSID(string resourceID)
        {
            Connection conn = new Connection(this.serverName);
            string result = string.Empty;
            try
            {
                conn.Connect();

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE ResourceID = '" + EscapeWql(resourceID) + "'";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = ro["SMSUniqueIdentifier"].StringValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIComputerSMSID. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Returns the ResourceID of a record with this name whose Obsolete is 0 or null, or 0 when
        /// none matches or the query fails.
        /// </summary>
        public uint WMIComputerID(string ComputerName)
        {
            Connection conn = new Connection(this.serverName);
            uint result = 0;
            try
            {
                conn.Connect();

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE Name = '" + EscapeWql(ComputerName) + "' AND (Obsolete = 0 OR Obsolete IS NULL)";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    // When several records match, each overwrites the result, so the last one
                    // returned wins.
                    result = (uint)ro["ResourceID"].LongValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIComputerID. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Matches only records with Obsolete null, which CreateComputerThread treats as registered
        /// but not yet active; 0 when none.
        /// </summary>
        public uint WMIInactiveComputerID(string ComputerName)
        {
            Connection conn = new Connection(this.serverName);
            uint result = 0;
            try
            {
                conn.Connect();

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE Name = '" + EscapeWql(ComputerName) + "' AND Obsolete IS NULL";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = (uint)ro["ResourceID"].LongValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIInactiveComputerID. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Matches only obsolete records (Obsolete = 1) with this name; the last match wins, and 0
        /// means none or an error.
        /// </summary>
        public uint WMIObsoleteComputerID(string ComputerName)
        {
            Connection conn = new Connection(this.serverName);
            uint result = 0;
            try
            {
                conn.Connect();

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE Name = '" + EscapeWql(ComputerName) + "' AND Obsolete = 1";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = (uint)ro["ResourceID"].LongValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIObsoleteComputerID. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Returns every ResourceID with this name; ObsoleteOnly true limits the list to obsolete
        /// records, false applies no obsolete filter at all.
        /// </summary>
        public List<uint> WMIGetAllComputerIDs(string ComputerName, bool ObsoleteOnly)
        {
            Connection conn = new Connection(this.serverName);
            List<uint> result = new List<uint>();
            try
            {
                conn.Connect();

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE Name = '" + EscapeWql(ComputerName) + "'";

                if (ObsoleteOnly)
                    query += " AND (Obsolete = 1)";

                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result.Add((uint)ro["ResourceID"].LongValue);
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIGetAllComputerIDs. Error: " + ex.Message, LogLevel.Error, this.logUser);
                // Errors return null rather than an empty list, so callers must tell the two
                // apart.
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Runs a caller-supplied WQL query as given and collects each row's ResourceID as an int;
        /// the query must return that property, and errors give null.
        /// </summary>
        public IList<int> WMIGetAllComputersFromQuery(string queryExpression)
        {
            Connection conn = new Connection(this.serverName);
            IList<int> result = new List<int>();
            try
            {
                conn.Connect();

                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(queryExpression);

                foreach (IResultObject ro in results)
                {
                    result.Add(ro["ResourceID"].IntegerValue);
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIGetAllComputersFromQuery. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Same as the computer variant, but errors are logged under the user log type.
        /// </summary>
        public IList<int> WMIGetAllUsersFromQuery(string queryExpression)
        {
            Connection conn = new Connection(this.serverName);
            IList<int> result = new List<int>();
            try
            {
                conn.Connect();

                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(queryExpression);

                foreach (IResultObject ro in results)
                {
                    result.Add(ro["ResourceID"].IntegerValue);
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.User, "Error in GarneRel.Core.WMIGetAllUsersFromQuery. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Collects the Name property of each row of a caller-supplied query; errors give null.
        /// </summary>
        public IList<string> WMIGetAllUserGroupsFromQuery(string queryExpression)
        {
            Connection conn = new Connection(this.serverName);
            IList<string> result = new List<string>();
            try
            {
                conn.Connect();

                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(queryExpression);

                foreach (IResultObject ro in results)
                {
                    result.Add(ro["Name"].StringValue);
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.User, "Error in GarneRel.Core.WMIGetAllUserGroupsFromQuery. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Finds the resource by SMSUniqueIdentifier with no obsolete filter; the last match wins,
        /// and 0 means none or an error.
        /// </summary>
        public uint WMIComputerIDBySMSID(string smsID)
        {
            Connection conn = new Connection(this.serverName);
            uint result = 0;
            try
            {
                conn.Connect();

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE SMSUniqueIdentifier = '" + EscapeWql(smsID) + "'";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = (uint)ro["ResourceID"].LongValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIComputerIDBySMSID. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// includeObsolete false requires Obsolete = 0, which also excludes records whose Obsolete
        /// is null; true applies no filter. The last match wins, 0 means none or an error.
        /// </summary>
        public uint WMIComputerIDBySMBIOSGUID(string smBiosGuid, bool includeObsolete)
        {
            Connection conn = new Connection(this.serverName);
            uint result = 0;
            try
            {
                conn.Connect();

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE SMBIOSGUID = '" + EscapeWql(smBiosGuid) + "'";
                if (!includeObsolete)
                    query += " AND Obsolete = 0";

                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = (uint)ro["ResourceID"].LongValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIComputerIDBySMBIOSGUID. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Lists the names of every record with this SMBIOS GUID, using the same obsolete rule as
        /// the ID lookup; errors give null.
        /// </summary>
        public IList<string> WMIComputerNamesBySMBIOSGUID(string smBiosGuid, bool includeObsolete)
        {
            Connection conn = new Connection(this.serverName);
            List<string> result = new List<string>();
            try
            {
                conn.Connect();

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE SMBIOSGUID = '" + EscapeWql(smBiosGuid) + "'";
                if (!includeObsolete)
                    query += " AND Obsolete = 0";

                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result.Add(ro["Name"].StringValue);
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIComputerNamesBySMBIOSGUID. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Matches the MAC address exactly as given, with no dash conversion; includeObsolete false
        /// requires Obsolete = 0.
        /// </summary>
        public uint WMIComputerIDByMACAddress(string MACAddress, bool includeObsolete)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                uint result = 0;

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE MACAddresses = '" + EscapeWql(MACAddress) + "'";
                if (!includeObsolete)
                    query += " AND Obsolete = 0";
                
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = (uint)ro["ResourceID"].LongValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIComputerIDByMACAddress. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Returns the NetbiosName of the last record with this MAC address, obsolete ones
        /// included; empty when none, null on error.
        /// </summary>
        public string WMIComputerNameByMACAddress(string MACAddress)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                string result = string.Empty;

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE MACAddresses = '" + EscapeWql(MACAddress) + "'";
              

                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = ro["NetbiosName"].StringValue; 
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIComputerNameByMACAddress. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Turns dashes into colons first, so 00-11-22-33-44-55 and 00:11:22:33:44:55 find the same
        /// record, and accepts Obsolete 0 or null.
        /// </summary>
        public uint WMIComputerIDByMACAddress(string MACAddress)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                uint result = 0;

                // A null address stays null through the conditional and EscapeWql, producing an
                // empty literal.
                string query = "SELECT * FROM SMS_R_SYSTEM WHERE MACAddresses = '" + EscapeWql(MACAddress == null ? null : MACAddress.Replace("-", ":")) + "' AND (Obsolete = 0 OR Obsolete IS NULL)";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = (uint)ro["ResourceID"].LongValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIComputerIDByMACAddress. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Records with Obsolete null only; the address is used without dash conversion.
        /// </summary>
        public uint WMIInactiveComputerIDByMACAddress(string MACAddress)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                uint result = 0;

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE MACAddresses = '" + EscapeWql(MACAddress) + "' AND Obsolete IS NULL";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = (uint)ro["ResourceID"].LongValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIInactiveComputerIDByMACAddress. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Records with Obsolete null only; CreateComputerThread deletes the match before importing
        /// a new record.
        /// </summary>
        public uint WMIInactiveComputerIDBySMBIOS(string SMBios)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                uint result = 0;

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE SMBIOSGUID = '" + EscapeWql(SMBios) + "' AND Obsolete IS NULL";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = (uint)ro["ResourceID"].LongValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIInactiveComputerIDBySMBIOS. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Name of the last record with this MAC address and Obsolete null, used only for log text;
        /// empty when none, null on error.
        /// </summary>
        public string WMIInactiveComputerNameByMACAddress(string MACAddress)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                string result = string.Empty;

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE MACAddresses = '" + EscapeWql(MACAddress) + "' AND Obsolete IS NULL";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = ro["NetbiosName"].StringValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIInactiveComputerNameByMACAddress. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }


        /// <summary>
        /// Name of the last record with this SMBIOS GUID and Obsolete null; empty when none, null
        /// on error.
        /// </summary>
        public string WMIInactiveComputerNameBySMBIOS(string SMBios)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                string result = string.Empty;

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE SMBIOSGUID = '" + EscapeWql(SMBios) + "' AND Obsolete IS NULL";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = ro["NetbiosName"].StringValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIInactiveComputerNameBySMBIOS. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }


        /// <summary>
        /// Obsolete records (Obsolete = 1) with this MAC address, used as is; the last match wins.
        /// </summary>
        public uint WMIObsoleteComputerIDByMACAddress(string MACAddress)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                uint result = 0;

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE MACAddresses = '" + EscapeWql(MACAddress) + "' AND Obsolete = 1";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = (uint)ro["ResourceID"].LongValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIObsoleteComputerIDByMACAddress. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Like the single-argument MAC lookup with dash conversion, but requires Obsolete = 0, so
        /// records with Obsolete null are not found.
        /// </summary>
        public uint WMIComputerIDByMACAddressOnlyActive(string MACAddress)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                uint result = 0;

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE MACAddresses = '" + EscapeWql(MACAddress == null ? null : MACAddress.Replace("-", ":")) + "' AND Obsolete = 0";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = (uint)ro["ResourceID"].LongValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIComputerIDByMACAddress. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return 0;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Every ResourceID with this MAC address, optionally obsolete ones only; errors give null.
        /// </summary>
        public List<uint> WMIGetAllComputerIDsByMACAddress(string MACAddress, bool ObsoleteOnly)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();
                List<uint> result = new List<uint>();
                string query = "SELECT * FROM SMS_R_SYSTEM WHERE MACAddresses = '" + EscapeWql(MACAddress) + "'";
                if (ObsoleteOnly)
                    query += " AND (Obsolete = 1)";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);
                foreach (IResultObject ro in results)
                {
                    result.Add((uint)ro["ResourceID"].LongValue);
                }
                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIGetAllComputerIDsByMACAddress. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Returns the MAC addresses of a record with this name; with several matching records the
        /// last one that has addresses wins.
        /// </summary>
        public List<string> WMIGetComputerMACAddresses(string name)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                List<string> result = new List<string>();
                string query = "SELECT MACAddresses FROM SMS_R_SYSTEM WHERE Name = '" + EscapeWql(name) + "'";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    try
                    {
                        // A row without addresses, or one whose value cannot be read, is skipped
                        // by the inner catch instead of failing the lookup.
                        if (!string.IsNullOrEmpty(ro["MACAddresses"].StringValue))
                            result = ro["MACAddresses"].StringArrayValue.ToList<string>();
                    }
                    catch (Exception ex)
                    {
                        //Suppress error when no mac addreses as this is not fatal
                    }
                }

                // An empty list means no addresses were found; null means the query itself failed.
                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIGetComputerMACAddresses. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }
        
        /// <summary>
        /// SMBIOS GUID of the last record with this name, obsolete ones included; empty when none,
        /// null on error.
        /// </summary>
        public string WMIGetComputerBIOSGUID(string name)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                string result = string.Empty;

                string query = "SELECT SMBIOSGUID FROM SMS_R_SYSTEM WHERE Name = '" + EscapeWql(name) + "'";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = ro["SMBIOSGUID"].StringValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIGetComputerBIOSGUID. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return null;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// True as soon as any record with this name has Active = 1; no match and errors both give
        /// false.
        /// </summary>
        public bool WMIIsActive(string ComputerName)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                bool result = false;

                string query = "SELECT * FROM SMS_R_SYSTEM WHERE Name = '" + EscapeWql(ComputerName) + "' AND Active = 1";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = true;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIIsActive. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return false;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Last PXE advertisement time for the name, taken from system aux info joined to existing
        /// advertisements; DateTime.MinValue when there is none.
        /// </summary>
        public DateTime WMIGetLastPXEAdvertisement(string computerName)
        {
            Connection conn = new Connection(this.serverName);
            DateTime result = DateTime.MinValue;
            try
            {
                conn.Connect();

                // The join keeps only rows whose AdvertisementID exists in SMS_Advertisement; with
                // several rows the last one wins.
                string query = "SELECT SAI.LastPXEAdvertisementTime from SMS_SystemAuxInfo As SAI Join SMS_Advertisement As ADV On SAI.AdvertisementID=ADV.AdvertisementID WHERE SAI.NetbiosName = '" + EscapeWql(computerName) + "'";
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                   result = ro["LastPXEAdvertisementTime"].DateTimeValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIGetLastPXEAdvertisement. Error: " + ex.Message, LogLevel.Error, this.logUser);
                // The catch returns result, which is still DateTime.MinValue unless a row was read
                // before the failure.
                return result;
            }
            finally
            {
                conn.Dispose();
            }
        }

        /// <summary>
        /// Returns the name for a ResourceID; includeObsolete false accepts only Obsolete 0 or
        /// null, true applies no filter. An empty string means not found or failed.
        /// </summary>
        public string WMIComputerName(uint ResourceID, bool includeObsolete)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                string result = "";
                string query = "";

                if (!includeObsolete)
                    query = "SELECT * FROM SMS_R_SYSTEM WHERE ResourceID = '" + ResourceID.ToString() + "' AND (Obsolete = 0 OR Obsolete IS NULL)";
                else
                    query = "SELECT * FROM SMS_R_SYSTEM WHERE ResourceID = '" + ResourceID.ToString() + "'";

                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    result = ro["Name"].StringValue;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMIComputerName. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return "";
            }
            finally
            {
                conn.Dispose();
            }
        }

        public string WMISiteCode(uint ResourceID)
        {
            Connection conn = new Connection(this.serverName);
            try
            {
                conn.Connect();

                string result = "";

                // The numeric ID goes in unquoted here, unlike the other ResourceID queries.
                string query = "SELECT * FROM SMS_R_SYSTEM WHERE ResourceID = " + ResourceID;
                IResultObject results = conn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                foreach (IResultObject ro in results)
                {
                    // Only the first row and the first assigned site are read; an empty array
                    // throws IndexOutOfRangeException, which the catch turns into an empty string.
                    result = ro["SMSAssignedSites"].StringArrayValue[0].ToString();
                    break;
                }

                return result;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error in GarneRel.Core.WMISiteCode. Error: " + ex.Message, LogLevel.Error, this.logUser);
                return "";
            }
            finally
            {
                conn.Dispose();
            }
            
        }

        /// <summary>
        /// Builds a dotted domain name from the dc= parts of an LDAP path, lower-cased; a path
        /// without them gives an empty string. ldap must not be null, because ToLower is called on
        /// it.
        /// </summary>
        public string GetDomainFromLDAP(string ldap)
        {
            string result = string.Empty;
            string domain = string.Empty;

            // The | operator evaluates both tests; either spelling, "dc=" or "dc =", enables
            // parsing.
            if (ldap.ToLower().Contains("dc=") | ldap.ToLower().Contains("dc ="))
            {
                result = ldap.ToLower();
                // "dc =" is normalized so the per-part test and the +3 offset below work for both
                // spellings.
                result = result.Replace("dc =", "dc=");
                string[] cols = result.Split(',');
                foreach (string col in cols)
                {
                    // Each comma part containing dc= adds its text after dc=, joined by dots:
                    // "ou=pcs,dc=lab,dc=local" gives "lab" then "lab.local".
                    if (col.Contains("dc="))
                        if (domain.Length > 0)
                            domain = domain + "." + col.Substring(col.IndexOf("dc=") + 3);
                        else
                            domain = col.Substring(col.IndexOf("dc=") + 3);
                }
            }

            return domain;
        }

        /// <summary>
        /// Maps a ConfigMgr operating system string to a display name by case-insensitive substring
        /// tests.
        /// </summary>
        public class OperatingSystem
        {
            public static string FriendlyName(string sccmOSName)
            {
                string result = string.Empty;

                // Server strings are tested first, so a server string is never given a client
                // name; the version tests run in the order 5.0, 5.1, 5.2, 6.0, 6.1, 6.2, and the
                // first match wins.
                if (sccmOSName.ToLower().Contains("server"))
                {
                    if (sccmOSName.ToLower().Contains("5.0"))
                        result = "Microsoft Windows 2000 Server";
                    else if (sccmOSName.ToLower().Contains("5.1"))
                        result = "Microsoft Windows Server 2003";
                    else if (sccmOSName.ToLower().Contains("5.2"))
                        result = "Microsoft Windows Server 2003 R2";
                    else if (sccmOSName.ToLower().Contains("6.0"))
                        result = "Microsoft Windows Server 2008";
                    else if (sccmOSName.ToLower().Contains("6.1"))
                        result = "Microsoft Windows Server 2008 R2";
                    else if (sccmOSName.ToLower().Contains("6.2"))
                        result = "Microsoft Windows Server 2012";
                    // "advanced" appends Enterprise to whatever the version tests produced, e.g.
                    // "... Advanced Server 5.2" gives "Microsoft Windows Server 2003 R2
                    // Enterprise"; with no known version the result is " Enterprise".
                    if (sccmOSName.ToLower().Contains("advanced"))
                        result += " Enterprise";
                }
                else if (sccmOSName.ToLower().Contains("5.0"))
                    result = "Microsoft Windows 2000";
                else if (sccmOSName.ToLower().Contains("5.1"))
                    result = "Microsoft Windows XP";
                else if (sccmOSName.ToLower().Contains("5.2"))
                    result = "Microsoft Windows XP x64";
                else if (sccmOSName.ToLower().Contains("6.0"))
                    result = "Microsoft Windows Vista";
                else if (sccmOSName.ToLower().Contains("6.1"))
                {
                    // Edition words are appended independently, e.g. "... Workstation 6.1
                    // Enterprise" gives "Microsoft Windows 7 Enterprise".
                    result = "Microsoft Windows 7";
                    if (sccmOSName.ToLower().Contains("ultimate"))
                        result += " Ultimate";
                    if (sccmOSName.ToLower().Contains("enterprise"))
                        result += " Enterprise";
                }
                else if (sccmOSName.ToLower().Contains("6.2"))
                {
                    // The pro, enterprise and rt tests are independent, so a string containing
                    // several of them gets several suffixes in that order.
                    result = "Microsoft Windows 8";
                    if (sccmOSName.ToLower().Contains("pro"))
                        result += " Pro";
                    if (sccmOSName.ToLower().Contains("enterprise"))
                        result += " Enterprise";
                    if (sccmOSName.ToLower().Contains("rt"))
                        result += " RT";
                }
                else
                    result = sccmOSName;
                // Strings matching no version, client or server, are returned unchanged only on
                // the client side; a server string with no known version returns an empty or
                // Enterprise-only result.
                return result;
            }
        }
    }
}
