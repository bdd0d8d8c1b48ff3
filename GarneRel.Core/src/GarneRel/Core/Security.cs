/*
 * Works out what the current caller may see and do in the portal, from their role membership and
 * the portal's security groups. IsMemberOf splits a role string. IsInRoles checks each role
 * against the web user, or the WCF caller's Windows identity when there is no HttpContext, and
 * caches each answer in _roleState under "user|role". SecurityGroups keeps the groups whose Roles
 * match, and the User* methods walk those groups. Most of them read the instance or class grants
 * stored for a system class id looked up by name, and several take a shortcut for super admins.
 * IsPortalSuperAdmin tests the configured admin groups and caches the answer per user, and admin
 * lockdown overrides it. The page methods redirect non-admins according to the page areas
 * GlobalSettings returns.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Management;
using System.Linq;
using System.Diagnostics;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices;
using System.ComponentModel;
using System.Data;
using GarneRel.Core.DAL;

namespace GarneRel.Core
{
    /// <summary>
    /// Apart from GetGroupMembership, every member is static. Most results depend on who
    /// HttpContext, or failing that the WCF security context, identifies, so the same call can give
    /// different answers to different callers.
    /// </summary>
    public class Security
    {

        /// <summary>
        /// Role results cached per "user|role" for the life of the process and shared by all
        /// requests and threads. Entries are never removed, so a change in group membership is only
        /// seen after a restart.
        /// </summary>
        private static Dictionary<string, bool> _roleState = new Dictionary<string, bool>();

        /// <summary>
        /// Each value is a single bit (1, 2, 4, 8, 16), so values combine with | and are tested
        /// with &amp;. The methods below also pass these int values as keys to ContainsKey on what
        /// GetPermissions returns.
        /// </summary>
        [Flags]
        public enum PermissionType
        {
            /// <summary>
            /// None is 0, which is the result of OR-ing nothing together and of any AND that finds
            /// no shared bit.
            /// </summary>
            None = 0,
            view = 1,
            create = 2,
            modify = 4,
            delete = 8,
            manage = 0x10
        }

        /// <summary>
        /// Plain sequential values starting at None = 0, not flags. Combining them gives a
        /// different member: OneToOne (1) | OneToMany (2) equals ManyToOne (3).
        /// </summary>
        public enum DistributionModeType
        {
            None,
            OneToOne,
            OneToMany,
            ManyToOne,
            ManyToMany
        }

        /// <summary>
        /// Maps id to name for every security group whose Roles string holds a role the current
        /// user is in. The group list is reloaded on each call, and callers below call this again
        /// inside their loops.
        /// </summary>
        public static Dictionary<int, string> SecurityGroups()
        {
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            // GetAll is turned into an array once, so the membership loop works over a fixed list.
            SecurityGroupItem[] groups = SecurityGroup.GetAll().ToArray();
            for (int i = 0; i < groups.Length; i++)
            {
                SecurityGroupItem item = groups[i];
                // Each group's Roles string goes through IsMemberOf, so it is split on ',' and ';'
                // and every part is checked against the role-state cache before any live lookup.
                if (IsMemberOf(item.Roles))
                {
                    // Add throws if two returned groups share an Id, so the result relies on the
                    // ids from SecurityGroup.GetAll being distinct.
                    dictionary.Add(item.Id, item.Name);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Returns key to scope name for the distribution scopes that any of the user's groups may
        /// view. Keys are CollectionIDs, with the scope id appended for Filter scopes.
        /// </summary>
        public static Dictionary<string, string> UserDistributionScopeCollections()
        {
            var dictionary = new Dictionary<string, string>();
            // The id of the "distribution" system class selects which instance grants are read.
            // The methods below use the same lookup by name with other class names.
            int classId = Library.GetSystemClassID("distribution");
            foreach (int groupId in SecurityGroups().Keys)
            {
                Logging.Trace(LogLevel.Debug, "Checking Deployment Scopes for Security Group \"" + SecurityGroups()[groupId] + "\"");
                foreach (SecurityInstancePermissionItem item in SecurityInstancePermission.GetAllBySecurityGroup(classId, groupId))
                {
                    // Key 1 is the view flag; instances without view are skipped.
                    if (item.GetPermissions().ContainsKey((int)PermissionType.view))
                    {
                        int id = 0;
                        // A key that does not parse gives id 0, which then goes through the same
                        // lookup.
                        int.TryParse(item.InstanceKey, out id);
                        // GetItem may return null for an id with no scope, including the 0 that
                        // comes from a key that does not parse. The null check drops such grants.
                        var ds = DistributionScope.GetItem(id);
                        if (ds != null)
                        {
                            string key = ds.CollectionID;
                            // Filter scopes share a CollectionID, so the scope id is appended to
                            // keep them apart; for example, "ABC00012" with id 7 gives
                            // "ABC00012_7".
                            if (ds.Type == "Filter") key = ds.CollectionID + "_" + ds.Id.ToString();
                            // The first group to grant a key wins the name; later duplicates are
                            // skipped.
                            if (!dictionary.ContainsKey(key))
                            {
                                Logging.Trace(LogLevel.Debug, "Security Group \"" + SecurityGroups()[groupId] + "\" has been granted permissions to Deployment Scope \"" + ds.Name + "\"");
                                dictionary.Add(key, ds.Name);
                            }
                        }
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// ORs together each group's flags for every system class, so a user has the union of
        /// permissions from all of their groups.
        /// </summary>
        public static Dictionary<int, PermissionType> UserClassPermissions()
        {

            // Maps system class id to the combined PermissionType. A class that no group mentions
            // has no entry, which HasClassPermission reads as false.
            var dictionary = new Dictionary<int, PermissionType>();
            try
            {
                foreach (int groupId in SecurityGroups().Keys)
                {
                    Logging.Trace(LogLevel.Debug, "Checking Class Permissions for Security Group \"" + SecurityGroups()[groupId] + "\"");
                    foreach (SecurityClassPermissionItem item in SecurityClassPermission.GetAllBySecurityGroup(groupId))
                    {
                        // Starting at 0 and OR-ing in each stored value merges the grants. If
                        // group A gives view (1) and group B gives modify|delete (12) on class 5,
                        // class 5 ends with 13.
                        PermissionType ptype = 0;
                        if (dictionary.ContainsKey(item.SystemClassId))
                        {
                            ptype = dictionary[item.SystemClassId];
                        }
                        ptype |= item.GetPermissionType();
                        if (dictionary.ContainsKey(item.SystemClassId))
                        {
                            dictionary[item.SystemClassId] = ptype;
                        }
                        else
                        {
                            dictionary.Add(item.SystemClassId, ptype);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logging.Trace(LogLevel.Debug, "Error building UserClassPermission. " + exception.Message);
                // The rethrow keeps only the message; the stack trace and inner exception are
                // lost.
                throw new Exception("Error building UserClassPermission. " + exception.Message);
            }
            Logging.Trace(LogLevel.Debug, "Returning User Class Permissions Dictionary holding " + dictionary.Keys.Count + " entries.");
            return dictionary;
        }

        /// <summary>
        /// Returns software id to package id for the software the user may view. Super admins get
        /// the full catalogue from both GetIDs and GetAll.
        /// </summary>
        public static Dictionary<int, string> UserSoftware()
        {
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            // GetIDs gives the id-to-package-id map that both branches read. The non-admin branch
            // also uses it as the list of software that still exists.
            var dict = Software.GetIDs();
            int classId = Library.GetSystemClassID("packages");
            // Super admins get every id from GetIDs, plus any package in GetAll that is not
            // already there.
            if (IsPortalSuperAdmin())
            {
                // The loop iterates dict itself, so TryGetValue always finds the key and every
                // GetIDs entry is copied.
                foreach (var item in dict)
                {
                    if (!dictionary.ContainsKey(item.Key))
                    {
                        string packageId = string.Empty;
                        if (dict.TryGetValue(item.Key, out packageId))
                            dictionary.Add(item.Key, packageId);
                    }
                }
                // GetAll may add ids that GetIDs did not return. Where both hold an id, the
                // package id from GetIDs is kept because it was added first.
                foreach (SoftwareItem softwareItem in Software.GetAll())
                {
                    if (!dictionary.ContainsKey(softwareItem.Id))
                    {
                        dictionary.Add(softwareItem.Id, softwareItem.PackageId);
                    }
                }
                return dictionary;
            }
            foreach (int groupId in SecurityGroups().Keys)
            {
                foreach (SecurityInstancePermissionItem item in SecurityInstancePermission.GetAllBySecurityGroup(classId, groupId))
                {
                    int softwareId = 0;
                    // Here an InstanceKey that does not parse is skipped outright rather than
                    // becoming id 0, because the && stops before the lookup.
                    if (item.GetPermissions().ContainsKey((int)PermissionType.view) && int.TryParse(item.InstanceKey, out softwareId))
                    {
                        // Only ids that Software.GetIDs still returns are kept, so grants for
                        // removed software are dropped.
                        if (dict.ContainsKey(softwareId))
                        {
                            if (!dictionary.ContainsKey(softwareId))
                            {
                                string packageId = string.Empty;
                                if (dict.TryGetValue(softwareId, out packageId))
                                    dictionary.Add(softwareId, packageId);
                            }
                        }
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Returns the ids of remote tools the user may view, each listed once. The ids are taken
        /// from the RemoteTool.GetItem result, so only tools that exist appear.
        /// </summary>
        public static List<int> UserRemoteTools()
        {
            List<int> list = new List<int>();
            int classId = Library.GetSystemClassID("remotetools");
            foreach (int groupId in SecurityGroups().Keys)
            {
                foreach (SecurityInstancePermissionItem item in SecurityInstancePermission.GetAllBySecurityGroup(classId, groupId))
                {
                    if (item.GetPermissions().ContainsKey((int)PermissionType.view))
                    {
                        int result = 0;
                        // A key that does not parse becomes 0, and it is kept only if
                        // RemoteTool.GetItem(0) returns a tool.
                        int.TryParse(item.InstanceKey, out result);
                        RemoteToolItem remoteTool = RemoteTool.GetItem(result);
                        // Duplicates across groups are dropped with List.Contains, which is a
                        // linear scan for each grant.
                        if (remoteTool != null && !list.Contains(remoteTool.Id))
                        {
                            list.Add(remoteTool.Id);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Each value is four 0/1 flags in the order view, modify, manage, delete, not in enum bit
        /// order. When several groups grant the same template, only the first group's flags are
        /// kept, with no merging.
        /// </summary>
        public static Dictionary<int, List<int>> UserNamingTemplates()
        {
            Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
            // Super admins get all four flags set on every template. One list instance is shared
            // by all entries, so changing one changes them all.
            if (IsPortalSuperAdmin())
            {
                List<int> allFlags = new List<int>();
                allFlags.Add(1);
                allFlags.Add(1);
                allFlags.Add(1);
                allFlags.Add(1);
                foreach (OSDTemplateItem item in OSDTemplate.GetAll())
                {
                    if (!dictionary.ContainsKey(item.Id))
                    {
                        dictionary.Add(item.Id, allFlags);
                    }
                }
                return dictionary;
            }
            // Non-admin flags come from the instance grants under the "settings/namingtemplates"
            // class.
            int classId = Library.GetSystemClassID("settings/namingtemplates");
            foreach (int groupId in SecurityGroups().Keys)
            {
                foreach (SecurityInstancePermissionItem item in SecurityInstancePermission.GetAllBySecurityGroup(classId, groupId))
                {
                    // A fresh list is built for each grant, in the order view, modify, manage,
                    // delete. A grant with view and delete but nothing else gives [1, 0, 0, 1].
                    List<int> flags = new List<int>();
                    int result = 0;
                    // An InstanceKey that does not parse gives key 0.
                    int.TryParse(item.InstanceKey, out result);
                    if (item.GetPermissions().ContainsKey((int)PermissionType.view))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.modify))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.manage))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.delete))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (!dictionary.ContainsKey(result))
                    {
                        dictionary.Add(result, flags);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Same four-flag layout as UserNamingTemplates. Group grants are read first, so for super
        /// admins any series already granted keeps its group flags rather than all ones.
        /// </summary>
        public static Dictionary<int, List<int>> UserNumberSerie()
        {
            var dictionary = new Dictionary<int, List<int>>();
            int classId = Library.GetSystemClassID("settings/numberserie");
            foreach (int groupId in SecurityGroups().Keys)
            {
                foreach (SecurityInstancePermissionItem item in SecurityInstancePermission.GetAllBySecurityGroup(classId, groupId))
                {
                    List<int> flags = new List<int>();
                    int result = 0;
                    // A key that does not parse becomes 0, so such grants land under series id 0,
                    // and only the first of them is kept.
                    int.TryParse(item.InstanceKey, out result);
                    if (item.GetPermissions().ContainsKey((int)PermissionType.view))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.modify))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.manage))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.delete))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (!dictionary.ContainsKey(result))
                    {
                        dictionary.Add(result, flags);
                    }
                }
            }
            // The all-ones list is built after the group pass, and each series not yet present
            // gets a reference to this one shared list.
            if (IsPortalSuperAdmin())
            {
                List<int> allFlags = new List<int>();
                allFlags.Add(1);
                allFlags.Add(1);
                allFlags.Add(1);
                allFlags.Add(1);
                foreach (OSDNumberSerie numberSerie in OSDNumberSeries.GetAll())
                {
                    if (!dictionary.ContainsKey(numberSerie.Id))
                    {
                        dictionary.Add(numberSerie.Id, allFlags);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Same layout and order as UserNumberSerie: group grants first, then all-ones for the
        /// remaining directory units when the user is a super admin.
        /// </summary>
        public static Dictionary<int, List<int>> UserOU()
        {
            Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
            // Grants are read under the "settings/ou" class and keyed by the parsed InstanceKey,
            // or 0 when the key does not parse.
            int classId = Library.GetSystemClassID("settings/ou");
            foreach (int groupId in SecurityGroups().Keys)
            {
                foreach (SecurityInstancePermissionItem item in SecurityInstancePermission.GetAllBySecurityGroup(classId, groupId))
                {
                    List<int> flags = new List<int>();
                    int result = 0;
                    int.TryParse(item.InstanceKey, out result);
                    if (item.GetPermissions().ContainsKey((int)PermissionType.view))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.modify))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.manage))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.delete))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (!dictionary.ContainsKey(result))
                    {
                        dictionary.Add(result, flags);
                    }
                }
            }
            if (IsPortalSuperAdmin())
            {
                List<int> allFlags = new List<int>();
                allFlags.Add(1);
                allFlags.Add(1);
                allFlags.Add(1);
                allFlags.Add(1);
                // Every unit from OrganizationalUnits.GetAll that no group granted gets the shared
                // all-ones list, so a change made through one entry shows in all of them.
                foreach (OrganizationalUnit unit in OrganizationalUnits.GetAll())
                {
                    if (!dictionary.ContainsKey(unit.Id))
                    {
                        dictionary.Add(unit.Id, allFlags);
                    }
                }
            }
            return dictionary;
        }

        public static HashSet<int> UserMDTRoles()
        {
            // Holds MDT role ids without duplicates, from either the full role table or the view
            // grants.
            HashSet<int> roleIds = new HashSet<int>();
            // Manage on the "mdtroles" class comes from the cached class permissions that
            // HasClassPermission reads, not from this user's instance grants.
            int classId = Library.GetSystemClassID("mdtroles");
            // Super admins and holders of manage on the class see every role; everyone else sees
            // only roles their groups can view.
            if (IsPortalSuperAdmin() || HasClassPermission(classId, PermissionType.manage))
            {
                foreach (DataRow row in GarneRel.MDT.Query.GetRoles().Rows)
                {
                    // int.Parse throws on a row with a non-numeric ID, unlike the TryParse used
                    // elsewhere.
                    int id = int.Parse( row["ID"].ToString() );
                    if (!roleIds.Contains(id))
                        roleIds.Add(id);
                }
            }
            else
            {
                foreach (int groupId in SecurityGroups().Keys)
                {
                    foreach (SecurityInstancePermissionItem item in SecurityInstancePermission.GetAllBySecurityGroup(classId, groupId))
                    {
                        if (item.GetPermissions().ContainsKey((int)PermissionType.view))
                        {
                            int result = 0;
                            // An InstanceKey that does not parse adds role id 0 to the set.
                            int.TryParse(item.InstanceKey, out result);
                            if (!roleIds.Contains(result))
                                roleIds.Add(result);
                        }
                    }
                }
            }
            return roleIds;
        }

        public static HashSet<int> UserReports()
        {
            // Holds every report id for super admins or for holders of manage on the "reports"
            // class, and otherwise only the reports with a view grant.
            HashSet<int> reportIds = new HashSet<int>();
            int classId = Library.GetSystemClassID("reports");
            if (IsPortalSuperAdmin() || HasClassPermission(classId, PermissionType.manage))
            {
                foreach (ReportItem item in Report.GetAll())
                {
                    if (!reportIds.Contains(item.Id))
                        reportIds.Add(item.Id);
                }
            }
            else
            {
                foreach (int groupId in SecurityGroups().Keys)
                {
                    foreach (SecurityInstancePermissionItem item in SecurityInstancePermission.GetAllBySecurityGroup(classId, groupId))
                    {
                        if (item.GetPermissions().ContainsKey((int)PermissionType.view))
                        {
                            int result = 0;
                            // As in UserMDTRoles, a key that does not parse adds id 0.
                            int.TryParse(item.InstanceKey, out result);
                            if (!reportIds.Contains(result))
                                reportIds.Add(result);
                        }
                    }
                }
            }
            return reportIds;
        }

        public static HashSet<int> UserCollections()
        {
            // Holds numeric collection ids the user may target. CollectionID values that are not
            // integers are left out at every step, including the built-in removal.
            HashSet<int> list = new HashSet<int>();
            // With RBAC on, only collections allowed to the user's admin ids are included, and
            // none at all when there are no ids. Otherwise every collection starts in the set.
            if (Settings.ConfigMgr_UseRBAC)
            {
                // This reads HttpContext.Current.User, so with RBAC on the method needs a web
                // request. The admin ids are looked up from that user and the configured custom
                // account.
                IList<int> AdminIDs = Admin.GetAllAdminIDs(HttpContext.Current.User, Settings.ConfigMgr_CustomAccount);
                if (AdminIDs.Count > 0)
                {
                    DataTable dataTable = GarneRel.ConfigMgr.Query.GetAllAllowedCollections(AdminIDs);
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        int tmp = 0;
                        if (int.TryParse(dataRow["CollectionID"].ToString(), out tmp))
                        {
                            if (!list.Contains(tmp))
                            {
                                list.Add(tmp);
                            }
                        }
                    }

                }
            }
            else 
            {
                DataTable dataTable = GarneRel.ConfigMgr.Query.GetAllCollections();
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    int tmp = 0;
                    if (int.TryParse(dataRow["CollectionID"].ToString(), out tmp))
                    {
                        if (!list.Contains(tmp))
                        {
                            list.Add(tmp);
                        }
                    }
                }
            }

            // Non-admins lose built-in collections unless at least one of their groups has
            // AllowBuiltinCollectionTargeting above 0.
            if (!IsPortalSuperAdmin())
            {
                bool AllowBuiltinCollectionTargeting = false;
                // Groups are checked in SecurityGroups order, and the loop stops at the first one
                // with a positive value. A group with no such setting, or a value of 0 or below,
                // does not allow it.
                foreach (int groupId in SecurityGroups().Keys)
                {
                    SecurityGroupPermissionsItem permItem = SecurityGroupPermissions.GetItem("AllowBuiltinCollectionTargeting", groupId);
                    if (permItem != null)
                    {
                        if (permItem.Value > 0)
                        {
                            AllowBuiltinCollectionTargeting = true;
                            break;
                        }
                    }
                }

                if (!AllowBuiltinCollectionTargeting)
                {
                    // A built-in collection is removed only if it is in the set, so ids that RBAC
                    // already left out need no work.
                    DataTable dataTable = GarneRel.ConfigMgr.Query.GetBuiltInCollections();
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        int tmp = 0;
                        if (int.TryParse(dataRow["CollectionID"].ToString(), out tmp))
                        {
                            if (list.Contains(tmp))
                            {
                                list.Remove(tmp);
                            }
                        }
                    }
                }
            }

            return list;
        }

        public static HashSet<string> UserCollectionIds()
        {
            // Applies the same filtering as UserCollections but returns the SiteID strings of the
            // allowed collections. The int CollectionIDs in tmplist only track which rows have
            // been taken.
            HashSet<string> list = new HashSet<string>();
            HashSet<int> tmplist = new HashSet<int>();
            if (Settings.ConfigMgr_UseRBAC)
            {
                // Like UserCollections, this path needs HttpContext.Current.User and so a web
                // request.
                IList<int> AdminIDs = Admin.GetAllAdminIDs(HttpContext.Current.User, Settings.ConfigMgr_CustomAccount);
                if (AdminIDs.Count > 0)
                {
                    DataTable dataTable = GarneRel.ConfigMgr.Query.GetAllAllowedCollections(AdminIDs);
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        int tmp = 0;
                        if (int.TryParse(dataRow["CollectionID"].ToString(), out tmp))
                        {
                            if (!tmplist.Contains(tmp))
                            {
                                tmplist.Add(tmp);
                                // The SiteID set only grows when a new CollectionID is seen, so a
                                // SiteID shared by two collection ids appears once.
                                list.Add(dataRow["SiteID"].ToString());
                            }
                        }
                    }

                }
            }
            else
            {
                DataTable dataTable = GarneRel.ConfigMgr.Query.GetAllCollections();
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    int tmp = 0;
                    if (int.TryParse(dataRow["CollectionID"].ToString(), out tmp))
                    {
                        if (!tmplist.Contains(tmp))
                        {
                            tmplist.Add(tmp);
                            list.Add(dataRow["SiteID"].ToString());
                        }
                    }
                }
            }

            if (!IsPortalSuperAdmin())
            {
                bool AllowBuiltinCollectionTargeting = false;
                foreach (int groupId in SecurityGroups().Keys)
                {
                    SecurityGroupPermissionsItem permItem = SecurityGroupPermissions.GetItem("AllowBuiltinCollectionTargeting", groupId);
                    if (permItem != null)
                    {
                        if (permItem.Value > 0)
                        {
                            AllowBuiltinCollectionTargeting = true;
                            break;
                        }
                    }
                }

                if (!AllowBuiltinCollectionTargeting)
                {
                    DataTable dataTable = GarneRel.ConfigMgr.Query.GetBuiltInCollections();
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        int tmp = 0;
                        if (int.TryParse(dataRow["CollectionID"].ToString(), out tmp))
                        {
                            if (tmplist.Contains(tmp))
                            {
                                tmplist.Remove(tmp);
                                // Removes by SiteID, so a SiteID shared with a collection still
                                // allowed is removed as well.
                                list.Remove(dataRow["SiteID"].ToString());
                            }
                        }
                    }
                }
            }

            return list;
        }


        /// <summary>
        /// Returns the package ids of boot images. There is no super-admin shortcut and no group
        /// filtering: with RBAC on, the set is whatever the user's admin ids allow, and it is empty
        /// when there are none.
        /// </summary>
        public static HashSet<string> UserBootImages()
        {
            HashSet<string> list = new HashSet<string>();
            if (Settings.ConfigMgr_UseRBAC)
            {
                IList<int> AdminIDs = Admin.GetAllAdminIDs(HttpContext.Current.User, Settings.ConfigMgr_CustomAccount);
                if (AdminIDs.Count > 0)
                {
                    DataTable dataTable = GarneRel.ConfigMgr.Query.GetAllAllowedBootImagePackages(AdminIDs);
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        // Empty PackageIDs are skipped. DBNull.ToString() is empty, so null values
                        // are skipped too.
                        if (!string.IsNullOrEmpty(dataRow["PackageID"].ToString()))
                        {
                            if (!list.Contains(dataRow["PackageID"].ToString()))
                            {
                                list.Add(dataRow["PackageID"].ToString());
                            }
                        }
                    }

                }
            }
            else
            {
                // Without RBAC, every boot image package with a non-empty PackageID is returned.
                DataTable dataTable = GarneRel.ConfigMgr.Query.GetBootImages();
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    if (!string.IsNullOrEmpty(dataRow["PackageID"].ToString()))
                    {
                        if (!list.Contains(dataRow["PackageID"].ToString()))
                        {
                            list.Add(dataRow["PackageID"].ToString());
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Has the same shape and rules as UserBootImages, but for OS image packages.
        /// </summary>
        public static HashSet<string> UserOSImages()
        {
            HashSet<string> list = new HashSet<string>();
            if (Settings.ConfigMgr_UseRBAC)
            {
                IList<int> AdminIDs = Admin.GetAllAdminIDs(HttpContext.Current.User, Settings.ConfigMgr_CustomAccount);
                if (AdminIDs.Count > 0)
                {
                    DataTable dataTable = GarneRel.ConfigMgr.Query.GetAllAllowedOSImagePackages(AdminIDs);
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        if (!string.IsNullOrEmpty(dataRow["PackageID"].ToString()))
                        {
                            if (!list.Contains(dataRow["PackageID"].ToString()))
                            {
                                list.Add(dataRow["PackageID"].ToString());
                            }
                        }
                    }

                }
            }
            else
            {
                DataTable dataTable = GarneRel.ConfigMgr.Query.GetOSImages();
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    if (!string.IsNullOrEmpty(dataRow["PackageID"].ToString()))
                    {
                        if (!list.Contains(dataRow["PackageID"].ToString()))
                        {
                            list.Add(dataRow["PackageID"].ToString());
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Four-flag layout as in UserNamingTemplates. Super admins get all ones for every role,
        /// while manage class permission is not considered here, unlike in UserMDTRoles.
        /// </summary>
        public static Dictionary<int, List<int>> UserMDTRolesService()
        {
            // Returns role id to four flags for MDT roles. For super admins the ids come from the
            // MDT role table; otherwise they come from the parsed InstanceKeys of the groups'
            // grants.
            Dictionary<int, List<int>> dictionary = new Dictionary<int, List<int>>();
            int classId = Library.GetSystemClassID("mdtroles");
            if (IsPortalSuperAdmin())
            {
                List<int> allFlags = new List<int>();
                allFlags.Add(1);
                allFlags.Add(1);
                allFlags.Add(1);
                allFlags.Add(1);
                foreach (DataRow row in GarneRel.MDT.Query.GetRoles().Rows)
                {
                    // This uses the same int.Parse as UserMDTRoles, so a single role row with a
                    // non-numeric ID makes the whole call throw.
                    int roleId = int.Parse(row["ID"].ToString());
                    if (!dictionary.ContainsKey(roleId))
                    {
                        dictionary.Add(roleId, allFlags);
                    }
                }
                return dictionary;
            }
            foreach (int groupId in SecurityGroups().Keys)
            {
                foreach (SecurityInstancePermissionItem item in SecurityInstancePermission.GetAllBySecurityGroup(classId, groupId))
                {
                    List<int> flags = new List<int>();
                    int result = 0;
                    // A key that does not parse becomes role id 0, and only the first grant for it
                    // is kept.
                    int.TryParse(item.InstanceKey, out result);
                    if (item.GetPermissions().ContainsKey((int)PermissionType.view))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.modify))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.manage))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (item.GetPermissions().ContainsKey((int)PermissionType.delete))
                    {
                        flags.Add(1);
                    }
                    else
                    {
                        flags.Add(0);
                    }
                    if (!dictionary.ContainsKey(result))
                    {
                        dictionary.Add(result, flags);
                    }
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Turns a combined int back into the list of single flags it contains.
        /// </summary>
        public static IList<PermissionType> GetAllPermissionTypes(int permissionFlags)
        {
            List<PermissionType> list = new List<PermissionType>();
            var allTypes = GetAllPermissionTypes();
            // Subtracts flags from the largest down, so 0x13 (19) gives manage (16), create (2)
            // and view (1). A value that is not a sum of flags drops the remainder; for example,
            // 32 gives manage only.
            foreach (PermissionType type in allTypes.OrderByDescending(element => (int)element))
            {
                // Zero or a negative input never passes this test, so either gives an empty list.
                if (permissionFlags >= (int)type)
                {
                    permissionFlags -= (int)type;
                    list.Add(type);
                }
            }
            // Sorted back into ascending flag order, with the list returned read-only.
            list.Sort();
            // AsReadOnly returns a wrapper, so callers cannot add or remove entries. For 19 they
            // get view, create and manage, in that order.
            return list.AsReadOnly();
        }

        /// <summary>
        /// True when the current user belongs to any group in SystemAdministratorGroup, and always
        /// false while the admin lockdown setting is on.
        /// </summary>
        public static bool IsPortalSuperAdmin()
        {
            // Starts at false so that only a matching group can set it.
            bool isSuperAdmin = false;
            if (System.Web.HttpContext.Current == null)
            {
                // WCF calls have no HttpContext; membership is then checked against the service
                // caller's identity without the per-user cache.
                return IsPortalServiceCallerSuperAdmin();
            }
            // The cache entry is keyed by the "IsPortalSuperAdmin" name plus the identity name. A
            // null value means nothing is cached yet, so the group check runs.
            if (Caching.GetCustom("IsPortalSuperAdmin", System.Web.HttpContext.Current.User.Identity.Name) == null)
            {
                // SystemAdministratorGroup may list several groups separated by ',' or ';';
                // membership of any one of them is enough.
                char[] separator = new char[] { ',', ';' };
                // Entries are not trimmed here. IsMemberOf splits each one again, and IsInRoles
                // trims it before calling IsInRole. An empty entry, such as one from a trailing
                // ';', never matches.
                string[] adminGroups = Settings.SystemAdministratorGroup.Split(separator);
                foreach (string group in adminGroups)
                {
                    Logging.Trace(LogLevel.Debug, "IsPortalSuperAdmin: checking group " + group);
                    if (IsMemberOf(group))
                    {
                        isSuperAdmin = true;
                        Logging.Trace(LogLevel.Debug, "IsPortalSuperAdmin: IsMember = True (based on membership of the group " + group);
                        break;
                    }
                    isSuperAdmin = false;
                    Logging.Trace(LogLevel.Debug, "IsPortalSuperAdmin: IsMember = False");
                }
                // Per-user cache of the super-admin result. Membership changes are not seen while
                // the entry stays cached.
                if (System.Web.HttpContext.Current != null)
                    Caching.AddCustom("IsPortalSuperAdmin", System.Web.HttpContext.Current.User.Identity.Name, isSuperAdmin);
            }
            else
            {
                // The cached object is unboxed as bool, with no new membership lookup.
                isSuperAdmin = (bool)Caching.GetCustom("IsPortalSuperAdmin", System.Web.HttpContext.Current.User.Identity.Name);
            }
            // Lockdown is applied after the cache is read, so it takes effect at once even for
            // users whose super-admin result is already cached as true.
            if (GarneRel.Core.GlobalSettings.IsAdminLockedDown())
                isSuperAdmin = false;
            return isSuperAdmin;
        }

        /// <summary>
        /// Same group test as IsPortalSuperAdmin, but without caching and without the lockdown
        /// override.
        /// </summary>
        public static bool IsPortalServiceCallerSuperAdmin()
        {
            // Runs the full group check on every call. IsInRoles still prefers HttpContext, so
            // inside a web request this tests the web user rather than a WCF caller.
            bool isSuperAdmin = false;
            char[] separator = new char[] { ',', ';' };
            string[] adminGroups = Settings.SystemAdministratorGroup.Split(separator);
            foreach (string group in adminGroups)
            {
                if (IsMemberOf(group))
                {
                    isSuperAdmin = true;
                    break;
                }
                isSuperAdmin = false;
            }
            return isSuperAdmin;
        }

        /// <summary>
        /// Takes a ','/';' separated list of roles and is true when the user is in any of them. An
        /// empty string is always false; null is not guarded and throws on Split.
        /// </summary>
        public static bool IsMemberOf(string roles)
        {
            // Only "" is compared here, so a string of spaces or separators is passed on to
            // IsInRoles as it is.
            if (roles != "")
            {
                char[] separator = new char[] { ',', ';' };
                if (IsInRoles(roles.Split(separator)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the web user first and the WCF caller only when there is no HttpContext. It
        /// returns on the first matching role.
        /// </summary>
        private static bool IsInRoles(string[] Roles)
        {
            // The whole loop sits inside the try, so one failing lookup stops every remaining
            // role, not just the current one.
            try
            {
                foreach (string role in Roles)
                {
                    // With an HttpContext but a null User, each role is skipped without caching.
                    // With neither context, every role is skipped and the result is false.
                    if (System.Web.HttpContext.Current != null)
                    {
                        if (System.Web.HttpContext.Current.User != null)
                        {
                            bool state = false;
                            // A cached false goes on to the next role instead of returning, so
                            // every role in the list is still tried before the answer is false.
                            if (TryGetRoleState(System.Web.HttpContext.Current.User.Identity.Name + "|" + role, out state))
                            {
                                Logging.Trace(LogLevel.Debug, "IsInRole for " + System.Web.HttpContext.Current.User.Identity.Name + " (" + role + "): Cached entry returned " + state.ToString());
                                if (state)
                                    return true;
                                continue;
                            }
                            bool isInRole = System.Web.HttpContext.Current.User.IsInRole(role.Trim());
                            Logging.Trace(LogLevel.Debug, "IsInRole for " + System.Web.HttpContext.Current.User.Identity.Name + " (" + role + "): httpcontext IsInRole returned " + isInRole.ToString());
                            // The cache key is the identity name, a "|" and the role string as
                            // given, untrimmed, while the check itself uses the trimmed role; so
                            // "A; B" and "A;B" produce separate entries for B. An existing entry
                            // for the key is overwritten.
                            SetRoleState(System.Web.HttpContext.Current.User.Identity.Name + "|" + role, isInRole);
                            if (isInRole)
                            {
                                Logging.Trace(LogLevel.Information, System.Web.HttpContext.Current.User.Identity.Name + " is member of " + role);
                                return true;
                            }
                            Logging.Trace(LogLevel.Error, System.Web.HttpContext.Current.User.Identity.Name + " is NOT member of " + role);
                        }
                    }
                    else if (System.ServiceModel.ServiceSecurityContext.Current != null)
                    {
                        if (System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity != null)
                        {
                            bool state = false;

                            // A WindowsPrincipal wraps the caller's WindowsIdentity so that
                            // IsInRole can test that caller's Windows group membership.
                            System.Security.Principal.WindowsPrincipal userData = new System.Security.Principal.WindowsPrincipal( System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity );
                            if (TryGetRoleState(userData.Identity.Name + "|" + role, out state))
                            {
                                Logging.Trace(LogLevel.Debug, "IsInRole for " + userData.Identity.Name + " (" + role + "): Cached entry returned " + state.ToString());
                                if (state)
                                    return true;
                                continue;
                            }
                            bool isInRole = userData.IsInRole(role.Trim());
                            Logging.Trace(LogLevel.Debug, "IsInRole for " + userData.Identity.Name + " (" + role + "): ServiceSecurityContext IsInRole returned " + isInRole.ToString());
                            // Keyed on the WCF caller's Windows identity name, in the same cache
                            // used for web users.
                            SetRoleState(userData.Identity.Name + "|" + role, isInRole);
                            if (isInRole)
                            {
                                Logging.Trace(LogLevel.Information, userData.Identity.Name + " is member of " + role);
                                return true;
                            }
                            Logging.Trace(LogLevel.Error, userData.Identity.Name + " is NOT member of " + role);
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                // Any failure, including a failed role lookup, is logged
                // and read as "not a member", so permission checks fall back to denial.
                Logging.Trace(LogLevel.Debug, "IsInRoles failed. " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Locks on the dictionary itself, so this read and SetRoleState's write never run at the
        /// same time across concurrent requests.
        /// </summary>
        private static bool TryGetRoleState(string key, out bool state)
        {
            lock (_roleState)
                return _roleState.TryGetValue(key, out state);
        }

        /// <summary>
        /// The indexer adds the key or replaces its value, so storing a key that is already present
        /// does not throw.
        /// </summary>
        private static void SetRoleState(string key, bool state)
        {
            lock (_roleState)
                _roleState[key] = state;
        }

        /// <summary>
        /// A web-only form of IsInRoles with no WCF branch. Any exception, such as one from a
        /// missing HttpContext, makes the result false.
        /// </summary>
        private static bool IsInRolesNew(string[] Roles)
        {
            try
            {
                foreach (string role in Roles)
                {
                    if (System.Web.HttpContext.Current.User != null)
                    {
                        bool state = false;
                        if (_roleState.TryGetValue(
                            System.Web.HttpContext.Current.User.Identity.Name + "|" + role, out state))
                        {
                            Logging.Trace(LogLevel.Debug, "IsInRole for " + System.Web.HttpContext.Current.User.Identity.Name + " (" + role + "): Cached entry returned " + state.ToString());
                            if (state)
                                return true;
                            continue;
                        }

                        bool isInRole = System.Web.HttpContext.Current.User.IsInRole(role.Trim());
                        Logging.Trace(LogLevel.Debug, "IsInRole for " + System.Web.HttpContext.Current.User.Identity.Name + " (" + role + "): httpcontext IsInRole returned " + isInRole.ToString());
                        _roleState.Add(System.Web.HttpContext.Current.User.Identity.Name + "|" + role, isInRole);
                        if (isInRole)
                        {
                            Logging.Trace(LogLevel.Information, System.Web.HttpContext.Current.User.Identity.Name + " is member of " + role);
                            return true;
                        }
                        Logging.Trace(LogLevel.Error, System.Web.HttpContext.Current.User.Identity.Name + " is NOT member of " + role);
                    }
                }

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the current web identity in the form domain\name and looks up the matching user
        /// principal in that domain.
        /// </summary>
        private void GetGroupMembership()
        {
            if (System.Web.HttpContext.Current.User.Identity.Name.Contains(@"\"))
            {
                // The identity is split at the backslash. The part before it is the domain text,
                // and the part after it is used as the SamAccountName.
                string roleDomain = System.Web.HttpContext.Current.User.Identity.Name.Split(new char[] { '\\' })[0];
                string roleGroup = System.Web.HttpContext.Current.User.Identity.Name.Split(new char[] { '\\' })[1];
                DomainItem item = null;
                // The domain text chooses the lookup: text containing a '.' goes to
                // GetItemByNetBiosName, and other text goes to GetItem.
                if (roleDomain.Contains(".")) item= GarneRel.Core.DAL.Domain.GetItemByNetBiosName(roleDomain);
                else item = GarneRel.Core.DAL.Domain.GetItem(roleDomain);

                UserPrincipal userPrincipal = null;
                PrincipalContext principalContext = null;
                // A stored domain entry with a user name supplies explicit credentials, with the
                // password decrypted by DPAPICrypt. Otherwise the context binds with the process's
                // own credentials.
                if (item != null && item.UserName != string.Empty)
                {
                    string password = DPAPICrypt.Decrypt(item.UserPwd);
                    principalContext = new PrincipalContext(ContextType.Domain, item.Name, item.UserName, password);
                    userPrincipal = UserPrincipal.FindByIdentity(principalContext, IdentityType.SamAccountName, roleGroup);
                }
                else
                {
                    userPrincipal = UserPrincipal.FindByIdentity(new PrincipalContext(ContextType.Domain, roleDomain), IdentityType.SamAccountName, roleGroup);
                }

                // FindByIdentity returns null when no account matches, so this check keeps the
                // group walk from running on nothing.
                if (userPrincipal != null)
                {
                    foreach (GroupPrincipal principal in userPrincipal.GetGroups())
                    {
                        string name = principal.Name;
                    }
                }
            }
        }

        public static bool HasClassPermission(int classId, PermissionType permType)
        {
            // Reads the cached class permissions from GlobalSettings, not a fresh
            // UserClassPermissions build.
            Dictionary<int, PermissionType> dictionary = GlobalSettings.UserClassPermissions();
            // Suppose class 5 holds 5 (view|modify). Asking for modify gives 5 & 4 = 4, so true;
            // asking for delete gives 5 & 8 = 0, so false. Asking for None passes for any class
            // that has an entry.
            if (dictionary.ContainsKey(classId))
            {
                // Every requested bit must be set; passing view|modify needs both. A class with no
                // entry gives false.
                return ((dictionary[classId] & permType) == permType);
            }
            return false;
        }

        /// <summary>
        /// Returns a new list of the five single flags in ascending order, without None.
        /// GetAllPermissionTypes(int) walks it from the largest down.
        /// </summary>
        public static List<PermissionType> GetAllPermissionTypes()
        {
            List<PermissionType> list = new List<PermissionType>();
            list.Add(PermissionType.view);
            list.Add(PermissionType.create);
            list.Add(PermissionType.modify);
            list.Add(PermissionType.delete);
            list.Add(PermissionType.manage);
            return list;
        }

        /// <summary>
        /// Sends non-admins to the page of the first "Browse" area. "computers" stays on the
        /// current page, and an unknown area goes to the default page.
        /// </summary>
        public static void HasAccessToLandingPage()
        {
            // Super admins pass without any redirect.
            if (!IsPortalSuperAdmin())
            {
                // Page areas come from GlobalSettings. A null result and a list with no Browse
                // area lead to different redirects below.
                var pageareas = GlobalSettings.GetPageAreas();

                if (pageareas != null)
                {
                    var defaultAreas = from x in pageareas
                                       where x.AreaType == "Browse"
                                       select x;

                    if (defaultAreas.Count() > 0)
                    {
                        // Description is lowercased, so the case labels match regardless of case.
                        // First uses the same Browse filter, so it picks the same element the
                        // query yields first.
                        string area = defaultAreas.First(x => x.AreaType == "Browse").Description.ToLower().ToString();
                        switch (area)
                        {
                            case "computers":
                                // Leaving the switch without a redirect keeps the user on the
                                // current page.
                                break;
                            case "users":
                            case "software":
                                // The area text goes straight into the URL; "users" leads to
                                // /pages/lists/users.aspx.
                                HttpContext.Current.Response.Redirect("/pages/lists/" + area + ".aspx");
                                break;
                            case "software deployments":
                                // Response.Redirect with only a URL ends the response, so nothing
                                // after it runs for this request.
                                HttpContext.Current.Response.Redirect("/pages/distribution/deploy.aspx");
                                break;
                            case "reports":
                                HttpContext.Current.Response.Redirect("/pages/reports/list.aspx");
                                break;
                            case "task sequences":
                                HttpContext.Current.Response.Redirect("/pages/tasksequence/tasksequence.aspx");
                                break;
                            case "events":
                                HttpContext.Current.Response.Redirect("/pages/log/view.aspx");
                                break;
                            case "mdt roles":
                                HttpContext.Current.Response.Redirect("/pages/osd/role.aspx");
                                break;
                            default:
                                HttpContext.Current.Response.Redirect("/default.aspx");
                                break;
                        }
                    }
                    else
                    {
                        // Page areas exist but none is of type Browse, so the default page is
                        // used.
                        HttpContext.Current.Response.Redirect("/default.aspx");
                    }
                }
                else
                {
                    // With no page areas at all, the user is sent to the default page marked as
                    // denied.
                    HttpContext.Current.Response.Redirect("/default.aspx?action=denied");
                }

            }
        }

        /// <summary>
        /// Redirects non-admins unless one of their page areas has an Area equal to context. The
        /// comparison is exact and case-sensitive.
        /// </summary>
        public static void HasAccessToPage(string context)
        {
            if (!IsPortalSuperAdmin())
            {
                // With no page areas at all, the user is sent to the default page marked as
                // denied, as HasAccessToLandingPage does.
                var pageareas = GlobalSettings.GetPageAreas();
                bool showArea = pageareas != null && pageareas.Any(x => x.Area == context);
                // When areas exist but none lists this context, the user is sent to the dashboard
                // instead.
                if (!showArea) HttpContext.Current.Response.Redirect(pageareas == null ? "/default.aspx?action=denied" : "/pages/dashboard/index.aspx");
            }
        }

        /// <summary>
        /// Uses the same test as HasAccessToPage but returns the answer instead of redirecting. No
        /// page areas means false.
        /// </summary>
        public static bool HasAccessToFeature(string feature)
        {
            if (!IsPortalSuperAdmin())
            {
                var pageareas = GlobalSettings.GetPageAreas();
                return pageareas != null && pageareas.Any(x => x.Area == feature);
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Each listed setting starts at 0 and takes the last positive value found across the
        /// user's groups in the order SecurityGroups returns them. It is not a maximum: values 5
        /// and then 3 give 3. With no groups, the result is empty.
        /// </summary>
        public static Dictionary<string, int> UserSpecificPermissions()
        {
            var dictionary = new Dictionary<string, int>();
            // These are the eight settings read for each group; no other name is ever returned.
            var list = new List<string>() { 
                "AllowADDeployment", 
                "AllowServerDeployment",
                "PackageDeploymentLimitAmount",
                "ResourceWarningThreshold",
                "AllowBuiltinCollectionTargeting",
                "ResourceDeploymentLimitAmount",
                "AllowQuickDeployment",
                "AllowStandardDeployment"};

            foreach (int groupId in SecurityGroups().Keys)
            {
                foreach (string name in list)
                {
                    // Each name is seeded with 0 on the first group, so with any group at all the
                    // result holds all eight keys.
                    if (!dictionary.ContainsKey(name))
                        dictionary.Add(name, 0);

                    SecurityGroupPermissionsItem permItem = SecurityGroupPermissions.GetItem(name, groupId);
                    if (permItem != null)
                    {
                        // A value of 0 or below leaves the current value in place.
                        if (permItem.Value > 0)
                        {
                            dictionary[name] = permItem.Value;
                        }
                    }
                }
            }
            return dictionary;
        }
    }
}
