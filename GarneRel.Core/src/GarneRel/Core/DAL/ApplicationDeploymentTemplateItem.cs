/*
 * Holds one deployment template's settings in memory and writes them back to the table with a
 * single UPDATE or DELETE keyed on Id. Items with a real Id come from
 * ApplicationDeploymentTemplate, whose GetAll builds them with the int constructor and fills most
 * properties from the row. Save calls back into that class (GetItemID) to check the name before it
 * builds its update, so the two types depend on each other. The static SQLHelper is shared by
 * every instance and is built once from GlobalSettings.DBConnString, so the connection string must
 * be set before this type is first used.
 */
using System;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// One template row. Only Id is fixed at construction; every other property is a plain field
    /// that reaches the database only through Save.
    /// </summary>
    [Serializable]
    public class ApplicationDeploymentTemplateItem
    {
        #region ApplicationDeploymentTemplate
        /// <summary>
        /// A separate helper from the one in ApplicationDeploymentTemplate, built from the same
        /// connection string; Save and Delete run all their statements through it.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Also used by ApplicationDeploymentTemplate, so both classes always address the same
        /// table.
        /// </summary>
        public static readonly string TableName = "ApplicationDeploymentTemplate";
        /// <summary>
        /// Zero marks an item not loaded from the database; Save and Delete with this id match no
        /// row.
        /// </summary>
        private int _Id = 0;
        /// <summary>
        /// Null on an item built without GetAll; GetAll sets it to a string, empty when the column
        /// is DBNull.
        /// </summary>
        private string _TemplateName;
        private string _TemplateDescription;
        /// <summary>
        /// Stored exactly as parsed from the column; GetAll leaves 0 when the value is DBNull or
        /// not numeric, and Save writes the value back unchanged.
        /// </summary>
        private int _Action;
        private int _Purpose;
        private int _UserNotification;
        private bool _Predeploy;
        private bool _SendWOL;
        private bool _AllowMeteredInternetClients;
        private bool _RequireAdminApproval;

        /// <summary>
        /// Save always writes the Enabled and IsUTC flags of both schedules, but writes each
        /// schedule date only when it is later than 1980-01-01.
        /// </summary>
        private bool _PresentAfterScheduleEnabled;
        private DateTime _PresentAfterSchedule;
        private bool _PresentAfterScheduleIsUTC;
        private bool _ExpirationScheduleEnabled;
        private DateTime _ExpirationSchedule;
        private bool _ExpirationScheduleIsUTC;

        private bool _AsapDeployment;
        private bool _AllowInstallOutsideMW;
        private bool _AllowRestartOutsideMW;

        private bool _AlertLowSuccessThresholdEnabled;
        /// <summary>
        /// Defaults to DateTime.MinValue; GetAll fills it with DateTime.TryParse using the current
        /// culture, so an unreadable value also stays at MinValue.
        /// </summary>
        private DateTime _AlertLowSuccessThresholdDate;
        private int _AlertLowSuccessThresholdPercent;
        private bool _AlertFailedThresholdEnabled;
        private int _AlertFailedThresholdPercent;
        private bool _EnableOpsMgrMaintMode;
        private bool _OpsMgrAlertOnFailure;

        /// <summary>
        /// Members are used only through ToString as column names, so each name must match its
        /// column exactly; the implicit values 0, 1, 2... are never combined as flags.
        /// </summary>
        [Flags]
        public enum Field
        {
            /// <summary>
            /// The column key is "ID" in upper case, unlike the Id property; Save and Delete use
            /// this member for their WHERE clause and GetAll reads the row's key through it.
            /// </summary>
            ID,
            TemplateName,
            TemplateDescription,
            Action,
            Purpose,
            RequireAdminApproval,
            AsapDeployment,
            Predeploy,
            SendWOL,
            AllowMeteredInternetClients,
            UserNotification,

            AllowInstallOutsideMW,
            AllowRestartOutsideMW,

            /// <summary>
            /// These six members are used only by Save as column names; GetAll does not read them.
            /// </summary>
            PresentAfterScheduleEnabled,
            PresentAfterSchedule,
            PresentAfterScheduleIsUTC,
            ExpirationScheduleEnabled,
            ExpirationSchedule,
            ExpirationScheduleIsUTC,

            AlertLowSuccessThresholdEnabled,
            AlertLowSuccessThresholdDate,
            AlertLowSuccessThresholdPercent,
            AlertFailedThresholdEnabled,
            AlertFailedThresholdPercent,
            EnableOpsMgrMaintMode,
            OpsMgrAlertOnFailure
        }
        /// <summary>
        /// Leaves Id at 0; such an item cannot be saved or deleted meaningfully.
        /// </summary>
        public ApplicationDeploymentTemplateItem()
        {
        }

        /// <summary>
        /// Id has no setter, so this is the only way to give an item a row key; GetAll passes the
        /// parsed ID column here.
        /// </summary>
        public ApplicationDeploymentTemplateItem(int id)
        {
            // No range check: 0 or a negative id is stored as given, and such an item then matches
            // no row in Save or Delete.
            _Id = id;
        }

        /// <summary>
        /// Read-only key that Save compares with the GetItemID result and that both Save and Delete
        /// use as their sole WHERE condition.
        /// </summary>
        public int Id
        {
            get
            {
                return _Id;
            }
        }

        public string TemplateName
        {
            get
            {
                return _TemplateName;
            }
            set
            {
                _TemplateName = value;
            }
        }

        public string TemplateDescription
        {
            get
            {
                return _TemplateDescription;
            }
            set
            {
                _TemplateDescription = value;
            }
        }

        public int Action
        {
            get
            {
                return _Action;
            }
            set
            {
                _Action = value;
            }
        }

        public int Purpose
        {
            get
            {
                return _Purpose;
            }
            set
            {
                _Purpose = value;
            }
        }

        public bool Predeploy
        {
            get
            {
                return _Predeploy;
            }
            set
            {
                _Predeploy = value;
            }
        }

        public bool SendWOL
        {
            get
            {
                return _SendWOL;
            }
            set
            {
                _SendWOL = value;
            }
        }

        public int UserNotification
        {
            get
            {
                return _UserNotification;
            }
            set
            {
                _UserNotification = value;
            }
        }

        public bool AllowMeteredInternetClients
        {
            get
            {
                return _AllowMeteredInternetClients;
            }
            set
            {
                _AllowMeteredInternetClients = value;
            }
        }

        public bool RequireAdminApproval
        {
            get
            {
                return _RequireAdminApproval;
            }
            set
            {
                _RequireAdminApproval = value;
            }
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
        public bool AsapDeployment
        {
            get
            {
                return _AsapDeployment;
            }
            set
            {
                _AsapDeployment = value;
            }
        }

        public bool AlertLowSuccessThresholdEnabled
        {
            get
            {
                return _AlertLowSuccessThresholdEnabled;
            }
            set
            {
                _AlertLowSuccessThresholdEnabled = value;
            }
        }
        /// <summary>
        /// Save omits this column unless the value is later than 1980-01-01, so a MinValue left by
        /// GetAll never reaches the database.
        /// </summary>
        public DateTime AlertLowSuccessThresholdDate
        {
            get
            {
                return _AlertLowSuccessThresholdDate;
            }
            set
            {
                _AlertLowSuccessThresholdDate = value;
            }
        }
        public int AlertLowSuccessThresholdPercent
        {
            get
            {
                return _AlertLowSuccessThresholdPercent;
            }
            set
            {
                _AlertLowSuccessThresholdPercent = value;
            }
        }

        public bool AlertFailedThresholdEnabled
        {
            get
            {
                return _AlertFailedThresholdEnabled;
            }
            set
            {
                _AlertFailedThresholdEnabled = value;
            }
        }

        public int AlertFailedThresholdPercent
        {
            get
            {
                return _AlertFailedThresholdPercent;
            }
            set
            {
                _AlertFailedThresholdPercent = value;
            }
        }

        public bool EnableOpsMgrMaintMode
        {
            get
            {
                return _EnableOpsMgrMaintMode;
            }
            set
            {
                _EnableOpsMgrMaintMode = value;
            }
        }

        public bool OpsMgrAlertOnFailure
        {
            get
            {
                return _OpsMgrAlertOnFailure;
            }
            set
            {
                _OpsMgrAlertOnFailure = value;
            }
        }


        #endregion
        /// <summary>
        /// Writes every mapped property back to the row with this Id. Only an update is issued: an
        /// item whose row is gone updates nothing and still logs.
        /// </summary>
        public void Save()
        {
            // Only string.Empty is rejected, the same test AddNew applies to its name argument.
            if (TemplateName == string.Empty)
                throw (new ArgumentException("Missing value for property!", "Name"));

            // The name lookup lets a rename proceed only if the name is free or already belongs to
            // this item.
            int existingItemId = ApplicationDeploymentTemplate.GetItemID(TemplateName);

            // existingItemId of 0 means no row has the name, so keeping or taking a free name
            // passes.
            if (existingItemId != _Id && existingItemId != 0)
                throw (new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, TemplateName)));

            // The SET list is built from all 25 non-ID members of Field: 22 are always written and
            // the three dates are conditional, so one statement carries 22 to 25 assignments.
            UpdateQueryBuilder sqlQ = new UpdateQueryBuilder();
            // Bracketed the same way as in ApplicationDeploymentTemplate, so both classes produce
            // the same table identifier.
            sqlQ.Table = string.Format("[{0}]", TableName);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.TemplateName.ToString(), TemplateName);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.TemplateDescription.ToString(), TemplateDescription);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.Action.ToString(), Action);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.Purpose.ToString(), Purpose);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.RequireAdminApproval.ToString(), RequireAdminApproval);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.Predeploy.ToString(), Predeploy);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.SendWOL.ToString(), SendWOL);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.AllowMeteredInternetClients.ToString(), AllowMeteredInternetClients);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.AllowInstallOutsideMW.ToString(), AllowInstallOutsideMW);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.UserNotification.ToString(), UserNotification);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.AlertLowSuccessThresholdEnabled.ToString(), AlertLowSuccessThresholdEnabled);
            // Dates at or before 1980-01-01, including the DateTime.MinValue left by an empty
            // read, are skipped so the column keeps its stored value instead of receiving a date
            // SQL Server's datetime range (from 1753) would refuse.
            if (AlertLowSuccessThresholdDate > new DateTime(1980, 1, 1)) 
                sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.AlertLowSuccessThresholdDate.ToString(), AlertLowSuccessThresholdDate);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.AlertLowSuccessThresholdPercent.ToString(), AlertLowSuccessThresholdPercent);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.AlertFailedThresholdEnabled.ToString(), AlertFailedThresholdEnabled);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.AlertFailedThresholdPercent.ToString(), AlertFailedThresholdPercent);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.EnableOpsMgrMaintMode.ToString(), EnableOpsMgrMaintMode);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.OpsMgrAlertOnFailure.ToString(), OpsMgrAlertOnFailure);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.PresentAfterScheduleEnabled.ToString(), PresentAfterScheduleEnabled);
            // Example: an item loaded by GetAll has PresentAfterSchedule at DateTime.MinValue
            // (0001-01-01), which fails this test, so the column is left out of the SET list and
            // keeps its stored value; exactly 1980-01-01 00:00 is also skipped because the
            // comparison is strict.
            if (PresentAfterSchedule > new DateTime(1980, 1, 1))
                sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.PresentAfterSchedule.ToString(), PresentAfterSchedule);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.PresentAfterScheduleIsUTC.ToString(), PresentAfterScheduleIsUTC);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.ExpirationScheduleEnabled.ToString(), ExpirationScheduleEnabled);
            if (ExpirationSchedule > new DateTime(1980, 1, 1))
                sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.ExpirationSchedule.ToString(), ExpirationSchedule);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.ExpirationScheduleIsUTC.ToString(), ExpirationScheduleIsUTC);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.AllowRestartOutsideMW.ToString(), AllowRestartOutsideMW);
            sqlQ.SetField(ApplicationDeploymentTemplateItem.Field.AsapDeployment.ToString(), AsapDeployment);

            // The update is keyed on Id alone; TemplateName may change freely as long as it stays
            // unique.
            sqlQ.AddWhere(new WhereClause(ApplicationDeploymentTemplateItem.Field.ID.ToString(), Comparison.Equals, Id));

            // The affected row count is not checked, so zero matched rows looks the same to the
            // caller as one.
            SqlHelper.ExecuteNonQuery(sqlQ.BuildQuery());

            // Logged only after ExecuteNonQuery returns; if it throws, this line is not reached
            // and nothing is logged.
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated. (Name: {2})", TableName, _Id.ToString(), TemplateName));
        }

        /// <summary>
        /// Deletes by Id and logs the current TemplateName even if no row matched.
        /// </summary>
        public void Delete()
        {
            // Unlike Save, no name check or lookup runs first; the delete is built directly from
            // the current Id.
            DeleteQueryBuilder sqlQ = new DeleteQueryBuilder();
            sqlQ.Table = string.Format("[{0}]", TableName);
            sqlQ.AddWhere(new WhereClause(ApplicationDeploymentTemplateItem.Field.ID.ToString(), Comparison.Equals, Id));

            // The item object keeps all its values after this call; a later Save on it issues an
            // update keyed on the deleted Id.
            SqlHelper.ExecuteNonQuery(sqlQ.BuildQuery());

            // Id and TemplateName are taken from this object, not from the database, so the log
            // shows the in-memory name even if it was changed after loading.
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted. (Name: {2})", TableName, Id.ToString(), TemplateName));
        }
    }
}
