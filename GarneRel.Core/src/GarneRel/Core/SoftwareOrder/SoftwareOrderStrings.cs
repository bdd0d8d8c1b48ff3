/*
 * Static data access for the SoftwareOrderStrings table, which holds localized text keyed by page,
 * LCID and standard string. Every lookup builds a SelectQueryBuilder and passes it to GetAll,
 * which runs the query on the shared SqlHelper and maps each row into a SoftwareOrderStringsItem.
 * The single-item lookups return null unless exactly one row matches. GetItemID turns that null
 * into 0, the value both AddNew here and SoftwareOrderStringsItem.Save treat as "no such key".
 * AddNew inserts a row and then reads it back to get its ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Net.Mail;

using GarneRel.Core.DAL;

namespace GarneRel.Core.SoftwareOrder {
    public class SoftwareOrderStrings {

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        /// <summary>
        /// The name is taken from the item class, so both classes target the same table.
        /// </summary>
        private static string TableName = SoftwareOrderStringsItem.TableName;

        #region "Get Items"


        public static List<SoftwareOrderStringsItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null builder means no filter, so every row of the table is returned.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            // The table is set here rather than by callers, so builders from GetItem or GetByField
            // carry only their WHERE conditions.
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<SoftwareOrderStringsItem> returnList = new List<SoftwareOrderStringsItem>();
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow dr in dt.Rows)
            {
                // Numeric columns are parsed from their string form, so a NULL value becomes an
                // empty string and makes int.Parse throw.
                int id = int.Parse(dr[SoftwareOrderStringsItem.Field.ID.ToString()].ToString());
                SoftwareOrderStringsItem resItem = new SoftwareOrderStringsItem(id);

                resItem.Page = dr[SoftwareOrderStringsItem.Field.Page.ToString()].ToString();
                resItem.LCID = int.Parse(dr[SoftwareOrderStringsItem.Field.LCID.ToString()].ToString());
                resItem.StandardString = dr[SoftwareOrderStringsItem.Field.StandardString.ToString()].ToString();
                resItem.LocalizedString = dr[SoftwareOrderStringsItem.Field.LocalizedString.ToString()].ToString();

                returnList.Add(resItem);
            }
            dt.Dispose();
            return returnList;
        }

        public static IList<SoftwareOrderStringsItem> GetAll()
        {
            return GetAll(null);
        }

        public static SoftwareOrderStringsItem GetItem(int id)
        {
            SelectQueryBuilder selectBy = new SelectQueryBuilder();
            selectBy.AddWhere(SoftwareOrderStringsItem.Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, id);

            IList<SoftwareOrderStringsItem> resList = GetAll(selectBy);
            // Zero rows and several rows both give null, so a caller cannot tell a missing ID from
            // one that matches more than once.
            if (resList.Count == 1)
            {
                return resList[0];
            }
            else
            {
                return null;
            }
        }

        public static SoftwareOrderStringsItem GetItem(string page, int LCID, string standardString)
        {
            SelectQueryBuilder selectBy = new SelectQueryBuilder();
            // This adds one equality condition for each key column, the same three-part key that
            // AddNew and Save use for their duplicate checks.
            selectBy.AddWhere(SoftwareOrderStringsItem.Field.Page.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, page);
            selectBy.AddWhere(SoftwareOrderStringsItem.Field.LCID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, LCID);
            selectBy.AddWhere(SoftwareOrderStringsItem.Field.StandardString.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, standardString);

            IList<SoftwareOrderStringsItem> resList = GetAll(selectBy);
            if (resList.Count == 1)
            {
                return resList[0];
            }
            else
            {
                return null;
            }
        }

        public static string GetItemString(string page, int LCID, string standardString)
        {
            SelectQueryBuilder selectBy = new SelectQueryBuilder();
            selectBy.AddWhere(SoftwareOrderStringsItem.Field.Page.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, page);
            selectBy.AddWhere(SoftwareOrderStringsItem.Field.LCID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, LCID);
            selectBy.AddWhere(SoftwareOrderStringsItem.Field.StandardString.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, standardString);

            IList<SoftwareOrderStringsItem> resList = GetAll(selectBy);
            // Only the localized text is returned. Null here means no single row matched, not an
            // empty translation.
            if (resList.Count == 1)
            {
                return resList[0].LocalizedString;
            }
            else
            {
                return null;
            }
        }

        public static int GetItemID(string page, int LCID, string standardString)
        {
            SoftwareOrderStringsItem resItem = GetItem(page, LCID, standardString);
            // A result of 0 means "not found", and both Save and AddNew depend on that value.
            if (resItem == null) return 0;
            else return resItem.Id;
        }

        public static List<SoftwareOrderStringsItem> GetByField(SoftwareOrderStringsItem.Field field, CodeEngine.Framework.QueryBuilder.Enums.Comparison @operator, object compareValue)
        {
            var selectStatement = new SelectQueryBuilder();
            // The caller picks both the column and the comparison. For example, Field.LCID with
            // Equals and 1031 returns every string stored for that LCID.
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(selectStatement);
        }


        public static List<CultureInfo> GetInstalledLanguages()
        {
            List<CultureInfo> returnList = new List<CultureInfo>();
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable("[" + TableName + "]");
            // DISTINCT over the LCID column alone gives one row per LCID in the table, however
            // many strings share it.
            selectStatement.Distinct = true;
            selectStatement.SelectColumn(SoftwareOrderStringsItem.Field.LCID.ToString());
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow dr in dt.Rows)
            {
                // CultureInfo.GetCultureInfo throws CultureNotFoundException for an LCID the
                // system does not know, and that stops the whole listing.
                CultureInfo resCulture = CultureInfo.GetCultureInfo(int.Parse(dr["LCID"].ToString()));
                returnList.Add(resCulture);
            }
            return returnList;
        }

        #endregion


        public static SoftwareOrderStringsItem AddNew(string page, int LCID, string standardString, string localizedString)
        {
            // Page and standard string are required, and an empty value stops the insert before
            // any database call is made.
            if (page == "") throw new System.ArgumentException("Missing value for parameter!", "Type");
            if (standardString == "") throw new System.ArgumentException("Missing value for parameter!", "EnglishString");

            // This refuses a second row with the same page, LCID and standard string.
            if (GetItemID(page, LCID, standardString) > 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Type: {1}, LCID: {2}, EnglishString: {3})", TableName, page, LCID.ToString(), standardString));

            // No ID column is set in the insert, so the new row's ID is not known to this method
            // until it reads the row back.
            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = string.Format("[{0}]", TableName);
            insertStatement.SetField(SoftwareOrderStringsItem.Field.Page.ToString(), page);
            insertStatement.SetField(SoftwareOrderStringsItem.Field.LCID.ToString(), LCID);
            insertStatement.SetField(SoftwareOrderStringsItem.Field.StandardString.ToString(), standardString);
            insertStatement.SetField(SoftwareOrderStringsItem.Field.LocalizedString.ToString(), localizedString);

            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created!", TableName));

            // The new row is read back by its key so the returned item carries the stored ID. The
            // result is null if that lookup does not find exactly one row.
            return GetItem(page, LCID, standardString);
        }

    }
}
