/*
 * Holds one security group permission row and updates or deletes it by ID. Instances come from
 * SecurityGroupPermissions.GetAll or AddNew. Save requires a non-empty Name and a positive
 * FK_SecurityGroupID and refuses a Name that another row in the same group already uses. It then
 * rewrites all three columns. Delete removes the row by ID, and both methods log to the system log
 * afterwards.
 */
using System;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class SecurityGroupPermissionsItem
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "SecurityGroupPermissions";

        /// <summary>
        /// Member names are used as column names through ToString.
        /// </summary>
        [Flags]
        public  enum Field
        {
            ID,
            FK_SecurityGroupID,
            Name,
            Value
        }

        //Private local variables

        private Int32 _Id = 0;
        private Int32 _FK_SecurityGroupID = 0;
        private string _Name = string.Empty;
        private Int32 _Value = 0;

        //Properties
        public Int32 Id
        {
            get { return _Id; }
        }

        public Int32 FK_SecurityGroupID
        {
            get { return _FK_SecurityGroupID; }
            set { _FK_SecurityGroupID = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public Int32 Value
        {
            get { return _Value; }
            set { _Value = value; }    
        }

        /// <summary>
        /// Save and Delete act on the row with this ID; the other properties start at 0 or an empty
        /// string.
        /// </summary>
        public SecurityGroupPermissionsItem(Int32 id)
        {
            _Id = id;
        }

        public void Save()
        {
            if (Name == "")
                throw new ArgumentException("Missing value for property!", "Name");
            
            // This rule applies only here; AddNew accepts any group ID.
            if (FK_SecurityGroupID <= 0)
                throw new ArgumentException("Missing value for property!", "FK_SecurityGroupID");

            // The lookup uses the target group. Example: this row has ID 4 and is given a name
            // that row 11 already uses in that group, so Save throws. If only row 4 or no row has
            // the name, the update goes ahead.
            int permissionsID = SecurityGroupPermissions.GetItemID(Name, FK_SecurityGroupID);

            if (permissionsID != _Id && permissionsID != 0)
                throw new DuplicateNameException(String.Format("{0} already exists for this security group! (Name: {1})", TableName, Name));

            UpdateQueryBuilder query = new UpdateQueryBuilder();
            query.Table = String.Format("[{0}]", TableName);

            // The group ID is rewritten too, so changing FK_SecurityGroupID moves the permission
            // to that group.
            query.SetField(SecurityGroupPermissionsItem.Field.FK_SecurityGroupID.ToString(), FK_SecurityGroupID);
            query.SetField(SecurityGroupPermissionsItem.Field.Name.ToString(), Name);
            query.SetField(SecurityGroupPermissionsItem.Field.Value.ToString(), Value);
            
            query.AddWhere(new WhereClause(SecurityGroupPermissionsItem.Field.ID.ToString(), Comparison.Equals, this.Id));
           
            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), Name));
        }

        public void Delete()
        {
            DeleteQueryBuilder query = new DeleteQueryBuilder();
            query.Table = String.Format("[{0}]", TableName);

            // The row is removed by ID only; the object keeps its values for the log line.
            query.AddWhere(new WhereClause(SecurityGroupPermissionsItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} {1} deleted! (Name: {2})", TableName, Id.ToString(), Name));
        }
    }
}
