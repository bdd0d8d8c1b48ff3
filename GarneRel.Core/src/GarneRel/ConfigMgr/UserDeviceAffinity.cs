using System;
using System.Linq;
using System.Collections.Generic;
using GarneRel.Core;
using GarneRel.Core.DAL;
using ComputerItem = GarneRel.Core.DAL.ComputerItem;
using Computer = GarneRel.Core.DAL.Computer;
using User = GarneRel.Core.DAL.User;
using Microsoft.ConfigurationManagement.ManagementProvider;


namespace GarneRel.ConfigMgr
{
    /// <summary>
    /// Results are kept in instance fields between a Get call and its WithAffinityTypes wrapper.
    /// One instance should therefore not serve concurrent calls.
    /// </summary>
    public class UserDeviceAffinity
    {
        /// <summary>
        /// Available source types for creating user relationships 
        /// </summary>
        public enum Source
        {
            /// <summary>
            /// These numbers are the values returned in the Sources array of a relationship. Enum
            /// names are written verbatim into the source text, for example "Usage_Agent".
            /// </summary>
            Software_Catalog = 1,
            Administrator = 2,
            User = 3,
            Usage_Agent = 4,
            Device_Management = 5,
            OSD = 6,
            Fast_Install = 7,
            Exchange_Server_Connector = 8
        }

        /// <summary>
        /// Path to ConfigMgr site server
        /// </summary>
        private string servername = Settings.ConfigMgr_Server;

        /// <summary>
        /// List of computers and 'source' for the UDA link
        /// </summary>
        private Dictionary<ComputerItem, string> udaComputerList = new Dictionary<ComputerItem, string>();

        /// <summary>
        /// List of users and 'source' for the UDA link
        /// </summary>
        private Dictionary<UserItem, string> udaUserList = new Dictionary<UserItem, string>();


        /// <summary>
        /// Create new UserDeviceAffinity object 
        /// </summary>
        public UserDeviceAffinity()
        { }
        


        /// <summary>
        /// Create new UserDeviceAffinity object
        /// </summary>
        /// <param name="serverName">Path to ConfigMgr site server</param>
        public UserDeviceAffinity(string serverName)
        {
            servername = serverName;
        }
        

        
        /// <summary>
        /// Add a relationship between a given user and computer. Computer can only have 1 primary user.
        /// </summary>
        /// <param name="deviceResourceID">ResourceID of the computer</param>
        /// <param name="uniqueUserName">UniqueUserName of the user</param>
        public void AddRelation(uint deviceResourceID, string uniqueUserName)
        {
            Connection connection = new Connection(servername);

            try
            {
                connection.Connect();

                Dictionary<string, object> wmiParams = new Dictionary<string, object>();

                wmiParams.Add("MachineResourceId", deviceResourceID);
                wmiParams.Add("UserAccountName", uniqueUserName);
                // TypeId 1 marks the link as primary, the same value the readers filter on.
                wmiParams.Add("TypeId", 1u);
                // SourceId 2 corresponds to Source.Administrator, so links made here are reported
                // with that source.
                wmiParams.Add("SourceId", 2u);

                connection.WqlConnection.ExecuteMethod("SMS_UserMachineRelationship", "CreateRelationship", wmiParams);
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so the caller cannot tell whether the link was
                // created.
                Logging.AddNew(LogType.Computer, "Error in ConfigMgr.UserDeviceAffinity.AddRelation Error: " + ex.Message, LogLevel.Error);
            }
            finally
            {
                // Dispose runs in finally, so the connection is released even when Connect or the
                // method call throws.
                connection.Dispose();
            }
        }
        

        
        /// <summary>
        /// Remove a link between a given user and computer
        /// </summary>
        /// <param name="deviceResourceID">ResourceID of the computer</param>
        /// <param name="uniqueUserName">UniqueUserName of the user</param>
        public void RemoveRelation(uint deviceResourceID, string uniqueUserName)
        {
            Connection connection = new Connection(servername);

            try
            {
                connection.Connect();

                // All relationships of the computer are loaded, and the user is filtered in code
                // below.
                string queryName = "SELECT * FROM SMS_UserMachineRelationship WHERE ResourceId = '" + deviceResourceID.ToString() + "'";
                IResultObject queryResultsRelation = connection.WqlConnection.QueryProcessor.ExecuteQuery(queryName);

                foreach (IResultObject item in queryResultsRelation)
                {
                    item.Get();

                    string userName = item["UniqueUserName"].StringValue;
                    // This is an exact, case-sensitive string comparison.
                    if (userName == uniqueUserName)
                    {
                        // Every matching row is deleted, so a user linked through several sources
                        // loses all of those rows.
                        item.Delete();
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed. Rows deleted before the failure stay deleted.
                Logging.AddNew(LogType.Computer, "Error in ConfigMgr.UserDeviceAffinity.RemoveRelation Error: " + ex.Message, LogLevel.Error);
            }
            finally
            {
                connection.Dispose();
            }
        }
        

        
        /// <summary>
        /// Return a list of users related/linked to the given computer
        /// </summary>
        /// <param name="resourceID">ResourceID of the computer</param>
        /// <returns>List of UserItems</returns>
        public List<UserItem> GetLinkedUsers(string resourceID)
        {
            List<UserItem> users = new List<UserItem>();
            // The dictionary is reset on every call so that users from a previous computer never
            // appear in this result.
            udaUserList = new Dictionary<UserItem, string>();

            IList<UserItem> allUsers;
            
            // To speed up the proccess of locating user AD info for the manual links we cache part of the AD in GlobalSettings.
            // If no items are found there we do a 'real' search from the DAL
            // Search for relationships in ConfigMgr DB and match it with our list of User (with all needed AD data). 
            try
            {
                allUsers = GlobalSettings.PortalUserList();

                // A null cache falls back to a full directory read, which is slower but gives the
                // same item type.
                if (allUsers == null) { allUsers = User.GetAll(); };
            }
            catch
            {
                // A failing cache is treated like an empty one rather than failing the whole
                // lookup.
                allUsers = User.GetAll();
            }

            Connection connection = new Connection(servername);

            try
            {
                connection.Connect();

                // Only active rows with both Types and ResourceClientType set are returned.
                // Inactive or incomplete links never reach the loop.
                string query = "SELECT * FROM SMS_UserMachineRelationShip WHERE ResourceID = '" + EscapeWql(resourceID) + "' AND IsActive = 1 AND Types IS NOT NULL AND ResourceClientType IS NOT NULL";
                IResultObject queryResults = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);

                // The counter only identifies the failing record in the log message.
                int processedRecords = 0;
                foreach (IResultObject userRel in queryResults)
                {
                    processedRecords++;
                    try
                    {
                        // Matching on UniqueName is case-insensitive through ToLower on both
                        // sides. A row without UniqueUserName throws here and is handled by the
                        // catch below.
                        if (allUsers.Any(x => x.UniqueName.ToLower() == userRel["UniqueUserName"].StringValue.ToLower()))
                        {
                            UserItem userRelEntry = allUsers.FirstOrDefault(x => x.UniqueName.ToLower() == userRel["UniqueUserName"].StringValue.ToLower());

                            if (userRelEntry != null)
                            {
                                // Types: 1 = 'primary'
                                if (userRel["Types"] != null && userRel["Types"].IsArray)
                                {
                                    int[] types = new int[userRel["Types"].IntegerArrayValue.Length];
                                    types = userRel["Types"].IntegerArrayValue;

                                    try
                                    {
                                        // we only want types=1 (primary users)
                                        if (types.Length > 0 && types[0].ToString() == "1")
                                        {
                                            if (userRel["Sources"] != null && userRel["Sources"].IsArray)
                                            {
                                                string sources = string.Empty;

                                                int[] vSources = new int[userRel["Sources"].IntegerArrayValue.Length];
                                                vSources = userRel["Sources"].IntegerArrayValue;

                                                for (int i = 0; i < vSources.Length; i++)
                                                {
                                                    // The source numbers are joined into readable text,
                                                    // for example Sources {2, 4} gives "Administrator,
                                                    // Usage_Agent". A number without an enum member,
                                                    // such as 9, is written as "9".
                                                    if (sources == string.Empty)
                                                        sources = ((UserDeviceAffinity.Source)vSources[i]).ToString();
                                                    else
                                                        sources = sources + ", " + ((UserDeviceAffinity.Source)vSources[i]).ToString();
                                                }

                                                // Might be to duplicated entries with different source ID, its correct that there are 2 entries in DB so we need to take of that situation
                                                if (!users.Any(x => x.ResourceID == userRelEntry.ResourceID))
                                                {
                                                    users.Add(userRelEntry);
                                                    udaUserList.Add(userRelEntry, sources);
                                                }
                                                else
                                                {
                                                    // duplicate entry, skip it!
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logging.AddNew(LogType.Computer, "Unable to process relationship data for user '" + userRel["UniqueUserName"].StringValue + "'. " + ex.Message, LogLevel.Error);
                                    }
                                }
                            }
                            else
                            {
                                Logging.AddNew(LogType.Computer, "Unable to locate the user '" + userRel["UniqueUserName"].StringValue + "'.", LogLevel.Error);
                            }
                        }
                        else
                        {
                            // This covers users missing from the cached or directory list, which
                            // can also happen when the portal account cannot read them.
                            Logging.AddNew(LogType.Computer, "ResourceID for user '" + userRel["UniqueUserName"].StringValue + "' could not be found in the user list. If exist the user might not have permissions.", LogLevel.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Computer, "Error loading primary users. Error occured in round " + processedRecords + ". " + ex.Message, LogLevel.Error);
                        // One failing record stops the loop. Users added before it are still
                        // returned.
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                // On a connection or query failure the list returned may be empty or partial, and
                // no exception reaches the caller.
                Logging.AddNew(LogType.Computer, "Error in GetLinkedUsers. Error: " + ex.Message, LogLevel.Error);
            }
            finally
            {
                connection.Dispose();
            }

            return users;
        }
        

        
        /// <summary>
        /// Return a list of computers related/linked to the given user
        /// </summary>
        /// <param name="uniqueUserName">UniqueUserName of the user</param>
        /// <returns>List of ComputerItems</returns>
        public List<ComputerItem> GetLinkedComputers(string uniqueUserName)
        {
            List<ComputerItem> computers = new List<ComputerItem>();
            // The dictionary is reset on every call so that computers from a previous user never
            // appear in this result.
            udaComputerList = new Dictionary<ComputerItem, string>();

            Connection connection = new Connection(servername);
            
            try
            {
                connection.Connect();

                // Quotes and backslashes are escaped as in EscapeWql. A null name throws here and
                // ends in the outer catch with an empty list.
                string query = "SELECT * FROM SMS_UserMachineRelationShip WHERE UniqueUserName = '" + uniqueUserName.Replace(@"\", @"\\").Replace("'", @"\'") + "' AND IsActive = 1 AND Types IS NOT NULL AND ResourceClientType IS NOT NULL";
                IResultObject queryResults = connection.WqlConnection.QueryProcessor.ExecuteQuery(query);

                int processedRecords = 0;

                IList<ComputerItem> allComputers;

                // To speed up the proccess of locating computer AD info for the manual links we cache part of the AD in GlobalSettings.
                // If no items are found there we do a 'real' search from the DAL
                // Search for relationships in ConfigMgr DB and match it with our list of Device (with all needed AD data). 
                try
                {
                    // The computer list is loaded after the query has been issued. A failure in
                    // Computer.GetAll is caught only by the outer catch.
                    allComputers = GlobalSettings.PortalComputerList();

                    if (allComputers == null) { allComputers = Computer.GetAll(); };
                }
                catch
                {
                    allComputers = Computer.GetAll();
                }

                foreach (IResultObject devRel in queryResults)
                {
                    processedRecords++;
                    try
                    {
                        // Computers are matched by name case-insensitively, not by ResourceID,
                        // because the directory items are keyed by name.
                        if (allComputers.Any(x => x.Name.ToLower() == devRel["ResourceName"].StringValue.ToLower()))
                        {
                            ComputerItem devRelEntry = allComputers.FirstOrDefault(x => x.Name.ToLower() == devRel["ResourceName"].StringValue.ToLower());

                            if (devRelEntry != null)
                            {
                                // Types: 1 = 'primary'
                                if (devRel["Types"] != null && devRel["Types"].IsArray)
                                {
                                    int[] types = new int[devRel["Types"].IntegerArrayValue.Length];
                                    types = devRel["Types"].IntegerArrayValue;

                                    try
                                    {
                                        // we only want types=1 (primary users)
                                        if (types.Length > 0 && types[0].ToString() == "1")
                                        {
                                            if (devRel["Sources"] != null && devRel["Sources"].IsArray)
                                            {
                                                string sources = string.Empty;

                                                int[] vSources = new int[devRel["Sources"].IntegerArrayValue.Length];
                                                vSources = devRel["Sources"].IntegerArrayValue;

                                                for (int i = 0; i < vSources.Length; i++)
                                                {
                                                    if (sources == string.Empty)
                                                        sources = ((UserDeviceAffinity.Source)vSources[i]).ToString();
                                                    else
                                                        sources = sources + ", " + ((UserDeviceAffinity.Source)vSources[i]).ToString();
                                                }

                                                // Might be to duplicated entries with different source ID, its correct that there are 2 entries in DB so we need to take of that situation
                                                if (!computers.Any(x => x.ResourceID == devRelEntry.ResourceID))
                                                {
                                                    computers.Add(devRelEntry);
                                                    udaComputerList.Add(devRelEntry, sources);
                                                }
                                                else
                                                {
                                                    // duplicate entry, skip it!
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        Logging.AddNew(LogType.Computer, "Unable to process relationship data for device '" + devRel["ResourceName"].StringValue + "'. " + ex.Message, LogLevel.Error);
                                    }
                                }
                            }
                            else
                            {
                                Logging.AddNew(LogType.Computer, "Unable to locate the device '" + devRel["ResourceName"].StringValue + "'.", LogLevel.Error);
                            }
                        }
                        else
                        {
                            Logging.AddNew(LogType.Computer, "ResourceID for device '" + devRel["ResourceName"].StringValue + "' could not be found in the computer list. If exist the user might not have permissions.", LogLevel.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.Computer, "Error loading primary users. Error occured in round " + processedRecords + ". " + ex.Message, LogLevel.Error);
                        // One failing record stops the loop. Computers added before it are still
                        // returned.
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                // On failure the list returned may be empty or partial, and the error is only
                // logged.
                Logging.AddNew(LogType.Computer, "Error in GetLinkedComputers. Error: " + ex.Message, LogLevel.Error);
            }
            finally
            {
                connection.Dispose();
            }

            return computers;
        }
        

        
        /// <summary>
        /// Return a Dictionary of users related to the given computer with their 'source'
        /// </summary>
        /// <param name="resourceID">ResourceID of the computer</param>
        /// <returns>Dictionary of UserItem(s) with and their 'source'</returns>
        public Dictionary<UserItem, string> GetLinkedUsersWithAffinityTypes(string resourceID)
        {
            // The returned dictionary is filled only as a side effect of GetLinkedUsers. That call
            // must run first, and its list result is discarded.
            GetLinkedUsers(resourceID);

            return udaUserList;
        }
        

        
        /// <summary>
        /// Return a Dictionary with related computers with their 'source'
        /// </summary>
        /// <param name="resourceID">UniqueUserName of the user</param>
        /// <returns>Dictionary of ComputerItem(s) with and their 'source'</returns>
        public Dictionary<ComputerItem, string> GetLinkedComputersWithAffinityTypes(string resourceID)
        {
            // The dictionary is filled as a side effect of GetLinkedComputers, and despite the
            // parameter name the value is a UniqueUserName. Each call replaces the field with a
            // new dictionary, so a dictionary returned earlier keeps its old contents.
            GetLinkedComputers(resourceID);

            return udaComputerList;
        }

        /// <summary>
        /// Escape a value for use inside a quoted WQL string
        /// </summary>
        private static string EscapeWql(string value)
        {
            // A null value is returned unchanged. When it is concatenated into a query it becomes
            // an empty string, so the filter reads ResourceID = ''.
            if (value == null)
                return null;

            // Backslashes must be doubled before quotes are escaped. Otherwise the backslash added
            // in front of each quote would be doubled as well. For example, O'Brien becomes
            // O\'Brien and a\b becomes a\\b.
            return value.Replace(@"\", @"\\").Replace("'", @"\'");
        }

    }

}
