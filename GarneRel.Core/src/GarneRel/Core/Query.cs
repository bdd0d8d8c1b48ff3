/*
 * Static helpers around the application's SQL Server databases: connection probes, read queries
 * for software, users, computers and OUs, and checks of install and update timestamps. Each probe
 * builds a throwaway SqlConnection, opens it, runs one query and closes it, turning an exception
 * into false or a message unless IsDatabaseAvailable is asked to rethrow. Data queries go through
 * the single static SQLHelper built from GlobalSettings.DBConnString; several join the ConfigMgr
 * database named in Settings with local views. The timestamp methods read the DatabaseHistory
 * table, and IsDatabaseComputerTableUpdated keeps its last check time in the Caching store under
 * LastComputerTableUpdate.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using GarneRel.Core.DAL;
using SelectQueryBuilder = GarneRel.Core.DAL.SelectQueryBuilder;

namespace GarneRel.Core
{
    public class Query
    {
        // Database Helper
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        #region Public Types
        /// <summary>
        /// Selects which Settings connection string IsDatabaseAvailable probes.
        /// </summary>
        public enum databaseType
        {
            CALLEMEX,
            SCCM,
            MDT
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Check if the Database is Available and working
        /// </summary>
        /// <returns>
        /// The method returns true if the connection was successful. On failure it
        /// returns false, or rethrows the exception when throwOnException is set.
        /// </returns>
        public static bool IsDatabaseAvailable(databaseType dbType, bool throwOnException)
        {
            // SELECT SCOPE_IDENTITY() returns NULL on a fresh connection, so success shows only
            // that the server accepted the login and ran a statement. A dbType outside the three
            // cases leaves sqlConnection null, so opening it throws and is handled like any
            // connection failure.
            try
            {
                // Use a temporary connection, do not use the one from AppDataContext
                // because it is created and insured to be valid
                SqlConnection sqlConnection = null;
                switch (dbType)
                {
                    case databaseType.CALLEMEX:
                        sqlConnection = new SqlConnection(Settings.Portal_DBConnString);
                        break;

                    case databaseType.SCCM:
                        sqlConnection = new SqlConnection(Settings.ConfigMgr_DBConnString);
                        break;

                    case databaseType.MDT:
                        sqlConnection = new SqlConnection(Settings.MDT_DBConnString);
                        break;
                }


               // Create a simple query (SCOPE_IDENTITY() == no table needed)
               string query = string.Format("SELECT SCOPE_IDENTITY()");

               // Execute the query
               SqlCommand command = new SqlCommand(query, sqlConnection);
               command.Connection.Open();
               command.ExecuteNonQuery();
               command.Connection.Close();

               // If we end up here, it worked!
               return true;
           }
           catch (Exception)
           {
               // throw; rethrows with the original stack trace, so the caller can see why the
               // probe failed.
               if (throwOnException)
                    throw;

               return false;
           }
        }

        /// <summary>
        /// Uses Windows (trusted) authentication as the pool identity of the calling process, and
        /// names the application GarneRel.
        /// </summary>
        public static bool TestDatabaseConnection(string sqlServer, string database)
        {
            // Integrated security means the login is the Windows identity the process runs as; no
            // credentials are passed.
            try
            {
                // Use a temporary connection, do not use the one from AppDataContext
                // because it is created and insured to be valid

                SqlConnection sqlConnection = new SqlConnection(new SqlConnectionStringBuilder { DataSource = sqlServer, InitialCatalog = database, IntegratedSecurity = true, ApplicationName = "GarneRel" }.ConnectionString);

                // Create a simple query (SCOPE_IDENTITY() == no table needed)
                string query = string.Format("SELECT SCOPE_IDENTITY()");

                // Execute the query
                SqlCommand command = new SqlCommand(query, sqlConnection);
                command.Connection.Open();
                command.ExecuteNonQuery();
                command.Connection.Close();

                return true;
            }
            catch (Exception)
            {
                return false;
            }


        }

        /// <summary>
        /// Builds SQL authentication with SqlConnectionStringBuilder, so each argument stays a
        /// single value in the connection string.
        /// </summary>
        public static bool TestDatabaseConnection(string sqlServer, string database, string username, string password)
        {
            try
            {
                SqlConnectionStringBuilder csb = new SqlConnectionStringBuilder();
                // Nulls are turned into empty strings before being assigned to the builder.
                csb.DataSource = sqlServer ?? "";
                csb.InitialCatalog = database ?? "";
                csb.UserID = username ?? "";
                csb.Password = password ?? "";
                csb.ApplicationName = "WebConsole";
                string cs = csb.ConnectionString;
                
                // Use a temporary connection, do not use the one from AppDataContext
                // because it is created and insured to be valid
                SqlConnection sqlConnection = new SqlConnection(cs);

                // Create a simple query (SCOPE_IDENTITY() == no table needed)
                string query = string.Format("SELECT SCOPE_IDENTITY()");

                // Execute the query
                SqlCommand command = new SqlCommand(query, sqlConnection);
                command.Connection.Open();
                command.ExecuteNonQuery();
                command.Connection.Close();

                // If we end up here, it worked!
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Compares authenticationMode with "Windows" exactly and case-sensitively; any other
        /// value, null included, means SQL authentication with username and password. Unlike the
        /// four-argument overload, nulls are not replaced, and any error while building or
        /// connecting returns false.
        /// </summary>
        public static bool TestDatabaseConnection(string sqlServer, string database, string authenticationMode, string username, string password)
        {
            try
            {
                SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder();
                scsb.DataSource = sqlServer;
                scsb.InitialCatalog = database;
                scsb.UserID = username;
                scsb.Password = password;
                if (authenticationMode == "Windows")
                    scsb.IntegratedSecurity = true;
                else
                    scsb.IntegratedSecurity = false;
                scsb.ApplicationName = "WebConsole";

                // Use a temporary connection, do not use the one from AppDataContext
                // because it is created and insured to be valid
                SqlConnection sqlConnection = new SqlConnection(scsb.ConnectionString);

                // Create a simple query (SCOPE_IDENTITY() == no table needed)
                string query = string.Format("SELECT SCOPE_IDENTITY()");

                // Execute the query
                SqlCommand command = new SqlCommand(query, sqlConnection);
                command.Connection.Open();
                command.ExecuteNonQuery();
                command.Connection.Close();

                // If we end up here, it worked!
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the given credentials only when both username and password are non-null; otherwise
        /// it falls back to Windows authentication under the application name GarneRel, ignoring
        /// authenticationMode.
        /// </summary>
        public static bool TestDatabaseConnection(string server, string database, string authenticationMode, string username, string password, string context)
        {
            try
            {
                SqlConnection sqlConnection = null;
                if (username != null && password != null)
                {
                    SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder();
                    scsb.DataSource = server;
                    scsb.InitialCatalog = database;
                    scsb.UserID = username;
                    scsb.Password = password;
                    if (authenticationMode == "Windows")
                        scsb.IntegratedSecurity = true;
                    else
                        scsb.IntegratedSecurity = false;
                    scsb.ApplicationName = "WebConsole";

                    // Use a temporary connection, do not use the one from AppDataContext
                    // because it is created and insured to be valid
                    sqlConnection = new SqlConnection(scsb.ConnectionString);
                }
                else
                {
                    // Use a temporary connection, do not use the one from AppDataContext
                    // because it is created and insured to be valid
                    sqlConnection = new SqlConnection(new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = database, IntegratedSecurity = true, ApplicationName = "GarneRel" }.ConnectionString);
                }


                string query = "";
                // context picks a table to count, so success also proves that the table exists and
                // is readable in that database. Matching is exact and lowercase; "reporting" or
                // any other value only checks the connection.
                switch (context)
                {
                    case "sql server":
                        query = string.Format("SELECT COUNT(*) FROM dbo.Configuration");
                        break;

                    case "configmgr":
                        query = string.Format("SELECT COUNT(*) FROM dbo.SMSData");
                        break;

                    case "mdt database":
                        query = string.Format("SELECT COUNT(*) FROM dbo.ComputerIdentity");
                        break;

                    case "reporting":
                        // Create a simple query (SCOPE_IDENTITY() == no table needed)
                        query = string.Format("SELECT SCOPE_IDENTITY()");
                        break;

                    default:
                        // Create a simple query (SCOPE_IDENTITY() == no table needed)
                        query = string.Format("SELECT SCOPE_IDENTITY()");
                        break;

                }

                // Execute the query
                SqlCommand command = new SqlCommand(query, sqlConnection);
                command.Connection.Open();
                command.ExecuteNonQuery();
                command.Connection.Close();

                // If we end up here, it worked!
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Probes a complete connection string as given; a malformed string throws in the
        /// SqlConnection constructor and also returns false.
        /// </summary>
        public static bool TestDatabaseConnection(string connectionString)
        {
            try
            {
                // Use a temporary connection, do not use the one from AppDataContext
                // because it is created and insured to be valid
                SqlConnection sqlConnection = new SqlConnection(connectionString);

                // Create a simple query (SCOPE_IDENTITY() == no table needed)
                string query = string.Format("SELECT SCOPE_IDENTITY()");

                // Execute the query
                SqlCommand command = new SqlCommand(query, sqlConnection);
                command.Connection.Open();
                command.ExecuteNonQuery();
                command.Connection.Close();

                // If we end up here, it worked!
                return true;
            }
            catch (Exception)
            {
                return false;
            }


        }

        /// <summary>
        /// Same probe, but returns the literal "success" or the exception message, so callers tell
        /// the two apart by comparing with that exact string.
        /// </summary>
        public static string GetDatabaseConnectionMessage(string connectionString)
        {
            try
            {
                // Use a temporary connection, do not use the one from AppDataContext
                // because it is created and insured to be valid
                SqlConnection sqlConnection = new SqlConnection(connectionString);

                // Create a simple query (SCOPE_IDENTITY() == no table needed)
                string query = string.Format("SELECT SCOPE_IDENTITY()");

                // Execute the query
                SqlCommand command = new SqlCommand(query, sqlConnection);
                command.Connection.Open();
                command.ExecuteNonQuery();
                command.Connection.Close();

                // If we end up here, it worked!
                return "success";
            }
            catch (Exception exception)
            {
                return exception.Message;
            }


        }
        #endregion

        #region Data Retrieval

        /// <summary>
        /// Single quotes are doubled so the category stays inside its string literal; LIKE
        /// wildcards such as % and _ in the value still act as patterns, and null becomes '' which
        /// matches only empty categories. DISTINCT collapses packages joined to several vSoftware
        /// rows.
        /// </summary>
        public static DataTable GetApplicationsByType(string category)
        {
            string query = "SELECT DISTINCT p.PackageID, p.Manufacturer, p.Name, p.Version, p.Language FROM [" + Settings.ConfigMgr_DBName + "].[dbo].v_Package As p WITH (NOLOCK) ";
            query += "INNER JOIN vSoftware a WITH (NOLOCK) ON p.PackageID = a.PackageID ";
            query += "AND a.Category like '{0}' ";
            query += "ORDER BY p.Manufacturer, p.Name, p.Version, p.Language";
            query = string.Format(query, (category ?? "").Replace("'", "''"));
            return SqlHelper.ExecuteDataTable(query);
        }

        /// <summary>
        /// Filters on the category and operating system IDs with LIKE, both escaped as above.
        /// PackageName joins four columns with spaces and, under SQL Server's default null
        /// handling, is NULL if any of them is NULL.
        /// </summary>
        public static DataTable GetApplicationsByType(string applicationType, string OSType)
        {
            string query = "SELECT DISTINCT p.PackageID, p.Manufacturer, p.Manufacturer + ' ' + p.Name + ' ' + p.Version + ' ' + p.Language As PackageName, p.Name, p.Version, p.Language FROM [" + Settings.ConfigMgr_DBName + "].[dbo].v_Package As p WITH (NOLOCK) ";
            query += "INNER JOIN vSoftware a WITH (NOLOCK) ON p.PackageID = a.PackageID ";
            query += "AND a.FK_CategoryID like '{0}' ";
            query += "AND a.FK_OperatingSystemID like '{1}' ";
            query += "ORDER BY p.Manufacturer, p.Name, p.Version, p.Language";
            query = string.Format(query, (applicationType ?? "").Replace("'", "''"), (OSType ?? "").Replace("'", "''"));

            return SqlHelper.ExecuteDataTable(query);
        }

        /// <summary>
        /// Same shape as GetApplicationsByType, filtering on the package manufacturer instead.
        /// </summary>
        public static DataTable GetApplicationsByManufacturer(string manufacturer)
        {
            string query = "SELECT DISTINCT p.PackageID, p.Manufacturer, p.Name, p.Version, p.Language FROM [" + Settings.ConfigMgr_DBName + "].[dbo].v_Package As p WITH (NOLOCK) ";
            query += "INNER JOIN vSoftware a WITH (NOLOCK) ON p.PackageID = a.PackageID ";
            query += "AND p.Manufacturer like '{0}' ";
            query += "ORDER BY p.Manufacturer, p.Name, p.Version, p.Language";
            query = string.Format(query, (manufacturer ?? "").Replace("'", "''"));
            return SqlHelper.ExecuteDataTable(query);
        }

        /// <summary>
        /// Returns every column and row of Computer; NOLOCK reads may include uncommitted changes.
        /// </summary>
        public static DataTable GetComputers()
        {
            string query = "SELECT * FROM Computer WITH (NOLOCK) ";
            return SqlHelper.ExecuteDataTable(query);
        }

        public static DataTable GetUsers()
        {
            string query = "SELECT DISTINCT ID, Name, Domain, UPN, FullName, ResourceID, SID ";
            query += "FROM [User] WITH (NOLOCK) ";
            return SqlHelper.ExecuteDataTable(query);
        }

        public static DataTable GetSoftware()
        {
            string query = "SELECT DISTINCT * ";
            query += "FROM [Software] WITH (NOLOCK) ";
            return SqlHelper.ExecuteDataTable(query);
        }

        /// <summary>
        /// Same as GetSoftware restricted to one PackageTypeID; GetApplications differs only in the
        /// value compared.
        /// </summary>
        public static DataTable GetPackages()
        {
            string query = "SELECT DISTINCT * ";
            query += "FROM [Software] WITH (NOLOCK) WHERE PackageTypeID = 1";
            return SqlHelper.ExecuteDataTable(query);
        }

        public static DataTable GetApplications()
        {
            string query = "SELECT DISTINCT * ";
            query += "FROM [Software] WITH (NOLOCK) WHERE PackageTypeID = 6000";
            return SqlHelper.ExecuteDataTable(query);
        }



        

        public static DataTable GetComputerOU()
        {
            string query = "SELECT ID, Name, LDAPPath FROM OrganizationalUnit WITH (NOLOCK) ORDER BY Name ASC";
            return SqlHelper.ExecuteDataTable(query);
        }

        #endregion

        /// <summary>
        /// Returns the TimeStamp of the first row named ComputerTableUpdate in DatabaseHistory. No
        /// row, an unparsable value or a query error all give DateTime.MinValue, because TryParse
        /// sets its output to MinValue on failure; errors are also logged.
        /// </summary>
        public static DateTime GetLastComputerTableUpdate()
        {
            DateTime newestdate = DateTime.MinValue;
            try
            {
                SelectQueryBuilder queryBuilder = new SelectQueryBuilder();
                queryBuilder.SelectFromTable("[DatabaseHistory]");
                queryBuilder.AddWhere(new WhereClause("Name", Comparison.Equals, "ComputerTableUpdate"));
                DataTable dataTable = SqlHelper.ExecuteDataTable(queryBuilder.BuildQuery());
                if (dataTable.Rows.Count > 0)
                {
                    DateTime.TryParse(dataTable.Rows[0]["TimeStamp"].ToString(), out newestdate);
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Unable to get timestamp for last Computer table update. " + ex.Message, LogLevel.Error);
            }

            return newestdate;
        }

        /// <summary>
        /// The first call without a cache entry stores the current time and returns true. Later
        /// calls return true only when both times are set and the database timestamp is newer than
        /// the stored check time, which is then moved to now. Example: stored 10:00,
        /// DatabaseHistory says 10:05, a call at 10:07 returns true and stores 10:07; further calls
        /// return false until the table timestamp passes 10:07.
        /// </summary>
        public static bool IsDatabaseComputerTableUpdated()
        {
            bool retVal = false;

            DateTime sqlLastComputerTableUpdate = GetLastComputerTableUpdate();
            DateTime lastCheckTime = DateTime.MinValue;
            if (Caching.GetCustom("LastComputerTableUpdate", "System") == null)
            {
                Caching.AddCustom("LastComputerTableUpdate", "System", DateTime.Now);
                return true;
            }
            else
            {
                lastCheckTime = (DateTime)Caching.GetCustom("LastComputerTableUpdate", "System");
                if (sqlLastComputerTableUpdate > DateTime.MinValue & lastCheckTime > DateTime.MinValue)
                {
                    if (sqlLastComputerTableUpdate > lastCheckTime)
                    {
                        retVal = true;
                        if (Caching.GetCustom("LastComputerTableUpdate", "System") != null)
                            Caching.UpdateCustom("LastComputerTableUpdate", "System", DateTime.Now);
                        else
                            Caching.AddCustom("LastComputerTableUpdate", "System", DateTime.Now);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Reports a fresh install only when three dates agree: the oldest DatabaseHistory
        /// TimeStamp is -1 to 2 whole days old, the portal database's create_date in sys.databases
        /// is -1 to 3 days old, and the newest Eventlog CreatedDate is -1 to 3 days old or Eventlog
        /// is empty. Anything else, an empty DatabaseHistory or an error returns false.
        /// </summary>
        public static bool IsFreshInstall()
        {
            try
            {
                SelectQueryBuilder queryBuilder = new SelectQueryBuilder();

                queryBuilder.SelectFromTable("[DatabaseHistory]");
                queryBuilder.TopRecords = 1;
                queryBuilder.AddOrderBy("ID", Sorting.Ascending);
                DataTable dataTable = SqlHelper.ExecuteDataTable(queryBuilder.BuildQuery());
                if (dataTable.Rows.Count > 0)
                {
                    DateTime dataBaseInstalledDate;
                    DateTime.TryParse(dataTable.Rows[0]["TimeStamp"].ToString(), out dataBaseInstalledDate);
                    // Days truncates toward zero: today at midnight minus yesterday 15:00 is 9
                    // hours, so 0; a stamp of tomorrow 15:00 gives -1.625 days, so -1, still
                    // accepted. An unparsed stamp stays MinValue and gives a very large age.
                    int elapsedTime = DateTime.Today.Subtract(dataBaseInstalledDate).Days;

                    if (elapsedTime >= -1 & elapsedTime < 3)
                    {
                        queryBuilder = new SelectQueryBuilder();
                        queryBuilder.SelectFromTable("sys.databases");
                        queryBuilder.AddWhere(new WhereClause("name", Comparison.Equals, Settings.Portal_DBName));
                        dataTable = SqlHelper.ExecuteDataTable(queryBuilder.BuildQuery());
                        if (dataTable.Rows.Count > 0)
                        {
                            DateTime dbCreateDate;
                            if (DateTime.TryParse(dataTable.Rows[0]["create_date"].ToString(), out dbCreateDate))
                            {
                                int elapsedDays = DateTime.Today.Subtract(dbCreateDate).Days;
                                if (elapsedDays >= -1 & elapsedDays <= 3)
                                {
                                    queryBuilder = new SelectQueryBuilder();
                                    queryBuilder.SelectFromTable("[Eventlog]");
                                    queryBuilder.TopRecords = 1;
                                    queryBuilder.AddOrderBy("ID", Sorting.Descending);
                                    dataTable = SqlHelper.ExecuteDataTable(queryBuilder.BuildQuery());
                                    if (dataTable.Rows.Count > 0)
                                    {
                                        DateTime eventLogTime;
                                        if (DateTime.TryParse(dataTable.Rows[0]["CreatedDate"].ToString(), out eventLogTime))
                                        {
                                            int eventLogAge = DateTime.Today.Subtract(eventLogTime).Days;
                                            if (eventLogAge >= -1 & eventLogAge <= 3)
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Unable to get timestamp for first table update. " + ex.Message, LogLevel.Error);
            }

            return false;
        }

        /// <summary>
        /// Returns the oldest DatabaseHistory TimeStamp; only when that table has no rows does it
        /// fall back to the creation date of the SystemClass table from sys.tables. An unparsable
        /// TimeStamp, no match or an error gives DateTime.MinValue.
        /// </summary>
        public static DateTime GetInstallDate()
        {
            try
            {
                SelectQueryBuilder queryBuilder = new SelectQueryBuilder();

                queryBuilder.SelectFromTable("[DatabaseHistory]");
                queryBuilder.TopRecords = 1;
                queryBuilder.AddOrderBy("ID", Sorting.Ascending);
                DataTable dataTable = SqlHelper.ExecuteDataTable(queryBuilder.BuildQuery());
                if (dataTable.Rows.Count > 0)
                {
                    DateTime dataBaseInstalledDate;
                    if (DateTime.TryParse(dataTable.Rows[0]["TimeStamp"].ToString(), out dataBaseInstalledDate))
                    {
                        return dataBaseInstalledDate;
                    }
                }
                else
                {
                    queryBuilder = new SelectQueryBuilder();
                    queryBuilder.SelectFromTable("sys.tables");
                    queryBuilder.AddWhere(new WhereClause("name", Comparison.Equals, "SystemClass"));
                    dataTable = SqlHelper.ExecuteDataTable(queryBuilder.BuildQuery());
                    if (dataTable.Rows.Count > 0)
                    {
                        DateTime sdmPackageToolTime;
                        if (DateTime.TryParse(dataTable.Rows[0]["create_date"].ToString(), out sdmPackageToolTime))
                        {
                            return sdmPackageToolTime;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Unable to get timestamp for first table update. " + ex.Message, LogLevel.Error);
            }

            return DateTime.MinValue;
        }


        /// <summary>
        /// Turns a distinguished name into a backslash path from the outermost kept level inward,
        /// ignoring the last two comma-separated parts. Example:
        /// CN=PC1,OU=Sales,OU=Europe,DC=corp,DC=local has five parts and GetUpperBound gives 4, so
        /// i runs 0 to 2 and the result grows as PC1, Sales\PC1, Europe\Sales\PC1.
        /// distinguishedName must not be null.
        /// </summary>
        public static string FormatOU(string distinguishedName)
        {
            string retVal = "";
            string[] values = null;
            values = distinguishedName.Split(",".ToCharArray());
            string[] pos;
            for (int i = 0; i < values.GetUpperBound(0) - 1; i++)
            {
                pos = null;
                pos = values[i].Split("=".ToCharArray());
                switch (pos[0].ToLower())
                {
                    case "cn":
                        break;
                    case "ou":
                        break;
                    case "ldap://cn":
                        break;
                    case "ldap://ou":
                        break;
                    default:
                        continue;
                }

                // Prepending reverses the order, so the innermost name ends up last.
                if (retVal != "")
                    retVal = "\\" + retVal;
                retVal = pos[1] + retVal;
            }
            return retVal;
        }

        /// <summary>
        /// Joins the tempdb owner SID, written as hex by CONVERT style 2, and the tempdb service
        /// broker GUID with a hyphen, so the value depends on the SQL Server instance rather than
        /// on this application's database.
        /// </summary>
        public static string GetEncryptionKey()
        {
            string query = "select convert(varchar(100), owner_sid, 2) + '-' + cast(service_broker_guid as nvarchar(256)) from sys.Databases where [name] = 'tempdb'";
            return SqlHelper.ExecuteScalar<string>(query);
        }
    }
}
