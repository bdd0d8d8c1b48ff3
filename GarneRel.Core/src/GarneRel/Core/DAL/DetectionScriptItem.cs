/*
 * Holds one DetectionScript row in memory and writes edits or removal back through statements from
 * the query builder, sharing one static SQLHelper. Save validates Name, Type, Content length and
 * name uniqueness, then issues an UPDATE keyed by Id. Delete issues a DELETE keyed by Id. Both
 * write a system log entry after the statement runs. Id is fixed by the constructor and has no
 * setter, so an instance only ever addresses the row it was built for.
 */
using System;

namespace GarneRel.Core.DAL
{
    public class DetectionScriptItem
    {
        #region Static Variables

        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "DetectionScript";

        [Flags]
        public enum Field
        {
            ID = 0,
            Name = 1,
            Type = 2,
            Description = 3,
            Owner = 4,
            Content = 5,
            CreatedDate = 6
        }
        #endregion

        #region Public Properties

        public int Id
        {
            get
            {
                return _Id;
            }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public string Owner
        {
            get { return _Owner; }
            set { _Owner = value; }
        }

        public string Content
        {
            get { return _Content; }
            set { _Content = value; }
        }
        #endregion

        #region Private Variables
        private int _Id = 0;
        private string _Name = string.Empty;
        private string _Type = string.Empty;
        private string _Description = string.Empty;
        private string _Owner = string.Empty;
        private string _Content = string.Empty;

        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// The constructor sets only Id. The string properties start as string.Empty until a caller
        /// sets them.
        /// </summary>
        public DetectionScriptItem(int id)
        {
            _Id = id;
        }

        #endregion

        #region Public Functions

        public void Save()
        {
            // Only the exact empty string is rejected here. Whitespace-only names pass this check.
            if (Name == string.Empty) throw new ArgumentException("Missing value for property!", "Name");
            if (Type == string.Empty) throw new ArgumentException("Missing value for property!", "Type");
            // The limit counts characters. For example, 32767 characters pass and 32768 throw
            // before any lookup or write happens.
            if (Content.Length > 32767) throw new OverflowException("Script content exceeds 32Kb");
            int detectionScriptId = DetectionScript.GetItemID(Name);
            // A returned id equal to this item's Id means the name already belongs to this row,
            // and 0 is treated as no match. Any other id makes the new name a duplicate of another
            // row.
            if (detectionScriptId != _Id && detectionScriptId != 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, Name));

            CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder query = new CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            query.SetField(Field.Name.ToString(), Name);
            query.SetField(Field.Type.ToString(), Type);
            query.SetField(Field.Description.ToString(), Description);
            query.SetField(Field.Owner.ToString(), Owner);
            query.SetField(Field.Content.ToString(), Content);
            // The WHERE on ID limits the update to this item's row. An Id with no matching row
            // makes the update change nothing.
            query.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause(Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(query.BuildQuery());
            // This runs only after ExecuteNonQuery returns, so if the statement throws, nothing is
            // logged.
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), Name));
        }

        /// <summary>
        /// No validation is done before deleting. The logged Name is the in-memory value, not one
        /// read back from the table.
        /// </summary>
        public void Delete()
        {
            CodeEngine.Framework.QueryBuilder.DeleteQueryBuilder query = new CodeEngine.Framework.QueryBuilder.DeleteQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            query.AddWhere(new CodeEngine.Framework.QueryBuilder.WhereClause(Field.ID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(query.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Name: {2})", TableName, Id.ToString(), Name));
        }
        #endregion
    }
}
