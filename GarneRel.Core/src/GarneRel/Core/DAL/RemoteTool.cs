/*
 * Holds the remote-tool records in the RemoteTools table: each has a display name, a URL and an
 * IsTab flag. The static RemoteTool class runs every read through GetAll, which turns the rows
 * into RemoteToolItem objects. The single-item lookups and the name-to-ID check build on GetAll,
 * and AddNew uses that check before it inserts. A RemoteToolItem then updates or deletes its own
 * row by ID. The display name acts as a unique key: AddNew and Save reject a name held by another
 * row, and both checks rely on GetItemID returning 0 for "not found".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Data access for RemoteTool items.
    /// </summary>
    public class RemoteTool
    {
        #region Attributes
        /// <summary>
        /// A separate helper from RemoteToolItem's, built from the same connection string on first
        /// use of this class.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Copied from RemoteToolItem so both classes address the same table.
        /// </summary>
        private static string TableName = RemoteToolItem.TableName;
        #endregion

        /// <summary>
        /// Gets a list of RemoteTool items from the database.
        /// </summary>
        /// <param name="selectStatement"></param>
        /// <returns>Returns a collection with 0 or more items.</returns>
        public static IList<RemoteToolItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // The builder passed in is changed in place: its table is set here, so a caller's
            // builder is left pointing at RemoteTools.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            //Select fields from table RemoteTool
            selectStatement.SelectFromTable("[" + TableName + "]");

            //Declare the return list
            List<RemoteToolItem> returnList = new List<RemoteToolItem>();

            //Get a DataTable with the results
            DataTable resultTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            // Each row becomes one item. An empty result gives an empty list, never null.
            foreach (DataRow row in resultTable.Rows)
            {
                // int.Parse throws if the ID cell is not a whole number, so one bad row fails the
                // whole call.
                int id = int.Parse(row[RemoteToolItem.Field.ID.ToString()].ToString());
                RemoteToolItem item = new RemoteToolItem(id);

                item.DisplayName = row[RemoteToolItem.Field.DisplayName.ToString()].ToString();
                item.URL = row[RemoteToolItem.Field.URL.ToString()].ToString();
                bool isTab = false;
                // Only text that bool.TryParse accepts, such as "True" or "false", sets the flag.
                // A database boolean read as "True" gives true, while a DBNull cell reads as ""
                // and leaves false.
                bool.TryParse(row[RemoteToolItem.Field.IsTab.ToString()].ToString(), out isTab);
                item.IsTab = isTab;

                returnList.Add(item);
            }
            resultTable.Dispose();
            // The read-only wrapper stops callers from adding or removing entries, but the items
            // in it can still be changed.
            return returnList.AsReadOnly();
        }

        /// <summary>
        /// Gets a collection with all RemoteToolItems from the database.
        /// </summary>
        /// <returns></returns>
        public static IList<RemoteToolItem> GetAll()
        {
            // A null builder makes GetAll select every row.
            return GetAll(null);
        }

        /// <summary>
        /// Gets the item with the specified ID.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static RemoteToolItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(RemoteToolItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<RemoteToolItem> tools = GetAll(selectStatement);
            // Exactly one match is required: zero rows or more than one both give null.
            if (tools.Count == 1)
            {
                return tools[0];
            }
            return null;
        }

        /// <summary>
        /// Looks up by exact display name. If two rows share a name, this returns null rather than
        /// either one.
        /// </summary>
        public static RemoteToolItem GetItem(string displayName)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(RemoteToolItem.Field.DisplayName.ToString(), Comparison.Equals, displayName);

            IList<RemoteToolItem> tools = GetAll(selectStatement);
            if (tools.Count == 1)
            {
                return tools[0];
            }
            return null;
        }

        /// <summary>
        /// Return the Id for the given item name or 0 if name does not exist.
        /// </summary>
        /// <param name="displayName"></param>
        /// <returns></returns>
        public static int GetItemID(string displayName)
        {
            // Gives 0 when the name matches no row or more than one. Callers treat 0 as "free", so
            // existing duplicate names are not caught.
            RemoteToolItem item = GetItem(displayName);
            if (item == null) return 0;
            return item.Id;
        }

        /// <summary>
        /// Creates a new RemoteToolItem and saves it to the database.
        /// </summary>
        /// <param name="displayName"></param>
        /// <param name="URL"></param>
        /// <returns></returns>
        /// <exception cref="System.Data.DuplicateNameException">Item already exists!</exception>
        /// <exception cref="System.ArgumentException">Empty name!</exception>
        public static RemoteToolItem AddNew(string displayName, string URL, bool IsTab)
        {
            //Argument checking
            if (displayName == "") throw new ArgumentException("Missing value for parameter !", "DisplayName");

            //Dupe checking
            if (GetItemID(displayName) > 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists ! (Name: {1})", TableName, displayName));

            //Build the insert statement
            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            // The insert leaves out ID, so the database must supply it.
            insertStatement.Table = string.Format("[{0}]", TableName);
            insertStatement.SetField(RemoteToolItem.Field.DisplayName.ToString(), displayName);
            insertStatement.SetField(RemoteToolItem.Field.URL.ToString(), URL);
            insertStatement.SetField(RemoteToolItem.Field.IsTab.ToString(), IsTab);

            //Execute the insert
            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created ! (Name: {1})", TableName, displayName));

            // Reads the row back by name so the returned item carries the stored ID. This gives
            // null if the name then matches no row or more than one.
            return GetItem(displayName);
        }
    }

    public class RemoteToolItem
    {

        #region Attributes
        /// <summary>
        /// Each item class builds its own static helper, apart from the one in RemoteTool.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "RemoteTools";
        private int _Id = 0;
        private string _DisplayName = string.Empty;
        private string _URL = string.Empty;
        private bool _IsTab = false;
        #endregion

        #region Public properties

        public int Id
        {
            get { return _Id; }
        }

        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

        public string URL
        {
            get { return _URL; }
            set { _URL = value; }
        }

        public bool IsTab
        {
            get { return _IsTab; }
            set { _IsTab = value; }
        }

        #endregion

        /// <summary>
        /// Only the ID is set; DisplayName, URL and IsTab stay at their defaults until assigned.
        /// </summary>
        public RemoteToolItem(int id)
        {
            _Id = id;
        }

        /// <summary>
        /// Saves a RemoteTool item into the DB.
        /// </summary>
        /// <exception cref="System.Data.DuplicateNameException"></exception>
        /// <exception cref="System.ArgumentException">Empty name!</exception>
        public void Save()
        {
            //Argument checking
            if (DisplayName == "") throw new ArgumentException("Missing value for property !", "DisplayName");

            // For example, if this item has Id 3 and the name belongs to row 8, the call throws;
            // if it belongs to row 3, or 0 comes back, the update goes ahead. A null DisplayName
            // is not caught by the empty check above.
            int itemId = RemoteTool.GetItemID(DisplayName);
            if (itemId != _Id && itemId != 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists ! (Name: {1})", TableName, DisplayName));

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();

            updateStatement.Table = string.Format("[{0}]", TableName);

            updateStatement.SetField(RemoteToolItem.Field.DisplayName.ToString(), DisplayName);
            updateStatement.SetField(RemoteToolItem.Field.URL.ToString(), URL);
            updateStatement.SetField(RemoteToolItem.Field.IsTab.ToString(), IsTab);


            // The filter is on ID only, so an item whose Id matches no row updates nothing, yet is
            // still logged as updated.
            updateStatement.AddWhere(new WhereClause(RemoteToolItem.Field.ID.ToString(), Comparison.Equals, Id));

            //Execute the update
            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated ! (Name: {2})", TableName, _Id.ToString(), DisplayName));
        }

        /// <summary>
        /// Deletes a RemoteTool item from the DB.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(RemoteToolItem.Field.ID.ToString(), Comparison.Equals, Id));

            //Execute the delete statement
            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            // The DisplayName logged is the in-memory value, not one read from the deleted row.
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted ! (Name: {2})", TableName, Id.ToString(), DisplayName));
        }

        /// <summary>
        /// Member names are used as column names through ToString(), so renaming one changes the
        /// SQL that is produced. ID is 0 and the rest count up by one.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID = 0,
            DisplayName,
            URL,
            IsTab
        }
    }
}
