/*
 * Reads and writes the LanguageAndCountry table and returns LanguageAndCountryItem objects. GetAll
 * applies the table to a select builder and maps the LACID and Value columns of each row.
 * GetByField and GetDefault run filtered selects through GetAll and accept only a single match.
 * NewLanguageAndCountry rejects a value that GetByField already finds, inserts it, and reads it
 * back. SetDefault moves the DefaultLAC flag, which holds the text of a bool, and turns any
 * exception into a false return.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace GarneRel.Core.DAL
{
    public class LanguageAndCountry
    {
        #region Static Variables

        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        static private string TableName = "LanguageAndCountry";

        #endregion

        #region Public Functions

        public static List<LanguageAndCountryItem> GetAll(CodeEngine.Framework.QueryBuilder.SelectQueryBuilder selectStatement)
        {
            // A null builder means no filter, so every row is returned.
            if (selectStatement == null) selectStatement = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + TableName + "]");
            List<LanguageAndCountryItem> returnData = new List<LanguageAndCountryItem>();

            Logging.Trace(LogLevel.Debug, "LanguageAndCountry.cs -> SelectStatement: "+selectStatement);
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow dr in dt.Rows)
            {
                // The column names are literal strings here. They must match
                // LanguageAndCountryItem.Field, which Save and Delete use through ToString().
                int lacID = int.Parse(dr["LACID"].ToString());
                string lacString = dr["Value"].ToString();
                LanguageAndCountryItem item = new LanguageAndCountryItem(lacID, lacString);
                returnData.Add(item);
            }
            Logging.Trace(LogLevel.Debug, "LanguageAndCountry.cs -> Number of languages found: "+returnData.Count);
            dt.Dispose();
            return returnData;
        }

        public static LanguageAndCountryItem NewLanguageAndCountry(string value)
        {
            // GetByField returns null for zero and for several matches, so this throws only when
            // exactly one row already has the value.
            if (GetByField(LanguageAndCountryItem.Field.Value, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, value) != null) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Value: {1})", TableName, value));
            CodeEngine.Framework.QueryBuilder.InsertQueryBuilder query = new CodeEngine.Framework.QueryBuilder.InsertQueryBuilder();
            
            query.Table = string.Format("[{0}]", TableName);
            query.SetField("Value", value);

            SqlHelper.ExecuteNonQuery(query.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created! (Value: {1})", TableName, value));
            // The insert sets only Value, so the row is read back to return the LACID assigned by
            // the database. This is null if the value does not now match exactly one row.
            return GetByField(LanguageAndCountryItem.Field.Value, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, value);
        }

        public static LanguageAndCountryItem GetByField(LanguageAndCountryItem.Field field, CodeEngine.Framework.QueryBuilder.Enums.Comparison @operator, object compareValue)
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder query = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            query.AddWhere(field.ToString(), @operator, compareValue);

            List<LanguageAndCountryItem> results = GetAll(query);
            // Zero or several matches both give null.
            if (results.Count == 1) return results[0];
            else return null;
        }

        public static LanguageAndCountryItem GetDefault()
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder query = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            // The flag is compared as the text "True", which is what bool.ToString() writes in
            // SetDefault.
            query.AddWhere("DefaultLAC", CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, "True");

            List<LanguageAndCountryItem> results = GetAll(query);
            if (results.Count == 1) return results[0];
            else return null;
        }

        /// <summary>
        /// Setting a default is done in two steps. For example, if row 1 is the default and
        /// SetDefault(3, true) is called, row 1 is first set to "False" and then row 3 to "True".
        /// With false, only the given row is cleared, which can leave no default.
        /// </summary>
        public static bool SetDefault(int id, bool defaultOrNot)
        {
            try
            {
                if (defaultOrNot)
                {
                    // When zero or several rows are flagged, GetDefault gives null and nothing is
                    // cleared before the target row is set.
                    LanguageAndCountryItem item = GetDefault();
                    if (item != null)
                    {
                        CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder oldQuery = new CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder();
                        oldQuery.Table = string.Format("[{0}]", TableName);
                        oldQuery.SetField("DefaultLAC", false.ToString());
                        oldQuery.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause(LanguageAndCountryItem.Field.LACID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, item.LACID));
                        SqlHelper.ExecuteNonQuery(oldQuery.BuildQuery());
                    }
                }

                CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder query = new CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder();
                query.Table = string.Format("[{0}]", TableName);
                query.SetField("DefaultLAC", defaultOrNot.ToString());
                query.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause(LanguageAndCountryItem.Field.LACID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, id));

                // The two updates are separate statements. If this one throws, the old default has
                // already been cleared and the method returns false.
                SqlHelper.ExecuteNonQuery(query.BuildQuery());
                return true;
            }
            catch (Exception)
            {
                // Any exception from a lookup or an update ends up here. It is neither rethrown
                // nor logged, so false is the caller's only signal.
                return false;
            }
        }

        #endregion
    }
}
