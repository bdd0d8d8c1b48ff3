/*
 * Represents one link row between a software ID and a category ID in the SoftwareToCategory table.
 * SoftwareToCategory.GetAll creates these objects with just the ID and then fills in SoftwareId
 * and CategoryId from the row. Callers may change those two values and call Save to rewrite the
 * row, or call Delete to remove it. Save uses SoftwareToCategory.GetItemID to keep each software
 * and category pair on at most one row, and both operations log at Debug level under
 * LogType.Packages.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;        
using System.Management;

namespace GarneRel.Core.DAL
{
    public class SoftwareToCategoryItem
    {
        #region Private Members

        /// <summary>
        /// Names are used through ToString() as the column names in queries and row lookups.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID = 0,
            FK_SoftwareID = 1,
            FK_CategoryID = 2
        }

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "SoftwareToCategory";
        
        private Int32 _Id = 0;
        private Int32 _SoftwareId = 0;
        private Int32 _CategoryId = 0;
        #endregion
        
        #region Constructors

        /// <summary>
        /// Initializes an SoftwareToCategoryItem object.
        /// </summary>
        /// <param name="id">The ID requested.</param>        
        public SoftwareToCategoryItem(Int32 id)
        {            
            // Only the ID is set here; both foreign keys stay 0 until they are assigned.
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
        /// Gets or sets the CategoryID.
        /// </summary>
        public int CategoryId
        {
            get { return _CategoryId; }
            set { _CategoryId = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Updates a SoftwareToCategoryItem object's data in the database.
        /// </summary>
        public void Save()
        {
            // GetItemID returns the ID of the row that holds this pair, or 0. For example, if this
            // item has Id 5 and the pair is on row 7, the save throws; if the pair is on row 5 or
            // on no row, it goes ahead. Because GetItem returns null unless exactly one row
            // matches, two matching rows also give 0.
            int DoubleCheck = SoftwareToCategory.GetItemID(this.SoftwareId, this.CategoryId);
            if (DoubleCheck != this._Id && DoubleCheck != 0)
            {
                throw new DuplicateNameException(string.Format("{0} already exists! (SoftwareID: {1} / CategoryID: {2})", TableName, this.SoftwareId.ToString(), this.CategoryId.ToString()));
            }

            UpdateQueryBuilder qb = new UpdateQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.SetField(SoftwareToCategoryItem.Field.FK_SoftwareID.ToString(), this.SoftwareId);
            qb.SetField(SoftwareToCategoryItem.Field.FK_CategoryID.ToString(), this.CategoryId);
            // Both foreign keys are rewritten on the row whose ID equals Id.
            qb.AddWhere(new WhereClause(SoftwareToCategoryItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            Logging.AddNew(LogType.Packages, string.Format("{0} {1} updated! (SoftwareID: {2} / CategoryID: {3})", TableName, _Id.ToString(), this.SoftwareId.ToString(), this.CategoryId.ToString()), LogLevel.Debug);
        }

        /// <summary>
        /// Deletes an SoftwareToCategoryItem object from the database.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder qb = new DeleteQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            // Deletes by Id only; no existence check is done first.
            qb.AddWhere(new WhereClause(SoftwareToCategoryItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            Logging.AddNew(LogType.Packages, string.Format("{0} {1} deleted! (SoftwareID: {2} / CategoryID: {3})", TableName, this.Id.ToString(), this.SoftwareId.ToString(), this.CategoryId.ToString()), LogLevel.Debug);
        }

        #endregion
    }
}
