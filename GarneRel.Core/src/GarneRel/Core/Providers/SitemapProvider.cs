using System;

using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections;

using System.Configuration.Provider;


using System.Security.Principal;

using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Diagnostics;

using System.IO;

using GarneRel.Core.DAL;

namespace GarneRel.Core.Providers
{
    /// <summary>
    /// Builds the portal navigation tree from database page records and attaches the security group
    /// names allowed to view each page. The built root is kept until Clear runs, so later calls
    /// return the same tree.
    /// </summary>
    public class SitemapProvider : StaticSiteMapProvider
    {
        /// <summary>
        /// Enable support for a cache dependency key,
        /// which will be used by the Sitemap Provider to identify
        /// the CacheDependency used to rebuild the sitemap
        /// </summary>
        private const string _cacheDependencyKey = "PortalSiteMapProviderCacheDependency";

        /// <summary>
        /// used to detect if BuildSiteMap is currently running.
        /// </summary>
        private bool _building = false;

        /// <summary>
        /// Last built SiteMapNode.
        /// </summary>
        private SiteMapNode _rootNode = null;

        private string sysAdmRole = "";

        // get list of all SecurityGroups from database
        static private IList<SecurityGroupItem> allSecurityGroups = null;

        /// <summary>
        /// Public entry point for the protected Clear, so callers outside the provider can force
        /// the next BuildSiteMap to read the pages again.
        /// </summary>
        public void Reset()
        {
            Clear();
        }

        /// <summary>
        /// Initialize provider.  Called by CLR following construction
        /// </summary>
        /// <param name="name">Provider short name</param>
        /// <param name="config">Persistent configuration data</param>
        public override void Initialize(string name, NameValueCollection config)
        {
            // Failures are swallowed here, so allSecurityGroups can stay null; BuildSiteMap then
            // loads it again before it makes the first node.
            try
            {
                allSecurityGroups = SecurityGroup.GetAll();
            }
            catch { }

            // Verify that config wasn't null
            if (config == null)
                throw new ArgumentNullException("config");

            // An empty provider name falls back to a fixed name because the base Initialize needs
            // a name.
            if (String.IsNullOrEmpty(name))
                name = "PortalSiteMapProvider";

            // Add a default "description" attribute to config if the attribute doesn’t exist or is empty 
            if (string.IsNullOrEmpty(config["description"]))
            {
                // Remove comes before Add because NameValueCollection.Add appends a second value
                // to an existing key and does not replace it.
                config.Remove("description");
                config.Add("description", "Portal Site Map Provider");
            }

            // Call the base class's Initialize method

            base.Initialize(name, config);

            // These keys are removed after base.Initialize has taken the name and description.
            config.Remove("tableName");
            config.Remove("cacheEnabled");
            config.Remove("cacheKey");
        }

        public override SiteMapNode BuildSiteMap()
        {
            // Re-entry guard: while a build is running on this thread, nested calls from base
            // methods such as AddNode get the root being built (AddNode reads RootNode to tell
            // the root from its children). The lock below is re-entrant, so it does not block
            // those calls; other threads wait on the lock until the build is done.
            if (_building && System.Threading.Monitor.IsEntered(this))
                return _rootNode;

            // Once a finished tree exists it is returned without the lock, and it stays until
            // Clear sets _rootNode to null.
            if (_rootNode != null && !_building)
                return _rootNode;

            lock (this)
            {
                // A thread that waited here for another thread's build returns that tree.
                if (_rootNode != null)
                    return _rootNode;

                Stopwatch sw = new Stopwatch();
                sw.Start();

                try
                {
                    _building = true;
                    // Read once per build, and GetSiteMapNode uses this value for every node.
                    sysAdmRole = Settings.SystemAdministratorGroup;

                    // Clear out current sitemap nodes
                    base.Clear();

                    // get root page\rootnode
                    SystemPageItem rootItem = null;
                    try
                    {
                        // Any error while reading the root page is treated the same as a missing
                        // root.
                        rootItem = SystemPage.GetItem("root");
                    }
                    catch
                    {
                    }


                    // if no root is defined in database something is wrong
                    if (rootItem == null)
                    {
                        // return a dummy root node

                        NameValueCollection rootAttributes = new NameValueCollection();
                        // The fallback node is not stored in _rootNode or added to the provider,
                        // so each request builds a new one and tries the database again.
                        NameValueCollection rootExplicitRouteValues = new NameValueCollection();
                        return new SiteMapNode(this, "0", "nopages.aspx", "Error", "/gfx/error.gif", new string[0], rootAttributes, rootExplicitRouteValues, "root");
                    }

                    if (allSecurityGroups == null)
                        allSecurityGroups = SecurityGroup.GetAll();

                    // The root is assigned before the recursive child build, and the finally block
                    // leaves it set even if a child fails. Later calls then return a partly built
                    // tree until Clear runs.
                    _rootNode = GetSiteMapNode(rootItem);
                    AddNode(_rootNode);
                    BuildChildSiteMapNodes(_rootNode, rootItem);

                    // The file dependency is only registered when settings come from
                    // configuration.xml and the file exists. With database configuration the tree
                    // is only rebuilt when Reset or Clear is called.
                    if (!GlobalSettings.UseDatabaseConfiguration && File.Exists(GlobalSettings.AppPath + "configuration.xml"))
                    {
                        // when database is not in use, setup a cache dependency to the configuration file
                        // so that the sitemap gets refreshed automatically
                        string configPath = GlobalSettings.AppPath + "configuration.xml";

                        Logging.Trace(LogLevel.Debug, "Sitemap refresh depends on " + configPath);
                        CacheDependency cd = new CacheDependency(configPath);
                        // NotRemovable keeps the marker from being evicted under memory pressure,
                        // so only a change to the file, or a replacement under the same key, fires
                        // OnSiteMapChanged.
                        HttpRuntime.Cache.Insert(_cacheDependencyKey, new object(), cd, Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable, OnSiteMapChanged);
                    }
                }
                finally
                {
                    // Always reset, even on an exception, or every later BuildSiteMap would have to
                    // take the lock.
                    _building = false;
                    Logging.Trace(LogLevel.Debug, "BuildSiteMap : Build took " + sw.ElapsedMilliseconds + " msec");
                    sw.Stop();
                }

                return _rootNode;
            }
        }

        /// <summary>
        /// Depth-first walk of the page table: each page's children are loaded with one query and
        /// added under their parent before recursion. A page that points back to one of its
        /// ancestors would recurse without end.
        /// </summary>
        private void BuildChildSiteMapNodes(SiteMapNode parentSiteMapNode, SystemPageItem parentPageItem)
        {
            IList<SystemPageItem> securityGroups = SystemPage.GetAll(parentPageItem.Id, 0);

            foreach (SystemPageItem childPageItem in securityGroups)
            {
                SiteMapNode childSiteMapNode = GetSiteMapNode(childPageItem);
                Logging.Trace(LogLevel.Debug, "Adding page \"" + childPageItem.SysFile + "\" to sitemap");
                AddNode(childSiteMapNode, parentSiteMapNode);

                // The child is added before its own children, because AddNode needs the parent to
                // be registered first.
                BuildChildSiteMapNodes(childSiteMapNode, childPageItem);
            }
        }

        /// <summary>
        /// Turns one page record into a node. Its roles list holds one "*" for each entry in the
        /// comma- or semicolon-separated administrator setting, then each group name that has view
        /// permission on the page.
        /// </summary>
        private SiteMapNode GetSiteMapNode(SystemPageItem pageItem)
        {
            List<string> accessRoles = new List<string>();

            // Example: "Admins;Helpdesk" splits into two parts, so "*" is added twice. The group
            // names themselves are only logged.
            if (sysAdmRole != "")
            {
                char[] delimiter = new char[] { ',', ';' };
                string[] roles = sysAdmRole.Split(delimiter);

                foreach (string role in roles)
                {
                    Logging.Trace(LogLevel.Debug, "SitemapProvider : Granting members of \"" + role + "\" access to \"" + pageItem.SysFile + "\" by default");
                    accessRoles.Add("*");
                }
            }

            bool bEnabled = true;
            bool bIsAdvanced = false;

            // bEnabled is always true here, so the branch that logs and returns null is never
            // reached.
            if (bEnabled)
            {
                // check security permissions first and apply accordingly
                foreach (SecurityGroupItem securityGroup in allSecurityGroups)
                {
                    // One permission lookup per group for each page, so a build costs pages ×
                    // groups queries.
                    SecurityPagePermissionItem permission = SecurityPagePermission.GetItem(pageItem.Id, securityGroup.Id);

                    if (permission == null) continue;

                    if (permission.GetPermissionType() == Security.PermissionType.view)
                    {
                        Logging.Trace(LogLevel.Debug, "SitemapProvider : Granting members of \"" + securityGroup.Name + "\" access to \"" + pageItem.SysFile + "\" based on given permissions");
                        accessRoles.Add(securityGroup.Name);
                    }
                }


                NameValueCollection pageNodeAttributes = new NameValueCollection();
                // Backslashes in stored paths are changed to forward slashes so the icon and the
                // page URL are valid URLs.
                pageNodeAttributes.Add("imageurl", pageItem.Icon.Replace("\\","/"));
                pageNodeAttributes.Add("classid", pageItem.SystemClassId.ToString());
                pageNodeAttributes.Add("alias", pageItem.Alias.ToString());
                pageNodeAttributes.Add("hidden", pageItem.Hidden.ToString());

                NameValueCollection rootExplicitRouteValues = new NameValueCollection();

                // The page id is the node key, so it must be unique across the tree, and the URL
                // must be unique as well for AddNode to accept the node.
                SiteMapNode pageNode = new SiteMapNode(this, pageItem.Id.ToString(), pageItem.SysFile.Replace("\\","/"), pageItem.Title, pageItem.Description, accessRoles, pageNodeAttributes, rootExplicitRouteValues, pageItem.Alias);

                return pageNode;
            }
            Logging.Trace(LogLevel.Debug, "SitemapProvider : Page \"" + pageItem.SysFile + "\" will not be included. Reason: " + (bIsAdvanced ? "Advanced Edtion page only" : "Page is obsolete"));
            return null;
        }   


        /// <summary>
        /// Implementation of abstract method.
        /// </summary>
        protected override SiteMapNode GetRootNodeCore()
        {
            return BuildSiteMap();
        }

        /// <summary>
        /// Runs on a cache callback thread when the configuration.xml dependency changes. It only
        /// clears the tree, and the next request rebuilds it.
        /// </summary>
        protected void OnSiteMapChanged(string key, object value, CacheItemRemovedReason reason)
        {
            lock (this)
            {
                // Other removal reasons, such as the marker being replaced on the next build, must
                // not clear the tree, or the rebuild would wipe itself.
                if (String.Compare(key, _cacheDependencyKey) == 0
                    && reason == CacheItemRemovedReason.DependencyChanged)
                {
                    this.Clear();
                }
            }
        }

        public override bool IsAccessibleToUser(HttpContext context, SiteMapNode node)
        {
            IPrincipal user = context.User;

            // Portal super administrators bypass the role checks on every node.
            if (Security.IsPortalSuperAdmin())
            {
                Logging.Trace(LogLevel.Debug, "SitemapProvider", string.Format("{0} has access to \"{1}\" based on Administrator permissions", user.Identity.Name, node.Url));
                return true;
            }

            foreach (string roleFromProvider in node.Roles)
            {
                // The "*" entries added for the administrator setting do not grant access here.
                // They are skipped, and only real group names are compared.
                if (roleFromProvider == "*")
                {
                    Logging.Trace(LogLevel.Debug, "MenuSitemapProvider", string.Format("Requested security role is *, ignoring.", user.Identity.Name, roleFromProvider));
                    continue;
                }

                // Matches the node's roles against the values of the current user's group
                // collection, so role names must equal those stored values exactly.
                if (GlobalSettings.UserSecurityGroups().ContainsValue(roleFromProvider))
                {
                    Logging.Trace(LogLevel.Debug, "SitemapProvider", string.Format("{0} has access to \"{1}\" based on security group \"{2}\"", user.Identity.Name, node.Url, roleFromProvider));
                    return true;
                }
            }


            Logging.Trace(LogLevel.Debug, "SitemapProvider", string.Format("{0} has NO access to \"{1}\" based on security permissions", user.Identity.Name, node.Url));

            // ! Crazy piece of code to work around a limitation in the SiteMap provider
            // We will not show an error when someone logged in NO access rights to the root portal page
            // Instead we will redirect to a no rights page explicitly
            // When we do not restrict page access, the admin account will get the authenticated page instead of Unauthenticated
            if (node.Url == "/default.aspx")
            {
                Logging.Trace(LogLevel.Debug, "SitemapProvider", "node.url is " + node.Url + ", setting context.Session \'rootSiteAccess\' to \'denied\'");
                context.Session["rootSiteAccess"] = "denied";
                context.Session["rootSiteAccessDeniedUserName"] = user.Identity.Name;
            }

            return false;
        }

        /// <summary>
        /// Takes the same lock as BuildSiteMap, so a clear coming from the cache callback cannot
        /// run in the middle of a build.
        /// </summary>
        protected override void Clear()
        {
            lock (this)
            {
                _rootNode = null;
                base.Clear();
            }
        }
    }
}
