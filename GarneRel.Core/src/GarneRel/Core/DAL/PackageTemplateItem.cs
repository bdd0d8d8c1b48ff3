/*
 * Holds one row of the PackageTemplate table as a serializable object whose properties carry
 * package, program and deployment settings, and writes that row back or removes it. Save rejects
 * an empty name, then rejects a name already owned by another row. It then builds one UPDATE over
 * a fixed set of columns, joining the list properties into comma-separated text, runs it through
 * the shared SQLHelper and writes a log entry. Delete runs a DELETE on the same Id and logs it.
 * Every column name comes from a member of the nested Field enum through ToString, so those member
 * names must match the table's columns.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Reflection;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Marked serializable, so the runtime serializers can copy an instance's field values,
    /// including the three lists. The static helper and table name are not part of that copied
    /// state.
    /// </summary>
    [Serializable]
    public class PackageTemplateItem : Interfaces.ITemplate
    {
        #region Members
        /// <summary>
        /// Row key of this template. It stays 0 unless the int constructor sets it, and there is no
        /// setter, so Save and Delete always target the id fixed at construction.
        /// </summary>
        private int _Id = 0;

        // ConfigMgr
        private string _TemplateName;

        private string _TemplateDescription;

        private string _PackageName;
        private string _PackageVersion;
        private string _PackageManufacturer;
        private string _PackageLanguge;
        private string _PackageDescription;
        private bool _PackageUpdateDPOnSchedule;
        private string _PackageDPSchedule;
        private bool _PackagePersistContent;
        private bool _PackageBinaryReplication;
        private bool _PackageCopyToShare;
        private bool _PackageCustomShareNameEnabled;
        private string _PackageCustomShareName;
        private bool _PackageDisconnectUsers;
        private int _PackageDisconnectRetries;
        private int _PackageDisconnectInterval;
        private int _PackagePriority;
        private bool _PackageDistributeToPreferredDPEnabled;
        private int _PackagePrestagedContent;
        private bool _PackageWinPEMulticast;
        private bool _PackageWinPEEncrypt;
        private bool _PackageWinPETranferMulticastOnly;
        private string _PackageSourceFolder;
        private string _LimitingCollection;
        /// <summary>
        /// DistributionGroups and DistributionPoints start as null. Save writes each one as a
        /// single comma-joined string, so both must be given a list before Save runs.
        /// </summary>
        private List<string> _DistributionGroups;
        private List<string> _DistributionPoints;
        private string _ProgramName;
        private string _ProgramDescription;
        private string _ProgramCommandLine;
        private string _ProgramStartIn;
        private int _ProgramRunType;
        private int _ProgramAfterRunAction;
        private string _ProgramCategory;
        /// <summary>
        /// Declared 64-bit, unlike the other numeric settings, so it can hold values beyond Int32
        /// range when written by Save.
        /// </summary>
        private Int64 _ProgramEstimatedDiskSpace;
        private string _ProgramEstimatedDiskSpaceType;
        private int _ProgramEstimatedRunTimeMinutes;
        /// <summary>
        /// Platform values are stored as one comma-joined string of their integers. For example, a
        /// list holding 3 and 7 is written as "3,7". The list is null until assigned.
        /// </summary>
        private List<int> _ProgramPlatforms;
        private int _ProgramLogonRequirement;
        private int _ProgramRunMode;
        private int _ProgramDriveMode;
        private string _ProgramDriveLetter;
        private bool _ProgramPreRun;
        private string _ProgramPreRunPackageID;
        private string _ProgramPreRunProgramName;
        private bool _ProgramAlwaysRunPreRun;
        private int _ProgramRunBehavior;
        private bool _ProgramSuppressNotifications;
        private bool _ProgramAllowAsTS;
        private bool _ProgramDisableOpsMgrAlerts;
        private bool _ProgramOpsMgrAlertOnFailure;

        /// <summary>
        /// Unlike the other settings, the deploy names have no member in Field, so this class has
        /// no column name to read or write them with.
        /// </summary>
        private string _DeployName;
        private string _DeployProgramName;

        private string _ProgramMSIProductGUID;
        private string _ProgramMSIFileName;

        private string _PackageID;
        private string _ProgramID;
        private string _CollectionID;
        #endregion

        #region Properties
        /// <summary>
        /// Read-only, so an instance cannot be pointed at a different row after construction.
        /// </summary>
        public int Id { get { return _Id; } }

        // ConfigMgr
        public string TemplateName { get { return _TemplateName; } set { _TemplateName = value; } }

        public string TemplateDescription { get { return _TemplateDescription; } set { _TemplateDescription = value; } }

        public string PackageName { get { return _PackageName; } set { _PackageName = value; } }
        public string PackageDescription { get { return _PackageDescription; } set { _PackageDescription = value; } }
        public string PackageVersion { get { return _PackageVersion; } set { _PackageVersion = value; } }
        public string PackageManufacturer { get { return _PackageManufacturer; } set { _PackageManufacturer = value; } }
        /// <summary>
        /// The public name differs from its backing field _PackageLanguge; both hold the same
        /// value.
        /// </summary>
        public string PackageLanguage { get { return _PackageLanguge; } set { _PackageLanguge = value; } }
        public bool PackageUpdateDPOnSchedule { get { return _PackageUpdateDPOnSchedule; } set { _PackageUpdateDPOnSchedule = value; } }
        public string PackageDPSchedule { get { return _PackageDPSchedule; } set { _PackageDPSchedule = value; } }
        public bool PackagePersistContent { get { return _PackagePersistContent; } set { _PackagePersistContent = value; } }
        public bool PackageBinaryReplication { get { return _PackageBinaryReplication; } set { _PackageBinaryReplication = value; } }
        public bool PackageCopyToShare { get { return _PackageCopyToShare; } set { _PackageCopyToShare = value; } }
        public bool PackageCustomShareNameEnabled { get { return _PackageCustomShareNameEnabled; } set { _PackageCustomShareNameEnabled = value; } }
        public string PackageCustomShareName { get { return _PackageCustomShareName; } set { _PackageCustomShareName = value; } }
        public bool PackageDisconnectUsers { get { return _PackageDisconnectUsers; } set { _PackageDisconnectUsers = value; } }
        public int PackageDisconnectRetries { get { return _PackageDisconnectRetries; } set { _PackageDisconnectRetries = value; } }
        public int PackageDisconnectInterval { get { return _PackageDisconnectInterval; } set { _PackageDisconnectInterval = value; } }
        public int PackagePriority { get { return _PackagePriority; } set { _PackagePriority = value; } }
        public bool PackageDistributeToPreferredDPEnabled { get { return _PackageDistributeToPreferredDPEnabled; } set { _PackageDistributeToPreferredDPEnabled = value; } }
        public int PackagePrestagedContent { get { return _PackagePrestagedContent; } set { _PackagePrestagedContent = value; } }
        public bool PackageWinPEMulticast { get { return _PackageWinPEMulticast; } set { _PackageWinPEMulticast = value; } }
        public bool PackageWinPEEncrypt { get { return _PackageWinPEEncrypt; } set { _PackageWinPEEncrypt = value; } }
        public bool PackageWinPETranferMulticastOnly { get { return _PackageWinPETranferMulticastOnly; } set { _PackageWinPETranferMulticastOnly = value; } }
        public string PackageSourceFolder { get { return _PackageSourceFolder; } set { _PackageSourceFolder = value; } }
        public string LimitingCollection { get { return _LimitingCollection; } set { _LimitingCollection = value; } }
        /// <summary>
        /// The getter returns the stored list reference itself. A caller that adds to or removes
        /// from it changes what the next Save writes, without going through the setter.
        /// </summary>
        public List<string> DistributionGroups { get { return _DistributionGroups; } set { _DistributionGroups = value; } }
        public List<string> DistributionPoints { get { return _DistributionPoints; } set { _DistributionPoints = value; } }
        public string ProgramName { get { return _ProgramName; } set { _ProgramName = value; } }
        public string ProgramDescription { get { return _ProgramDescription; } set { _ProgramDescription = value; } }
        public string ProgramCommandLine { get { return _ProgramCommandLine; } set { _ProgramCommandLine = value; } }
        public string ProgramStartIn { get { return _ProgramStartIn; } set { _ProgramStartIn = value; } }
        public int ProgramRunType { get { return _ProgramRunType; } set { _ProgramRunType = value; } }
        public int ProgramAfterRunAction { get { return _ProgramAfterRunAction; } set { _ProgramAfterRunAction = value; } }
        public string ProgramCategory { get { return _ProgramCategory; } set { _ProgramCategory = value; } }
        public Int64 ProgramEstimatedDiskSpace { get { return _ProgramEstimatedDiskSpace; } set { _ProgramEstimatedDiskSpace = value; } }
        public string ProgramEstimatedDiskSpaceType { get { return _ProgramEstimatedDiskSpaceType; } set { _ProgramEstimatedDiskSpaceType = value; } }
        public int ProgramEstimatedRunTimeMinutes { get { return _ProgramEstimatedRunTimeMinutes; } set { _ProgramEstimatedRunTimeMinutes = value; } }
        public List<int> ProgramPlatforms { get { return _ProgramPlatforms; } set { _ProgramPlatforms = value; } }
        public int ProgramLogonRequirement { get { return _ProgramLogonRequirement; } set { _ProgramLogonRequirement = value; } }
        public int ProgramRunMode { get { return _ProgramRunMode; } set { _ProgramRunMode = value; } }
        public int ProgramDriveMode { get { return _ProgramDriveMode; } set { _ProgramDriveMode = value; } }
        public string ProgramDriveLetter { get { return _ProgramDriveLetter; } set { _ProgramDriveLetter = value; } }
        public bool ProgramPreRun { get { return _ProgramPreRun; } set { _ProgramPreRun = value; } }
        public string ProgramPreRunPackageID { get { return _ProgramPreRunPackageID; } set { _ProgramPreRunPackageID = value; } }
        public string ProgramPreRunProgramName { get { return _ProgramPreRunProgramName; } set { _ProgramPreRunProgramName = value; } }
        public bool ProgramAlwaysRunPreRun { get { return _ProgramAlwaysRunPreRun; } set { _ProgramAlwaysRunPreRun = value; } }
        public int ProgramRunBehavior { get { return _ProgramRunBehavior; } set { _ProgramRunBehavior = value; } }
        public bool ProgramSuppressNotifications { get { return _ProgramSuppressNotifications; } set { _ProgramSuppressNotifications = value; } }
        public bool ProgramAllowAsTS { get { return _ProgramAllowAsTS; } set { _ProgramAllowAsTS = value; } }
        public bool ProgramDisableOpsMgrAlerts { get { return _ProgramDisableOpsMgrAlerts; } set { _ProgramDisableOpsMgrAlerts = value; } }
        public bool ProgramOpsMgrAlertOnFailure { get { return _ProgramOpsMgrAlertOnFailure; } set { _ProgramOpsMgrAlertOnFailure = value; } }

        public string DeployName { get { return _DeployName; } set { _DeployName = value; } }
        public string DeployProgramName { get { return _DeployProgramName; } set { _DeployProgramName = value; } }

        public string ProgramMSIProductGUID { get { return _ProgramMSIProductGUID; } set { _ProgramMSIProductGUID = value; } }
        public string ProgramMSIFileName { get { return _ProgramMSIFileName; } set { _ProgramMSIFileName = value; } }

        public string PackageID { get { return _PackageID; } set { _PackageID = value; } }
        public string ProgramID { get { return _ProgramID; } set { _ProgramID = value; } }
        public string CollectionID { get { return _CollectionID; } set { _CollectionID = value; } }
        #endregion

        #region Constructors
        /// <summary>
        /// Leaves Id at 0, so Save and Delete on such an instance filter on ID = 0.
        /// </summary>
        public PackageTemplateItem()
        {
        }

        /// <summary>
        /// Binds the instance to a stored row by id. The id is not checked against the table here;
        /// a wrong id only shows up when Save or Delete filter on it.
        /// </summary>
        public PackageTemplateItem(int id)
        {
            _Id = id;
        }
        #endregion

        #region Save
        /// <summary>
        /// Persists edits to an existing row only. There is no insert path, so a row with ID equal
        /// to Id must already exist for these values to be stored.
        /// </summary>
        public void Save()
        {
            // An empty TemplateName stops the save with an ArgumentException before any database
            // access.
            if (TemplateName == string.Empty) throw new ArgumentException("Missing value for property!", "Name");

            // Finds which row currently owns this name. A result of 0 is taken to mean that no row
            // has it.
            int existingId = PackageTemplate.GetItemID(TemplateName);
            // Throws only when a different row holds the name. Saving Id 5 as "Base" throws if the
            // lookup returns 7. It proceeds if the lookup returns 5 (the row itself) or 0 (name
            // free).
            if (existingId != _Id && existingId != 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, TemplateName));

            // Edit
            UpdateQueryBuilder uqb = new UpdateQueryBuilder();
            // Wraps the table name in brackets, giving [PackageTemplate], so it is quoted as an
            // identifier in the generated SQL.
            uqb.Table = string.Format("[{0}]", TableName);

            // ConfigMgr
            uqb.SetField(Field.TemplateName.ToString(), TemplateName);
            uqb.SetField(Field.TemplateDescription.ToString(), TemplateDescription);
            // Only the fields set below are written; PackageManufacturer, PackageLanguage,
            // PackageDPSchedule, the MSI fields, the deploy names and the three IDs are left as
            // stored.
            uqb.SetField(Field.PackageName.ToString(), PackageName);
            uqb.SetField(Field.PackageVersion.ToString(), PackageVersion);
            uqb.SetField(Field.PackageSourceFolder.ToString(), PackageSourceFolder);
            uqb.SetField(Field.ProgramEstimatedDiskSpaceType.ToString(), ProgramEstimatedDiskSpaceType);
            uqb.SetField(Field.PackageUpdateDPOnSchedule.ToString(), PackageUpdateDPOnSchedule);
            uqb.SetField(Field.PackagePersistContent.ToString(), PackagePersistContent);
            uqb.SetField(Field.PackageDescription.ToString(), PackageDescription);
            uqb.SetField(Field.PackageBinaryReplication.ToString(), PackageBinaryReplication);
            uqb.SetField(Field.PackageCopyToShare.ToString(), PackageCopyToShare);
            uqb.SetField(Field.PackageCustomShareNameEnabled.ToString(), PackageCustomShareNameEnabled);
            uqb.SetField(Field.PackageCustomShareName.ToString(), PackageCustomShareName);
            uqb.SetField(Field.PackageDisconnectUsers.ToString(), PackageDisconnectUsers);
            uqb.SetField(Field.PackageDisconnectRetries.ToString(), PackageDisconnectRetries);
            uqb.SetField(Field.PackageDisconnectInterval.ToString(), PackageDisconnectInterval);
            uqb.SetField(Field.PackagePriority.ToString(), PackagePriority);
            uqb.SetField(Field.PackageDistributeToPreferredDPEnabled.ToString(), PackageDistributeToPreferredDPEnabled);
            uqb.SetField(Field.PackagePrestagedContent.ToString(), PackagePrestagedContent);
            uqb.SetField(Field.PackageWinPEMulticast.ToString(), PackageWinPEMulticast);
            uqb.SetField(Field.PackageWinPEEncrypt.ToString(), PackageWinPEEncrypt);
            uqb.SetField(Field.PackageWinPETranferMulticastOnly.ToString(), PackageWinPETranferMulticastOnly);
            uqb.SetField(Field.LimitingCollection.ToString(), LimitingCollection);
            // String.Join throws ArgumentNullException on a null list, so DistributionGroups must
            // be non-null here. A list of "DG1" and "DG2" is stored as "DG1,DG2"; an empty list is
            // stored as an empty string.
            uqb.SetField(Field.DistributionGroups.ToString(), String.Join(",", DistributionGroups));
            uqb.SetField(Field.DistributionPoints.ToString(), String.Join(",", DistributionPoints));
            uqb.SetField(Field.ProgramName.ToString(), ProgramName);
            uqb.SetField(Field.ProgramDescription.ToString(), ProgramDescription);
            uqb.SetField(Field.ProgramCommandLine.ToString(), ProgramCommandLine);
            uqb.SetField(Field.ProgramStartIn.ToString(), ProgramStartIn);
            uqb.SetField(Field.ProgramRunType.ToString(), ProgramRunType);
            uqb.SetField(Field.ProgramAfterRunAction.ToString(), ProgramAfterRunAction);
            uqb.SetField(Field.ProgramCategory.ToString(), ProgramCategory);
            uqb.SetField(Field.ProgramEstimatedDiskSpace.ToString(), ProgramEstimatedDiskSpace);
            uqb.SetField(Field.ProgramEstimatedRunTimeMinutes.ToString(), ProgramEstimatedRunTimeMinutes);
            // Uses the generic Join over the int list, so each value is formatted with ToString
            // before joining. For example, 1 and 4 give "1,4". A null list throws here, as the
            // lists above do.
            uqb.SetField(Field.ProgramPlatforms.ToString(), string.Join(",", ProgramPlatforms));
            uqb.SetField(Field.ProgramLogonRequirement.ToString(), ProgramLogonRequirement);
            uqb.SetField(Field.ProgramRunMode.ToString(), ProgramRunMode);
            uqb.SetField(Field.ProgramDriveMode.ToString(), ProgramDriveMode);
            uqb.SetField(Field.ProgramDriveLetter.ToString(), ProgramDriveLetter);
            uqb.SetField(Field.ProgramPreRun.ToString(), ProgramPreRun);
            uqb.SetField(Field.ProgramPreRunPackageID.ToString(), ProgramPreRunPackageID);
            uqb.SetField(Field.ProgramPreRunProgramName.ToString(), ProgramPreRunProgramName);
            uqb.SetField(Field.ProgramAlwaysRunPreRun.ToString(), ProgramAlwaysRunPreRun);
            uqb.SetField(Field.ProgramRunBehavior.ToString(), ProgramRunBehavior);
            uqb.SetField(Field.ProgramSuppressNotifications.ToString(), ProgramSuppressNotifications);
            uqb.SetField(Field.ProgramAllowAsTS.ToString(), ProgramAllowAsTS);
            uqb.SetField(Field.ProgramDisableOpsMgrAlerts.ToString(), ProgramDisableOpsMgrAlerts);
            uqb.SetField(Field.ProgramOpsMgrAlertOnFailure.ToString(), ProgramOpsMgrAlertOnFailure);

            // The ID filter confines the update to this object's row. Without it, every template
            // row would receive these values.
            uqb.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            // The SQL text is produced by the builder at this point. If execution throws, the log
            // entry below is not written.
            SqlHelper.ExecuteNonQuery(uqb.BuildQuery());

            // Logged only after the statement returns, e.g. "PackageTemplate 5 updated. (Name:
            // Base)".
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated. (Name: {2})", TableName, _Id.ToString(), TemplateName));
        }
        #endregion

        #region Delete
        /// <summary>
        /// Removes the row whose ID equals Id with no existence check first. This object's fields
        /// are left untouched, which is why TemplateName can still appear in the log line.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder dqb = new DeleteQueryBuilder();
            dqb.Table = string.Format("[{0}]", TableName);
            dqb.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(dqb.BuildQuery());

            // Update log
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted. (Name: {2})", TableName, Id.ToString(), TemplateName));
        }
        #endregion

        #region Static
        /// <summary>
        /// A single helper for the type, built from GlobalSettings.DBConnString when the class is
        /// first initialised and shared by the Save and Delete calls of every instance.
        /// </summary>
        static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Single source of the table name, used both in the bracketed query target and in the log
        /// messages.
        /// </summary>
        public static readonly string TableName = "PackageTemplate";

        // Used to define which fields we have in the table
        // It is used in the QueryBuilder class (WhereClause, InsertQueryBuilder, SetField...)
        [Flags]
        public enum Field
        {
            /// <summary>
            /// ID is the column that Save and Delete filter on. Renaming any member changes the
            /// column name the queries address, because only the names, via ToString, are used.
            /// </summary>
            ID,
            TemplateName,
            TemplateDescription,
            PackageName,
            PackageVersion,
            PackageManufacturer,
            PackageLanguage,
            PackageDescription,
            PackageSourceFolder,
            PackageUpdateDPOnSchedule,
            PackageDPSchedule,
            PackagePersistContent,
            PackageBinaryReplication,
            PackageCopyToShare,
            PackageCustomShareNameEnabled,
            PackageCustomShareName,
            PackageDisconnectUsers,
            PackageDisconnectRetries,
            PackageDisconnectInterval,
            PackagePriority,
            PackageDistributeToPreferredDPEnabled,
            PackagePrestagedContent,
            PackageWinPEMulticast,
            PackageWinPEEncrypt,
            PackageWinPETranferMulticastOnly,
            LimitingCollection,
            DistributionGroups,
            DistributionPoints,
            ProgramName,
            ProgramDescription,
            ProgramCommandLine,
            ProgramStartIn,
            ProgramRunType,
            ProgramAfterRunAction,
            ProgramCategory,
            ProgramEstimatedDiskSpace,
            ProgramEstimatedDiskSpaceType,
            ProgramEstimatedRunTimeMinutes,
            ProgramPlatforms,
            ProgramLogonRequirement,
            ProgramRunMode,
            ProgramDriveMode,
            ProgramDriveLetter,
            ProgramPreRun,
            ProgramPreRunPackageID,
            ProgramPreRunProgramName,
            ProgramAlwaysRunPreRun,
            ProgramRunBehavior,
            ProgramSuppressNotifications,
            ProgramAllowAsTS,
            ProgramDisableOpsMgrAlerts,
            ProgramOpsMgrAlertOnFailure,
            ProgramMSIProductGUID,
            ProgramMSIFileName,
            PackageID,
            ProgramID,
            CollectionID
        }
        #endregion
    }
}
