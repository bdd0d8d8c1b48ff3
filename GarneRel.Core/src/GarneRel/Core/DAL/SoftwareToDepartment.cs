/*
 * Maintains the many-to-many links between software and departments. Each row is identified only
 * by its pair of IDs. Every read passes through GetAll(SelectQueryBuilder), which sets the table
 * and maps each row. GetItem narrows the result to one pair, and ExistsItem, AddNew and the item's
 * Save build on it to refuse an existing pair before inserting. Column names come from the Field
 * enum, and each write is logged at debug level.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;

using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums; //for Comparions class
using CodeEngine.Framework.QueryBuilder.Interfaces; //for WhereClause classes

namespace GarneRel.Core.DAL
{
    public class SoftwareToDepartment
    {

        /// <summary>
        /// Taken from the item class so both classes use one table name.
        /// </summary>
        private static String TableName = SoftwareToDepartmentItem.TableName;

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        #region GetAll() methods
        /// <summary>
        /// gets all software to department links from database
        /// </summary>
        /// <returns>list of software department items</returns>
        public static IList<SoftwareToDepartmentItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            // The brackets quote the table name; the builder may arrive holding only WHERE
            // clauses.
            selectStatement.SelectFromTable("[" + SoftwareToDepartment.TableName + "]");

            List<SoftwareToDepartmentItem> list = new List<SoftwareToDepartmentItem>();
            using (DataTable dataTable = SoftwareToDepartment.SqlHelper.ExecuteDataTable(selectStatement.BuildQuery()))
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    SoftwareToDepartmentItem newItem = new SoftwareToDepartmentItem();
                    // Both IDs are parsed from the column text, so a DBNull column becomes an
                    // empty string and throws FormatException.
                    newItem.SoftwareId = int.Parse(dataRow[SoftwareToDepartmentItem.Field.SoftwareID.ToString()].ToString());
                    newItem.DepartmentId = int.Parse(dataRow[SoftwareToDepartmentItem.Field.DepartmentID.ToString()].ToString());

                    list.Add(newItem);
                }
                dataTable.Dispose();
            }
            // Read-only wrapper; callers cannot add to or remove from the result.
            return list.AsReadOnly();
        }

        /// <summary>
        /// gets all software to department links from database
        /// </summary>
        /// <returns>list of software department items</returns>
        public static IList<SoftwareToDepartmentItem> GetAll()
        {
            return SoftwareToDepartment.GetAll(null);
        }
        #endregion

        #region GetItem() methods

        public static SoftwareToDepartmentItem GetItem(int softwareId, int departmentId)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // Both conditions go on the same builder, so only rows matching both IDs are returned.
            selectStatement.AddWhere(SoftwareToDepartmentItem.Field.SoftwareID.ToString(), Comparison.Equals, softwareId);
            selectStatement.AddWhere(SoftwareToDepartmentItem.Field.DepartmentID.ToString(), Comparison.Equals, departmentId);

            IList<SoftwareToDepartmentItem> itemlist = SoftwareToDepartment.GetAll(selectStatement);
            // Exactly one row gives the item; zero rows give null, and so does a pair stored
            // twice.
            if (itemlist.Count == 1)
            {
                return itemlist[0];
            }
            else
            {
                return null;
            }
        }

        public static bool ExistsItem(int softwareId, int departmentId)
        {
            // True only when GetItem finds exactly one row for the pair.
            SoftwareToDepartmentItem existingItem = SoftwareToDepartment.GetItem(softwareId, departmentId);
            if (existingItem != null) return true; else return false;
        }
        #endregion

        #region GetBy() methods

        /// <summary>
        /// Single-condition filter; the enum member name is used as the column.
        /// </summary>
        public static IList<SoftwareToDepartmentItem> GetByField(SoftwareToDepartmentItem.Field field, CodeEngine.Framework.QueryBuilder.Enums.Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            return SoftwareToDepartment.GetAll(selectStatement);
        }
        #endregion

        public static SoftwareToDepartmentItem AddNew(int softwareId, int departmentId)
        {
            // The existence check runs before the insert, so an existing pair throws
            // DuplicateNameException and nothing is written.
            if (ExistsItem(softwareId, departmentId)) throw new DuplicateNameException(String.Format("{0} already exists! (SoftwareID: {1} / DepartmentID: {2})", SoftwareToDepartment.TableName, softwareId.ToString(), departmentId.ToString()));

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = String.Format("[{0}]", SoftwareToDepartment.TableName);
            insertStatement.SetField(SoftwareToDepartmentItem.Field.SoftwareID.ToString(), softwareId);
            insertStatement.SetField(SoftwareToDepartmentItem.Field.DepartmentID.ToString(), departmentId);

            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            Logging.AddNew(LogType.System, String.Format("{0} created! (SoftwareID: {1} / DepartmentID: {2})", SoftwareToDepartment.TableName, softwareId.ToString(), departmentId.ToString()), LogLevel.Debug);

            // Reads the new row back; with no other columns, the returned item holds the same pair
            // that was passed in.
            return SoftwareToDepartment.GetItem(softwareId, departmentId);
        }
    }


    /// <summary>
    /// One link row; it has only the implicit parameterless constructor, so callers set both IDs
    /// through the properties before calling Save or Delete.
    /// </summary>
    public class SoftwareToDepartmentItem
    {
        public static readonly string TableName = "SoftwareToDepartment";
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        #region properties
        [Flags]
        public enum Field
        {
            SoftwareID,
            DepartmentID
        }

        private Int32 _SoftwareId = 0;
        public Int32 SoftwareId
        {
            get { return _SoftwareId; }
            set { _SoftwareId = value; }
        }
        private Int32 _DepartmentId = 0;
        public Int32 DepartmentId
        {
            get { return _DepartmentId; }
            set { _DepartmentId = value; }
        }

        #endregion


        #region general functions

        /// <summary>
        /// Throws if the pair exists. Otherwise inserts this pair as a new row.
        /// </summary>
        public void Save()
        {
            bool itemExists = SoftwareToDepartment.ExistsItem(this.SoftwareId, this.DepartmentId);
            if (itemExists) throw new DuplicateNameException(String.Format("{0} already exists! (SoftwareID: {1} / DepartmentID: {2})", TableName, SoftwareId.ToString(), DepartmentId.ToString()));

            // The statement built here is an INSERT, so Save never modifies an existing row.
            InsertQueryBuilder updateStatement = new InsertQueryBuilder();
            updateStatement.Table = String.Format("[{0}]", SoftwareToDepartmentItem.TableName);
            updateStatement.SetField(SoftwareToDepartmentItem.Field.SoftwareID.ToString(), this.SoftwareId);
            updateStatement.SetField(SoftwareToDepartmentItem.Field.DepartmentID.ToString(), this.DepartmentId);

            SoftwareToDepartmentItem.SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} Link inserted (SoftwareID: {1} / DepartmentID: {2})", TableName, this.SoftwareId.ToString(), this.DepartmentId.ToString()), LogLevel.Debug);
        }


        /// <summary>
        /// deletes this instance from database
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = String.Format("[{0}]", TableName);
            // Deletion matches both IDs, so every row with this pair is removed.
            deleteStatement.AddWhere(new WhereClause(SoftwareToDepartmentItem.Field.SoftwareID.ToString(), Comparison.Equals, this.SoftwareId));
            deleteStatement.AddWhere(new WhereClause(SoftwareToDepartmentItem.Field.DepartmentID.ToString(), Comparison.Equals, this.DepartmentId));

            SoftwareToDepartmentItem.SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.System, String.Format("{0} deleted! (SoftwareID: {1} / DepartmentID: {2})", TableName, this.SoftwareId.ToString(), this.DepartmentId.ToString()), LogLevel.Debug);
        }
        #endregion
    }
}
