/*
 * Represents one row of the SoftwareOrderStrings table, a localized string for a page and LCID,
 * and writes changes back to that row. Items are usually filled in by SoftwareOrderStrings.GetAll.
 * Save rejects a key that belongs to another row and then updates the row whose ID equals Id.
 * Delete removes that row, and both actions log afterwards.
 */
using System;
using System.Data;
using System.Net.Mail;

using WhereClause = CodeEngine.Framework.QueryBuilder.WhereClause;
using GarneRel.Core.DAL;

namespace GarneRel.Core.SoftwareOrder {
    public class SoftwareOrderStringsItem {

        /// <summary>
        /// Member names double as column names through ToString, so they must match the table's
        /// columns.
        /// </summary>
        [Flags]
        public enum Field {
            ID,
            LCID,
            Page,
            StandardString,
            LocalizedString
        }

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "SoftwareOrderStrings";

        #region "Properties"

        private int _Id = 0;
        public int Id { get { return _Id; } }

        private int _LCID = 1033;
        public int LCID { get { return _LCID; } set { _LCID = value; } }

        private string _Page = string.Empty;
        public string Page { get { return _Page; } set { _Page = value; } }

        private string _StandardString = string.Empty;
        public string StandardString { get { return _StandardString; } set { _StandardString = value; } }

        private string _LocalizedString = string.Empty;
        public string LocalizedString { get { return _LocalizedString; } set { _LocalizedString = value; } }

        #endregion

        /// <summary>
        /// This leaves Id at 0, so Save and Delete on such an item target a row whose ID is 0.
        /// </summary>
        public SoftwareOrderStringsItem()
        {
        }

        public SoftwareOrderStringsItem(int id)
        {
            _Id = id;
        }

        public void Save()
        {
            if (Page == "") throw new System.ArgumentException("Missing value for property!", "Page");
            if (StandardString == "") throw new System.ArgumentException("Missing value for property!", "StandardString");

            // This uses the same three-part key as AddNew. For example, changing item 12's Page to
            // a key already held by item 7 throws DuplicateNameException, while keeping item 12's
            // own key passes.
            int existingId = SoftwareOrderStrings.GetItemID(this.Page, this.LCID, this.StandardString);
            if (existingId != _Id && existingId != 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Type: {1}, StandardString: {2})", TableName, this.Page, this.StandardString));

            // All four columns are written in one UPDATE, and no row is created if none has this
            // Id.
            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();
            updateStatement.Table = string.Format("[{0}]", TableName);
            updateStatement.SetField(Field.Page.ToString(), Page);
            updateStatement.SetField(Field.LCID.ToString(), LCID);
            updateStatement.SetField(Field.StandardString.ToString(), StandardString);
            updateStatement.SetField(Field.LocalizedString.ToString(), LocalizedString);
            updateStatement.AddWhere(new WhereClause(Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Type: {2}, StandardString: {3})", TableName, _Id.ToString(), this.Page, this.StandardString));
        }

        public void Delete()
        {
            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Id));

            // The delete goes by ID only, with no check that the row exists, and the log entry is
            // written either way.
            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted.)", TableName, Id.ToString()));
        }
    }
}
