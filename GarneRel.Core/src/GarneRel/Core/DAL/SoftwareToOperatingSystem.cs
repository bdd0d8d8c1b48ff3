using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;        
using System.Management;
namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Static data access for the SoftwareToOperatingSystem link table, where each row pairs one
    /// software ID with one operating system ID. Every member is static, so all callers share the
    /// helper and table name below.
    /// </summary>
    public class SoftwareToOperatingSystem
    {
        #region Private Members
                
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        private static string TableName = SoftwareToOperatingSystemItem.TableName;
               
        #endregion
        
        #region Public Members
        
        /// <summary>
        /// Returns an IList of all SoftwareToOperatingSystemItem objects in the database.  You may
        /// specify an SQL WHERE clause to filter data.        
        /// </summary>
        /// <param name="selectStatement">SelectQueryBuilder object</param>
        /// <returns>IList</returns>
        public static IList<SoftwareToOperatingSystemItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
            {
                selectStatement = new SelectQueryBuilder();                
            }
            
            // SelectFromTable is always set here, so a builder passed in only needs its WHERE and
            // ORDER BY parts, and any table set by the caller is replaced.
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<SoftwareToOperatingSystemItem> data = new List<SoftwareToOperatingSystemItem>();

            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow dr in dt.Rows)
            {
                // Every column is read as text and parsed, so a NULL or non-numeric ID or foreign
                // key throws FormatException and the whole call fails.
                int id = int.Parse(dr[SoftwareToOperatingSystemItem.Field.ID.ToString()].ToString());
                SoftwareToOperatingSystemItem item = new SoftwareToOperatingSystemItem(id);

                item.SoftwareId = int.Parse(dr[SoftwareToOperatingSystemItem.Field.FK_SoftwareID.ToString()].ToString());
                item.OperatingSystemId = int.Parse(dr[SoftwareToOperatingSystemItem.Field.FK_OperatingSystemID.ToString()].ToString());

                data.Add(item);                
            }
            // Disposed only on the normal path; if a row fails to parse, the table is left to the
            // garbage collector.
            dt.Dispose();

            // Callers get a read-only wrapper, so adding to or removing from the list throws
            // instead of changing the cached data.
            return data.AsReadOnly();            
        }

        /// <summary>
        /// Returns an IList of all SoftwareToOperatingSystemItem objects.  This overload allows you to
        /// specify the field in which to sort the returned data.        
        /// </summary>
        /// <param name="orderByField">SoftwareToOperatingSystemItem.Field enumeration</param>
        /// <returns>IList</returns>
        public static IList<SoftwareToOperatingSystemItem> GetAll(SoftwareToOperatingSystemItem.Field orderByField)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            // GetAll sets the table again, so this call only matters if this overload is used on
            // its own.
            qb.SelectFromTable(TableName);
            qb.AddOrderBy(orderByField.ToString(), Sorting.Ascending);
            return GetAll(qb);
        }

        /// <summary>
        /// Returns an IList of all SoftwareToOperatingSystemItem objects.        
        /// </summary>        
        /// <returns>IList</returns>
        public static IList<SoftwareToOperatingSystemItem> GetAll()
        {
            return GetAll((SelectQueryBuilder)null);
        }

        /// <summary>
        /// Gets an SoftwareToOperatingSystemItem object from the database based on its ID.
        /// </summary>
        /// <param name="id">The ID of the SoftwareToOperatingSystemItem.</param>
        /// <returns>SoftwareToOperatingSystemItem</returns>
        public static SoftwareToOperatingSystemItem GetItem(int id)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(SoftwareToOperatingSystemItem.Field.ID.ToString(), Comparison.Equals, id);
            IList<SoftwareToOperatingSystemItem> ls = GetAll(qb);
            // More than one match is treated the same as none, so a duplicated pair or ID gives
            // null rather than an arbitrary row.
            if (ls.Count == 1)
            {
                return ls[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets an SoftwareToOperatingSystemItem object from the database based on the software ID and operating system ID.
        /// </summary>
        /// <param name="softwareId">The Software ID.</param>
        /// <param name="categoryId">The Operating System ID.</param>
        /// <returns>SoftwareToOperatingSystemItem</returns>
        public static SoftwareToOperatingSystemItem GetItem(int softwareId, int categoryId)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(SoftwareToOperatingSystemItem.Field.FK_SoftwareID.ToString(), Comparison.Equals, softwareId);
            qb.AddWhere(SoftwareToOperatingSystemItem.Field.FK_OperatingSystemID.ToString(), Comparison.Equals, categoryId);
            IList<SoftwareToOperatingSystemItem> ls = GetAll(qb);
            if (ls.Count == 1)
            {
                return ls[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the ID of a SoftwareToOperatingSystemItem object based on the SoftwareId and OperatingSystemId.
        /// </summary>
        /// <param name="softwareId">The ID of the software.</param>
        /// <param name="operatingSystemId">The ID of the operating system.</param>
        /// <returns>The ID, or 0 if no item exists.</returns>
        public static int GetItemID(int softwareId, int operatingSystemId)
        {
            // 0 means not found, which relies on real IDs always being greater than 0.
            SoftwareToOperatingSystemItem item = GetItem(softwareId, operatingSystemId);
            if (item == null)
            {
                return 0;
            }
            else
            {
                return item.Id;
            }
        }

        /// <summary>
        /// Gets an IList with SoftwareToOperatingSystemItem objects which matches the filter.
        /// </summary>
        /// <param name="field">SoftwareToOperatingSystemItem.Field item.</param>        
        /// <param name="operator">CodeEngine.Framework.QueryBuilder.Enums.Comparison item.</param>        
        /// <param name="compareValue">Object</param>
        /// <returns>SoftwareToOperatingSystemItem</returns>
        public static IList<SoftwareToOperatingSystemItem> GetByField(SoftwareToOperatingSystemItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            
            // The field name comes from the enum, but compareValue is passed straight to the query
            // builder, so its quoting decides how the value reaches the SQL.
            qb.AddWhere(field.ToString(), @operator, compareValue);
            IList<SoftwareToOperatingSystemItem> ls = GetAll(qb);

            return ls;
        }

        /// <summary>
        /// Inserts a new SoftwareToOperatingSystem object to the database
        /// </summary>
        /// <param name="softwareId">The Software ID.</param>
        /// <param name="operatingSystemId">The OS ID.</param>
        /// <returns>SoftwareToOperatingSystemItem</returns>
        public static SoftwareToOperatingSystemItem AddNew(int softwareId, int operatingSystemId)
        {
            // Check for existing
            if (GetItemID(softwareId, operatingSystemId) > 0)
            {
                // The duplicate check and the insert are separate round trips, so two requests
                // adding the same pair at once can both pass this check.
                throw new DuplicateNameException(string.Format("{0} already exists! (SoftwareID: {1} / OperatingSystemID: {2})", TableName, softwareId.ToString(), operatingSystemId.ToString()));
            }

            InsertQueryBuilder qb = new InsertQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.SetField(SoftwareToOperatingSystemItem.Field.FK_SoftwareID.ToString(), softwareId);
            qb.SetField(SoftwareToOperatingSystemItem.Field.FK_OperatingSystemID.ToString(), operatingSystemId);
            // The new ID is not returned by the insert, so the row is read back by its pair below.
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            Logging.AddNew(LogType.Packages, string.Format("{0} created! (SoftwareID: {1} / OperatingSystemID: {2})", TableName, softwareId.ToString(), operatingSystemId.ToString()), LogLevel.Debug);
            // Returns null if the pair is no longer unique by the time it is read back, for
            // example when a parallel insert added the same pair.
            return GetItem(softwareId, operatingSystemId);
        }        

        #endregion        
    }
}
