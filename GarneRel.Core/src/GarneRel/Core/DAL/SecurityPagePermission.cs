/*
 * Reads and inserts SecurityPagePermission rows, each of which pairs a system page with a security
 * group and carries a permissions number. When Settings.AllowSecurityCaching is on, unfiltered
 * reads come from two shared layers: a DataTable of the whole table kept under a custom Caching
 * key, and the static allSecurityPages list built from it once and returned to later callers. The
 * lookups by group, by id and by page plus group then filter that shared list in memory; with
 * caching off, they send filtered queries to the database instead. Writes here and in
 * SecurityPagePermissionItem remove the cache entry, so the next unfiltered read reloads the table
 * and rebuilds the list.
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
    /// Class for the GarneRel Security Page Permission
    /// </summary>
    public class SecurityPagePermission
    {
        /// <summary>
        /// The static list below is shared by all requests and users in the process, like the
        /// cache it is filled from.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = SecurityPagePermissionItem.TableName;
        /// <summary>
        /// Null means not built yet; once set, GetAll(null) returns it as is until a reload of the
        /// cache entry clears it.
        /// </summary>
        private static IList<SecurityPagePermissionItem> allSecurityPages = null;

        /// <summary>
        /// Select all from SecurityPagePermission
        /// </summary>
        public static IList<SecurityPagePermissionItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // This is decided before selectStatement is replaced below, so only a call with no
            // statement at all uses the cache; any caller-supplied filter always runs against the
            // database.
            bool useCache = Settings.AllowSecurityCaching && selectStatement == null;
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + TableName + "]");

            List<SecurityPagePermissionItem> list = new List<SecurityPagePermissionItem>();

            System.Data.DataTable dt = null;

            // Add cache
            if (useCache)
            {
                // With caching on, the whole table is loaded once, shared by all users.
                if (Caching.GetCustom("SecurityPagePermissions", SecurityPagePermissionItem.TableName) == null)
                {
                    // The cache entry is missing, e.g. after a write removed it, so the whole
                    // table is read again and stored, and the static list is cleared so it is
                    // rebuilt from this fresh table rather than returning old rows.
                    SelectQueryBuilder sb = new SelectQueryBuilder();
                    sb.SelectFromTable("[" + TableName + "]");

                    Caching.AddCustom("SecurityPagePermissions", SecurityPagePermissionItem.TableName, SqlHelper.ExecuteDataTable(sb.BuildQuery()));

                    // Clear the static/global list
                    allSecurityPages = null;
                }
            }

            // The cached list is used only when the caller gave no selectStatement; a filtered
            // call goes to the database.
            if (useCache)
            {
                // Check the global/static list, before it is populated then don't populate on every request
                if (allSecurityPages != null)
                    return allSecurityPages;

                // This point is reached only when allSecurityPages is null: the rows are parsed
                // from the cached table and the result is stored so later calls skip this step.
                // The cached table is left undisposed because later calls read it again from the
                // cache.
                dt = (System.Data.DataTable)Caching.GetCustom("SecurityPagePermissions", SecurityPagePermissionItem.TableName);
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    // All four columns go through int.Parse, so a null or non-numeric value in any
                    // of them throws FormatException.
                    int id = int.Parse(row[SecurityPagePermissionItem.Field.ID.ToString()].ToString());
                    int systemPageId = int.Parse(row[SecurityPagePermissionItem.Field.FK_SystemPageID.ToString()].ToString());
                    int securityGroupId = int.Parse(row[SecurityPagePermissionItem.Field.FK_SecurityGroupID.ToString()].ToString());
                    SecurityPagePermissionItem pagePermission = new SecurityPagePermissionItem(id, systemPageId, securityGroupId);
                    pagePermission.Permissions = int.Parse(row[SecurityPagePermissionItem.Field.Permissions.ToString()].ToString());

                    list.Add(pagePermission);
                }

                // The same read-only instance is returned to every later caller until the cache
                // entry is reloaded.
                allSecurityPages = list.AsReadOnly();
            }
            else
            {
                // On this path the given statement, or an unfiltered one when caching is off, runs
                // directly, and its table is disposed after mapping.
                dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    int id = int.Parse(row[SecurityPagePermissionItem.Field.ID.ToString()].ToString());
                    int systemPageId = int.Parse(row[SecurityPagePermissionItem.Field.FK_SystemPageID.ToString()].ToString());
                    int securityGroupId = int.Parse(row[SecurityPagePermissionItem.Field.FK_SecurityGroupID.ToString()].ToString());
                    SecurityPagePermissionItem pagePermission = new SecurityPagePermissionItem(id, systemPageId, securityGroupId);
                    pagePermission.Permissions = int.Parse(row[SecurityPagePermissionItem.Field.Permissions.ToString()].ToString());

                    list.Add(pagePermission);
                }

                dt.Dispose();
            }

            return list.AsReadOnly();
        }

        /// <summary>
        /// Gets a collection of SecurityPagePermissions
        /// </summary>
        public static IList<SecurityPagePermissionItem> GetAll()
        {
            return GetAll(null);
        }
        

        /// <summary>
        /// Gets a collection of SecurityPagePermissions based of SecurityGroup
        /// </summary>
        public static IList<SecurityPagePermissionItem> GetAllBySecurityGroup(int securityGroupId)
        {
            // With caching on, the group's rows are picked from the shared list in memory; ToList
            // makes a new list, so changing the result does not touch the shared one.
            if (Settings.AllowSecurityCaching)
            {
                IList<SecurityPagePermissionItem> collection = GetAll(null);
                var pagePermissions = collection.Where(p => p.SecurityGroupId == securityGroupId);

                return pagePermissions.ToList();
            }
            else
            {
                // With caching off, a query filtered on FK_SecurityGroupID goes to the database.
                return GetByField(SecurityPagePermissionItem.Field.FK_SecurityGroupID, Comparison.Equals, securityGroupId);
            }
        }

        
        /// <summary>
        /// Select one SecurityPagePermission
        /// </summary>
        public static SecurityPagePermissionItem GetItem(int id)
        {
            if (Settings.AllowSecurityCaching)
            {
                IList<SecurityPagePermissionItem> collection = GetAll(null);
                var items = collection.Where(p => p.Id == id);

                // Returns the first row with this Id, or null; Count() and First() each walk the
                // filter.
                return items.Count() > 0 ? items.First() : null;
            }
            else
            {
                SelectQueryBuilder sb = new SelectQueryBuilder();
                sb.AddWhere(SecurityPagePermissionItem.Field.ID.ToString(), Comparison.Equals, id);

                IList<SecurityPagePermissionItem> list = SecurityPagePermission.GetAll(sb);
                if (list.Count > 0)
                {
                    return list[0];
                }
                return null;
            }
        }


        /// <summary>
        /// Select one SecurityPagePermission
        /// </summary>
        public static SecurityPagePermissionItem GetItem(int systemPageId, int securityGroupId)
        {
            // AddNew refuses a second row for the same page and group, so at most one match is
            // expected; the first match or null is returned.
            if (Settings.AllowSecurityCaching)
            {
                IList<SecurityPagePermissionItem> collection = GetAll(null);
                var items = collection.Where(p => p.SystemPageId == systemPageId && p.SecurityGroupId == securityGroupId);

                return items.Count() > 0 ? items.First() : null;
            }
            else
            {
                SelectQueryBuilder sb = new SelectQueryBuilder();
                sb.AddWhere(SecurityPagePermissionItem.Field.FK_SystemPageID.ToString(), Comparison.Equals, systemPageId);
                sb.AddWhere(SecurityPagePermissionItem.Field.FK_SecurityGroupID.ToString(), Comparison.Equals, securityGroupId);

                IList<SecurityPagePermissionItem> list = SecurityPagePermission.GetAll(sb);
                if (list.Count > 0)
                {
                    return list[0];
                }
                return null;
            }
        }

        
        /// <summary>
        /// Clean approach for getting a collection of Items by a specific field
        /// and a specific value
        /// </summary>
        public static IList<SecurityPagePermissionItem> GetByField(SecurityPagePermissionItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder sb = new SelectQueryBuilder();
            // This always goes to the database, even with caching on, because GetAll is given a
            // statement.
            sb.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(sb);
        }


        /// <summary>
        /// Insert a record into the SecurityPagePermission table
        /// </summary>
        public static SecurityPagePermissionItem AddNew(int systemPageId, int securityGroupId)
        {
            // Zero is treated as a missing id for both foreign keys.
            if (systemPageId == 0)
                throw new ArgumentException("Missing value for parameter!", "SystemPageID");

            if (securityGroupId == 0)
                throw new ArgumentException("Missing value for parameter!", "SecurityGroupID");

            // The duplicate check goes through GetItem, so with caching on it is made against the
            // shared list.
            if (GetItem(systemPageId, securityGroupId) != null)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists!", TableName));

            InsertQueryBuilder ib = new InsertQueryBuilder();
            ib.Table = string.Format("[{0}]", TableName);

            ib.SetField(SecurityPagePermissionItem.Field.FK_SystemPageID.ToString(), systemPageId);
            ib.SetField(SecurityPagePermissionItem.Field.FK_SecurityGroupID.ToString(), securityGroupId);
            // New rows start with Permissions 0; flags are set later through
            // SecurityPagePermissionItem.Save.
            ib.SetField(SecurityPagePermissionItem.Field.Permissions.ToString(), 0);

            SqlHelper.ExecuteNonQuery(ib.BuildQuery());

            // Get the group name
            string groupName = "";
            // The group is read only for the log text; an unknown group id leaves the name empty.
            SecurityGroupItem group = SecurityGroup.GetItem(securityGroupId);
            if (group != null)
            {
                groupName = group.Name;
            }

            Logging.AddNew(LogType.System, string.Format("{0} created! (System Page ID: {1} / Group: {2})", TableName, systemPageId.ToString(), groupName));

            // The shared cache entry is removed, so the static list is rebuilt for every user.
            Caching.RemoveCustom("SecurityPagePermissions", SecurityPagePermissionItem.TableName);

            // Once the cache entry is gone, the GetAll(null) inside GetItem reloads the table, so
            // the newly inserted row is found.
            return GetItem(systemPageId, securityGroupId);
        }

    }

}
