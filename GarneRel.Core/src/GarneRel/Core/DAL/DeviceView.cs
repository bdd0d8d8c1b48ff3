/*
 * Reads and creates device views stored in the DeviceView table. The private GetAll turns rows
 * into DeviceViewItem objects, and every lookup sends its WHERE condition through it. AddNew
 * inserts a view with only its name and reads it back to learn the database ID. It then creates a
 * Filter named after that ID and holding the given expression, and saves the filter's ID into the
 * view.
 */
using System;
using System.Collections.Generic;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Data;

namespace GarneRel.Core.DAL
{
    public class DeviceView
    {
        #region Static functions
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = DeviceViewItem.TableName;

        /// <summary>
        /// Private, so outside callers can only list all views or look one up by ID or by name.
        /// </summary>
        private static IList<DeviceViewItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + TableName + "]");

            List<DeviceViewItem> DeviceViews = new List<DeviceViewItem>();

            DataTable DeviceViewTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow dr in DeviceViewTable.Rows)
            {
                int id = int.Parse(dr[DeviceViewItem.Field.ID.ToString()].ToString());
                DeviceViewItem DeviceView = new DeviceViewItem(id);

                DeviceView.Name = dr[DeviceViewItem.Field.Name.ToString()].ToString();
                DeviceView.Description = dr[DeviceViewItem.Field.Description.ToString()].ToString();

                int fk_Filter = 0;
                // Text that does not parse, such as an empty column, leaves FK_FilterID at 0,
                // which DeviceViewItem.Delete treats as no filter.
                if (int.TryParse(dr[DeviceViewItem.Field.FK_FilterID.ToString()].ToString(), out fk_Filter)) DeviceView.FK_FilterID = fk_Filter;

                Guid ColumnDataKey = Guid.Empty;
                // TryParse sets the out value to Guid.Empty when it fails, so an unreadable key
                // becomes Guid.Empty.
                Guid.TryParse(dr[DeviceViewItem.Field.ColumnDataKey.ToString()].ToString(), out ColumnDataKey);
                DeviceView.ColumnDataKey = ColumnDataKey;

                DeviceViews.Add(DeviceView);
            }
            DeviceViewTable.Dispose();

            return DeviceViews.AsReadOnly();
        }

        public static IList<DeviceViewItem> GetAll()
        {
            return GetAll(null);
        }

        public static DeviceViewItem GetItem(int id)
        {
            SelectQueryBuilder sql = new SelectQueryBuilder();
            sql.AddWhere(DeviceViewItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<DeviceViewItem> DeviceViews = GetAll(sql);
            // The first row is returned even when several match.
            if (DeviceViews.Count > 0) { return DeviceViews[0]; }
            else { return null; }
        }

        public static DeviceViewItem GetItem(string Name)
        {
            SelectQueryBuilder sql = new SelectQueryBuilder();
            sql.AddWhere(DeviceViewItem.Field.Name.ToString(), Comparison.Equals, Name);

            IList<DeviceViewItem> DeviceViews = GetAll(sql);
            if (DeviceViews.Count > 0) { return DeviceViews[0]; }
            else { return null; }
        }

        public static int GetItemID(string Name)
        {
            DeviceViewItem item = GetItem(Name);

            if (item == null) return 0;

            return item.Id;
        }

        /// <summary>
        /// Description and ColumnDataKey are not set by the insert; they keep whatever the table
        /// gives a new row until a later Save.
        /// </summary>
        public static DeviceViewItem AddNew(string Name, string filterExpression)
        {
            if (Name == "") throw new ArgumentException("Missing value for parameter!", "Name");
            if (GetItemID(Name) > 0) throw new System.Data.DuplicateNameException(string.Format("DeviceView already exists! (Name: {0})", Name));

            InsertQueryBuilder sql = new InsertQueryBuilder();
            sql.Table = string.Format("[{0}]", TableName);

            sql.SetField(DeviceViewItem.Field.Name.ToString(), Name);
            
            SqlHelper.ExecuteNonQuery(sql.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("DeviceView created! (Name: {0})", Name));

            // The view has to be read back here because the filter's name is built from the new
            // ID.
            DeviceViewItem newItem = GetItem(Name);

            // Add in the FK for the filter item
            if (newItem != null)
            {
                // Example: a view given ID 7 gets a filter named DeviceView_7. If the read-back or
                // Filter.AddNew returns null, the view comes back without a filter link and
                // FK_FilterID stays 0.
                var newFilter = Filter.AddNew(string.Format("DeviceView_{0}", newItem.Id), filterExpression);
                if (newFilter != null)
                {
                    newItem.FK_FilterID = newFilter.Id;
                    // Save repeats the duplicate-name check, which passes because the only match
                    // is this same ID.
                    newItem.Save();
                }
                

            }
            return newItem;
        }
        #endregion
    }
}
