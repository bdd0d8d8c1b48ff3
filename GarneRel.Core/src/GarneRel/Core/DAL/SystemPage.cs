/*
 * Reads and inserts system page rows as SystemPageItem objects, with an optional two-level cache
 * switched by Settings.AllowCachedPages. GetAll(SelectQueryBuilder) is the single loader. With
 * caching on, it stores the whole table in a custom cache entry keyed by the current user's name,
 * maps it once into the static allSystemPages list, and then returns that list, ignoring the
 * builder. With caching off, it runs the builder against the table. The other lookups either
 * filter GetAll(null) in memory or build a query, depending on the same setting. AddNew clears
 * both cache levels after inserting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Web;

namespace GarneRel.Core.DAL
{
    public class SystemPage
    {
        #region Variables
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = SystemPageItem.TableName;
        /// <summary>
        /// Once set, this static list is returned on every cached call until AddNew resets it.
        /// </summary>
        private static IList<SystemPageItem> allSystemPages = null;
        #endregion

        public static IList<SystemPageItem> GetAll(SelectQueryBuilder selectStatement)
        {

            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            List<SystemPageItem> _tempList = new List<SystemPageItem>();
            DataTable oDataTable = null;

            // Short-circuit &&: the cache lookup, and so HttpContext.Current, is evaluated only
            // when caching is on.
            if (Settings.AllowCachedPages && Caching.GetCustom("SystemPages", HttpContext.Current.User.Identity.Name) == null)
            {
                // Loads every row of the table rather than the caller's query, so the cached entry
                // can serve any later lookup.
                SelectQueryBuilder pageCacheStatement = new SelectQueryBuilder();
                pageCacheStatement.SelectFromTable("[" + TableName + "]");

                // HttpContext.Current must be set on this path, so cached loading only works
                // inside an HTTP request.
                Caching.AddCustom("SystemPages", HttpContext.Current.User.Identity.Name, SqlHelper.ExecuteDataTable(pageCacheStatement.BuildQuery()));
            }

            if (Settings.AllowCachedPages)
            {
                // Once the static list exists, the cached DataTable is not read again. The list is
                // shared by every user, while the DataTable entry is per user name.
                if (allSystemPages != null)
                    return allSystemPages;

                DataTable allData = (DataTable)Caching.GetCustom("SystemPages", HttpContext.Current.User.Identity.Name);

                // The cached DataTable stays with the cache and is not disposed. A DBNull in a
                // numeric, date or bool column becomes an empty string, and the matching Parse
                // call throws.
                foreach (DataRow oDataRow in allData.Rows)
                {
                    int _Id = int.Parse(oDataRow[SystemPageItem.Field.ID.ToString()].ToString());
                    DateTime _CreatedDate = DateTime.Parse(oDataRow[SystemPageItem.Field.CreatedDate.ToString()].ToString());

                    SystemPageItem oItem = new SystemPageItem(_Id, _CreatedDate);
                    oItem.SystemClassId = int.Parse(oDataRow[SystemPageItem.Field.FK_SystemClassID.ToString()].ToString());
                    oItem.ParentPageId = int.Parse(oDataRow[SystemPageItem.Field.ParentPageID.ToString()].ToString());
                    oItem.Alias = oDataRow[SystemPageItem.Field.Alias.ToString()].ToString();
                    oItem.SysFile = oDataRow[SystemPageItem.Field.SysFile.ToString()].ToString();
                    oItem.Title = oDataRow[SystemPageItem.Field.Title.ToString()].ToString();
                    oItem.Description = oDataRow[SystemPageItem.Field.Description.ToString()].ToString();
                    oItem.Icon = oDataRow[SystemPageItem.Field.Icon.ToString()].ToString();
                    oItem.SortIndex = int.Parse(oDataRow[SystemPageItem.Field.SortIndex.ToString()].ToString());
                    oItem.Hidden = bool.Parse(oDataRow[SystemPageItem.Field.Hidden.ToString()].ToString());

                    _tempList.Add(oItem);
                }

                // The static list and this call's return value wrap the same items.
                allSystemPages = _tempList.AsReadOnly();
            }
            else
            {
                selectStatement.SelectFromTable("[" + TableName + "]");

                oDataTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());


                foreach (DataRow oDataRow in oDataTable.Rows)
                {
                    int _Id = int.Parse(oDataRow[SystemPageItem.Field.ID.ToString()].ToString());
                    DateTime _CreatedDate = DateTime.Parse(oDataRow[SystemPageItem.Field.CreatedDate.ToString()].ToString());

                    SystemPageItem oItem = new SystemPageItem(_Id, _CreatedDate);
                    oItem.SystemClassId = int.Parse(oDataRow[SystemPageItem.Field.FK_SystemClassID.ToString()].ToString());
                    oItem.ParentPageId = int.Parse(oDataRow[SystemPageItem.Field.ParentPageID.ToString()].ToString());
                    oItem.Alias = oDataRow[SystemPageItem.Field.Alias.ToString()].ToString();
                    oItem.SysFile = oDataRow[SystemPageItem.Field.SysFile.ToString()].ToString();
                    oItem.Title = oDataRow[SystemPageItem.Field.Title.ToString()].ToString();
                    oItem.Description = oDataRow[SystemPageItem.Field.Description.ToString()].ToString();
                    oItem.Icon = oDataRow[SystemPageItem.Field.Icon.ToString()].ToString();
                    oItem.SortIndex = int.Parse(oDataRow[SystemPageItem.Field.SortIndex.ToString()].ToString());
                    oItem.Hidden = bool.Parse(oDataRow[SystemPageItem.Field.Hidden.ToString()].ToString());
                    

                    _tempList.Add(oItem);
                }
                // Disposed once mapped, since each item holds its own copies of the values.
                oDataTable.Dispose();
            }

            return _tempList.AsReadOnly();



        }

        /// <summary>
        /// The ORDER BY only takes effect with caching off. With caching on,
        /// GetAll(SelectQueryBuilder) returns the cached list in its load order.
        /// </summary>
        public static IList<SystemPageItem> GetAll(SystemPageItem.Field orderByField)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(TableName);
            selectStatement.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

            return GetAll(selectStatement);
        }

        public static IList<SystemPageItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Returns the children of parentPageId ordered by SortIndex, each followed at once by its
        /// own descendants, down to maxLevels + 1 levels. Example: maxLevels is 1, the root
        /// children are A (SortIndex 10) and B (20), and A has child A1. The result is A, A1, B,
        /// then B's children; A1's children are not read because the nested call gets 0. Zero or
        /// negative maxLevels gives only direct children. Depth is bounded by maxLevels, so a cycle
        /// in ParentPageId cannot recurse forever.
        /// </summary>
        public static IList<SystemPageItem> GetAll(int parentPageId, int maxLevels)
        {
            List<SystemPageItem> _tempList = new List<SystemPageItem>();

            if (Settings.AllowCachedPages)
            {
                var allItems = GetAll(null);
                // OrderBy is stable, so pages with equal SortIndex keep their order from the
                // cached list.
                var oItems = allItems.OrderBy(p => p.SortIndex).Where(p => p.ParentPageId == parentPageId);

                foreach (var item in oItems)
                {
                    _tempList.Add(item);

                    if (maxLevels > 0)
                    {
                        // Each child is expanded with one level fewer than its parent, so all
                        // siblings get the same depth.
                        IList<SystemPageItem> bItems = GetAll(item.Id, maxLevels - 1);

                        if (bItems != null && bItems.Count > 0)
                        {
                            _tempList.AddRange(bItems);
                        }
                    }
                }
            }
            else
            {
                // Each expanded page costs one more query here, so the query count grows with the
                // number of pages above the last level.
                SelectQueryBuilder selectStatement = new SelectQueryBuilder();

                selectStatement.SelectFromTable(TableName);

                selectStatement.AddWhere(SystemPageItem.Field.ParentPageID.ToString(), Comparison.Equals, parentPageId);

                selectStatement.AddOrderBy(SystemPageItem.Field.SortIndex.ToString(), Sorting.Ascending);


                IList<SystemPageItem> oItems = GetAll(selectStatement);

                foreach (SystemPageItem item in oItems)
                {
                    _tempList.Add(item);

                    if (maxLevels > 0)
                    {
                        IList<SystemPageItem> bItems = GetAll(item.Id, maxLevels - 1);

                        if (bItems != null)
                            _tempList.AddRange(bItems);
                    }
                }
            }

            // Return the collection
            return _tempList;
        }

        // The GetItem method returns a specific Page (SystemPage).
        public static SystemPageItem GetItem(int id)
        {
            if (Settings.AllowCachedPages)
            {
                SystemPageItem result = null;
                var allItems = GetAll(null);
                var oItems = allItems.Where(p => p.Id == id);

                // Keeps the last match, so with duplicate ids the cached path returns the last in
                // load order, while the query path returns the first row. Null is returned when
                // none match.
                foreach (SystemPageItem item in oItems)
                {
                    result = item;
                }

                return result;
            }
            else
            {
                SelectQueryBuilder selectStatement = new SelectQueryBuilder();

                selectStatement.AddWhere(SystemPageItem.Field.ID.ToString(), Comparison.Equals, id);

                IList<SystemPageItem> _tempItemList = GetAll(selectStatement);
                if (_tempItemList.Count > 0)
                {
                    return _tempItemList[0];
                }
                else
                {
                    return null;
                }
            }
        }

        public static SystemPageItem GetItem(String alias)
        {
            if (Settings.AllowCachedPages)
            {
                SystemPageItem result = null;
                var allItems = GetAll(null);
                // The comparison is exact, while the Alias setter stores lowercase. Under caching
                // a mixed-case argument such as Home therefore matches nothing and null is
                // returned, so pass lowercase aliases.
                var oItems = allItems.Where(p => p.Alias == alias);

                foreach (SystemPageItem item in oItems)
                {
                    result = item;
                }

                return result;
            }
            else
            {
                SelectQueryBuilder selectStatement = new SelectQueryBuilder();
                // Here the match depends on the database's own comparison on the Alias column.
                selectStatement.AddWhere(SystemPageItem.Field.Alias.ToString(), Comparison.Equals, alias);

                IList<SystemPageItem> _tempItemList = GetAll(selectStatement);
                if (_tempItemList.Count > 0)
                {
                    return _tempItemList[0];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// 0 stands for no page with this alias; AddNew and SystemPageItem.Save both read it that
        /// way.
        /// </summary>
        public static int GetItemID(String alias)
        {
            SystemPageItem item = GetItem(alias);

            if (item == null)
                return 0;
            else
                return item.Id;
        }

        /// <summary>
        /// With caching on, GetAll(SelectQueryBuilder) ignores the WHERE built here and returns
        /// every page, so callers must filter the result themselves, as AddNew does.
        /// </summary>
        public static IList<SystemPageItem> GetByField(SystemPageItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(selectStatement);
        }

        // The AddNew method adds a new Page item.
        public static SystemPageItem AddNew(int systemClassId, int parentPageId, string alias, string sysFile)
        {
            #region "Check for Valid Parameters"

            // Check Parameters
            if (systemClassId == 0)
                throw new System.ArgumentException("Missing value for parameter!", "SystemClassID");

            // Only empty strings are rejected here. GetItemID below checks that the alias is not
            // already used.
            if (alias == "")
                throw new System.ArgumentException("Missing value for parameter!", "Alias");

            if (sysFile == "")
                throw new System.ArgumentException("Missing value for parameter!", "SysFile");

            if (GetItemID(alias) > 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (System Name: {1})", TableName, alias));

            IList<SystemPageItem> oSystemName = GetByField(SystemPageItem.Field.SysFile, Comparison.Equals, sysFile);
            // Needed because GetByField returns all pages under caching. This filter ignores case.
            if (Settings.AllowCachedPages)
                oSystemName = oSystemName.Where(p => string.Equals(p.SysFile, sysFile, StringComparison.OrdinalIgnoreCase)).ToList();
            if (oSystemName.Count > 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (System File: {1})", TableName, sysFile));

            #endregion

            #region "Run Query"

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();

            insertStatement.Table = string.Format("[{0}]", TableName);

            // ID and CreatedDate are not set by this insert. Title, Description and Icon start
            // empty, SortIndex at 100 and Hidden false, all changeable through
            // SystemPageItem.Save.
            insertStatement.SetField(SystemPageItem.Field.ParentPageID.ToString(), parentPageId);
            insertStatement.SetField(SystemPageItem.Field.FK_SystemClassID.ToString(), systemClassId);
            insertStatement.SetField(SystemPageItem.Field.Alias.ToString(), alias);
            insertStatement.SetField(SystemPageItem.Field.SysFile.ToString(), sysFile);
            insertStatement.SetField(SystemPageItem.Field.Title.ToString(), "");
            insertStatement.SetField(SystemPageItem.Field.Description.ToString(), "");
            insertStatement.SetField(SystemPageItem.Field.Icon.ToString(), "");
            insertStatement.SetField(SystemPageItem.Field.SortIndex.ToString(), 100);
            insertStatement.SetField(SystemPageItem.Field.Hidden.ToString(), false);

            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());

            //log it
            Logging.AddNew(LogType.System, string.Format("{0} created! (Alias: {1})", TableName, alias));

            //clear cache
            Caching.RemoveCustom("SystemPages", HttpContext.Current.User.Identity.Name);
            // Both levels must be cleared: removing only the custom entry would leave
            // GetAll(SelectQueryBuilder) returning the old static list. Only the current user's
            // custom entry is removed.
            allSystemPages = null;

            #endregion

            // Under caching, the static list is rebuilt, so this lookup finds the page just
            // created.
            return GetItem(alias);
        }
    }
}
