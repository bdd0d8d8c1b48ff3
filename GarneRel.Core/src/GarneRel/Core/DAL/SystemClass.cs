/*
 * Loads, looks up and inserts system class rows, returning them as SystemClassItem objects. Every
 * read goes through GetAll(SelectQueryBuilder). When Settings.AllowSecurityCaching is on, it
 * builds items from the DataTable supplied by GlobalSettings.GlobalSystemClass(). When it is off,
 * it queries the table with the given builder. With caching on, the lookups fill the static
 * allSystemClasses list on first use and then filter it in memory, so the query builders they
 * would otherwise build are never run. AddNew checks the alias against existing rows, inserts a
 * row with all three permission masks at zero, refreshes the static list and reads the new row
 * back by alias.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class SystemClass
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Filled only by the caching branch of GetAll(SelectQueryBuilder). The lookups below treat
        /// null as not yet loaded and call GetAll() to fill it.
        /// </summary>
        private static IList<SystemClassItem> allSystemClasses = null;
        private static string TableName = SystemClassItem.TableName;

        // The GetAll method returns System Classes (SystemClass).
        public static IList<SystemClassItem> GetAll(SelectQueryBuilder selectStatement)
        {

            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            List<SystemClassItem> _tempList = new List<SystemClassItem>();
            DataTable oDataTable = null;

            // Under caching the selectStatement argument is not used: every row of the global
            // table becomes an item, so a WHERE or ORDER BY on the builder has no effect here.
            if (Settings.AllowSecurityCaching)
            {
                DataTable allData = GlobalSettings.GlobalSystemClass();

                foreach (DataRow oDataRow in allData.Rows)
                {
                    // Each numeric column is read through ToString() and int.Parse. A DBNull value
                    // turns into an empty string, which makes int.Parse throw FormatException and
                    // ends the whole load.
                    int _Id = int.Parse(oDataRow[SystemClassItem.Field.ID.ToString()].ToString());
                    SystemClassItem oItem = new SystemClassItem(_Id);
                    oItem.Name = oDataRow[SystemClassItem.Field.Name.ToString()].ToString();
                    oItem.Alias = oDataRow[SystemClassItem.Field.Alias.ToString()].ToString();
                    oItem.ClassPermissions = int.Parse(oDataRow[SystemClassItem.Field.ClassPermissions.ToString()].ToString());
                    oItem.InstancePermissions = int.Parse(oDataRow[SystemClassItem.Field.InstancePermissions.ToString()].ToString());
                    oItem.PagePermissions = int.Parse(oDataRow[SystemClassItem.Field.PagePermissions.ToString()].ToString());
                    _tempList.Add(oItem);
                }

                

                // The static list and the returned list wrap the same items, so lookups made after
                // this call see exactly this load.
                allSystemClasses = _tempList.AsReadOnly();
            }
            else
            {
                // Callers such as GetItem only add conditions, and the FROM table is always set
                // here, bracketed as an identifier.
                selectStatement.SelectFromTable("[" + TableName + "]");

                oDataTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

                foreach (DataRow oDataRow in oDataTable.Rows)
                {
                    int _Id = int.Parse(oDataRow[SystemClassItem.Field.ID.ToString()].ToString());
                    SystemClassItem oItem = new SystemClassItem(_Id);
                    oItem.Name = oDataRow[SystemClassItem.Field.Name.ToString()].ToString();
                    oItem.Alias = oDataRow[SystemClassItem.Field.Alias.ToString()].ToString();
                    oItem.ClassPermissions = int.Parse(oDataRow[SystemClassItem.Field.ClassPermissions.ToString()].ToString());
                    oItem.InstancePermissions = int.Parse(oDataRow[SystemClassItem.Field.InstancePermissions.ToString()].ToString());
                    oItem.PagePermissions = int.Parse(oDataRow[SystemClassItem.Field.PagePermissions.ToString()].ToString());

                    _tempList.Add(oItem);
                }
                // Each item holds its own copies of the column values, so the table can be
                // disposed before returning.
                oDataTable.Dispose();
            }

            return _tempList.AsReadOnly();
        }

        /// <summary>
        /// Runs an unfiltered SELECT over the whole table and hands the DataTable to the caller,
        /// who must dispose it. It bypasses both caching and item mapping.
        /// </summary>
        public static DataTable GetCoreDataTable()
        {
            var selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable("[" + TableName + "]");

            return SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
        }

        public static IList<SystemClassItem> GetAll(SystemClassItem.Field orderByField)
        {
            // With caching on, the result is ordered by Name in memory and returned as a new List,
            // so callers may change it without touching the cached list.
            if (Settings.AllowSecurityCaching)
            {
                if (allSystemClasses == null)
                    GetAll();

                var oSystemClasses = allSystemClasses.OrderBy(sc => sc.Name);

                return oSystemClasses?.ToList();
            }
            else
            {
                SelectQueryBuilder selectStatement = new SelectQueryBuilder();
                // The table is set here without brackets, and GetAll(SelectQueryBuilder) sets it
                // again in bracketed form before the query runs.
                selectStatement.SelectFromTable(TableName);
                selectStatement.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

                return GetAll(selectStatement);
            }
        }

        public static IList<SystemClassItem> GetAll()
        {
            return GetAll(null);
        }

        // The GetItem method returns a specific System Class (SystemClass).
        public static SystemClassItem GetItem(int id)
        {
            if (Settings.AllowSecurityCaching)
            {
                if (allSystemClasses == null)
                    GetAll();

                // Filters the cached list in memory. When two items share an id, the first in load
                // order is returned, and null is returned when none match.
                var oSystemClasses = allSystemClasses.Where(sc => sc.Id == id);

                if (oSystemClasses != null && oSystemClasses.ToList().Count > 0)
                    return oSystemClasses.ToList()[0];
                else
                    return null;
            }
            else
            {
                SelectQueryBuilder selectStatement = new SelectQueryBuilder();
                // The WHERE on ID is the only condition; GetAll(SelectQueryBuilder) adds the
                // table, and the first row returned wins.
                selectStatement.AddWhere(SystemClassItem.Field.ID.ToString(), Comparison.Equals, id);

                IList<SystemClassItem> _tempItemList = GetAll(selectStatement);
                if (!(_tempItemList.Count < 1))
                {
                    return _tempItemList[0];
                }

                return null;
            }
        }

        public static SystemClassItem GetItem(string alias)
        {
            if (Settings.AllowSecurityCaching)
            {
                if (allSystemClasses == null)
                    GetAll();

                // Matching lowercases both sides, so it ignores case, and among several matches
                // the lowest Id wins. Example: if items 4 and 2 both hold alias admin, a lookup
                // for ADMIN returns item 2. A null alias throws NullReferenceException from
                // ToLower.
                var oSystemClasses = allSystemClasses.Where(sc => sc.Alias.ToLower() == alias.ToLower()).OrderBy(sc => sc.Id);

                if (oSystemClasses != null && oSystemClasses.ToList().Count > 0)
                    return oSystemClasses.ToList()[0];
                else
                    return null;
            }
            else
            {
                SelectQueryBuilder selectStatement = new SelectQueryBuilder();
                selectStatement.AddWhere(SystemClassItem.Field.Alias.ToString(), Comparison.Equals, alias);
                // Rows with ID 0 are excluded, which keeps this in line with GetItemID, where 0
                // means no match.
                selectStatement.AddWhere(SystemClassItem.Field.ID.ToString(), Comparison.NotEquals, 0);

                IList<SystemClassItem> _tempItemList = GetAll(selectStatement);
                if (!(_tempItemList.Count < 1))
                {
                    return _tempItemList[0];
                }

                return null;
            }
        }

        /// <summary>
        /// Returns 0 when no class has the alias, so callers read 0 as absent. It takes whichever
        /// branch GetItem(string) takes.
        /// </summary>
        public static int GetItemID(string alias)
        {
            SystemClassItem item = GetItem(alias);

            if (item == null)
                return 0;
            else
                return item.Id;
        }

        // The AddNew method adds a new System Class item.
        public static SystemClassItem AddNew(string name, string alias)
        {
            #region "Check for Valid Parameters"

            // Check Parameters
            if (alias == "")
                throw new System.ArgumentException("Missing value for parameter!", "Alias");

            // Any positive id means the alias is taken. Under caching, this comparison ignores
            // case, as in GetItem(string).
            if (GetItemID(alias) > 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, alias));

            #endregion

            #region "Run Query"

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();

            insertStatement.Table = string.Format("[{0}]", TableName);

            insertStatement.SetField(SystemClassItem.Field.Name.ToString(), name);
            insertStatement.SetField(SystemClassItem.Field.Alias.ToString(), alias);
            // New classes start with all three permission masks at zero; they are changed later
            // through SystemClassItem.Save.
            insertStatement.SetField(SystemClassItem.Field.ClassPermissions.ToString(), 0x00);
            insertStatement.SetField(SystemClassItem.Field.InstancePermissions.ToString(), 0x00);
            insertStatement.SetField(SystemClassItem.Field.PagePermissions.ToString(), 0x00);

            // The insert stores alias as given, while items read back hold it lowercased by the
            // Alias setter.
            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());

            //cache reset
            GetAll(null);

            //log it
            Logging.AddNew(LogType.System, string.Format("{0} created! (Name: {1})", TableName, alias));

            #endregion

            // When caching is on, this lookup filters allSystemClasses as rebuilt above. It
            // returns null if the new row is not in that list.
            return GetItem(alias);
        }
    }
}
