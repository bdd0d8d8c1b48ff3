/*
 * Models one deployment template row and writes it back to the database. The Field enum supplies
 * the column names that both this class and PackageDeploymentTemplate use, and the properties hold
 * the values that PackageDeploymentTemplate.GetAll fills in. The Id is fixed at construction and
 * identifies the row for Save and Delete, which build UPDATE and DELETE statements against
 * TableName through this class's own SQL helper and log each change. Save first asks
 * PackageDeploymentTemplate.GetItemID whether another row already uses the TemplateName, so it
 * depends on that class's name lookup.
 */
using CodeEngine.Framework.QueryBuilder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Class to model individual 'PackageDeploymentTemplate' record
    /// </summary>
    [Serializable]
    public class PackageDeploymentTemplateItem
    {
        #region Fields

        /// <summary>
        /// Members are used by name: ToString on a member gives the column name in the query
        /// builders here and in PackageDeploymentTemplate, so the spelling has to match the table's
        /// column.
        /// </summary>
        [Flags]
        public enum Field
        {
            /// <summary>
            /// ID is the identity column. It backs the read-only Id property and appears only in
            /// WHERE clauses; no insert or update sets it.
            /// </summary>
            ID,
            TemplateName,
            TemplateDescription,
            Name,
            ProgramName,
            Action,
            Purpose,
            Predeploy,
            SendWOL,
            AllowMeteredInternetClients,
            RequireAdminApproval,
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
            AllowInstallOutsideMW,
            AllowRestartOutsideMW,
            CurrentBoundaryOption,
            NeighborBoundaryOption,
            AllowBranchCache,
            AllowFallback,
            ProgramMSIProductGUID,
            ProgramMSIFileName,
            PackageID,
            ProgramID,
            CollectionID
        }

        /// <summary>
        /// PackageDeploymentTemplate copies this value into its own TableName, and every query
        /// wraps it in square brackets.
        /// </summary>
        public static readonly string TableName = "PackageDeploymentTemplate";

        #endregion Fields

        #region Properties

        /// <summary>
        /// There is no setter: the value comes from the int constructor and stays 0 for an item
        /// made with the default constructor.
        /// </summary>
        public int Id { get { return _Id; } } //Readonly

        public string TemplateName
        {
            get { return _TemplateName; }
            set { _TemplateName = value; }
        }
        private string _TemplateName;

        public string TemplateDescription
        {
            get { return _TemplateDescription; }
            set { _TemplateDescription = value; }
        }
        private string _TemplateDescription;

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _Name;

        public string ProgramName
        {
            get { return _ProgramName; }
            set { _ProgramName = value; }
        }
        private string _ProgramName;

        public int Action
        {
            get { return _Action; }
            set { _Action = value; }
        }
        private int _Action;//1=install, 2=uninstall

        public int Purpose
        {
            get { return _Purpose; }
            set { _Purpose = value; }
        }
        private int _Purpose;//0=required, 1=available

        public bool Predeploy
        {

            get { return _Predeploy; }
            set { _Predeploy = value; }
        }
        private bool _Predeploy;

        public bool SendWOL
        {
            get { return _SendWOL; }
            set { _SendWOL = value; }
        }
        private bool _SendWOL;

        public bool AllowMeteredInternetClients
        {
            get { return _AllowMeteredInternetClients; }
            set { _AllowMeteredInternetClients = value; }
        }
        private bool _AllowMeteredInternetClients;

        public bool RequireAdminApproval
        {
            get { return _RequireAdminApproval; }
            set { _RequireAdminApproval = value; }
        }
        private bool _RequireAdminApproval;

        public bool PresentAfterScheduleEnabled
        {
            get { return _PresentAfterScheduleEnabled; }
            set { _PresentAfterScheduleEnabled = value; }
        }
        private bool _PresentAfterScheduleEnabled;

        public DateTime PresentAfterSchedule
        {
            get { return _PresentAfterSchedule; }
            set { _PresentAfterSchedule = value; }
        }
        private DateTime _PresentAfterSchedule;

        public bool PresentAfterScheduleIsUTC
        {
            get { return _PresentAfterScheduleIsUTC; }
            set { _PresentAfterScheduleIsUTC = value; }
        }
        private bool _PresentAfterScheduleIsUTC;

        public bool ExpirationScheduleEnabled
        {
            get { return _ExpirationScheduleEnabled; }
            set { _ExpirationScheduleEnabled = value; }
        }
        private bool _ExpirationScheduleEnabled;

        public DateTime ExpirationSchedule
        {
            get { return _ExpirationSchedule; }
            set { _ExpirationSchedule = value; }
        }
        private DateTime _ExpirationSchedule;

        public bool ExpirationScheduleIsUTC
        {
            get { return _ExpirationScheduleIsUTC; }
            set { _ExpirationScheduleIsUTC = value; }
        }
        private bool _ExpirationScheduleIsUTC;

        /// <summary>
        /// Persisted as one comma-joined text column: Save joins the list with "," and
        /// PackageDeploymentTemplate.GetAll splits it back, so [2, 5] round-trips through "2,5" and
        /// an empty list through "". The getter hands out the list itself, so a caller's changes to
        /// it are what Save writes.
        /// </summary>
        public List<int> RequiredEventSchedules
        {
            get { return _RequiredEventSchedules; }
            set { _RequiredEventSchedules = value; }
        }
        private List<int> _RequiredEventSchedules;

        public List<string> AssignmentSchedules
        {
            get { return _AssignmentSchedules; }
            set { _AssignmentSchedules = value; }
        }
        private List<string> _AssignmentSchedules;

        public int RerunBehavior
        {
            get { return _RerunBehavior; }
            set { _RerunBehavior = value; }
        }//0=never, 1=always, 2=on failure, 3=on success (default)
        private int _RerunBehavior;

        public bool AllowUserInstallation
        {
            get { return _AllowUserInstallation; }
            set { _AllowUserInstallation = value; }
        }
        private bool _AllowUserInstallation;

        public bool AllowInstallOutsideMW
        {
            get { return _AllowInstallOutsideMW; }
            set { _AllowInstallOutsideMW = value; }
        }
        private bool _AllowInstallOutsideMW;

        public bool AllowRestartOutsideMW
        {
            get { return _AllowRestartOutsideMW; }
            set { _AllowRestartOutsideMW = value; }
        }
        private bool _AllowRestartOutsideMW;

        /// <summary>
        /// Saved and read under the column FastNetworkOption, not under this property's own name.
        /// </summary>
        public int CurrentBoundaryOption
        {
            get { return _CurrentBoundaryOption; }
            set { _CurrentBoundaryOption = value; }
        }
        private int _CurrentBoundaryOption;

        /// <summary>
        /// Saved and read under the column SlowNetworkOption, not under this property's own name.
        /// </summary>
        public int NeighborBoundaryOption
        {
            get { return _NeighborBoundaryOption; }
            set { _NeighborBoundaryOption = value; }
        }
        private int _NeighborBoundaryOption;

        public bool AllowBranchCache
        {
            get { return _AllowBranchCache; }
            set { _AllowBranchCache = value; }
        }
        private bool _AllowBranchCache;

        public bool AllowFallback
        {
            get { return _AllowFallback; }
            set { _AllowFallback = value; }
        }
        private bool _AllowFallback;

        public string ProgramMSIProductGUID
        {
            get { return _ProgramMSIProductGUID; }
            set { _ProgramMSIProductGUID = value; }
        }
        private string _ProgramMSIProductGUID;

        public string ProgramMSIFileName
        {
            get { return _ProgramMSIFileName; }
            set { _ProgramMSIFileName = value; }
        }
        private string _ProgramMSIFileName;

        public string PackageID
        {
            get { return _PackageID; }
            set { _PackageID = value; }
        }
        private string _PackageID;

        public string ProgramID
        {
            get { return _ProgramID; }
            set { _ProgramID = value; }
        }
        private string _ProgramID;

        public string CollectionID  
        {
            get { return _CollectionID; }
            set { _CollectionID = value; }
        }
        private string _CollectionID;

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public PackageDeploymentTemplateItem() { }

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        public PackageDeploymentTemplateItem(int id)
        {
            // Apart from the field initializer, this is the only place _Id is assigned;
            // PackageDeploymentTemplate.GetAll uses it to carry the row's ID into the item.
            this._Id = id;
        }

        #endregion Constructors

        #region CRUD Methods

        /// <summary>
        /// Update record in database
        /// </summary>
        public void Save()
        {
            // An empty TemplateName is refused before any database work is done.
            if (TemplateName == string.Empty) throw new ArgumentException("Missing value for property!", "Name");

            //Check for duplicate
            int _itemID = PackageDeploymentTemplate.GetItemID(TemplateName);
            // The lookup returns 0 when no single row has this name; otherwise it returns the Id
            // of the row that has it. For example, if this item has Id 5 and the name belongs to
            // row 7, the save throws. A result of 5 (its own row) or 0 lets the save proceed, so
            // keeping the current name or renaming to an unused one both work.
            if (_itemID != this._Id && _itemID != 0)
                throw new DuplicateNameException(String.Format("{0} already exists! (Name: {1})", TableName, TemplateName));

            // Every mapped property is written on each save, not only the changed ones, so the row
            // ends up matching this object for all of these columns.
            UpdateQueryBuilder uqb = new UpdateQueryBuilder();

            //SQL table
            uqb.Table = String.Format("[{0}]", TableName);
            // These column names match the ones GetAll reads, so the next read returns what was
            // saved, subject to that method's parsing rules.
            uqb.SetField(PackageDeploymentTemplateItem.Field.TemplateName.ToString(), this.TemplateName);
            uqb.SetField(PackageDeploymentTemplateItem.Field.TemplateDescription.ToString(), this.TemplateDescription);
            uqb.SetField(PackageDeploymentTemplateItem.Field.Action.ToString(), this.Action);
            uqb.SetField(PackageDeploymentTemplateItem.Field.Purpose.ToString(), this.Purpose);
            uqb.SetField(PackageDeploymentTemplateItem.Field.RequireAdminApproval.ToString(), this.RequireAdminApproval);
            // The list is stored as comma-separated text, for example [1, 3] as "1,3". GetAll in
            // PackageDeploymentTemplate splits it back and turns any text with a non-numeric piece
            // into an empty list.
            uqb.SetField(PackageDeploymentTemplateItem.Field.RequiredEventSchedules.ToString(), string.Join(",", this.RequiredEventSchedules));
            uqb.SetField(PackageDeploymentTemplateItem.Field.RerunBehavior.ToString(), this.RerunBehavior);
            uqb.SetField(PackageDeploymentTemplateItem.Field.Predeploy.ToString(), this.Predeploy);
            uqb.SetField(PackageDeploymentTemplateItem.Field.SendWOL.ToString(), this.SendWOL);
            uqb.SetField(PackageDeploymentTemplateItem.Field.AllowMeteredInternetClients.ToString(), this.AllowMeteredInternetClients);
            uqb.SetField(PackageDeploymentTemplateItem.Field.AllowUserInstallation.ToString(), this.AllowUserInstallation);
            uqb.SetField(PackageDeploymentTemplateItem.Field.AllowInstallOutsideMW.ToString(), this.AllowInstallOutsideMW);
            uqb.SetField(PackageDeploymentTemplateItem.Field.AllowRestartOutsideMW.ToString(), this.AllowRestartOutsideMW);
            // Literal column names are used here, matching the ones GetAll reads, because the two
            // properties' names differ from the table's columns.
            uqb.SetField("FastNetworkOption", this.CurrentBoundaryOption);
            uqb.SetField("SlowNetworkOption", this.NeighborBoundaryOption);
            uqb.SetField(PackageDeploymentTemplateItem.Field.AllowBranchCache.ToString(), this.AllowBranchCache);
            uqb.SetField(PackageDeploymentTemplateItem.Field.AllowFallback.ToString(), this.AllowFallback);

            //SQL criteria
            uqb.AddWhere(new WhereClause(PackageDeploymentTemplateItem.Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, this.Id));

            //Execute
            SqlHelper.ExecuteNonQuery(uqb.BuildQuery());

            //Write log entry
            Logging.AddNew(LogType.System, String.Format("{0} {1} updated. (Name: {2})", TableName, this._Id.ToString(), TemplateName));
        }

        /// <summary>
        /// Delete record in database
        /// </summary>
        public void Delete()
        {
            // The row is deleted by Id alone, whatever the other properties hold; the log entry
            // uses the TemplateName still held in memory.
            DeleteQueryBuilder dqb = new DeleteQueryBuilder();

            //SQL table
            dqb.Table = string.Format("[{0}]", TableName);

            //SQL criteria
            dqb.AddWhere(new WhereClause(PackageDeploymentTemplateItem.Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, this.Id));

            //Execute
            SqlHelper.ExecuteNonQuery(dqb.BuildQuery());

            //Write log entry
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted. (Name: {2})", TableName, this.Id.ToString(), this.TemplateName));
        }
        #endregion CRUD Methods

        /// <summary>
        /// This helper is separate from the one in PackageDeploymentTemplate; it is built from the
        /// same connection string when this type is first used.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private int _Id = 0; //Identity is used in CRUD operations to identify record and is NOT exposed in 'Fields'
    }

}
