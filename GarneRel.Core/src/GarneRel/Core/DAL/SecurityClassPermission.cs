/*
 * Reads, creates, updates and deletes rows that link a system class to a security group with an
 * integer of permission flags. SecurityClassPermission holds the static lookups. GetAll either
 * runs the caller's query, or, when Settings.AllowSecurityCaching is on, caches the whole table
 * and keeps a read-only item list built from it. The other lookups filter that list in memory when
 * caching is on, and add WHERE clauses when it is off. SecurityClassPermissionItem carries one
 * row. Its Save and Delete, like AddNew, write through SqlHelper, log the change with the group's
 * name, and remove the cache entry so the next GetAll rebuilds it.
 */
using System;
using System.Data;
using System.Web;
using System.Collections.Generic;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Reflection;

using System.Linq;

namespace GarneRel.Core.DAL
{
    public class SecurityClassPermission
    {
        #region Member variables

        /// <summary>
        /// Shared by every lookup and by AddNew, and created from GlobalSettings.DBConnString when
        /// the class is first used.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        // Table name in database
        private static string TableName = SecurityClassPermissionItem.TableName;

        // Cache
        private static IList<SecurityClassPermissionItem> allSecurityClasses = null;

        #endregion

        #region GetAll()
        /// <summary>
        /// Returns a list of SecurityClassPermissions
        /// </summary>
        /// <returns>A list of SecurityClassPermissions</returns>
        public static IList<SecurityClassPermissionItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null statement becomes an empty one, so GetAll() with no arguments selects every
            // row.
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            // The table is set here on every call, so callers only add WHERE clauses; in the
            // caching branch this statement and any filter on it are not executed, and the whole
            // table is returned.
            selectStatement.SelectFromTable("[" + SecurityClassPermission.TableName + "]");

            List<SecurityClassPermissionItem> tmpList = new List<SecurityClassPermissionItem>();
            System.Data.DataTable dtb = null;
            // With caching on, the DataTable lives in the custom cache under this key pair, and
            // allSecurityClasses holds the items parsed from it.
            if (Settings.AllowSecurityCaching)
            {
                // Caching is enabled. Get all security roles from database and store them in cache

                if (Caching.GetCustom("SecurityClassPermissions", SecurityClassPermissionItem.TableName) == null)
                {
                    // Rebuild cache
                    SelectQueryBuilder selectAllSecurityClassesStatement = new SelectQueryBuilder();
                    selectAllSecurityClassesStatement.SelectFromTable("[" + SecurityClassPermission.TableName + "]");
                    // The rebuild always reads the full table through its own statement, whatever
                    // filter the caller passed.
                    Caching.AddCustom("SecurityClassPermissions", SecurityClassPermissionItem.TableName, SecurityClassPermission.SqlHelper.ExecuteDataTable(selectAllSecurityClassesStatement.BuildQuery()));
                    // Clearing the list makes the code below parse the fresh DataTable; otherwise
                    // items from before a Save, Delete or AddNew would outlive the cache removal.
                    allSecurityClasses = null;
                }

                // The parsed list is reused only while the cache entry it came from still exists.
                if (allSecurityClasses != null)
                    return allSecurityClasses;

                System.Data.DataTable cachedDataTable = (System.Data.DataTable)Caching.GetCustom("SecurityClassPermissions", SecurityClassPermissionItem.TableName);

                foreach (System.Data.DataRow dtr in cachedDataTable.Rows)
                {
                    // Each column is looked up by the Field member's name, read as text and
                    // parsed, so a value that is not an integer makes int.Parse throw
                    // FormatException.
                    int itmID = int.Parse(dtr[SecurityClassPermissionItem.Field.ID.ToString()].ToString());
                    int sysClassID = int.Parse(dtr[SecurityClassPermissionItem.Field.FK_SystemClassID.ToString()].ToString());
                    int secGroupID = int.Parse(dtr[SecurityClassPermissionItem.Field.FK_SecurityGroupID.ToString()].ToString());
                    SecurityClassPermissionItem itmSecurityClass = new SecurityClassPermissionItem(itmID, sysClassID, secGroupID);
                    // Permissions is not a constructor argument, so it is set through the property
                    // after construction.
                    itmSecurityClass.Permissions = int.Parse(dtr[SecurityClassPermissionItem.Field.Permissions.ToString()].ToString());
                    tmpList.Add(itmSecurityClass);
                }

                // The same item objects go to every caller until the cache is rebuilt, so setting
                // Permissions on one returned item changes what later callers see, even before
                // Save.
                SecurityClassPermission.allSecurityClasses = tmpList.AsReadOnly();
            }
            else
            {
                // Without caching, the caller's statement, including its WHERE clauses, goes
                // straight to the database on each call.
                dtb = SecurityClassPermission.SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
                foreach (System.Data.DataRow dtr in dtb.Rows)
                {
                    int itmID = int.Parse(dtr[SecurityClassPermissionItem.Field.ID.ToString()].ToString());
                    int sysClassID = int.Parse(dtr[SecurityClassPermissionItem.Field.FK_SystemClassID.ToString()].ToString());
                    int secGroupID = int.Parse(dtr[SecurityClassPermissionItem.Field.FK_SecurityGroupID.ToString()].ToString());
                    SecurityClassPermissionItem itmSecurityClass = new SecurityClassPermissionItem(itmID, sysClassID, secGroupID);
                    itmSecurityClass.Permissions = int.Parse(dtr[SecurityClassPermissionItem.Field.Permissions.ToString()].ToString());
                    tmpList.Add(itmSecurityClass);
                }
                // The DataTable is disposed only after all rows have been copied into items.
                dtb.Dispose();
            }

            return tmpList.AsReadOnly();
        }

        /// <summary>
        /// Returns a list of SecurityClassPermissions
        /// </summary>
        /// <returns>A list of SecurityClassPermission Ids</returns>
        public static IList<SecurityClassPermissionItem> GetAll()
        {
            // Passing null gives the unfiltered query described above.
            return GetAll(null);
        }
        #endregion

        #region SqlHelper methods
        /// <summary>
        /// Returns all rows for one security group: a LINQ filter over the cached list, or a WHERE
        /// on FK_SecurityGroupID when caching is off; an unknown group gives an empty list.
        /// </summary>
        public static IList<SecurityClassPermissionItem> GetAllBySecurityGroup(int securityGroupId)
        {
            if (Settings.AllowSecurityCaching)
            {
                IList<SecurityClassPermissionItem> items = GetAll();
                var result = from p in items
                             where p.SecurityGroupId == securityGroupId
                             select p;

                // ToList copies the matches, so the caller gets a new list rather than the cached
                // read-only one.
                return result.ToList();
            }
            else
            {
                // GetByField is only reached on this uncached path.
                return GetByField(SecurityClassPermissionItem.Field.FK_SecurityGroupID, Comparison.Equals, securityGroupId);
            }
        }

        /// <summary>
        /// Finds a row by primary key, from the cache or by a WHERE on ID; returns null when
        /// nothing matches.
        /// </summary>
        public static SecurityClassPermissionItem GetItem(int id)
        {
            if (Settings.AllowSecurityCaching)
            {
                IList<SecurityClassPermissionItem> items = GetAll();
                var result = from p in items
                             where p.Id == id
                             select p;

                // With duplicates in the cache the first match wins; with none the result is null.
                return result.Count() > 0 ? result.First() : null;
            }
            else
            {
                SelectQueryBuilder statement = new SelectQueryBuilder();
                statement.AddWhere(SecurityClassPermissionItem.Field.ID.ToString(), Comparison.Equals, id);
                IList<SecurityClassPermissionItem> objSecurityClasses = GetAll(statement);
                // Exactly one row is required, so both zero rows and more than one give null.
                if (objSecurityClasses.Count == 1)
                {
                    return objSecurityClasses[0];
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets the record by specified system class and security group.
        /// </summary>
        /// <param name="systemClassId">System class ID</param>
        /// <param name="securityGroupId">Security group ID</param>
        /// <returns>A SecurityClassPermissionItem object or null</returns>
        public static SecurityClassPermissionItem GetItem(int systemClassId, int securityGroupId)
        {
            // AddNew calls this to reject a second row for the same class and group pair, so both
            // branches must agree on what counts as a match.
            if (Settings.AllowSecurityCaching)
            {
                IList<SecurityClassPermissionItem> items = GetAll();
                var result = from p in items
                             where p.SystemClassId == systemClassId && 
                             p.SecurityGroupId == securityGroupId
                             select p;

                return result.Count() > 0 ? result.First() : null;
            }
            else
            {
                SelectQueryBuilder statement = new SelectQueryBuilder();
                statement.AddWhere(SecurityClassPermissionItem.Field.FK_SystemClassID.ToString(), Comparison.Equals, systemClassId);
                statement.AddWhere(SecurityClassPermissionItem.Field.FK_SecurityGroupID.ToString(), Comparison.Equals, securityGroupId);
                IList<SecurityClassPermissionItem> objSecurityClasses = GetAll(statement);
                // For example, if two rows share systemClassId 3 and securityGroupId 5, this
                // branch returns null, while the cached branch returns the first of them.
                if (objSecurityClasses.Count == 1)
                {
                    return objSecurityClasses[0];
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns a list of SecurityClassPermissions
        /// </summary>
        /// <param name="field">The field to check in database</param>
        /// <param name="operator">Determines how to check the field</param>
        /// <param name="compareValue">The value to check on in the database</param>
        /// <returns>An list of SecurityClassPermissions, that matches the expression</returns>
        private static IList<SecurityClassPermissionItem> GetByField(SecurityClassPermissionItem.Field field, Comparison @operator, object compareValue)
        {
            // Wraps one comparison in a new statement and hands it to GetAll, which adds the table
            // name.
            SelectQueryBuilder statement = new SelectQueryBuilder();
            statement.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(statement);
        }
        #endregion

        #region Database methods

        /// <summary>
        /// Adds a new row to table 'SecurityClassPermission' for the given system class and security group.
        /// </summary>
        /// <param name="systemClassId">System class ID</param>
        /// <param name="securityGroupId">Security group ID</param>
        public static SecurityClassPermissionItem AddNew(int systemClassId, int securityGroupId)
        {
            // 0 counts as a missing ID; negative values are not rejected here.
            if (systemClassId == 0)
                throw new ArgumentException("Missing value for parameter!", "SystemClassID");

            if (securityGroupId == 0)
                throw new ArgumentException("Missing value for parameter!", "SecurityGroupID");

            // Make sure item does not already exist
            if (GetItem(systemClassId, securityGroupId) != null)
                throw new System.Data.DuplicateNameException(String.Format("{0} already exists!", SecurityClassPermission.TableName));

            // The insert runs only after the duplicate check above.
            InsertQueryBuilder query = new InsertQueryBuilder();
            query.Table = String.Format("[{0}]", SecurityClassPermission.TableName);
            query.SetField(SecurityClassPermissionItem.Field.FK_SystemClassID.ToString(), systemClassId);
            query.SetField(SecurityClassPermissionItem.Field.FK_SecurityGroupID.ToString(), securityGroupId);
            // New rows start with Permissions 0, meaning no flags; callers set flags on the
            // returned item and call Save.
            query.SetField(SecurityClassPermissionItem.Field.Permissions.ToString(), 0);
            SecurityClassPermission.SqlHelper.ExecuteNonQuery(query.BuildQuery());

            // Log creation
            string groupName = "";
            // The group is looked up only for the log text; if no group is found, the message
            // carries an empty name.
            SecurityGroupItem group = SecurityGroup.GetItem(securityGroupId);
            if (group != null)
            {
                groupName = group.Name;
            }
            Logging.AddNew(LogType.System, String.Format("{0} created! (System Class ID: {1} / Group: {2})", TableName, systemClassId.ToString(), groupName));

            // The cache is cleared before the row is read back, so that with caching on the next
            // GetItem rebuilds the cache from the table and sees the new row.
            Caching.RemoveCustom("SecurityClassPermissions", SecurityClassPermissionItem.TableName);

            // Re-reading the row yields the database-assigned Id, which the insert does not
            // return.
            return GetItem(systemClassId, securityGroupId);
        }
        #endregion
    }

    /// <summary>
    /// Holds one row. Id, SystemClassId and SecurityGroupId are fixed at construction, and only
    /// Permissions can change.
    /// </summary>
    public class SecurityClassPermissionItem
    {
        #region Member variables

        #region Private
        private int _Id = 0;
        private int _SystemClassId = 0;
        private int _SecurityGroupId = 0;
        private int _Permissions = 0;
        /// <summary>
        /// A second helper on the same connection string, used by Save and Delete.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        #endregion

        #region Public
        // Table name in database
        public static readonly string TableName = "SecurityClassPermission";

        // Columns in database
        [FlagsAttribute]
        public enum Field
        {
            /// <summary>
            /// Member names double as column names through ToString, in both the SQL builders and
            /// the DataRow lookups, so renaming one changes both.
            /// </summary>
            ID,
            FK_SystemClassID,
            FK_SecurityGroupID,
            Permissions
        }
        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// The Id of this SecurityClass
        /// </summary>
        public int Id
        {
            get { return _Id; }
        }

        /// <summary>
        /// The ID of the System Class object to which the request applies.
        /// </summary>
        public int SystemClassId
        {
            get { return _SystemClassId; }
        }

        /// <summary>
        /// The ID of the security group to which this record applies.
        /// </summary>
        public int SecurityGroupId
        {
            get { return _SecurityGroupId; }
        }

        /// <summary>
        /// The permission flags of this instance.
        /// </summary>
        public int Permissions
        {
            get { return _Permissions; }
            // Setting this changes only the object; Save writes it to the database.
            set { _Permissions = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for class SecurityClassPermission
        /// </summary>
        /// <param name="id">The ID of this instance.</param>
        /// <param name="systemClassId">The system class ID of this instance.</param>
        /// <param name="securityGroupId">The security group ID of this instance.</param>
        public SecurityClassPermissionItem(int id, int systemClassId, int securityGroupId)
        {
            // Permissions starts at 0 until the caller sets it.
            _Id = id;
            _SystemClassId = systemClassId;
            _SecurityGroupId = securityGroupId;
        }

        #endregion

        /// <summary>
        /// Returns a dictionary of permission names and values for this
        /// instance of a security class permission.
        /// </summary>
        /// <returns>Dictionary</returns>
        public Dictionary<int, string> GetPermissions()
        {
            // Keys are the numeric enum values and values their names, one entry for each type
            // that Security.GetAllPermissionTypes returns for the stored integer.
            Dictionary<int, string> permissions = new Dictionary<int,string>();
            foreach (Security.PermissionType p in Security.GetAllPermissionTypes(this._Permissions))
            {
                permissions.Add((int)p, p.ToString());
            }
            return permissions;
        }

        /// <summary>
        /// Gets the permission for this instance as an PermissionType enum type.
        /// 
        /// This is useful if you want to combine the gotten permission type with another: 
        /// Settings.GetPermissionType() | Logging.GetPermissionType()
        /// </summary>
        /// <returns></returns>
        public Security.PermissionType GetPermissionType()
        {
            // Starts from None and ORs in each type found; for example, types with values 1 and 4
            // give a combined value of 5, and an empty result stays None.
            Security.PermissionType permissions = Security.PermissionType.None;
            foreach (Security.PermissionType permType in Security.GetAllPermissionTypes(this._Permissions))
            {
                permissions |= permType;
            }
            return permissions;
        }

        /// <summary>
        /// Saves the current instance.
        /// </summary>
        public void Save()
        {
            // Only the Permissions column is written, so the class, group and Id stay as inserted.
            UpdateQueryBuilder query = new UpdateQueryBuilder();
            query.Table = String.Format("[{0}]", SecurityClassPermissionItem.TableName);
            query.SetField(SecurityClassPermissionItem.Field.Permissions.ToString(), this.Permissions);
            // The row is matched by Id alone; if no row has that Id, nothing is updated, and the
            // log entry and cache removal still follow.
            query.AddWhere(new WhereClause(SecurityClassPermissionItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            // Log update
            string groupName = "";
            SecurityGroupItem group = SecurityGroup.GetItem(this.SecurityGroupId);
            if (group != null)
            {
                groupName = group.Name;
            }

            Logging.AddNew(LogType.System, String.Format("{0} {1} updated! (Group: {2} / Permissions: {3})",
                TableName, this._Id.ToString(), groupName, this.Permissions.ToString()));

            // Removing the cache entry makes the next GetAll reload the table and drop the stale
            // item list.
            Caching.RemoveCustom("SecurityClassPermissions", SecurityClassPermissionItem.TableName);
        }

        /// <summary>
        /// Deletes the current instance from the database.
        /// </summary>
        public void Delete()
        {
            // Deletes by Id only; this object stays usable in memory afterwards, but a later Save
            // would update no row.
            DeleteQueryBuilder query = new DeleteQueryBuilder();
            query.Table = String.Format("[{0}]", SecurityClassPermissionItem.TableName);
            query.AddWhere(new WhereClause(SecurityClassPermissionItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            // Log deletion
            string groupName = "";
            SecurityGroupItem group = SecurityGroup.GetItem(this.SecurityGroupId);
            if (group != null)
            {
                groupName = group.Name;
            }
            Logging.AddNew(LogType.System, String.Format("{0} {1} deleted! (Group: {2})", TableName, this.Id.ToString(), groupName));

            // Without this, cached lookups would keep returning the deleted row.
            Caching.RemoveCustom("SecurityClassPermissions", SecurityClassPermissionItem.TableName);
        }

    }
}
