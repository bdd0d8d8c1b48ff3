using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlTypes;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;        
using System.Web;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Static data access for per-group permissions on object instances. When security caching is
    /// on, the whole table is cached once for all users and also parsed into a static list.
    /// </summary>
    public class SecurityInstancePermission
    {
        /// <summary>
        /// This static list is shared by all users and requests, like the cache entry it is parsed
        /// from. It is cleared whenever that entry is reloaded.
        /// </summary>
        static IList<SecurityInstancePermissionItem> allSecurityInstances = null;
        #region Private Members
                
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        private static string TableName = SecurityInstancePermissionItem.TableName;
               
        #endregion
        
        #region Public Members
        
        /// <summary>
        /// Returns an IList of all SecurityInstancePermissionItem objects in the database.  You may
        /// specify an SQL WHERE clause to filter data.        
        /// </summary>
        /// <param name="selectStatement">SelectQueryBuilder object</param>
        /// <returns>IList</returns>
        public static IList<SecurityInstancePermissionItem> GetAll(SelectQueryBuilder selectStatement)
        {
            bool useCache = Settings.AllowSecurityCaching && selectStatement == null;
            if (selectStatement == null)
            {
                selectStatement = new SelectQueryBuilder();                
            }
            
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<SecurityInstancePermissionItem> data = new List<SecurityInstancePermissionItem>();
            DataTable dt = null;
            if (useCache)
            {
                // The cache entry is keyed by the table name, so all users share it.
                if (Caching.GetCustom("SecurityInstancePermissions", SecurityInstancePermissionItem.TableName) == null)
                {
                    SelectQueryBuilder qb = new SelectQueryBuilder();
                    qb.SelectFromTable("[" + TableName + "]");
                    // Caches the whole table without the caller's filter. Filters are then applied
                    // in memory by the other methods.
                    Caching.AddCustom("SecurityInstancePermissions", SecurityInstancePermissionItem.TableName, SqlHelper.ExecuteDataTable(qb.BuildQuery()));
                    // Clears the parsed list so the next step rebuilds it from the new table.
                    allSecurityInstances = null;
                }
            }

            if (useCache)
            {
                // The static list is returned only when the caller gave no selectStatement; a
                // filtered call goes to the database.
                if (allSecurityInstances != null)
                    return allSecurityInstances;

                // If the cache entry was evicted between the add above and this read, dt is null
                // and the loop throws.
                dt = (DataTable)Caching.GetCustom("SecurityInstancePermissions", SecurityInstancePermissionItem.TableName);
                
                foreach (DataRow dr in dt.Rows)
                {
                    int id = int.Parse(dr[SecurityInstancePermissionItem.Field.ID.ToString()].ToString());
                    int systemId = int.Parse(dr[SecurityInstancePermissionItem.Field.FK_SystemClassID.ToString()].ToString());
                    string instanceKey = dr[SecurityInstancePermissionItem.Field.InstanceKey.ToString()].ToString();
                    int securityGroupId = int.Parse(dr[SecurityInstancePermissionItem.Field.FK_SecurityGroupID.ToString()].ToString());

                    SecurityInstancePermissionItem item = new SecurityInstancePermissionItem(id, systemId, instanceKey, securityGroupId);

                    item.Permissions = int.Parse(dr[SecurityInstancePermissionItem.Field.Permissions.ToString()].ToString());

                    data.Add(item);
                }
                // Only this static field keeps the parsed list; the return below gives a new
                // wrapper around the same items.
                allSecurityInstances = data.AsReadOnly();
            }
            else
            {
                dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

                foreach (DataRow dr in dt.Rows)
                {
                    int id = int.Parse(dr[SecurityInstancePermissionItem.Field.ID.ToString()].ToString());
                    int systemId = int.Parse(dr[SecurityInstancePermissionItem.Field.FK_SystemClassID.ToString()].ToString());
                    string instanceKey = dr[SecurityInstancePermissionItem.Field.InstanceKey.ToString()].ToString();
                    int securityGroupId = int.Parse(dr[SecurityInstancePermissionItem.Field.FK_SecurityGroupID.ToString()].ToString());

                    SecurityInstancePermissionItem item = new SecurityInstancePermissionItem(id, systemId, instanceKey, securityGroupId);

                    item.Permissions = int.Parse(dr[SecurityInstancePermissionItem.Field.Permissions.ToString()].ToString());

                    data.Add(item);
                }
                dt.Dispose();
            }

            return data.AsReadOnly();            
        }


        /// <summary>
        /// Returns an IList of all SecurityInstancePermissionItem objects.        
        /// </summary>        
        /// <returns>IList</returns>
        public static IList<SecurityInstancePermissionItem> GetAll()
        {
            return GetAll((SelectQueryBuilder)null);
        }

        /// <summary>
        /// Returns an IList of all SecurityInstancePermissionItem objects of a system class and security group.                
        /// </summary>        
        /// <returns>IList</returns>
        public static IList<SecurityInstancePermissionItem> GetAllBySecurityGroup(int systemClassId, int securityGroupId)
        {
            if (Settings.AllowSecurityCaching)
            {
                // With caching on, filtering runs over the full cached list in memory instead of
                // in SQL.
                IList<SecurityInstancePermissionItem> old = GetAll(null);
                IEnumerable<SecurityInstancePermissionItem> ls =
                 from p in old
                 where p.SystemClassId == systemClassId && p.SecurityGroupId == securityGroupId                 
                 select p;

                // ToList returns a new, changeable list, unlike the read-only one from GetAll.
                return ls.ToList();
            }
            else
            {
                SelectQueryBuilder qb = new SelectQueryBuilder();
                qb.AddWhere(SecurityInstancePermissionItem.Field.FK_SystemClassID.ToString(), Comparison.Equals, systemClassId);
                qb.AddWhere(SecurityInstancePermissionItem.Field.FK_SecurityGroupID.ToString(), Comparison.Equals, securityGroupId);

                return GetAll(qb);
            }
            
        }

        /// <summary>
        /// Returns an IList of all SecurityInstancePermissionItem objects of a security group.                
        /// </summary>        
        /// <returns>IList</returns>
        public static IList<SecurityInstancePermissionItem> GetAllBySecurityGroup(int securityGroupId)
        {            
            if (Settings.AllowSecurityCaching)
            {
                IList<SecurityInstancePermissionItem> old = GetAll(null);
                IEnumerable<SecurityInstancePermissionItem> ls =
                 from p in old
                 where p.SecurityGroupId == securityGroupId
                 select p;

                return ls.ToList();
            }
            else
            {
                SelectQueryBuilder qb = new SelectQueryBuilder();                
                 qb.AddWhere(SecurityInstancePermissionItem.Field.FK_SecurityGroupID.ToString(), Comparison.Equals, securityGroupId);

                return GetAll(qb);
            }
        }
        /// <summary>
        /// Gets an SecurityInstancePermissionItem object from the database based on its ID.
        /// </summary>
        /// <param name="id">The ID of the SecurityInstancePermissionItem.</param>
        /// <returns>SecurityInstancePermissionItem</returns>
        public static SecurityInstancePermissionItem GetItem(int id)
        {
            if (Settings.AllowSecurityCaching)
            {
                IList<SecurityInstancePermissionItem> old = GetAll(null);
                IEnumerable<SecurityInstancePermissionItem> ls =
                from p in old
                where p.Id == id
                select p;

                // Returns the first match; duplicate IDs are not reported, unlike the link tables,
                // which return null.
                return (ls.Count() > 0 ? ls.First() : null);
            }
            else
            {
                SelectQueryBuilder qb = new SelectQueryBuilder();
                qb.AddWhere(SecurityInstancePermissionItem.Field.ID.ToString(), Comparison.Equals, id);
                IList<SecurityInstancePermissionItem> ls = GetAll(qb);
                if (ls.Count > 0)
                {
                    return ls[0];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Gets an SecurityInstancePermissionItem object from the database based on its instanceKey.
        /// </summary>
        /// <param name="systemClassId">The system class ID of the SecurityInstancePermissionItem.</param>
        /// <param name="instanceKey">The instance key of the SecurityInstancePermissionItem.</param>
        /// <param name="securityGroupId">The security group id of the SecurityInstancePermissionItem.</param>
        /// <returns>SecurityInstancePermissionItem</returns>
        public static SecurityInstancePermissionItem GetItem(int systemClassId, string instanceKey, int securityGroupId)
        {
            if (Settings.AllowSecurityCaching)
            {
                IList<SecurityInstancePermissionItem> old = GetAll(null);
                IEnumerable<SecurityInstancePermissionItem> ls =
                from p in old
                where p.SystemClassId == systemClassId && p.InstanceKey == instanceKey && p.SecurityGroupId == securityGroupId
                select p;

                return (ls.Count() > 0 ? ls.First() : null);
            }
            else
            {
                SelectQueryBuilder qb = new SelectQueryBuilder();
                qb.AddWhere(SecurityInstancePermissionItem.Field.FK_SystemClassID.ToString(), Comparison.Equals, systemClassId);
                qb.AddWhere(SecurityInstancePermissionItem.Field.InstanceKey.ToString(), Comparison.Equals, instanceKey);
                qb.AddWhere(SecurityInstancePermissionItem.Field.FK_SecurityGroupID.ToString(), Comparison.Equals, securityGroupId);
                IList<SecurityInstancePermissionItem> ls = GetAll(qb);
                if (ls.Count > 0)
                {
                    return ls[0];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Inserts a new SecurityInstancePermission object to the database
        /// </summary>
        /// <param name="systemClassId">The System Class ID.</param>
        /// <param name="instanceKey">The instance key.</param>
        /// <param name="securityGroupId">The security group ID.</param>
        /// <returns>SecurityInstancePermissionItem</returns>
        public static SecurityInstancePermissionItem AddNew(int systemClassId, string instanceKey, int securityGroupId)
        {
            // Validate
            if (systemClassId == 0)
            {
                throw new ArgumentException("Missing value for parameter!", "SystemClassID");
            }
            if (securityGroupId == 0)
            {
                throw new ArgumentException("Missing value for parameter!", "SecurityGroupID");
            }
            // Only the empty string is rejected; a null key passes this check.
            if (instanceKey == "")
            {
                throw new ArgumentException("Missing value for parameter!", "InstanceKey");
            }

            // Check for existing
            if (GetItem(systemClassId, instanceKey, securityGroupId) != null)
            {
                throw new DuplicateNameException(string.Format("{0} already exists!", TableName));
            }

            InsertQueryBuilder qb = new InsertQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.SetField(SecurityInstancePermissionItem.Field.FK_SystemClassID.ToString(), systemClassId);
            qb.SetField(SecurityInstancePermissionItem.Field.InstanceKey.ToString(), instanceKey);
            qb.SetField(SecurityInstancePermissionItem.Field.FK_SecurityGroupID.ToString(), securityGroupId);
            // A new row starts with no permissions; they are set later through
            // SecurityInstancePermissionItem.Save.
            qb.SetField(SecurityInstancePermissionItem.Field.Permissions.ToString(), 0);
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            string groupName = "";
            Core.DAL.SecurityGroupItem group = Core.DAL.SecurityGroup.GetItem(securityGroupId);
            if (group != null)
            {
                groupName = group.Name;
            }
            Logging.AddNew(LogType.System, string.Format("{0} created! (System Class ID: {1} / Group: {2})", TableName, systemClassId.ToString(), groupName));

            // Clears the shared cache entry, so every user reloads it.
            Caching.RemoveCustom("SecurityInstancePermissions", SecurityInstancePermissionItem.TableName);

            // The cache was just cleared, so this lookup reloads and includes the new row.
            return GetItem(systemClassId, instanceKey, securityGroupId);
        }        
        
        #endregion        
    }
}
