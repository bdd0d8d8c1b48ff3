/*
 * Holds one Report row in memory and writes changes back to the table. Report.GetAll creates
 * instances with their ID and fills in the properties. Save updates the row with that ID after
 * checking that no other row uses the same ItemID. Delete removes the row with that ID. Both write
 * a system log entry after their statement runs.
 */
using System;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class ReportItem
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "Report";

        /// <summary>
        /// Member names are used as column names through ToString, so they must match the table's
        /// columns.
        /// </summary>
        [Flags]
        public  enum Field
        {
            ID,
            ItemID,
            Path,
            Name,
            Description,
            ParentItemID
        }

        //Private local variables

        private Int32 _Id = 0;
        private string _ItemID = "";
        private string _Path = "";
        private string _Name = "";
        private string _ParentItemID = "";
        private string _Description = "";

        //Properties
        public Int32 Id
        {
            // There is no setter: the ID is fixed by the constructor, and Save and Delete find the
            // row only by it.
            get { return _Id; }
        }

        public string ItemID
        {
            get { return _ItemID; }
            set { _ItemID = value; }
        }

        public string Path
        {
            get { return _Path; }
            set { _Path = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string ParentItemID
        {
            get { return _ParentItemID; }
            set { _ParentItemID = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        /// <summary>
        /// Save and Delete act on the row with this ID; nothing here checks that such a row exists.
        /// </summary>
        public ReportItem(Int32 id)
        {
            _Id = id;
        }

        public void Save()
        {
            // Only the empty string is refused.
            if (ItemID == "")
                throw new ArgumentException("Missing value for property!", "ItemID");

            // Report.GetItemID returns 0 when the ItemID is free, and otherwise the ID of the row
            // that has it. Example: this object has ID 5. If the ItemID belongs to row 5 or to no
            // row, the update goes ahead; if it belongs to row 9, Save throws.
            int itemID = Report.GetItemID(ItemID);

            if (itemID != _Id && itemID != 0)
                throw new DuplicateNameException(String.Format("{0} already exists! (Name: {1})", TableName, Name));

            UpdateQueryBuilder query = new UpdateQueryBuilder();
            query.Table = String.Format("[{0}]", TableName);

            // ParentItemID is written here, so changing it on the object is saved by
            // Save.
            query.SetField(ReportItem.Field.ItemID.ToString(), ItemID);
            query.SetField(ReportItem.Field.ParentItemID.ToString(), ParentItemID);
            query.SetField(ReportItem.Field.Path.ToString(), Path);
            query.SetField(ReportItem.Field.Name.ToString(), Name);
            query.SetField(ReportItem.Field.Description.ToString(), Description);

            // Every column is rewritten from the object. Properties that were never filled
            // overwrite the stored values with their empty-string defaults.
            query.AddWhere(new WhereClause(ReportItem.Field.ID.ToString(), Comparison.Equals, this.Id));
           
            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), Name));
        }
        public void Delete()
        {
            DeleteQueryBuilder query = new DeleteQueryBuilder();
            query.Table = String.Format("[{0}]", TableName);

            // The row is removed by ID only. The object keeps its values, which is why the log
            // line can still show Name.
            query.AddWhere(new WhereClause(ReportItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} {1} deleted! (Name: {2})", TableName, Id.ToString(), Name));
        }
    }
}
