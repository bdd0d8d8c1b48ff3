/*
 * Reads and inserts rows of the SecurityGroup table through static methods that share one
 * SQLHelper. Every read, whether by id, by name or by any field, builds a SelectQueryBuilder and
 * ends in GetAll(SelectQueryBuilder). That method sets the table, runs the query and maps each row
 * to a SecurityGroupItem. AddNew uses the same path before inserting, to reject a name already
 * taken, and after, to return the stored row with its database id.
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
    /// Class for the GarneRel Security Group
    /// </summary>
    public class SecurityGroup
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = SecurityGroupItem.TableName;

        /// <summary>
        /// Select all from SecurityGroup
        /// </summary>
        public static IList<SecurityGroupItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // No statement means no filter or ordering, so every row is returned.
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            // The table is set here, so callers only add WHERE and ORDER BY parts.
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<SecurityGroupItem> list = new List<SecurityGroupItem>();

            System.Data.DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (System.Data.DataRow row in dt.Rows)
            {
                // ID goes through int.Parse, so a non-numeric ID throws FormatException; Name and
                // Roles use ToString, which turns a database null into an empty string.
                int id = int.Parse(row[SecurityGroupItem.Field.ID.ToString()].ToString());
                SecurityGroupItem securityGroup = new SecurityGroupItem(id);
                securityGroup.Name = row[SecurityGroupItem.Field.Name.ToString()].ToString();
                securityGroup.Roles = row[SecurityGroupItem.Field.Roles.ToString()].ToString();

                list.Add(securityGroup);
            }

            dt.Dispose();
            return list.AsReadOnly();
        }

        /// <summary>
        /// Gets a collection of SecurityGroups
        /// </summary>
        public static IList<SecurityGroupItem> GetAll(SecurityGroupItem.Field orderByField)
        {
            SelectQueryBuilder sb = new SelectQueryBuilder();
            sb.SelectFromTable(TableName);
            // Rows come back ascending by the column named like the enum member, e.g. Field.Name
            // sorts by the Name column.
            sb.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

            return GetAll(sb);
        }

        /// <summary>
        /// Gets a collection of SecurityGroups
        /// </summary>
        public static IList<SecurityGroupItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Select one SecurityGroup
        /// </summary>
        public static SecurityGroupItem GetItem(int id)
        {
            SelectQueryBuilder sb = new SelectQueryBuilder();
            // Only the first matching row is returned; no match gives null.
            sb.AddWhere(SecurityGroupItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<SecurityGroupItem> list = SecurityGroup.GetAll(sb);
            if (list.Count > 0)
            {
                return list[0];
            }
            return null;
        }

        /// <summary>
        /// Select one SecurityGroup
        /// </summary>
        public static SecurityGroupItem GetItem(string name)
        {
            SelectQueryBuilder sb = new SelectQueryBuilder();
            sb.AddWhere(SecurityGroupItem.Field.Name.ToString(), Comparison.Equals, name);

            IList<SecurityGroupItem> list = SecurityGroup.GetAll(sb);
            if (list.Count > 0)
            {
                return list[0];
            }
            return null;
        }

        /// <summary>
        /// Select the ID from one SecurityGroup
        /// </summary>
        public static int GetItemID(string name)
        {
            SecurityGroupItem item = SecurityGroup.GetItem(name);
            // 0 means no group has this name, which AddNew and SecurityGroupItem.Save test for.
            if (item == null)
                return 0;

            return item.Id;
        }

        /// <summary>
        /// Clean approach for getting a collection of Items by a specific field
        /// and a specific value
        /// </summary>
        public static IList<SecurityGroupItem> GetByField(SecurityGroupItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder sb = new SelectQueryBuilder();
            // The enum name is used as the column, so (Field.Roles, Comparison.Equals, "x")
            // selects rows whose Roles equals "x".
            sb.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(sb);
        }

        /// <summary>
        /// Insert a record into the SecurityGroup table
        /// </summary>
        public static SecurityGroupItem AddNew(string name, string roles)
        {
            if (name == "")
                throw new ArgumentException("Missing value for parameter!", "Name");

            // Names are kept unique: an existing group with this name stops the insert.
            if (GetItemID(name) > 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name));

            InsertQueryBuilder ib = new InsertQueryBuilder();
            ib.Table = string.Format("[{0}]", TableName);
            ib.SetField(SecurityGroupItem.Field.Name.ToString(), name);
            ib.SetField(SecurityGroupItem.Field.Roles.ToString(), roles);

            // Only Name and Roles are written; ID is left to the database.
            SqlHelper.ExecuteNonQuery(ib.BuildQuery());

            Logging.AddNew(LogType.System, string.Format("{0} created! (Name: {1})", TableName, name));
            // The new id is not known here, so the row is read back by name, which the check above
            // keeps unique.
            return GetItem(name);
        }
    }

}
