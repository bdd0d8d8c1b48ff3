/*
 * Represents one link row between a software ID and an operating system ID in the
 * SoftwareToOperatingSystem table. SoftwareToOperatingSystem.GetAll creates each object from its
 * ID and then assigns SoftwareId and OperatingSystemId from the row. Save rewrites both foreign
 * keys after checking, through SoftwareToOperatingSystem.GetItemID, that no other row already
 * holds the same pair. Delete removes the row by ID. Both Save and Delete log at Debug level under
 * LogType.Packages, and no cache entry is touched.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;        
using System.Management;

namespace GarneRel.Core.DAL
{
    public class SoftwareToOperatingSystemItem
    {
        #region Private Members

        /// <summary>
        /// Each name is used via ToString() as the SQL column name, so the names must match the
        /// table's columns.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID = 0,
            FK_SoftwareID = 1,
            FK_OperatingSystemID = 2
        }

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "SoftwareToOperatingSystem";
        
        private Int32 _Id = 0;
        private Int32 _SoftwareId = 0;
        private Int32 _OperatingSystemId = 0;
        #endregion
        
        #region Constructors

        /// <summary>
        /// Initializes an SoftwareToOperatingSystemItem object.
        /// </summary>
        /// <param name="id">The ID requested.</param>        
        public SoftwareToOperatingSystemItem(Int32 id)
        {            
            // Only the key is set here; SoftwareId and OperatingSystemId stay 0 until they are
            // assigned.
            _Id = id;            
        }

        #endregion
        
        #region Properties
        
        /// <summary>
        /// Gets the ID.
        /// </summary>
        public int Id
        {
            get { return _Id; }            
        }

        /// <summary>
        /// Gets or sets the SoftwareID.
        /// </summary>
        public int SoftwareId
        {
            get { return _SoftwareId; }
            set { _SoftwareId = value; }
        }

        /// <summary>
        /// Gets or sets the OperatingSystemID.
        /// </summary>
        public int OperatingSystemId
        {
            get { return _OperatingSystemId; }
            set { _OperatingSystemId = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates a SoftwareToOperatingSystemItem object's data in the database.
        /// </summary>
        public void Save()
        {
            // A non-zero result that differs from this item's Id means another row already links
            // this software to this operating system. For example, with Id 12, a result of 3
            // throws, while 12 or 0 lets the update run. GetItemID also returns 0 when more than
            // one row matches, because the underlying GetItem requires exactly one match.
            int DoubleCheck = SoftwareToOperatingSystem.GetItemID(this.SoftwareId, this.OperatingSystemId);
            if (DoubleCheck != this._Id && DoubleCheck != 0)
            {
                throw new DuplicateNameException(string.Format("{0} already exists! (SoftwareID: {1} / OperatingSystemID: {2})", TableName, this.SoftwareId.ToString(), this.OperatingSystemId.ToString()));
            }

            UpdateQueryBuilder qb = new UpdateQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.SetField(SoftwareToOperatingSystemItem.Field.FK_SoftwareID.ToString(), this.SoftwareId);
            qb.SetField(SoftwareToOperatingSystemItem.Field.FK_OperatingSystemID.ToString(), this.OperatingSystemId);
            // The update is limited to the row whose ID equals Id, and both link columns are
            // overwritten.
            qb.AddWhere(new WhereClause(SoftwareToOperatingSystemItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            Logging.AddNew(LogType.Packages, string.Format("{0} {1} updated! (SoftwareID: {2} / OperatingSystemID: {3})", TableName, _Id.ToString(), this.SoftwareId.ToString(), this.OperatingSystemId.ToString()), LogLevel.Debug);
        }

        /// <summary>
        /// Deletes an SoftwareToOperatingSystemItem object from the database.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder qb = new DeleteQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            // Only the ID is matched; the pair values appear only in the log text.
            qb.AddWhere(new WhereClause(SoftwareToOperatingSystemItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            Logging.AddNew(LogType.Packages, string.Format("{0} {1} deleted! (SoftwareID: {2} / OperatingSystemID: {3})", TableName, this.Id.ToString(), this.SoftwareId.ToString(), this.OperatingSystemId.ToString()), LogLevel.Debug);
        }

        #endregion
    }
}
