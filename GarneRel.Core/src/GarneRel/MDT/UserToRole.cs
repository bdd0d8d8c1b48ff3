using System.Data;
using System.Diagnostics;
using System.Data.SqlClient;
using System.DirectoryServices.AccountManagement;
using GarneRel.Core;
using GarneRel.Core.DAL;

namespace GarneRel.MDT
{
    /// <summary>
    /// Tracks which user owns which deployment role in the UserToRole table. It uses the general
    /// portal connection string, not the deployment one.
    /// </summary>
    public static class UserToRole
    {
        /// <summary>
        /// Assigns Username as owner of the role
        /// </summary>
        /// <param name="userName">Username</param>
        /// <param name="roleID">Role ID</param>
        public static void LinkOwner(string userName, int roleID)
        {
            GarneRel.Core.Logging.AddNew(LogType.MDTRole, "Adding user as owner of role with ID: '" + roleID + "'.", LogLevel.Debug);

            // No column list is given, so this relies on the table's column order being username
            // first and then role ID.
            string SQLQuery = "INSERT INTO UserToRole VALUES('" + Query.EscapeSqlValue(userName) + "'," + roleID + ")";
            SqlHelper.ExecuteNonQuery(SQLQuery);
        }

        /// <summary>
        /// Removes role owner from the security record.
        /// </summary>
        /// <param name="roleID">Role ID</param>
        public static void ClearRoleLinks(int roleID)
        {
            GarneRel.Core.Logging.AddNew(LogType.MDTRole, "Clearing links between users and the role with ID: '" + roleID + "'.", LogLevel.Debug);

            // Removes every owner of the role. It is called after the role row itself has been
            // deleted.
            string SQLQuery = "DELETE FROM UserToRole WHERE RoleID=" + roleID;
            SqlHelper.ExecuteNonQuery(SQLQuery);
        }

        /// <summary>
        /// Gets owner of the role based on the specified role ID.
        /// </summary>
        /// <param name="roleID">Role ID</param>
        /// <returns>Username if specified role exists; otherwise an empty string.</returns>
        public static string GetOwnerName(int roleID)
        {
            GarneRel.Core.Logging.AddNew(LogType.MDTRole, "Getting owner of the role with ID: '" + roleID + "'.", LogLevel.Debug);

            string SQLQuery = "SELECT UserName FROM UserToRole WHERE RoleID = " + roleID;
            DataTable dt = SqlHelper.ExecuteDataTable(SQLQuery);
            // When several owners exist, only the first row returned is reported. Its order is not
            // fixed, since there is no ORDER BY.
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0]["UserName"].ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// Gets owner of the role based on the specified user name.
        /// </summary>
        /// <param name="userName">User name</param>
        /// <returns>A datatable of role.</returns>
        public static DataTable GetOwnerRoles(string userName)
        {
            //Get all role lnks for given user
            string SQLQuery = "SELECT RoleID FROM UserToRole WHERE UserName = '" + Query.EscapeSqlValue(userName) + "'";
            return SqlHelper.ExecuteDataTable(SQLQuery);
        }

        /// <summary>
        /// Clear linked user roles.
        /// </summary>
        /// <param name="userName">User name</param>
        public static void ClearUserLinks(string userName)
        {
            // The user name is written to the log unescaped, as it was given.
            GarneRel.Core.Logging.AddNew(LogType.MDTRole, "Clearing links between roles and the user with name: '" + userName + "'.", LogLevel.Debug);

            string SQLQuery = "DELETE FROM UserToRole WHERE UserName='" + Query.EscapeSqlValue(userName) + "'";
            SqlHelper.ExecuteNonQuery(SQLQuery);
        }

        private static GarneRel.Core.DAL.SQLHelper SqlHelper = new GarneRel.Core.DAL.SQLHelper(GarneRel.Core.GlobalSettings.DBConnString);
    }
}
