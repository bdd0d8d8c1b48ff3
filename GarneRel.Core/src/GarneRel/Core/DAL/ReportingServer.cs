/*
 * Reads and creates reporting server rows and returns them as ReportingServerItem objects. Lookups
 * go through GetAll, which sets the table on the query and maps each row. It also copies the
 * stored password into the item's internal _StoredPwd, so ReportingServerItem.Save can tell an
 * untouched password from a changed one. When Settings.DevelopmentMode is on, reads and inserts
 * use the table name with a DEV_ prefix. AddNew stores the password encrypted with
 * DPAPICrypt.Encrypt and reads the new row back by its ServerURL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class ReportingServer
    {
        /// <summary>
        /// AddNew stores the chosen member by its name, IIS or Custom, as text; the item exposes it
        /// as a plain string.
        /// </summary>
        public enum AuthenticationMode
        {
            IIS,
            Custom
        }

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        
        /// <summary>
        /// This field is static and not read-only. In development mode GetAll rewrites it with the
        /// DEV_ prefix, and the new value stays for all later calls, including AddNew's messages
        /// and log text.
        /// </summary>
        private static string TableName = ReportingServerItem.TableName;

        public static IList<ReportingServerItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            //Use Development table instead of live?
            if (Settings.DevelopmentMode)
                TableName = TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName;

            // In development mode this is already the DEV_ name at this point. The StartsWith
            // check stops the prefix being added again: for example, ReportingServer becomes
            // DEV_ReportingServer once and stays that way.
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<ReportingServerItem> entityList = new List<ReportingServerItem>();

            DataTable entityTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow row in entityTable.Rows)
            {
                int id = int.Parse(row[ReportingServerItem.Field.ID.ToString()].ToString());

                ReportingServerItem entityItem = new ReportingServerItem(id);
                entityItem.ServerURL = row[ReportingServerItem.Field.ServerURL.ToString()].ToString();
                entityItem.UserName = row[ReportingServerItem.Field.UserName.ToString()].ToString();
                // The value is the stored, encrypted text; nothing here decrypts it.
                entityItem.UserPwd = row[ReportingServerItem.Field.UserPwd.ToString()].ToString();
                // Recording the loaded value lets Save write it back unchanged instead of
                // encrypting it a second time.
                entityItem._StoredPwd = entityItem.UserPwd;
                entityItem.AuthenticationMode = row[ReportingServerItem.Field.AuthenticationMode.ToString()].ToString();

                entityList.Add(entityItem);
            }

            entityTable.Dispose();
            return entityList.AsReadOnly();
        }
        public static IList<ReportingServerItem> GetAll()
        {
            return GetAll(null);
        }

        public static ReportingServerItem GetItem(int id)
        {
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(ReportingServerItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<ReportingServerItem> entityList = GetAll(query);

            // Null means either no row or more than one row has this ID.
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
        /// ServerURL acts as the unique key: AddNew and ReportingServerItem.Save both refuse a URL
        /// that another row already holds.
        /// </summary>
        public static ReportingServerItem GetItem(string serverURL)
        {
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(ReportingServerItem.Field.ServerURL.ToString(), Comparison.Equals, serverURL);

            IList<ReportingServerItem> entityList = GetAll(query);

            if (entityList.Count == 1)
            {
                return entityList[0];
            }
            else 
            { 
                return null;
            }
        }

        public static IList<ReportingServerItem> GetByField(ReportingServerItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(query);
        }

        /// <summary>
        /// Only an empty serverURL is refused as missing. A URL already held by exactly one row
        /// throws DuplicateNameException.
        /// </summary>
        public static ReportingServerItem AddNew(string serverURL, string userName, string password, AuthenticationMode authenticationMode)
        {
            //Make sure the required fields are not empty
            if (serverURL == "")
                throw new ArgumentException("Missing value for parameter!", "serverURL");

            //See if this is a duplicate record. If yes throw custom exception
            if (GetItem(serverURL) != null)
                throw new DuplicateNameException(String.Format("{0} already exists! (ServerURL: {1})", TableName, serverURL));

            //Everything is fine, so we are going to insert the new record.
            InsertQueryBuilder query = new InsertQueryBuilder();

            // GetItem has already run GetAll above, so in development mode TableName carries the
            // prefix by now, and the StartsWith test leaves it as it is.
            if (Settings.DevelopmentMode)
                query.Table = String.Format("[{0}]", TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName);
            else
                query.Table = String.Format("[{0}]", TableName);

            query.SetField(ReportingServerItem.Field.ServerURL.ToString(), serverURL);
            query.SetField(ReportingServerItem.Field.UserName.ToString(), userName);
            // Only the encrypted form is written; the plain password is not stored anywhere in
            // this class.
            query.SetField(ReportingServerItem.Field.UserPwd.ToString(), DPAPICrypt.Encrypt(password));
            query.SetField(ReportingServerItem.Field.AuthenticationMode.ToString(), authenticationMode.ToString());

            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} created! (ServerName: {1} )", TableName, serverURL));

            // The returned item holds the encrypted password in UserPwd, with a matching
            // _StoredPwd.
            return GetItem(serverURL);
        }
    }
}
