/*
 * Stores one link row that pairs a page area with a security group in the PageAreaToSecurityGroup
 * table. The row has no ID of its own and is identified only by the two key values. A caller sets
 * both properties, then calls Save to insert the pair or Delete to remove it. Save first asks
 * PageAreaToSecurityGroup.ExistsItem whether the pair is already present and refuses it if so.
 * Both operations build SQL with the query builder, run it through the shared SqlHelper and then
 * write a debug-level system log entry.
 */
using System;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class PageAreaToSecurityGroupItem
    {
        /// <summary>
        /// Created once per class from the global connection string and shared by every instance.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "PageAreaToSecurityGroup";

        /// <summary>
        /// Each member name is also a column name, because the queries turn members into strings
        /// with ToString. Renaming a member changes the SQL column it targets.
        /// </summary>
        [Flags]
        public enum Field
        {
            FK_PageAreaID,
            FK_SecurityGroupID
        }

        //Private local variables
        private int _PageAreaID = 0;
        private int _SecurityGroupID = 0;

        //Properties
        public int FK_PageAreaID
        {
            get { return _PageAreaID; }
            set { _PageAreaID = value; }
        }


        public int FK_SecurityGroupID
        {
            get { return _SecurityGroupID; }
            set { _SecurityGroupID = value; }
        }

        public PageAreaToSecurityGroupItem()
        {}

        /// <summary>
        /// Save only inserts; there is no update, because the two key values are the whole identity
        /// of the row. If the pair exists, it throws DuplicateNameException before the table is
        /// touched, so a second Save on the same object fails.
        /// </summary>
        public void Save()
        {
            //Check if an item with the same combination already exists, throw custom exception if true.
            bool exists = PageAreaToSecurityGroup.ExistsItem(FK_PageAreaID, FK_SecurityGroupID);

            if (exists)
                throw new DuplicateNameException(String.Format("{0} already exists! (PageAreaID: {1} / SecurityGroupID: {2})", TableName, FK_PageAreaID.ToString(), FK_SecurityGroupID.ToString()));

            //Everything is fine, so we are going to save the new record.
            InsertQueryBuilder query = new InsertQueryBuilder();
            query.Table = String.Format("[{0}]", TableName);

            query.SetField(PageAreaToSecurityGroupItem.Field.FK_PageAreaID.ToString(), FK_PageAreaID);
            query.SetField(PageAreaToSecurityGroupItem.Field.FK_SecurityGroupID.ToString(), FK_SecurityGroupID);
            

            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} Link inserted (PageAreaID: {1} / SecurityGroupID: {2})", TableName, FK_PageAreaID.ToString(), FK_SecurityGroupID.ToString()), LogLevel.Debug);
        }
        /// <summary>
        /// Both key values become conditions of the delete, so the row is chosen by the exact pair.
        /// If neither property was set, the pair (0, 0) is targeted.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder query = new DeleteQueryBuilder();
            query.Table = String.Format("[{0}]", TableName);
            query.AddWhere(new WhereClause(PageAreaToSecurityGroupItem.Field.FK_PageAreaID.ToString(), Comparison.Equals, this.FK_PageAreaID));
            query.AddWhere(new WhereClause(PageAreaToSecurityGroupItem.Field.FK_SecurityGroupID.ToString(), Comparison.Equals, this.FK_SecurityGroupID));

            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            // This entry is logged after the statement runs, with no check on how many rows it
            // removed.
            Logging.AddNew(LogType.System, String.Format("{0} deleted! (PageAreaID: {1} / SecurityGroupID: {2})", TableName, FK_PageAreaID.ToString(), FK_SecurityGroupID.ToString()), LogLevel.Debug);
        }
    }
}
