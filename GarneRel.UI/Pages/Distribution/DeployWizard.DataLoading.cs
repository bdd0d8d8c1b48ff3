/*
 * Builds and caches, per signed-in user, the lists the deployment wizard offers: allowed software,
 * allowed computers, users, AD groups and one combined resource list for the resource grid.
 * LoadData binds the wizard's controls (groups, deployment scopes, queries, collections, grid
 * filter columns) and stores permission flags in ViewState. CheckData runs against the active
 * wizard step, reads those flags and the chosen scope, query and collections, and rebuilds cached
 * lists keyed by the user's identity name. GetAllowedSoftware fills the software cache, and
 * RestrictSoftwareItemTypes filters the loaded software for the packages grid. The Caching entries
 * and the allResources, allowedComputers and allowedUsers fields are shared state between these
 * methods and across postbacks.
 */
using System;
using System.Collections;
using GarneRel.Core.UI;
using Telerik.Web.UI;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.UI.Webservice;
using GarneRel.Core.DAL;
using GarneRel.ConfigMgr;

namespace GarneRel.UI.Pages.Distribution
{
    public partial class DeployWizard : BaseDialog
    {
        /// <summary>
        /// Refreshes the per-user caches and the allResources field for the active step. It exits
        /// early when a scope list is already cached. Otherwise it fills the software cache on the
        /// Software step, clears collection picks on the Target step, and on the Resources step
        /// works out currentQueryType and the allowed computers. It then loads users and AD groups,
        /// rebuilds the combined list when needed, and lets a limiting collection replace it at the
        /// end.
        /// </summary>
        private void CheckData()
        {
            // "DSResources" holds the combined list built while a deployment scope was selected;
            // it is written near the end of this method.
            var dsResources = Caching.GetCustom("DSResources", Page.User.Identity.Name);
            // Index 0 of the scope combo is the "None" entry added by LoadData. So a real scope
            // plus a cached scope list, with isDeploymentScope false, copies that list into the
            // general resource cache and skips all other work.
            if ((RadComboBoxDeploymentScopes.SelectedIndex > 0 && dsResources != null) && !isDeploymentScope)
            {
                allResources = dsResources as List<DistributionResourceItem>;
                Caching.AddCustom("allDistributionResources", Page.User.Identity.Name, allResources);
                return;
            }

            if (ws == null)
            {
                ws = new DistSelection();
            }

            // Reset on each pass; it is set again only when collections are selected on the
            // Resources step.
            HiddenFieldCollectionMemberCount.Value = string.Empty;

            if (RadWizardDeploy.ActiveStep.Title == "Software")
            {
                // The software list is built only on a cache miss, so later changes to the portal
                // software list show up only once this entry is replaced.
                allowedSoftware = (IList<SoftwareItem>)Caching.GetCustom("allDistributionSoftware", Page.User.Identity.Name);
                if (allowedSoftware == null)
                {
                    Logging.Trace(LogLevel.Debug, "CheckData", "Getting software.");

                    allowedSoftware = GetAllowedSoftware();

                    Logging.Trace(LogLevel.Debug, "CheckData", DisplayCountResult(allowedSoftware.Count, "Software items returned", "item"));
                    Caching.AddCustom("allDistributionSoftware", Page.User.Identity.Name, allowedSoftware);
                }
            }

            // On the Target step, a changed user selection clears the picked collections so their
            // members are not subtracted later.
            if (RadWizardDeploy.ActiveStep.Title == "Target" && userSelectionChanged)
            {
                if (RadGridCollections.SelectedValues != null)
                    RadGridCollections.SelectedValues.Clear();
            }

            if (RadWizardDeploy.ActiveStep.Title == "Resources")
            {
                // LoadData must have stored this flag first; a missing ViewState entry makes the
                // ToString call throw.
                allowADGroupDeployment = bool.Parse(ViewState["allowADGroupDeployment"].ToString());
                var softwareSelected = ws.GetSoftwareList();
                var resourceSelected = ws.GetResourceList();
                // "demand" leaves currentQueryType as it was. "static" maps the collection type
                // combo ("device" gives Computer, anything else gives User). Any other method
                // infers the type from what is already selected.
                switch (RadioButtonListDeploymentMethod.SelectedValue)
                {
                    case "demand":
                        {
                            break;
                        }
                    case "static":
                        {
                            currentQueryType = RadComboBoxCollectionType.SelectedValue == "device" ? "Computer" : "User";
                            break;
                        }
                    default:
                        {
                            // A selected user takes priority; for example, one user and two
                            // computers selected gives "User". With no user, a selected computer
                            // or a software item of type "2" gives "Computer".
                            if (resourceSelected.Any(r => r.Type.Equals("User")))
                            {
                                currentQueryType = "User";
                            }
                            else if (resourceSelected.Any(r => r.Type.Equals("Computer")) || softwareSelected.Any(s => s.Type.Equals("2")))
                            {
                                currentQueryType = "Computer";
                            }
                            else
                            {
                                // With nothing selected, the cached lists decide. Only computers
                                // present gives Computer, only users present gives User, and both
                                // or neither gives AllResources.
                                var allowedComputers = (IList<ComputerItem>)Caching.GetCustom("allowedcomputers", Page.User.Identity.Name);
                                var allowedUsers = (IList<UserItem>) Caching.GetCustom("allowedusers", Page.User.Identity.Name);
                                if ((allowedUsers == null || (allowedUsers != null && allowedUsers.Count == 0)) &&
                                    (allowedComputers != null && (allowedComputers != null && allowedComputers.Count > 0)))
                                {
                                    currentQueryType = "Computer";
                                }
                                else if ((allowedComputers == null || (allowedComputers != null && allowedComputers.Count == 0)) &&
                                         (allowedUsers != null && (allowedUsers != null && allowedUsers.Count > 0)))
                                {
                                    currentQueryType = "User";
                                }
                                else
                                {
                                    currentQueryType = "AllResources";
                                }
                            }
                            break;
                        }
                }

                allResources = (IList<DistributionResourceItem>) Caching.GetCustom("allDistributionResources", Page.User.Identity.Name);
                // A cached list is typed by its first entry; when that type differs from the
                // current query type, or the list is empty and so has no type, the list is
                // dropped and rebuilt further down.
                if (allResources != null && currentQueryType != "AllResources")
                {
                    if (allResources.Count == 0 || allResources[0].Type != currentQueryType)
                        allResources = null;
                }

                // For a non-demand method, a set filter type that differs from the query type
                // empties the grid and returns before any list is rebuilt. For example, filterType
                // "User" with currentQueryType "Computer" shows "0 resources".
                if ((filterType != null && !string.IsNullOrEmpty(filterType)) && RadioButtonListDeploymentMethod.SelectedValue !="demand") 
                {
                    if (currentQueryType != filterType)
                    {
                        allResources = null;
                        labelResourceCount.Text = "0 resources";
                        RadGridResource.DataSource = new string[] { };
                        return;
                    }
                }

                // When the database reports the computer table as updated, the user's computer
                // cache is flushed so the read below falls back to the portal list.
                if (Core.Query.IsDatabaseComputerTableUpdated())
                {
                    Caching.FlushComputerCache(Page.User.Identity.Name);
                }
                allowedComputers = (IList<ComputerItem>) Caching.GetCustom("allowedComputers", Page.User.Identity.Name);
                if (allowedComputers == null)
                    allowedComputers = GlobalSettings.PortalComputerList();

                // An empty list with no scope chosen is reloaded from the portal; with a scope
                // chosen, an empty list stays empty.
                if (allowedComputers.Count == 0 && RadComboBoxDeploymentScopes.SelectedIndex == 0)
                    allowedComputers = GlobalSettings.PortalComputerList();

                var getOnlyGroupFilteredComputers = false;
                if (Caching.GetCustom("allowedComputersAreGroupFiltered", Page.User.Identity.Name) != null)
                {
                    getOnlyGroupFilteredComputers = (bool)Caching.GetCustom("allowedComputersAreGroupFiltered", Page.User.Identity.Name);
                }

                // Selected collections are resolved to member computers, which are then removed
                // from the allowed computers. The combined list is forced to rebuild and the
                // member count goes into the hidden field.
                if ((RadGridCollections.SelectedValues != null && RadGridCollections.SelectedValues.Count > 0))
                {
                    var paramArray = new string[RadGridCollections.SelectedValues.Count];
                    RadGridCollections.SelectedValues.Values.CopyTo(paramArray, 0);
                    // The collection values are copied into an array and queried for their member
                    // rows.
                    var collectionItems = GarneRel.ConfigMgr.Query.GetResourcesFromCollections(paramArray);
                    var listOfResourceIds = (from DataRow dr in collectionItems.Rows
                                             select dr.Field<int>("ResourceID")).ToList();
                    // Members are the portal's client computers whose ResourceID appears in those
                    // rows. The string ID is parsed with int.Parse, so a non-numeric ID throws
                    // FormatException.
                    var getMembers = (from x in GarneRel.Core.GlobalSettings.PortalComputerList() where x.Client && listOfResourceIds.Contains(int.Parse(x.ResourceID)) select x).ToList(); 
                    var deploymentScopeNotSelected = false;
                    var deploymentScopeId = 0;
                    // A positive scope ID or a chosen query (anything but the "clear" None node)
                    // subtracts members from the current allowed list. With neither, the
                    // subtraction starts from the full portal list instead. Except also drops
                    // duplicate items.
                    if (int.TryParse(RadComboBoxDeploymentScopes.SelectedValue, out deploymentScopeId))
                    {
                        if (deploymentScopeId > 0)
                        {
                            allowedComputers = allowedComputers.Except(getMembers).ToList();
                            deploymentScopeNotSelected = true;
                        }
                    }

                    var querySelected = RadDropDownTreeQueries.SelectedValue;
                    if (!string.IsNullOrEmpty(querySelected) && querySelected != "clear")
                    {
                        allowedComputers = allowedComputers.Except(getMembers).ToList();
                        deploymentScopeNotSelected = true;
                    }


                    if (!deploymentScopeNotSelected)
                    {
                        allowedComputers = GarneRel.Core.GlobalSettings.PortalComputerList().Except(getMembers).ToList();
                    }
                    // Nulled so the combined list below is rebuilt from the reduced computer set.
                    allResources = null;
                    HiddenFieldCollectionMemberCount.Value = getMembers.Count.ToString();
                }
                else
                {
                    if (allowedComputers != null)
                    {
                        // Without selected collections, only computers flagged as Client are kept.
                        allowedComputers = allowedComputers.Where(x => x.Client).ToList();
                    }
                }

                if (!IsSystemAdmin)
                    CheckForLimitingCollection();

                // The filtered list is written back and the group-filtered flag is reset to false.
                Caching.AddCustom("allowedComputers", Page.User.Identity.Name, allowedComputers);
                Caching.AddCustom("allowedComputersAreGroupFiltered", Page.User.Identity.Name, false);

                Logging.Trace(LogLevel.Debug, "CheckData", allowedComputers.Count + " Computers items returned");
            }
            else
            {
                // Outside the Resources step, the allowed computers are just the portal's client
                // computers.
                allowedComputers = GlobalSettings.PortalComputerList().Where(x => x.Client) .ToList();
            }

            if (!IsSystemAdmin)
                CheckForLimitingCollection();

            Caching.AddCustom("allowedComputers", Page.User.Identity.Name, allowedComputers);
            Caching.AddCustom("allowedComputersAreGroupFiltered", Page.User.Identity.Name, false);

            Logging.Trace(LogLevel.Debug, "CheckData", allowedComputers.Count + " Computers items returned");

            // Users are fetched from the portal list only when the cache has none.
            allowedUsers = (IList<UserItem>) Caching.GetCustom("allowedUsers", Page.User.Identity.Name);

            if (allowedUsers == null)
            {
                allowedUsers = new List<UserItem>();
                Logging.Trace(LogLevel.Debug, "Search", "Performing LINQ Query on allowed users.");
                allowedUsers = GlobalSettings.PortalUserList();
                Caching.AddCustom("allowedUsers", Page.User.Identity.Name, allowedUsers);
                Logging.Trace(LogLevel.Debug, "CheckData", allowedUsers.Count + " user items returned");
            }

            // AD groups are cached per user and queried from the configuration manager only when
            // absent.
            if (allowADGroupDeployment)
            {
                allowedADGroups = (List<string>) Caching.GetCustom("allowedADGroups", Page.User.Identity.Name);
                if (allowedADGroups == null)
                {
                    allowedADGroups = (List<string>) Caching.GetCustom("allowedADGroups", Page.User.Identity.Name);
                    if (allowedADGroups == null)
                    {
                        allowedADGroups = GarneRel.ConfigMgr.Query.GetADGroups();
                        Caching.AddCustom("allowedADGroups", Page.User.Identity.Name, allowedADGroups);
                        Logging.Trace(LogLevel.Debug, "CheckData", allowedADGroups.Count + " AD Groups returned");
                    }
                }
            }

            // Rebuilt when invalidated above, and on every AllResources pass, because that list is
            // never reused from the cache.
            if (allResources == null || currentQueryType == "AllResources")
            {
                allResources = new List<DistributionResourceItem>();
                // An empty filterType matches every kind. So AllResources with no filter gathers
                // computers, users and, if allowed, groups.
                var typeIsComputer = string.IsNullOrEmpty(filterType) || filterType == "Computer";
                if (currentQueryType == "AllResources" && typeIsComputer || currentQueryType == "Computer" &&
                    typeIsComputer)
                {
                    Logging.Trace(LogLevel.Debug, "CheckData", "Getting resources.");

                    Logging.Trace(LogLevel.Debug, "CheckData", "Adding computers to resourcelist.");
                    var computersToAdd = allowedComputers.Where(x => x.Client).ToList();
                    // A user-only deployment scope adds no computers.
                    if (isDeploymentScope && isUserScope) computersToAdd = new List<ComputerItem>(); 
                    foreach (var item in computersToAdd)
                    {
                        var dr = new DistributionResourceItem();
                        dr.Id = item.Id;
                        dr.Name = item.Name;
                        dr.Type = "Computer";
                        allResources.Add(dr);
                    }
                }

                var typeIsUser = string.IsNullOrEmpty(filterType) || filterType == "User";
                if (currentQueryType == "AllResources" && typeIsUser || currentQueryType == "User" && typeIsUser)
                {
                    // A "User" query uses the allowed users. AllResources uses the full portal
                    // user list unless the filter is "User". A user scope then forces the allowed
                    // users, and a computer scope forces none.
                    var usersToAdd = currentQueryType != "User"
                        ? (filterType == "User" ? allowedUsers : GlobalSettings.PortalUserList())
                        : allowedUsers;
                    if (isDeploymentScope && isUserScope) usersToAdd = allowedUsers; 
                    if (isDeploymentScope && isComputerScope) usersToAdd = new List<UserItem>();
                    Logging.Trace(LogLevel.Debug, "CheckData", usersToAdd.Count + " User items returned");
                    Logging.Trace(LogLevel.Debug, "CheckData", "Adding users to resourcelist.");
                    foreach (var item in usersToAdd)
                    {
                        var dr = new DistributionResourceItem();
                        dr.Id = item.Id;
                        dr.Name = item.Name;
                        dr.Type = "User";
                        allResources.Add(dr);
                    }
                }

                if (allowADGroupDeployment)
                {
                    var typeIsADGroup = string.IsNullOrEmpty(filterType) || filterType == "ADGroups";

                    // Groups are added only for AllResources or ADGroups queries and never while a
                    // deployment scope is active.
                    if ((currentQueryType == "AllResources" || currentQueryType == "ADGroups") &&
                        typeIsADGroup && !isDeploymentScope)
                    {
                        var groupsToAdd = GarneRel.ConfigMgr.Query.GetADGroups();
                        Logging.Trace(LogLevel.Debug, "CheckData", groupsToAdd.Count + " AD Groups returned");
                        Logging.Trace(LogLevel.Debug, "CheckData", "Adding AD groups to resourcelist.");
                        foreach (var item in groupsToAdd)
                        {
                            // AD groups have no numeric ID here, so each gets Id 0, its name, and
                            // Type "Group".
                            var dr = new DistributionResourceItem();
                            dr.Id = 0;
                            dr.Name = item;
                            dr.Type = "Group";
                            allResources.Add(dr);
                        }
                    }
                }

                // Storing the list under "DSResources" when a scope is chosen is what lets the
                // early exit at the start of this method reuse it.
                if (RadComboBoxDeploymentScopes.SelectedIndex > 0)
                {
                    Caching.AddCustom("DSResources", Page.User.Identity.Name, allResources);
                }

                Caching.AddCustom("allDistributionResources", Page.User.Identity.Name, allResources);
            }

            // When a limiting collection applies, its resources replace the built list in the
            // field and in both caches.
            if (hasLimitingCollection)
            {
                allResources = limitingCollectionResources;
                if (RadComboBoxDeploymentScopes.SelectedIndex > 0)
                {
                    Caching.AddCustom("DSResources", Page.User.Identity.Name, allResources);
                }
                Caching.AddCustom("allDistributionResources", Page.User.Identity.Name, allResources);
            }
        }

        /// <summary>
        /// Binds the wizard's controls and data sources and, the first time, derives the AD
        /// deployment flag and resource warning threshold from the user's security groups. The
        /// values it stores in ViewState are later read by CheckData.
        /// </summary>
        private void LoadData()
        {
            RadComboBox comboBoxTypeFilter = null;

            // Scans the packages grid's filtering rows and stops at the first one that contains
            // the type filter combo.
            foreach (GridItem item in RadGridPackages.MasterTableView.GetItems(GridItemType.FilteringItem))
            {
                GridFilteringItem filteringItem = (GridFilteringItem)item;

                comboBoxTypeFilter = (RadComboBox)filteringItem.FindControl("RadComboBoxTypeFilter");

                if (comboBoxTypeFilter != null)
                {
                    break;
                }
            }

            // The selection grids are bound to empty arrays so they render with no rows.
            RadGridSelectedPackages.DataSource = new string[] { };
            RadGridSelectedPackages.DataBind();

            RadGridSelectedResources.DataSource = new string[] { };
            RadGridSelectedResources.DataBind();
            Logging.Trace(LogLevel.Debug, "LoadData", "Binding Portal groups");
            RadDropDownTreeGroup.DataSource = Core.DAL.Department.GetAll();
            RadDropDownTreeGroup.DataFieldID = Core.DAL.DepartmentItem.Field.ID.ToString();
            RadDropDownTreeGroup.DataFieldParentID = Core.DAL.DepartmentItem.Field.Parent.ToString();
            RadDropDownTreeGroup.DataValueField = Core.DAL.DepartmentItem.Field.ID.ToString();
            RadDropDownTreeGroup.DataTextField = Core.DAL.DepartmentItem.Field.Name.ToString();
            RadDropDownTreeGroup.DataBind();

            // The "None" node with value "clear" is inserted after binding; CheckData treats
            // "clear" in the query tree as no query.
            RadDropDownTreeGroup.EmbeddedTree.Nodes.Insert(0, new RadTreeNode("None", "clear"));
            RadDropDownTreeGroup.ExpandAllDropDownNodes();

            // Super admins get every distribution scope by name and ID; other users get their own
            // scopes as key/value pairs.
            if (GarneRel.Core.Security.IsPortalSuperAdmin())
            {
                RadComboBoxDeploymentScopes.DataSource = Core.DAL.DistributionScope.GetAll();
                RadComboBoxDeploymentScopes.DataTextField = Core.DAL.DistributionScopeItem.Field.Name.ToString();
                RadComboBoxDeploymentScopes.DataValueField = Core.DAL.DistributionScopeItem.Field.ID.ToString();
            }
            else
            {
                RadComboBoxDeploymentScopes.DataSource = GlobalSettings.UserDistributionScopesCollections();
                RadComboBoxDeploymentScopes.DataTextField = "Value";
                RadComboBoxDeploymentScopes.DataValueField = "Key";
            }
            RadComboBoxDeploymentScopes.DataBind();
            // Inserting "None" at index 0 is why CheckData treats SelectedIndex > 0 as a chosen
            // scope.
            RadComboBoxDeploymentScopes.Items.Insert(0, new RadComboBoxItem("None", "clear_none"));

            // The resource filter column receives whatever allResources holds at this point.
            var resourceFilterColumn = new ResourceFilteringColumn(allResources);
            RadGridResource.MasterTableView.Columns.Add(resourceFilterColumn);
            resourceFilterColumn.AllowFiltering = true;
            resourceFilterColumn.FilterControlWidth = Unit.Pixel(540);
            resourceFilterColumn.DataField = "Name";
            resourceFilterColumn.HeaderText = "Name";

            // The software filter column gets the loaded software, minus task sequences when the
            // session came from the user view.
            var softwareFilterColumn = new SoftwareFilteringColumn(RestrictSoftwareItemTypes().ToList());
            RadGridPackages.MasterTableView.Columns.Add(softwareFilterColumn);

            softwareFilterColumn.AllowFiltering = true;
            softwareFilterColumn.FilterControlWidth = Unit.Pixel(520);
            softwareFilterColumn.DataField = "Name";
            softwareFilterColumn.HeaderText = "Name";

            // Permissions are evaluated only when ViewState lacks the flag, so later postbacks
            // reuse the stored value.
            if (ViewState["allowADGroupDeployment"] == null)
            {
                if (Core.Security.IsPortalSuperAdmin())
                {
                    allowADGroupDeployment = true;
                }
                else
                {
                    int resourceWarningThreshold = 0;
                    // Any group with AllowADDeployment above 0 turns AD deployment on; no group
                    // turns it off here. The threshold is the largest value across groups, for
                    // example 50 and 200 give 200, and no entries give 0.
                    foreach (var deploymentGroup in Core.GlobalSettings.UserSecurityGroups())
                    {
                        var deploymentGroupPermissions = Core.DAL.SecurityGroupPermissions.GetAll(deploymentGroup.Key);
                        foreach (var perm in deploymentGroupPermissions)
                        {
                            if (perm.Name == "AllowADDeployment")
                            {
                                if (perm.Value > 0) allowADGroupDeployment = perm.Value > 0 ? true : false;
                            }

                            if (perm.Name == "ResourceWarningThreshold")
                            {
                                if (perm.Value > resourceWarningThreshold) resourceWarningThreshold = perm.Value;
                            }
                        }
                    }
                    ViewState["ResourceWarningThreshold"] = resourceWarningThreshold;
                }

                ViewState["allowADGroupDeployment"] = allowADGroupDeployment;
                // The alert date defaults to seven days after today, set only on this first
                // evaluation.
                RadDateTimePickerDeploymentAlertAfter.SelectedDate = DateTime.Today.AddDays(7);
            }
            else
            {
                allowADGroupDeployment = bool.Parse(ViewState["allowADGroupDeployment"].ToString());
            }

            Logging.Trace(LogLevel.Debug, "LoadData", "Binding CM Queries");
            // The query tree's contents depend on the AD deployment flag.
            RadDropDownTreeQueries.DataSource = GarneRel.ConfigMgr.Query.GetQueries(allowADGroupDeployment);
            RadDropDownTreeQueries.DataFieldID = "QueryID";
            RadDropDownTreeQueries.DataFieldParentID = "ParentID";
            RadDropDownTreeQueries.DataValueField = "QueryID";
            RadDropDownTreeQueries.DataTextField = "Name";
            RadDropDownTreeQueries.DataBind();

            RadDropDownTreeQueries.EmbeddedTree.Nodes.Insert(0, new RadTreeNode("None", "clear"));
            RadDropDownTreeQueries.ExpandAllDropDownNodes();

            if (!quickDeploy)
            {
                GetRootCollections(true);

                // When collection loading yields a single root node, the device collection folders
                // are added under it and the tree is expanded.
                if (RadTreeViewCollections.Nodes.Count == 1)
                {
                    currentObjectType = Folder.SMS_Collection_Device;
                    AddRootFolders(RadTreeViewCollections.Nodes[0], currentObjectType);
                    RadTreeViewCollections.ExpandAllNodes();
                }

                var collectionMemberCount =
                    GarneRel.ConfigMgr.Query.GetRootCollectionMemberCount(
                        (int) Core.Collection.CollectionType.Device);

                // The loop runs backwards so deleting a row does not shift rows not yet visited.
                // Rows whose CollectionID is not in the RBAC collection list are deleted.
                for (int i = collectionMemberCount.Rows.Count - 1; i >= 0; i--)
                {
                    DataRow row = collectionMemberCount.Rows[i];
                    if (!GarneRel.Core.GlobalSettings.RBACCollections().Contains(int.Parse(row["CollectionID"].ToString())))
                    {
                        row.Delete();
                    }
                }
                // Commits the deletions so the stored table holds only permitted collections.
                collectionMemberCount.AcceptChanges();


                ViewState["CurrentCollectionResult"] = collectionMemberCount;
            }

            RadDateTimePickerDeploymentAvailable.SelectedDate = DateTime.Now;
            RadDateTimePickerApplicationAvailable.SelectedDate = DateTime.Now;
            ViewState["CurrentWizardStepTitle"] = RadWizardDeploy.ActiveStep.Title;
        }

        /// <summary>
        /// Gets all softwareitems and removes any which are superceded or expired from the result and returns it.
        /// </summary>
        /// <returns>List{SoftwareItem}</returns>
        private List<SoftwareItem> GetAllowedSoftware()
        {
            List<SoftwareItem> result = new List<SoftwareItem>();
            // Expired items are filtered out here; the loop below also drops superseded ones.
            var allowedSoft =
                GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).Where(s => !s.IsExpired).ToList();

            foreach (var soft in allowedSoft)
            {
                if (soft.IsExpired == false && soft.IsSuperseded == false)
                {
                    result.Add(soft);
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the session's "fromView" value case-insensitively; "user" removes task sequence
        /// packages, and a missing value applies no restriction. allowedSoftware is filled by
        /// CheckData on the Software step, and when it is null an empty array is returned.
        /// </summary>
        private IEnumerable<SoftwareItem> RestrictSoftwareItemTypes()
        {
            var fromUserView = Session["fromView"]?.ToString().Equals("user", StringComparison.InvariantCultureIgnoreCase) ?? false;
            return allowedSoftware?.Where(s => !fromUserView || s.PackageTypeId != (int)Software.SoftwareType.TaskSequence) ?? new SoftwareItem[] { };
        }
    }
}
