/*
 * Copies user records from the ConfigMgr database into the portal database. SyncConfigMgrUsers
 * first compares the ConfigMgr User_DISC table's last-update time with the time remembered from
 * the previous run. It goes ahead when that time is newer, when it cannot be read, or when
 * CacheService.forceUpdate is set. It then matches users by SID, updating portal rows that exist
 * and inserting new ones, and finally deletes portal users whose SID no longer appears in
 * ConfigMgr. GetPrimaryDevices supplies the primary computer written with each update or insert.
 */
namespace GarneRel.Caching.Service
{
    #region usings

    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Diagnostics;
    using System.Data.SqlClient;
    using System.ServiceModel;
    using System.Timers;
    using System.Net.NetworkInformation;
    using GarneRel.Core.DAL;

    #endregion usings

    public class Users
    {
        #region Variables

        /// <summary>
        /// Created once when the type is first used, with the connection string read at that
        /// moment; every update and insert goes through it.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GarneRel.Core.GlobalSettings.DBConnString);
        /// <summary>
        /// When true, each generated UPDATE or INSERT statement is written to the progress log
        /// before it runs.
        /// </summary>
        public static bool _debug = false;
        /// <summary>
        /// Checked before each ConfigMgr row; SyncConfigMgrUsers resets it to false on entry, so a
        /// cancel only affects a run already in progress.
        /// </summary>
        private static bool _isCancelled = false;
        /// <summary>
        /// Last User_DISC timestamp seen, kept across runs; starting at DateTime.MinValue, any real
        /// timestamp on the first run is newer and triggers a sync.
        /// </summary>
        private static DateTime _configMgrDbLastUpdated = DateTime.MinValue;

        #endregion Variables

        /// <summary>
        /// Sync ConfigMgr users into the Portal database
        /// </summary>
        /// <returns></returns>
        public static bool SyncConfigMgrUsers()
        {
            _isCancelled = false;
            try
            {
                service.classes.Log.WriteProgress("UserTask : SyncConfigMgrUsers : Preparing to get list of users from ConfigMgr to Portal.");
                bool doUpdate = false;

                // Reading the table timestamp needs the SQL VIEW SERVER STATE permission; without
                // it the method cannot tell whether anything changed and always syncs.
                if (GarneRel.ConfigMgr.Query.HasViewStatePermission())
                {
                    DateTime dt = GarneRel.ConfigMgr.Query.GetLastTableUpdate("User_DISC");

                    // 1 January 1970 marks a timestamp that could not be read. Example: if the
                    // query returns 1970-01-01, the sync runs and the current time is stored, so a
                    // later real timestamp older than that stored time skips the sync.
                    if (dt == new DateTime(1970, 1, 1) | _configMgrDbLastUpdated == new DateTime(1970, 1, 1))
                    {
                        if (dt == new DateTime(1970, 1, 1))
                        {
                            service.classes.Log.WriteProgress("UserTask : Users.SyncConfigMgrUsers : Unable to retrieve LastUpdate timestamp on table 'User_DISC'. Doing update anyway.");
                            doUpdate = true;
                            _configMgrDbLastUpdated = System.DateTime.Now;
                        }
                        else if (dt == new DateTime(2010, 1, 1))
                        {
                            if (_debug) service.classes.Log.WriteProgress("(Debug)ComputerTask : SyncComputersSCCM : Table [System_DISC] last updated is null, signal full scan.");
                            doUpdate = true;
                        }
                        if (_configMgrDbLastUpdated == new DateTime(1970, 1, 1))
                            doUpdate = true;
                    }
                    else
                    {
                        // Normal path: sync only when the table changed since the last seen
                        // timestamp. Example: stored 10:00 and dt 10:00 skips; dt 10:05 syncs and
                        // stores 10:05.
                        if (dt > _configMgrDbLastUpdated || dt.Equals(new DateTime(1970,1,1)))
                        {
                            doUpdate = true;
                            _configMgrDbLastUpdated = dt;
                        }
                    }
                }
                else
                {
                    service.classes.Log.WriteProgress("UserTask : Users.SyncConfigMgrUsers : SQL permission 'VIEW SERVER STATE' has not been granted to caller, cannot retrieve LastUpdate timestamp on table 'User_DISC'. Doing update anyway.");
                    doUpdate = true;
                }

                // A forced update runs even when the table is unchanged.
                if (doUpdate | CacheService.forceUpdate)
                {
                    if (CacheService.forceUpdate) service.classes.Log.WriteProgress("UserTask : A request for forcing updates on all user data found.");
                    DataTable db_UsersPortal = GarneRel.Core.Query.GetUsers();
                    service.classes.Log.WriteProgress("UserTask : Got " + db_UsersPortal.Rows.Count + " users from Portal.");
                    DataTable db_UsersSCCM = GarneRel.ConfigMgr.Query.GetAllUsers();
                    service.classes.Log.WriteProgress("UserTask : Got " + db_UsersSCCM.Rows.Count + " users from ConfigMgr.");

                    // Adding in pertinent information to a Hash table. While going through it, store ResourceID into a user string
                    Dictionary<string, string> resourceIdBySid = new Dictionary<string, string>();
                    string sid = string.Empty;
                    string resourceId = string.Empty;
                    string value;

                    try
                    {
                        // Maps each portal SID to its ResourceID, keeping the first row for a
                        // duplicate SID. An exception ends the loop, so later portal rows are left
                        // out of the map and those users reach the insert branch, where
                        // User.GetFromSID is checked before inserting.
                        foreach (DataRow dbUserRow in db_UsersPortal.Rows)
                        {
                            sid = dbUserRow["SID"].ToString();

                            resourceId = dbUserRow["ResourceID"].ToString();

                            if (!resourceIdBySid.TryGetValue(sid, out value))
                            {
                                resourceIdBySid.Add(sid, resourceId);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        service.classes.Log.WriteError(ex, "UserTask : Error in 'Users.SyncConfigMgrUsers': Error adding portal users to SID|ResourceID dictionary (" + sid + "|" + resourceId + ").");
                    }
                    service.classes.Log.WriteProgress("UserTask : Looping through users from ConfigMgr and check their existence in the portal.");
                    foreach (DataRow sccmUserRow in db_UsersSCCM.Rows)
                    {
                        // A cancel returns false at once, leaving the remaining rows and the
                        // delete phase undone; rows already written stay written.
                        if (_isCancelled) return false;

                        // SID already in the portal: the mapped columns are overwritten from
                        // ConfigMgr, and the WHERE on SID updates every portal row with that SID.
                        if (resourceIdBySid.TryGetValue(sccmUserRow["SID0"].ToString(), out value))
                        {
                            UpdateQueryBuilder uqb = new UpdateQueryBuilder();
                            uqb.Table = String.Format("[{0}]", UserItem.TableName);
                            uqb.SetField(UserItem.Field.ResourceID.ToString(), sccmUserRow["ItemKey"].ToString());
                            uqb.SetField(UserItem.Field.Name.ToString(), sccmUserRow["User_Name0"].ToString());
                            uqb.SetField(UserItem.Field.Domain.ToString(), sccmUserRow["Windows_NT_Domain0"].ToString());
                            uqb.SetField(UserItem.Field.UPN.ToString(), sccmUserRow["User_Principal_Name0"].ToString());
                            uqb.SetField(UserItem.Field.UniqueName.ToString(), sccmUserRow["Unique_User_Name0"].ToString());
                            uqb.SetField(UserItem.Field.SID.ToString(), sccmUserRow["SID0"].ToString());
                            uqb.SetField(UserItem.Field.FullName.ToString(), sccmUserRow["Full_User_Name0"].ToString());
                            uqb.SetField(UserItem.Field.DistinguishedName.ToString(), sccmUserRow["Distinguished_Name0"].ToString());
                            uqb.SetField(UserItem.Field.Mail.ToString(), sccmUserRow["Mail0"].ToString());
                            // *** Move this column to the end of the list for the load balancing + HA environment
                            try
                            {
                                // GetPrimaryDevices catches its own errors and returns an empty
                                // string, so the field is normally set, possibly to empty.
                                string primaryDevice = GetPrimaryDevices(sccmUserRow["Unique_User_Name0"].ToString());
                                uqb.SetField(UserItem.Field.PrimaryComputer.ToString(), primaryDevice);
                            }
                            catch (Exception ex)
                            {
                                service.classes.Log.WriteError(ex, "UserTask : Error updating primary device list.");
                            }

                            // CloudUserID is written only when ConfigMgr has a value, so an empty
                            // one leaves the portal's stored value unchanged.
                            if (!string.IsNullOrEmpty(sccmUserRow["CloudUserID"].ToString()))
                                uqb.SetField(UserItem.Field.CloudUserID.ToString(), sccmUserRow["CloudUserID"].ToString());

                            uqb.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause(UserItem.Field.SID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, sccmUserRow["SID0"].ToString()));
                            if (_debug) service.classes.Log.WriteProgress("UserTask : SQL : " + uqb.BuildQuery());
                            SqlHelper.ExecuteNonQuery(uqb.BuildQuery());
                        }
                        else
                        {
                            // Add the user in the table
                            if (!string.IsNullOrEmpty(sccmUserRow["SID0"].ToString()))
                            {
                                // Looks the SID up in the portal again, so a user absent from the
                                // map is inserted only when no portal record exists for that SID.
                                UserItem userConfigMgr = User.GetFromSID(sccmUserRow["SID0"].ToString());

                                if (userConfigMgr == null)
                                {
                                    service.classes.Log.WriteProgress("UserTask : ConfigMgr user record' " + sccmUserRow["Unique_User_Name0"] + "' is new to the portal, inserting.");
                                    InsertQueryBuilder iqb = new InsertQueryBuilder();
                                    iqb.Table = String.Format("[{0}]", UserItem.TableName);
                                    iqb.SetField(UserItem.Field.ResourceID.ToString(), sccmUserRow["ItemKey"].ToString());
                                    iqb.SetField(UserItem.Field.Name.ToString(), sccmUserRow["User_Name0"].ToString());
                                    iqb.SetField(UserItem.Field.Domain.ToString(), sccmUserRow["Windows_NT_Domain0"].ToString());
                                    iqb.SetField(UserItem.Field.UPN.ToString(), sccmUserRow["User_Principal_Name0"].ToString());
                                    iqb.SetField(UserItem.Field.UniqueName.ToString(), sccmUserRow["Unique_User_Name0"].ToString());
                                    iqb.SetField(UserItem.Field.SID.ToString(), sccmUserRow["SID0"].ToString());
                                    iqb.SetField(UserItem.Field.FullName.ToString(), sccmUserRow["Full_User_Name0"].ToString());
                                    iqb.SetField(UserItem.Field.DistinguishedName.ToString(), sccmUserRow["Distinguished_Name0"].ToString());
                                    iqb.SetField(UserItem.Field.Mail.ToString(), sccmUserRow["Mail0"].ToString());
                                    // Only values longer than 20 characters are stored as the
                                    // cloud user id; anything shorter, including an empty value,
                                    // stores Guid.Empty. Example: a 36-character GUID string is
                                    // kept.
                                    if (sccmUserRow["CloudUserID"].ToString().Length > 20)
                                        iqb.SetField(UserItem.Field.CloudUserID.ToString(), sccmUserRow["CloudUserID"].ToString());
                                    else
                                        iqb.SetField(UserItem.Field.CloudUserID.ToString(), System.Guid.Empty);
                                    // *** Move this column to the end of the list for the load balancing + HA environment
                                    try
                                    {
                                        string primaryDevice = GetPrimaryDevices(sccmUserRow["Unique_User_Name0"].ToString());
                                        iqb.SetField(UserItem.Field.PrimaryComputer.ToString(), primaryDevice);
                                    }
                                    catch (Exception ex)
                                    {
                                        service.classes.Log.WriteError(ex, "UserTask : Error setting primary device list.");
                                    }

                                    if (_debug) service.classes.Log.WriteProgress("UserTask : SQL : " + iqb.BuildQuery());
                                    SqlHelper.ExecuteNonQuery(iqb.BuildQuery());
                                }
                                else
                                    service.classes.Log.WriteProgress("Error : ConfigMgr user record' " + sccmUserRow["UPN"] + "' already exists in the portal. Skipping.");
                            }
                            else
                                service.classes.Log.WriteProgress("Error : ConfigMgr user record' " + sccmUserRow["User_Name0"] + "' (ResourceID " + sccmUserRow["ItemKey"] + ") does not have a SID. Skipping.");
                        }
                    }

                    #region Delete users not in SCCM anymore

                    // Candidates are collected into a separate list and deleted in a second loop.
                    IList<UserItem> allUsers = User.GetAll();
                    List<UserItem> usersToDelete = new List<UserItem>();
                    EnumerableRowCollection<DataRow> rows = System.Data.DataTableExtensions.AsEnumerable(db_UsersSCCM);

                    foreach (UserItem userItem in allUsers)
                    {
                        // The inner query keeps only rows whose SID0 equals the user's SID, so All
                        // is true only when that set is empty: the user is marked when no
                        // ConfigMgr row has the SID. The comparison is ordinal and case-sensitive,
                        // and an empty ConfigMgr result marks every portal user.
                        if ((from x in rows
                             where x.Field<string>("SID0") == userItem.SID
                             select x).All(x => x.Field<string>("SID0") != userItem.SID))
                        {
                            usersToDelete.Add(userItem);
                        }
                    }

                        // Each delete is tried on its own; a failure is logged and the loop goes
                        // on with the next user.
                        foreach (UserItem userItem in usersToDelete)
                        {
                            service.classes.Log.WriteProgress("Removing deleted user '" + userItem.FullName + "' from portal database.");
                            try
                            {
                                userItem.Delete();
                            }
                            catch (Exception ex)
                            {
                                service.classes.Log.WriteError(ex, "UserTask : Unable to delete user from portal database.");
                            }
                        }

                    #endregion Delete users not in SCCM anymore
                }
                else
                {
                    service.classes.Log.WriteProgress("UserTask : SyncConfigMgrUsers : User table in ConfigMgr has not being udated since last task run, skipping.");
                }
            }
            catch (Exception ex)
            {
                // Any other failure is logged and reported as false; changes written before it are
                // kept.
                service.classes.Log.WriteError(ex, "UserTask : Error in 'Users.SyncConfigMgrUsers");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the first distinct DeviceName from the user's device relations, in query order,
        /// or an empty string when there are none or the query fails. Example: rows PC1, PC2, PC1
        /// build the list PC1, PC2 and return PC1.
        /// </summary>
        private static string GetPrimaryDevices(string uniqueUsername)
        {
            try
            {
                DataTable dtPrimaryDevices = GarneRel.ConfigMgr.Query.GetDeviceRelations(uniqueUsername);
                List<string> deviceNames = new List<string>();
                foreach (DataRow row in dtPrimaryDevices.Rows)
                {
                    if (!deviceNames.Contains(row["DeviceName"].ToString()))
                        deviceNames.Add(row["DeviceName"].ToString());
                }
                return deviceNames.Count > 0 ? deviceNames[0] : string.Empty;
            }
            catch (Exception ex)
            {
                service.classes.Log.WriteError(ex, "UserTask : GetPrimaryDevices : Cannot get primary devices for user " + uniqueUsername);
                return string.Empty;
            }
        }

    }
}
