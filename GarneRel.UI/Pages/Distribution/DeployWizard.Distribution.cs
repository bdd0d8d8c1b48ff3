/*
 * Drives the resource and deployment steps of the deploy wizard. The resource grid is fed from
 * allResources, minus computers whose name is already in the ws selection, and can be narrowed by
 * a name filter. The list it binds is cached per user, so the header's add-all button can push
 * that list into ws. When the wizard finishes, DistributeSoftware checks the form through
 * IsReadyForDeployment, turns the ws software and resource selections into two DataTables, applies
 * per-group limits and starts a DistributePackageThread on a background thread. State is shared
 * through ws, allResources, currentFilterResourceList, the per-user cache and ViewState.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using GarneRel.Core.Threads;
using GarneRel.UI.Webservice;
using Telerik.Web.UI;
using System.Web.UI.WebControls;
using System.Threading;
using System.Web.UI;


namespace GarneRel.UI.Pages.Distribution
{
    public partial class DeployWizard : BaseDialog
    {
		#region RadGridResource Events
        protected void RadGridResource_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            if (RadGridResource == null) RevokeControls();  // If the user is able to just order a download or web page a PostBack again, while the old disconnected postback is still running, the Revoke will be executed on the old session/page and create any mess.
            // When the scope changed, the earlier selection is dropped before ws is read, so none
            // of its names are taken out of allResources below.
            if (scopeChanged) ws.ClearResourceList();

            if (ws.GetResourceListCount() > 0)
            {
                foreach (var selectedResource in ws.GetResourceList())
                {
                    // Only Computer entries are removed, and they are matched by name alone. A
                    // selected resource of any type named PC01 hides the computer PC01, while
                    // users and groups in allResources stay listed.
                    var removeResource = allResources.Where(x => x.Type == "Computer" && x.Name == selectedResource.Name).ToList();
                    foreach (var resource in removeResource)
                    {
                        allResources.Remove(resource);
                    }
                }
            }

            Logging.Trace(LogLevel.Debug, "RadGridResource_NeedDataSource", "Getting filter expressions");
            // The original text stays in filterExpression. The branch below that picks the data
            // source tests this value, not the rewritten one, so a filter that held only the Name
            // clause still takes the filtered branch.
            string filterExpression = RadGridResource.MasterTableView.FilterExpression;
            Logging.Trace(LogLevel.Debug, "RadGridResource_NeedDataSource", "filter expression '" + filterExpression);

            // By default, Telerik adds the column that the filter is applied to. But since we're using a completely custom grid,
            // we need to remove the ([\\Name] LIKE ...) part from the filter expression.
            if (filterExpression.Contains("([Name] LIKE"))
            {
                // The cut runs from the start of the Name clause to the first closing parenthesis
                // after it. For '([Type] = 'x') AND ([Name] LIKE '%ab%')' it cuts '([Name] LIKE
                // '%ab%')' and leaves '([Type] = 'x') AND '.
                int firstIndex = filterExpression.IndexOf("([Name] LIKE");
                int endIndex = filterExpression.IndexOf(")", firstIndex);
                string substringExpression = filterExpression.Substring(firstIndex, (endIndex - firstIndex) + 1);

                string recalculatedExpressionOne = filterExpression.Replace(substringExpression, string.Empty);
                // The test runs on the trimmed text, but the cut is made on the untrimmed one.
                // '([Type] = 'x') AND ' (19 characters) loses its last four, 'AND ', which leaves
                // '([Type] = 'x') ' with a trailing space.
                if (recalculatedExpressionOne.Trim().EndsWith(" AND")) recalculatedExpressionOne = recalculatedExpressionOne.Substring(0, recalculatedExpressionOne.Length - 4);

                RadGridResource.MasterTableView.FilterExpression = recalculatedExpressionOne;
                Logging.Trace(LogLevel.Debug, "RadGridResource_NeedDataSource", "Recalculated filter expression and returned '" + recalculatedExpressionOne);
            }

            // The filtered list is used only when the grid had a filter and
            // SetResourceFilterFromCustomFilter has set the list. An empty result shows every
            // resource in the grid, but the cache below still receives the empty filtered list.
            if (filterExpression != string.Empty && currentFilterResourceList != null)
            {
                Logging.Trace(LogLevel.Debug, "RadGridResource_NeedDataSource", "Returning filtered resources");
                if (currentFilterResourceList.Count > 0) RadGridResource.DataSource = currentFilterResourceList; else RadGridResource.DataSource = allResources;
                string x = RadGridResource.MasterTableView.FilterExpression;
                // imgBtnCheckAllResources_Click reads this entry by the same key and user name, so
                // add-all adds exactly the list cached here.
                Caching.AddCustom("CurrentResourceList", Page.User.Identity.Name, currentFilterResourceList);
            }
            else
            {
                Logging.Trace(LogLevel.Debug, "RadGridResource_NeedDataSource", "Returning all (unfiltered) resources");
                RadGridResource.DataSource = allResources;
                // The count label is refreshed only on the unfiltered path, so while a filter is
                // active it keeps the last unfiltered total.
                if (allResources != null)
                {
                    labelResourceCount.Text = String.Format("{0} resources", allResources.Count);
                    Caching.AddCustom("CurrentResourceList", Page.User.Identity.Name, allResources);
                }
            }
        }

        /// <summary>
        /// Narrows allResources to the names that contain every term of the column owner's filter
        /// expression. The expression is split on spaces and asterisks, and terms are compared
        /// case-insensitively. An empty expression copies the whole list instead.
        /// </summary>
        private void SetResourceFilterFromCustomFilter(GridColumn actualColumn)
        {
            var searchStrings = new string[0];
            string AND = string.Empty;

            if (actualColumn.Owner.FilterExpression != string.Empty)
            {
                // 'web*01' splits into 'web' and '01', so 'WEB-SRV-01' matches and 'WEB-SRV-02'
                // does not. Adjacent separators give empty terms, and IndexOf with an empty string
                // returns 0, so such terms match every name.
                searchStrings = actualColumn.Owner.FilterExpression.Split(new char[] { ' ', '*' }); 
                switch (searchStrings.Length)
                {
                    // Cases one to five spell out the same rule that the default case applies
                    // through All: each term must occur somewhere in the name, in any order.
                    case 1:
                        currentFilterResourceList = allResources.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1).ToList();
                        break;
                    case 2:
                        currentFilterResourceList = allResources.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 &&
                                       sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1).ToList();
                        break;
                    case 3:
                        currentFilterResourceList = allResources.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 &&
                                       sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 &&
                                       sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1).ToList();
                        break;
                    case 4:
                        currentFilterResourceList = allResources.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 &&
                                       sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 &&
                                       sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1 &&
                                       sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1).ToList();
                        break;
                    case 5:
                        currentFilterResourceList = allResources.Where(sw => sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 &&
                                       sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 &&
                                       sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1 &&
                                       sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1 &&
                                       sw.Name.IndexOf(searchStrings[4], StringComparison.OrdinalIgnoreCase) != -1).ToList();
                        break;
                    default:
                        currentFilterResourceList = allResources.Where(sw => searchStrings.All(term => sw.Name.IndexOf(term, StringComparison.OrdinalIgnoreCase) != -1)).ToList();
                        break;
                }
                actualColumn.Owner.FilterExpression = string.Empty;
            }
            else
            {
                // ToList builds a new list, so later changes to currentFilterResourceList do not
                // alter allResources.
                currentFilterResourceList = allResources.ToList();
            }
        }

        /// <summary>
        /// Puts an add-all image button into the header's Add cell. ItemCreated runs whenever the
        /// grid creates its items, postbacks included, so the dynamically added button and its
        /// click handler exist again when the click is processed.
        /// </summary>
        protected void RadGridResource_ItemCreated(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridHeaderItem)
            {
                GridHeaderItem item = (GridHeaderItem)e.Item;
                ImageButton imgBtn = new ImageButton();
                imgBtn.ImageUrl = "/gfx/icons/16x16/addall_16.png";
                imgBtn.Click += new ImageClickEventHandler(imgBtnCheckAllResources_Click);
                item["Add"].Controls.Add(imgBtn);
            }
        }
        protected void imgBtnCheckAllResources_Click(Object sender, EventArgs e)
        {
            // The list is the one last cached by RadGridResource_NeedDataSource for this user,
            // which is the whole bound list across all grid pages, not only the visible page.
            IList<DistributionResourceItem> currentResources =  (IList<DistributionResourceItem>) Caching.GetCustom("CurrentResourceList", Page.User.Identity.Name);
            foreach(var res in currentResources)
            {
                ws.AddResource(res.Id, res.Name, res.Type);
            }

            // The warning comes after the add and does not undo it. It needs a positive threshold
            // and a count above both that threshold and 20. With a threshold of 10, 15 resources
            // give no warning and 25 do; with a threshold of 50, 30 give none.
            if (this.ViewState["ResourceWarningThreshold"] != null)
            {
                int limit = 0;
                if (int.TryParse(this.ViewState["ResourceWarningThreshold"].ToString(), out limit))
                {
                    if (limit > 0 && currentResources.Count > limit && currentResources.Count > 20)
                    {
                        gui.ShowNotification("Please be aware that you have added " + currentResources.Count + " resources to the deployment list.", GUI.RadAlertIconType.Warning, Page, null, null);
                    }
                }
            }
        }
        #endregion
        

        /// <summary>
        /// Builds the resource table for the deployment, with one row per selected computer or
        /// user. Each row's ResourceID is looked up by Id in the portal computer or user list.
        /// Group entries are skipped here and passed by name in DistributeSoftware.
        /// </summary>
        private DataTable CreateClientDT()
        {
            DataTable dt = new DataTable();
            DataRow dr;
            DataColumn[] Primarykey = new DataColumn[1];
            DataColumn resourceIdColumn = new DataColumn();

            // Setup ResourceID with the type of string is required for SDK V4 as ResourceID is often NULL for non-Windows devices but also because of that it won't show any users because resource id for them is NULL always
            resourceIdColumn.ColumnName = "ResourceID"; resourceIdColumn.DataType = Type.GetType("System.String"); 
            // ResourceID is the primary key, so a resource whose ResourceID is already in the table
            // is left out. That includes a second resource that is not found and falls back to 0.
            Primarykey[0] = resourceIdColumn;
            dt.Columns.Add(resourceIdColumn);
            dt.Columns.Add("Name");
            dt.Columns.Add("ResourceType");
            dt.PrimaryKey = Primarykey;

            foreach (var distResource in ws.GetResourceList())
            {
                if (distResource.Type != "Group")
                {
                    dr = dt.NewRow();
                    dr["Name"] = distResource.Name;
                    dr["ResourceType"] = distResource.Type;
                    // Any type other than Computer is looked up in the user list. A resource with
                    // no match gets 0, which the string-typed column holds as '0'.
                    if(distResource.Type == "Computer") 
                    {
                        var comp = GlobalSettings.PortalComputerList().FirstOrDefault(x => x.Id == distResource.Id); 
                        if (comp != null) dr["ResourceID"] = comp.ResourceID; else dr["ResourceID"] = 0;
                    } 
                    else 
                    { 
                        var user = GlobalSettings.PortalUserList().FirstOrDefault(x => x.Id == distResource.Id); 
                        if (user != null) dr["ResourceID"] = user.ResourceID; else dr["ResourceID"] = 0;
                    }
                    if (!dt.Rows.Contains(dr["ResourceID"])) dt.Rows.Add(dr);
                }

            }
            return dt;
        }

        /// <summary>
        /// Checks the wizard's input in a fixed order and warns about the first problem only. Each
        /// later check runs only while ready is still true, so at most one notification appears per
        /// call.
        /// </summary>
        private bool IsReadyForDeployment()
        {
            bool ready = true;

            // In quick deploy a template must both exist in the combo box and be selected. An
            // empty list gets its own message, with an extra hint for users who are not portal
            // super admins.
            if(quickDeploy)
            {
                if (RadComboBoxDeploymentTemplates.Items.Count == 0)
                {
                    gui.ShowNotification("There are no deployment templates assigned and at least one is required for this feature." + (Security.IsPortalSuperAdmin() ? String.Empty : " Contact your administrator for assistance."), GUI.RadAlertIconType.Warning, Page, null, null);
                    ready = false;
                }
                else if (string.IsNullOrEmpty(RadComboBoxDeploymentTemplates.SelectedValue))
                {
                    gui.ShowNotification("Please select a Deployment Template to complete the deployment.", GUI.RadAlertIconType.Warning, Page, null, null);
                    ready = false;
                }
            }

            if (ready)
            {
                // Whether the scheduling panel is visible decides which rules apply. When it is
                // shown, purpose '0' needs an available date and then at least one assignment
                // schedule. Otherwise the task-sequence rule below applies.
                if (PanelDeploymentSchedulingPackages.Visible)
                {
                    if (RadComboBoxPurpose.Items.FindItemByValue("0").Selected && !RadDateTimePickerDeploymentAvailable.SelectedDate.HasValue)
                    {
                        gui.ShowNotification("You must specify a available time value for the deployment.", GUI.RadAlertIconType.Warning, Page, null, null);
                        ready = false;
                    }

                    if (ready)
                    {
                        if (RadComboBoxPurpose.Items.FindItemByValue("0").Selected && RadListBoxAssigmentSchedules.Items.Count == 0)
                        {
                            gui.ShowNotification("You must specify an assignment schedule.", GUI.RadAlertIconType.Warning, Page, null, null);
                            ready = false;
                        }
                    }
                }
                else // Task Sequence
                {
                    // For a task sequence, purpose '0' together with schedule type '2' is refused
                    // outright with the available-time message; no date field is read on this
                    // path.
                    if (RadComboBoxPurpose.Items.FindItemByValue("0").Selected && RadioButtonListScheduleType.Items.FindByValue("2").Selected)
                    {
                        gui.ShowNotification("You must specify a available time value for the deployment.", GUI.RadAlertIconType.Warning, Page, null, null);
                        ready = false;
                    }
                }
            }

            return ready;
        }
		
        /// <summary>
        /// Validates the request, builds the package and resource tables, applies the per-group
        /// limits for users who are not super admins, then starts the deployment on a background
        /// thread. It returns true even when no thread is started because no deployment type is
        /// stored.
        /// </summary>
        public bool DistributeSoftware()
        {
            /* IsReadyForDeployment will check the request for validity and display a popup, that is red for errors that previously
             * were displayed by the client caller, via  JavaScript int the client */
            if (IsReadyForDeployment())
            {
                // A static deployment takes the SiteID cell of the first selected row in
                // RadGridCollections. Other methods leave collectionId empty, which the checks
                // below treat as no collection.
                string collectionId = string.Empty;
                if (RadioButtonListDeploymentMethod.Items.FindByValue("static").Selected)
                {
                    collectionId = ((GridDataItem)RadGridCollections.SelectedItems[0])["SiteID"].Text;
                }

                // With no stored type this stays empty; the thread start below is then skipped,
                // yet true is still returned.
                string deploymentType = string.Empty;
                if (this.ViewState["SoftwareDeploymentType"] != null)
                    deploymentType = this.ViewState["SoftwareDeploymentType"].ToString();

                /* All the disticntly selected check boxes in the datagrid selection column
                 * are returned a DataTable since they could be coming from any of the 3 pages  */
                DataTable dtClientsToUpdate = CreateClientDT();
                DataTable dtSW = new DataTable();

                dtSW.Columns.Add("PackageID");
                dtSW.Columns.Add("PackageName");
                dtSW.Columns.Add("InstallType");
                dtSW.Columns.Add("Collection");
                dtSW.Columns.Add("Rerun");

                foreach (var SelectedSoftware in ws.GetSoftwareList())
                {
                    DataRow Package = dtSW.NewRow();
                    bool cRerun = false;

                    SoftwareItem softwareItem = Software.GetItem(SelectedSoftware.Id);

                    // Software that Software.GetItem cannot find is dropped without a message, so
                    // dtSW can hold fewer rows than the selection. The checks below count the
                    // table, not the selection.
                    if (softwareItem != null)
                    {
                        Package["PackageID"] = softwareItem.PackageId;
                        Package["PackageName"] = softwareItem.Name;
                        Package["InstallType"] = SelectedSoftware.Action.Trim();
                        Package["Rerun"] = cRerun;
                        dtSW.Rows.Add(Package);
                    }
                }

                allowADGroupDeployment = bool.Parse(this.ViewState["allowADGroupDeployment"].ToString());
                var adGroupList = new List<string>();
                // Group entries are kept only as names. They are not in dtClientsToUpdate, so the
                // resource limit below does not count them.
                foreach (var dr in ws.GetResourceList())
                {
                    if (dr.Type == "Group")
                        adGroupList.Add(dr.Name);
                }

                // Fails when there is nothing to target: no collection, no computer or user rows
                // and no group. A computer or user that resolved to ResourceID '0' still counts as
                // a row.
                if (collectionId == string.Empty && dtClientsToUpdate.Rows.Count == 0 && adGroupList.Count == 0)
                {
                    gui.ShowNotification("Unable to deploy software. No collection or resources has been selected.", GUI.RadAlertIconType.Warning, Page, null, null);
                    return false;
                }
                else if (dtSW.Rows.Count == 0 && !RadCheckBoxRefreshPolicy.Checked)
                {
                    // With a target present, the request also needs at least one package found by
                    // GetItem or the refresh-policy option.
                    gui.ShowNotification("Unable to deploy software. At least one package or Refresh Machine Policy option must be selected.", GUI.RadAlertIconType.Warning, Page, null, null); 
                    return false;
                }

                // Limits apply only to users who are not portal super admins. -1 means no group
                // sets that limit. Each limit is the highest value across the user's security
                // groups, so groups granting 5 and 10 packages give a limit of 10.
                if (!Security.IsPortalSuperAdmin())
                {
                    int packageLimit = -1;
                    int resourceLimit = -1;

                    foreach (var groupId in GlobalSettings.UserSecurityGroups())
                    {
                        var permissionList = SecurityGroupPermissions.GetAll(groupId.Key);
                        foreach (var permission in permissionList)
                        {
                            if (permission.Name == "PackageDeploymentLimitAmount")
                            {
                                if (permission.Value > packageLimit)
                                    packageLimit = permission.Value;
                            }

                            if (permission.Name == "ResourceDeploymentLimitAmount")
                            {
                                if (permission.Value > resourceLimit)
                                    resourceLimit = permission.Value;
                            }
                        }
                    }

                    if ((packageLimit > -1 | resourceLimit > -1))
                    {
                        // When both limits are exceeded, one combined message is shown; otherwise
                        // the single package or resource check below reports. With limits of 2
                        // packages and 10 resources, three packages to five resources fail only
                        // the package check.
                        if (packageLimit > -1 && dtSW.Rows.Count > packageLimit && resourceLimit > -1 && dtClientsToUpdate.Rows.Count > resourceLimit)
                        {
                            gui.ShowNotification("Your configured security rights only allow you to deploy " + packageLimit + " software object" + (packageLimit == 1 ? "" : "s") + " to " + resourceLimit + " resource" + (resourceLimit == 1 ? "" : "s") + " in a single deployment.", GUI.RadAlertIconType.Warning, Page, null, null);
                            return false;
                        }

                        if (packageLimit > -1 && dtSW.Rows.Count > packageLimit)
                        {
                            gui.ShowNotification("Your configured security rights only allow you to deploy " + packageLimit + " software object" + (packageLimit == 1 ? "" : "s") + " in a single deployment.", GUI.RadAlertIconType.Warning, Page, null, null);
                            return false;
                        }

                        // Only computer and user rows count toward this limit; a static collection
                        // and AD groups are not counted.
                        if (resourceLimit > -1 && dtClientsToUpdate.Rows.Count > resourceLimit)
                        {
                            gui.ShowNotification("Your configured security rights only allow you to deploy software objects to " + resourceLimit + " resource" + (resourceLimit == 1 ? "" : "s") + " in a single deployment.", GUI.RadAlertIconType.Warning, Page, null, null);
                            return false;
                        }
                    }

                    // For users who are not super admins, any group in the selection is refused
                    // unless the flag read from ViewState above is true.
                    if (adGroupList.Count > 0 && !allowADGroupDeployment)
                    {
                        gui.ShowNotification("Your configured security rights don't allow you to deploy software to AD groups.", GUI.RadAlertIconType.Warning, Page, null, null);
                        return false;
                    }
                }

                // A collection with packages or a policy refresh, or any computer, user or group,
                // starts the deployment.
                if (((dtSW.Rows.Count > 0 | RadCheckBoxRefreshPolicy.Checked) && !string.IsNullOrEmpty(collectionId)) | (dtClientsToUpdate.Rows.Count > 0) | (adGroupList.Count > 0))
                {
                    DistributePackageThread dpt = null;

                    if (!string.IsNullOrEmpty(deploymentType))
                    {
                        /* What Type of Software did we just select to Distribute */
                        switch (deploymentType)
                        {
                            case "application":
                                // Each case builds the template object for its type and then picks
                                // a constructor. With any group, the constructor that takes
                                // adGroupList is used, in both inner branches alike; with no
                                // group, the one without it is used.
                                ApplicationDeploymentTemplateItem adt = CreateApplicationDeploymentObject(); 
                                if (adGroupList.Count > 0) if (allowADGroupDeployment) dpt = new DistributePackageThread(dtSW, dtClientsToUpdate, adt, adGroupList, collectionId, RadCheckBoxRefreshPolicy.Checked); else dpt = new DistributePackageThread(dtSW, dtClientsToUpdate, adt, adGroupList, collectionId, RadCheckBoxRefreshPolicy.Checked); else dpt = new DistributePackageThread(dtSW, dtClientsToUpdate, adt, collectionId, RadCheckBoxRefreshPolicy.Checked);
                                break;
                            case "tasksequence":
                                TaskSequenceDeploymentTemplateItem tsdt = CreateTSDeploymentObject();
                                if (adGroupList.Count > 0) if (allowADGroupDeployment) dpt = new DistributePackageThread(dtSW, dtClientsToUpdate, tsdt, adGroupList, collectionId, RadCheckBoxRefreshPolicy.Checked); else dpt = new DistributePackageThread(dtSW, dtClientsToUpdate, tsdt, adGroupList, collectionId, RadCheckBoxRefreshPolicy.Checked); else dpt = new DistributePackageThread(dtSW, dtClientsToUpdate, tsdt, collectionId, RadCheckBoxRefreshPolicy.Checked);
                                break;
                            case "package":
                                PackageDeploymentTemplateItem pdt = CreatePackageDeploymentObject(); 
                                if (adGroupList.Count > 0) if (allowADGroupDeployment) dpt = new DistributePackageThread(dtSW, dtClientsToUpdate, pdt, adGroupList, collectionId, RadCheckBoxRefreshPolicy.Checked); else dpt = new DistributePackageThread(dtSW, dtClientsToUpdate, pdt, adGroupList, collectionId, RadCheckBoxRefreshPolicy.Checked); else dpt = new DistributePackageThread(dtSW, dtClientsToUpdate, pdt, collectionId, RadCheckBoxRefreshPolicy.Checked); 
                                break;
                        }

                        // dpt.Distribute runs on its own thread, apart from the request, so the
                        // user name is put on dpt before the thread starts.
                        dpt.logUserName = Page.User.Identity.Name;

                        // The thread runs in the background at raised priority and does not keep
                        // the process alive. The method returns without waiting, so this return
                        // value says nothing about whether Distribute succeeds.
                        Thread DistributionThread = new Thread(new ThreadStart(dpt.Distribute));
                        DistributionThread.Priority = ThreadPriority.AboveNormal;
                        DistributionThread.IsBackground = true;
                        DistributionThread.Start();
                    }
                }
                    // Reached once every check has passed, whether or not a thread was started.
                    return true;                             
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds an assignment schedule chosen by the toolbar button's text; IsReadyForDeployment
        /// checks this list. The four fixed schedules get values 1 to 4 and may appear only once,
        /// so a second click shows a warning. 'One-time schedule' does nothing here. 'Recurrence'
        /// registers a startup script that calls the client-side TriggerRecurrenceButton function
        /// once the response loads. Button text outside these cases is ignored.
        /// </summary>
        protected void RadToolBarAssignmentSchedule_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            switch (e.Item.Text)
            {
                case "As soon as possible":
                    if (RadListBoxAssigmentSchedules.FindItemByText("As soon as possible") == null)
                        RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("As soon as possible", "1"));
                    else 
                        gui.ShowNotification("The assigned schedule already exists.", GUI.RadAlertIconType.Warning, Page, null, null);
                    break;
                case "After log on":
                    if(RadListBoxAssigmentSchedules.FindItemByText("After log on") == null)
                        RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("After log on", "2"));
                    else
                        gui.ShowNotification("The assigned schedule already exists.", GUI.RadAlertIconType.Warning, Page, null, null);
                    break;
                case "After log off":
                    if (RadListBoxAssigmentSchedules.FindItemByText("After log off") == null)
                        RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("After log off", "3"));
                    else
                        gui.ShowNotification("The assigned schedule already exists.", GUI.RadAlertIconType.Warning, Page, null, null);
                    break;
                case "On system startup":
                    if (RadListBoxAssigmentSchedules.FindItemByText("On system startup") == null)
                        RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("On system startup", "4"));
                    else
                        gui.ShowNotification("The assigned schedule already exists.", GUI.RadAlertIconType.Warning, Page, null, null);
                    break;
                case "One-time schedule":
                    break;
                case "Recurrence":
                    ScriptManager.RegisterStartupScript(
                    this,
                    typeof(string),
                    "TriggerRecurrenceButton",
                    "TriggerRecurrenceButton();",
                        true); 
                    break;
            }
        }
    }
}
