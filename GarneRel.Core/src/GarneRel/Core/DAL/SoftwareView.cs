using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Data access layer object which contains wrappers for methods related to managing software view items
    /// </summary>
    public class SoftwareView
    {
        /// <summary>
        /// One helper, built from the configured connection string, is shared by every call in this
        /// class.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = SoftwareViewItem.TableName;

        /// <summary>
        /// Returns all software view item records which match the selection criteria given.
        /// </summary>
        /// <param name="selectStatement">Selection criteria</param>
        /// <returns>Returns a collection of software view item records</returns>
        private static IList<SoftwareViewItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null builder adds no WHERE clause, so every row of the table is read.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            // Callers only add conditions. The table is always set here, and the name is wrapped
            // in brackets so it is sent as a quoted SQL identifier.
            selectStatement.SelectFromTable(string.Format("[{0}]", TableName));

            List<SoftwareViewItem> returnList = new List<SoftwareViewItem>();

            DataTable returnTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow returnRow in returnTable.Rows)
            {
                // The ID is parsed strictly, so a row whose ID is not an integer makes the whole
                // read throw.
                int id = int.Parse(returnRow[SoftwareViewItem.Field.ID.ToString()].ToString());

                SoftwareViewItem returnItem = new SoftwareViewItem(id);
                returnItem.Name = returnRow[SoftwareViewItem.Field.Name.ToString()].ToString();
                returnItem.Description = returnRow[SoftwareViewItem.Field.Description.ToString()].ToString();
                
                // If the filter key is empty or not a number, FK_FilterID stays 0, which this
                // class treats as "no filter linked".
                int FK_FilterID = 0;
                if (int.TryParse(returnRow[SoftwareViewItem.Field.FK_FilterID.ToString()].ToString(), out FK_FilterID))
                    returnItem.FK_FilterID = FK_FilterID;

                // When the column is empty or cannot be parsed, TryParse leaves Guid.Empty, so the
                // key is never left unset.
                Guid key = Guid.Empty;
                Guid.TryParse(returnRow[SoftwareViewItem.Field.ColumnDataKey.ToString()].ToString(), out key);
                returnItem.ColumnDataKey = key;
                
                returnList.Add(returnItem);
            }

            // The rows have already been copied into items, so the table can be released before
            // returning.
            returnTable.Dispose();

            // Callers get a read-only wrapper, so they cannot add or remove items.
            return returnList.AsReadOnly();
        }

        /// <summary>
        /// Returns all software view item records.
        /// </summary>
        /// <returns>Returns a collection of software view item records</returns>
        public static IList<SoftwareViewItem> GetAll()
        {
            return GetAll(null);
        }

        #region GetItem
        /// <summary>
        /// Gets the software view item with the identifier given.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <returns>Software view item</returns>
        public static SoftwareViewItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(SoftwareViewItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<SoftwareViewItem> returnList = GetAll(selectStatement);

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
        /// Gets the software view item with the name given.
        /// </summary>
        /// <param name="Name">Name of wanted item</param>
        /// <returns>Software view item</returns>
        public static SoftwareViewItem GetItem(string Name)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(SoftwareViewItem.Field.Name.ToString(), Comparison.Equals, Name);

            IList<SoftwareViewItem> returnList = GetAll(selectStatement);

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
        /// Returns the unique identifier related to the software view item with the name given.
        /// </summary>
        /// <param name="Name">Name of software view item</param>
        /// <returns>Unique identifier</returns>
        public static int GetItemID(string Name)
        {
            // Returns 0 when no row matches, so callers treat any value above 0 as "name already
            // taken".
            SoftwareViewItem ngi = GetItem(Name);

            if (ngi == null)
                return 0;
            else
                return ngi.Id;
        }
        #endregion

        #region AddNew
        /// <summary>
        /// Adds a new software view record with the given name and a filter built from the given expression.
        /// </summary>
        /// <param name="Name">Name</param>
        /// <param name="filterExpression">Filter expression</param>
        /// <returns>Newly created software view item</returns>
        public static SoftwareViewItem AddNew(string Name, string filterExpression)
        {
            // Only the empty string is rejected here.
            if (Name == "") throw new ArgumentException("Missing value for parameter!", "Name");
            // Names are the lookup key used below to read the new row back, so a second view with
            // the same name is refused before inserting.
            if (GetItemID(Name) > 0) throw new System.Data.DuplicateNameException(string.Format("SoftwareView already exists! (Name: {0})", Name));

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = string.Format("[{0}]", TableName);
            // Only the name is inserted. The id comes from the database and is found again by
            // name.
            insertStatement.SetField(SoftwareViewItem.Field.Name.ToString(), Name);

            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("SoftwareView created! (Name: {0})", Name));

            // Reading the row back by name is the only way this method learns the new id.
            SoftwareViewItem newItem = GetItem(Name);
            
            if(newItem != null)
            {
                // The filter is named after the new id, e.g. id 12 gives "SoftwareView_12". It can
                // only be created after the view row exists.
                FilterItem newFilter = Filter.AddNew("SoftwareView_" + newItem.Id.ToString(), filterExpression);
                if(newFilter != null)
                {
                    newItem.FK_FilterID = newFilter.Id;
                    // Save stores the new filter key. If no filter was created, the row keeps only
                    // the name inserted above.
                    newItem.Save();
                }
            }

            return newItem;
        }
        #endregion
    }

    /// <summary>
    /// Class which describes a single software view record
    /// </summary>
    [Serializable]
    public class SoftwareViewItem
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

        /// <summary>
        /// Shared with SoftwareView, which reads it for every query it builds.
        /// </summary>
        public static readonly string TableName = "SoftwareView";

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
        public SoftwareViewItem(int id)
        {
            // Only the id is fixed at construction. Every other value is filled in afterwards by
            // the loader or the caller.
            _Id = id;
        }

        #region Methods

        /// <summary>
        /// Saves changes made to this software view record.
        /// </summary>
        public void Save()
        {
            // Only the empty string is rejected here.
            if (Name == "") throw new ArgumentException("Missing value for property!", "Name");
            int itemID = SoftwareView.GetItemID(Name);

            // An unchanged name resolves to this item's own id, so only a different, non-zero id
            // counts as a name clash.
            if (itemID != _Id && itemID != 0)
                throw new System.Data.DuplicateNameException(string.Format("SoftwareView with that name already exists! (Name: {0})", Name));

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();
            updateStatement.Table = string.Format("[{0}]", TableName);
            updateStatement.SetField(SoftwareViewItem.Field.Name.ToString(), Name);
            updateStatement.SetField(SoftwareViewItem.Field.Description.ToString(), Description);
            // Every column is written, so any property left at its default overwrites the stored
            // value.
            updateStatement.SetField(SoftwareViewItem.Field.FK_FilterID.ToString(), FK_FilterID);
            updateStatement.SetField(SoftwareViewItem.Field.ColumnDataKey.ToString(), ColumnDataKey);
            updateStatement.AddWhere(new WhereClause(SoftwareViewItem.Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("SoftwareView with ID {0} updated! (Name: {1})", _Id.ToString(), Name));
        }

        /// <summary>
        /// Deletes this software view record.
        /// </summary>
        public void Delete()
        {

            // 0 means no filter is linked, so the lookup and delete are skipped.
            if (_FK_FilterID != 0)
            {
                // The linked filter is removed before the view row itself.
                FilterItem softwareViewFilter = Filter.GetItem(_FK_FilterID);
                softwareViewFilter.Delete();
            }

            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(SoftwareViewItem.Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("SoftwareView with ID {0} deleted! (Name: {1})", Id.ToString(), Name));
        }
        #endregion
    }
}
