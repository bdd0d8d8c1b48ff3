/*
 * Opens WQL connections to a ConfigMgr server and can keep them in a shared application cache for
 * reuse. The public Connect first calls SetUsernamePassword, which may find a site server remote
 * name through a cached site list and picks stored domain credentials by the domain part of a host
 * name. It then tries the remote name and falls back to the configured server name. The private
 * Connect either reuses a pooled manager used within the last two minutes or builds a new one,
 * connecting as the process identity or with the stored credentials. ConnectionPool keeps two
 * cache entries per server: a '$'-separated metadata string and the Connection object itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.DirectoryServices;
using System.Management;
using System.Collections;

using GarneRel;
using System.Text;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using GarneRel.Core.DAL;

namespace GarneRel.Core
{
    /// <summary>
    /// Connect returns a manager and also stores it in WqlConnection. Callers query through that
    /// field and call Dispose when they are done, as HasAccess does.
    /// </summary>
    public class Connection
    {
        /// <summary>
        /// Key prefix for a pooled server's metadata string, followed by a GUID. GetAll strips
        /// exactly these four characters to get the GUID back.
        /// </summary>
        private const string CacheKeyPrefix = "wql$";
        /// <summary>
        /// Key prefix for the cached Connection object. It pairs with the metadata entry that has
        /// the same GUID.
        /// </summary>
        private const string ConnectionPrefix = "wqlmgr$";
        /// <summary>
        /// Cache region holding both pool entries and the cached ConfigMgr site list.
        /// </summary>
        private const string CacheRegion = "System";

        private UserContext _context = new UserContext();
        private string _serverName;
        private string _password;
        private string _username;
        /// <summary>
        /// Static, so one value is shared by every caller. The static CanConnect clears it and sets
        /// it again on each call.
        /// </summary>
        public static Exception lastException;

        /// <summary>
        /// Set by the private Connect to a newly built manager, or to the manager taken from a
        /// pooled Connection. It may therefore be shared with other instances.
        /// </summary>
        public WqlConnectionManager WqlConnection = null;

        /// <summary>
        /// Instantiates a new connection class object and sets the ServerName parameter to the default server that will be used when connecting to ConfigMgr.
        /// </summary>
        public Connection()
        {
            // Defaults to the configured ConfigMgr server. SetUsernamePassword and IsFQDN both
            // read this name.
            _serverName = Settings.ConfigMgr_Server;
        }

        public Connection(string server)
        {
            _serverName = server;
        }

        /// <summary>
        /// Tests a plain connection as the current process identity. It does not use stored
        /// credentials or the pool. Failures are logged and kept in lastException instead of being
        /// thrown.
        /// </summary>
        public static bool CanConnect(string serverName)
        {
            WqlConnectionManager connection = new WqlConnectionManager();
            // Cleared first so a caller never sees an exception left over from an earlier call
            // once this one succeeds.
            Connection.lastException = null;

            try
            {
                SmsNamedValuesDictionary namedValues = new SmsNamedValuesDictionary();
                connection = new WqlConnectionManager(namedValues);
                // Returns the provider's own Connect result. An exception becomes false in the
                // catch block, and the manager is closed in finally either way.
                return connection.Connect(serverName);
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Connection.CanConnect. Error: " + ex.Message, LogLevel.Error);
                // Stored for callers who need the failure detail behind a false result.
                Connection.lastException = ex;
                return false;
            }
            finally { if (connection != null) connection.Close(); }
        }

        /// <summary>
        /// ExecuteQuery to ConfigMgr to determine if this application has access. Returns a string on error.
        /// </summary>
        /// <returns></returns>
        public static string HasAccess()
        {
            // Uses the default configured server, so this checks access to that server through the
            // full credential and pooling path.
            Connection mConn = new Connection();

            try
            {
                mConn.Connect();

                // Looks up the built-in collection SMS00001. A readable result shows the account
                // can query ConfigMgr.
                string query = "SELECT NAME FROM SMS_COLLECTION WHERE CollectionID = 'SMS00001'";
                IResultObject results = mConn.WqlConnection.QueryProcessor.ExecuteQuery(query);

                // Each row is read inside the try, so a failure while enumerating results is also
                // returned as text instead of escaping.
                foreach (IResultObject i in results)
                {
                    string name = i["Name"].StringValue;
                }

                return "Success";
            }
            catch (SmsException se)
            {
                // An SmsException reports its Details text, which is more specific than the
                // message used for other exceptions.
                return se.Details;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                // Runs on success and failure alike. With pooling on it leaves the manager open
                // (see Dispose).
                mConn.Dispose();
            }
        }

        /// <summary>
        /// Returns if a connection could be made to ConfigMgr. Uses the central Connect() method.
        /// </summary>
        /// <returns></returns>
        public bool CanConnect()
        {
            try
            {
                // Any exception from the full connect path, including a fallback that also failed,
                // counts as no connection.
                Connect();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disposes the WQL connection.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // With pooling on, the manager is kept open because the same instance may have
                // been handed to other Connection objects from the cache. Errors while disposing
                // are only logged.
                if (!GlobalSettings.UseWMIConnectionPooling())
                {
                    if( WqlConnection != null)
                        WqlConnection.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Connection.try. Error: " + ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Connects to ConfigMgr using WQL Engine
        /// </summary>
        /// <returns></returns>
        public WqlConnectionManager Connect()
        {
            // Stays empty unless SetUsernamePassword finds a site server remote name for a short
            // server name.
            string siteserverremotename = "";
            
            // Must run before either connect attempt. It fills the remote name and also sets
            // _username and _password, which the private Connect uses to choose how to
            // authenticate.
            SetUsernamePassword(ref siteserverremotename);                

            try
            {
                // The remote name is tried first. A failure there is only logged at debug level so
                // the configured server can be tried next.
                if (siteserverremotename != "")
                {
                    WqlConnectionManager mWQL = Connect(siteserverremotename);
                    // Keys are added only if absent, because a pooled manager comes back with the
                    // keys already set.
                    if (!mWQL.Context.ContainsKey("ApplicationName")) mWQL.Context.Add("ApplicationName", "True Control Center");
                    if (!mWQL.Context.ContainsKey("MachineName")) mWQL.Context.Add("MachineName", GetFqdn().ToUpper());
                    return mWQL;
                }
            }
            catch (Exception e)
            {
                Logging.AddNew(LogType.System, "Connection could not be made using siteserverremotename: " + siteserverremotename + e.Message, LogLevel.Debug);
            }

            // Fallback to the configured server name. This is the only attempt when no remote name
            // was found.
            try
            {
                WqlConnectionManager mWQL = Connect(_serverName);
                if (!mWQL.Context.ContainsKey("ApplicationName")) mWQL.Context.Add("ApplicationName", "True Control Center");
                if (!mWQL.Context.ContainsKey("MachineName")) mWQL.Context.Add("MachineName", GetFqdn().ToUpper());
                return mWQL;
            }
            catch (Exception e)
            {
                Logging.AddNew(LogType.System, "Connection could not be made using server: " + _serverName + e.Message, LogLevel.Error);
                // Reached only when the last attempt fails, so the public Connect either returns a
                // connected manager or throws.
                throw e;
            }
        }

        /// <summary>
        /// Connects to one host name. It reuses a fresh pooled connection when it can, otherwise
        /// builds a new manager and registers this instance in the pool on success. Every failure
        /// is logged and rethrown.
        /// </summary>
        private WqlConnectionManager Connect(string tmpServer)
        {
            try
            {
                // Read once so the same setting governs both the pool lookup and the registration
                // after connecting.
                bool isUsingConnectionPool = GlobalSettings.UseWMIConnectionPooling();
                ConnectionPoolItem poolItem = null;

               if (isUsingConnectionPool)
                {
                    try
                    {
                        poolItem = ConnectionPool.GetItem(tmpServer);

                        if (poolItem != null)
                        {
                            DateTime timeDifference = DateTime.Now;
                            // Two minutes is the reuse window. Example: if it is now 10:05, the
                            // threshold is 10:03, so an item last used at 10:04 is reused, and one
                            // last used at 10:02 is dropped and replaced.
                            timeDifference = timeDifference.Subtract(new System.TimeSpan(0, 2, 0));

                            // CompareTo is below zero when the threshold is earlier than
                            // LastConnection, meaning the item was used within the window.
                            if (timeDifference.CompareTo(poolItem.LastConnection) < 0)
                            {
                                if (poolItem.Connection != null)
                                {
                                    poolItem.Update();
                                    // This instance takes over the pooled connection's
                                    // credentials, server name and manager, so later use of this
                                    // object matches the shared connection. Update refreshes the
                                    // last-use time in the cache first.
                                    this._context = poolItem.Connection._context;
                                    this._username = poolItem.Connection._username;
                                    this._password = poolItem.Connection._password;
                                    this._serverName = poolItem.Connection._serverName;
                                    this.WqlConnection = poolItem.Connection.WqlConnection;

                                    return poolItem.Connection.WqlConnection;
                                }
                                else
                                {
                                    Logging.AddNew(LogType.System, "Cached WQL connection present, but WQLConnection Manager is null. Requesting new.", LogLevel.Debug);
                                }
                            }
                            else
                            {
                                Logging.AddNew(LogType.System, "Cached WQL connection present, but timed out. Requesting new WQL connection and updating.", LogLevel.Debug);
                                // Both cache entries for this server are removed, so the new
                                // connection below is added as a fresh item.
                                if( isUsingConnectionPool )
                                    ConnectionPool.RemoveItemFromCache(tmpServer);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.System, "Error getting cached WQL connection. Ignoring and creating new WMI connection. Error detail: " + ex.Message, LogLevel.Debug);
                    }
                }

                // Create a new WMI connection.
                SmsNamedValuesDictionary namedValues = new SmsNamedValuesDictionary();
                // Replaces any manager this instance held before. From here on WqlConnection is
                // the new, not yet connected manager.
                WqlConnection = new WqlConnectionManager(namedValues);
                bool connectionResult = false;

                // Host names are compared in upper case, so "web01" and "WEB01" match. The next
                // branch also matches a target like "web01.corp.local" by comparing only its first
                // label.
                if (System.Net.Dns.GetHostName().ToUpper() == tmpServer.ToUpper())
                {
                    // Targetserver is equal to this server. Cannot use different credentials to connect.
                    Logging.AddNew(LogType.System, "Creating WQL connection to '" + tmpServer + "' using Application Pool identity account (targetserver is equal to this (IIS) server).", LogLevel.Debug);
                    connectionResult = WqlConnection.Connect(tmpServer);
                }
                else if ( System.Net.Dns.GetHostName().ToUpper() == RemoveDomain(tmpServer).ToUpper())
                {
                    // Targetserver is equal to this server (+ domain removed). Cannot use different credentials to connect.
                    Logging.AddNew(LogType.System, "Creating WQL connection to '" + tmpServer + "' using Application Pool identity account (stripped domain) (targetserver is equal to this (IIS) server)", LogLevel.Debug);
                    connectionResult = WqlConnection.Connect(tmpServer);
                }
                else if (string.IsNullOrEmpty(_username) | string.IsNullOrEmpty(_password))
                {
                    // No username and password available. Use the Application Pool identity account.
                    Logging.AddNew(LogType.System, "No valid credentials defined for the domain in which the server '" + tmpServer + "' resides, trying Application Pool identity account.", LogLevel.Debug);
                    // The comparisons use non-short-circuit | and &. Both operands are safe to
                    // evaluate, and the two conditions are exact opposites, so one of these last
                    // two branches is always taken when the earlier host checks fail.
                    Logging.AddNew(LogType.System, "Creating WQL connection to '" + tmpServer + "' using Application Pool identity account (stripped domain)", LogLevel.Debug);

                    try
                    {
                        // A failure here is logged and rethrown, so the caller can fall back
                        // to another server name.
                        connectionResult = WqlConnection.Connect(tmpServer);
                    }
                    catch (Exception ex)
                    {
                        Logging.AddNew(LogType.System, "WQL connection to '" + tmpServer + "' could not be established using Application Pool identity account. " + ex.Message, LogLevel.Debug);
                        throw;
                    }
                }
                else if (!string.IsNullOrEmpty(_username) & !string.IsNullOrEmpty(_password))
                {
                    // Username and password available. Setup a WQL connection using those credentials.
                    string error = string.Empty;

                    try
                    {
                        // An exception from Connect is kept as text so the finally block can log
                        // the outcome either way. The exception is then rethrown.
                        connectionResult = WqlConnection.Connect(tmpServer, _username, _password);
                    }
                    catch (Exception ex)
                    {
                        error = ex.Message;
                        throw;
                    }
                    finally
                    { if (connectionResult) Logging.AddNew(LogType.System, "WQL connection to '" + tmpServer + "' established using the credentials for user '" + _username + "'.", LogLevel.Debug); else Logging.AddNew(LogType.System, "WQL connection to '" + tmpServer + "' could not be established using the credentials for user '" + _username + "'. " + error, LogLevel.Debug); }
                }

                // A false result from the provider without an exception still ends in an
                // SmsException, so a manager that is not connected is never returned or pooled.
                if (connectionResult)
                {
                    if (isUsingConnectionPool)
                        ConnectionPool.AddNew(tmpServer, this);
                }
                else
                {
                    Logging.AddNew(LogType.System, "WQL connection to '" + tmpServer + "' created, but could not be connected.", LogLevel.Debug);
                    // Caught just below, logged once more and rethrown to the public Connect.
                    throw new SmsException("WQL connection to '" + tmpServer + "' could not be established.");
                }

                // Only a connected manager is returned; a failed connect throws, so callers such
                // as CanConnect see the failure and the public Connect can fall back.
                return WqlConnection;
            }
            catch (SmsException smsEx)
            {
                Logging.AddNew(LogType.System, "Error in Connection.Connect. Error: " + smsEx.Message, LogLevel.Error);
                throw smsEx;
            }
            catch (UnauthorizedAccessException accessEx)
            {
                Logging.AddNew(LogType.System, "Error in Connection.Connect. Error: " + accessEx.Message, LogLevel.Error);
                throw accessEx;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Connection.Connect. Error: " + ex.Message, LogLevel.Error);
                throw ex;
            }
        }

        /// <summary>
        /// Leaves the credential fields unchanged when no registered domain with a user name
        /// matches. Any exception is logged and swallowed, so the connection still goes ahead as
        /// the process identity.
        /// </summary>
        private void SetUsernamePassword(ref string siteserverremote)
        {
            try
            {
                // Get all registered domains from the database.
                IList<DomainItem> domains = Core.DAL.Domain.GetAll();

                // The site lookup runs only for a short name such as "srv01". For a full name like
                // "srv01.corp.local", the domain comes straight from _serverName further down.
                if (!IsFQDN())
                {
                    // Get sites from cache or query them if not in cache.
                    System.Data.DataRowCollection sitesList = null;
                    // The site list is queried once and then served from the cache in the System
                    // region.
                    if (Caching.GetCustom("ConfigMgrSites", CacheRegion) == null)
                    {
                        sitesList = GarneRel.ConfigMgr.Query.GetSites().Rows;
                        Caching.AddCustom("ConfigMgrSites", CacheRegion, sitesList);
                    }
                    else
                    {
                        sitesList = (System.Data.DataRowCollection)Caching.GetCustom("ConfigMgrSites", CacheRegion);
                    }

                    // Loop through the existing sites and match the sitecode for this server to extract the siteserverremotename
                    foreach (System.Data.DataRow sites in sitesList)
                    {
                        string adjacentserver = sites["ServerName"].ToString();
                        string sitename = sites["SiteName"].ToString();
                        string sitecode = sites["SiteCode"].ToString();
                        Logging.Trace(LogLevel.Debug, "WQL", "Site collected -> server: '" + adjacentserver + "' - sitename: '" + sitename + "' sitecode: '" + sitecode + "'");

                        string adjacentServerName = RemoveDomain(adjacentserver);
                        string serverName = RemoveDomain(_serverName);
                        Logging.Trace(LogLevel.Debug, "WQL", "Comparing '" + adjacentServerName + "' with '" + serverName + "'");

                        // Both sides are reduced to their first label before comparing, ignoring
                        // case. So "SRV01.corp.local" in the site list matches a configured
                        // "srv01".
                        if (adjacentServerName.Equals(serverName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            // Site server found in the list. Now extract the siteserverremotename for this server and sitecode.
                            Logging.Trace(LogLevel.Debug, "WQL", "Collecting SiteServerRemoteName from server:" + adjacentserver + "'  -  sitecode: '" + sitecode + "'");
                            // Only sites whose server matches are asked for remote names. If
                            // several sites match, the last one with any names wins.
                            List<string> retList = GarneRel.ConfigMgr.Query.GetSiteServerRemoteNames(sitecode, adjacentserver);

                            if (retList.Count > 0)
                            {
                                // Only the first remote name returned is used.
                                siteserverremote = retList[0];
                                Logging.Trace(LogLevel.Debug, "WQL", "SiteServerRemoteName: " + siteserverremote);
                            }
                        }
                    }

                    if (siteserverremote == "")
                    {
                        Logging.Trace(LogLevel.Debug, "WQL", "SiteServerRemoteName could not be found!");
                    }
                }

                // The domain comes from the remote name first and from _serverName second.
                // Example: a remote name of "srv01-r.corp.local" gives "corp.local". A short
                // _serverName with no remote name gives "", which ends in the "no domain" log
                // below.
                string domain = GetDomain(siteserverremote);

                if (domain == "")
                {
                    domain = GetDomain(_serverName);
                }
                
                if (domain != "")
                {
                    bool foundDomain = false;
                    Logging.Trace(LogLevel.Debug, "Security", "Searching for username and password for domain: " + domain);

                    foreach (DomainItem i in domains)
                    {
                        // Registered domain names are matched ordinally, ignoring case.
                        if (i.Name.Equals(domain, System.StringComparison.OrdinalIgnoreCase))
                        {
                            foundDomain = true;
                            Logging.Trace(LogLevel.Debug, "Security", "Domain '" + domain + "' found as registered domain, getting credential set.");

                            // A matching domain with an empty user name is logged and skipped. The
                            // loop continues in case another entry with the same name has
                            // credentials.
                            if (i.UserName != "")
                            {
                                _username = i.UserName;
                                // The stored password is passed through DPAPICrypt.Decrypt before
                                // use. The first matching entry with a user name ends the method.
                                _password = DPAPICrypt.Decrypt(i.UserPwd);

                                Logging.Trace(LogLevel.Debug, "Security", "Credential set found for domain '" + domain + "' found. Username: " + _username);
                                return;
                            }
                            else
                            {
                                Logging.Trace(LogLevel.Debug, "Security", "Credential set could not be found for domain '" + domain+ "'.");
                                Logging.AddNew(LogType.System, "Credential set could not be found for domain '" + domain + "'.", LogLevel.Debug);
                            }
                        }
                    }

                    // Reached only when no entry matched, or when every match had an empty user
                    // name. In that case the connection uses the process identity.
                    if (!foundDomain)
                    {
                        Logging.Trace(LogLevel.Debug, "Security", "Domain '" + domain + "' is not registered in the database.");
                        Logging.AddNew(LogType.System, "Domain '" + domain + "' is not registered in the database.", LogLevel.Debug);
                    }
                }
                else
                {
                    Logging.Trace(LogLevel.Debug, "Security", "No domain could be extracted from: " + _serverName);
                    Logging.AddNew(LogType.System, "No domain could be extracted from: " + _serverName, LogLevel.Debug);
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Connection.SetUsernamePassword. Error: " + ex.Message, LogLevel.Error);
            }
        }

        /// <summary>
        /// Returns the part before the first dot. Example: "srv01.corp.local" has its first dot at
        /// index 5, so dotIndex is 6 and the result is "srv01". A name without a dot, or one that
        /// starts with a dot, comes back unchanged. Null is logged and gives "".
        /// </summary>
        private string RemoveDomain(string server)
        {
            try
            {
                // The +1 turns the "not found" result of -1 into 0. So the test below needs a dot
                // at index 1 or later.
                int dotIndex = server.IndexOf(".")+1;

                if (dotIndex > 1)
                    return server.Substring(0, dotIndex-1);
                else
                    return server;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Connection.ExtractDomain. Error: " + ex.Message, LogLevel.Error);
            }

            return "";
        }

        /// <summary>
        /// Returns everything after the first dot. Example: "srv01.corp.local" gives "corp.local".
        /// A name without a dot, or one that starts with a dot, gives "", and null is logged and
        /// also gives "".
        /// </summary>
        private string GetDomain(string server)
        {
            try
            {
                int dotIndex = server.IndexOf(".") + 1;

                if (dotIndex > 1)
                    return server.Substring(dotIndex);
                else
                    return "";
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Connection.GetDomain. Error: " + ex.Message, LogLevel.Error);
            }

            return "";
        }

        /// <summary>
        /// True when the name has at least one dot. "srv01" splits into one part, and
        /// "srv01.corp.local" into three.
        /// </summary>
        private bool IsFQDN()
        {
            char[] splitchar = { '.' };
            int dots = _serverName.Split(splitchar).Count();

            return dots > 1;
        }

        /// <summary>
        /// Builds this machine's name for the MachineName context key. Example: host "web01" on
        /// domain "corp.local" gives "web01.corp.local". With no domain, domainName becomes "",
        /// EndsWith("") is true and nothing is added. Any error leaves whatever name was set before
        /// it.
        /// </summary>
        private string GetFqdn()
        {
            string sDomainName = System.Environment.MachineName;
            try
            {
                var domainName = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName;
                sDomainName = System.Net.Dns.GetHostName();
                domainName = !String.IsNullOrEmpty(domainName) ? "." + domainName : String.Empty;
                // Stops the domain from being appended twice when the host name already ends with
                // it.
                if (!sDomainName.EndsWith(domainName))
                {
                    sDomainName += domainName;
                }
            }
            catch { }
            return sDomainName;
        }

        /// <summary>
        /// Stores the pool only in the shared cache, so every Connection sees the same items. Each
        /// call reparses the metadata strings. A server has one item, found by a case-insensitive
        /// name match.
        /// </summary>
        private class ConnectionPool
        {
            public static IList<ConnectionPoolItem> GetAll()
            {
                List<ConnectionPoolItem> retPool = new List<ConnectionPoolItem>();

                // Scans every key in the region. Only keys with the metadata prefix are parsed;
                // the matching Connection is then looked up by its GUID.
                foreach (string key in Caching.GetCustomKeys(CacheRegion))
                {
                    if (key.StartsWith(CacheKeyPrefix))
                    {
                        string attrs = (string)Caching.GetCustom(key, CacheRegion);

                        if (!string.IsNullOrEmpty(attrs))
                        {
                            char[] splitChar = { '$' };
                            // The stored value ends with a '$'. RemoveEmptyEntries drops the empty
                            // piece after it, so a well-formed value gives exactly four fields:
                            // server, initialization time, count and last-use time.
                            string[] attr = attrs.Split(splitChar, StringSplitOptions.RemoveEmptyEntries);

                            if (attr.Length == 4)
                            {
                                // Substring(4) removes the "wql$" prefix. An entry whose GUID or
                                // numbers fail to parse is skipped without being removed from the
                                // cache.
                                string guidString = key.Substring(4);
                                Guid guid;

                                string serverName = attr[0];
                                string connectionInitializedString = attr[1];
                                long connectionInitialized;
                                string lastConnectionString = attr[2];
                                int lastConnection;
                                string connectionCountString = attr[3];
                                long connectionCount;

                                if (Guid.TryParse(guidString, out guid))
                                {
                                    if (long.TryParse(connectionInitializedString, out connectionInitialized))
                                    {
                                        if (int.TryParse(lastConnectionString, out lastConnection))
                                        {
                                            if (long.TryParse(connectionCountString, out connectionCount))
                                            {
                                                ConnectionPoolItem retConnection = new ConnectionPoolItem(guid, serverName);
                                                retConnection.ConnectionInitialized = DateTime.FromBinary(connectionInitialized);
                                                // The third field is the connection count and the
                                                // fourth is the last-use time. The local variable
                                                // names run the other way, but these assignments put
                                                // each value into the right property.
                                                retConnection.ConnectionCount = lastConnection;
                                                retConnection.LastConnection = DateTime.FromBinary(connectionCount);

                                                // An item can come back with a null Connection if
                                                // the object entry is gone. The private Connect logs
                                                // this and builds a new connection.
                                                Connection conn = (Connection)Caching.GetCustom(ConnectionPrefix + guidString, CacheRegion);

                                                if (conn != null)
                                                    retConnection.Connection = conn;

                                                retPool.Add(retConnection);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return retPool.AsReadOnly();
            }

            /// <summary>
            /// Returns the first item whose server name matches ignoring case, or null if none
            /// does. Every call rebuilds the whole list through GetAll.
            /// </summary>
            public static ConnectionPoolItem GetItem(string serverName)
            {
                ConnectionPoolItem retItem = null;
                IList<ConnectionPoolItem> poolItems = GetAll();

                foreach (ConnectionPoolItem i in poolItems)
                {
                    if (i.Server.ToLower() == serverName.ToLower())
                    {
                        retItem = i;
                        break;
                    }
                }

                return retItem;
            }

            /// <summary>
            /// Removes both cache entries of the first matching item. A server with no item is
            /// ignored.
            /// </summary>
            public static void RemoveItemFromCache(string serverName)
            {
                IList<ConnectionPoolItem> poolItems = GetAll();

                foreach (ConnectionPoolItem i in poolItems)
                {
                    if (i.Server.ToLower() == serverName.ToLower())
                    {
                        Caching.RemoveCustom(CacheKeyPrefix + i.ID.ToString(), CacheRegion);
                        Caching.RemoveCustom(ConnectionPrefix + i.ID.ToString(), CacheRegion);
                        break;
                    }
                }
            }

            /// <summary>
            /// Registers a connection for a server and returns the item as read back from the
            /// cache.
            /// </summary>
            public static ConnectionPoolItem AddNew(string serverName, Connection connection)
            {
                ConnectionPoolItem existing = GetItem(serverName);

                // An existing item keeps its GUID and initialization time. The old Connection is
                // disposed, the new one takes its place, and Update rewrites both entries.
                if (existing != null)
                {
                    if (existing.Connection != null)
                        existing.Connection.Dispose();
                    existing.Connection = connection;
                    existing.Update();
                }
                else
                {
                    // A new item starts with a count of 1, and both timestamps are set to now in
                    // DateTime.ToBinary form, which FromBinary reverses in GetAll.
                    StringBuilder cacheValue = new StringBuilder();
                    cacheValue.Append(serverName);
                    cacheValue.Append("$");
                    cacheValue.Append(DateTime.Now.ToBinary().ToString());
                    cacheValue.Append("$");
                    cacheValue.Append("1");
                    cacheValue.Append("$");
                    cacheValue.Append(DateTime.Now.ToBinary().ToString());
                    cacheValue.Append("$");

                    string guid = System.Guid.NewGuid().ToString();

                    Caching.AddCustom(CacheKeyPrefix + guid, CacheRegion, cacheValue.ToString());
                    Caching.AddCustom(ConnectionPrefix + guid, CacheRegion, connection);
                }

                // Looked up again so the returned item is parsed from the cache, the same way
                // other callers will see it.
                return GetItem(serverName);
            }
        }

        /// <summary>
        /// An in-memory copy of one pool entry. Changes reach the cache only through Update.
        /// </summary>
        private class ConnectionPoolItem
        {
            private Guid _ID;
            private string _Server;
            
            private int _ConnectionCount;
            private DateTime _ConnectionInitialized;
            private DateTime _LastConnection;
            private Connection _Connection;

            public Guid ID
            {
                get { return _ID; }
                set { _ID = value; }
            }

            public string Server
            {
                get { return _Server; }
                set { _Server = value; }
            }

            public int ConnectionCount
            {
                get { return _ConnectionCount; }
                set { _ConnectionCount = value; }
            }

            public DateTime ConnectionInitialized
            {
                get { return _ConnectionInitialized; }
                set { _ConnectionInitialized = value; }
            }

            public DateTime LastConnection
            {
                get { return _LastConnection; }
                set { _LastConnection = value; }
            }

            public Connection Connection
            {
                get { return _Connection; }
                set { _Connection = value; }
            }

            public ConnectionPoolItem(Guid id, string serverName)
            {
                _ID = id;
                _Server = serverName;
            }

            /// <summary>
            /// Writes the item back to the cache with the current time as last use. This restarts
            /// its two-minute reuse window and stores the current Connection object under the same
            /// GUID.
            /// </summary>
            public void Update()
            {
                StringBuilder cacheValue = new StringBuilder();
                cacheValue.Append(Server);
                cacheValue.Append("$");
                cacheValue.Append(ConnectionInitialized.ToBinary().ToString());
                cacheValue.Append("$");
                // The post-increment writes the count as it was before this call and then
                // increments the in-memory value.
                cacheValue.Append(ConnectionCount++.ToString());
                cacheValue.Append("$");
                cacheValue.Append(DateTime.Now.ToBinary().ToString());
                cacheValue.Append("$");

                // UpdateCustom overwrites the existing keys, so the item keeps its GUID across
                // updates.
                Caching.UpdateCustom(CacheKeyPrefix + ID.ToString(), CacheRegion, cacheValue.ToString());
                Caching.UpdateCustom(ConnectionPrefix + ID.ToString(), CacheRegion, this.Connection);
            }
        }
    }
}
