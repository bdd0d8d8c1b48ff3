using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Data access for ReturnCode items.
    /// </summary>
    public class ReturnCode
    {
        #region Attributes
        /// <summary>
        /// This helper is shared by every static query in this class.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = ReturnCodeItem.TableName;
        #endregion

        /// <summary>
        /// Gets a list of ReturnCode items from the database.
        /// </summary>
        /// <param name="selectStatement"></param>
        /// <returns>Returns a collection with 0 or more items.</returns>
        public static IList<ReturnCodeItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null statement returns every return code, unfiltered.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            //Select fields from table ReturnCode
            selectStatement.SelectFromTable("[" + TableName + "]");

            //Declare the return list
            List<ReturnCodeItem> returnList = new List<ReturnCodeItem>();

            //Get a DataTable with the results
            DataTable resultTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow row in resultTable.Rows)
            {
                int id = int.Parse(row[ReturnCodeItem.Field.ID.ToString()].ToString());
                ReturnCodeItem item = new ReturnCodeItem(id);

                // int.Parse throws on an empty or non-numeric Value cell, which aborts the whole
                // read.
                item.Value = int.Parse(row[ReturnCodeItem.Field.Value.ToString()].ToString());
                item.Type = row[ReturnCodeItem.Field.Type.ToString()].ToString();
                item.Description = row[ReturnCodeItem.Field.Description.ToString()].ToString();
                returnList.Add(item);
            }
            resultTable.Dispose();
            return returnList.AsReadOnly();
        }

        /// <summary>
        /// Gets a collection with all ReturnCodeItems from the database.
        /// </summary>
        /// <returns></returns>
        public static IList<ReturnCodeItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Gets the item with the specified ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ReturnCodeItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(ReturnCodeItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<ReturnCodeItem> returnCodes = GetAll(selectStatement);
            if (returnCodes.Count == 1)
            {
                return returnCodes[0];
            }
            return null;
        }

        /// <summary>
        /// Uniqueness is by the pair of code and type, so the same code may appear once under each
        /// type.
        /// </summary>
        public static ReturnCodeItem GetItem(int code, string type)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(ReturnCodeItem.Field.Value.ToString(), Comparison.Equals, code);
            selectStatement.AddWhere(ReturnCodeItem.Field.Type.ToString(), Comparison.Equals, type);

            IList<ReturnCodeItem> returnCodes = GetAll(selectStatement);
            if (returnCodes.Count == 1)
            {
                return returnCodes[0];
            }
            return null;
        }

        /// <summary>
        /// Return the Id for the given return code and type or 0 if it does not exist.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static int GetItemID(int code, string type)
        {
            // 0 means "not found"; real IDs are assumed to be greater than 0.
            ReturnCodeItem item = GetItem(code, type);
            if (item == null) return 0;
            return item.Id;
        }

        /// <summary>
        /// Retrieves a collection of item from the database.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="operator"></param>
        /// <param name="compareValue"></param>
        /// <returns></returns>
        public static IList<ReturnCodeItem> GetByField(ReturnCodeItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Creates a new ReturnCodeItem and saves it to the database.
        /// </summary>
        /// <param name="code"></param>
        /// <param name="type"></param>
        /// <param name="description"></param>
        /// <returns></returns>
        /// <exception cref="System.Data.DuplicateNameException">Item already exists!</exception>
        public static ReturnCodeItem AddNew(int code, string type, string description)
        {
            //Dupe checking
            if (GetItemID(code, type) > 0) throw new System.Data.DuplicateNameException(string.Format("Item with return code {0} already exists!", code));

            //Build the insert statement
            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = string.Format("[{0}]", TableName);
            insertStatement.SetField(ReturnCodeItem.Field.Value.ToString(), code);
            insertStatement.SetField(ReturnCodeItem.Field.Type.ToString(), type);
            insertStatement.SetField(ReturnCodeItem.Field.Description.ToString(), description);

            //Execute the insert
            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created! (Code: {1} / Type: {2})", TableName, code, type));

            // The row is read back by code and type to get its assigned Id.
            return GetItem(code, type);
        }
    }

    /// <summary>
    /// Holds one ReturnCode row. Id has no setter and comes from the constructor.
    /// </summary>
    public class ReturnCodeItem
    {

        #region Attributes
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "ReturnCode";
        private int _Id = 0;
        private int _Value = 0;
        private string _Type = string.Empty;
        private string _Description = string.Empty;
        #endregion

        #region Public properties

        public int Id
        {
            get { return _Id; }
        }

        public int Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        #endregion

        public ReturnCodeItem(int id)
        {
            _Id = id;
        }

        /// <summary>
        /// Saves a ReturnCode item into the DB.
        /// </summary>
        /// <exception cref="System.Data.DuplicateNameException"></exception>
        public void Save()
        {
            int itemId = ReturnCode.GetItemID(Value, Type);
            // The check runs before any write, and a match on this item's own id is allowed.
            if (itemId != _Id && itemId != 0) throw new System.Data.DuplicateNameException(string.Format("Item with return code {0} already exists!", Value));

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();

            updateStatement.Table = string.Format("[{0}]", TableName);

            updateStatement.SetField(ReturnCodeItem.Field.Value.ToString(), Value);
            updateStatement.SetField(ReturnCodeItem.Field.Type.ToString(), Type);
            updateStatement.SetField(ReturnCodeItem.Field.Description.ToString(), Description);

            updateStatement.AddWhere(new WhereClause(ReturnCodeItem.Field.ID.ToString(), Comparison.Equals, Id));

            //Execute the update
            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Code: {2})", TableName, _Id.ToString(), Value));
        }

        /// <summary>
        /// Deletes a ReturnCode item from the DB.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(ReturnCodeItem.Field.ID.ToString(), Comparison.Equals, Id));

            //Execute the delete statement
            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Code: {2})", TableName, Id.ToString(), Value));
        }

        /// <summary>
        /// The members are numbered in sequence and are not bit flags; only their names are used,
        /// as column names.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID = 0,
            Value,
            Type,
            Description
        }
    }
}
