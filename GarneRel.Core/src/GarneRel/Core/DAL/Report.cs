/*
 * Reads and creates rows of the Report table and returns them as ReportItem objects. Every lookup
 * ends in GetAll, which sets the table on a caller-supplied or new SelectQueryBuilder, runs the
 * query and copies each row's columns into a ReportItem. GetItem, GetItemID and GetByField only
 * add a where clause before calling GetAll. AddNew rejects an empty ItemID or one already in use,
 * inserts the row, then reads it back so the returned object carries the database-assigned ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class Report
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        /// <summary>
        /// Taken from ReportItem so that both classes address the same table.
        /// </summary>
        private static string TableName = ReportItem.TableName;

        public Report()
        {  }

        /// <summary>
        /// The caller's builder is changed here, because this table is set on it as the source. The
        /// result is a read-only wrapper; when no rows match, it is an empty list, not null.
        /// </summary>
        public static IList<ReportItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + TableName + "]");

            List<ReportItem> entityList = new List<ReportItem>();

            DataTable entityTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow row in entityTable.Rows)
            {
                // The ID is parsed from its string form, so a DBNull here would render as an empty
                // string and make int.Parse throw.
                int id = int.Parse(row[ReportItem.Field.ID.ToString()].ToString());

                ReportItem entityItem = new ReportItem(id);
               
                // Text columns go through ToString, so a NULL in the database arrives as an empty
                // string rather than null.
                entityItem.ItemID = row[ReportItem.Field.ItemID.ToString()].ToString();
                entityItem.Name = row[ReportItem.Field.Name.ToString()].ToString();
                entityItem.Path = row[ReportItem.Field.Path.ToString()].ToString();
                entityItem.ParentItemID = row[ReportItem.Field.ParentItemID.ToString()].ToString();
                entityItem.Description = row[ReportItem.Field.Description.ToString()].ToString();

                entityList.Add(entityItem);
            }

            entityTable.Dispose();
            return entityList.AsReadOnly();
        }
        public static IList<ReportItem> GetAll()
        {
            return GetAll(null);
        }

        public static ReportItem GetItem(int id)
        {
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(ReportItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<ReportItem> entityList = GetAll(query);

            // Zero matches and more than one match both return null, so a caller cannot tell a
            // missing ID from a repeated one.
            if (entityList.Count == 1)
            {
                return entityList[0];
            }
            else 
            { 
                return null;
            }
        }
        /// <summary>
        /// ItemID serves as the second lookup key. As with the ID overload, anything other than
        /// exactly one match gives null.
        /// </summary>
        public static ReportItem GetItem(string itemID)
        {
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(ReportItem.Field.ItemID.ToString(), Comparison.Equals, itemID);

            IList<ReportItem> entityList = GetAll(query);

            if (entityList.Count == 1)
            {
                return entityList[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when GetItem gives null, and AddNew and ReportItem.Save read 0 as "not in
        /// use". Example: an ItemID stored once on the row with ID 7 yields 7.
        /// </summary>
        public static int GetItemID(string itemID)
        {
            ReportItem entityItem = GetItem(itemID);
            if (entityItem == null)
                return 0;
            else
                return entityItem.Id;
        }

        /// <summary>
        /// Passes the field name, comparison and value straight to the builder. For example, Path
        /// with Comparison.Equals and a path string returns every report stored under that path.
        /// </summary>
        public static IList<ReportItem> GetByField(ReportItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(query);
        }

        /// <summary>
        /// Only the empty string fails the required-field check; a null itemID is not caught by it.
        /// </summary>
        public static ReportItem AddNew(string itemID, string name, string path, string parentItemID, string description)
        {
            //Make sure the required fields are not empty
            if (itemID == "")
                throw new ArgumentException("Missing value for parameter!", "ItemID");

            //See if this is a duplicate record. If yes throw custom exception
            if (GetItemID(itemID) > 0)
                throw new DuplicateNameException(String.Format("{0} already exists! (ItemID: {1})", TableName, itemID));

            //Everything is fine, so we are going to insert the new record.
            InsertQueryBuilder query = new InsertQueryBuilder();
            query.Table = String.Format("[{0}]", TableName);

            query.SetField(ReportItem.Field.ItemID.ToString(), itemID);
            query.SetField(ReportItem.Field.Name.ToString(), name);
            query.SetField(ReportItem.Field.Path.ToString(), path);
            query.SetField(ReportItem.Field.ParentItemID.ToString(), parentItemID);
            query.SetField(ReportItem.Field.Description.ToString(), description);

            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} created! (Name: {1} )", TableName, name));

            // The insert returns nothing, so the new row's ID comes from reading the row back by
            // ItemID. The result is null if that read does not find exactly one row.
            return GetItem(itemID);
        }
    }
}
