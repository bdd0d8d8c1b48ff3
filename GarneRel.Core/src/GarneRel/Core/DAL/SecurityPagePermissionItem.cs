/*
 * Holds one SecurityPagePermission row: page and group ids fixed at construction and a settable
 * permissions number. GetPermissions and GetPermissionType both turn that number into
 * Security.PermissionType values via Security.GetAllPermissionTypes, the first as id/name pairs
 * and the second as one combined value. Save and Delete write to the row by Id, log the change
 * with the group's name, and remove the SecurityPagePermissions cache entry, so
 * SecurityPagePermission rereads the table on its next unfiltered call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Class for the GarneRel System Page Security Setting item
    /// </summary>
    public class SecurityPagePermissionItem
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "SecurityPagePermission";

        [FlagsAttribute]
        public enum Field
        {
            /// <summary>
            /// Member names are used as column names through ToString().
            /// </summary>
            ID, FK_SystemPageID, FK_SecurityGroupID, Permissions
        }

        private int _Id = 0;
        private int _SystemPageId = 0;
        private int _SecurityGroupId = 0;
        private int _Permissions = 0;

        public int Id
        {
            get { return _Id; }
        }

        public int SystemPageId
        {
            get { return _SystemPageId; }
        }

        public int SecurityGroupId
        {
            get { return _SecurityGroupId; }
        }

        /// <summary>
        /// Only Permissions can be set; setting it changes nothing in the database until Save runs.
        /// </summary>
        public int Permissions
        {
            get { return _Permissions; }
            set { _Permissions = value; }
        }

        public SecurityPagePermissionItem(int id, int systemPageId, int securityGroupId)
        {
            _Id = id;
            _SystemPageId = systemPageId;
            _SecurityGroupId = securityGroupId;
        }

        /// <summary>
        /// Create a dictionary object based on the permissions
        /// </summary>
        public Dictionary<int, string> GetPermissions()
        {
            Dictionary<int, string> result = new Dictionary<int, string>();
            
            // Get the string values from the numbers
            foreach (Security.PermissionType enumVar in Security.GetAllPermissionTypes(_Permissions))
            {
                // Keyed by the enum's numeric value; Dictionary.Add throws if the same value comes
                // back twice.
                result.Add((int)enumVar, enumVar.ToString());
            }

            return result;
        }

        public Security.PermissionType GetPermissionType()
        {
            // Starting from 0 and OR-ing each type in means that no types gives 0.
            Security.PermissionType result = 0;
            foreach (Security.PermissionType enumVar in Security.GetAllPermissionTypes(_Permissions))
            {
                result |= enumVar;
            }

            return result;
        }

        /// <summary>
        /// Update this specific SecurityPagePermission
        /// </summary>
        public void Save()
        {
            UpdateQueryBuilder ub = new UpdateQueryBuilder();
            ub.Table = string.Format("[{0}]", TableName);

            // Only the Permissions column is written; the page and group ids stay as stored.
            ub.SetField(SecurityPagePermissionItem.Field.Permissions.ToString(), Permissions);

            ub.AddWhere(new WhereClause(SecurityPagePermissionItem.Field.ID.ToString(), Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(ub.BuildQuery());

            // Get the group name
            string groupName = "";
            // The group is read only for the log text; an unknown group id logs an empty name.
            SecurityGroupItem group = SecurityGroup.GetItem(SecurityGroupId);
            if (group != null)
            {
                groupName = group.Name;
            }

            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Group: {2} / Permissions: {3})", TableName, _Id.ToString(), groupName, Permissions.ToString()));

            // Clears the shared cached table, so every user reads the new flags.
            Caching.RemoveCustom("SecurityPagePermissions", SecurityPagePermissionItem.TableName);
        }

       
        /// <summary>
        /// Delete a record from the SecurityPagePermission table
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder db = new DeleteQueryBuilder();
            db.Table = string.Format("[{0}]", TableName);
            db.AddWhere(new WhereClause(SecurityPagePermissionItem.Field.ID.ToString(), Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(db.BuildQuery());

            // Get the group name
            string groupName = "";
            SecurityGroupItem group = SecurityGroup.GetItem(SecurityGroupId);
            if (group != null)
            {
                groupName = group.Name;
            }

            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Group: {2})", TableName, Id.ToString(), groupName));

            // Removing the entry makes the next GetAll(null) reload the table without this row.
            Caching.RemoveCustom("SecurityPagePermissions", SecurityPagePermissionItem.TableName);
        }

    }

}
