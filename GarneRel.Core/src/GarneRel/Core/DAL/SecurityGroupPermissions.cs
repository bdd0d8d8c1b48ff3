/*
 * Reads and creates named permission values that belong to security groups, returned as
 * SecurityGroupPermissionsItem objects. GetAll maps each row of the query result. The other
 * lookups first add where clauses for the ID, the group, or the name together with the group. A
 * name is unique only within its group, so the duplicate checks in AddNew and
 * SecurityGroupPermissionsItem.Save both go through GetItemID(name, securityGroupID). AddNew
 * inserts the row and then reads it back to get its ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class SecurityGroupPermissions
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        private static string TableName = SecurityGroupPermissionsItem.TableName;

        public static IList<SecurityGroupPermissionsItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            // The caller's builder gets this table set as its source; with no matching rows the
            // result is an empty read-only list.
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<SecurityGroupPermissionsItem> entityList = new List<SecurityGroupPermissionsItem>();

            DataTable entityTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow row in entityTable.Rows)
            {
                int id = int.Parse(row[SecurityGroupPermissionsItem.Field.ID.ToString()].ToString());

                SecurityGroupPermissionsItem entityItem = new SecurityGroupPermissionsItem(id);
                entityItem.Name = row[SecurityGroupPermissionsItem.Field.Name.ToString()].ToString();
                // FK_SecurityGroupID and Value are skipped when they are NULL, which leaves the
                // item's default of 0. Name has no such check, and a NULL name becomes an empty
                // string.
                if(row[SecurityGroupPermissionsItem.Field.FK_SecurityGroupID.ToString()] != DBNull.Value)
                    entityItem.FK_SecurityGroupID = int.Parse(row[SecurityGroupPermissionsItem.Field.FK_SecurityGroupID.ToString()].ToString());
                if(row[SecurityGroupPermissionsItem.Field.Value.ToString()] != DBNull.Value)
                    entityItem.Value = int.Parse(row[SecurityGroupPermissionsItem.Field.Value.ToString()].ToString());



                entityList.Add(entityItem);
            }

            entityTable.Dispose();
            return entityList.AsReadOnly();
        }

        /// <summary>
        /// Lists every permission of one group; an unknown group ID yields an empty list.
        /// </summary>
        public static IList<SecurityGroupPermissionsItem> GetAll(int securityGroupID)
        {
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(SecurityGroupPermissionsItem.Field.FK_SecurityGroupID.ToString(), Comparison.Equals, securityGroupID);


            return GetAll(query);
        } 

        public static SecurityGroupPermissionsItem GetItem(int id)
        {
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(SecurityGroupPermissionsItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<SecurityGroupPermissionsItem> entityList = GetAll(query);

            if (entityList.Count == 1)
            {
                return entityList[0];
            }
            else 
            { 
                return null;
            }
        }

        /// <summary>
        /// Both conditions are added, so the same name in another group is not returned. Example:
        /// name X exists in groups 2 and 5, and GetItem(X, 5) returns only the group 5 row; it
        /// returns null unless exactly one row matches.
        /// </summary>
        public static SecurityGroupPermissionsItem GetItem(string name, int securityGroupID)
        {
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(SecurityGroupPermissionsItem.Field.Name.ToString(), Comparison.Equals, name);
            query.AddWhere(SecurityGroupPermissionsItem.Field.FK_SecurityGroupID.ToString(), Comparison.Equals, securityGroupID);
            IList<SecurityGroupPermissionsItem> entityList = GetAll(query);

            if (entityList.Count == 1)
            {
                return entityList[0];
            }
            else 
            { 
                return null;
            }
        }

        /// <summary>
        /// Returns 0 when there is no single match, and otherwise the ID of the matching row.
        /// </summary>
        public static int GetItemID(string name, int securityGroupID)
        {
            SecurityGroupPermissionsItem entityItem = GetItem(name, securityGroupID);
            if (entityItem == null)
                return 0;
            else
                return entityItem.Id;
        }

        /// <summary>
        /// Only an empty name is refused. securityGroupID and value are stored as given, whereas
        /// Save refuses a group ID of 0 or less.
        /// </summary>
        public static SecurityGroupPermissionsItem AddNew(string name, int securityGroupID, int value)
        {
            //Make sure the required fields are not empty
            if (name == "")
                throw new ArgumentException("Missing value for parameter!", "Name");

            //See if this is a duplicate record. If yes throw custom exception
            if (GetItemID(name, securityGroupID) > 0)
                throw new DuplicateNameException(String.Format("{0} already exists! (Name: {1})", TableName, name));

            //Everything is fine, so we are going to insert the new record.
            InsertQueryBuilder query = new InsertQueryBuilder();
            query.Table = String.Format("[{0}]", TableName);
         
            query.SetField(SecurityGroupPermissionsItem.Field.Name.ToString(), name);
            query.SetField(SecurityGroupPermissionsItem.Field.FK_SecurityGroupID.ToString(), securityGroupID);
            query.SetField(SecurityGroupPermissionsItem.Field.Value.ToString(), value);

            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} created! (Name: {1})", TableName, name));

            // The row is read back by name and group to obtain its database-assigned ID.
            return GetItem(name, securityGroupID);
        }
    }
}
