/*
 * Represents one Filter row, with a fixed Id and editable Name and Expression. Save rejects an
 * empty name, then uses Filter.GetItemID to check that no other row holds the name, and then
 * updates Name and Expression in the row with this Id. Delete removes that row. Both write a
 * system log entry afterwards.
 */
using System;

namespace GarneRel.Core.DAL
{
    [Serializable]
    public class FilterItem
    {
        #region Static Variables
        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "Filter";

        [Flags]
        public enum Field
        {
            ID = 0,
            Name = 1,
            Expression = 2
        }

        #endregion

        #region Public Properties

        public int Id
        {
            get
            {
                return _Id;
            }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Expression
        {
            get { return _Expression; }
            set { _Expression = value; }
        }

        #endregion

        #region Private Variables
        private int _Id = 0;
        private string _Name = string.Empty;
        private string _Expression = string.Empty;
        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// Id cannot be changed after construction. Name and Expression start as string.Empty.
        /// </summary>
        public FilterItem(int id)
        {
            _Id = id;
        }

        #endregion

        public void Save()
        {
            if (Name == "") throw new ArgumentException("Missing value for property!", "Name");
            int filterId = Filter.GetItemID(Name);
            // A match on this item's own Id, or 0 for no match, allows the save. A different id
            // means another filter already uses the name.
            if (filterId != _Id && filterId != 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, Name));

            CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder query = new CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            query.SetField(Field.Name.ToString(), Name);
            query.SetField(Field.Expression.ToString(), Expression);
            // The WHERE on ID restricts the update to this row. An Id with no matching row updates
            // nothing and is still logged.
            query.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause(Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(query.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), Name));
        }

        /// <summary>
        /// Deletes by Id without checking that the row exists. The logged Name is the in-memory
        /// value.
        /// </summary>
        public void Delete()
        {
            CodeEngine.Framework.QueryBuilder.DeleteQueryBuilder query = new CodeEngine.Framework.QueryBuilder.DeleteQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            query.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause(Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(query.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Name: {2})", TableName, Id.ToString(), Name));
        }
    }
}
