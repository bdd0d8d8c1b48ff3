/*
 * Holds one SecurityGroup row and writes changes to it back to the database. Id is fixed at
 * construction, while Name and Roles can be set before Save updates both columns for that Id; Save
 * and Delete each log their action through Logging.AddNew. Delete first removes the class,
 * instance, page, page area and group permission rows tied to the group, then the group row
 * itself. The Field enum's member names serve as column names for the queries here and in
 * SecurityGroup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Class for the GarneRel Security Group
    /// </summary>
    public class SecurityGroupItem
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "SecurityGroup";

        [FlagsAttribute]
        public enum Field
        {
            /// <summary>
            /// Each member's ToString() is used as the column name, so renaming a member changes
            /// the column queried.
            /// </summary>
            ID, Name, Roles, CreatedDate
        }

        /// <summary>
        /// A new list is built on each call, so callers may change it; Name and Roles are the
        /// fields returned.
        /// </summary>
        public static List<Field> SearchFields()
        {
            List<Field> selectFields = new List<Field>();
            selectFields.Add(Field.Name);
            selectFields.Add(Field.Roles);

            return selectFields;
        }

        public static List<Field> SortFields()
        {
            List<Field> selectFields = new List<Field>();
            selectFields.Add(Field.Name);

            return selectFields;
        }

        private int _Id = 0;
        private string _Name = "";
        private string _Roles = "";

        public int Id
        {
            get { return _Id; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Roles
        {
            get { return _Roles; }
            set { _Roles = value; }
        }

        /// <summary>
        /// The id is taken as given and not checked against the database; SecurityGroup.GetAll
        /// passes the row's ID.
        /// </summary>
        public SecurityGroupItem(int id)
        {
            _Id = id;
        }

        public void Save()
        {
            // Name is required because it is the key for the uniqueness check below.
            if (Name == "")
                throw new ArgumentException("Missing value for property!", "Name");

            int id = SecurityGroup.GetItemID(Name);
            // GetItemID gives 0 when no group has this name. Example: saving item 5 under a name
            // held by item 7 throws, while a name held by item 5 itself, or by no group, passes.
            if (id != _Id && id != 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, Name));

            UpdateQueryBuilder ub = new UpdateQueryBuilder();
            ub.Table = string.Format("[{0}]", TableName);

            ub.SetField(SecurityGroupItem.Field.Name.ToString(), Name);
            ub.SetField(SecurityGroupItem.Field.Roles.ToString(), Roles);

            ub.AddWhere(new WhereClause(SecurityGroupItem.Field.ID.ToString(), Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(ub.BuildQuery());

            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), Name));
        }

        public string[] GetRoles()
        {
            // Null or empty Roles gives an empty array instead of a split.
            if (!string.IsNullOrEmpty(_Roles))
            {
                char[] delimiters = new char[] { ',', ';' };
                // Commas and semicolons both separate roles and empty pieces are dropped, but
                // spaces are kept: "Admin;;Editor," gives ["Admin","Editor"], while "Admin,
                // Editor" gives ["Admin"," Editor"].
                return _Roles.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
            }

            return new string[] { };
        }

        /// <summary>
        /// Delete a record from the SecurityGroup table
        /// </summary>
        public void Delete()
        {

            /*
             * First delete the class permissions, if they exist
             */
            IList<SecurityClassPermissionItem> listSecClassPerm = SecurityClassPermission.GetAllBySecurityGroup(Id);
            // Dependent rows are removed first, so no permission row still holds this group's id
            // once the group row is gone.
            foreach (SecurityClassPermissionItem scp in listSecClassPerm)
            {
                scp.Delete();
            }


            /*
             * Second delete the instance permissions, if they exist
             */
            IList<SecurityInstancePermissionItem> listSecInstPerm = SecurityInstancePermission.GetAllBySecurityGroup(Id);
            foreach (SecurityInstancePermissionItem scp in listSecInstPerm)
            {
                scp.Delete();
            }


            /*
             * Third delete the page permissions, if they exist
             */
            IList<SecurityPagePermissionItem> listPagePerm = SecurityPagePermission.GetAllBySecurityGroup(Id);
            foreach (SecurityPagePermissionItem spp in listPagePerm)
            {
                spp.Delete();
            }


            /*
             * Fourth delete the page to groups, if they exist
             */
            IList<PageAreaToSecurityGroupItem> listPageArea = PageAreaToSecurityGroup.GetByField(PageAreaToSecurityGroupItem.Field.FK_SecurityGroupID, Comparison.Equals, Id);
            foreach (PageAreaToSecurityGroupItem scp in listPageArea)
            {
                scp.Delete();
            }


            /*
             * Delete the SecurityGroupPermission
             */
            IList<SecurityGroupPermissionsItem> permissions = SecurityGroupPermissions.GetAll(this.Id);
            foreach (SecurityGroupPermissionsItem p in permissions)
            {
                p.Delete();
            }

            
            /*
             * Delete the SecurityGroup row from the database
             */
            DeleteQueryBuilder db = new DeleteQueryBuilder();
            // The group row is removed last, after every row fetched above that refers to its Id.
            db.Table = string.Format("[{0}]", TableName);
            db.AddWhere(new WhereClause(SecurityGroupItem.Field.ID.ToString(), Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(db.BuildQuery());

            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Name: {2})", TableName, Id.ToString(), Name));
        }


    }

}
