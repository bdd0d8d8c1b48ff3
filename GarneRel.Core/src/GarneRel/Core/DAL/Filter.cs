/*
 * Reads and creates rows of the Filter table and returns them as FilterItem objects. GetAll puts
 * the table name into a select builder, or into a fresh one when none is given, and passes the
 * built SQL to GetAllSQL. GetAllSQL maps the ID, Name and Expression columns of each row into a
 * read-only list. The GetItem overloads accept a result only when exactly one row matches, and
 * GetItemID turns a miss into 0. AddNew uses that id to reject duplicate names, inserts the row,
 * and reads it back by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using static GarneRel.Core.Security;

namespace GarneRel.Core.DAL
{
    public class Filter
    {
        #region Static Variables
        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// The table name is taken from FilterItem so that the static lookups here and the instance
        /// Save/Delete there address the same table.
        /// </summary>
        static private string TableName = FilterItem.TableName;
        #endregion

        public static IList<FilterItem> GetAll(CodeEngine.Framework.QueryBuilder.SelectQueryBuilder selectStatement)
        {
            // A null builder means no WHERE clause, so every Filter row is returned.
            if (selectStatement == null) selectStatement = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            
            selectStatement.SelectFromTable("[" + TableName + "]");

            return GetAllSQL(selectStatement.BuildQuery());
        }

        /// <summary>
        /// Accepts any SQL whose result set has ID, Name and Expression columns. This method and
        /// the department query both rely on that shape.
        /// </summary>
        public static IList<FilterItem> GetAllSQL(string sql)
        {
            List<FilterItem> returnData = new List<FilterItem>();
            DataTable dt = SqlHelper.ExecuteDataTable(sql);
            foreach (DataRow dr in dt.Rows)
            {
                // The ID is read through its text form. A null ID becomes an empty string, and
                // int.Parse then throws a FormatException.
                int id = int.Parse(dr[FilterItem.Field.ID.ToString()].ToString());
                FilterItem item = new FilterItem(id);
                item.Name = dr[FilterItem.Field.Name.ToString()].ToString();
                item.Expression = dr[FilterItem.Field.Expression.ToString()].ToString();
                returnData.Add(item);
            }
            dt.Dispose();
            // Callers get a read-only view, which is empty when no row matched, and cannot add to
            // or remove from the list.
            return returnData.AsReadOnly();
        }

        public static IList<FilterItem> GetAll()
        {
            return GetAll(null);
        }

        public static IList<FilterItem> GetFromDepartmentId(int newDepartmentId)
        {
            // Only the Filter columns are selected through the join, so GetAllSQL still finds ID,
            // Name and Expression. For department 5, the query ends with "where
            // FilterToDepartment.FK_DepartmentID=5".
            string sql = " select [" + TableName + "].* " +
                    " from [" + TableName + "] join FilterToDepartment on [" + TableName + "].ID=FilterToDepartment.FK_FilterID " +
                    " where FilterToDepartment.FK_DepartmentID=" + newDepartmentId;
            return GetAllSQL(sql);

        }

        public static FilterItem GetItem(int id)
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder query = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            query.AddWhere(FilterItem.Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, id);

            IList<FilterItem> results = GetAll(query);
            // Both no match and several matches yield null, so a null result does not tell the
            // caller which case happened.
            if (results.Count == 1)
            {
                return results[0];
            }
            else return null;
        }

        public static FilterItem GetItem(string Name)
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder query = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            query.AddWhere(FilterItem.Field.Name.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Name);

            IList<FilterItem> results = GetAll(query);
            if (results.Count == 1)
            {
                return results[0];
            }
            else return null;
        }

        public static int GetItemID(string Name)
        {
            FilterItem item = GetItem(Name);
            // 0 stands for "not found", so a missing name and a row whose ID is 0 look the same to
            // callers.
            if (item == null) return 0;
            else return item.Id;
        }

        public static FilterItem AddNew(string Name, string newExpression)
        {
            // Only the empty string is rejected. A null name is not caught by this check.
            if (Name == "") throw new ArgumentException("Missing value for parameter!", "Name");

            if (GetItemID(Name) > 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, Name));

            CodeEngine.Framework.QueryBuilder.InsertQueryBuilder query = new CodeEngine.Framework.QueryBuilder.InsertQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            query.SetField(FilterItem.Field.Name.ToString(), Name);
            query.SetField(FilterItem.Field.Expression.ToString(), newExpression);

            SqlHelper.ExecuteNonQuery(query.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created! (Name: {1})", TableName, Name));
            // The insert does not set ID, so the row is read back to obtain the ID assigned by the
            // database. The result is null if the name then matches anything other than exactly
            // one row.
            return GetItem(Name);
        }

    }
}
