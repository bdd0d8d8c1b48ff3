/*
 * Reads, inserts, updates and deletes rows of the operating system table, using a static query
 * class plus an item class for one row. Every read goes through GetAll(SelectQueryBuilder). The
 * other finders only add WHERE or ORDER BY clauses to a builder and pass it on, and that method
 * sets the table and turns each row into an item. Writes first check name uniqueness through
 * GetItemID, then run the built statement and write a system log entry. Both classes build their
 * own SQLHelper from the global connection string, and column names come from the Field enum's
 * member names.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;
using System.Data;

using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums; //for Comparions class
using CodeEngine.Framework.QueryBuilder.Interfaces; //for WhereClause classes

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Static entry point for all queries; its only state is the table name and the helper, both
    /// shared by every call.
    /// </summary>
    public class OperatingSystem
    {
        /// <summary>
        /// Taken from the item class so both classes address the same table.
        /// </summary>
        private static string TableName = OperatingSystemItem.TableName;

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        #region GetAll() methods
        /// <summary>
        /// gets all operatingSystems from database
        /// </summary>
        /// <returns>list of OperatingSystem items</returns>
        public static IList<OperatingSystemItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null builder means no filter or ordering, so every row comes back; GetAll() relies
            // on this.
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            // The brackets make the name a quoted SQL Server identifier; callers usually pass a
            // builder holding only conditions, and this call adds the table.
            selectStatement.SelectFromTable("[" + OperatingSystem.TableName + "]");

            List<OperatingSystemItem> list = new List<OperatingSystemItem>();
            using (DataTable dataTable = OperatingSystem.SqlHelper.ExecuteDataTable(selectStatement.BuildQuery()))
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // The ID is parsed from the column's string form, so a DBNull ID becomes an
                    // empty string and int.Parse throws FormatException.
                    int operatingSystemId = int.Parse(dataRow[OperatingSystemItem.Field.ID.ToString()].ToString());

                    OperatingSystemItem newItem =  new OperatingSystemItem(operatingSystemId);
                    newItem.Name = dataRow[OperatingSystemItem.Field.Name.ToString()].ToString();
                    list.Add(newItem);
                }
                dataTable.Dispose();
            }
            // Callers get a read-only wrapper, so Add or Remove on the result throws
            // NotSupportedException.
            return list.AsReadOnly();
        }

        /// <summary>
        /// gets all operatingSystems from database
        /// </summary>
        /// <returns>list of OperatingSystem items</returns>
        public static IList<OperatingSystemItem> GetAll(OperatingSystemItem.Field orderByField)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(OperatingSystem.TableName);
            // Ordering is always ascending, with the enum member name used as the column.
            selectStatement.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

            return OperatingSystem.GetAll(selectStatement);
        }

        /// <summary>
        /// gets all operatingSystems from database
        /// </summary>
        /// <returns>list of OperatingSystem items</returns>
        public static IList<OperatingSystemItem> GetAll()
        {
            return OperatingSystem.GetAll(null);
        }
        #endregion

        #region GetItem() methods
        public static OperatingSystemItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(OperatingSystemItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<OperatingSystemItem> itemlist = OperatingSystem.GetAll(selectStatement);
            // Anything other than exactly one row yields null.
            if (itemlist.Count == 1)
            {
                return itemlist[0];
            }
            else
            {
                return null;
            }
        }

        public static OperatingSystemItem GetItem(String name)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(OperatingSystemItem.Field.Name.ToString(), Comparison.Equals, name);

            IList<OperatingSystemItem> itemlist = OperatingSystem.GetAll(selectStatement);
            // Zero rows and more than one row both give null, so a name stored twice reads as
            // absent.
            if (itemlist.Count == 1)
            {
                return itemlist[0];
            }
            else
            {
                return null;
            }
        }

        public static int GetItemID(String name)
        {
            // 0 signals that no single row has this name; AddNew and Save both treat 0 as "name is
            // free".
            OperatingSystemItem existingItem = GetItem(name);
            if (existingItem == null)
                return 0;
            else
                return existingItem.Id;
        }
        #endregion

        #region GetBy() methods

        public static IList<OperatingSystemItem> GetByField(OperatingSystemItem.Field field, CodeEngine.Framework.QueryBuilder.Enums.Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            return OperatingSystem.GetAll(selectStatement);
        }
        #endregion

        public static OperatingSystemItem AddNew(String name)
        {
            // Only the empty string is rejected here; the duplicate check that follows runs before
            // any insert, so a second row with the same name is refused with
            // DuplicateNameException.
            if (name == "") throw new ArgumentException("Missing value for parameter!", "Alias");
            if (OperatingSystem.GetItemID(name) > 0) throw new DuplicateNameException(String.Format("{0} already exists! (Name: {1})", OperatingSystem.TableName, name));

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = String.Format("[{0}]", OperatingSystem.TableName);
            insertStatement.SetField(OperatingSystemItem.Field.Name.ToString(), name);

            OperatingSystem.SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            Logging.AddNew(LogType.System, String.Format("{0} created! (Name: {1})", OperatingSystem.TableName, name));

            // The insert supplies only the name, so the new row's ID is obtained by reading the
            // row back by name; null comes back if that lookup does not find exactly one row.
            return OperatingSystem.GetItem(name);
        }
    }
    
    /// <summary>
    /// One row of the table; Id is fixed at construction, while Name can be changed and written
    /// back with Save.
    /// </summary>
    public class OperatingSystemItem
    {
        public static readonly string TableName = "OperatingSystem";

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        #region properties
        [Flags]
        public enum Field
        {
            ID,
            Name
        }

        /// <summary>
        /// Each call builds a new list, so callers may change it freely; SortFields offers only
        /// Name.
        /// </summary>
        public static List<OperatingSystemItem.Field> SearchFields()
        {
            List<OperatingSystemItem.Field> list = new List<OperatingSystemItem.Field>();
            list.Add(OperatingSystemItem.Field.ID);
            list.Add(OperatingSystemItem.Field.Name);
            
            return list;
        }
        
        public static List<OperatingSystemItem.Field> SortFields()
        {
            List<OperatingSystemItem.Field> list = new List<OperatingSystemItem.Field>();
            list.Add(OperatingSystemItem.Field.Name);
            
            return list;
        }
        
        /// <summary>
        /// Holds whatever the constructor received; Save and Delete target the row with this ID.
        /// </summary>
        private int _Id = 0;
        public int Id
        {
            get { return _Id; }
        }
        private string _Name = "";
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        #endregion

        public OperatingSystemItem(int id)
        {
            this._Id = id;
        }

        #region general functions
        /// <summary>
        /// saves this instance to database
        /// </summary>
        public void Save()
        {
            // Only the empty string is rejected; the uniqueness check below compares against the
            // row currently holding this name.
            if (this.Name == "") throw new ArgumentException("Missing value for property!", "Name");

            //check if this alias (name) already exists as other operatingSystem
            int itemId = GarneRel.Core.DAL.OperatingSystem.GetItemID(this.Name);
            // A name held by this same row is allowed, so saving without renaming passes: if this
            // item has Id 5 and "Linux" belongs to ID 7 the save throws, while if "Linux" belongs
            // to ID 5 it proceeds.
            if (itemId != this._Id && itemId != 0) throw new DuplicateNameException(String.Format("{0} already exists! (Name: {1})", OperatingSystemItem.TableName, this.Name));

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();
            updateStatement.Table = String.Format("[{0}]", OperatingSystemItem.TableName);
            updateStatement.SetField(OperatingSystemItem.Field.Name.ToString(), this.Name);
            // Limits the update to this item's row; only the Name column is written.
            updateStatement.AddWhere(new WhereClause(OperatingSystemItem.Field.ID.ToString(), Comparison.Equals, this.Id));


            OperatingSystemItem.SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.System, String.Format("{0} {1} updated! (Name: {2})", OperatingSystemItem.TableName, this._Id.ToString(), this.Name));
        }

        /// <summary>
        /// deletes this instance from database
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = String.Format("[{0}]", OperatingSystemItem.TableName);
            // Removes the row by ID; the instance keeps its values, and the log entry records the
            // name it held.
            deleteStatement.AddWhere(new WhereClause(OperatingSystemItem.Field.ID.ToString(), Comparison.Equals, this.Id));

            OperatingSystemItem.SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.System, String.Format("{0} {1} deleted! (Name: {2})", OperatingSystemItem.TableName, this.Id.ToString(), this.Name));
        }

        #endregion
    }
}
