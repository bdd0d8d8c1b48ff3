/*
 * Represents one LanguageAndCountry row with a settable LACID and Value. Save uses
 * LanguageAndCountry.GetByField to check that no other row holds the same Value, then writes Value
 * to the row with this LACID. Delete removes that row. Both write a system log entry after the
 * statement runs.
 */
using System;

namespace GarneRel.Core.DAL
{
    public class LanguageAndCountryItem
    {
        #region Static Variables

        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "LanguageAndCountry";

        [Flags]
        public enum Field
        {
            LACID = 0,
            Value = 1
        }
        #endregion

        #region Private Variables

        private int _LACID = 0;
        private string _Value = "";

        #endregion

        #region Public Properties

        /// <summary>
        /// LACID has a setter, so changing it makes Save and Delete target a different row.
        /// </summary>
        public int LACID
        {
            get { return _LACID; }
            set { _LACID = value; }
        }

        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }

        #endregion

        #region Constructors & Destructors

        public LanguageAndCountryItem(int lacID, string value)
        {
            _LACID = lacID;
            _Value = value;
        }

        #endregion

        public void Save()
        {
            LanguageAndCountryItem item = LanguageAndCountry.GetByField(LanguageAndCountryItem.Field.Value, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Value);
            // A match on this row's own LACID is allowed, so saving an unchanged Value does not
            // throw.
            if (item != null && item.LACID != LACID) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Value: {1})", TableName, Value));

            CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder query = new CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            query.SetField(Field.Value.ToString(), Value);
            // Only Value is written. An LACID with no matching row updates nothing, and the change
            // is still logged.
            query.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause(Field.LACID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, LACID));

            SqlHelper.ExecuteNonQuery(query.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} updated! (Value: {1})", TableName, Value));
        }

        public void Delete()
        {
            CodeEngine.Framework.QueryBuilder.DeleteQueryBuilder query = new CodeEngine.Framework.QueryBuilder.DeleteQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            // Deletes by LACID without an existence check. The logged Value comes from memory.
            query.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause(Field.LACID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, LACID));

            SqlHelper.ExecuteNonQuery(query.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} deleted! (Value: {1})", TableName, Value));
        }
    }
}
