using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Data access layer object which contains wrappers for methods related to managing computer view items
    /// </summary>
    public class ComputerView
    {
        /// <summary>
        /// One helper, built from the configured connection string, is shared by every call in this
        /// class.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = ComputerViewItem.TableName;
        /// <summary>
        /// These fields are static, so one value is held for the whole process and every caller
        /// sees whatever was set last.
        /// </summary>
        private static ComputerViewItem computerView = null;
        private static string computerViewName = string.Empty;

        /// <summary>
        /// Returns all computer view item records which match the selection criteria given.
        /// </summary>
        /// <param name="selectStatement">Selection criteria</param>
        /// <returns>Returns a collection of computer view item records</returns>
        private static IList<ComputerViewItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null builder adds no WHERE clause, so every row of the table is read.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            // Callers only add conditions. The table is always set here, and its bracketed name is
            // sent as a quoted identifier.
            selectStatement.SelectFromTable(string.Format("[{0}]", TableName));

            List<ComputerViewItem> returnList = new List<ComputerViewItem>();

            DataTable returnTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow returnRow in returnTable.Rows)
            {
                // The ID is parsed strictly, so a row whose ID is not an integer makes the whole
                // read throw.
                int id = int.Parse(returnRow[ComputerViewItem.Field.ID.ToString()].ToString());

                ComputerViewItem returnItem = new ComputerViewItem(id);
                returnItem.Name = returnRow[ComputerViewItem.Field.Name.ToString()].ToString();
                returnItem.Description = returnRow[ComputerViewItem.Field.Description.ToString()].ToString();

                // If the filter key is empty or not a number, FK_FilterID stays 0, which this
                // class treats as "no filter linked".
                int FK_FilterID = 0;
                if (int.TryParse(returnRow[ComputerViewItem.Field.FK_FilterID.ToString()].ToString(), out FK_FilterID))
                    returnItem.FK_FilterID = FK_FilterID;

                // When the column is empty or cannot be parsed, TryParse leaves Guid.Empty.
                Guid key = Guid.Empty;
                Guid.TryParse(returnRow[ComputerViewItem.Field.ColumnDataKey.ToString()].ToString(), out key);
                returnItem.ColumnDataKey = key;

                returnList.Add(returnItem);
            }

            // The rows have already been copied into items, so the table is released before
            // returning.
            returnTable.Dispose();

            // Callers get a read-only wrapper, so they cannot add or remove items.
            return returnList.AsReadOnly();
        }

        /// <summary>
        /// Returns all computer view item records.
        /// </summary>
        /// <returns>Returns a collection of computer view item records</returns>
        public static IList<ComputerViewItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Stores the item as given, with no database access. GetComputerView returns this same
        /// instance until it is replaced.
        /// </summary>
        public static void SetComputerView(ComputerViewItem cv)
        {
            computerView = cv;
        }

        public static ComputerViewItem GetComputerView()
        {
            return computerView;
        }

        /// <summary>
        /// Stored independently of the item set by SetComputerView, so the two can hold different
        /// views.
        /// </summary>
        public static void SetComputerViewName(string cvn)
        {
            computerViewName = cvn;
        }

        public static string GetComputerViewName()
        {
            return computerViewName;
        }

        #region GetItem
        /// <summary>
        /// Gets the computer view item with the identifier given.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <returns>Computer view item</returns>
        public static ComputerViewItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(ComputerViewItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<ComputerViewItem> returnList = GetAll(selectStatement);

            // If several rows match, only the first one the query returns is used.
            if (returnList.Count > 0)
            {
                return returnList[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the computer view item with the name given.
        /// </summary>
        /// <param name="Name">Name of wanted item</param>
        /// <returns>Computer view item</returns>
        public static ComputerViewItem GetItem(string Name)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(ComputerViewItem.Field.Name.ToString(), Comparison.Equals, Name);

            IList<ComputerViewItem> returnList = GetAll(selectStatement);

            if (returnList.Count > 0)
            {
                return returnList[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the unique identifier related to the computer view item with the name given.
        /// </summary>
        /// <param name="Name">Name of computer view item</param>
        /// <returns>Unique identifier</returns>
        public static int GetItemID(string Name)
        {
            ComputerViewItem ngi = GetItem(Name);

            // Returns 0 when no row matches, so callers treat any value above 0 as "name already
            // taken".
            if (ngi == null)
                return 0;
            else
                return ngi.Id;
        }
        #endregion

        #region AddNew
        /// <summary>
        /// Adds a new computer view record with the given name and a filter built from the given expression.
        /// </summary>
        /// <param name="Name">Name</param>
        /// <param name="filterExpression">Filter expression</param>
        /// <returns>Newly created computer view item</returns>
        public static ComputerViewItem AddNew(string Name, string filterExpression)
        {
            // Only the empty string is rejected here.
            if (Name == "") throw new ArgumentException("Missing value for parameter!", "Name");
            // Names are the lookup key used below to read the new row back, so a duplicate name is
            // refused before inserting.
            if (GetItemID(Name) > 0) throw new System.Data.DuplicateNameException(string.Format("ComputerView already exists! (Name: {0})", Name));

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = string.Format("[{0}]", TableName);
            // Only the name is inserted. The id comes from the database and is found again by
            // name.
            insertStatement.SetField(ComputerViewItem.Field.Name.ToString(), Name);

            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("ComputerView created! (Name: {0})", Name));

            // Reading the row back by name is the only way this method learns the new id.
            ComputerViewItem newItem = GetItem(Name);

            if (newItem != null)
            {
                // The filter is named after the new id, e.g. id 7 gives "ComputerView_7". It can
                // only be created after the view row exists.
                FilterItem newFilter = Filter.AddNew("ComputerView_" + newItem.Id.ToString(), filterExpression);
                if (newFilter != null)
                {
                    newItem.FK_FilterID = newFilter.Id;
                    // Save stores the new filter key. If no filter was created, the row keeps only
                    // its name.
                    newItem.Save();
                }
            }

            return newItem;
        }
        #endregion
    }

    /// <summary>
    /// Class which describes a single computer view record
    /// </summary>
    [Serializable()]
    public class ComputerViewItem
    {
        /// <summary>
        /// SQL fields
        /// </summary>
        [Flags]
        public enum Field
        {
            /// <summary>
            /// Each member's ToString() is used as the SQL column name, so renaming a member
            /// changes the column that is queried.
            /// </summary>
            ID, Name, Description, FK_FilterID, ColumnDataKey
        }

        public static readonly string TableName = "ComputerView";

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        private int _Id = 0;
        private string _Name = string.Empty;
        private string _Description = string.Empty;
        private int _FK_FilterID;
        private Guid _ColumnDataKey = Guid.Empty;

        #region Properties
        /// <summary>
        /// Gets the primary key
        /// </summary>
        public int Id
        {
            get
            {
                return _Id;
            }
        }

        /// <summary>
        /// Gets or sets the item name
        /// </summary>
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
            }
        }

        /// <summary>
        /// Gets or sets the item description
        /// </summary>
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        public int FK_FilterID
        {
            get
            {
                return _FK_FilterID;
            }
            set
            {
                _FK_FilterID = value;
            }
        }
        public Guid ColumnDataKey
        {
            get
            {
                return _ColumnDataKey;
            }
            set
            {
                _ColumnDataKey = value;
            }
        }

        #endregion

        /// <summary>
        /// Constructor, sets the unique identifier
        /// </summary>
        /// <param name="id">Unique identifier</param>
        public ComputerViewItem(int id)
        {
            _Id = id;
        }

        #region Methods

        /// <summary>
        /// Saves changes made to this computer view record.
        /// </summary>
        public void Save()
        {
            // Only the empty string is rejected here.
            if (Name == "") throw new ArgumentException("Missing value for property!", "Name");
            int itemID = ComputerView.GetItemID(Name);

            // An unchanged name resolves to this item's own id, so only a different, non-zero id
            // counts as a name clash.
            if (itemID != _Id && itemID != 0)
                throw new System.Data.DuplicateNameException(string.Format("ComputerView with that name already exists! (Name: {0})", Name));

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();
            updateStatement.Table = string.Format("[{0}]", TableName);
            updateStatement.SetField(ComputerViewItem.Field.Name.ToString(), Name);
            updateStatement.SetField(ComputerViewItem.Field.Description.ToString(), Description);
            // Every column is written, so any property left at its default overwrites the stored
            // value.
            updateStatement.SetField(ComputerViewItem.Field.FK_FilterID.ToString(), FK_FilterID);
            updateStatement.SetField(ComputerViewItem.Field.ColumnDataKey.ToString(), ColumnDataKey);
            updateStatement.AddWhere(new WhereClause(ComputerViewItem.Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("ComputerView with ID {0} updated! (Name: {1})", _Id.ToString(), Name));
        }

        /// <summary>
        /// Deletes this computer view record.
        /// </summary>
        public void Delete()
        {

            // 0 means no filter is linked, so the lookup and delete are skipped.
            if (_FK_FilterID != 0)
            {
                // The linked filter is removed before the view row itself.
                FilterItem ComputerViewFilter = Filter.GetItem(_FK_FilterID);
                ComputerViewFilter.Delete();
            }

            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(ComputerViewItem.Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("ComputerView with ID {0} deleted! (Name: {1})", Id.ToString(), Name));
        }
        #endregion
    }
}
