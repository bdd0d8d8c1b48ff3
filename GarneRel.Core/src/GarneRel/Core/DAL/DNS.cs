/*
 * Reads and creates DNS server records and returns them as DNSItem objects. GetAll is the only
 * reader: the lookups by ID, by server name and by field each build a WHERE condition and pass it
 * through GetAll. AddNew rejects a duplicate server name, inserts the row, then reads it back by
 * name so the returned item carries its database ID. In development mode the table name gets a
 * DEV_ prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class DNS
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// This copy of DNSItem.TableName is not readonly. GetAll rewrites it to the DEV_ form in
        /// development mode, and later calls and log messages keep that form.
        /// </summary>
        private static string TableName = DNSItem.TableName;

        public static IList<DNSItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            
            // Check if the environment is set to development
            if (Settings.DevelopmentMode) TableName = TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName;

            // Because the prefixed name stays in the static field, the StartsWith test is what
            // stops a second call from producing DEV_DEV_DNSServer.
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<DNSItem> sets = new List<DNSItem>();

            DataTable dt_sets = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow dr in dt_sets.Rows)
            {
                // int.Parse and DateTime.Parse throw on text that does not parse, such as a null
                // column, which reads as an empty string, so one bad row fails the whole call.
                int id = int.Parse(dr[DNSItem.Field.ID.ToString()].ToString());
                DateTime createDate = DateTime.Parse(dr[DNSItem.Field.CreatedDate.ToString()].ToString());
                DNSItem item = new DNSItem(id, createDate);
                item.ServerName = dr[DNSItem.Field.ServerName.ToString()].ToString();
                item.DomainName = dr[DNSItem.Field.DomainName.ToString()].ToString();
                item.UserName = dr[DNSItem.Field.UserName.ToString()].ToString();
                item.UserPwd = dr[DNSItem.Field.UserPwd.ToString()].ToString();
                // Keeps the password as it was read, so DNSItem.Save can tell whether the caller
                // has replaced it.
                item._StoredPwd = item.UserPwd;
                
                sets.Add(item);
            }
            dt_sets.Dispose();

            return sets.AsReadOnly();
        }

        public static IList<DNSItem> GetAll()
        {
            return GetAll(null);
        }

        public static DNSItem GetItem(int id)
        {
            SelectQueryBuilder sql = new SelectQueryBuilder();
            sql.AddWhere(DNSItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<DNSItem> sets = GetAll(sql);
            // Only an exact single match counts; zero rows and several rows both give null.
            if (sets.Count == 1) { return sets[0]; }
            else { return null; }
        }

        public static DNSItem GetItem(String servername)
        {
            SelectQueryBuilder sql = new SelectQueryBuilder();
            sql.AddWhere(DNSItem.Field.ServerName.ToString(), Comparison.Equals, servername);

            IList<DNSItem> sets = GetAll(sql);
            if (sets.Count == 1) { return sets[0]; }
            else { return null; }
        }

        /// <summary>
        /// Returns 0 when no single row matches; AddNew and DNSItem.Save treat 0 as the name being
        /// free.
        /// </summary>
        public static int GetItemID(string name)
        {
            DNSItem item = GetItem(name);

            if (item == null) return 0;

            return item.Id;
        }

        public static IList<DNSItem> GetByField(DNSItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder sql = new SelectQueryBuilder();
            sql.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(sql);
        }

        public static DNSItem AddNew(string servername, string domainName)
        {
            if (servername == "") throw new ArgumentException("Missing value for parameter!", "servername");
            if (domainName == "") throw new ArgumentException("Missing value for parameter!", "domainName");
            // The read-back at the end also looks the item up by server name, so a null result
            // follows if the name does not then match exactly one row.
            if (GetItemID(servername) > 0) throw new DuplicateNameException(string.Format("{0} already exists! (ServerName: {1})", TableName, servername));

            InsertQueryBuilder sql = new InsertQueryBuilder();

            // Check if the environment is set to development
            if (Settings.DevelopmentMode) sql.Table = string.Format("[{0}]", TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName);
            else sql.Table = string.Format("[{0}]", TableName);

            sql.SetField(DNSItem.Field.ServerName.ToString(), servername);
            sql.SetField(DNSItem.Field.DomainName.ToString(), domainName);
            // User name and password start empty and can be filled in later through DNSItem.Save.
            sql.SetField(DNSItem.Field.UserName.ToString(), "");
            sql.SetField(DNSItem.Field.UserPwd.ToString(), "");
            // The creation time comes from the local clock at insert; DNSItem.Save never rewrites
            // it.
            sql.SetField(DNSItem.Field.CreatedDate.ToString(), DateTime.Now);
            SqlHelper.ExecuteNonQuery(sql.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created! (ServerName: {1} )", TableName, servername));

            return GetItem(servername);
        }
    }
}
