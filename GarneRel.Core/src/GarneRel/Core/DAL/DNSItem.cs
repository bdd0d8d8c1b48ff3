/*
 * Holds one DNS server record and writes changes back to DNSServer, or to the DEV_-prefixed table
 * in development mode. DNS.GetAll builds instances from existing rows. Save updates the row with
 * this ID after a duplicate-name check and encrypts the password only when it differs from the
 * stored value; Delete removes the row.
 */
using System;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Data;

namespace GarneRel.Core.DAL
{
    public class DNSItem
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Readonly, so this class builds the DEV_ form anew for each statement instead of changing
        /// the value.
        /// </summary>
        public static readonly string TableName = "DNSServer";

        [Flags]
        public enum Field
        {
            ID, ServerName, DomainName, UserName, UserPwd, CreatedDate
        }

        int _Id = 0;
        string _ServerName = "";
        string _DomainName = "";
        string _UserName = "";
        string _UserPwd = "";
        // The encrypted password as GetAll read it from the database.
        internal string _StoredPwd = "";
        DateTime _CreatedDate = DateTime.MinValue;

        public int Id { get { return _Id; } }
        public string ServerName { get { return _ServerName; } set { _ServerName = value; } }
        public string DomainName { get { return _DomainName; } set { _DomainName = value; } }
        public string UserName { get { return _UserName; } set { _UserName = value; } }
        public string UserPwd { get { return _UserPwd; } set { _UserPwd = value; } }
        /// <summary>
        /// There is no setter: the date is fixed by the constructor and Save does not write it.
        /// </summary>
        public DateTime CreatedDate { get { return _CreatedDate; } }

        /// <summary>
        /// An item built outside DNS.GetAll keeps _StoredPwd empty, so any non-empty password it
        /// holds is encrypted on save.
        /// </summary>
        public DNSItem(int id, DateTime createdDate)
        {
            _Id = id;
            _CreatedDate = createdDate;
        }

        public void Save()
        {
            if (ServerName == "") throw new ArgumentException("Missing value for property!", "ServerName");

            // A match on a different ID throws before anything is written.
            int idToCompare = DNS.GetItemID(this.ServerName);
            if (idToCompare != this._Id && idToCompare != 0) throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, ServerName));

            UpdateQueryBuilder sql = new UpdateQueryBuilder();
            
            // Check if the environment is set to development
            if (Settings.DevelopmentMode) sql.Table = string.Format("[{0}]", TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName);
            else sql.Table = string.Format("[{0}]", TableName);

            sql.SetField(Field.ServerName.ToString(), ServerName);
            sql.SetField(Field.DomainName.ToString(), DomainName);
            sql.SetField(Field.UserName.ToString(), UserName);
            // A password set since loading is encrypted; the stored encrypted value is written back
            // as it is.
            sql.SetField(Field.UserPwd.ToString(), UserPwd == _StoredPwd ? UserPwd : DPAPICrypt.Encrypt(UserPwd));
            sql.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(sql.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (ServerName: {2})", TableName, _Id.ToString(), ServerName));
        }

        public void Delete()
        {
            DeleteQueryBuilder sql = new DeleteQueryBuilder();
            
            // Check if the environment is set to development
            if (Settings.DevelopmentMode) sql.Table = string.Format("[{0}]", TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName);
            else sql.Table = string.Format("[{0}]", TableName);
            
            sql.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(sql.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (ServerName: {2})", TableName, Id.ToString(), ServerName));
        }
    }
}
