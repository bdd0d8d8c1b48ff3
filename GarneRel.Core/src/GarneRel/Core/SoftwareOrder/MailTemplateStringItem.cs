/*
 * Represents one row of the MailTemplateString table, keyed by type, LCID and English text, and
 * writes changes back to that row. Save checks the required fields, asks
 * MailTemplateString.GetItemID whether another row already holds the same key, and then updates
 * the row whose ID matches. Delete removes that row. Both actions run through the shared static
 * SqlHelper and write a system log entry afterwards.
 */
using System;
using System.Data;
using System.Net.Mail;

using WhereClause = CodeEngine.Framework.QueryBuilder.WhereClause;
using GarneRel.Core.DAL;

namespace GarneRel.Core.SoftwareOrder {
    public class MailTemplateStringItem {

        public enum MailType {
            request,
            status,
            reject,
            approve
        }

        /// <summary>
        /// Each member's name, taken through ToString, is used as the database column name in the
        /// query builders, so renaming a member renames the column the SQL targets.
        /// </summary>
        [Flags]
        public enum Field {
            ID,
            Type,
            LCID,
            EnglishString,
            LocalizedString
        }

        /// <summary>
        /// One helper is kept per class and created from the global connection string when the type
        /// is first used.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "MailTemplateString";

        #region "Properties"

        /// <summary>
        /// Id is read-only and set only by the constructor, and it selects the row for Save and
        /// Delete.
        /// </summary>
        private int _Id = 0;
        public int Id { get { return _Id; } }

        private string _Type = string.Empty;
        public string Type { get { return _Type; } set { _Type = value; } }

        private int _LCID = 1033;
        public int LCID { get { return _LCID; } set { _LCID = value; } }

        private string _EnglishString = string.Empty;
        public string EnglishString { get { return _EnglishString; } set { _EnglishString = value; } }

        private string _LocalizedString = string.Empty;
        public string LocalizedString { get { return _LocalizedString; } set { _LocalizedString = value; } }

        #endregion "Properties"

        public MailTemplateStringItem(int id) {
            _Id = id;
        }

        public void Save() {
            if (Type == "") throw new System.ArgumentException("Missing value for property!", "Type");
            if (EnglishString == "") throw new System.ArgumentException("Missing value for property!", "EnglishString");

            // GetItemID returns 0 when no row has this key, and a match with this item's own Id is
            // allowed. For example, saving item 5 goes ahead when the lookup returns 5, but a
            // return of 8 throws.
            int existingId = MailTemplateString.GetItemID(this.Type, this.LCID, this.EnglishString);
            if (existingId != _Id && existingId != 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Type: {1}, EnglishString: {2})", TableName, this.Type, this.EnglishString));

            // Only an UPDATE is built, so Save changes an existing row and never inserts one. All
            // four data columns are written, not only the ones that changed.
            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();
            updateStatement.Table = string.Format("[{0}]", TableName);
            updateStatement.SetField(Field.Type.ToString(), Type);
            updateStatement.SetField(Field.LCID.ToString(), LCID);
            updateStatement.SetField(Field.EnglishString.ToString(), EnglishString);
            updateStatement.SetField(Field.LocalizedString.ToString(), LocalizedString);
            updateStatement.AddWhere(new WhereClause(Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Type: {2}, EnglishString: {3})", TableName, _Id.ToString(), this.Type, this.EnglishString));
        }


        public void Delete() {
            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted.)", TableName, Id.ToString()));
        }
    }
}
