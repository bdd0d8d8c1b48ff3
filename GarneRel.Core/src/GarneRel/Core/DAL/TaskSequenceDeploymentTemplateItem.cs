/*
 * Holds a task-sequence deployment template record mapped to the TaskSequenceDeploymentTemplate
 * table. Save writes a subset of its properties back to the row with its Id, and Delete removes
 * that row. Column names are the Field enum's member names via ToString. Save checks name
 * uniqueness through TaskSequenceDeploymentTemplate.GetItemID before any write, and both
 * operations log after their query runs. The Id is set only by the int constructor, so an item
 * must be built with an existing row's ID for Save and Delete to reach that row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Serializable record whose Id is fixed at construction; the remaining values are plain
    /// settable properties with no checks until Save.
    /// </summary>
    [Serializable]
    public class TaskSequenceDeploymentTemplateItem
    {
        /// <summary>
        /// Member names double as column names through ToString in Save and Delete, so each must
        /// match its column exactly.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID,
            TemplateName,
            TemplateDescription,
            Name,
            Purpose,
            SendWOL,
            AllowMeteredInternetClients,
            AvailableTo,
            PresentAfterScheduleEnabled,
            PresentAfterSchedule,
            PresentAfterScheduleIsUTC,
            ExpirationScheduleEnabled,
            ExpirationSchedule,
            ExpirationScheduleIsUTC,
            RequiredEventSchedules,
            AssignmentSchedules,
            RerunBehavior,
            AllowUserInstallation,
            ShowTSProgress,
            AllowInstallOutsideMW,
            AllowRestartOutsideMW,
            AllowTSForInternetClients,
            DeploymentDownloadOptions,
            AllowRemoteDP,
            AllowBoundaryGroupDP,
            AllowBranchCache,
            PackageID,
            CollectionID
        }

        #region Private
        /// <summary>
        /// Stays 0 unless the int constructor supplies the row's ID; Save and Delete filter on it.
        /// </summary>
        private int _Id = 0;
        private string _TemplateName;
        private string _TemplateDescription;
        private string _Name;
        private int _Purpose;
        private bool _SendWOL;
        private bool _AllowMeteredInternetClients;
        private int _AvailableTo;
        private bool _PresentAfterScheduleEnabled;
        /// <summary>
        /// Paired with its own enabled flag and IsUTC flag; Save writes none of the three.
        /// </summary>
        private DateTime _PresentAfterSchedule;
        private bool _PresentAfterScheduleIsUTC;
        private bool _ExpirationScheduleEnabled;
        private DateTime _ExpirationSchedule;
        private bool _ExpirationScheduleIsUTC;
        /// <summary>
        /// Stored as one comma-joined string, so [2,5] becomes "2,5"; it must be non-null when Save
        /// runs.
        /// </summary>
        private List<int> _RequiredEventSchedules;
        /// <summary>
        /// Kept as strings in memory; Save does not write this list.
        /// </summary>
        private List<string> _AssignmentSchedules;
        private int _RerunBehavior;
        private bool _AllowUserInstallation;
        private bool _ShowTSProgress;
        private bool _AllowInstallOutsideMW;
        private bool _AllowRestartOutsideMW;
        private bool _AllowTSForInternetClients;
        private int _DeploymentDownloadOptions;
        private bool _AllowRemoteDP;
        private bool _AllowBoundaryGroupDP;
        private bool _AllowBranchCache;
        private string _PackageID;
        private string _CollectionID;
        #endregion

        #region Public
        /// <summary>
        /// Read-only; only the int constructor sets it.
        /// </summary>
        public int Id => _Id;

        public string TemplateName
        {
            get { return _TemplateName; }
            set { _TemplateName = value; }
        }
        public string TemplateDescription
        {
            get { return _TemplateDescription; }
            set { _TemplateDescription = value; }
        }
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        public int Purpose
        {
            get { return _Purpose; }
            set { _Purpose = value; }
        }
        public bool SendWOL
        {
            get { return _SendWOL; }
            set { _SendWOL = value; }
        }
        public bool AllowMeteredInternetClients
        {
            get { return _AllowMeteredInternetClients; }
            set { _AllowMeteredInternetClients = value; }
        }
        public int AvailableTo
        {
            get { return _AvailableTo; }
            set { _AvailableTo = value; }
        }
        public bool PresentAfterScheduleEnabled
        {
            get { return _PresentAfterScheduleEnabled; }
            set { _PresentAfterScheduleEnabled = value; }
        }
        public DateTime PresentAfterSchedule
        {
            get { return _PresentAfterSchedule; }
            set { _PresentAfterSchedule = value; }
        }
        public bool PresentAfterScheduleIsUTC
        {
            get { return _PresentAfterScheduleIsUTC; }
            set { _PresentAfterScheduleIsUTC = value; }
        }
        public bool ExpirationScheduleEnabled
        {
            get { return _ExpirationScheduleEnabled; }
            set { _ExpirationScheduleEnabled = value; }
        }
        public DateTime ExpirationSchedule
        {
            get { return _ExpirationSchedule; }
            set { _ExpirationSchedule = value; }
        }
        public bool ExpirationScheduleIsUTC
        {
            get { return _ExpirationScheduleIsUTC; }
            set { _ExpirationScheduleIsUTC = value; }
        }
        public List<int> RequiredEventSchedules
        {
            get { return _RequiredEventSchedules; }
            set { _RequiredEventSchedules = value; }
        }
        public List<string> AssignmentSchedules
        {
            get { return _AssignmentSchedules; }
            set { _AssignmentSchedules = value; }
        }
        public int RerunBehavior
        {
            get { return _RerunBehavior; }
            set { _RerunBehavior = value; }
        }
        public bool AllowUserInstallation
        {
            get { return _AllowUserInstallation; }
            set { _AllowUserInstallation = value; }
        }
        public bool ShowTSProgress
        {
            get { return _ShowTSProgress; }
            set { _ShowTSProgress = value; }
        }
        public bool AllowInstallOutsideMW
        {
            get { return _AllowInstallOutsideMW; }
            set { _AllowInstallOutsideMW = value; }
        }
        public bool AllowRestartOutsideMW
        {
            get { return _AllowRestartOutsideMW; }
            set { _AllowRestartOutsideMW = value; }
        }
        public bool AllowTSForInternetClients
        {
            get { return _AllowTSForInternetClients; }
            set { _AllowTSForInternetClients = value; }
        }
        public int DeploymentDownloadOptions
        {
            get { return _DeploymentDownloadOptions; }
            set { _DeploymentDownloadOptions = value; }
        }
        public bool AllowBranchCache
        {
            get { return _AllowBranchCache; }
            set { _AllowBranchCache = value; }
        }
        public bool AllowRemoteDP
        {
            get { return _AllowRemoteDP; }
            set { _AllowRemoteDP = value; }
        }
        public bool AllowBoundaryGroupDP
        {
            get { return _AllowBoundaryGroupDP; }
            set { _AllowBoundaryGroupDP = value; }
        }
        public string PackageID
        {
            get { return _PackageID; }
            set { _PackageID = value; }
        }
        public string CollectionID
        {
            get { return _CollectionID; }
            set { _CollectionID = value; }
        }
        #endregion

        #region Constructor
        public TaskSequenceDeploymentTemplateItem()
        {
        }

        /// <summary>
        /// Binds the item to an existing row; Save and Delete use this ID in their where clause.
        /// </summary>
        public TaskSequenceDeploymentTemplateItem(int id)
        {
            _Id = id;
        }
        #endregion

        #region Update / Save / Delete
        /// <summary>
        /// Created when the type is first used, from GlobalSettings.DBConnString as it stands at
        /// that moment.
        /// </summary>
        private static readonly SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Public so other classes can address the same table name.
        /// </summary>
        public static readonly string TableName = "TaskSequenceDeploymentTemplate";

        /// <summary>
        /// Checks the name, then updates the row with this Id and logs the change. Only the columns
        /// set below change. Name, the present-after and expiration schedules, AssignmentSchedules,
        /// PackageID and CollectionID keep whatever the row already holds.
        /// </summary>
        public void Save()
        {
            // Check for required values
            if (TemplateName == String.Empty)
            {
                ArgumentException ex = new ArgumentException("Missing value for property!", "Name");
                throw ex;
            }
            // Check for name duplicate
            if (TaskSequenceDeploymentTemplate.GetItemID(TemplateName) != this._Id && TaskSequenceDeploymentTemplate.GetItemID(TemplateName) != 0)
            {
                // Trace: if this item's Id is 3 and GetItemID returns 8 for the same name, 8 is
                // neither 3 nor 0, so another row owns the name and this throws; a result of 3 or
                // 0 lets the save go on.
                DuplicateNameException ex = new DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, TemplateName));
                throw ex;
            }

            UpdateQueryBuilder uqb = new UpdateQueryBuilder();
            // Square brackets quote the table name as an identifier in the generated SQL.
            uqb.Table = string.Format("[{0}]", TableName);
            uqb.SetField(Field.TemplateName.ToString(), TemplateName);
            uqb.SetField(Field.TemplateDescription.ToString(), TemplateDescription);
            uqb.SetField(Field.Purpose.ToString(), Purpose);
            // string.Join throws ArgumentNullException if this list was never assigned, so the
            // update is never sent in that case.
            uqb.SetField(Field.RequiredEventSchedules.ToString(), string.Join(",", RequiredEventSchedules));
            uqb.SetField(Field.RerunBehavior.ToString(), RerunBehavior);
            // Booleans and ints are passed as typed values for the builder to render into the
            // query.
            uqb.SetField(Field.SendWOL.ToString(), SendWOL);
            uqb.SetField(Field.AllowMeteredInternetClients.ToString(), AllowMeteredInternetClients);
            uqb.SetField(Field.AvailableTo.ToString(), AvailableTo);
            uqb.SetField(Field.AllowUserInstallation.ToString(), AllowUserInstallation);
            uqb.SetField(Field.AllowInstallOutsideMW.ToString(), AllowInstallOutsideMW);
            uqb.SetField(Field.AllowRestartOutsideMW.ToString(), AllowRestartOutsideMW);
            uqb.SetField(Field.ShowTSProgress.ToString(), ShowTSProgress);
            uqb.SetField(Field.AllowTSForInternetClients.ToString(), AllowTSForInternetClients);
            uqb.SetField(Field.DeploymentDownloadOptions.ToString(), DeploymentDownloadOptions);
            uqb.SetField(Field.AllowRemoteDP.ToString(), AllowRemoteDP);
            uqb.SetField(Field.AllowBoundaryGroupDP.ToString(), AllowBoundaryGroupDP);
            uqb.SetField(Field.AllowBranchCache.ToString(), AllowBranchCache);
            // Limits the update to this row; with Id 0 from the parameterless constructor it
            // targets the row with ID 0.
            uqb.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(uqb.BuildQuery());
            // Logged only after the update query returns without throwing.
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated. (Name: {2})", TableName, this._Id.ToString(), TemplateName));
        }

        /// <summary>
        /// Removes the row with this Id and logs the deletion. Unlike the application template,
        /// there are no child records to delete first, and the object keeps its values afterwards.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder dqb = new DeleteQueryBuilder();
            dqb.Table = string.Format("[{0}]", TableName);
            dqb.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(dqb.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted. (Name: {2})", TableName, Id, TemplateName));
        }
        #endregion
    }
}
