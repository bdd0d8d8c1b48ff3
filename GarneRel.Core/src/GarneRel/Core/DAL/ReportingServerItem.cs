/*
 * Holds one reporting server row and writes it back by ID. Instances come from
 * ReportingServer.GetAll, which fills the properties with the stored, encrypted password and
 * records that password in _StoredPwd. Save rejects an empty ServerURL or one owned by a different
 * row, picks the live or DEV_ table from Settings.DevelopmentMode, and updates every column.
 * Delete removes the row by ID, choosing the table the same way. Each writes a system log entry
 * afterwards.
 */
using System;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;


namespace GarneRel.Core.DAL
{
    public class ReportingServerItem
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        public static readonly string TableName = "ReportingServer";

        /// <summary>
        /// Member names are used as column names through ToString.
        /// </summary>
        [Flags]
        public  enum Field
        {
            ID,
            ServerURL,
            UserName,
            UserPwd,
            AuthenticationMode
        }

        //Private local variables

        private Int32 _Id = 0;
        private string _ServerURL = "";
        private string _UserName = "";
        /// <summary>
        /// After loading this holds encrypted text; Save treats any other value assigned by a
        /// caller as plain text.
        /// </summary>
        private string _UserPwd = "";
        // The encrypted password as GetAll read it from the database.
        internal string _StoredPwd = "";
        private string _AuthenticationMode = "";

        //Properties
        public Int32 Id
        {
            get { return _Id; }
        }

        public string ServerURL
        {
            get { return _ServerURL; }
            set { _ServerURL = value; }
        }

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        public string UserPwd
        {
            get { return _UserPwd; }
            set { _UserPwd = value; }
        }

        public string AuthenticationMode
        {
            get { return _AuthenticationMode; }
            set { _AuthenticationMode = value; }
        }

        /// <summary>
        /// An instance built directly keeps _StoredPwd empty. On Save a non-empty UserPwd is then
        /// encrypted, while an empty UserPwd equals _StoredPwd and is written as an empty string.
        /// </summary>
        public ReportingServerItem(Int32 id)
        {
            _Id = id;
        }

        public void Save()
        {
            if (ServerURL == "")
                throw new ArgumentException("Missing value for property!", "ServerURL");

            //Query for an item with the same ServerURL
            ReportingServerItem entity = ReportingServer.GetItem(ServerURL);
            // GetItem returns null unless exactly one row has this URL. Example: this object has
            // ID 3. If the URL belongs to row 3 the update goes ahead; if it belongs to row 8,
            // Save throws.
            if (entity != null && entity.Id != this._Id && entity.Id != 0)
                throw new DuplicateNameException(String.Format("{0} already exists! (ServerURL: {1})", TableName, ServerURL));

            // TableName is read-only here, so the DEV_ prefix is applied to a local string each
            // time rather than stored.
            UpdateQueryBuilder query = new UpdateQueryBuilder();

            //Use Development table instead of live?
            if (Settings.DevelopmentMode)
                query.Table = String.Format("[{0}]", TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName);
            else
                query.Table = String.Format("[{0}]", TableName);

            query.SetField(ReportingServerItem.Field.ServerURL.ToString(), ServerURL);
            query.SetField(ReportingServerItem.Field.UserName.ToString(), UserName);
            // UserPwd is encrypted when it was set since loading. An object loaded through GetAll
            // holds the stored encrypted value, which is written back as it is.
            query.SetField(ReportingServerItem.Field.UserPwd.ToString(), UserPwd == _StoredPwd ? UserPwd : DPAPICrypt.Encrypt(UserPwd));
            query.SetField(ReportingServerItem.Field.AuthenticationMode.ToString(), AuthenticationMode);

            // All columns of the row with this ID are overwritten from the object's current
            // values.
            query.AddWhere(new WhereClause(ReportingServerItem.Field.ID.ToString(), Comparison.Equals, this.Id));
           
            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} {1} updated! (ServerURL: {2})", TableName, _Id.ToString(), ServerURL));
        }

        public void Delete()
        {
            DeleteQueryBuilder query = new DeleteQueryBuilder();

            //Use Development table instead of live?
            if (Settings.DevelopmentMode)
                query.Table = String.Format("[{0}]", TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName);
            else
                query.Table = String.Format("[{0}]", TableName);

            // The row is removed by ID only, from whichever table the development-mode check
            // chose.
            query.AddWhere(new WhereClause(ReportingServerItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} {1} deleted! (ServerURL: {2})", TableName, Id.ToString(), ServerURL));
        }
    }
}
