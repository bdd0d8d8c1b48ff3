/*
 * Imports a batch of computers into MDT and ConfigMgr, and wraps the ConfigMgr WMI calls that this
 * import and other callers need. Import walks the list set through Computers. For each computer it
 * creates the MDT record and sets its properties. Then, when the computer's site code maps to a
 * site server, it finds or creates the ConfigMgr record by MAC address and adds it to the target
 * collection, retrying while the record does not show up. Every WMI helper calls Connect first,
 * which replaces the shared WQLConn with a new connection to whatever _serverName holds at that
 * moment. Dispose releases the last connection, and Import calls it in its finally block.
 */
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using GarneRel.Core.DataObjects;

namespace GarneRel.Core.Threads
{
    public class ImportComputerThread
    {
        /// <summary>
        /// Write-only. Import reads _computers directly, so if this was never set the foreach over
        /// a null list throws into Import's outer catch and nothing is imported.
        /// </summary>
        public List<ComputerItem> Computers
        {
            set
            {
                _computers = value;
            }
        }

        /// <summary>
        /// Passed to every Logging.AddNew call so log entries are attributed to this user; no
        /// constructor sets it, so it stays null unless assigned.
        /// </summary>
        public string logUserName;

        /// <summary>
        /// WMI class name written into every direct membership rule this class builds.
        /// </summary>
        string resourceClassName = "SMS_R_System";
        /// <summary>
        /// Shared by all WMI helpers; each Connect disposes it and replaces it, and it is null
        /// after a connect attempt that returned false.
        /// </summary>
        private WqlConnectionManager WQLConn = null;

        private Log log = new Log();
        /// <summary>
        /// Server that Connect targets; set by the constructors and overwritten inside Import with
        /// a site's server, which then stays in effect for every later call on this instance.
        /// </summary>
        string _serverName = "";
        List<ComputerItem> _computers = null;

        public ImportComputerThread()
        {
            _serverName = Settings.ConfigMgr_Server;
        }

        public ImportComputerThread(string serverName) 
        {
            this._serverName = serverName;
        }

        // Escapes a value for use inside a quoted WQL string or object path
        private static string EscapeWql(string value)
        {
            if (value == null) return null;
            // Backslashes are doubled before quotes are escaped, so the backslash added for a
            // quote is not doubled again: a\b'c becomes a\\b\'c. A null input returns null, which
            // string concatenation turns into an empty string inside the query.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        // Connect to WMI
        private bool Connect()
        {
            try
            {
                // Every call drops the current connection before opening a new one, so a helper
                // that calls another helper (WMICreateDirectRule calling WMIComputerName) connects
                // more than once.
                if (WQLConn != null) { WQLConn.Dispose(); }
                SmsNamedValuesDictionary namedValues = new SmsNamedValuesDictionary();

                WqlConnectionManager c = new WqlConnectionManager(namedValues);

                // On success the new manager becomes WQLConn; on failure it is disposed and
                // WQLConn is set to null, so the caller's next WQLConn use throws and lands in
                // that caller's catch.
                if (c.Connect(_serverName))
                {
                    WQLConn = c;
                    return true;
                }
                else
                {
                    c.Dispose();
                    WQLConn = null;
                    return false;
                }
            }
            catch (SmsException ex)
            {
                // SMS and authorization errors are rethrown as plain Exception carrying the
                // original message; any other exception type passes through unchanged.
                throw new Exception("Failed to connect. Error: " + ex.Message);
            }
            catch (UnauthorizedAccessException uae)
            {
                throw new Exception("Failed to authenticate. Error:" + uae.Message);
            }
        }

        public void Dispose()
        {
            try { if (WQLConn != null) { WQLConn.Dispose(); } }
            catch { }
        }

        // Create a collection direct membership rule
        public bool WMICreateDirectRule(string CollectionID, uint ResourceID)
        {
            try
            {
                // Resolved before this method's own Connect because WMIComputerName connects by
                // itself; an unknown ID or a failed query gives an empty rule name.
                string ruleName = WMIComputerName(ResourceID);
                Connect();
                IResultObject mycollection = WQLConn.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(CollectionID) + "'");

                IResultObject directRule = WQLConn.CreateInstance("SMS_CollectionRuleDirect");
                //directRule is embeddec property. Which stores client info.
                directRule["ResourceClassName"].StringValue = this.resourceClassName;
                // The resource ID is written as a 64-bit value; the rule links this system
                // resource to the collection.
                directRule["ResourceID"].LongValue = ResourceID;
                directRule["RuleName"].StringValue = ruleName;

                Dictionary<string, object> inArgsAddCR = new Dictionary<string, object>();
                inArgsAddCR.Add("collectionRule", directRule);
                //execute method AddMembershipRule() of the Collection Class
                IResultObject outArgsAddCR = mycollection.ExecuteMethod("AddMembershipRule", inArgsAddCR);

                //After adding membership rule, we need to call RequestRefresh(By default IncludeSubCollections =False) to List all
                //future collection memberships of the given collection.
                Dictionary<string, object> inArgsRefreshMem = new Dictionary<string, object>();
                // With IncludeSubCollections false only this collection is refreshed, and the
                // refresh runs only after AddMembershipRule has returned.
                inArgsRefreshMem.Add("IncludeSubCollections", false);
                mycollection.ExecuteMethod("RequestRefresh", inArgsRefreshMem);

                return true;
            }
            catch
            {
                // Any failure, in connecting, the collection lookup or either method call, is
                // logged without details and reported as false.
                Logging.AddNew(LogType.Computer, "An unknown error occurred when creating direct membership rule!", LogLevel.Error, logUserName);
                return false;
            }
        }

        // Delete a collection direct membership rule
        public void WMIDeleteDirectRule(string collectionID, string netBiosName)
        {
            try
            {
                Connect();
                IResultObject collection = WQLConn.GetInstance("SMS_Collection.CollectionID='" + EscapeWql(collectionID) + "'");

                List<IResultObject> ConfigmgrClientsMemRules = collection.GetArrayItems("CollectionRules");
                // Every rule whose RuleName equals netBiosName exactly (ordinal, case-sensitive)
                // is deleted, so duplicate rules for the same name are all removed; no match
                // leaves the collection untouched.
                foreach (IResultObject each in ConfigmgrClientsMemRules)
                {
                    if (each["RuleName"].StringValue.Equals(netBiosName))
                    {
                        //each should be casted to IResultObject as it contains client info
                        Dictionary<string, object> inargs_DeleteRule = new Dictionary<string, object>();
                        inargs_DeleteRule.Add("collectionRule", each);
                        collection.ExecuteMethod("DeleteMembershipRule", inargs_DeleteRule);
                    }
                }
            }
            catch (SmsException ex)
            {
                // Only SmsException is rewrapped; other exceptions, including a failed Connect,
                // reach the caller as they are.
                throw new Exception("Failed to delete collection membership. Error: " + ex.Message);
            }
        }

        // Create a computer object in ConfigMgr
        public uint WMICreateComputer(string NetBiosName, string MacAddress)
        {
            try
            {
                Connect();

                // A null MAC is rejected with ArgumentNullException, which the SmsException
                // handler below does not catch, so it reaches the caller; an empty string is
                // allowed and sent unchanged.
                if (MacAddress == null)
                {
                    throw new ArgumentNullException("MAC Address must be defined!");
                }
                else
                {
                    // Convert MAC Address format to use :
                    if (!string.IsNullOrEmpty(MacAddress))
                    {
                        // Dashes become colons, e.g. 00-1A-2B-3C-4D-5E is sent as
                        // 00:1A:2B:3C:4D:5E; a MAC already in colon form is unchanged.
                        MacAddress = MacAddress.Replace("-", ":");
                    }
                }

                Dictionary<string, object> inargs = new Dictionary<string, object>();
                inargs.Add("NetbiosName", NetBiosName);
                inargs.Add("MACAddress", MacAddress);
                // Asks ImportMachineEntry to create a new entry rather than overwrite an existing
                // record.
                inargs.Add("OverwriteExistingRecord", false);
                IResultObject newRes = WQLConn.ExecuteMethod("SMS_Site", "ImportMachineEntry", inargs);

                Logging.AddNew(LogType.Computer, "Successfully created computer " + NetBiosName + " in ConfigMgr.", LogLevel.Information, logUserName);

                // Only sites older than 2012 get the explicit direct rule on collection SMS00001,
                // which the log calls All Systems; on 2012 and later no rule is created here.
                if (!GlobalSettings.IsConfigMgr2012Plus())
                {
                    IResultObject mycollection = WQLConn.GetInstance("SMS_Collection.collectionId='SMS00001'");
                    IResultObject directRule = WQLConn.CreateEmbeddedObjectInstance("SMS_CollectionRuleDirect");
                    directRule["ResourceClassName"].StringValue = this.resourceClassName;
                    directRule["ResourceID"].IntegerValue = newRes["ResourceID"].IntegerValue;
                    directRule["RuleName"].StringValue = NetBiosName;

                    Dictionary<string, object> inArgsAddCR = new Dictionary<string,object>();
                    inArgsAddCR.Add("collectionRule", directRule);

                    mycollection.ExecuteMethod("AddMembershipRule", inArgsAddCR);

                    Logging.AddNew(LogType.Computer, "Successfully added computer " + NetBiosName + " to All Systems collection.", LogLevel.Information, logUserName);
                }

                // The new ResourceID is cast to uint; 0 is returned on SmsException and marks
                // failure.
                return (uint)newRes["ResourceID"].LongValue;
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Computer, "Failed to create computer: " + NetBiosName + ". Error: " + ex.Message, LogLevel.Error, logUserName);
                return 0;
            }
        }

        // Delete a computer object in ConfigMgr
        public void WMIDeleteComputer(uint ResourceID)
        {
            try
            {
                Connect();
                IResultObject DelRes = WQLConn.GetInstance("SMS_R_SYSTEM.ResourceID='" + ResourceID + "'");
                // Loads the system through its object path and deletes every object enumerated
                // from the result.
                foreach (IResultObject each in DelRes) each.Delete();
            }
            catch (SmsException ex)
            {
                throw new Exception("Failed to modify the computer" + ex.Message);
            }
        }

        // Remove the PXE advertisement on a computer
        public bool WMIClearPxeAdvertisement(uint ResourceID)
        {
            try
            {
                Connect();

                // Build the array with system ResourceID
                List<uint> ResIDs = new List<uint>();
                // ClearLastNBSAdvForMachines takes an array of IDs, so the single ID is wrapped in
                // a one-element array.
                ResIDs.Add(ResourceID);

                Dictionary<string, object> inargs = new Dictionary<string, object>();
                inargs.Add("ResourceIDs", ResIDs.ToArray());

                IResultObject clearAdvVariable = WQLConn.ExecuteMethod("SMS_Collection", "ClearLastNBSAdvForMachines", inargs);

                // Success needs a result object with StatusCode 0; a null result or any other code
                // gives false, and SMS errors are logged and also give false.
                if (clearAdvVariable == null || clearAdvVariable["StatusCode"].IntegerValue != 0)
                {
                    return false;
                }

                return true;
            }
            catch (SmsException ex)
            {
                Logging.AddNew(LogType.Computer, ex.Message, LogLevel.Error, logUserName);
                return false;
            }  
        }
        public bool WMIClearPxeAdvertisement(string NetBiosName)
        {
            try
            {
                // WMIComputerID returns 0 when no non-obsolete system has this name and throws on
                // query errors; both end in false.
                uint ResourceID = WMIComputerID(NetBiosName);
                if (ResourceID != 0)
                {
                    return WMIClearPxeAdvertisement(ResourceID);
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        // Threaded creation of computers
        public void Import()
        {
            try
            {
                //*************** Get Sites ***************
                Dictionary<string, string> SitesList = new Dictionary<string, string>();
                // Maps each site code to its server name. A repeated SiteCode makes Add throw,
                // which lands in the outer catch and ends the import before any computer is
                // processed.
                DataTable sitesDT = GarneRel.ConfigMgr.Query.GetSites();
                foreach (DataRow row in sitesDT.Rows)
                {
                    SitesList.Add(row["SiteCode"].ToString(), row["ServerName"].ToString());
                }
                //*****************************************

                ImportComputerThread ict = new ImportComputerThread(Settings.ConfigMgr_Server);

                foreach (ComputerItem aComputer in _computers)
                {
                    // Each computer has its own try, so a failure is logged with that computer's
                    // name and the loop moves on to the next one.
                    try
                    {
                        string serverToUse = "";
                        if (SitesList.ContainsKey(aComputer.SiteCode)) serverToUse = SitesList[aComputer.SiteCode];

                        //********** Create Computer in MDT *********
                        Logging.AddNew(LogType.Computer, "**************** Creating Computer ****************", LogLevel.Information, logUserName);

                        GarneRel.MDT.Query.CreateComputer(aComputer.ComputerName, aComputer.AssetTag, aComputer.Uuid, aComputer.SerialNumber, aComputer.MacAddress);
                        Logging.AddNew(LogType.Computer, "Successfully created computer " + aComputer.ComputerName + " in MDT", LogLevel.Information, logUserName);

                        // The MDT ID is looked up by matching Description to ComputerName, and
                        // every property update below targets that ID.
                        int mdtComputerID = GarneRel.MDT.Query.ComputerExists("Description", aComputer.ComputerName);
                        // AllowInstall maps to OSInstall YES or NO, and Usmt maps to
                        // UserDataLocation AUTO or NONE; both properties are written in either
                        // case.
                        if (aComputer.AllowInstall) GarneRel.MDT.Query.UpdateComputerProperty(mdtComputerID, "OSInstall", "YES");
                        else GarneRel.MDT.Query.UpdateComputerProperty(mdtComputerID, "OSInstall", "NO");

                        if (aComputer.Usmt) GarneRel.MDT.Query.UpdateComputerProperty(mdtComputerID, "UserDataLocation", "AUTO");
                        else GarneRel.MDT.Query.UpdateComputerProperty(mdtComputerID, "UserDataLocation", "NONE");

                        // Organization Unit
                        GarneRel.MDT.Query.UpdateComputerProperty(mdtComputerID, "MachineObjectOU", aComputer.OrganizationalUnit);
                        // OSDNEWMACHINENAME
                        GarneRel.MDT.Query.UpdateComputerProperty(mdtComputerID, "OSDNEWMACHINENAME", aComputer.ComputerName);
                        // Built from the DC= parts of the OU path, e.g. OU=PCs,DC=corp,DC=com
                        // gives corp.com; an OU with no DC= part yields empty, and JoinDomain is
                        // then not written.
                        string JoinDomain = GetDomainFromLDAP(aComputer.OrganizationalUnit);
                        Logging.AddNew(LogType.Computer, "JoinDomain : " + JoinDomain, LogLevel.Debug, logUserName);
                        if (JoinDomain != string.Empty) GarneRel.MDT.Query.UpdateComputerProperty(mdtComputerID, "JoinDomain", JoinDomain);
                        // MDT Roles (special tasks)
                        if (aComputer.MdtRoles != null) GarneRel.MDT.Query.AddComputerRole(mdtComputerID, aComputer.MdtRoles);
                        //********************************************
                        Computer computer = new Computer();

                        //********** Create Computer in ConfigMgr ********
                        if (serverToUse != "")
                        {
                            // ConfigMgr work happens only when the site code was found in the site
                            // list. Assigning _serverName here points this instance's later
                            // Connect calls, including the lookup in the retry loop, at this
                            // site's server, and the value carries over to the computers that
                            // follow.
                            _serverName = serverToUse;
                            Computer theComputer = new Computer(_serverName);
                            // A record found by MAC address is reused; a new one is created only
                            // when the lookup returns 0.
                            uint resourceID = theComputer.WMIComputerIDByMACAddress(aComputer.MacAddress);
                            if (resourceID == 0)
                            {
                                resourceID = theComputer.CreateComputer(aComputer.ComputerName, aComputer.MacAddress, aComputer.Uuid, false);
                            }
                            //************************************************

                            Logging.AddNew(LogType.Computer, "Resource ID: " + resourceID.ToString() + ", MAC Address: " + aComputer.MacAddress + "; Collection ID: " + aComputer.CollectionID, LogLevel.Debug, logUserName);
                            //*********** Add Direct Rule to Collection ************
                            if (aComputer.CollectionID != "")
                            {
                                // Up to 15 lookups. Only a missing record waits 60 seconds, so
                                // there are at most 14 waits, about 14 minutes. A failed
                                // CreateDirectRule retries at once without waiting.
                                for (int i = 0; i < 15; i++) //Retries for 15 minutes
                                {
                                    // Dashes are turned into colons before the lookup, e.g.
                                    // AA-BB-CC-DD-EE-FF becomes AA:BB:CC:DD:EE:FF; a null MAC is
                                    // passed as null.
                                    resourceID = WMIComputerIDByMACAddress(aComputer.MacAddress == null ? null : aComputer.MacAddress.Replace("-", ":"));
                                    if (resourceID != 0)
                                    {
                                        // With UseWQLQueries the computer name is added to the
                                        // collection's WQL rule instead of a direct rule, and the
                                        // loop ends without checking the result.
                                        if (Settings.UseWQLQueries)
                                        {
                                            // Add rule to WQL
                                            Logging.AddNew(LogType.Computer, "Updating computer " + aComputer.ComputerName + " membership for ListOf WQL rule for OSD Collection", LogLevel.Debug, logUserName);
                                            Core.Collection ccollection = new Collection();
                                            ccollection.AddComputerToListOfWQL(aComputer.CollectionID, aComputer.ComputerName);
                                            break;
                                        }
                                        else
                                        {
                                            //Create direct rule
                                            if (computer.CreateDirectRule(aComputer.CollectionID, uint.Parse(resourceID.ToString())))
                                            {
                                                Logging.AddNew(LogType.Computer, "Successfully added computer " + aComputer.ComputerName + " to OSD Collection", LogLevel.Debug, logUserName);
                                                break;
                                            }
                                            else
                                            {
                                                Logging.AddNew(LogType.Computer, "Unable to add computer " + aComputer.ComputerName + " to OSD Collection", LogLevel.Debug, logUserName);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // On the 15th miss (i == 14) the loop gives up and logs
                                        // this instead of sleeping again.
                                        if (i == 14)
                                        {
                                            Logging.AddNew(LogType.Computer, "Computer " + aComputer.ComputerName + " does not exist, exiting loop.", LogLevel.Debug, logUserName);
                                            break;
                                        }
                                        else
                                        {
                                            Logging.AddNew(LogType.Computer, "Computer " + aComputer.ComputerName + " does not exist, retrying in 1 minute.", LogLevel.Debug, logUserName);
                                            Thread.Sleep(60000);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Computer, "Error while creating computer " + aComputer.ComputerName + " (Details: " + ex.Message + ")", LogLevel.Error, logUserName);
                    }
                } //end foreach
                ict.Dispose();
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "An error occurred while creating computers! Details: " + ex.Message, LogLevel.Error, logUserName);
            }
            finally
            {
                // Releases the connection this instance last opened, which may be to a site server
                // chosen during the loop; the separator line is logged even after a failure.
                Dispose();
                Logging.AddNew(LogType.Computer, "************************************************", LogLevel.Information, logUserName);
            }
        }

        /// <summary>
        /// Stores primaryUser as the PrimaryUser variable on the computer; a failure is logged with
        /// all arguments and not rethrown.
        /// </summary>
        private void SavePrimaryUserToComputer(int computerId, string siteCode, string siteServer, string primaryUser)
        {
            try
            {
                ComputerVariable computerVariable = new ComputerVariable();
                computerVariable.AddVariable(computerId, siteCode, siteServer, "PrimaryUser", primaryUser);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error while saving primaryUser to computer(" + computerId + "," + siteCode + "," + siteServer + "). Value '" + primaryUser + "' Error: " + ex.Message, LogLevel.Error, logUserName);
            }
        }
        /// <summary>
        /// Stores one metadata entry's Variable and Value on the computer; a failure is logged and
        /// reported as false instead of being thrown.
        /// </summary>
        private bool SaveMetadataToComputer(DAL.MetaData.ListEntry tmpMetadataItem, int computerId, string siteCode, string siteServer)
        {
            try
            {
                ComputerVariable computerVariable = new ComputerVariable();
                computerVariable.AddVariable(computerId, siteCode, siteServer, tmpMetadataItem.Variable, tmpMetadataItem.Value);
                return true;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Computer, "Error while saving metadata to computer(" + computerId + "," + siteCode + "," + siteServer + "). Error: " + ex.Message, LogLevel.Error, logUserName);
                return false;
            }
        }

        // Checks to see if a value is an existing computer MAC property
        public bool WMICheckMacProperty(uint ResourceID, string Value)
        {
            try
            {
                Connect();
                bool returnMe = false;

                // Only non-obsolete records are checked; a NULL Obsolete counts as not obsolete.
                string q = "SELECT * FROM SMS_R_SYSTEM WHERE ResourceID = '" + ResourceID + "' AND (Obsolete = 0 OR Obsolete IS NULL)";
                IResultObject result = WQLConn.QueryProcessor.ExecuteQuery(q);

                foreach (IResultObject v in result)
                {
                    string[] MacAddresses = v["MACAddresses"].StringArrayValue;

                    // Every MAC is compared case-insensitively, and the scan continues after a
                    // match. Any exception, including one from a null Value, gives false, the same
                    // as no match.
                    foreach (string MacAddress in MacAddresses)
                        if (MacAddress.ToLower() == Value.ToLower())
                            returnMe = true;
                }

                return returnMe;
            }
            catch
            {
                return false;
            }
        }

        // Returns the computer ID
        public uint WMIComputerID(string ComputerName)
        {
            try
            {
                Connect();
                uint returnMe = 0;

                string q = "SELECT * FROM SMS_R_SYSTEM WHERE Name = '" + EscapeWql(ComputerName) + "' AND (Obsolete = 0 OR Obsolete IS NULL)";
                IResultObject result = WQLConn.QueryProcessor.ExecuteQuery(q);

                // If several non-obsolete systems share the name, the ID of the last row wins; no
                // row leaves 0.
                foreach (IResultObject v in result)
                {
                    returnMe = (uint)v["ResourceID"].LongValue;
                }

                return returnMe;
            }
            catch (Exception ex)
            {
                // Wraps every failure, including a failed Connect, in a new Exception, so callers
                // such as WMIClearPxeAdvertisement(string) have to catch it.
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }
        public List<uint> WMIGetAllComputerIDs(string ComputerName, bool ObsoleteOnly)
        {
            try
            {
                Connect();
                List<uint> returnMe = new List<uint>();

                string q = "SELECT * FROM SMS_R_SYSTEM WHERE Name = '" + EscapeWql(ComputerName) + "'";
                // With ObsoleteOnly false no Obsolete filter is applied, so active and obsolete
                // records are both returned; with true only Obsolete = 1 records are returned.
                if (ObsoleteOnly) q += " AND (Obsolete = 1)";
                IResultObject result = WQLConn.QueryProcessor.ExecuteQuery(q);

                foreach (IResultObject v in result)
                {
                    returnMe.Add((uint)v["ResourceID"].LongValue);
                }

                return returnMe;
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }

        // Returns the computer ID
        public uint WMIComputerIDByMACAddress(string MACAddress)
        {
            try
            {
                Connect();
                uint returnMe = 0;

                // The MAC is matched exactly as given, with no reformatting here; Import converts
                // dashes to colons before calling.
                string q = "SELECT * FROM SMS_R_SYSTEM WHERE MACAddresses = '" + EscapeWql(MACAddress) + "' AND (Obsolete = 0 OR Obsolete IS NULL)";
                IResultObject result = WQLConn.QueryProcessor.ExecuteQuery(q);

                // With several matches the last row's ID is returned; no match returns 0.
                foreach (IResultObject v in result)
                {
                    returnMe = (uint)v["ResourceID"].LongValue;
                }

                return returnMe;
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }
        public List<uint> WMIGetAllComputerIDsByMACAddress(string MACAddress, bool ObsoleteOnly)
        {
            try
            {
                Connect();
                List<uint> returnMe = new List<uint>();

                // Same filter rule as WMIGetAllComputerIDs: without ObsoleteOnly, obsolete and
                // current records sharing the MAC are all listed.
                string q = "SELECT * FROM SMS_R_SYSTEM WHERE MACAddresses = '" + EscapeWql(MACAddress) + "'";
                if (ObsoleteOnly) q += " AND (Obsolete = 1)";
                IResultObject result = WQLConn.QueryProcessor.ExecuteQuery(q);

                foreach (IResultObject v in result)
                {
                    returnMe.Add((uint)v["ResourceID"].LongValue);
                }

                return returnMe;
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to execute query. Error: " + ex.Message);
            }
        }

        // Gets a booleon to see if the computer is active in ConfigMgr
        public bool WMIIsActive(string ComputerName)
        {
            try
            {
                Connect();
                bool returnMe = false;

                // True when at least one system with this name has Active = 1; a query failure
                // also gives false, so errors look the same as an inactive machine.
                string q = "SELECT * FROM SMS_R_SYSTEM WHERE Name = '" + EscapeWql(ComputerName) + "' AND Active = 1";
                IResultObject result = WQLConn.QueryProcessor.ExecuteQuery(q);

                foreach (IResultObject v in result)
                {
                    returnMe = true;
                }

                return returnMe;
            }
            catch
            {
                return false;
            }
        }

        // Returns the computer name
        public string WMIComputerName(uint ResourceID)
        {
            try
            {
                Connect();
                string returnMe = "";

                // No Obsolete filter here. If several rows come back the last Name wins, and no
                // match or any error gives an empty string.
                string q = "SELECT * FROM SMS_R_SYSTEM WHERE ResourceID = " + ResourceID;
                IResultObject result = WQLConn.QueryProcessor.ExecuteQuery(q);

                foreach (IResultObject v in result)
                {
                    returnMe = v["Name"].StringValue;
                }

                return returnMe;
            }
            catch
            {
                return "";
            }
        }

        // Returns the key value of the first site
        public string WMISiteCode(uint ResourceID)
        {
            try
            {
                Connect();
                string returnMe = "";

                string q = "SELECT * FROM SMS_R_SYSTEM WHERE ResourceID = " + ResourceID;
                IResultObject result = WQLConn.QueryProcessor.ExecuteQuery(q);

                foreach (IResultObject r in result)
                {
                    // Takes the first assigned site of the first row and stops; an empty or
                    // missing SMSAssignedSites array throws and yields an empty string.
                    returnMe = r["SMSAssignedSites"].StringArrayValue[0].ToString();
                    break;
                }

                return returnMe;
            }
            catch
            {
                return "";
            }
        }

        public string GetDomainFromLDAP(string ldap)
        {
            string returnMe = string.Empty;
            try
            {
                string workingValue = string.Empty;

                // Lowercases the path, turns "dc =" into "dc=", splits on commas and joins the
                // text after each dc= with dots: OU=PCs,DC=Corp,DC=Example,DC=com gives
                // corp.example.com. The result is always lowercase; a path without DC parts gives
                // empty, and a null path throws inside the try and also gives empty.
                if (ldap.ToLower().Contains("dc=") | ldap.ToLower().Contains("dc ="))
                {
                    workingValue = ldap.ToLower();
                    workingValue = workingValue.Replace("dc =", "dc=");
                    string[] splitChar = { "," };
                    string[] theAnswer = workingValue.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var returned in theAnswer)
                    {
                        if (returned.Contains("dc="))
                            if (returnMe.Length > 0) returnMe = returnMe + "." + returned.Substring(returned.IndexOf("dc=") + 3);
                            else returnMe = returned.Substring(returned.IndexOf("dc=") + 3);
                    }
                }
            }
            catch {}

            return returnMe;
        }
    }
}
