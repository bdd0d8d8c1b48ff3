using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Transactions;
using System.Reflection;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

using Microsoft.ConfigurationManagement.AdminConsole.SmsProviderManagement;


using GarneRel.Core.DAL;
using GarneRel.Core.Utilities;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core
{
    /// <summary>
    /// Global settings for the solution are stored here.
    /// </summary>
    public class GlobalSettings
    {
        #region Global defined variables
        /// <summary>
        /// Application Pool service account.
        /// </summary>
        private static string _applicationPoolUserName;

        /// <summary>
        /// Stopwatch used to measure the elapsed time.
        /// </summary>
        private static Stopwatch _sw = new Stopwatch();

        // ConfigMgr version variables
        private static bool _cm2012 = false;
        private static bool _cmVersionDiscovered = false;

        // WMI connection pool variables
        private static bool _connectionPoolTouched = false;
        private static bool _useConnectionPool = false;

        /// <summary>
        /// Settings XML used in AppMan dialogs.
        /// </summary>
        private static string _settingsXml = string.Empty;

        /// <summary>
        /// Current screen width.
        /// </summary>
        public static int CurrentScreenWidth = 0;

        /// <summary>
        /// Current screen height.
        /// </summary>
        public static int CurrentScreenHeight = 0;
        #endregion

        #region Properties
        /// <summary>
        /// Time elapsed since the application started.
        /// </summary>
        public static double Elapsed
        {
            get
            {
                if (!_sw.IsRunning) _sw.Start();
                return TimeSpan.FromMilliseconds((double)_sw.ElapsedMilliseconds).TotalSeconds;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Global settings for the solution are stored here.
        /// </summary>
        public GlobalSettings()
        {

        }
        #endregion

        #region Methods

        public static IList<PageAreaItem> GetPageAreas()
        {
            IList<PageAreaItem> items = null;

            // Cached per user name under "PageAreas"; a null result (no groups or no mapped areas)
            // is never cached, so it is recomputed on every call.
            if (Caching.GetCustom("PageAreas", Thread.CurrentPrincipal.Identity.Name) != null)
                items = Caching.GetCustom("PageAreas", Thread.CurrentPrincipal.Identity.Name) as IList<PageAreaItem>;

            if (items == null)
            {
                // Group ids come from the per-user security group cache; with no groups the method
                // returns null rather than an empty list.
                Dictionary<int, string> groups = GlobalSettings.UserSecurityGroups();
                if (groups.Count > 0)
                {
                    string[] groupIds = new string[groups.Count];
                    int x = 0;
                    foreach (KeyValuePair<int, string> _group in groups)
                    {
                        // Keys are turned to strings because the In comparison takes a string
                        // array of ids.
                        groupIds[x] = _group.Key.ToString(); 
                        x++;
                    }

                    if ( x > 0)
                    {
                        // Duplicate page area ids across groups are passed as they are; the In
                        // comparison collapses them into one match each.
                        IList<PageAreaToSecurityGroupItem> groupsToSites = PageAreaToSecurityGroup.GetByField(PageAreaToSecurityGroupItem.Field.FK_SecurityGroupID, Comparison.In, groupIds);
                        string[] siteIds = new string[groupsToSites.Count];
                        x = 0;
                        foreach (PageAreaToSecurityGroupItem item in groupsToSites)
                        {
                            siteIds[x]=item.FK_PageAreaID.ToString();
                            x++;
                        }

                        // Only caches when at least one mapping exists, so a user whose groups map
                        // to no page areas gets null and no cache entry.
                        if (x > 0)
                        {
                            items = PageArea.GetByField(PageAreaItem.Field.ID, Comparison.In, siteIds);
                            Caching.AddCustom("PageAreas", Thread.CurrentPrincipal.Identity.Name, items);
                        }

                    }
                }

            }
            return items;

        }
        /// <summary>
        /// Gets the current user as an ADUserItem object.
        /// </summary>
        /// <returns>The current user as an ADUserItem object.</returns>
        public static ADUserItem CurrentUser()
        {
            //>> GetItem from ADUser Table by current user
            string userName = Thread.CurrentPrincipal.Identity.Name;
            // A null item means the principal has no row in the ADUser table, which is the case
            // for anonymous requests.
            ADUserItem item = ADUser.GetItem(userName);
            
            //>> If we are using anonymous authentication, use the System user.
            if (item == null) item = SystemUser();

            return item;
        }

        /// <summary>
        /// Gets the Application Pool user name.
        /// </summary>
        public static string ApplicationPoolUserName
        {
            get
            {
                // Resolved once and kept for the lifetime of the AppDomain; later calls return the
                // stored name.
                if (string.IsNullOrEmpty(_applicationPoolUserName))
                {
                    try
                    {
                        _applicationPoolUserName = System.Security.Principal.WindowsIdentity.GetCurrent().Name;
                    }
                    catch
                    {
                        _applicationPoolUserName = "AppPoolIdentity"; // Best effort, mostly seen in Win2k8 R2.
                    }
                }
                //>> This is a failsafe if WindowsIdentity throws a legit error.
                if (string.IsNullOrEmpty(_applicationPoolUserName))
                    _applicationPoolUserName = "AppPoolIdentity"; // Best effort, mostly seen in Win2k8 R2.

                return _applicationPoolUserName;
            }
        }

        /// <summary>
        /// Settings XML used in AppMan dialogs (even window, CM05+ only)
        /// </summary>
        public static string SettingsXml
        {
            get
            {
                return _settingsXml;
            }
            set
            {
                _settingsXml = value;
            }
        }


        /// <summary>
        /// Checks if the current ConfigMgr WMI Class is "Late Bound" (2012) or not.
        /// </summary>
        /// <returns>True if its a Late Bound version compatible with 2012+.</returns>
        public static bool IsConfigMgr2012Plus()
        {
            bool result = false;
            try
            {
                // The version is read only once per AppDomain; both flags are static, so a change
                // of provider version is not seen until restart.
                if (!_cmVersionDiscovered)
                {

                    string _result = GarneRel.ConfigMgr.Query.SMSVersion;
                    if (!string.IsNullOrEmpty(_result))
                    {
                        // Only the first character of the version string is parsed, so "5.00.7711"
                        // gives 5 and counts as 2012+, while "4.00.6487" gives 4 and does not. A
                        // leading non-digit makes int.Parse throw, and the exception is rethrown
                        // before the discovered flag is set.
                        if (int.Parse(_result.Substring(0, 1)) >= 5) // We only look at the first part of the version.
                        {
                            _cm2012 = true;
                        }
                    }
                    // Set even when the version string is empty, so an empty version is remembered
                    // as pre-2012.
                    _cmVersionDiscovered = true;
                }
                result = _cm2012;
            }
            catch (Exception __e)
            {
                throw;
            }

            return result;
        }
        /// <summary>
        /// Checks if the administrator has locked down the console.
        /// </summary>
        /// <returns>True if the console is locked down, otherwise false.</returns>
        public static bool IsAdminLockedDown()
        {
            bool result = false;
            try
            {
                if (HttpContext.Current != null)
                {
                    // The key includes the session id, so each session holds its own lockdown
                    // flag; a missing or unparsable value leaves the result false.
                    if (HttpContext.Current.Session["AdminLockDown_" + HttpContext.Current.Session.SessionID] != null)
                    {
                        bool.TryParse(HttpContext.Current.Session["AdminLockDown_" + HttpContext.Current.Session.SessionID].ToString(), out result);
                    }
                }
            }
            catch { }
            return result;
        }

        /// <summary>
        /// Gets the WMI Connection pooling settings from portal DB.
        /// </summary>
        /// <returns>True if administrator has enabled connection pooling on WMI connections.</returns>
        public static bool UseWMIConnectionPooling()
        {
            bool result = false;
            try
            {
                // Do not call the Settings.UseWMIConnectionPool every time (db hits)...
                if (!_connectionPoolTouched)
                {
                    _useConnectionPool = Settings.UseWMIConnectionPool;
                    _connectionPoolTouched = true;
                }
                result = _useConnectionPool;
            }
            catch { }

            return result;
        }

        /// <summary>
        /// Checks if the installation is a Community Edition.
        /// </summary>
        /// <returns>True if the installation is Community Edition, otherwise false.</returns>
        public static bool CommunityEdition()
        {
            // An empty license key is treated as the Community Edition.
            return Settings.EmptyLicense;
        }

        /// <summary>
        /// Sets the current lockdown value.
        /// </summary>
        /// <param name="currentStatus">True if lockdown is enabled.</param>
        public static void SetAdminLockdownStatus(bool currentStatus)
        {
            bool isAdmin = false;
            char[] separators = new char[] { ',', ';' };
            // The administrator group setting may list several groups separated by ',' or ';';
            // membership in any one of them is enough.
            string[] groups = Settings.SystemAdministratorGroup.Split(separators);
            foreach (string _group in groups)
            {
                if (Security.IsMemberOf(_group))
                {
                    isAdmin = true;
                    break;
                }
                else
                    isAdmin = false;
            }

            // Non-administrators cannot change lockdown; the call is ignored silently.
            if (isAdmin)
            {
                HttpContext.Current.Session["AdminLockDown_" + HttpContext.Current.Session.SessionID] = currentStatus;
                // Clearing rootSiteAccess forces it to be rebuilt under the new lockdown state.
                HttpContext.Current.Session["rootSiteAccess"] = null;
            }
        }

        /// <summary>
        /// Returns a valid system user.
        /// </summary>
        /// <returns>A valid system user for use in the portal.</returns>
        public static ADUserItem SystemUser( )
        {
            // new Guid() is the all-zero Guid, so every system user shares the same id.
            return new ADUserItem(new Guid(), "", "", "System", "Portal", "System");
        }

        /// <summary>
        /// Retrieves all the user's assigned security groups.
        /// </summary>
        /// <returns>Dictionary containing all assigned security groups.</returns>
        public static Dictionary<int, string> UserSecurityGroups()
        {
            // The check-then-add pattern below is repeated by each User* and RBAC* method: the
            // value is built by Security on first use and then served from Caching until that
            // entry is removed.
            if (Caching.Get(Caching.OBJECT_TYPE.SecurityGroups) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.SecurityGroups, Security.SecurityGroups());
            }

            return (Dictionary<int, string>)Caching.Get(Caching.OBJECT_TYPE.SecurityGroups);
        }

        /// <summary>
        /// Retrieves all the user's assigned distribution scopes with collectionids.
        /// </summary>
        /// <returns>Dictionary containing all assigned security groups.</returns>
        public static Dictionary<string, string> UserDistributionScopesCollections()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.DistributionScopeCollections) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.DistributionScopeCollections, Security.UserDistributionScopeCollections());
            }

            return (Dictionary<string, string>)Caching.Get(Caching.OBJECT_TYPE.DistributionScopeCollections);
        }

        /// <summary>
        /// Retrieves all the permissions assigned to the user.
        /// </summary>
        /// <returns>Dictionary containing system class ids and permissions.</returns>
        public static Dictionary<int, Security.PermissionType> UserClassPermissions()
        {
            // Its not really "using" the Categories, however using the act of building the object to know what level is needed.
            if (Caching.Get(Caching.OBJECT_TYPE.ClassPermissions) == null)
            {
                // The built dictionary is cached whole; later changes to class permissions are not
                // seen until the cache entry is removed.
                Caching.Add(Caching.OBJECT_TYPE.ClassPermissions, Security.UserClassPermissions());
            }

            return (Dictionary<int, Security.PermissionType>)Caching.Get(Caching.OBJECT_TYPE.ClassPermissions);
        }

        public static Dictionary<int, Security.PermissionType> UserClassPermissionsByService(string userName)
        {
            // Its not really "using" the Categories, however using the act of building the object to know what level is needed.
            if (Caching.Get(Caching.OBJECT_TYPE.ClassPermissions, userName) == null)
            {
                //>> Need to rework the caching methods to be "service" based not the user.
                Caching.Add(Caching.OBJECT_TYPE.ClassPermissions, Security.UserClassPermissions());
            }

            return (Dictionary<int, Security.PermissionType>)Caching.Get(Caching.OBJECT_TYPE.ClassPermissions, userName);
        }


        /// <summary>
        /// Retrieves all the packages assigned to the user.
        /// </summary>
        /// <returns>Dictionary containing the user's packages.</returns>
        public static Dictionary<int, string> UserPackages()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.Packages) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.Packages, Security.UserSoftware());
            }

            return (Dictionary<int, string>)Caching.Get(Caching.OBJECT_TYPE.Packages);
        }

        /// <summary>
        /// Retrieves all the remote tools that the user has permission to use.
        /// </summary>
        /// <returns>List containing the id's of the remote tools.</returns>
        public static List<int> UserRemoteTools()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.RemoteTools) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.RemoteTools, Security.UserRemoteTools());
            }

            return (List<int>)Caching.Get(Caching.OBJECT_TYPE.RemoteTools);
        }

        /// <summary>
        /// Retrieves all the MDT Roles that the user has permission to use in processing.
        /// </summary>
        /// <returns>List containing the SQL ID of the Role.</returns>
        public static HashSet<int> UserMDTRoles()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.MDTRoles) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.MDTRoles, Security.UserMDTRoles());
            }

            return (HashSet<int>)Caching.Get(Caching.OBJECT_TYPE.MDTRoles);
        }

        /// <summary>
        /// Retrieves all the portal reports that the user has permission to use in processing.
        /// </summary>
        /// <returns>List containing the SQL ID of the Report Area.</returns>
        public static HashSet<int> UserReports()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.Reports) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.Reports, Security.UserReports());
            }

            return (HashSet<int>)Caching.Get(Caching.OBJECT_TYPE.Reports);
        }

        /// <summary>
        /// Retrieves all the collections that the user has permission to use in LockDown mode, used when using admin lockdown.
        /// </summary>
        /// <returns>List containing the id's of the collections.</returns>
        public static HashSet<int> RBACCollections( )
        {
            if (Caching.Get(Caching.OBJECT_TYPE.Collections) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.Collections, Security.UserCollections());
            }
            
            return (HashSet<int>)Caching.Get(Caching.OBJECT_TYPE.Collections);
        }

        /// <summary>
        /// Retrieves all the collections that the user has permission to use in LockDown mode, used when using admin lockdown.
        /// </summary>
        /// <returns>List containing the id's of the collections.</returns>
        public static HashSet<string> RBACCollectionIds()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.CollectionIds) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.CollectionIds, Security.UserCollectionIds());
            }

            return (HashSet<string>)Caching.Get(Caching.OBJECT_TYPE.CollectionIds);
        }

        /// <summary>
        /// Retrieves all the boot images that the user has permission to use in LockDown mode, used when using admin lockdown.
        /// </summary>
        /// <returns>List containing the id's of the boot images.</returns>
        public static HashSet<string> RBACBootImages()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.BootImages) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.BootImages, Security.UserBootImages());
            }

            return (HashSet<string>)Caching.Get(Caching.OBJECT_TYPE.BootImages);
        }

        /// <summary>
        /// Retrieves all the os images that the user has permission to use in LockDown mode, used when using admin lockdown.
        /// </summary>
        /// <returns>List containing the id's of the os images.</returns>
        public static HashSet<string> RBACOSImages()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.OSImages) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.OSImages, Security.UserOSImages());
            }

            return (HashSet<string>)Caching.Get(Caching.OBJECT_TYPE.OSImages);
        }

        /// <summary>
        /// Retrieves all the naming templates that the user has permission to use in LockDown mode, used when using admin lockdown.
        /// </summary>
        /// <returns>List containing the id's of the naming templates.</returns>
        public static Dictionary<int, List<int>> UserOSDTemplate()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.NamingTemplate) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.NamingTemplate, Security.UserNamingTemplates());
            }

            return (Dictionary<int, List<int>>)Caching.Get(Caching.OBJECT_TYPE.NamingTemplate);
        }

        /// <summary>
        /// Retrieves all the number serie rules that the user has permission to use in LockDown mode, used when using admin lockdown.
        /// </summary>
        /// <returns>List containing the id's of the number serie rules.</returns>
        public static Dictionary<int, List<int>> UserOSDNumberSerie()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.NumberSerie) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.NumberSerie, Security.UserNumberSerie());
            }

            return (Dictionary<int, List<int>>)Caching.Get(Caching.OBJECT_TYPE.NumberSerie);
        }

        /// <summary>
        /// Retrieves all the oraginizational units that the user has permission to use in LockDown mode, used when using admin lockdown.
        /// </summary>
        /// <returns>List containing the id's of the oraginizational units.</returns>
        public static Dictionary<int, List<int>> UserOU()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.OrganizationalUnit) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.OrganizationalUnit, Security.UserOU());
            }

            return (Dictionary<int, List<int>>)Caching.Get(Caching.OBJECT_TYPE.OrganizationalUnit);
        }

        /// <summary>
        /// Retrieves all the specific permissions assigned to the user.
        /// </summary>
        /// <returns>Dictionary containing the specific permissions.</returns>
        public static Dictionary<string, int> UserSpecificPermissions()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.SpecificPermissions) == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.SpecificPermissions, Security.UserSpecificPermissions());
            }

            return (Dictionary<string, int>)Caching.Get(Caching.OBJECT_TYPE.SpecificPermissions);
        }

        /// <summary>
        /// Gets all the packages from the provider.
        /// </summary>
        /// <returns>DataTable containing all the packages in the system.</returns>
        public static DataTable GlobalPackages()
        {
            // Stored under the "System" key, so one copy is shared by all users instead of one per
            // user.
            if (Caching.Get(Caching.OBJECT_TYPE.Packages, "System") == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.Packages, "System", GarneRel.ConfigMgr.Query.GetPackages());
            }
            return (DataTable)Caching.Get(Caching.OBJECT_TYPE.Packages, "System");
        }

        /// <summary>
        /// Gets all the package programs from the provider.
        /// </summary>
        /// <returns>DataTable containing all the programs related to an package in the system.</returns>
        public static DataTable GlobalPrograms()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.Programs, "System") == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.Programs, "System", GarneRel.ConfigMgr.Query.GetPackagePrograms());
            }
            return (DataTable)Caching.Get(Caching.OBJECT_TYPE.Programs, "System");
        }

        /// <summary>
        /// Gets all the system classifications from the PortalCore.
        /// </summary>
        /// <returns>DataTable containing all the system configurations.</returns>
        public static DataTable GlobalSystemClass()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.Systemclass, "System") == null)
            {
                // Core system classes are read from the portal database, not the provider, and
                // shared under "System".
                Caching.Add(Caching.OBJECT_TYPE.Systemclass, "System", SystemClass.GetCoreDataTable());
            }
            return (DataTable)Caching.Get(Caching.OBJECT_TYPE.Systemclass, "System");
        }

        /// <summary>
        /// Gets all the global conditions from the provider.
        /// </summary>
        /// <returns>DataTable containing all the global conditions in the system.</returns>
        public static List<GarneRel.ConfigMgr.ApplicationManagement.GlobalCondtionItem> GlobalConditions()
        {
            if (Caching.Get(Caching.OBJECT_TYPE.GlobalConditions, "System") == null)
            {
                Caching.Add(Caching.OBJECT_TYPE.GlobalConditions, "System", GarneRel.ConfigMgr.ApplicationManagement.GetGlobalConditions());
            }
            return (List<GarneRel.ConfigMgr.ApplicationManagement.GlobalCondtionItem>)Caching.Get(Caching.OBJECT_TYPE.GlobalConditions, "System");
        }

        /// <summary>
        /// Gets all the computers from the provider.
        /// </summary>
        /// <returns>IList<ComputerItem> containing all the computers in the system. Filter listing AND runs filters on listing if distribution groups assigned with filters are discovered.</returns>
        public static IList<ComputerItem> PortalComputerList()
        {
            // Held in Session, not Caching, so each session has its own filtered list that lasts
            // as long as the session.
            if (System.Web.HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalComputerObjects.ToString()] == null)
            {
                //>> Compose a list to contain each allowed computer based on either filters or collections. In case multiple filters or collections are selected.
                IList<ComputerItem> computers = new List<ComputerItem>();

                //>> Load all computers into memory for future manipulation
                IList<ComputerItem> ComputerList = DAL.Computer.GetAll();

                // Super admins see every computer with no scope filtering.
                if (Security.IsPortalSuperAdmin())
                {
                    computers = ComputerList;
                }
                else
                {
                    if (ComputerList.Count > 0)
                    {
                        // Collection ids are gathered into a ';'-separated string; starting with
                        // ";" and splitting with RemoveEmptyEntries turns ";A;B;" into ["A","B"]
                        // and ";" alone into an empty array.
                        string j = ";";
                        List<DistributionScopeItem> filters = new List<DistributionScopeItem>();
                        //>> Get all the Distribution Groups that the user is a member of.
                        Logging.Trace(LogLevel.Debug, "*** Getting Computers (as List of ComputerItem) ***");
                        Logging.Trace(LogLevel.Debug, "Getting Deployment Scope membership.");
                        foreach (KeyValuePair<string, string> item in GlobalSettings.UserDistributionScopesCollections())
                        {
                            DistributionScopeItem DI = DistributionScope.GetItem(item.Value, (int)PortalResourceType.TargetComputers);
                            // GetItem is asked only for computer scopes, so a null here skips
                            // scopes of other resource types.
                            if (DI == null) { continue; } // Probably a user deployment scope
                            // Filter scopes are evaluated in memory below; every other type is
                            // treated as collection based and its collection id (the key) is
                            // collected.
                            if (DI.Type.ToLower() == "filter")
                            {
                                Logging.Trace(LogLevel.Debug, "Allowed Deployment Scope: '" + item.Value + "', type '" + DI.Type + "' (Based on database)");
                                filters.Add(DI);
                                continue;
                            }
                            Logging.Trace(LogLevel.Debug, "Allowed Deployment Scope: '" + item.Value + "', type '" + DI.Type + "' pointing to collection ID " + item.Key);
                            j = j + item.Key + ";";
                        }



                        string[] collections = j.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                        HashSet<int> HIDS = new HashSet<int>();

                        Logging.Trace(LogLevel.Debug, "Processing Filter based Deployment Scopes.");
                        Logging.Trace(LogLevel.Debug, filters.Count + " Filter based Deployment Scopes found.");

                        Logging.Trace(LogLevel.Debug, "Getting all computers from database into memory.");
                        Logging.Trace(LogLevel.Debug, "All computers loaded, passing on to filter based distribution groups.");
                        if (filters.Count > 0)
                        {
                            foreach (DistributionScopeItem DI in filters)
                            {
                                Logging.Trace(LogLevel.Debug, "Processing Filter based Deployment Scope '" + DI.Name + "'");
                                IList<ComputerItem> items;
                                // Scopes below version 3 use the older filter engine; version 3
                                // and above use GetFilteredResources3.
                                if (DI.Version < 3)
                                    items = (IList<ComputerItem>)DAL.Computer.GetFilteredResources2(DI.Filter, ComputerList, DAL.Computer.FilterReturnType.PortalObject);
                                else
                                    items = (IList<ComputerItem>)DAL.Computer.GetFilteredResources3(DI.Filter, ComputerList);
                                Logging.Trace(LogLevel.Debug, "Found " + items.Count + " filtered resources, now adding those to list if not already present.");
                                foreach (ComputerItem u in items)
                                {
                                    // HIDS keeps each computer id once when several filters or
                                    // collections match the same machine.
                                    if (!HIDS.Contains(u.Id))
                                    {
                                        Logging.Trace(LogLevel.Debug, "Allowed filtered computer: " + u.Name);

                                        System.Diagnostics.Debug.WriteLine(u.Id);
                                        computers.Add(u);
                                        HIDS.Add(u.Id);
                                    }
                                }
                            }
                        }

                        Logging.Trace(LogLevel.Debug, "Processing Collection based Deployment Scopes.");
                        Logging.Trace(LogLevel.Debug, collections.Length + " Collection based Deployment Scopes found.");
                        if (collections.Length > 0)
                        {
                            DataTable collectionResources = ConfigMgr.Query.GetResourcesFromCollections(collections);
                            Logging.Trace(LogLevel.Debug, "Found " + collectionResources.Rows.Count + " resources in collections, now adding those to list if not already present.");
                            foreach (DataRow DR in collectionResources.Rows)
                            {
                                // Collection members are matched to portal computers by name, not
                                // id, so one name can add several portal computers and a name with
                                // no portal match adds none.
                                var col = (from cmp in ComputerList where cmp.Name == DR["Name"].ToString() select cmp);
                                // A LINQ query is never null; an empty result simply adds nothing.
                                if (col != null)
                                {
                                    foreach (GarneRel.Core.DAL.ComputerItem c in col)
                                    {
                                        if (!HIDS.Contains(c.Id))
                                        {
                                            Logging.Trace(LogLevel.Debug, "Allowed collection resource: " + c.Name + " (PortalID " + c.Id.ToString() + ")");
                                            computers.Add(c);
                                            HIDS.Add(c.Id);
                                        }
                                    }
                                }
                            }
                        }

                        // With no computer scopes at all, the user sees every computer; but once
                        // any scope exists, only its matches are shown, even if that is none.
                        if (filters.Count == 0 && collections.Length == 0) // No need to spend cycles if we have a filtered or collection based list.
                        {
                            computers = ComputerList;   // Added to fix issue where no computers where returned from collection query, as "null" was compared with "empty array"
                        }
                    }
                    else // No computers in the portal database...
                    {
                        Logging.Trace(LogLevel.Debug, "User has no rights to list any computers from ConfigMgr.");
                    }
                }
                // Performance testing pads the list with generated computers, and only when it
                // already holds at least one.
                if (computers.Count > 0 && Settings.PerfTest && Settings.PerfTest_Computers > 0) // Performance testing...
                {
                    int it = Settings.PerfTest_Computers;
                    computers = Perf.AddComputers(computers, it);
                }
                Logging.Trace(LogLevel.Debug, "Adding Computer list to cache...");

                Stopwatch sw = new Stopwatch();
                sw.Start();
                // The padded or filtered list is what gets cached, so later calls return the same
                // list until the session entry is cleared.
                HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalComputerObjects.ToString()] = computers;

                sw.Stop();
                Logging.Trace(LogLevel.Debug, "Cache insert took " + sw.ElapsedMilliseconds.ToString() + " msecs.");
                Logging.Trace(LogLevel.Debug, "Returning resource list.");
                return computers;

            }
            else
            {
                Logging.Trace(LogLevel.Debug, "Computers - Returning cached objects.");
                return (IList<ComputerItem>)HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalComputerObjects.ToString()];
            }
        }

        /// <summary>
        /// Gets all the user objects from the provider.
        /// </summary>
        /// <returns>IList<UserItem> containing all the users in the system. Filter listing AND runs filters on listing if distribution groups assigned with filters are discovered.</returns>
        public static IList<UserItem> PortalUserList()
        {
            if (System.Web.HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalUserObjects.ToString()] == null)
            {
                //>> Compose a list to contain each allowed user based on either filters or collections. In case multiple filters or collections are selected.
                IList<UserItem> users = new List<UserItem>();

                //>> Load all users into memory for future manipulation
                IList<UserItem> UserList = DAL.User.GetAll();

                if (Security.IsPortalSuperAdmin())
                {
                    users = UserList;
                }
                else
                {
                    if (UserList.Count > 0)
                    {
                        List<DistributionScopeItem> filters = new List<DistributionScopeItem>();
                        //>> Get all the Distribution Groups that the user is a member of.
                        Logging.Trace(LogLevel.Debug, "*** Getting Users (as List of UserItem) ***");
                        Logging.Trace(LogLevel.Debug, "Getting User Deployment Scope membership.");
                        // When no user scopes exist anywhere, every user is visible (see the else
                        // branch); scope filtering applies only once one is defined.
                        if (DistributionScope.GetAll().Any(x => x.ResourceType == (int)PortalResourceType.TargetUsers))
                        {
                            foreach (KeyValuePair<string, string> item in GlobalSettings.UserDistributionScopesCollections())
                            {
                                DistributionScopeItem DI = DistributionScope.GetItem(item.Value, (int)PortalResourceType.TargetUsers);
                                if (DI == null) { continue; } // Probably a computer deployment scope
                                // Only filter scopes apply to users; collection scopes for users
                                // are skipped.
                                if (DI.Type.ToLower() != "filter") continue; // We Currently only support Filters, bail if this is "collection"
                                if (DI.ResourceType != (int)PortalResourceType.TargetUsers) continue; // Do not try to query users with computer queries...
                                Logging.Trace(LogLevel.Debug, "Allowed User Deployment Scope: '" + item.Value + "', type '" + DI.Type + "' (Based on database)");
                                filters.Add(DI);
                            }

                            HashSet<int> hids = new HashSet<int>();

                            Logging.Trace(LogLevel.Debug, "Processing Filter based User Deployment Scopes.");
                            Logging.Trace(LogLevel.Debug, filters.Count + " Filter based User Deployment Scopes found.");

                            Logging.Trace(LogLevel.Debug, "Getting all users from database into memory.");
                            // The result is not used below; filtering runs against UserList.
                            IList<UserItem> allUsers = DAL.User.GetAll();
                            Logging.Trace(LogLevel.Debug, "All users loaded, passing on to filter based distribution groups.");
                            foreach (DistributionScopeItem DI in filters)
                            {
                                Logging.Trace(LogLevel.Debug, "Processing Filter based User Deployment Scope '" + DI.Name + "'");
                                IList<UserItem> items = (IList<UserItem>)DAL.User.GetFilteredUsers(DI.Filter, UserList);
                                Logging.Trace(LogLevel.Debug, "Found " + items.Count + " filtered users, now adding those to list if not already present.");
                                foreach (UserItem u in items)
                                {
                                    // hids keeps each user once when several filters match the
                                    // same user.
                                    if (!hids.Contains(u.Id))
                                    {
                                        Logging.Trace(LogLevel.Debug, "Allowed filtered user: " + u.Name);

                                        System.Diagnostics.Debug.WriteLine(u.Id);
                                        users.Add(u);
                                        hids.Add(u.Id);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // No user scopes are defined in the portal, so all users are shown.
                            users = UserList;
                        }
                    }
                    else
                    {
                        Logging.Trace(LogLevel.Debug, "User has no rights to list any users from ConfigMgr.");
                    }
                }
                if (users.Count > 0 && Settings.PerfTest && Settings.PerfTest_Users > 0) // Performance testing...
                {
                    int it = Settings.PerfTest_Users;
                    users = Utilities.Perf.AddUsers(users, it);
                }
                Logging.Trace(LogLevel.Debug, "Adding User list to cache...");
                Stopwatch sw = new Stopwatch();
                sw.Start();
                HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalUserObjects.ToString()] = users;
                sw.Stop();
                Logging.Trace(LogLevel.Debug, "Cache insert took " + sw.ElapsedMilliseconds.ToString() + " msecs.");
                Logging.Trace(LogLevel.Debug, "Returning user list.");
                return users;
            }
            else
            {
                Logging.Trace(LogLevel.Debug, "UserList - Returning cached objects.");
                return (IList<UserItem>)HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalUserObjects.ToString()];
            }
        }

        /// <summary>
        /// Gets all the software that are assigned to the user based on category, filter, permissions, RBAC scope.
        /// </summary>
        /// <returns>IList<SoftwareItem> containing all the software the user may see.</returns>
        public static IList<SoftwareItem> PortalSoftwareList(string callerUserName)
        {
            // Cached per session, so the callerUserName of the first call decides ownership
            // matches for the rest of the session.
            if (System.Web.HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalSoftwareObjects.ToString()] == null)
            {
                //>> Compose a list to contain each allowed software item.
                IList<SoftwareItem> list = new List<SoftwareItem>();

                //>> Load all packages into memory for future manipulation
                IList<SoftwareItem> SWList = Software.GetAll();


                IList<SoftwareItem> resultList = new List<SoftwareItem>();
                // With RBAC on, the candidate list is narrowed to packages the provider allows for
                // the caller's admin ids; with no admin ids it stays empty and nothing passes.
                if (Settings.ConfigMgr_UseRBAC) // RBAC/Scope
                {
                    IList<Int32> adminIDs = Admin.GetAllAdminIDs(System.Web.HttpContext.Current.User, Settings.ConfigMgr_CustomAccount);
                    if (adminIDs.Count > 0)
                    {
                        var packagesViaScope = ConfigMgr.Query.GetAllAllowedSoftware(adminIDs).AsEnumerable();
                        foreach (SoftwareItem swItem in SWList)
                        {
                            // Each software item scans the allowed rows, so the cost grows with
                            // items times allowed packages.
                            if (packagesViaScope.Any(x => x.Field<string>("PackageID").ToString() == swItem.PackageId) == true)
                            {
                                resultList.Add(swItem);
                            }
                        }

                        if (Security.IsPortalSuperAdmin())
                        {
                            list = SWList; // Superadmins can see all software.
                        }

                    }
                }
                else
                {
                    resultList = SWList;
                }

                // Super admins get the full list, so they are not limited by scope when RBAC is
                // on.
                if (Security.IsPortalSuperAdmin())
                {
                    list = SWList;
                }
                else
                {
                    //>> Check Package Classes 3 using portal permissions.
                    GarneRel.Core.DAL.SystemClassItem packages = GarneRel.Core.DAL.SystemClass.GetItem( "packages" );
                    bool _hasPackagePermission = Security.HasClassPermission(packages.Id, GarneRel.Core.Security.PermissionType.view) || Security.HasClassPermission(packages.Id, GarneRel.Core.Security.PermissionType.manage);

                    GarneRel.Core.DAL.SystemClassItem taskSequences = GarneRel.Core.DAL.SystemClass.GetItem("tasksequence");
                    bool _hasTaskSequencesPermission = Security.HasClassPermission(taskSequences.Id, GarneRel.Core.Security.PermissionType.view) || Security.HasClassPermission(taskSequences.Id, GarneRel.Core.Security.PermissionType.manage);

                    // View or manage on both packages and task sequences grants all software from
                    // the RBAC-narrowed list with no object-level checks.
                    if (_hasPackagePermission && _hasTaskSequencesPermission) // Backwards compatible, do nothing if both permissions set.
                    {
                        list = resultList;
                    }
                    else // Seems we will need to filter based on UserObject and Category where applicable.
                    {
                        Dictionary<int, string> AllowedPackages = Security.UserSoftware();
                        foreach (SoftwareItem swItem in resultList)
                        {
                            // Package type 2 is handled as a task sequence: it is allowed by class
                            // permission, by ownership, or by an instance permission on any of the
                            // user's groups.
                            if (swItem.PackageTypeId == (int)Software.SoftwareType.TaskSequence) // Process Category 2 
                            {
                                // Ownership is compared case-insensitively; a null Owner here
                                // throws.
                                if (_hasTaskSequencesPermission || swItem.Owner.ToLower() == callerUserName.ToLower())
                                {
                                    list.Add(swItem); // Allow all tasksequences as the portal has granted permissions to tasksequences in general, add owner too...
                                }
                                else // do object level lockdown for TS'es.
                                {
                                    // Special case for TaskSequences... TaskSequences groups can be created with no User Objects Specific.
                                    Dictionary<int, string> groups = UserSecurityGroups();
                                    foreach (KeyValuePair<int, string> item in groups)
                                    {
                                        SecurityInstancePermissionItem sip = SecurityInstancePermission.GetItem(taskSequences.Id, swItem.Id.ToString(), item.Key);
                                        if (sip != null)
                                        {
                                            int _p = sip.Permissions;
                                            // Bit 1 of the instance permissions grants access. The
                                            // item is added once per group that has the bit, so it
                                            // can appear more than once.
                                            if ((_p & 1) != 0)
                                            {
                                                list.Add(swItem);
                                            }
                                        }
                                    }
                                }
                            }
                            else // All other Categories are just add.
                            {
                                // Other types pass with the package class permission, a per-object
                                // grant matched by PackageId, or ownership.
                                if (_hasPackagePermission || AllowedPackages.ContainsValue(swItem.PackageId) || swItem.Owner.ToLower() == callerUserName.ToLower()) // the Package or Application is allowed via a UserObject permission or is the owner.
                                {
                                    list.Add(swItem);
                                }
                            }
                        }
                    }
                }

                // Performance padding adds applications, packages and task sequences separately,
                // each only when its count is above zero.
                if (list.Count > 0 && Settings.PerfTest) // Performance testing...
                {
                    if (Settings.PerfTest_Applications > 0) list = Utilities.Perf.AddApplications(list, Settings.PerfTest_Applications);
                    if (Settings.PerfTest_Packages > 0) list = Utilities.Perf.AddPackages(list, Settings.PerfTest_Packages);
                    if (Settings.PerfTest_TaskSequences > 0) list = Utilities.Perf.AddSoftwareTaskSequences(list, Settings.PerfTest_TaskSequences);
                }

                System.Web.HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalSoftwareObjects.ToString()] = list;
                return list;
            }
            else
            {
                Logging.Trace(LogLevel.Debug, "PortalSoftwareList - Returning cached objects.");
                return (IList<SoftwareItem>)HttpContext.Current.Session[Caching.OBJECT_TYPE.PortalSoftwareObjects.ToString()];
            }
        }

        /// <summary>
        /// Gets all assigned resource and user collections the user has been granted access to!
        /// </summary>
        /// <returns>List<string> of all assigned resources.</returns>
        public static List<string> UserSpecificResources( string userName, List<string> existingList )
        {
            // A null existingList reads the cached list; a non-null one replaces it. With nothing
            // cached, a new empty list is returned and not stored.
            if (existingList == null)
            {
                if (Caching.Get(Caching.OBJECT_TYPE.UnmanagedResources, userName) == null)
                {
                    return new List<string>();
                }
            }
            else
            {
                Caching.Add(Caching.OBJECT_TYPE.UnmanagedResources, userName, existingList);
            }
            return (List<string>)Caching.Get(Caching.OBJECT_TYPE.UnmanagedResources, userName);
        }

        /// <summary>
        /// Gets the Domain (SMS_ACTIVE_DIRECTORY_DOMAINS Domain) mapped DomainItem, or null if no domain name matches.
        /// </summary>
        /// <param name="name">The name of the domain to find.</param>
        /// <returns>DomainItem</returns>
        public static DomainItem GetDomainByName(string name)
        {
            // The domain list is held in Application state and shared by all users until the
            // application restarts.
            if (System.Web.HttpContext.Current.Application["Domains"] == null)
            {
                System.Web.HttpContext.Current.Application["Domains"] = DAL.Domain.GetAll(); // Cache it as the AD Domains in a forest won't change very often...
            }
            IList<DomainItem> items = (IList<DomainItem>)System.Web.HttpContext.Current.Application["Domains"];
            foreach (DomainItem item in items)
            {
                // The match is case-insensitive; a null name throws on ToLower.
                if (item.Name.ToLower() == name.ToLower()) return item;

            }
            return null;
        }

        /// <summary>
        /// Gets the Domain (SMS_ACTIVE_DIRECTORY_DOMAINS Domain) mapped DomainItem, or null if no NetBIOS name matches.
        /// </summary>
        /// <param name="netBiosName">The NetBIOS name of the domain to find.</param>
        /// <returns>DomainItem</returns>
        public static DomainItem GetDomainByNetBiosName(string netBiosName)
        {
            if (System.Web.HttpContext.Current.Application["Domains"] == null)
            {
                System.Web.HttpContext.Current.Application["Domains"] = DAL.Domain.GetAll(); // Cache it as the AD Domains in a forest won't change very often...
            }
            IList<DomainItem> items = (IList<DomainItem>)System.Web.HttpContext.Current.Application["Domains"];
            foreach (DomainItem item in items)
            {
                if (item.NetBiosName.ToLower() == netBiosName.ToLower()) return item;

            }
            return null;
        }
        /// <summary>
        /// Gets the two letter ISO culture ID based on the user language preference.
        /// </summary>
        /// <returns>Two letter ISO culture ID</returns>
        public static string UserCulture()
        {

            string lang = "";
            if(HttpContext.Current.Request.UserLanguages != null)
            { 
                var LangArray = HttpContext.Current.Request.UserLanguages;

                // Returns the first browser language tag as sent, such as "en-US", which may be
                // longer than two letters; Settings.Culture is used only when the browser sends no
                // languages or an empty list.
                foreach(var _temp in LangArray)
                {
                    return _temp;
                }
            }
            //>> Check if the user culture says something...
            if (lang == "") lang = Settings.Culture;
            return lang;
        }

        /// <summary>
        /// Gets the product name as in the Assembly (non display product name)
        /// </summary>
        /// <returns>String with the product name of the portal.</returns>
        public static string ProductName()
        {
            return Assembly.Product();
        }
        /// <summary>
        /// Gets the copyright notice from the VersionInfo.
        /// </summary>
        /// <returns>Copyright notice.</returns>
        public static string CopyrightNotice(bool AsHTMLLink)
        {
            string source = "";
            if (AsHTMLLink) // Used for Login.Master
            {
                source = string.Format("<a href=\"http://www.prirolio.example\" target=\"_blank\">{0}</a>", Assembly.Company());
            }
            else // Bottom of page
            {
                source = Assembly.Company();
            }
            return string.Format("{0} v{1} by {2}", ProductName(), Assembly.Version(), source);
        }

        // Empty license variables
        private static bool _licenseTypeTouched = false;
        private static bool _advancedLicenseType = false;
        
        /// <summary>
        /// Checks if the current license is an "Advanced" license.
        /// </summary>
        public static bool IsAdvanced
        {

            get
            {
                // The touched flag is set only after a successful check, so a throwing validation
                // is tried again on every call and returns false meanwhile.
                if (!_licenseTypeTouched)
                {
                    try
                    {
                        _advancedLicenseType = License.Validation.IsAdvanced(Settings.LicenseKey);
                        _licenseTypeTouched = true;
                    }
                    catch { }
                }

                return _advancedLicenseType;
            }
        }
        /// <summary>
        /// Gets the connection string used for the portal database.
        /// </summary>
        public static string DBConnString
        {

            get
            {
                try
                {
                    return Settings.Portal_DBConnString;
                }
                catch
                {
                    return "";
                }
            }
        }


        /// <summary>
        /// Checks if to use web.config or database configuration mode
        /// </summary>
        private static string _useDatabaseConfiguration = "false";
        public static bool UseDatabaseConfiguration
        {
            get
            {
                bool result = false;

                //>> Using the Enum Type shipped with DCM, values are stored as string and compared as string representations
                switch (_useDatabaseConfiguration.ToLower())
                {
                    // The initial value "false" stops the database check; it runs only if the
                    // field is set to "notconfigured".
                    case "false":
                        return false; // No need to check anything :-)
                    case "true":
                        return true; // No need to check anything :-)
                    case "notconfigured":
                        break; // Check below...
                }

                //>> Continue if needed, we are checking if we need to check the database for any further settings...
                if (_useDatabaseConfiguration == "notconfigured")
                {

                    //>> If web.config has data
                    if (System.Configuration.ConfigurationManager.AppSettings["SQLServerName"] != string.Empty)
                        if (ConnectionString != string.Empty)

                            //>> Do another database lookup...
                            try
                            {

                                SQLHelper SQLH = new SQLHelper(ConnectionString);
                                //>> Check if the database is set to use database configuration
                                string sql = "Configuration";

                                //>> Use Safe Parameterized Query...

                                SelectQueryBuilder q = new SelectQueryBuilder();
                                q.SelectFromTable("[" + sql + "]");
                                q.AddWhere("Category", Comparison.Equals, "General");
                                q.AddWhere("Variable", Comparison.Equals, "DataConverted");
                                q.SelectColumn("Value");
                                // A missing DataConverted row gives null, and ToLower then throws;
                                // the catch turns that into false.
                                string val = SQLH.ExecuteScalar<string>(q.BuildQuery());

                                //>> Set result value if the  setting does not exists, default to "wev.confg setting, existing installations).
                                if (val.ToLower() == "true") result = true;

                            }
                            catch (Exception __e)
                            {
                                //>> We can not discover it if something fails, hence; this calls our only settings entries...
                                result = false; // Assume we are using web.config if something fails...
                            }
                        else
                            result = false;
                    else
                        result = false;
                }

                // Any outcome, including a failed lookup, is stored, so the database is asked at
                // most once per AppDomain.
                _useDatabaseConfiguration = result.ToString();
                return result;

            }
        }
        /// <summary>
        /// Gets the connection string used for the portal database.
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                try
                {
                    SqlConnectionStringBuilder cs = new SqlConnectionStringBuilder();
                    cs.DataSource = System.Configuration.ConfigurationManager.AppSettings["SQLServerName"];
                    cs.InitialCatalog = System.Configuration.ConfigurationManager.AppSettings["SQLDatabaseName"];
                    string SQLmode = System.Configuration.ConfigurationManager.AppSettings["SQLAuthenticationMode"];
                    // Any value other than exactly "Windows", including a missing key, uses SQL
                    // authentication with the DPAPI-protected password.
                    if (SQLmode == "Windows")
                        cs.IntegratedSecurity = true;
                    else
                    {
                        cs.IntegratedSecurity = false;
                        cs.UserID = System.Configuration.ConfigurationManager.AppSettings["SQLUserName"];
                        cs.Password = DPAPICrypt.Decrypt(System.Configuration.ConfigurationManager.AppSettings["SQLPassword"]);
                    }

                    // Any failure, including a password that cannot be decrypted, gives an empty
                    // string rather than an exception.
                    return cs.ConnectionString;
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Gets the application path.
        /// </summary>
        public static string AppPath
        {
            get
            {
                return HttpRuntime.AppDomainAppPath;
            }
        }
        /// <summary>
        /// Gets the base url of the site.
        /// </summary>
        public static string BaseUrl
        {
            get
            {
                // Add in if not default port...
                string si = HttpContext.Current.Request.Url.IsDefaultPort ? HttpContext.Current.Request.Url.Host : HttpContext.Current.Request.Url.Authority;

                return string.Format("{0}://{1}/", HttpContext.Current.Request.Url.Scheme, si); // Fix for non default port instances 20140313.
            }
        }
        /// <summary>
        /// Checks if the instance is configured.
        /// </summary>
        public static bool Configured
        {
            get
            {
                try
                {
                    string configured = Assembly.FormatVersion(ConfigurationVersion, Assembly.VersionFormat.Major | Assembly.VersionFormat.Minor | Assembly.VersionFormat.Patch);
                    string running = Assembly.FormatVersion(CurrentVersion, Assembly.VersionFormat.Major | Assembly.VersionFormat.Minor | Assembly.VersionFormat.Patch);
                    if (running != configured)
                        Logging.Trace(LogLevel.Warning, String.Format("Current version is different from the configured version : '{0}','{1}'", running, configured));

                    // A missing Version key makes formatting throw, and the catch reports the
                    // instance as not configured.
                    return configured == running;
                }
                catch
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Gets or sets the configuration version used in the portal instance.
        /// </summary>
        /// <example>1.0.12.3 (3 parts version)</example>
        /// <returns></returns>
        public static string ConfigurationVersion
        {
            get
            {
                try
                {
                    return System.Configuration.ConfigurationManager.AppSettings["Version"];
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                SaveAppSetting("Version", value);
            }
        }

        /// <summary>
        /// Gets the current version used in the portal instance.
        /// </summary>
        /// <example>1.0.12.1 (4 parts version)</example>
        /// <returns></returns>
        public static string CurrentVersion
        {
            get
            {
                return Assembly.Version();
            }
        }
        /// <summary>
        /// Gets or sets the latest version of the product.
        /// </summary>
        /// <example>1.0.12.1 (4 parts version)</example>
        /// <returns></returns>
        public static string LastestVersion
        {
            get
            {
                try
                {
                    return System.Configuration.ConfigurationManager.AppSettings["LastestVersion"].ToString();
                }
                catch
                {
                    return "";
                }
            }
            set
            {
                SaveAppSetting("LastestVersion", value);
            }
        }

        /// <summary>
        /// Gets or sets the version check period.
        /// </summary>
        /// <returns></returns>
        public static int VersionCheckPeriod
        {
            get
            {
                int defaultPeriod = 7;
                int period;
                // Outside a request (no HttpContext) the setting is not read and the default of 7
                // is used; a missing or non-numeric value also gives 7.
                if (HttpContext.Current != null)
                {
                    if (int.TryParse(System.Configuration.ConfigurationManager.AppSettings["VersionCheckPeriod"], out period))
                        return period;
                }

                return defaultPeriod;
            }
            set
            {
                SaveAppSetting("VersionCheckPeriod", value.ToString());
            }
        }
        /// <summary>
        /// Gets the debug mode status.
        /// </summary>
        public static bool DebugMode
        {
            get
            {
                try
                {
                    // A missing or non-boolean value gives false.
                    return bool.Parse(System.Configuration.ConfigurationManager.AppSettings["DebugMode"]);
                }
                catch
                {
                    return false;
                }
            }
        }

        #region Private Methods
        /// <summary>
        /// Save a var in web config settings.
        /// </summary>
        /// <param name="key">The name of the key.</param>
        /// <param name="value">The value that will be saved.</param>
        protected static void SaveAppSetting(string key, string value)
        {
            try
            {
                ExeConfigurationFileMap file = new ExeConfigurationFileMap();
                // AppPath ends with a separator, so simple concatenation builds the web.config
                // path.
                file.ExeConfigFilename = AppPath + "web.config";
                System.Configuration.Configuration config = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(file, ConfigurationUserLevel.None);
                // The key must already exist in appSettings; a missing key gives a null element
                // and the save fails with a wrapped exception.
                config.AppSettings.Settings[key].Value = value;
                config.Save();
                // Refreshing the section lets later reads through ConfigurationManager see the new
                // value without a restart.
                System.Configuration.ConfigurationManager.RefreshSection("appSettings");
            }
            catch (System.Exception e)
            {
                throw new Exception("An error occurred while saving to web.config. " + e.Message, e);
            }
        }
        #endregion

        #endregion
    }
}
