/*
 * Keeps one row per named service in the HostingService table, with its server, version, config
 * location and two timestamps. GetHostingServices maps result rows into instances. It always
 * parses Created but parses HeartBeat only when the column has text. Lookups go by service name
 * (first match or null) or by Id (a list). Exist counts by service name. Create and Update both
 * stamp Created and HeartBeat with the current local time, and UpdateHeartbeat refreshes HeartBeat
 * alone. Every write matches rows by ServiceName, and no log entries are written.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace GarneRel.Core.DAL
{
    public class HostingService
    {
        #region Static Variables

        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        static private string TableName = "HostingService";
        public static string _ServiceName = "Hosting Service";

        /// <summary>
        /// Member names double as column names in the queries and in the row mapping, and the
        /// implicit values run from 0 to 7.
        /// </summary>
        public enum Field
        {
            Id = 0,
            ServiceName,
            ServerName,
            Created,
            Version,
            HeartBeat,
            ConfigLocation,
            ProductVersion
        }
        #endregion

        #region Private Variables

        private int _id;

        private string _serviceName;

        private string _serverName;

        private DateTime _created;

        private string _version;

        /// <summary>
        /// When the HeartBeat column is empty, this keeps default(DateTime), which is
        /// DateTime.MinValue, so callers can use that value to detect "no heartbeat read".
        /// </summary>
        private DateTime _heartBeat;

        private string _configLocation;

        private string _productVersion;
        #endregion

        #region Public Properties

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string ServiceName
        {
            get { return _serviceName; }
            set { _serviceName = value; }
        }

        public string ServerName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }

        public DateTime Created
        {
            get { return _created; }
            set { _created = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public DateTime HeartBeat
        {
            get { return _heartBeat; }
            set { _heartBeat = value; }
        }

        public string ConfigLocation
        {
            get { return _configLocation; }
            set { _configLocation = value; }
        }

        public string ProductVersion
        {
          get { return _productVersion; }
            set { _productVersion= value; }
        }
        #endregion

        #region Constructors & Destructors

        #endregion

        #region Static Functions
        /// <summary>
        /// Each row is parsed field by field. Id and Created must be present and parseable, or
        /// int.Parse or DateTime.Parse throws and the whole call fails.
        /// </summary>
        static public List<HostingService> GetHostingServices(string sql)
        {
            List<HostingService> returnData = new List<HostingService>();
            DataTable dt = SqlHelper.ExecuteDataTable(sql);
            foreach (DataRow dr in dt.Rows)
            {
                HostingService newHostingService = new HostingService();
                newHostingService.Id = int.Parse(dr[HostingService.Field.Id.ToString()].ToString());
                newHostingService.ServiceName = dr[HostingService.Field.ServiceName.ToString()].ToString();
                newHostingService.ServerName = dr[HostingService.Field.ServerName.ToString()].ToString();
                // DateTime.Parse reads the text with the current culture. A null Created column
                // becomes an empty string and throws a FormatException.
                newHostingService.Created = DateTime.Parse(dr[HostingService.Field.Created.ToString()].ToString());
                newHostingService.Version = dr[HostingService.Field.Version.ToString()].ToString();
                newHostingService.ProductVersion = dr[HostingService.Field.ProductVersion.ToString()].ToString();
                string heartbeat= dr[HostingService.Field.HeartBeat.ToString()].ToString();
                // A database null reads as an empty string through ToString(), so this check skips
                // parsing for rows that have no heartbeat yet.
                if (heartbeat != "")
                {
                    newHostingService.HeartBeat = DateTime.Parse(dr[HostingService.Field.HeartBeat.ToString()].ToString());
                }
                newHostingService.ConfigLocation = dr[HostingService.Field.ConfigLocation.ToString()].ToString();
                returnData.Add(newHostingService);
            }
            dt.Dispose();
            return returnData;
        }

        static public HostingService GetFromServicename(string newServiceName)
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder query = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            query.SelectAllColumns();
            query.SelectFromTable(string.Format("[{0}]", TableName));
            query.AddWhere(Field.ServiceName.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newServiceName);

            List<HostingService> hostingServices = GetHostingServices(query.BuildQuery());
            // Only the first row is returned when several rows share the service name. No row
            // gives null.
            if(hostingServices.Count > 0)
            {
                return hostingServices[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Returns a list rather than a single item: it is empty when the Id is unknown and usually
        /// holds one entry.
        /// </summary>
        static public List<HostingService> GetFromId(int newId)
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder query = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            query.SelectAllColumns();
            query.SelectFromTable(string.Format("[{0}]", TableName));
            query.AddWhere(Field.Id.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newId);

            return GetHostingServices(query.BuildQuery());     
        }

        static public void Create(string newServiceName, string newServerName, string newVersion, string newProductVersion, string newConfigLocation)
        {
            CodeEngine.Framework.QueryBuilder.InsertQueryBuilder query = new CodeEngine.Framework.QueryBuilder.InsertQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            query.SetField(Field.ServiceName.ToString(), newServiceName);
            query.SetField(Field.ServerName.ToString(), newServerName);
            // Created and HeartBeat come from two separate DateTime.Now calls, so they can differ
            // by a few ticks. Both are local time converted to text by DateTimeConverter.
            query.SetField(Field.Created.ToString(), Utilities.DateTimeConverter.DatetimeValueToDatabaseString(DateTime.Now));
            query.SetField(Field.HeartBeat.ToString(), Utilities.DateTimeConverter.DatetimeValueToDatabaseString(DateTime.Now));
            query.SetField(Field.Version.ToString(), newVersion);
            query.SetField(Field.ConfigLocation.ToString(), newConfigLocation);
            query.SetField(Field.ProductVersion.ToString(), newProductVersion);
            SqlHelper.ExecuteNonQuery(query.BuildQuery());
        }

        /// <summary>
        /// Counts rows by service name only, matching the key that Update and UpdateHeartbeat use.
        /// </summary>
        static public bool Exist(string newServiceName)
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder query = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            query.SelectCount();
            query.SelectFromTable(string.Format("[{0}]", TableName));
            query.AddWhere(Field.ServiceName.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newServiceName);

            int count = SqlHelper.ExecuteScalar2<int>(query.BuildQuery());
            return count > 0;
        }

        static public void Update(string newServiceName, string newServerName, string newVersion, string newProductVersion, string newConfigLocation)
        {
            CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder query = new CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            // All rows with this service name are updated. A name with no row changes nothing, so
            // a caller must use Create for a new service.
            query.AddWhere(HostingService.Field.ServiceName.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newServiceName);
            query.SetField(Field.ServiceName.ToString(), newServiceName);
            query.SetField(Field.ServerName.ToString(), newServerName);
            // Created is overwritten with the current time on every update, so after an Update it
            // holds the time of the latest update, not of the first insert.
            query.SetField(Field.Created.ToString(), Utilities.DateTimeConverter.DatetimeValueToDatabaseString(DateTime.Now));
            query.SetField(Field.HeartBeat.ToString(), Utilities.DateTimeConverter.DatetimeValueToDatabaseString(DateTime.Now));
            query.SetField(Field.Version.ToString(), newVersion);
            query.SetField(Field.ConfigLocation.ToString(), newConfigLocation);
            query.SetField(Field.ProductVersion.ToString(), newProductVersion);
            SqlHelper.ExecuteNonQuery(query.BuildQuery());
        }

        /// <summary>
        /// Only HeartBeat is written, so version and config data stay as the last Create or Update
        /// left them. An unknown service name updates no row.
        /// </summary>
        static public void UpdateHeartbeat(string newServiceName)
        {
            CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder query = new CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            query.AddWhere(HostingService.Field.ServiceName.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newServiceName);
            query.SetField(Field.HeartBeat.ToString(), Utilities.DateTimeConverter.DatetimeValueToDatabaseString(DateTime.Now));
            SqlHelper.ExecuteNonQuery(query.BuildQuery());
        }
        #endregion
    }
}
