/*
 * Reads and writes one row of the PublishingProfile table through the shared SQLHelper, with an
 * object that mirrors the row's columns. An instance is built from an existing row ID and filled
 * through its properties. Save() rejects an empty name, asks PublishingProfile.GetItemID whether
 * another row already uses the name, then overwrites every column of the row with that ID.
 * Delete() removes the row by ID. Both write a System log entry afterwards. Neither method inserts
 * a row.
 */
using System;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class PublishingProfileItem
    {
        /// <summary>
        /// Member names double as column names through ToString(), so renaming a member such as
        /// PreDeloy changes the column Save writes to. ID is 0 and each later member counts up by
        /// one.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID = 0,
            Name,
            Description,
            Default,
            Priority,
            ContentDownload,
            MSILoggingOptions,
            Forcex86,
            InstallBehaviour,
            LogonBehaviour,
            PreDeloy,
            SendWOL,
            AllowMeteredClientDownload,
            UseUTC,
            AllowUninstallAfterDeadline,
            AllowRestartAfterDeadline
        }

        #region Attributes
        /// <summary>
        /// One helper per type, built from GlobalSettings.DBConnString when the class is first used
        /// and shared by every instance.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "PublishingProfile";
        private int _Id = 0;
        private string _Name = string.Empty;
        private string _Description = string.Empty;
        private bool _Default = false;
        /// <summary>
        /// New instances start at priority 1, not 0.
        /// </summary>
        private int _Priority = 1;
        private int _ContentDownload = 0;
        private string _MSILoggingOptions = string.Empty;
        private bool _Forcex86 = false;
        private int _InstallBehaviour = 0;
        private int _LogonBehaviour = 0;
        private bool _PreDeploy = false;
        private bool _SendWOL = false;
        private bool _AllowMeteredClientDownload = false;
        private bool _UseUTC = false;
        private bool _AllowUninstallAfterDeadline = false;
        private bool _AllowRestartAfterDeadline = false;
        #endregion

        #region Public properties

        /// <summary>
        /// Has no setter; only the constructor assigns it, and it picks the row that Save and
        /// Delete touch.
        /// </summary>
        public int Id
        {
            get { return _Id; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public bool Default
        {
            get { return _Default; }
            set { _Default = value; }
        }

        public int Priority
        {
            get { return _Priority; }
            set { _Priority = value; }
        }

        public int ContentDownload
        {
            get { return _ContentDownload; }
            set { _ContentDownload = value; }
        }

        public string MSILoggingOptions
        {
            get { return _MSILoggingOptions; }
            set { _MSILoggingOptions = value; }
        }

        public bool Forcex86
        {
            get { return _Forcex86; }
            set { _Forcex86 = value; }
        }

        public int InstallBehaviour
        {
            get { return _InstallBehaviour; }
            set { _InstallBehaviour = value; }
        }

        public int LogonBehaviour
        {
            get { return _LogonBehaviour; }
            set { _LogonBehaviour = value; }
        }

        public bool PreDeploy
        {
            get { return _PreDeploy; }
            set { _PreDeploy = value; }
        }

        public bool SendWOL
        {
            get { return _SendWOL; }
            set { _SendWOL = value; }
        }

        public bool AllowMeteredClientDownload
        {
            get { return _AllowMeteredClientDownload; }
            set { _AllowMeteredClientDownload = value; }
        }


        public bool UseUTC
        {
            get { return _UseUTC; }
            set { _UseUTC = value; }
        }

        public bool AllowUninstallAfterDeadline
        {
            get { return _AllowUninstallAfterDeadline; }
            set { _AllowUninstallAfterDeadline = value; }
        }

        public bool AllowRestartAfterDeadline
        {
            get { return _AllowRestartAfterDeadline; }
            set { _AllowRestartAfterDeadline = value; }
        }

        #endregion

        /// <summary>
        /// Only the ID is stored. Every other property keeps its default until it is set, so a Save
        /// with just Name set writes those defaults into every other column of the row.
        /// </summary>
        public PublishingProfileItem(int id)
        {
            _Id = id;
        }

        /// <summary>
        /// Saves a PublishingProfile item into the DB.
        /// </summary>
        /// <exception cref="System.Data.DuplicateNameException"></exception>
        /// <exception cref="System.ArgumentException">Empty name!</exception>
        public void Save()
        {
            //Argument checking
            if (Name == string.Empty) throw new ArgumentException("Missing value for property!", "Name");

            // Only the empty string is rejected above; a null Name passes that check. A result of
            // 0 or this item's own ID is accepted. For example, if this item has Id 5 and the name
            // is found on row 7, a DuplicateNameException is thrown; if it is found on row 5, or 0
            // comes back, the update goes ahead.
            int itemId = PublishingProfile.GetItemID(Name);
            if (itemId != _Id && itemId != 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, Name));

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();

            // The table name is wrapped in square brackets, the SQL Server form for quoting an
            // identifier.
            updateStatement.Table = string.Format("[{0}]", TableName);

            // Every column is written on each call. There is no partial update, so stale values in
            // this object overwrite the row.
            updateStatement.SetField(Field.Name.ToString(), Name);
            updateStatement.SetField(Field.Description.ToString(), Description);
            // Default is a reserved word in SQL, so this column alone needs brackets to be read as
            // a name.
            updateStatement.SetField("[" + Field.Default.ToString() + "]", Default);
            updateStatement.SetField(Field.Priority.ToString(), Priority);
            updateStatement.SetField(Field.ContentDownload.ToString(), ContentDownload);
            updateStatement.SetField(Field.MSILoggingOptions.ToString(), MSILoggingOptions);
            updateStatement.SetField(Field.LogonBehaviour.ToString(), LogonBehaviour);
            updateStatement.SetField(Field.Forcex86.ToString(), Forcex86);
            updateStatement.SetField(Field.InstallBehaviour.ToString(), InstallBehaviour);
            updateStatement.SetField(Field.PreDeloy.ToString(), PreDeploy);
            updateStatement.SetField(Field.SendWOL.ToString(), SendWOL);
            updateStatement.SetField(Field.AllowMeteredClientDownload.ToString(), AllowMeteredClientDownload);
            updateStatement.SetField(Field.UseUTC.ToString(), UseUTC);
            updateStatement.SetField(Field.AllowUninstallAfterDeadline.ToString(), AllowUninstallAfterDeadline);
            updateStatement.SetField(Field.AllowRestartAfterDeadline.ToString(), AllowRestartAfterDeadline);


            // If no row has this Id, the UPDATE matches nothing, and the log entry below is still
            // written.
            updateStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            //Execute the update
            PublishingProfileItem.SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());

            // Logs the stored _Id together with the in-memory Name.
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), Name));
        }

        /// <summary>
        /// Deletes a PublishingProfile item from the DB.
        /// </summary>
        public void Delete()
        {
            // Deletes by ID alone; the other properties play no part in which row is removed.
            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            //Execute the delete statement
            PublishingProfileItem.SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            // The Name logged is the one held in memory, which may differ from what the deleted
            // row held.
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Name: {2})", TableName, Id.ToString(), Name));
        }
    }
}
