/*
 * Reads rows of the PageArea table into PageAreaItem objects through a shared SQLHelper, always
 * sorted by Position ascending. Every lookup builds a SelectQueryBuilder with one WHERE condition
 * and passes it to GetAll(SelectQueryBuilder). That method adds the table and the ordering, and
 * maps columns by the names in PageAreaItem.Field. Single-item lookups return null unless exactly
 * one row matches, and GetItemID turns that null into 0.
 */
using System;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Collections;
using System.Collections.Generic;

namespace GarneRel.Core.DAL
{
    public class PageArea
    {
        #region Fetching
        /// <summary>
        /// A null builder means no filter. A supplied builder is modified in place, gaining the
        /// table and the Position ordering.
        /// </summary>
        public static IList<PageAreaItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + TableName + "]");
            selectStatement.AddOrderBy(PageAreaItem.Field.Position.ToString(), Sorting.ASC);

            List<PageAreaItem> items = new List<PageAreaItem>();
                using (DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery()))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        // Each numeric column goes through its text and int.Parse. A NULL in ID,
                        // ParentArea or Position gives an empty string, so int.Parse throws
                        // FormatException.
                        int id = int.Parse(dr[PageAreaItem.Field.ID.ToString()].ToString());

                        PageAreaItem item = new PageAreaItem(id);
                        item.Area = dr[PageAreaItem.Field.Area.ToString()].ToString();
                        item.AreaType = dr[PageAreaItem.Field.AreaType.ToString()].ToString();
                        item.Description = dr[PageAreaItem.Field.Description.ToString()].ToString();
                        item.ParentArea = int.Parse(dr[PageAreaItem.Field.ParentArea.ToString()].ToString());
                        item.Position = int.Parse(dr[PageAreaItem.Field.Position.ToString()].ToString());

                        items.Add(item);
                    }
                }

            // Returns a read-only wrapper, so callers cannot add or remove entries, though each
            // item's properties stay writable.
            return items.AsReadOnly();
        }

        public static IList<PageAreaItem> GetAll()
        {
            return PageArea.GetAll(null);
        }

        public static PageAreaItem GetItem(int id)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(PageAreaItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<PageAreaItem> items = PageArea.GetAll(qb);

            // Zero matches and more than one match are both reported as null.
            if (items.Count == 1)
                return items[0];
            else
                return null;
        }

        public static PageAreaItem GetItem(string area)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(PageAreaItem.Field.Area.ToString(), Comparison.Equals, area);

            IList<PageAreaItem> items = PageArea.GetAll(qb);

            if (items.Count == 1)
                return items[0];
            else
                return null;
        }

        public static int GetItemID(string area)
        {
            PageAreaItem item = GetItem(area);

            // 0 stands for "no single match". PageAreaItem.Save relies on this to tell a free Area
            // from one held by another row.
            if (item == null) return 0; else return item.Id;
        }

        public static IList<PageAreaItem> GetByField(PageAreaItem.Field field, Comparison @operator, Object compareValue)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(field.ToString(), @operator, compareValue);
            return PageArea.GetAll(qb);
        }
        #endregion

        #region Static
        static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        static string TableName = PageAreaItem.TableName;
        #endregion
    }
}
