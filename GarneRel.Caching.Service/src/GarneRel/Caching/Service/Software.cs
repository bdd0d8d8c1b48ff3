/*
 * Copies software records from the ConfigMgr database into the portal's software table, then
 * deletes portal records whose PackageID the current run did not see. SyncSoftware runs three
 * steps in a fixed order: applications are matched and then updated or inserted, then packages and
 * task sequences, and finally MarkAndRemoveUnpresentSoftware deletes portal rows that neither sync
 * recorded. The two sync methods share static state. One last-update timestamp decides whether
 * each sync runs at all, a cancellation flag is checked for each row, and two found-lists of
 * PackageIDs are filled during the run and read by the removal step. Every member is static, so
 * concurrent runs would share all of these fields.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GarneRel.Core.DAL;
using GarneRel.Core.Utilities;
using CodeEngine.Framework.QueryBuilder.Enums;
using CodeEngine.Framework.QueryBuilder;
using service.classes;
using Log = service.classes.Log;
using GarneRel.Core;
using System.Collections;

namespace GarneRel.Caching.Service
{
    /// <summary>
    /// The class holds no instance state, so values kept between calls, such as the stored
    /// timestamp, last for the life of the process.
    /// </summary>
    public class Software
    {
        // SQL helper
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        // Private variables
        private static bool _isCancelled = false;
        /// <summary>
        /// Holds the last-update timestamp stored by the most recent sync that ran. It starts at
        /// DateTime.MinValue, so any later timestamp passes the first comparison in a process.
        /// SyncApplications and SyncPackages both read and overwrite this one value, so within a
        /// run SyncPackages compares its own table's time against whatever SyncApplications stored
        /// just before.
        /// </summary>
        private static DateTime _configMgrDbLastUpdated = DateTime.MinValue;

        /// <summary>
        /// Def debug for verbose debugging
        /// </summary>
        public static bool _debug = false;

        /// <summary>
        /// Holds the PackageIDs of applications updated or inserted in the current run, each
        /// recorded once through AddApplication. The removal step treats an empty list as
        /// applications not synced and then deletes no applications.
        /// </summary>
        private static List<String> _portalApplicationsFoundInConfigMgr;
        /// <summary>
        /// Holds the PackageIDs of packages and task sequences updated or inserted in the current
        /// run, each recorded once through AddPackage. The removal step treats an empty list as
        /// packages not synced and then deletes no packages.
        /// </summary>
        private static List<String> _portalPackagesFoundInConfigMgr;
        private static List<String> _portalApplications;
        private static List<String> _portalPackages;

        /// <summary>
        /// Synchronises software with the Portals software repository.
        /// </summary>
        /// <returns></returns>
        public static bool SyncSoftware()
        {
            // The flag and the lists are reset so that nothing carries over from a previous run.
            // The lists must exist before AddApplication or AddPackage is called. If
            // SyncApplications or SyncPackages is called directly before SyncSoftware has ever
            // run, those calls throw on a null list, and the sync logs the error and returns
            // false.
            _isCancelled = false;
            _portalApplicationsFoundInConfigMgr = new List<string>();
            _portalApplications = new List<string>();
            _portalPackagesFoundInConfigMgr = new List<string>();
            _portalPackages = new List<string>();
            // Order matters because both syncs fill the found-lists that the removal step reads.
            // Their return values are not checked, so the removal step still runs after a sync
            // that was cancelled or stopped by an exception. In that case, rows the sync never
            // reached are absent from its non-empty list and are treated as no longer present in
            // ConfigMgr.
            SyncApplications();
            SyncPackages();
            MarkAndRemoveUnpresentSoftware();
            // Returns true whatever the three steps reported.
            return true;
        }

        /// <summary>
        /// Synchronises applications with Portals software repository.
        /// </summary>
        /// <returns></returns>
        public static bool SyncApplications()
        {
            // Any exception in this method, including one thrown while a single row is processed,
            // reaches the outer handler. The handler logs it and returns false, so rows after the
            // failing one are not processed in that run.
            try
            {
                Log.WriteProgress("SoftwareTask : SyncApplications : Preparing to get list of Applications from ConfigMgr to the portal.");
                // Check if table is updated at all, as applications will not be updated without the table being updated.

                var dbLastUpdate = GarneRel.ConfigMgr.Query.GetLastTableUpdate("CI_ConfigurationItems");

                // The sync runs when the table's last update is newer than the stored timestamp,
                // or when it equals the Unix epoch, which is always treated as changed. Example:
                // the first run reads T1, syncs and stores T1. A later run that again reads T1
                // skips unless CacheService.forceUpdate is set, and a run that reads a later T2
                // syncs and stores T2.
                bool shouldIUpdate = false;

                if ((dbLastUpdate > _configMgrDbLastUpdated) || ((dbLastUpdate.Equals(new DateTime(1970, 1, 1)))))
                {
                    shouldIUpdate = true;
                    // The stored timestamp advances before any row is written, so a run that fails
                    // later still counts as done at the next timestamp check.
                    _configMgrDbLastUpdated = dbLastUpdate;
                }
                else
                {
                    shouldIUpdate = false;
                }

                // forceUpdate bypasses the timestamp check but leaves the stored timestamp as it
                // is.
                if (shouldIUpdate || CacheService.forceUpdate)
                {

                    if (CacheService.forceUpdate)
                        Log.WriteProgress("SoftwareTask : A request for forcing updates on all applications found.");

                    // Init variables
                    Dictionary<Int32, String> deleteApplicationList = new Dictionary<Int32, String>();
                    // Portal rows supply the name-to-PackageID map that decides update versus
                    // insert; ConfigMgr rows supply the values that are written.
                    DataTable portalAppplications = Core.Query.GetApplications();
                    Log.WriteProgress("SoftwareTask : Got " + portalAppplications.Rows.Count + " Applications from Portal.");
                    DataTable configMgrApplicationList = GarneRel.ConfigMgr.Query.GetApplications();
                    Log.WriteProgress("SoftwareTask : Got " + configMgrApplicationList.Rows.Count + " Software items from ConfigMgr.");

                    // Build a Dictionary of all software in the portal, check if thats there's a matching software pacakge from Configuration Manager.
                    Dictionary<string, string> portalApplicationsDict = new Dictionary<string, string>();
                    // These are declared outside the loop so that the catch below can report the
                    // name and PackageID of the row that failed.
                    string tempName = string.Empty;
                    string tempResult = string.Empty;
                    string tempPackageID = string.Empty;
                    try
                    {
                        // The map is keyed by name. When several portal rows share a name, the
                        // first one's PackageID is kept and the later ones are ignored. An
                        // exception stops the loop; it is logged, and the method continues with
                        // the map built so far.
                        foreach (DataRow appl in portalAppplications.Rows)
                        {
                            tempName = appl["Name"].ToString();
                            tempPackageID = appl["PackageID"].ToString();
                            if (!portalApplicationsDict.TryGetValue(tempName, out tempResult))
                                portalApplicationsDict.Add(tempName, tempPackageID);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteError(ex, "SoftwareTask : Error in 'Users.SyncApplications': Error adding Portal software to Name|PackageID dictionary (" + tempName + "|" + tempPackageID + ").");
                    }

                    // Loop through all software from ConfigMgr, and find matching packages in the portal.
                    Log.WriteProgress("SoftwareTask : Looping through applications from ConfigMgr and check their existens in the portal.");
                    // Each ConfigMgr application is matched by DisplayName against the map built
                    // above. The map is a snapshot taken before any insert in this loop.
                    foreach (DataRow appl in configMgrApplicationList.Rows)
                    {
                        // cancel request check
                        if (_isCancelled)
                        {
                            // Cancellation returns false immediately, and rows already written
                            // stay written. SyncSoftware still goes on to SyncPackages and the
                            // removal step.
                            return false;
                        }

                        // Software item found in portal
                        if (portalApplicationsDict.TryGetValue(appl["DisplayName"].ToString(), out tempResult))
                        {
                            Log.WriteProgress("SoftwareTask : Updating data for application record '" + appl["DisplayName"].ToString() + "'.");
                            // The WHERE clause below uses the ConfigMgr PackageID rather than the
                            // matched name, so the statement changes the portal rows with that
                            // PackageID. The PackageID stored in the map is not used.
                            Core.DAL.UpdateQueryBuilder q = new Core.DAL.UpdateQueryBuilder
                            {
                                Table = string.Format("[{0}]", SoftwareItem.TableName),
                            };
                            // LogonRequirement is passed as the raw cell object, unlike the string
                            // fields that follow.
                            q.SetField(SoftwareItem.Field.LogonRequirement.ToString(), appl["LogonRequirement"]);
                            q.SetField(SoftwareItem.Field.PackageID.ToString(), appl["PackageID"].ToString());
                            q.SetField(SoftwareItem.Field.Name.ToString(), appl["DisplayName"].ToString());
                            q.SetField(SoftwareItem.Field.ShortName.ToString(), appl["ShortName"].ToString());
                            q.SetField(SoftwareItem.Field.Manufacturer.ToString(), appl["Manufacturer"].ToString());
                            q.SetField(SoftwareItem.Field.Version.ToString(), appl["SoftwareVersion"].ToString());
                            // Language is written on update only; the insert branch leaves it out.
                            q.SetField(SoftwareItem.Field.Language.ToString(), appl["Language"].ToString());
                            // Every row from this query is stored with the Applications type,
                            // whatever its columns hold.
                            q.SetField(SoftwareItem.Field.PackageTypeID.ToString(), (int)Core.DAL.Software.SoftwareType.Applications);
                            q.SetField(SoftwareItem.Field.CI_ID.ToString(), appl["CI_ID"].ToString());
                            // Convert.ToBoolean throws on a DBNull cell, and that exception ends
                            // the whole sync through the outer handler.
                            q.SetField(SoftwareItem.Field.IsExpired.ToString(), Convert.ToBoolean(appl["IsExpired"]));
                            // A DataRow cell holding DBNull is not null, so this branch runs.
                            // DBNull.ToString() gives an empty string, which maps to false. Only
                            // the exact string "1" maps to true: "1" gives true, while "", "0" and
                            // "True" give false.
                            if (appl["IsSuperseded"] != null)
                                q.SetField(SoftwareItem.Field.IsSuperseded.ToString(), string.IsNullOrEmpty(appl["IsSuperseded"].ToString()) ? false : appl["IsSuperseded"].ToString() == "1" ? true : false);
                            if (appl["IsSuperseding"] != null)
                                q.SetField(SoftwareItem.Field.IsSuperseding.ToString(), string.IsNullOrEmpty(appl["IsSuperseding"].ToString()) ? false : appl["IsSuperseding"].ToString() == "1" ? true : false);
                            q.AddWhere(new WhereClause(SoftwareItem.Field.PackageID.ToString(), Comparison.Equals, appl["PackageID"].ToString()));
                            // When debugging, BuildQuery is called twice; the logged text is built
                            // from the same builder state as the statement that is executed.
                            if (_debug) Log.WriteProgress("SoftwareTask : SQL : " + q.BuildQuery());
                            SqlHelper.ExecuteNonQuery(q.BuildQuery());
                            // The PackageID is recorded even if the UPDATE matched no rows, so the
                            // removal step treats it as present.
                            AddApplication(appl["PackageID"].ToString());
                        }
                        else // Software item not found, insert.
                        {
                           
                            // The DAL is asked again by DisplayName because the map is a snapshot.
                            // A non-null result skips the insert and leaves the PackageID
                            // unrecorded.
                            SoftwareItem tempSoftware = Core.DAL.Software.GetItem(appl["DisplayName"].ToString());
                            if (tempSoftware == null)
                            {
                                Log.WriteProgress("SoftwareTask : ConfigMgr application record '" + appl["DisplayName"].ToString() + "' is new to the portal, inserting.");
                                // The fields mirror the update above with two differences:
                                // Language is left out and Owner is added. There is no WHERE
                                // clause.
                                Core.DAL.InsertQueryBuilder q = new Core.DAL.InsertQueryBuilder
                                {
                                    Table = string.Format("[{0}]", SoftwareItem.TableName)
                                };
                                q.SetField(SoftwareItem.Field.LogonRequirement.ToString(), appl["LogonRequirement"]);
                                q.SetField(SoftwareItem.Field.PackageID.ToString(), appl["PackageID"].ToString());
                                q.SetField(SoftwareItem.Field.Name.ToString(), appl["DisplayName"].ToString());
                                q.SetField(SoftwareItem.Field.ShortName.ToString(), appl["ShortName"].ToString());
                                q.SetField(SoftwareItem.Field.Manufacturer.ToString(), appl["Manufacturer"].ToString());
                                q.SetField(SoftwareItem.Field.Version.ToString(), appl["SoftwareVersion"].ToString());
                                q.SetField(SoftwareItem.Field.PackageTypeID.ToString(), (int)Core.DAL.Software.SoftwareType.Applications);
                                q.SetField(SoftwareItem.Field.CI_ID.ToString(), appl["CI_ID"].ToString());
                                q.SetField(SoftwareItem.Field.IsExpired.ToString(), Convert.ToBoolean(appl["IsExpired"]));
                                if (appl["IsSuperseded"] != null)
                                    q.SetField(SoftwareItem.Field.IsSuperseded.ToString(), string.IsNullOrEmpty(appl["IsSuperseded"].ToString()) ? false : appl["IsSuperseded"].ToString() == "1" ? true : false);
                                if (appl["IsSuperseding"] != null)
                                    q.SetField(SoftwareItem.Field.IsSuperseding.ToString(), string.IsNullOrEmpty(appl["IsSuperseding"].ToString()) ? false : appl["IsSuperseding"].ToString() == "1" ? true : false);
                                // The update branch never sets Owner, so later syncs leave the
                                // CreatedBy value written here as it was inserted.
                                q.SetField(SoftwareItem.Field.Owner.ToString(), appl["CreatedBy"].ToString());
                                if (_debug) Log.WriteProgress("SoftwareTask : SQL : " + q.BuildQuery());
                                SqlHelper.ExecuteNonQuery(q.BuildQuery());
                                // Only inserted or updated applications are recorded; a skipped
                                // row is not.
                                AddApplication(appl["PackageID"].ToString());
                            }
                            else
                                Log.WriteProgress("Error : ConfigMgr application record' " + appl["DisplayName"].ToString() + "' already exists in the portal. Skipping.");
                        }
                    }
                }
                else
                {
                    // The method returns true here with the application list still empty, so the
                    // removal step deletes no applications.
                    Log.WriteProgress("SoftwareTask : SyncConfigMgrApplications : Software table in ConfigMgr has not being udated since last task run, skipping.");
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "SoftwareTask : Error in 'Software.SyncConfigMgrApplications");
                // After an error, the found-list keeps whatever was added before the exception.
                return false;
            }
            return true;
        }

        /// <summary>
        /// Marks and remove unpresent packages and/or applications.
        /// </summary>
        private static void MarkAndRemoveUnpresentSoftware()
        {
            try
            {
                List<String> deleteSoftwareList = new List<String>();
                // If neither sync recorded anything, nothing is deleted at all.
                if (_portalApplicationsFoundInConfigMgr.Count > 0 | _portalPackagesFoundInConfigMgr.Count > 0)
                {
                    Log.WriteProgress("SoftwareTask : MarkAndRemoveUnpresentSoftware : Checking and deleting software no longer present in ConfigMgr.");
                    // Portal rows of every type are compared, and each is classified only by its
                    // PackageTypeID.
                    System.Data.DataTable softwareList = Core.Query.GetSoftware();

                    // Compare software to applications found in ConfigMgr
                    foreach (System.Data.DataRow softwareRow in softwareList.Rows)
                    {
                        // "6000" is the only PackageTypeID checked against the application list.
                        // Every other value, task sequences included, is checked against the
                        // package list.
                        if (softwareRow["PackageTypeID"].ToString() == "6000")
                        {
                            // An empty application list leaves every application in place.
                            // Example: if applications were skipped because their table time did
                            // not change while packages synced normally, only packages missing
                            // from ConfigMgr are queued for deletion.
                            if (_portalApplicationsFoundInConfigMgr.Count > 0)
                            {
                                if (!_portalApplicationsFoundInConfigMgr.Contains(softwareRow["PackageID"].ToString()))
                                {
                                    Log.WriteProgress("SoftwareTask : MarkAndRemoveUnpresentSoftware : Adding Application '" + softwareRow["Name"].ToString() + "' to delete list.");
                                    // A PackageID can be queued more than once when several portal
                                    // rows share it, and each copy is then looked up again below.
                                    deleteSoftwareList.Add(softwareRow["PackageID"].ToString());
                                }
                            }
                        }
                        else
                        {
                            if (_portalPackagesFoundInConfigMgr.Count > 0)
                            {
                                if (!_portalPackagesFoundInConfigMgr.Contains(softwareRow["PackageID"].ToString()))
                                {
                                    Log.WriteProgress("SoftwareTask : MarkAndRemoveUnpresentSoftware : Adding Package '" + softwareRow["Name"].ToString() + "' to delete list.");
                                    deleteSoftwareList.Add(softwareRow["PackageID"].ToString());
                                }
                            }
                        }
                    }
                    if (deleteSoftwareList.Count > 0)
                    {
                        Log.WriteProgress("SoftwareTask : MarkAndRemoveUnpresentSoftware : " + deleteSoftwareList.Count + " software items marked as unpresent in ConfigMgr.");
                        // The ID and PackageID pairs are fetched once and then searched for every
                        // queued PackageID.
                        var packageIDsToDelete = Core.DAL.Software.GetIDs();
                        foreach (string packageID in deleteSoftwareList)
                        {
                            // Each queued PackageID deletes at most one item: the first pair whose
                            // Value matches it.
                            var idToDelete = packageIDsToDelete.FirstOrDefault(x => x.Value == packageID);
                            // Only entries with a positive Key are deleted, so a lookup that
                            // yields a zero or negative Key is passed over without a log line.
                            if (idToDelete.Key > 0)
                            {
                                Log.WriteProgress("SoftwareTask : MarkAndRemoveUnpresentSoftware : Deleting software item with ID " + idToDelete.Key + " (PackageID " + idToDelete.Value + ")");
                                // Only the ID, the current time and the PackageID are given to the
                                // item before Delete is called.
                                var sw = new SoftwareItem(idToDelete.Key, DateTime.Now);
                                sw.PackageId = idToDelete.Value;
                                sw.Delete();
                            }
                        }
                    }
                    else
                    {
                        Log.WriteProgress("SoftwareTask : MarkAndRemoveUnpresentSoftware : No software items marked as being unpresent in ConfigMgr.");
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged by message only, through the progress log, and are not
                // rethrown. Deletions already made stay made, and the rest of the queue is
                // skipped.
                Log.WriteProgress("SoftwareTask : MarkAndRemoveUnpresentSoftware : " + ex.Message);
            }
        }

        /// <summary>
        /// Synchronises software packages with Portals package repository.
        /// </summary>
        /// <returns></returns>
        public static bool SyncPackages()
        {
            // As in SyncApplications, any exception, including one thrown inside a single row,
            // ends the method through the outer handler with false.
            try
            {
                Log.WriteProgress("SoftwareTask : SyncPackages : Preparing to get list of Applications from ConfigMgr to the Portal.");
                // Check if table is updated at all, as packages cannot get updated without the table being updated.
                var dbLastUpdate = GarneRel.ConfigMgr.Query.GetLastTableUpdate("SMSPackages_G");

                bool shouldIUpdate = false;

                // The package table's time is compared with the value SyncApplications may have
                // just stored from its own table in this run. Example: if the application table's
                // time T5 was stored and the package table reads T3, then T3 is not later than T5
                // and packages are skipped unless forceUpdate is set.
                if ((dbLastUpdate > _configMgrDbLastUpdated) || ((dbLastUpdate.Equals(new DateTime(1970, 1, 1)))))
                {
                    shouldIUpdate = true;
                    // This overwrites the shared value, so the next run's application check
                    // compares against the package table's time.
                    _configMgrDbLastUpdated = dbLastUpdate;
                }
                else
                {
                    shouldIUpdate = false;
                }

                if (shouldIUpdate | CacheService.forceUpdate)
                {

                    if (CacheService.forceUpdate)
                        Log.WriteProgress("SoftwareTask : A request for forcing updates on all software packages found.");

                    // Init variables
                    Dictionary<Int32, String> deleteSoftwareList = new Dictionary<Int32, String>();
                    DataTable portalSoftware = Core.Query.GetPackages();
                    Log.WriteProgress("SoftwareTask : Got " + portalSoftware.Rows.Count + " Packages from Portal.");
                    DataTable configMgrSoftwareList = GarneRel.ConfigMgr.Query.GetImportedPackages();
                    // Task sequences and boot images are loaded once and then searched for each
                    // task sequence row that needs enriching.
                    DataTable configMgrTaskSequences = GarneRel.ConfigMgr.Query.GetTaskSequences();
                    DataTable configMgrBootImages = GarneRel.ConfigMgr.Query.GetBootImages();
                    // This list, loaded once before the loop, decides update versus insert by
                    // PackageID. Rows inserted during the loop are not added to it.
                    IList<SoftwareItem> portalSoft = Core.DAL.Software.GetAll();
                    Log.WriteProgress("SoftwareTask : Got " + configMgrSoftwareList.Rows.Count + " Packages from ConfigMgr.");
                    Log.WriteProgress("SoftwareTask : Got " + configMgrTaskSequences.Rows.Count + " Task Sequences from ConfigMgr.");
                    Log.WriteProgress("SoftwareTask : Got " + configMgrBootImages.Rows.Count + " Boot Images from ConfigMgr.");

                    // Build a Dictionary of all software in the portal, check if thats there's a matching software pacakge from Configuration Manager.
                    Dictionary<string, string> portalSoftwareDict = new Dictionary<string, string>();
                    string tempName = string.Empty;
                    string tempResult = string.Empty;
                    string tempPackageID = string.Empty;
                    try
                    {
                        foreach (DataRow row in portalSoftware.Rows)
                        {
                            tempName = row["Name"].ToString();
                            tempPackageID = row["PackageID"].ToString();
                            if (!portalSoftwareDict.TryGetValue(tempName, out tempResult))
                                portalSoftwareDict.Add(tempName, tempPackageID);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteError(ex, "SoftwareTask : Error in 'Software.SyncPackages': Error adding portal software to Name|PackageID dictionary (" + tempName + "|" + tempPackageID + ").");
                    }

                    // Loop through all software from ConfigMgr, and find matching packages in the portal.
                    Log.WriteProgress("SoftwareTask : Looping through packages from ConfigMgr and check their existence in the portal.");
                    // Imported ConfigMgr packages are processed in order, and the loop returns
                    // false as soon as cancellation is seen.
                    foreach (DataRow configMgrAppl in configMgrSoftwareList.Rows)
                    {
                        // cancel request check
                        if (_isCancelled)
                        {
                            return false;
                        }

                        // The display name joins Manufacturer, Name, Version and Language with
                        // single spaces and leaves out empty parts. Example: Manufacturer "M",
                        // Name "Tool", Version "2.0" and Language "" give "M Tool 2.0"; with an
                        // empty Manufacturer the result is "Tool 2.0".
                        string tmpNavn = (!string.IsNullOrEmpty(configMgrAppl["Manufacturer"].ToString()) ? configMgrAppl["Manufacturer"].ToString() + " " : "") + configMgrAppl["Name"].ToString();
                        if (!string.IsNullOrEmpty(configMgrAppl["Version"].ToString()))
                            tmpNavn = tmpNavn + " " + configMgrAppl["Version"].ToString();
                        if (!string.IsNullOrEmpty(configMgrAppl["Language"].ToString()))
                            tmpNavn = tmpNavn + " " + configMgrAppl["Language"].ToString();
                        // Software item found in portal
                        if (portalSoft.Any(x => x.PackageId == configMgrAppl["PackageID"].ToString()))
                        {
                            // Packages are matched by PackageID, unlike applications, which are
                            // matched by name. The scan of portalSoft is linear for every
                            // ConfigMgr row.
                            Log.WriteProgress("SoftwareTask : Updating data for packages record '" + tmpNavn + "'.");
                            Core.DAL.UpdateQueryBuilder q = new Core.DAL.UpdateQueryBuilder
                            {
                                Table = string.Format("[{0}]", SoftwareItem.TableName),
                            };
                            // The logon requirement is computed from the package's programs (0 or
                            // 1, see CheckPackageLogonRequirements) rather than read from the row,
                            // which costs one extra ConfigMgr query per package.
                            int logonRequirements = CheckPackageLogonRequirements(configMgrAppl.Field<string>("PackageID"));
                            q.SetField(SoftwareItem.Field.LogonRequirement.ToString(), logonRequirements);
                            q.SetField(SoftwareItem.Field.PackageID.ToString(), configMgrAppl["PackageID"].ToString());
                            q.SetField(SoftwareItem.Field.Name.ToString(), tmpNavn);
                            q.SetField(SoftwareItem.Field.ShortName.ToString(), configMgrAppl["Name"].ToString());
                            q.SetField(SoftwareItem.Field.Manufacturer.ToString(), configMgrAppl["Manufacturer"].ToString());
                            q.SetField(SoftwareItem.Field.Version.ToString(), configMgrAppl["Version"].ToString());
                            // PackageType "4" is the only value stored as a task sequence; every
                            // other value gets the Packages type.
                            if (configMgrAppl["PackageType"].ToString() == "4")
                            {
                                Log.WriteProgress("SoftwareTask : '" + tmpNavn + "' is a Task Sequence.");
                                // Find additional data for TS / TS Types
                                var tmpTS = configMgrTaskSequences.AsEnumerable();
                                q.SetField(SoftwareItem.Field.PackageTypeID.ToString(), (int)Core.DAL.Software.SoftwareType.TaskSequence);
                                // If no task sequence row has this PackageID, the item keeps the
                                // task sequence type but gets no type, category or boot image
                                // field.
                                var tsEntry = tmpTS.FirstOrDefault(x => x.Field<String>("PackageID") == configMgrAppl["PackageID"].ToString());
                                if (tsEntry != null)
                                {
                                    // Field<Int32> throws on a DBNull TS_Type, and ToString on a
                                    // null Category throws as well; either one ends the sync
                                    // through the outer handler. TS_Type is stored as its decimal
                                    // string.
                                    q.SetField(SoftwareItem.Field.TaskSequenceType.ToString(), tsEntry.Field<Int32>("TS_Type").ToString());
                                    q.SetField(SoftwareItem.Field.TaskSequenceCategory.ToString(), tsEntry.Field<String>("Category").ToString());
                                    // A task sequence is written without the BootImage field when
                                    // it has no boot image reference or when the reference matches
                                    // no loaded boot image.
                                    if (tsEntry.Field<String>("BootImageID") != null)
                                    {
                                        var x = configMgrBootImages.AsEnumerable();
                                        var bootImage = x.FirstOrDefault(y => y.Field<String>("PackageID") == tsEntry.Field<String>("BootImageID").ToString());
                                        if (bootImage != null)
                                        {
                                            Log.WriteProgress("SoftwareTask : '" + tmpNavn + "' is an OSD Task Sequence package, linked to Boot Image '" + bootImage.Field<String>("Name").ToString() + "'.");
                                            // Set the Boot Image Name in our property so we can use it later when seeding boot images
                                            q.SetField(SoftwareItem.Field.BootImage.ToString(), bootImage.Field<String>("Name").ToString());
                                        }
                                    }
                                }
                            }
                            else
                            {
                                q.SetField(SoftwareItem.Field.PackageTypeID.ToString(), (int)Core.DAL.Software.SoftwareType.Packages);
                            }
                            DateTime pkgDate = new DateTime();
                            // CreatedDate is set only when DateCreated parses as a date. Otherwise
                            // the column is left out of the statement.
                            if (DateTime.TryParse(configMgrAppl["DateCreated"].ToString(), out pkgDate))
                            {
                                // The original string, not pkgDate, is passed on for conversion;
                                // TryParse only decides whether the column is included.
                                q.SetField(SoftwareItem.Field.CreatedDate.ToString(), DateTimeConverter.DatetimeStringToDatabaseString(configMgrAppl["DateCreated"].ToString(), true, null));
                            }
                            // The match and the WHERE clause both use PackageID, so the statement
                            // changes the portal rows that were matched.
                            q.AddWhere(new WhereClause(SoftwareItem.Field.PackageID.ToString(), Comparison.Equals, configMgrAppl["PackageID"].ToString()));
                            SqlHelper.ExecuteNonQuery(q.BuildQuery());
                            // The PackageID is recorded even if the UPDATE changed no rows.
                            AddPackage(configMgrAppl["PackageID"].ToString());
                        }
                        else // Software item not found, insert.
                        {
                            // The DAL is asked again by PackageID because portalSoft is a
                            // snapshot. A non-null result skips the insert and leaves the
                            // PackageID unrecorded.
                            SoftwareItem tmpSoft = Core.DAL.Software.GetItemByPackageID(configMgrAppl["PackageID"].ToString());
                            if (tmpSoft == null)
                            {
                                Log.WriteProgress("SoftwareTask : ConfigMgr package record '" + tmpNavn + "' is new to the portal, inserting.");
                                Core.DAL.InsertQueryBuilder q = new Core.DAL.InsertQueryBuilder
                                {
                                    Table = string.Format("[{0}]", SoftwareItem.TableName)
                                };
                                // Apart from the missing WHERE clause, the insert writes the same
                                // fields as the update branch, so a change to one branch usually
                                // needs the same change in the other.
                                int logonRequirements = CheckPackageLogonRequirements(configMgrAppl.Field<string>("PackageID"));
                                q.SetField(SoftwareItem.Field.LogonRequirement.ToString(), logonRequirements);
                                q.SetField(SoftwareItem.Field.PackageID.ToString(), configMgrAppl["PackageID"].ToString());
                                q.SetField(SoftwareItem.Field.Name.ToString(), tmpNavn);
                                q.SetField(SoftwareItem.Field.ShortName.ToString(), configMgrAppl["Name"].ToString());
                                q.SetField(SoftwareItem.Field.Manufacturer.ToString(), configMgrAppl["Manufacturer"].ToString());
                                q.SetField(SoftwareItem.Field.Version.ToString(), configMgrAppl["Version"].ToString());
                                if (configMgrAppl["PackageType"].ToString() == "4")
                                {
                                    Log.WriteProgress("SoftwareTask : '" + tmpNavn + "' is a Task Sequence.");
                                    // Find additional data for TS / TS Types
                                    var tmpTS = configMgrTaskSequences.AsEnumerable();
                                    q.SetField(SoftwareItem.Field.PackageTypeID.ToString(), (int)Core.DAL.Software.SoftwareType.TaskSequence);
                                    var tsEntry = tmpTS.FirstOrDefault(x => x.Field<String>("PackageID") == configMgrAppl["PackageID"].ToString());
                                    if (tsEntry != null)
                                    {
                                        q.SetField(SoftwareItem.Field.TaskSequenceType.ToString(), tsEntry.Field<Int32>("TS_Type").ToString());
                                        q.SetField(SoftwareItem.Field.TaskSequenceCategory.ToString(), tsEntry.Field<String>("Category").ToString());
                                        if (tsEntry.Field<String>("BootImageID") != null)
                                        {
                                            var x = configMgrBootImages.AsEnumerable();
                                            var bootImage = x.FirstOrDefault(y => y.Field<String>("PackageID") == tsEntry.Field<String>("BootImageID").ToString());
                                            if (bootImage != null)
                                            {
                                                Log.WriteProgress("SoftwareTask : '" + tmpNavn + "' is an OSD Task Sequence package, linked to Boot Image '" + bootImage.Field<String>("Name").ToString() + "'.");
                                                // Set the Boot Image Name in our property so we can use it later when seeding boot images
                                                q.SetField(SoftwareItem.Field.BootImage.ToString(), bootImage.Field<String>("Name").ToString());
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    q.SetField(SoftwareItem.Field.PackageTypeID.ToString(), (int)Core.DAL.Software.SoftwareType.Packages);
                                }
                                DateTime pkgDate = new DateTime();
                                if (DateTime.TryParse(configMgrAppl["DateCreated"].ToString(), out pkgDate))
                                {
                                    q.SetField(SoftwareItem.Field.CreatedDate.ToString(), DateTimeConverter.DatetimeStringToDatabaseString(configMgrAppl["DateCreated"].ToString(), true, null));
                                }
                                SqlHelper.ExecuteNonQuery(q.BuildQuery());
                                // Only inserted packages are recorded here. A row skipped by the
                                // check above is not added, so the removal step may treat it as
                                // missing if no other row recorded that PackageID.
                                AddPackage(configMgrAppl["PackageID"].ToString());
                            }
                            else
                                Log.WriteProgress("ConfigMgr package record '" + tmpNavn + "' already exists in the portal. Skipping.");
                        }
                    }
                }
                else
                {
                    // The method returns true here with the package list still empty, so the
                    // removal step deletes no packages.
                    Log.WriteProgress("SoftwareTask : SyncConfigMgrPackages : Software table in ConfigMgr has not being udated since last task run, skipping.");
                }

            }
            catch (Exception ex)
            {
                Log.WriteError(ex, "SoftwareTask : Error in 'Software.SyncConfigMgrPackages");
                return false;
            }
            return true;
        }

        /// <summary>
        /// To track found applications, for deletion of old applications
        /// </summary>
        /// <param name="packageID"></param>
        private static void AddApplication(string packageID)
        {

            // List.Contains keeps each PackageID once, at the cost of a linear scan over the IDs
            // already recorded.
            if (!_portalApplicationsFoundInConfigMgr.Contains(packageID))
            {
                _portalApplicationsFoundInConfigMgr.Add(packageID);
            }
        }

        /// <summary>
        /// To track found packages, for deletion of old packages
        /// </summary>
        /// <param name="packageID"></param>
        private static void AddPackage(string packageID)
        {
            // This de-duplicates in the same way as AddApplication, but for the package list.
            if (!_portalPackagesFoundInConfigMgr.Contains(packageID))
            {
                _portalPackagesFoundInConfigMgr.Add(packageID);
            }
        }

        /// <summary>
        /// Check if software has user logon requirements
        /// </summary>
        /// <param name="packageId">packageId</param>
        /// <returns>1 or 0</returns>
        private static int CheckPackageLogonRequirements(string packageId)
        {
            // The table has one row per program of the package. An empty table makes Any false, so
            // the method returns 1.
            DataTable dt = GarneRel.ConfigMgr.Query.GetPackagePrograms(packageId);
            // Each ProgramFlags value becomes a BitArray whose index i is bit i counted from the
            // least significant end. The condition !(b14 || b17) || (!b14 && b17) reduces to !b14,
            // so bit 17 never changes the result. The method returns 0 if any program has bit 14
            // clear and 1 only when every program has it set. Example: 16384 (only bit 14) gives
            // 1, and 131072 (only bit 17) gives 0.
            return dt.Rows.Cast<DataRow>().Select(row => new BitArray(new int[] { row.Field<int>("ProgramFlags") })).Any(flags => !(flags[14] || flags[17]) || !flags[14] && flags[17])
            ? 0 : 1;
        }


    }
}
