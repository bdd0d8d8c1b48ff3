/*
 * Maps rows of the UserView table to UserViewItem objects and back, with each view optionally
 * linked to a Filter row through FK_FilterID. Reads go through the private GetAll, reached via
 * GetAll(), GetItem by ID or name, and GetItemID. AddNew inserts a named row, reads it back for
 * its ID, creates a Filter named after that ID, and saves the link. Delete removes the linked
 * Filter before removing the view row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Static data-access class; GetAll with a builder is private, so outside callers can only list
    /// every view or look one up by ID or name.
    /// </summary>
    public class UserView
    {
        private static readonly SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static readonly string TableName = UserViewItem.TableName;

        /// <summary>
        /// Gets all UserView's that match the supplied select criteria, if any
        /// </summary>
        /// <param name="selectStatement"></param>
        /// <returns></returns>
        private static IList<UserViewItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null builder means every row is returned; a builder supplied by GetItem gets its
            // FROM table set here.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(string.Format("[{0}]", TableName));

            var UserViews = new List<UserViewItem>();
            var dataTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow dataRow in dataTable.Rows)
            {
                // The ID is parsed strictly and throws on non-integer text, while the remaining
                // columns fall back to defaults.
                var iid = int.Parse(dataRow[UserViewItem.Field.ID.ToString()].ToString());
                var item = new UserViewItem(iid);

                // Get the various data fields and load into our properties
                item.Name = dataRow[UserViewItem.Field.Name.ToString()].ToString();
                item.Description = dataRow[UserViewItem.Field.Description.ToString()].ToString();

                var iFilterId = 0;
                // FK_FilterID is assigned only when the cell parses, so an empty cell keeps the
                // default 0, which Delete reads as no linked Filter.
                if (int.TryParse(dataRow[UserViewItem.Field.FK_FilterID.ToString()].ToString(), out iFilterId)) item.FK_FilterID = iFilterId;

                Guid colKey = Guid.Empty;
                // An empty or unparseable cell gives Guid.Empty, because Guid.TryParse sets its
                // out value to Guid.Empty on failure.
                Guid.TryParse(dataRow[UserViewItem.Field.ColumnDataKey.ToString()].ToString(), out colKey);
                item.ColumnDataKey = colKey;

                UserViews.Add(item);
            }

            dataTable.Dispose();

            // Returned as a read-only wrapper, so callers cannot add or remove items.
            return UserViews.AsReadOnly();
        }

        /// <summary>
        /// Gets all UserView's
        /// </summary>
        /// <returns></returns>
        public static IList<UserViewItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Gets a UserView by its id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static UserViewItem GetItem(int id)
        {
            var selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(UserViewItem.Field.ID.ToString(), Comparison.Equals, id);

            var items = GetAll(selectStatement);
            // Unlike the template lookups, the first row is returned when more than one matches.
            if (items.Count > 0)
            {
                return items[0];
            }

            return null;
        }

        /// <summary>
        /// Gets a UserView by its Name
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static UserViewItem GetItem(string Name)
        {
            var selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(UserViewItem.Field.Name.ToString(), Comparison.Equals, Name);

            var items = GetAll(selectStatement);
            if (items.Count > 0)
            {
                return items[0];
            }

            return null;
        }

        /// <summary>
        /// Returns the ID of the UserView matching the name specified, if any
        /// </summary>
        /// <param name="Name"></param>
        /// <returns></returns>
        public static int GetItemID(string Name)
        {
            // A result of 0 means no row has this name; Save and AddNew treat 0 as no conflict.
            var item = GetItem(Name);
            if (item == null) return 0;

            return item.Id;
        }

        /// <summary>
        /// Adds a new UserView to the database 
        /// </summary>
        /// <param name="Name">Name of UserView</param>
        /// <returns>Instance of newly created UserView</returns>
        public static UserViewItem AddNew(string Name, string filterExpression)
        {
            // Only the empty string is rejected, and a name already in use throws
            // DuplicateNameException before any insert.
            if (Name == string.Empty) throw new ArgumentException("Missing value for parameter!", "Name");
            if (GetItemID(Name) > 0) throw new DuplicateNameException(string.Format("UserView already exists! (Name: {0})", Name));

            var insertStatement = new InsertQueryBuilder();
            insertStatement.Table = string.Format("[{0}]", TableName);
            insertStatement.SetField(SoftwareViewItem.Field.Name.ToString(), Name);
            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("UserView created! (Name: {0})", Name));

            // The insert sets only the name, so the row is read back to learn its generated ID.
            var newSoftwareView = GetItem(Name);
            if (newSoftwareView != null)
            {
                // Create the new Filter associated to this view
                var fltr = Filter.AddNew("UserView_"+ newSoftwareView.Id, filterExpression);
                // The Filter is named from the view's ID, so view 12 gets UserView_12. If
                // Filter.AddNew returns null, the view is returned unlinked with FK_FilterID 0.
                if (fltr != null)
                {
                    newSoftwareView.FK_FilterID = fltr.Id;
                    // This second write stores the new FK_FilterID, since Save rewrites all four
                    // columns.
                    newSoftwareView.Save();
                }
            }

            return newSoftwareView;
        }
    }

    #region UserViewItem Class

    [Serializable]
    public class UserViewItem
    {
        #region Database Fields Enum

        [Flags]
        public enum Field
        {
            ID,
            Name,
            Description,
            FK_FilterID,
            ColumnDataKey
        }

        #endregion

        #region Constructors and Private Members

        private static readonly SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "UserView";
        private int _Id = 0;
        /// <summary>
        /// Defaults to empty, so calling Save on an item whose Name was never set throws.
        /// </summary>
        private string _Name = string.Empty;
        private string _Description = string.Empty;
        private int _FK_FilterID;
        private Guid _ColumnDataKey = Guid.Empty;

        public UserViewItem(int id)
        {
            _Id = id;
        }

        #endregion

        #region Public Methods

        public void Save()
        {
            if (Name == string.Empty) throw new ArgumentException("Missing value for property!", "Name");

            var existingItemId = UserView.GetItemID(Name);
            // A conflict arises only when another row owns the name. With Id 3, a name held by row
            // 3 or by no row passes, while one held by row 8 throws.
            if (existingItemId != Id && existingItemId != 0) throw new DuplicateNameException(string.Format("UserView with that name already exists! (Name: {0})", Name));

            var updateStatement = new UpdateQueryBuilder();
            updateStatement.Table = string.Format("[{0}]", TableName);
            updateStatement.SetField(Field.Name.ToString(), Name);
            updateStatement.SetField(Field.Description.ToString(), Description);
            updateStatement.SetField(Field.FK_FilterID.ToString(), FK_FilterID);
            updateStatement.SetField(Field.ColumnDataKey.ToString(), ColumnDataKey);

            updateStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("UserView with ID {0} updated! (Name: {1})", _Id, Name));
        }

        public void Delete()
        {
            // If there's an associated Filter, delete it
            if (_FK_FilterID != 0)
            {
                // A non-zero FK_FilterID means a Filter was linked, so it is deleted first, and
                // the view row after it.
                var fk = Filter.GetItem(_FK_FilterID);
                fk.Delete();
            }

            var deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("UserView with ID {0} deleted! (Name: {1})", Id, Name));
        }

        #endregion

        #region Public Properties

        public int Id
        {
            get { return _Id; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        /// <summary>
        /// Zero means no linked Filter; AddNew sets this after creating the Filter, and Delete uses
        /// it to remove that Filter.
        /// </summary>
        public int FK_FilterID
        {
            get { return _FK_FilterID; }
            set { _FK_FilterID = value; }
        }

        public Guid ColumnDataKey
        {
            get { return _ColumnDataKey; }
            set { _ColumnDataKey = value; }
        }
        #endregion
    }
    #endregion
}
