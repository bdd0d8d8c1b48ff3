/*
 * Reads and writes rows of the HostedServices table, each linked to a hosting service through its
 * HostingService_id column. GetHostingServices runs any SQL and maps all six columns into new
 * instances. The name lookups build a select on Name, optionally also on HostingService_id, and
 * return the first row or null. Exist counts rows by name alone. Create inserts a row, and Update
 * rewrites Version, ProductVersion and Endpoint of the row matched by both name and hosting
 * service id. Unlike the other DAL classes here, instances have a settable Id, no explicit
 * constructor, and no log entries are written.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace GarneRel.Core.DAL
{
    public class HostedServices
    {
        #region Static Variables

        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        static private string TableName = "HostedServices";

        /// <summary>
        /// The members have implicit values 0 to 5, and their names are used directly as column
        /// names in every query and in the row mapping.
        /// </summary>
        public enum Field
        {
            Id = 0,
            Name,
            Version,
            Endpoint,
            HostingService_id,
            ProductVersion
        }
         #endregion

        #region Public Properties

        public int Id
        {
            get{ return _id;}
            set{ _id = value; }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public string Endpoint
        {
            get { return _endpoint; }
            set { _endpoint = value; }
        }

        public int HostingService_id
        {
            get { return _hostingService_id; }
            set { _hostingService_id = value; }
        }

        /// <summary>
        /// This is an auto-property. Like the other string fields, it is null until it is assigned.
        /// </summary>
        public string ProductVersion
        {
            get;
            set;
        }

        #endregion

        #region Private Variables

        private int _id;

        private string _name;

        private string _version;

        private string _endpoint;

        private int _hostingService_id;

        #endregion

        #region Constructors & Destructors

        #endregion

        #region Static Functions
        /// <summary>
        /// Every column named in Field must be present in the result set, because each one is read
        /// by name. The list returned is a plain, mutable List, and it is empty when no rows come
        /// back.
        /// </summary>
        static public List<HostedServices> GetHostingServices(string sql)
        {
            List<HostedServices> returnData = new List<HostedServices>();
            DataTable dt = SqlHelper.ExecuteDataTable(sql);
            foreach (DataRow dr in dt.Rows)
            {
                HostedServices newHostedService = new HostedServices();
                newHostedService.Id = int.Parse(dr[HostedServices.Field.Id.ToString()].ToString());
                newHostedService.Name = dr[HostedServices.Field.Name.ToString()].ToString();
                newHostedService.Version = dr[HostedServices.Field.Version.ToString()].ToString();
                newHostedService.ProductVersion=dr[HostedServices.Field.ProductVersion.ToString()].ToString();
                newHostedService.Endpoint = dr[HostedServices.Field.Endpoint.ToString()].ToString();
                // A null HostingService_id turns into an empty string, which int.Parse rejects
                // with a FormatException, so this column must always have a value.
                newHostedService.HostingService_id = int.Parse(dr[HostedServices.Field.HostingService_id.ToString()].ToString());
                returnData.Add(newHostedService);
            }
            dt.Dispose();
            return returnData;
        }

        static public HostedServices GetFromName(string newName)
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder query = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            query.SelectAllColumns();
            query.SelectFromTable(string.Format("[{0}]", TableName));
            query.AddWhere(Field.Name.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newName);

            List<HostedServices> hostedServices = GetHostingServices(query.BuildQuery());
            // No ordering is added here, so when several rows share a name, the row returned is
            // whichever one comes first in the result.
            if(hostedServices.Count > 0)
            {
                return hostedServices[0];
            }
            else
                return null;
        }

        static public HostedServices GetFromNameHostingServiceId(string newName,int newHostingServiceId)
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder query = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            query.SelectAllColumns();
            query.SelectFromTable(string.Format("[{0}]", TableName));
            query.AddWhere(Field.Name.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newName);
            // Both conditions are added to the same query, so the same name can be looked up
            // separately under each hosting service.
            query.AddWhere(Field.HostingService_id.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newHostingServiceId);

            List<HostedServices> hostedServices = GetHostingServices(query.BuildQuery());
            if (hostedServices.Count > 0)
            {
                return hostedServices[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Nothing here checks for an existing row, and Id is left to the database. Exist can be
        /// consulted before choosing Create or Update.
        /// </summary>
        static public void Create(string newName, string newVersion, string newProductVersion, string newEndpoint, int newHostingServiceId)
        {
            CodeEngine.Framework.QueryBuilder.InsertQueryBuilder query = new CodeEngine.Framework.QueryBuilder.InsertQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            query.SetField(Field.Name.ToString(), newName);
            query.SetField(Field.Version.ToString(), newVersion );
            query.SetField(Field.ProductVersion.ToString(), newProductVersion);
            query.SetField(Field.Endpoint.ToString(), newEndpoint);
            query.SetField(Field.HostingService_id.ToString(), newHostingServiceId);

            SqlHelper.ExecuteNonQuery(query.BuildQuery());
        }

        /// <summary>
        /// This counts by name across all hosting services. Update matches name and hosting service
        /// id together, so a true result here does not guarantee that Update will find a row.
        /// </summary>
        static public bool Exist(string newName)
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder query = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            query.SelectCount();
            query.SelectFromTable(string.Format("[{0}]", TableName));
            query.AddWhere(Field.Name.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newName);

            int count = SqlHelper.ExecuteScalar2<int>(query.BuildQuery());
            return count > 0;
        }

        static public void Update(string newName, string newVersion, string newProductVersion, string newEndpoint, int newHostingServiceId)
        {
            CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder query = new CodeEngine.Framework.QueryBuilder.UpdateQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            // The row is located by hosting service id and name. If no row matches, the statement
            // changes nothing and no error is raised here.
            query.AddWhere(HostedServices.Field.HostingService_id.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newHostingServiceId);
            query.AddWhere(HostedServices.Field.Name.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, newName);
            // Name is set to the same value it is matched on, and HostingService_id is not set, so
            // an update never moves or renames a row.
            query.SetField(Field.Name.ToString(), newName);
            query.SetField(Field.Version.ToString(), newVersion);
            query.SetField(Field.ProductVersion.ToString(), newProductVersion);
            query.SetField(Field.Endpoint.ToString(), newEndpoint);
  
            SqlHelper.ExecuteNonQuery(query.BuildQuery());
        }
        #endregion
    }
}
