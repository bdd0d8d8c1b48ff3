/*
 * Represents one PageArea row and writes changes back to it. Save requires Area and AreaType, uses
 * PageArea.GetItemID to check that no other row holds the Area, then runs an UPDATE keyed on Id
 * and logs it. Delete removes the row by Id and logs it. The nested Field member names double as
 * the column names in every query here and in PageArea.
 */
using System;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class PageAreaItem
    {
        #region Members
        /// <summary>
        /// Fields start as empty strings and zeros, so Save's empty checks fail on a fresh instance
        /// until Area and AreaType are set.
        /// </summary>
        int _Id = 0;
        string _AreaType = "";
        string _Area = "";
        string _Description = "";
        int _ParentArea = 0;
        int _Position = 0;
        #endregion

        #region Properties
        public int Id { get { return _Id; } }
        public string AreaType { get { return _AreaType; } set { _AreaType = value; } }
        public string Area { get { return _Area; } set { _Area = value; } }
        public string Description { get { return _Description; } set { _Description = value; } }
        public int ParentArea { get { return _ParentArea; } set { _ParentArea = value; } }
        public int Position { get { return _Position; } set { _Position = value; } }
        #endregion

        #region Constructors
        public PageAreaItem(int id)
        {
            _Id = id;
        }
        #endregion

        #region Save
        /// <summary>
        /// Only updates an existing row. There is no insert here, so Id must match a stored ID.
        /// </summary>
        public void Save()
        {
            if (Area == "") throw new ArgumentException("Missing value for property!", "Area");
            if (AreaType == "") throw new ArgumentException("Missing value for property!", "AreaType");

            int existingId = PageArea.GetItemID(Area);
            // Throws only when a different row owns the Area. Saving Id 3 as "Admin" fails if the
            // lookup gives 8, and passes if it gives 3 or 0.
            if (existingId != _Id && existingId != 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Area: {1})", TableName, Area));

            // Edit
                UpdateQueryBuilder uqb = new UpdateQueryBuilder();
                uqb.Table = string.Format("[{0}]", TableName);

                uqb.SetField(Field.Area.ToString(), Area);
                uqb.SetField(Field.AreaType.ToString(), AreaType);
                uqb.SetField(Field.Description.ToString(), Description);
                // Position is not written, so the value PageArea.GetAll sorts by keeps whatever is
                // stored.
                uqb.SetField(Field.ParentArea.ToString(), ParentArea);

                // The ID filter restricts the update to this item's row rather than the whole
                // table.
                uqb.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

                SqlHelper.ExecuteNonQuery(uqb.BuildQuery());

                Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Area: {2})", TableName, _Id.ToString(), Area));
        }
        #endregion

        #region Delete
        public void Delete()
        {
            DeleteQueryBuilder dqb = new DeleteQueryBuilder();
            dqb.Table = string.Format("[{0}]", TableName);
            dqb.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            // No existence check runs first, and the object keeps its field values, so Area is
            // still available for the log line.
            SqlHelper.ExecuteNonQuery(dqb.BuildQuery());

            // Update log
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Area: {2})", TableName, Id.ToString(), Area));
        }
        #endregion

        #region Static
        static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "PageArea";

        // Used to define which fields we have in the table
        // It is used in the QueryBuilder class (WhereClause, InsertQueryBuilder, SetField...)
        [Flags]
        public enum Field
        {
            /// <summary>
            /// ToString of each member supplies the column name. ID is the filter used by Save and
            /// Delete, and Position is the sort column in PageArea.GetAll.
            /// </summary>
            ID,
            AreaType,
            Area,
            Description,
            ParentArea,
            Position
        }
        #endregion
    }
}
