/*
 * Imports a software package described by a set of template items into ConfigMgr and then
 * registers it in the portal database. ImportPackage reads the "General_" item and looks up or
 * creates the package. It places the package in console folders and assigns it to distribution
 * point groups and points. It then creates one program per "Program_" item, applies security
 * scopes and saves a Software record. Progress text builds up in _eventMsg and is logged once at
 * the end, while status changes go to Caching.Notification under one Guid per run. Package and
 * program caches are cleared afterwards so later reads reload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;
using GarneRel.ConfigMgr;
using System.Resources;
using GarneRel.Core.DAL;


namespace GarneRel.Core.Threads
{
    using Query = GarneRel.ConfigMgr.Query;
    /// <summary>
    /// Provides methods to import packages.
    /// </summary>
    public class ImportPackageThread
    {

        /// <summary>
        /// Holds the log text for one import run; ImportPackage resets it at the start, appends
        /// each step, then writes it as one log entry, with the error text added if the run fails.
        /// </summary>
        private string _eventMsg = "";
        /// <summary>
        /// These helper instances live as long as this object and are shared by ImportPackage and
        /// the private helpers; distributionPoint.LogUser is set again before each assignment call.
        /// </summary>
        private Deployment advertisement = new Deployment(LogType.Packages);
        private Collection collection = new Collection();
        private DistributionPoint distributionPoint = new DistributionPoint();
        private Folder folder = new Folder();
        private Package package = new Package();
        private Program program = new Program();
        private SMSWrapper smsWrapper = new SMSWrapper();
        public string callerSessionID;
        /// <summary>
        /// Assigned a new value at the start of each ImportPackage call, so every notification from
        /// one run is grouped under the same ID.
        /// </summary>
        private Guid notifyThreadId;

        /// <summary>
        /// Dictionary with properties for Package image.
        /// </summary>
        private Dictionary<string, PackageTemplateItem> packagePropertyDictionary;

        /// <summary>
        /// Written to every log entry and notification, set as the owner of the portal record, and
        /// used as the user key when user-specific cache entries are removed.
        /// </summary>
        public string logUserName;

        /// <summary>
        /// A null or empty list skips the security scope step entirely.
        /// </summary>
        public List<string> ConfigMgrSecurityScopeList;

        /// <summary>
        /// Initializes a new instance of the ImportPackageThread class.
        /// </summary>
        public ImportPackageThread()
        {
        }

        /// <summary>
        /// Keeps a reference to the caller's dictionary, not a copy. ImportPackage expects the key
        /// "General_" for package-level data and keys starting with "Program_" for each program.
        /// </summary>
        public ImportPackageThread(Dictionary<string, PackageTemplateItem> packageProperties)
        {
            packagePropertyDictionary = packageProperties;
        }

        /// <summary>
        /// Runs the whole import in one call. Exceptions raised inside the try block are caught,
        /// logged and reported as a Failed notification rather than rethrown, and the user's
        /// "ScheduleTokens" cache entry is removed in every case.
        /// </summary>
        public void ImportPackage()
        {
            try
            {
                

                // The Guid is made fresh for each call, so running the same instance twice gives
                // two separate notification threads.
                notifyThreadId = Guid.NewGuid();

                // Assigning rather than appending drops any text left from an earlier run on this
                // instance.
                _eventMsg = "*************** Create Package ***************" + Environment.NewLine;

                Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.Created, "Importing package.", logUserName);

                PackageTemplateItem generalTemplateItem = null;
                // TryGetValue sets generalTemplateItem to null when the key is missing. The whole
                // import block is then skipped, yet the Completed notification below is still
                // sent.
                packagePropertyDictionary.TryGetValue("General_", out generalTemplateItem);

                if (generalTemplateItem != null)
                {



                    bool ExistingPackage = false;


                    _eventMsg += "Name: " + generalTemplateItem.PackageName + Environment.NewLine;
                    _eventMsg += "Path: " + generalTemplateItem.PackageSourceFolder + Environment.NewLine;
                    if (!String.IsNullOrEmpty(generalTemplateItem.ProgramMSIFileName))
                        _eventMsg += "MSI File: " + generalTemplateItem.ProgramMSIFileName + Environment.NewLine;
                    if (!string.IsNullOrEmpty(generalTemplateItem.ProgramMSIProductGUID))
                        _eventMsg += "ProductID: " + generalTemplateItem.ProgramMSIProductGUID + Environment.NewLine;

                    _eventMsg += "Importing Package in Configuration Manager." + Environment.NewLine;


                    // Check if the package is already present in ConfigMgr
                    string packageID = package.GetPackageID(generalTemplateItem.PackageManufacturer, generalTemplateItem.PackageName, generalTemplateItem.PackageVersion, generalTemplateItem.PackageLanguage, 0);

                    // Any result other than the empty string counts as an existing package, and
                    // that ID is used for every later step in place of a newly created one.
                    if (packageID != string.Empty)
                        ExistingPackage = true;

                    if (ExistingPackage)
                    {
                        _eventMsg += "Package already exists (PackageID " + packageID + "), structure will be inspected an corrected if required." + Environment.NewLine;
                        Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.InProgress, "Package already exists, inspecting structure.", logUserName);
                    }





                    // Create Root Package folder
                    int rootNodeID = 0;
                    // A setting of zero or less leaves rootNodeID at 0. The manufacturer folder is
                    // then created with 0 as its parent, and the move step below skips the root
                    // folder.
                    if (Settings.PackageRootFolderID > 0)
                    {
                        // The configured root folder ID is used directly, so nested root
                        // folder paths such as "Software/Packages" are honoured.
                        rootNodeID = Settings.PackageRootFolderID;
                    }


                    // Create Manufacturer folder below the root folder
                    int manufacturerNodeID = 0;
                    // Both the setting and a non-empty manufacturer are needed; otherwise
                    // manufacturerNodeID stays 0 and only the root folder, if any, is used.
                    if (Settings.PackageCategorizeByManufacturer && !string.IsNullOrEmpty(generalTemplateItem.PackageManufacturer))
                    {
                        manufacturerNodeID = CreatePackageFolder(generalTemplateItem.PackageManufacturer, Folder.SMS_PACKAGE, rootNodeID);
                    }


                    // Create ConfigMgr package
                    if (!ExistingPackage)
                    {
                        // Only reached for a new package. An existing package is not recreated;
                        // the folder, distribution and program steps below still run against its
                        // found ID.
                        packageID = package.CreatePackage(generalTemplateItem, logUserName);
                        _eventMsg += "Package created successfully." + Environment.NewLine;

      



                    }
                    //Place the package in the assigned folder
                    if (manufacturerNodeID > 0)
                    {
                        // The manufacturer folder wins over the root folder. For example, root 12
                        // and manufacturer folder 40 move the package to 40; with no manufacturer
                        // folder it goes to 12; with both 0 it is not moved.
                        folder.MoveConsoleFolderItem(packageID, Folder.SMS_PACKAGE, 0, manufacturerNodeID);
                    }
                    else
                    {
                        if (rootNodeID > 0)
                        {
                            folder.MoveConsoleFolderItem(packageID, Folder.SMS_PACKAGE, 0, rootNodeID);
                        }
                    }

                    // Add Distribution Point Group
                    if (generalTemplateItem.DistributionGroups.Count > 0)
                    {
                        Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.InProgress, "Adding package to Distribution Point Groups.", logUserName);

                        // index only decides whether a comma goes before the group name in the log
                        // text.
                        int index = 0;
                        foreach (string item in generalTemplateItem.DistributionGroups)
                        {
                            _eventMsg += "Adding package to Distribution Point Group: ";
                            if (index == 0)
                                _eventMsg += "'" + item + "'";
                            else
                                _eventMsg += ", '" + item + "'";

                            // LogUser is set before each call so the assignment is logged under
                            // the importing user.
                            distributionPoint.LogUser = logUserName;
                            distributionPoint.AssignPackageToDistributionPointGroup(packageID, item);

                            index++;
                        }
                        _eventMsg += Environment.NewLine;
                    }


                    // Add Distribution Point
                    if (generalTemplateItem.DistributionPoints.Count > 0)
                    {
                        Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.InProgress, "Adding package to Distribution Points.", logUserName);

                        int index = 0;
                        // The distribution point table is fetched once for the loop and matched on
                        // an exact, case-sensitive ServerName; the NALPath and SiteCode of the
                        // first matching row are taken.
                        DataTable dtDP = Query.GetDistributionPointsEx();
                        foreach (string distributionpointName in generalTemplateItem.DistributionPoints)
                        {
                            string nalPath = string.Empty;
                            string siteCode = string.Empty;
                            foreach (DataRow row in dtDP.Rows)
                            {
                                if (row["ServerName"].ToString() == distributionpointName)
                                {
                                    nalPath = row["NALPath"].ToString();
                                    siteCode = row["SiteCode"].ToString();
                                    break;
                                }
                            }

                            distributionPoint.LogUser = logUserName;

                            _eventMsg += "Adding package to Distribution Points: ";

                            // A matched server gets its site name looked up from the site code and
                            // is then assigned the package.
                            if (!string.IsNullOrEmpty(nalPath))
                            {
                                if (index == 0)
                                    _eventMsg += "'" + distributionpointName + "'";
                                else
                                    _eventMsg += ", '" + distributionpointName + "'";

                                string siteName = Query.GetSiteName(siteCode);

                                distributionPoint.AssignPackageToDistributionPoint(packageID, nalPath, siteCode, siteName);
                            }
                            else
                            {
                                // When the first scan found no NAL path, the table is fetched
                                // again and searched by ServerName with LINQ. The package is
                                // assigned only if a row is found; otherwise this name is passed
                                // over without an error.
                                DataTable dt = Query.GetDistributionPointsEx();
                                DataRow row = dt.AsEnumerable().FirstOrDefault(x => x.Field<string>("ServerName") == distributionpointName);
                                if (row != null)
                                {
                                    nalPath = row["NALPath"].ToString();
                                    string siteID = row["SiteCode"].ToString();
                                    string siteName = Query.GetSiteName(siteID);

                                    distributionPoint.AssignPackageToDistributionPoint(packageID, nalPath, siteID, siteName);
                                }
                            }

                            // index counts every name, matched or not, so the comma choice depends
                            // on position in the list.
                            index++;
                        }
                        _eventMsg += Environment.NewLine;
                    }


                    if (ExistingPackage)
                    {
                        _eventMsg += "Inspecting programs: ";
                        Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.InProgress, "Inspecting programs.", logUserName);
                    }
                    else
                    {
                        _eventMsg += "Creating programs: ";
                        Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.InProgress, "Creating programs.", logUserName);
                    }
                    // The query is deferred and picks entries whose key starts with "Program_"
                    // (case-sensitive). Each one is passed to CreateProgram for both new and
                    // existing packages, in dictionary enumeration order.
                    var ProgramDictionaryItems = from x in packagePropertyDictionary
                                                 where x.Key.StartsWith("Program_")
                                                 select x;
                    foreach (var keyValuePair in ProgramDictionaryItems)
                    {
                        PackageTemplateItem programTemplateItem = keyValuePair.Value;

                        // Program names are appended with no separator between them.
                        _eventMsg += programTemplateItem.ProgramName;

                        program.CreateProgram(packageID, programTemplateItem);

                    }
                    _eventMsg += Environment.NewLine;

                    if (ExistingPackage)
                        _eventMsg += "Inspecting Deployment Folders" + Environment.NewLine;
                    else
                        _eventMsg += "Creating Deployment Folders." + Environment.NewLine;

                    #region Deployment Folder Code


                    // These folders sit under the device collection folder type. The manufacturer
                    // folder is looked up or created under parent 0, and a release folder is
                    // placed below it. For example, name "Editor", version "2.1" and language "EN"
                    // give a release folder named "Editor 2.1 EN".
                    int ManufacturerFolderID = 0;
                    int ManufacturerReleaseFolderID = 0;
                    if (!string.IsNullOrEmpty(generalTemplateItem.PackageManufacturer) && Settings.PackageCategorizeByManufacturer)
                    {
                        // Create missing folders for both new and existing packages
                        ManufacturerFolderID = CreateAdvertisementFolder(generalTemplateItem.PackageManufacturer, Folder.SMS_Collection_Device, ManufacturerFolderID);
                        ManufacturerReleaseFolderID = CreateAdvertisementFolder(generalTemplateItem.PackageName + " " + generalTemplateItem.PackageVersion + " " + generalTemplateItem.PackageLanguage, Folder.SMS_Collection_Device, ManufacturerFolderID);
                    }
                    #endregion


                    // A record for this package ID in the portal database also marks the run as
                    // existing, so the message says "republished" even when the ConfigMgr package
                    // was just created.
                    SoftwareItem cmPackage = Software.GetItemByPackageID(packageID);
                    if (cmPackage != null)
                    {
                        Logging.AddNew(LogType.Packages, "Package with the name '" + generalTemplateItem.PackageName + "' is already registered in the database.", LogLevel.Debug);
                        ExistingPackage = true;
                    }

                    if (ExistingPackage)
                    {
                        _eventMsg += "Package successfully republished!" + Environment.NewLine;
                        Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.InProgress, "Package re-imported in ConfigMgr.", logUserName);
                    }
                    else
                    {
                        _eventMsg += "Package successfully published!" + Environment.NewLine;
                        Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.InProgress, "Package imported in ConfigMgr.", logUserName);
                    }

                    // Apply ConfigMgr Security Scopes to new package - if any defined.
                    if (ConfigMgrSecurityScopeList != null && ConfigMgrSecurityScopeList.Count > 0)
                    {
                        SecurityScope securityScope = new SecurityScope();
                        securityScope.LogUser = logUserName;
                        // ApplySecurityScopes reports success as a bool. A false result is only
                        // logged and does not stop the import.
                        if (securityScope.ApplySecurityScopes(packageID, 2, ConfigMgrSecurityScopeList))
                        {
                            Logging.AddNew(LogType.Packages, "Assigned " + ConfigMgrSecurityScopeList.Count + " ConfigMgr Security Scopes to package.", logUserName);
                        }
                        else
                        {
                            Logging.AddNew(LogType.Packages, "Unaable to assign any ConfigMgr Security Scopes to package.", logUserName);
                        }
                    }


                    // The portal record is found by package ID first and by package name as a
                    // fallback, so a record with the same name is reused and pointed at this
                    // package ID.
                    SoftwareItem swPackage = Software.GetItemByPackageID(packageID);

                    if (swPackage == null)
                    {
                        swPackage = Software.GetItem(generalTemplateItem.PackageName);
                    }

                    bool NewPackage = false;
                    // The same type ID is written to both new and updated records.
                    byte PackageTypeID = 1;
                    //Create New Package in portal database
                    if (swPackage == null)
                    {
                        NewPackage = true;
                        _eventMsg += "Creating Software Package in the portal database." + Environment.NewLine;
                        Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.InProgress, "Registering package in the portal database.", logUserName);
                        swPackage = Software.AddNew(PackageTypeID, packageID, generalTemplateItem.PackageName, "", 0);
                    }
                    else
                    {
                        NewPackage = false;
                        _eventMsg += "Updating existing Software Package in the portal database." + Environment.NewLine;
                        Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.InProgress, "Updating package in the portal database.", logUserName);
                        swPackage.PackageTypeId = PackageTypeID;
                        swPackage.PackageId = packageID;
                        swPackage.Name = generalTemplateItem.PackageName;
                        swPackage.UpdatedDate = DateTime.Now;
                    }

                    // Owner is set to the importing user on every save, replacing any earlier
                    // owner on an updated record.
                    swPackage.LogUser = logUserName;
                    swPackage.Owner = logUserName;
                    swPackage.Save();

                    if (NewPackage)
                    {
                        _eventMsg += "Software Package has been created." + Environment.NewLine;
                    }
                    else
                        _eventMsg += "Software Package has been updated." + Environment.NewLine;


                    // The whole accumulated message is written as one Information entry only after
                    // the portal record is saved.
                    Logging.AddNew(LogType.Packages, _eventMsg, LogLevel.Information, logUserName);


                    Logging.AddNew(LogType.Packages, "Clear list of cached packages and programs", LogLevel.Debug, logUserName);
                    // Clearing all cached packages and programs makes later reads pick up the new
                    // or changed package.
                    Caching.RemoveAll(Caching.OBJECT_TYPE.Packages);
                    Caching.RemoveAll(Caching.OBJECT_TYPE.Programs);
                }

                // Sent when the try block finishes, including the case where no "General_" item
                // was found.
                Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.Completed, "Package has been imported.", logUserName);
            }
            catch (Exception ex)
            {
                // The error is appended to the partial message, so the log shows which steps
                // finished before the failure.
                _eventMsg = _eventMsg + "Importing package failed! Error: " + ex.Message;

                // A failure while logging or notifying is swallowed so the catch block ends
                // normally and the finally block still runs.
                try
                {
                    Logging.AddNew(LogType.Packages, _eventMsg, LogLevel.Error, logUserName);
                    Caching.Notification.Add(notifyThreadId, "Publish", "Package", Caching.Notification.State.Failed, "Package import failed.", logUserName);
                }
                catch { }
            }
            finally
            {
                // Runs on both success and failure, removing the "ScheduleTokens" entry for this
                // user.
                Caching.RemoveCustom("ScheduleTokens", logUserName);
            }

            // These removals are outside the try block and target only this user's entries, unlike
            // the RemoveAll calls after a successful save.
            Caching.Remove(Caching.OBJECT_TYPE.Packages, logUserName);
            Caching.Remove(Caching.OBJECT_TYPE.Programs, logUserName);

            
        }


        /// <summary>
        /// Looks up a console folder by name, object type and parent; a result of -1 means it is
        /// missing, so it is created. Returns the found or new node ID, so repeat imports reuse the
        /// same folder.
        /// </summary>
        private int CreatePackageFolder(string Name, int ObjectType, int ParentNodeID)
        {
            int nodeID = folder.GetConsoleFolderID(Name, ObjectType, ParentNodeID);
            if (nodeID == -1)
            {
                nodeID = folder.CreateConsoleFolder(Name, ObjectType, ParentNodeID);
                Logging.Trace(LogLevel.Debug, "Creating Package Folder '" + Name + "' below folder with ID " + ParentNodeID);
            }
            else
                Logging.Trace(LogLevel.Debug, "Package Folder '" + Name + "' already exists.");
            return nodeID;
        }



        /// <summary>
        /// Same lookup-or-create pattern as CreatePackageFolder, but every step is written to the
        /// Packages log at Debug level. Returns the found or newly created node ID.
        /// </summary>
        private int CreateAdvertisementFolder(string Name, int ObjectType, int ParentNodeID)
        {
            Logging.AddNew(LogType.Packages, "CreateAdvertisementFolder: Name: " + Name + ", ObjectType: " + ObjectType.ToString() + ", ParentNodeID: " + ParentNodeID.ToString(), LogLevel.Debug);
            int nodeID = folder.GetConsoleFolderID(Name, ObjectType, ParentNodeID);
            if (nodeID == -1)
            {
                Logging.AddNew(LogType.Packages, "CreateAdvertisementFolder: The folder named: " + Name + " does not exist, creating.", LogLevel.Debug);
                nodeID = folder.CreateConsoleFolder(Name, ObjectType, ParentNodeID);            
            }
            else
            {
                Logging.AddNew(LogType.Packages, "CreateAdvertisementFolder: The folder named: " + Name + " already exist with the folderid " + nodeID.ToString(), LogLevel.Debug);
            }
            return nodeID;
        }

        /// <summary>
        /// Create Collection Folder, if it doesn't already exist.
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Comment"></param>
        /// <param name="OwnedByThisSite"></param>
        /// <param name="RefreshType"></param>
        /// <param name="ReplicateToSubSites"></param>
        /// <param name="ParentCollectionID"></param>
        /// <returns></returns>
        private string CreateCollectionFolder(string Name, string Comment, bool OwnedByThisSite, int RefreshType, bool ReplicateToSubSites,
                                                    string ParentCollectionID)
        {
            // Resolves the folder node of the parent collection and its folder type, then compares
            // names in that folder ignoring case. A match returns the row's "Folder" value;
            // otherwise the folder is checked, created if absent, and its name is read back.
            bool FolderExists = false;
            string FolderName = string.Empty;

            int NodeParentID = Query.GetFolderID(ParentCollectionID);
            int ParentFolderType = Query.GetFolderType(NodeParentID);

            DataTable dt = Query.GetFolderCollections(NodeParentID);
            foreach (DataRow row in dt.Rows)
            {
                FolderName = row["Folder"].ToString();
                if (FolderName.ToLower() == Name.ToLower())
                {
                    FolderExists = true;
                    break;
                }
            }
            
            if (!FolderExists)
            {
                // This local instance hides the class field of the same name within this block.
                Folder folder = new Folder();

                if (!folder.ExistsConsoleFolderParent(Name, ParentFolderType, NodeParentID))
                {
                    // Collection Folder does not exist, so create it.
                    int NodeID = folder.CreateConsoleFolder(Name, ParentFolderType, NodeParentID);
                    // The name is read back from the new node rather than taken from the Name
                    // argument.
                    FolderName = folder.GetConsoleFolderName(NodeID, ParentFolderType, NodeParentID);
                }
                else
                    FolderName = Name;
            }
            return FolderName;
        }

        /// <summary>
        /// Create Collection if it doesn't exist
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Comment"></param>
        /// <param name="OwnedByThisSite"></param>
        /// <param name="RefreshType"></param>
        /// <param name="ReplicateToSubSites"></param>
        /// <param name="parentFolderID"></param>
        /// <param name="limitingCollectionID"></param>
        /// <returns></returns>
        private string CreateCollection(string Name, string Comment, bool OwnedByThisSite, int RefreshType, bool ReplicateToSubSites,
                                            int parentFolderID, string limitingCollectionID)
        {
            // Finds a collection by a case-insensitive name match inside parentFolderID and
            // returns its ID from the "SiteID" column. If there is no match, it creates the
            // collection in that folder and returns the new ID.
            int ParentFolderType = Query.GetFolderType(parentFolderID); 
            string CollectionID = string.Empty;
            Folder folder = new Folder();
            bool CollectionExists = false;

            Logging.AddNew(LogType.Packages, "Checking if collection/folder (Name: " + Name + ", ParentFolderType:" + ParentFolderType + ", ParentFolderID: " + parentFolderID + " ) exists.", LogLevel.Debug);

            DataTable dt = Query.GetFolderCollections(parentFolderID);
            foreach (DataRow row in dt.Rows)
            {
                string colName = row["CollectionName"].ToString();

                if (colName.ToLower() == Name.ToLower())
                {
                    CollectionID = row["SiteID"].ToString();


                    CollectionExists = true;
                    break;
                }
            }
            if (!CollectionExists)
            {
                // Collection does not exist, so create it.
                Logging.AddNew(LogType.Packages, "The collection '" + Name + "' does not exist, creating..", LogLevel.Debug);

                // Only an exact empty string is replaced; a null limiting ID is passed on
                // unchanged.
                if (limitingCollectionID == string.Empty)
                    limitingCollectionID = "SMS00001"; // All Systems
                CollectionID = collection.CreateCollection(Name, Comment, OwnedByThisSite, RefreshType, ReplicateToSubSites, parentFolderID.ToString(), limitingCollectionID);
            }
            else
            {
                Logging.AddNew(LogType.Packages, "The collection '" + Name + "' already exists with the collectionID " + CollectionID, LogLevel.Debug);
            }

            return CollectionID;
        }

        /// <summary>
        /// Creates a program whose command line is the trimmed CustomCommandLine setting joined
        /// directly to the program name. For example, "install.cmd /p:" and "Office" give
        /// "install.cmd /p:Office". Errors are logged at Debug level and not rethrown, and caches
        /// are cleared only on success.
        /// </summary>
        public void CreateCustomProgram(string PackageID, string ProgramName)
        {
            try
            {
                string SubPath = Package.GetPackageManufacturer(PackageID);
                string Description = Package.GetPackageDescription(PackageID);

                program.CreateProgram(PackageID, ProgramName, "Custom Program", "Install Applications",
                                        Settings.CustomCommandLine.Trim() + ProgramName, Settings.CustomProgramFlags, "", "");

                Caching.RemoveAll(Caching.OBJECT_TYPE.Packages);
                Caching.RemoveAll(Caching.OBJECT_TYPE.Programs);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.Packages, "Error creating custom program. " + ex.Message, LogLevel.Debug);
            }
        }



    }
}
