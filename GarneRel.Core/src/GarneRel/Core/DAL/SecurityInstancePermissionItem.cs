/*
 * Holds one row of the SecurityInstancePermission table: an integer permission value granted to a
 * security group on one instance key of a system class. SecurityInstancePermission.GetAll builds
 * these objects from DataRows, passing the identity columns to the constructor and then assigning
 * Permissions. Save and Delete write to the database by Id and then remove the shared
 * "SecurityInstancePermissions" cache entry, so the next cached GetAll reloads the table and
 * rebuilds its static list. GetPermissions and GetPermissionType expand the stored integer through
 * Security.GetAllPermissionTypes.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlTypes;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;        
using System.Web;

namespace GarneRel.Core.DAL
{
    public class SecurityInstancePermissionItem
    {
        #region Private Members

        /// <summary>
        /// Member names double as column names: each is turned into a string with ToString() and
        /// used in SET and WHERE clauses and in DataRow lookups, so renaming a member changes the
        /// column the queries refer to.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID = 0,
            FK_SystemClassID = 1,
            FK_SecurityGroupID = 2,
            InstanceKey = 3,
            Permissions = 4
        }
      
        /// <summary>
        /// Shared by every instance and built from GlobalSettings.DBConnString when the class is
        /// first used.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "SecurityInstancePermission";
        
        private Int32 _Id = 0;
        private Int32 _SystemClassId = 0;
        private Int32 _SecurityGroupId = 0;
        /// <summary>
        /// The constructor does not set this, so it stays 0 until the loader or a caller assigns
        /// Permissions.
        /// </summary>
        private Int32 _Permissions = 0;
        private string _InstanceKey = "";

        #endregion
        
        #region Constructors

        /// <summary>
        /// Initializes an SecurityInstancePermissionItem object.
        /// </summary>
        public SecurityInstancePermissionItem(int id, int systemClassId, string instanceKey, int securityGroupId)
        {
            _Id = id;
            _SystemClassId = systemClassId;
            _InstanceKey = instanceKey;
            _SecurityGroupId = securityGroupId;
        }

        #endregion
        
        #region Properties
        
        /// <summary>
        /// Gets the ID.
        /// </summary>
        public int Id
        {
            get { return _Id; }            
        }

        /// <summary>
        /// Gets the SystemClassID.
        /// </summary>
        public int SystemClassId
        {
            get { return _SystemClassId; }            
        }
        
        /// <summary>
        /// Gets the SecurityGroupID.
        /// </summary>
        public int SecurityGroupId
        {
            get { return _SecurityGroupId; }            
        }

        /// <summary>
        /// Gets or sets the InstanceKey.
        /// </summary>
        public string InstanceKey
        {
            get { return _InstanceKey; }
            set { _InstanceKey = value; }
        }

        /// <summary>
        /// Gets or sets the Permissions.
        /// </summary>
        public int Permissions
        {
            get { return _Permissions; }
            set { _Permissions = value; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets a Dictionary with all permissions.
        /// </summary>
        public Dictionary<int, string> GetPermissions()
        {
            // Keys are the permission types' integer values and values are their names;
            // Dictionary.Add throws if GetAllPermissionTypes yields the same type twice.
            Dictionary<int, string> d = new Dictionary<int, string>();
            foreach (Security.PermissionType pt in Security.GetAllPermissionTypes(_Permissions))
            {
                d.Add((int)pt, pt.ToString());
            }
            return d;
        }

        /// <summary>
        /// Folds every type returned for _Permissions into one enum value with bitwise OR, starting
        /// from the enum's zero value; if no types are returned, the result is that zero value.
        /// </summary>
        public Security.PermissionType GetPermissionType()
        {
            Security.PermissionType p = default(Security.PermissionType);
            foreach (Security.PermissionType pt in Security.GetAllPermissionTypes(_Permissions))
            {
                p = p | pt;
            }
            return p;
        }

        /// <summary>
        /// Updates a SecurityInstancePermissionItem object's data in the database.
        /// </summary>
        public void Save()
        {
            // Only the Permissions column is written, on the row whose ID equals Id; InstanceKey,
            // SystemClassId and SecurityGroupId are not part of this update.
            UpdateQueryBuilder qb = new UpdateQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.SetField(SecurityInstancePermissionItem.Field.Permissions.ToString(), this.Permissions);
            qb.AddWhere(new WhereClause(SecurityInstancePermissionItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            string groupName = "";
            // The group is looked up only for the log text; a missing group leaves the name empty
            // instead of failing.
            Core.DAL.SecurityGroupItem group = Core.DAL.SecurityGroup.GetItem(this.SecurityGroupId);
            if (group != null)
            {
                groupName = group.Name;
            }
            // Clears the shared cache entry, so every user reloads it.
            Caching.RemoveCustom("SecurityInstancePermissions", SecurityInstancePermissionItem.TableName);
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Group: {2} / Permissions: {3})", TableName, _Id.ToString(), groupName, this.Permissions.ToString()));
        }

        /// <summary>
        /// Deletes an SecurityInstancePermissionItem object from the database.
        /// </summary>
        public void Delete()
        {
            // Removes the row by Id; nothing here checks that such a row existed first.
            DeleteQueryBuilder qb = new DeleteQueryBuilder();
            qb.Table = string.Format("[{0}]", TableName);
            qb.AddWhere(new WhereClause(SecurityInstancePermissionItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            string groupName = "";
            Core.DAL.SecurityGroupItem group = Core.DAL.SecurityGroup.GetItem(this.SecurityGroupId);
            if (group != null)
            {
                groupName = group.Name;
            }
            // Drops the shared cache entry so the deleted row no longer appears in cached results;
            // this object still holds its old values afterwards.
            Caching.RemoveCustom("SecurityInstancePermissions", SecurityInstancePermissionItem.TableName);
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (Group: {2})", TableName, this.Id.ToString(), groupName));
        }

        #endregion
    }
}
