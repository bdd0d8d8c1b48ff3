/*
 * Holds one device view row and writes it back. Save updates the name, description, filter link
 * and column key for this ID after a duplicate-name check, and Delete removes any linked filter
 * before removing the view row.
 */
using System;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Data;

namespace GarneRel.Core.DAL
{
    public class DeviceViewItem
    {
        #region Fields
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "DeviceView";

        [Flags]
        public enum Field
        {
            ID, Name, Description, FK_FilterID, ColumnDataKey
        }

        int _Id = 0;
        string _Name = string.Empty;
        string _Description = string.Empty;
        /// <summary>
        /// A value of 0 means no linked filter, and Delete then skips removing one.
        /// </summary>
        int _FK_FilterID = 0;
        Guid _ColumnDataKey = Guid.Empty;

        public int Id { get { return _Id; } }
        public string Name { get { return _Name; } set { _Name = value; } }
        public string Description { get { return _Description; } set { _Description = value; } }
        public int FK_FilterID { get { return _FK_FilterID; } set { _FK_FilterID = value; } }
        public Guid ColumnDataKey { get { return _ColumnDataKey; } set { _ColumnDataKey = value; } }

        
        #endregion

        #region Ctor
        /// <summary>
        /// Only the ID is set here; DeviceView.GetAll fills the other properties from the row.
        /// </summary>
        public DeviceViewItem(int id)
        {
            _Id = id;
        }
        #endregion

        #region DAL
        /// <summary>
        /// Overwrites all four columns, so properties left at their defaults replace the stored
        /// values. Only an empty Name is rejected, and a name already held by another ID throws
        /// before the update runs.
        /// </summary>
        public void Save()
        {
            if (Name == "") throw new ArgumentException("Missing value for property!", "Name");

            int idToCompare = DeviceView.GetItemID(this.Name);
            if (idToCompare != this._Id && idToCompare != 0) throw new System.Data.DuplicateNameException(string.Format("DeviceView with that name already exists! (Name: {0})", Name));

            UpdateQueryBuilder sql = new UpdateQueryBuilder();
            sql.Table =  string.Format("[{0}]", TableName);

            sql.SetField(Field.Name.ToString(), Name);
            sql.SetField(Field.Description.ToString(), Description);
            sql.SetField(Field.FK_FilterID.ToString(), FK_FilterID);
            sql.SetField(Field.ColumnDataKey.ToString(), ColumnDataKey);
            sql.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(sql.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("DeviceView with ID {0} updated! (Name: {1})", _Id.ToString(), Name));
        }

        public void Delete()
        {
            // Delete filter
            if (this._FK_FilterID != 0)
            {
                // The filter is removed first, while FK_FilterID still names it.
                FilterItem filterItem = Filter.GetItem(this._FK_FilterID);
                filterItem.Delete();
            }

            DeleteQueryBuilder sql = new DeleteQueryBuilder();
            sql.Table = string.Format("[{0}]", TableName);

            sql.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(sql.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("DeviceView with ID {0} deleted! (Name: {1})", this.Id.ToString(), this.Name));
        }
        #endregion
    }
}
