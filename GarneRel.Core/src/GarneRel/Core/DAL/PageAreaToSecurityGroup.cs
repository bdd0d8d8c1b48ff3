/*
 * Reads and creates rows of a link table that pairs page area ids with security group ids. Each
 * row holds only two foreign-key integers and has no id of its own, so the pair serves as its
 * identity. GetAll maps rows into PageAreaToSecurityGroupItem objects, while GetItem and
 * ExistsItem look up one pair. AddNew refuses a pair that already exists, inserts it, logs at
 * Debug level and reads the row back. No update or delete path is defined here.
 */
using System;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Collections;
using System.Collections.Generic;

namespace GarneRel.Core.DAL
{
    public class PageAreaToSecurityGroup
    {
        #region Fetching
        /// <summary>
        /// Unlike PageArea.GetAll, no ordering is added, so rows arrive in whatever order the
        /// database returns. A supplied builder is changed in place by gaining the table.
        /// </summary>
        public static IList<PageAreaToSecurityGroupItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + TableName + "]");

            List<PageAreaToSecurityGroupItem> items = new List<PageAreaToSecurityGroupItem>();
                using (DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery()))
                {
                    foreach (DataRow dr in dt.Rows)
                    {
                        PageAreaToSecurityGroupItem item = new PageAreaToSecurityGroupItem();
                        // Both keys go through int.Parse on their text, so a NULL key raises
                        // FormatException.
                        item.FK_PageAreaID = int.Parse(dr[PageAreaToSecurityGroupItem.Field.FK_PageAreaID.ToString()].ToString());
                        item.FK_SecurityGroupID = int.Parse(dr[PageAreaToSecurityGroupItem.Field.FK_SecurityGroupID.ToString()].ToString());

                        items.Add(item);
                    }
                }

            return items.AsReadOnly();
        }

        public static IList<PageAreaToSecurityGroupItem> GetAll()
        {
            return PageAreaToSecurityGroup.GetAll(null);
        }

        /// <summary>
        /// Adds one condition per key, so only rows matching both the page area and the security
        /// group are fetched.
        /// </summary>
        public static PageAreaToSecurityGroupItem GetItem(int pageareaID, int securityGroupId)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(PageAreaToSecurityGroupItem.Field.FK_PageAreaID.ToString(), Comparison.Equals, pageareaID);
            qb.AddWhere(PageAreaToSecurityGroupItem.Field.FK_SecurityGroupID.ToString(), Comparison.Equals, securityGroupId);

            IList<PageAreaToSecurityGroupItem> items = PageAreaToSecurityGroup.GetAll(qb);

            if (items.Count == 1)
                return items[0];
            else
                return null;
        }

        public static bool ExistsItem(int pageareaID, int securityGroupId)
        {
            PageAreaToSecurityGroupItem item = GetItem(pageareaID, securityGroupId);

            // True only when exactly one row matches. If the same pair were stored twice, GetItem
            // returns null and this reports false.
            if (item != null) return true; else return false;
        }

        public static IList<PageAreaToSecurityGroupItem> GetByField(PageAreaToSecurityGroupItem.Field field, Comparison @operator, Object compareValue)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(field.ToString(), @operator, compareValue);
            return PageAreaToSecurityGroup.GetAll(qb);
        }
        #endregion

        #region AddNew
        public static PageAreaToSecurityGroupItem AddNew(int pageareaID, int securityGroupId)
        {
            // Checks the pair before inserting. For example, AddNew(2, 5) throws
            // DuplicateNameException when (2, 5) is already stored. The check and the insert run
            // as separate statements.
            if (ExistsItem(pageareaID, securityGroupId)) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (PageareaID: {1} / SecurityGroupId: {2})", TableName, pageareaID.ToString(), securityGroupId.ToString()));

            InsertQueryBuilder iqb = new InsertQueryBuilder();
            iqb.Table = string.Format("[{0}]", TableName);
            iqb.SetField(PageAreaToSecurityGroupItem.Field.FK_PageAreaID.ToString(), pageareaID);
            iqb.SetField(PageAreaToSecurityGroupItem.Field.FK_SecurityGroupID.ToString(), securityGroupId);

            // Only the two key columns are inserted. The table needs no other values for this
            // statement as written.
            SqlHelper.ExecuteNonQuery(iqb.BuildQuery());

            // Update log
            Logging.AddNew(LogType.System, string.Format("{0} created! (PageareaID: {1} / SecurityGroupId: {2})", TableName, pageareaID.ToString(), securityGroupId.ToString()), LogLevel.Debug);

            // Re-reads the pair, so the caller gets an item built from the stored row. It returns
            // null if that read does not find exactly one match.
            return PageAreaToSecurityGroup.GetItem(pageareaID, securityGroupId);
        }
        #endregion

        #region Static
        static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        static string TableName = PageAreaToSecurityGroupItem.TableName;
        #endregion
    }
}
