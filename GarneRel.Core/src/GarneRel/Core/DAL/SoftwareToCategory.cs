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
    /// Static data access for the SoftwareToCategory link table, where each row pairs one software
    /// ID with one category ID.
    /// </summary>
    public class SoftwareToCategory
    {
        #region Private Members
                
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        private static string TableName = SoftwareToCategoryItem.TableName;
               
        #endregion
        
        #region Public Members
        
        /// <summary>
        /// Returns an IList of all SoftwareToCategoryItem objects in the database.  You may
        /// specify an SQL WHERE clause to filter data.        
        /// </summary>
        /// <param name="selectStatement">SelectQueryBuilder object</param>
        /// <returns>IList</returns>
        public static IList<SoftwareToCategoryItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
            {
                selectStatement = new SelectQueryBuilder();                
            }
            
            // Forces the table on any builder passed in, so callers supply only filters and
            // ordering.
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<SoftwareToCategoryItem> data = new List<SoftwareToCategoryItem>();

            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow dr in dt.Rows)
            {
                // Columns are parsed from text, so a NULL value in any of the three columns throws
                // FormatException.
                int id = int.Parse(dr[SoftwareToCategoryItem.Field.ID.ToString()].ToString());
                SoftwareToCategoryItem item = new SoftwareToCategoryItem(id);

                item.SoftwareId = int.Parse(dr[SoftwareToCategoryItem.Field.FK_SoftwareID.ToString()].ToString());
                item.CategoryId = int.Parse(dr[SoftwareToCategoryItem.Field.FK_CategoryID.ToString()].ToString());

                data.Add(item);                
            }
            dt.Dispose();

            // Read-only wrapper; callers must not try to change the list.
            return data.AsReadOnly();            
        }

        /// <summary>
        /// Returns an IList of all SoftwareToCategoryItem objects.  This overload allows you to
        /// specify the field in which to sort the returned data.        
        /// </summary>
        /// <param name="orderByField">SoftwareToCategoryItem.Field enumeration</param>
        /// <returns>IList</returns>
        public static IList<SoftwareToCategoryItem> GetAll(SoftwareToCategoryItem.Field orderByField)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.SelectFromTable(TableName);
            qb.AddOrderBy(orderByField.ToString(), Sorting.Ascending);
            return GetAll(qb);
        }

        /// <summary>
        /// Returns an IList of all SoftwareToCategoryItem objects.        
        /// </summary>        
        /// <returns>IList</returns>
        public static IList<SoftwareToCategoryItem> GetAll()
        {
            return GetAll((SelectQueryBuilder)null);
        }

        /// <summary>
        /// Gets an SoftwareToCategoryItem object from the database based on its ID.
        /// </summary>
        /// <param name="id">The ID of the SoftwareToCategoryItem.</param>
        /// <returns>SoftwareToCategoryItem</returns>
        public static SoftwareToCategoryItem GetItem(int id)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            // The column name is taken from CategoryItem.Field.ID, so this filter works only while
            // that enum's ID member produces the same column name "ID" as
            // SoftwareToCategoryItem.Field.ID.
            qb.AddWhere(CategoryItem.Field.ID.ToString(), Comparison.Equals, id);
            IList<SoftwareToCategoryItem> ls = GetAll(qb);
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
        /// Gets an SoftwareToCategoryItem object from the database based on the software ID and category ID.
        /// </summary>
        /// <param name="softwareId">The Software ID.</param>
        /// <param name="categoryId">The Category ID.</param>
        /// <returns>SoftwareToCategoryItem</returns>
        public static SoftwareToCategoryItem GetItem(int softwareId, int categoryId)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(SoftwareToCategoryItem.Field.FK_SoftwareID.ToString(), Comparison.Equals, softwareId);
            qb.AddWhere(SoftwareToCategoryItem.Field.FK_CategoryID.ToString(), Comparison.Equals, categoryId);
            IList<SoftwareToCategoryItem> ls = GetAll(qb);
            // Two or more matching rows give null, just as no match does.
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
        /// Returns the ID of a SoftwareToCategoryItem object based on the SoftwareId and CategoryId.
        /// </summary>
        /// <param name="softwareId">The ID of the software.</param>
        /// <param name="categoryId">The ID of the category.</param>
        /// <returns>The ID, or 0 if no item exists.</returns>
        public static int GetItemID(int softwareId, int categoryId)
        {
            // 0 stands for "no link"; this works only because stored IDs are positive.
            SoftwareToCategoryItem item = GetItem(softwareId, categoryId);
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
        /// Gets an IList with SoftwareToCategoryItem objects which matches the filter.
        /// </summary>
        /// <param name="field">SoftwareToCategoryItem.Field item.</param>        
        /// <param name="operator">CodeEngine.Framework.QueryBuilder.Enums.Comparison item.</param>        
        /// <param name="compareValue">Object</param>
        /// <returns>SoftwareToCategoryItem</returns>
        public static IList<SoftwareToCategoryItem> GetByField(SoftwareToCategoryItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            
            // compareValue reaches the SQL through the query builder unchanged.
            qb.AddWhere(field.ToString(), @operator, compareValue);
            IList<SoftwareToCategoryItem> ls = GetAll(qb);

            return ls;
        }

        /// <summary>
        /// Inserts a new SoftwareToCategory object to the database
        /// </summary>
        /// <param name="softwareId">The Software ID.</param>
        /// <param name="categoryId">The Category ID.</param>
        /// <returns>SoftwareToCategoryItem</returns>
        public static SoftwareToCategoryItem AddNew(int softwareId, int categoryId)
        {
            // Check for existing
            if (GetItemID(softwareId, categoryId) > 0)
            {
                // Checking and inserting are not atomic, so the same pair can still be inserted
                // twice under concurrent requests.
                throw new DuplicateNameException(string.Format("{0} already exists! (SoftwareID: {1} / CategoryID: {2})", TableName, softwareId.ToString(), categoryId.ToString()));
            }

            InsertQueryBuilder qb = new InsertQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.SetField(SoftwareToCategoryItem.Field.FK_SoftwareID.ToString(), softwareId);
            qb.SetField(SoftwareToCategoryItem.Field.FK_CategoryID.ToString(), categoryId);
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            Logging.AddNew(LogType.Packages, string.Format("{0} created! (SoftwareID: {1} / CategoryID: {2})", TableName, softwareId.ToString(), categoryId.ToString()), LogLevel.Debug);
            // Reads the row back by its pair to get the generated ID; null if the pair is no
            // longer unique.
            return GetItem(softwareId, categoryId);
        }        

        #endregion        
    }
}
