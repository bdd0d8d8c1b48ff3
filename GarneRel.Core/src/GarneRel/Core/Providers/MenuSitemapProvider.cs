/*
 * Builds an ASP.NET site map from the system page table, starting at the page with alias "root"
 * and recursing through each page's children. Each kept page becomes a node whose roles list the
 * security groups holding view permission on it. IsAccessibleToUser matches those roles against
 * the current user's groups and lets portal super admins through. The tree is built once under a
 * lock and held in _rootNode. Clear drops it, through Reset or when a cache dependency on
 * configuration.xml fires, so the next root request rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Web.Caching;

namespace GarneRel.Core.Providers
{
    public class MenuSitemapProvider : StaticSiteMapProvider
    {
        /// <summary>
        /// Set for the duration of a build so a re-entrant call on the same thread returns null
        /// instead of recursing.
        /// </summary>
        private bool _building = false;
        /// <summary>
        /// Fixed key, so each build's cache Insert replaces the previous dependency entry rather
        /// than adding another.
        /// </summary>
        private const string _cacheDependencyKey = "PortalMenuSiteMapProviderCacheDependency";
        /// <summary>
        /// Null means not built. BuildSiteMap fills it and Clear resets it.
        /// </summary>
        private SiteMapNode _rootNode = null;
        /// <summary>
        /// Shared by all instances and assigned in Initialize, or at build time if that load failed,
        /// so groups created later are not seen until re-initialization. GetSiteMapNode iterates it
        /// for every allowed page, so it must be non-null by then.
        /// </summary>
        private static IList<DAL.SecurityGroupItem> allSecurityGroups = null;

        /// <summary>
        /// Public entry to the protected Clear, forcing the next root request to rebuild the tree.
        /// </summary>
        public void Reset()
        {
            Clear();
        }
        
        public override void Initialize(string name, NameValueCollection config)
        {
            try
            {
                // A failure here is swallowed and leaves the field as it was, null on a first run,
                // in which case BuildSiteMap loads it instead.
                allSecurityGroups = DAL.SecurityGroup.GetAll();
            } catch { }
            Logging.Trace(LogLevel.Debug, "SiteMapProvider initialized");
            // The group load above runs before this check, so it happens even when config is null.
            if (config == null)
                throw new ArgumentNullException("config");

            if (String.IsNullOrEmpty(name))
                name = "PortalMenuSiteMapProvider";

            // Remove comes first because Add on a key already holding an empty value would append,
            // giving ",Portal Site Map Provider" instead of replacing it.
            if (String.IsNullOrEmpty(config["description"]))
            {
                config.Remove("description");
                config.Add("description", "Portal Site Map Provider");
            }

            // Initialize the base provider
            base.Initialize(name, config);

            // Remove unrecognized attributes
            config.Remove("tableName");
            // These keys are removed only after base.Initialize has received the collection.
            config.Remove("cacheEnabled");
            config.Remove("cacheKey");
        }

        public override SiteMapNode BuildSiteMap()
        {
            lock (this)
            {
                // Checked inside the lock, so other threads wait for a build in progress; only a
                // re-entrant call on the building thread gets null.
                if (_building)
                    return null;

                // A build that ended on the placeholder path leaves this null, so the build is
                // retried on the next call.
                if (_rootNode != null)
                    return _rootNode;

                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                try
                {
                    _building = true;

                    // Remove any existing nodes from a previous BuildSiteMap...
                    base.Clear();

                    if (allSecurityGroups == null)
                        allSecurityGroups = DAL.SecurityGroup.GetAll();

                    DAL.SystemPageItem rootPageItem = null;
                    // A lookup that throws is treated the same as a missing root page.
                    try
                    {
                        rootPageItem = DAL.SystemPage.GetItem("root");
                    }
                    catch { }

                    // The placeholder node is neither added to the provider nor stored in
                    // _rootNode, so every later call repeats the build until a root page exists.
                    if (rootPageItem == null)
                    {
                        NameValueCollection attributes = new NameValueCollection();
                        NameValueCollection explicitResourceKeys = new NameValueCollection();
                        return new SiteMapNode(this, "0", "nopages.aspx", "Error", "/gfx/error.gif", new string[0], attributes, explicitResourceKeys, "root"); 
                    }

                    // Create root node
                    _rootNode = GetSiteMapNode(rootPageItem);
                    AddNode(_rootNode);

                    // Each level queries the children of one parent Id, and GetSiteMapNode adds
                    // one permission query per security group for each page. Build time therefore
                    // grows with pages times groups.
                    BuildChildSiteMapNodes(_rootNode, rootPageItem);

                    // The file dependency is registered only when configuration comes from
                    // configuration.xml. With database configuration, the tree stays cached until
                    // Reset.
                    if (GlobalSettings.UseDatabaseConfiguration == false && File.Exists(GlobalSettings.AppPath + "configuration.xml"))
                    {
                        string depFile = GlobalSettings.AppPath + "configuration.xml";
                        Logging.Trace(LogLevel.Debug, "Sitemap refresh depends on " + depFile);
                        CacheDependency dep = new CacheDependency(depFile);
                        // Replacing an earlier build's entry fires its callback with reason
                        // Removed, which OnSiteMapChanged ignores, so re-registering doesn't wipe
                        // the new tree.
                        HttpRuntime.Cache.Insert(_cacheDependencyKey, new System.Object(), dep,
                            Cache.NoAbsoluteExpiration, Cache.NoSlidingExpiration, CacheItemPriority.NotRemovable,
                            new CacheItemRemovedCallback(OnSiteMapChanged));
                    }
                }
                finally
                {
                    // Runs on every exit, including the placeholder return and exceptions, so a
                    // failed build doesn't leave the flag set.
                    _building = false;
                    Logging.Trace(LogLevel.Debug, "BuildMenuSiteMap : Build took " + stopwatch.ElapsedMilliseconds + " msec");
                    stopwatch.Stop();
                }

                return _rootNode;
            }
        }

        /// <summary>
        /// Hidden pages and pages GetSiteMapNode rejects are skipped together with their whole
        /// subtree, since recursion only follows nodes that were added.
        /// </summary>
        private void BuildChildSiteMapNodes(SiteMapNode parentSiteMapNode, DAL.SystemPageItem parentPageItem)
        {
            foreach (DAL.SystemPageItem item in DAL.SystemPage.GetAll(parentPageItem.Id, 0))
            {
                if (item.Hidden)
                    continue;

                SiteMapNode node = GetSiteMapNode(item);
                if (node != null)
                {
                    Logging.Trace(LogLevel.Debug, "Adding page \"" + item.SysFile + "\" to sitemap");
                    AddNode(node, parentSiteMapNode);

                    BuildChildSiteMapNodes(node, item);
                }
            }
        }

        /// <summary>
        /// Returns null for excluded aliases. Otherwise it builds a node keyed by the page Id,
        /// turning backslashes in the file and icon paths into forward slashes, e.g.
        /// "pages\list.aspx" becomes "pages/list.aspx".
        /// </summary>
        private SiteMapNode GetSiteMapNode(DAL.SystemPageItem pageItem)
        {
            System.Collections.IList roles = new System.Collections.ArrayList();

            // Always grant super admins access
            if (Security.IsPortalSuperAdmin())
            {
                Logging.Trace(LogLevel.Debug, "MenuSitemapProvider : Granting super admins access to \"" + pageItem.SysFile + "\" by default");
                roles.Add("*");
            }

            // check permissions
            bool allowed = true;
            bool advanced = false;

            // Aliases are compared lower-cased, so "OSDComputer" matches "osdcomputer". These
            // pages are dropped in every edition and logged as obsolete.
            switch (pageItem.Alias.ToLower())
            {
                case "osdcomputer":
                case "settingsadcontainers":
                case "settingsadcontainersedit":
                case "radwindowscheduleadvertisement":
                case "settingssecuritypermission":
                    allowed = false;
                    break;
            }

            // remove features not usable in standard edition
            if (GlobalSettings.IsAdvanced == false)
            {
                switch (pageItem.Alias.ToLower())
                {
                    case "packagenewrelease":
                    case "packagenewpatch":
                    case "distributionclone":
                    case "packagemappings":
                    case "osdcomputerspackagevariables":
                    case "osdaddcomputerpackagevariables":
                    case "servicewindowcollections":
                    case "radwindowassignmetadatarole":
                    case "radwindowschedule":
                    case "packagenewmetadata":
                    case "packagereplicate":
                    case "packagenewprogram":
                    case "tasksequence":
                    case "osdimport":
                    case "osdimportvalidate":
                    case "settingsgroups":
                    case "settingsgroups_addedit":
                    case "settingsservices":
                    case "settingsservicestasks":
                    case "softwareorderlinkedgroups":
                    case "settingssites":
                    case "settingstaskseq":
                    case "settingsdomain":
                    case "distributionscope":
                    case "settingscategory":
                    case "settingsostype":
                    case "cache":
                        allowed = false;
                        advanced = true;
                        break;
                }
            }
            

            if (allowed)
            {
                // One permission lookup per group per page. Only a grant whose type is view adds
                // the group's Name, and that name is what IsAccessibleToUser compares against.
                foreach (var security in allSecurityGroups)
                {
                    var grant = DAL.SecurityPagePermission.GetItem(pageItem.Id, security.Id);
                    if (grant == null)
                        continue;

                    if (grant.GetPermissionType() == Security.PermissionType.view)
                    {
                        Logging.Trace(LogLevel.Debug, "MenuSitemapProvider : Granting members of \"" + security.Name + "\" access to \"" + pageItem.SysFile + "\" based on given permissions");
                        roles.Add(security.Name);
                    }
                }

                NameValueCollection attributes = new NameValueCollection();
                attributes.Add("imageurl", pageItem.Icon.Replace("\\", "/"));
                attributes.Add("classid", pageItem.SystemClassId.ToString());
                attributes.Add("alias", pageItem.Alias.ToString());
                attributes.Add("hidden", pageItem.Hidden.ToString());

                NameValueCollection explicitResourceKeys = new NameValueCollection();

                return new SiteMapNode(this, pageItem.Id.ToString(), pageItem.SysFile.Replace("\\", "/"), pageItem.Title, pageItem.Description, roles, attributes, explicitResourceKeys, pageItem.Alias);
            }
            else
            {
                Logging.Trace(LogLevel.Debug, "MenuSitemapProvider : Page \"" + pageItem.SysFile + "\" will not be included. Reason: " + (advanced ? "Advanced Edtion page only" : "Page is obsolete"));
                return null;
            }
        }

        /// <summary>
        /// Every root request goes through BuildSiteMap, which returns the held tree when present.
        /// </summary>
        protected override SiteMapNode GetRootNodeCore()
        {
            return BuildSiteMap();
        }

        protected void OnSiteMapChanged(string key, object value, CacheItemRemovedReason reason)
        {
            lock (this)
            {
                // Only a change to the watched file clears the tree. Removals with other reasons
                // for this key are ignored.
                if (String.Compare(key, _cacheDependencyKey) == 0 && reason == CacheItemRemovedReason.DependencyChanged)
                {
                    // Clear the provider's state so that it gets reinitialized
                    // the next time someone requests something from it
                    Clear();
                }
            }
        }

        /// <summary>
        /// Super admins pass without a role check. Otherwise, the first node role found among the
        /// values of the user's security groups grants access. A node with no roles, or only "*",
        /// is denied.
        /// </summary>
        public override bool IsAccessibleToUser(HttpContext context, SiteMapNode node)
        {
            System.Security.Principal.IPrincipal user = context.User;
            if (Security.IsPortalSuperAdmin())
            {
                Logging.Trace(LogLevel.Debug, "MenuSitemapProvider", string.Format("{0} has access to \"{1}\" based on Administrator permissions", user.Identity.Name, node.Url));
                return true;
            }

            // Check roles
            foreach (string role in node.Roles)
            {
                if (role == "*") {
                    Logging.Trace(LogLevel.Debug, "MenuSitemapProvider", string.Format("Requested security role is *, ignoring.", user.Identity.Name, role));
                    continue;
                }
                
                if (GlobalSettings.UserSecurityGroups().ContainsValue(role)) {
                    Logging.Trace(LogLevel.Debug, "MenuSitemapProvider", string.Format("{0} has access to \"{1}\" based on security group \"{2}\"", user.Identity.Name, node.Url, role));
                    return true;
                }
            }

            Logging.Trace(LogLevel.Debug, "MenuSitemapProvider", string.Format("{0} has NO access to \"{1}\" based on security permissions", user.Identity.Name, node.Url));
            
            return false;
        }

        /// <summary>
        /// Locks the same object as BuildSiteMap, so clearing waits for a build in progress. The
        /// lock is re-entrant, so the call from OnSiteMapChanged, made inside its own lock, doesn't
        /// deadlock.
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
