/*
 * Drives the deployment wizard dialog: it reshapes the option panels for the kind of software
 * selected, fills the template picker with only the templates the user may view, and reacts to
 * step changes, option changes, grid filtering, cancel and mode switches. Control flows from the
 * event handlers into the private helpers, which read the software and resource lists returned by
 * GetSoftwareList and GetResourceList. State carried across postbacks lives in ViewState
 * ("CurrentWizardStepTitle", "SoftwareDeploymentType", "CurrentCollectionResult") and in page
 * fields such as quickDeploy, hasLimitingCollection, limitingCollectionResources and the two
 * schedule lists. RadWizardDeploy_ActiveStepChanged needs the previous step title already stored
 * in ViewState, because it acts on the step being left before recording the new one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.Logging;
using GarneRel.ConfigMgr;
using GarneRel.Core.UI;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using Telerik.Web.UI;


namespace GarneRel.UI.Pages.Distribution
{
    public partial class DeployWizard : BaseDialog
    {
        #region private methods

        /// <summary>
        /// Chooses the layout from the type code of the selected software: "1" is set up as a
        /// package, "2" as a task sequence and "6000" as an application, matching the strings
        /// written to ViewState. Each branch loads and binds the template picker, then sets the
        /// visibility and enabled state of the panels, tabs, checkboxes and rows. Any other code
        /// leaves every control and the ViewState value as they were.
        /// </summary>
        private void EvaluateDeploymentType()
        {
            IList<DistributionSoftwareItem> selectedSoftwareList = ws.GetSoftwareList();
            // With an empty list nothing is changed, so the controls keep whatever state an
            // earlier call gave them.
            if (selectedSoftwareList.Count > 0)
            {
                // Only the first item is examined, so with several items selected the layout
                // follows whichever type comes first in the list.
                switch (selectedSoftwareList[0].Type)
                {
                    case "1":
                        {
                            //package
                            LoadTemplateDataSource(DeploymenTemplateType.PackageDeploymentTemplate);
                            // LoadTemplateDataSource has only set DataSource; the text and value
                            // fields must be named before DataBind, and they are taken from the
                            // names of the template item's Field enum members.
                            RadComboBoxDeploymentTemplates.DataTextField = PackageDeploymentTemplateItem.Field.TemplateName.ToString();
                            RadComboBoxDeploymentTemplates.DataValueField = PackageDeploymentTemplateItem.Field.ID.ToString();         
                            RadComboBoxDeploymentTemplates.DataBind();

                            PanelDeploymentSchedulingApplications.Visible = false;
                            PanelDeploymentSchedulingPackages.Visible = true;
                            PanelUserExperienceApplications.Visible = false;
                            PanelUserExperiencePackages.Visible = true;
                            // The "dp" tab is only switched on here, never off, so in quick deploy
                            // mode it keeps whatever visibility it already had.
                            if (!quickDeploy) { RadTabStripDeployments.FindTabByValue("dp").Visible = true; }
                            
                            PanelDeploymentPackages.Visible = true;
                            PanelDeploymentTaskSequences.Visible = false;
                            // Hiding the alerts tab here matters because the application branch
                            // may have shown it on an earlier call.
                            RadTabStripDeployments.FindTabByValue("alerts").Visible = false;

                            //only available action for package deployments is "Install"
                            RadComboBoxAction.Enabled = false;

                            //Packages only
                            CheckBoxPredeploy.Visible = true;

                            //Applications only
                            CheckBoxAdminApproval.Visible = true;
                            trAdminApproval.Visible = false;

                            //Task sequences only
                            trTSAvailability.Visible = false;
                            trTSProgress.Visible = false;
                           
                            // Records the chosen type so it survives postbacks; the application
                            // and task sequence branches overwrite it with their own value.
                            this.ViewState["SoftwareDeploymentType"] = "package";

                            break;
                        }
                    case "2":
                        { //task sequence
                            LoadTemplateDataSource(DeploymenTemplateType.TaskSequenceDeploymentTemplate);
                            RadComboBoxDeploymentTemplates.DataTextField = TaskSequenceDeploymentTemplateItem.Field.TemplateName.ToString();
                            RadComboBoxDeploymentTemplates.DataValueField = TaskSequenceDeploymentTemplateItem.Field.ID.ToString();
                            RadComboBoxDeploymentTemplates.DataBind();
                            
                            PanelDeploymentSchedulingApplications.Visible = false;
                            PanelDeploymentSchedulingPackages.Visible = true;
                            PanelUserExperienceApplications.Visible = false;
                            PanelUserExperiencePackages.Visible = true;
                            if (!quickDeploy) { RadTabStripDeployments.FindTabByValue("dp").Visible = true; }
                            
                            PanelDeploymentPackages.Visible = false;
                            PanelDeploymentTaskSequences.Visible = true;
                            RadTabStripDeployments.FindTabByValue("alerts").Visible = false;

                            //task sequences only support a purpose of "required"
                            RadComboBoxItem actionItem = RadComboBoxAction.Items.FindItemByValue("1");
                            if (actionItem != null) { actionItem.Selected = true; }
                            RadComboBoxAction.Enabled = false;

                            //not applicable to task sequences
                            CheckBoxPredeploy.Visible = false;
                            // The admin approval checkbox and its row are both hidden, unlike the
                            // package branch, which leaves the checkbox visible.
                            CheckBoxAdminApproval.Visible = false;
                            trAdminApproval.Visible = false;

                            //Task sequences only
                            trTSAvailability.Visible = true;
                            trTSProgress.Visible = true;
                            
                            this.ViewState["SoftwareDeploymentType"] = "tasksequence";
                            
                            break;
                        }
                    case "6000":
                        { //application
                            LoadTemplateDataSource(DeploymenTemplateType.ApplicationDeploymentTemplate);
                            RadComboBoxDeploymentTemplates.DataTextField = ApplicationDeploymentTemplateItem.Field.TemplateName.ToString();
                            RadComboBoxDeploymentTemplates.DataValueField = ApplicationDeploymentTemplateItem.Field.ID.ToString();
                            RadComboBoxDeploymentTemplates.DataBind();
                            
                            PanelDeploymentSchedulingApplications.Visible = true;
                            PanelDeploymentSchedulingPackages.Visible = false;
                            PanelUserExperienceApplications.Visible = true;
                            PanelUserExperiencePackages.Visible = false;
                            // For applications the "dp" tab is always hidden, even in quick deploy
                            // mode, while the alerts tab is shown only outside quick deploy mode.
                            RadTabStripDeployments.FindTabByValue("dp").Visible = false;
                            if (!quickDeploy) { RadTabStripDeployments.FindTabByValue("alerts").Visible = true; }
                            
                            // Re-enabled explicitly because the package and task sequence branches
                            // disable it, and this method can run again after the selection
                            // changes.
                            RadComboBoxAction.Enabled = true;
                            
                            CheckBoxPredeploy.Visible = true;
                            
                            //Applications only
                            CheckBoxAdminApproval.Visible = true;
                            trAdminApproval.Visible = true;

                            //Task sequences only
                            trTSAvailability.Visible = false;
                            trTSProgress.Visible = false;
                            
                            this.ViewState["SoftwareDeploymentType"] = "application";

                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Builds the list of templates of the requested kind that the current user may view and
        /// assigns it to the template combo's DataSource without binding; the caller must bind. The
        /// three branches share one pattern: system admins and holders of class-level view
        /// permission get every template, and everyone else gets only templates for which at least
        /// one of their security groups holds an instance-level permission with the view bit.
        /// </summary>
        private void LoadTemplateDataSource(DeploymenTemplateType deploymentTemplate)
        {
            SystemClassItem systemClass = null;
            // Only the keys (group IDs) of this dictionary are used, as the group argument of the
            // instance permission lookup.
            Dictionary<int, string> secgroups = GlobalSettings.UserSecurityGroups();
            switch (deploymentTemplate)
            {
                case DeploymenTemplateType.PackageDeploymentTemplate:
                    {
                        systemClass = GarneRel.Core.DAL.SystemClass.GetItem("packagedeploymenttemplate");
                        IList<PackageDeploymentTemplateItem> packageDeploymentTemplates = new List<PackageDeploymentTemplateItem>();
                        // The system class is looked up by name, and its Id is used both for the
                        // class-wide check and for each per-template lookup.
                        if (IsSystemAdmin || HasClassPermission(systemClass.Id, Security.PermissionType.view))
                        {
                            packageDeploymentTemplates = PackageDeploymentTemplate.GetAll();
                        }
                        else
                        {
                            foreach (PackageDeploymentTemplateItem template in PackageDeploymentTemplate.GetAll())
                            {
                                foreach (KeyValuePair<int, string> secgroup in secgroups)
                                {
                                    // One lookup per template and group pair, keyed by class Id,
                                    // the template Id as a string and the group ID, so the worst
                                    // case costs templates times groups lookups.
                                    SecurityInstancePermissionItem perm = SecurityInstancePermission.GetItem(systemClass.Id, template.Id.ToString(), secgroup.Key);
                                    if (perm != null)
                                    {
                                        int permissions = perm.Permissions;
                                        // Permissions is a bit mask, so the view flag is tested
                                        // with a bitwise AND; a mask that carries other bits as
                                        // well still passes as long as the view bit is set.
                                        if ((permissions & (int)Security.PermissionType.view) != 0)
                                        {
                                            packageDeploymentTemplates.Add(template);
                                            // Leaving the group loop at the first granting group
                                            // adds each template at most once, even when several
                                            // of the user's groups grant view.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // When no template qualifies the combo is given an empty list rather than
                        // null.
                        RadComboBoxDeploymentTemplates.DataSource = packageDeploymentTemplates;

                        break;
                    }
                case DeploymenTemplateType.ApplicationDeploymentTemplate:
                    {
                        systemClass = GarneRel.Core.DAL.SystemClass.GetItem("applicationdeploymenttemplate");
                        IList<ApplicationDeploymentTemplateItem> appDeploymentTemplates = new List<ApplicationDeploymentTemplateItem>();
                        if (IsSystemAdmin || HasClassPermission(systemClass.Id, Security.PermissionType.view))
                        {
                            appDeploymentTemplates = ApplicationDeploymentTemplate.GetAll();
                        }
                        else
                        {
                            foreach (ApplicationDeploymentTemplateItem template in ApplicationDeploymentTemplate.GetAll())
                            {
                                foreach (KeyValuePair<int, string> secgroup in secgroups)
                                {
                                    SecurityInstancePermissionItem perm = SecurityInstancePermission.GetItem(systemClass.Id, template.Id.ToString(), secgroup.Key);
                                    if (perm != null)
                                    {
                                        int permissions = perm.Permissions;
                                        if ((permissions & (int)Security.PermissionType.view) != 0)
                                        {
                                            appDeploymentTemplates.Add(template);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Same rule as the package branch, applied to application deployment
                        // templates.
                        RadComboBoxDeploymentTemplates.DataSource = appDeploymentTemplates;

                        break;
                    }
                case DeploymenTemplateType.TaskSequenceDeploymentTemplate:
                    {
                        systemClass = GarneRel.Core.DAL.SystemClass.GetItem("tasksequencedeploymenttemplate");
                        IList<TaskSequenceDeploymentTemplateItem> taskDeploymentTemplates = new List<TaskSequenceDeploymentTemplateItem>();
                        if (IsSystemAdmin || HasClassPermission(systemClass.Id, Security.PermissionType.view))
                        {
                            taskDeploymentTemplates = TaskSequenceDeploymentTemplate.GetAll();
                        }
                        else
                        {
                            foreach (TaskSequenceDeploymentTemplateItem template in TaskSequenceDeploymentTemplate.GetAll())
                            {
                                foreach (KeyValuePair<int, string> secgroup in secgroups)
                                {
                                    SecurityInstancePermissionItem perm = SecurityInstancePermission.GetItem(systemClass.Id, template.Id.ToString(), secgroup.Key);
                                    if (perm != null)
                                    {
                                        int permissions = perm.Permissions;
                                        if ((permissions & (int)Security.PermissionType.view) != 0)
                                        {
                                            taskDeploymentTemplates.Add(template);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        // Same rule again for task sequence templates; an enum value outside these
                        // three cases leaves DataSource untouched.
                        RadComboBoxDeploymentTemplates.DataSource = taskDeploymentTemplates;

                        break;
                    }
            }
        }
        #endregion

        /// <summary>
        /// Only the "static" deployment method needs a target: it then requires at least one
        /// selected collection row whose SiteID cell is not blank. Any other method returns true
        /// without looking at the grid.
        /// </summary>
        protected bool IsTargetSelected()
        {
            if (RadioButtonListDeploymentMethod.Items.FindByValue("static").Selected)
            {
                // The order of the checks matters: the null and count tests must run before
                // SelectedItems[0] is indexed, and only the first selected row is inspected.
                if (RadGridCollections.SelectedItems == null || RadGridCollections.SelectedItems.Count == 0 || string.IsNullOrWhiteSpace(((GridDataItem)RadGridCollections.SelectedItems[0])["SiteID"].Text))
                {
                    return false;
                }
            }

            return true;
        }

        #region events

        /// <summary>
        /// Runs two switches: the first acts on the step being left, read from ViewState, and the
        /// second on the step now active. ViewState must already hold a title, since ToString is
        /// called on it directly.
        /// </summary>
        protected void RadWizardDeploy_ActiveStepChanged(object sender, EventArgs e)
        {
            switch (this.ViewState["CurrentWizardStepTitle"].ToString())
            {
                // Leaving the Software step re-evaluates the layout only in quick deploy mode;
                // leaving Target always re-evaluates it and checks for existing deployments, and
                // leaving Resources checks only in quick mode.
                case "Software":
                    {
                        if (quickDeploy) { EvaluateDeploymentType(); }
                        break;
                    }
                case "Target":
                    {
                        EvaluateDeploymentType();
                        CheckforExistingDeployments();
                        break;
                    }
                case "Resources":
                    {
                        if (quickDeploy) { CheckforExistingDeployments(); }
                        break;
                    }
            }

            switch (((RadWizard)sender).ActiveStep.Title)
            {
                case "Resources":
                    {
                        // Clearing the DataSource and calling Rebind makes the resource grid
                        // request its data again each time the Resources step is entered.
                        RadGridResource.DataSource = null;
                        RadGridResource.Rebind();
                        break;
                    }
            }

            // Stored after both switches, so the next step change sees this step as the one being
            // left.
            this.ViewState["CurrentWizardStepTitle"] = ((RadWizard)sender).ActiveStep.Title;
        }

        /// <summary>
        /// For each selected software item that is present in the user's portal software list,
        /// finds the target collection ID and asks whether a deployment or application assignment
        /// already exists there. The first hit shows a warning and ends the loop, so at most one
        /// notification appears per call.
        /// </summary>
        private void CheckforExistingDeployments()
        {
            string siteID = string.Empty;
            GarneRel.Core.Collection cm = new GarneRel.Core.Collection();

            foreach (DistributionSoftwareItem selectedSoftware in ws.GetSoftwareList())
            {
                // Software not found in the user's portal list is skipped without any message.
                SoftwareItem sItem = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).FirstOrDefault(x => x.Id == selectedSoftware.Id);
                if (sItem != null)
                {
                    if (RadioButtonListDeploymentMethod.Items.FindByValue("static").Selected)
                    {
                        if (RadGridCollections.SelectedItems != null && RadGridCollections.SelectedItems.Count > 0 && !string.IsNullOrWhiteSpace(((GridDataItem)RadGridCollections.SelectedItems[0])["SiteID"].Text))
                        {
                            siteID = ((GridDataItem)RadGridCollections.SelectedItems[0])["SiteID"].Text;
                        }
                    }
                    else
                    {
                        // Builds the collection name from the software name, an optional "User"
                        // marker and the action, then looks up its ID. For example, software
                        // "Editor" with action "Install" gives "Editor UserInstall" for the user
                        // type and "Editor Install" otherwise.
                        string collectionName = sItem.Name + " " + (RadComboBoxCollectionType.SelectedValue == "user" ? "User" : "") + selectedSoftware.Action;
                        siteID = cm.GetCollectionID(collectionName);
                    }

                    // An empty ID means no target could be resolved for this item, so no existence
                    // check is made for it.
                    if (!string.IsNullOrEmpty(siteID))
                    {
                        bool exists = false;

                        // Types numbered below the Applications enum value are treated as packages
                        // or task sequences and checked together with the action; applications are
                        // checked by package ID and collection only.
                        if (sItem.PackageTypeId < (int)Software.SoftwareType.Applications)
                        {
                            //package or tasksequence
                            Core.Deployment deployment = new Core.Deployment();
                            exists = deployment.ExistsDeployment(selectedSoftware.Action, siteID, sItem.PackageId);
                        }
                        else
                        {
                            //application
                            exists = ConfigMgr.ApplicationManagement.ExistsApplicationAssignment(sItem.PackageId, siteID);
                        }

                        if (exists)
                        {
                            // The plural wording is used when more than one resource is selected.
                            if (ws.GetResourceListCount() > 1)
                                gui.ShowNotification("Deployments for one or more of the selected software already exists on the target collection. No new deployment will be created if they exists and the new collection members will use the existing deployment.", GUI.RadAlertIconType.Warning, Page);
                            else
                                gui.ShowNotification("A deployment for this software already exists on the target collection. No new deployment will be created and the new collection members will use the existing deployment.", GUI.RadAlertIconType.Warning, Page);

                            // Stops at the first existing deployment so the warning is not
                            // repeated for later items.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets hasLimitingCollection and, for device collections, fills
        /// limitingCollectionResources with the members of the selected collection's limiting
        /// collection. The flag is reset to false on every call; it is set again only for the
        /// static method with a selected row whose SiteID is not blank.
        /// </summary>
        private void CheckForLimitingCollection()
        {
            hasLimitingCollection = false;
            if (RadioButtonListDeploymentMethod.Items.FindByValue("static").Selected)
            {
                if (RadGridCollections.SelectedItems != null && RadGridCollections.SelectedItems.Count > 0 && !string.IsNullOrWhiteSpace(((GridDataItem)RadGridCollections.SelectedItems[0])["SiteID"].Text))
                {
                    // The list is replaced only when a usable collection row is selected;
                    // otherwise it keeps what an earlier call put in it.
                    limitingCollectionResources = new List<DistributionResourceItem>();

                    string selectedCollID = ((GridDataItem)RadGridCollections.SelectedItems[0])["SiteID"].Text;
                    string limitingCollectionId = ConfigMgr.Query.GetLimitingCollection(selectedCollID);

                    if (!string.IsNullOrEmpty(limitingCollectionId))
                    {
                        // A limiting collection ID equal to either of these two values leaves the
                        // flag false and the list empty.
                        if (limitingCollectionId != "SMS00001" && limitingCollectionId != "SMS00004")
                        {
                            hasLimitingCollection = true;

                            // Members are loaded only for the "device" type; for the user type the
                            // flag is set but the list stays empty.
                            if (RadComboBoxCollectionType.SelectedValue == "device")
                            {
                                DataTable resources = ConfigMgr.Query.GetResourcesFromCollection(limitingCollectionId);
                                foreach (DataRow dr in resources.Rows)
                                {
                                    if (RadComboBoxCollectionType.SelectedValue == "device")
                                    {
                                        // ResourceID is compared as a string against the portal
                                        // computer list, and rows with no matching computer are
                                        // dropped.
                                        ComputerItem computerResource = GlobalSettings.PortalComputerList().FirstOrDefault(x => x.ResourceID == dr["ResourceID"].ToString());
                                        if (computerResource != null)
                                        {
                                            //add it to the selected items
                                            DistributionResourceItem resourceItem = new DistributionResourceItem();
                                            resourceItem.Id = computerResource.Id;
                                            resourceItem.Name = computerResource.Name;
                                            resourceItem.Type = "Computer";
                                            limitingCollectionResources.Add(resourceItem);
                                        }
                                    }
                                    else
                                    {
                                        UserItem userResource = GlobalSettings.PortalUserList().FirstOrDefault(x => x.ResourceID == dr["ResourceID"].ToString());
                                        if (userResource != null)
                                        {
                                            //add it to the selected items
                                            DistributionResourceItem resourceItem = new DistributionResourceItem();
                                            resourceItem.Id = userResource.Id;
                                            resourceItem.Name = userResource.Name;
                                            resourceItem.Type = "User";
                                            limitingCollectionResources.Add(resourceItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables the collection type, tree and grid and shows the grid cell only for the "static"
        /// method, then flags the change as user-made before calling CheckData.
        /// </summary>
        protected void RadioButtonListDeploymentMethod_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool isStatic = RadioButtonListDeploymentMethod.Items.FindByValue("static").Selected ? true : false;
            RadComboBoxCollectionType.Enabled = isStatic;
            RadTreeViewCollections.Enabled = isStatic;
            RadGridCollections.Enabled = isStatic;
            tdRadGridCollections.Visible = isStatic;

            userSelectionChanged = true;
            CheckData();
        }

        /// <summary>
        /// Value "2" sets the form up for an available deployment; every other value is handled as
        /// required. The action combo is enabled in both cases.
        /// </summary>
        protected void RadComboBoxPurpose_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBoxAction.Enabled = true;

            if (RadComboBoxPurpose.SelectedValue == "2") //available
            {
                trAppDepExpire1.Visible = false;
                trAppDepExpire2.Visible = false;
                trAppDepExpire3.Visible = false;
                RadToolBarAssignmentSchedule.Enabled = false;
                RadListBoxAssigmentSchedules.Enabled = false;
                RadComboBoxRerun.Enabled = false;
                CheckBoxAdminApproval.Enabled = true;
                CheckBoxPredeploy.Enabled = false;
                CheckBoxWOL.Enabled = false;
                CheckBoxAllowMeteredDownload.Enabled = false;
            }
            else //required
            {
                trAppDepExpire1.Visible = true;
                trAppDepExpire2.Visible = true;
                trAppDepExpire3.Visible = true;
                RadToolBarAssignmentSchedule.Enabled = true;
                RadListBoxAssigmentSchedules.Enabled = true;
                RadComboBoxRerun.Enabled = true;
                CheckBoxAdminApproval.Enabled = false;
                CheckBoxPredeploy.Enabled = true;
                CheckBoxWOL.Enabled = true;
                CheckBoxAllowMeteredDownload.Enabled = true;

                // A required deployment needs a schedule, so schedule type "1" is picked when none
                // is chosen and an "As soon as possible" entry with value "1" is added when the
                // list is empty.
                if (string.IsNullOrEmpty(RadioButtonListScheduleType.SelectedValue)) { RadioButtonListScheduleType.Items.FindByValue("1").Selected = true; }
                if (RadListBoxAssigmentSchedules.Items.Count == 0) { RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("As soon as possible", "1")); }
            }
        }

        /// <summary>
        /// Value "1" (install) unlocks the purpose combo; any other action forces purpose "0" and
        /// locks it. The purpose list must contain an item with value "0", since the lookup result
        /// is used without a check.
        /// </summary>
        protected void RadComboBoxAction_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            if (RadComboBoxAction.SelectedValue == "1") //install
            {
                RadComboBoxPurpose.Enabled = true;
            }
            else //uninstall - action of 2
            {
                RadComboBoxPurpose.Items.FindItemByValue("0").Selected = true; //required
                RadComboBoxPurpose.Enabled = false;
            }
        }

        /// <summary>
        /// Sorts the schedule list entries by their value: values that parse as Int32 go into
        /// selectedEventSchedules and the rest go into selectedAssignmentSchedules as display text.
        /// For example, "As soon as possible" with value "1" becomes event 1, while an entry added
        /// by AddBtn_OnClick carries a date string that does not parse, so its text "On …" is kept.
        /// Both lists are cleared first, so repeated calls do not add duplicates.
        /// </summary>
        private void GetSelectedAssignmentSchedules()
        {
            selectedAssignmentSchedules.Clear();
            selectedEventSchedules.Clear();

            foreach (RadListBoxItem item in RadListBoxAssigmentSchedules.Items)
            {
                int eventID = 0;
                if (Int32.TryParse(item.Value, out eventID))
                    selectedEventSchedules.Add(eventID);
                else
                    selectedAssignmentSchedules.Add(item.Text);
            }
        }

        private void ResetDeploymentControlData()
        {
            CheckBoxAllowMeteredDownload.Checked = false;
            CheckBoxPredeploy.Checked = false;
            CheckBoxWOL.Checked = false;

            // The defaults rely on the first item of each of these combos being the intended
            // default.
            RadComboBoxAction.Items[0].Selected = true;//install at the time of deployment creation
            RadComboBoxPurpose.Items[0].Selected = true;//required
            CheckBoxAdminApproval.Checked = false;
            RadComboBoxRerun.Items[0].Selected = true;//never
            CheckBoxAllowIndependentUserRun.Checked = false;
            CheckBoxAllowSoftwareInstall_Package.Checked = false;
            CheckBoxAllowRestart_Package.Checked = false;

            //package-only settings
            RadComboBoxDPOptionFast.Items[0].Selected = true; //do not download
            // The slow-network option is chosen by its value "2" rather than by position.
            RadComboBoxDPOptionSlow.Items.FindItemByValue("2").Selected = true; //download from distribution point
            CheckBoxAllowBracnhCache.Checked = false;
            CheckBoxAllowFallback.Checked = false;
            
            //application-only setting
            RadDateTimePickerDeploymentAvailable.SelectedDate = null;
            CheckBoxDeploymentAvailableUTC.Checked = false;
            RadDateTimePickerDeploymentExpire.SelectedDate = null;
            CheckBoxDeploymentExpireUTC.Checked = false;

            // Clearing the list lets the required-purpose handler add its "As soon as possible"
            // default again.
            RadListBoxAssigmentSchedules.Items.Clear();
        }

        /// <summary>
        /// Before rendering, limits the collection type choices to the selected resources: any user
        /// resource forces the user type, hides the device option and reloads the collection data.
        /// Computer resources or any software of type "2" hide the user option; otherwise both
        /// options are shown.
        /// </summary>
        protected void RadComboBoxCollectionType_OnPreRender(object sender, EventArgs e)
        {
            RadComboBoxItem userSelection = RadComboBoxCollectionType.FindItemByValue("user");
            RadComboBoxItem deviceSelection = RadComboBoxCollectionType.FindItemByValue("device");

            IList<DistributionSoftwareItem> selectedSW = ws.GetSoftwareList();
            IList<DistributionResourceItem> selectedResources = ws.GetResourceList();
            if (selectedResources.Any(r => r.Type == "User"))
            {
                userSelection.Selected = true;
                deviceSelection.Visible = false;

                SetCollectionDataSource();
            }
            else if (selectedResources.Any(r => r.Type.Equals("Computer")) || selectedSW.Any(s => s.Type.Equals("2")))
            {
                userSelection.Visible = false;
            }
            else
            {
                userSelection.Visible = true;
                deviceSelection.Visible = true;
            }
        }

        /// <summary>
        /// Reads the date from the picker inside the first toolbar button and adds it as a schedule
        /// whose text is "On {date}" and whose value is the date's string form; that value does not
        /// parse as an integer, so GetSelectedAssignmentSchedules treats it as an assignment
        /// schedule.
        /// </summary>
        protected void AddBtn_OnClick(Object sender, EventArgs e)
        {
            RadToolBarButton item = RadToolBarDropDownPicker.Buttons[0];
            RadDateTimePicker control = item.FindControl("RadDateTimePickerSearchFrom") as RadDateTimePicker;
            RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem(String.Format("On {0}", control.SelectedDate), control.SelectedDate.ToString()));
        }

        /// <summary>
        /// Binds the grid to the collection result kept in ViewState, or to an empty array when
        /// there is none, so the grid shows no rows instead of having no source.
        /// </summary>
        protected void RadGridCollections_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            if (ViewState["CurrentCollectionResult"] != null)
            {
                RadGridCollections.DataSource = ViewState["CurrentCollectionResult"] as DataTable;
            }
            else
            {
                RadGridCollections.DataSource = new string[] { };
            }
        }

        /// <summary>
        /// Only "filter" commands are handled, with the name compared case-insensitively. When the
        /// function is "NoFilter" and the column has no filter icon, the Pair in the event argument
        /// is changed in place, to "Contains" for string columns and "Equals" for all others, so
        /// the grid applies that function instead.
        /// </summary>
        protected void RadGridCollections_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "filter":
                    {
                        var filterCondition = RadGridCollections.MasterTableView.FilterExpression;
                        Pair p = (Pair)e.CommandArgument;
                        if (p.First.ToString() == "NoFilter")
                        {
                            GridColumn column = ((RadGrid)sender).MasterTableView.Columns.FindByUniqueNameSafe(p.Second.ToString());
                            if (column != null)
                            {
                                if (!column.ShowFilterIcon)
                                {
                                    switch (column.DataTypeName)
                                    {
                                        case "System.String":
                                            {
                                                p.First = "Contains";
                                                break;
                                            }
                                        default:
                                            {
                                                p.First = "Equals";
                                                break;
                                            }
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Cancelling empties the software and resource lists and removes this user's cached
        /// entries, each keyed by the login name, before closing the dialog window.
        /// </summary>
        protected void RadWizardDeploy_OnCancelButtonClick(object sender, Telerik.Web.UI.WizardEventArgs e)
        {
            ws.ClearResourceList();
            ws.ClearSoftwareList();
            Core.Caching.RemoveCustom("CurrentResourceList", Page.User.Identity.Name);
            Core.Caching.RemoveCustom("allDistributionResources", Page.User.Identity.Name);
            Core.Caching.RemoveCustom("allowedComputers", Page.User.Identity.Name);
            Core.Caching.RemoveCustom("allowedComputersAreGroupFiltered", Page.User.Identity.Name);
            Core.Caching.RemoveCustom("allowedUsers", Page.User.Identity.Name);
            Core.Caching.RemoveCustom("allDistributionSoftware", Page.User.Identity.Name);
            Core.Caching.RemoveCustom("allowedADGroups", Page.User.Identity.Name);
            GUI.CloseRadWindow(Page, false);
        }

        /// <summary>
        /// Rebuilds the current query string with wizardtype set to "quick" and requests the same
        /// path again; Set replaces an existing value, so switching modes repeatedly never stacks
        /// the parameter, and the other parameters are kept.
        /// </summary>
        protected void RadioButtonQuickDeployment_OnCheckedChanged(object sender, EventArgs e)
        {
            System.Collections.Specialized.NameValueCollection querystringValues = HttpUtility.ParseQueryString(Request.QueryString.ToString());
            querystringValues.Set("wizardtype", "quick");
            Response.Redirect(Request.Url.AbsolutePath + "?" + querystringValues);
        }

        /// <summary>
        /// Same as the quick-mode switch, but with wizardtype set to "standard".
        /// </summary>
        protected void RadioButtonStandardDeployment_OnCheckedChanged(object sender, EventArgs e)
        {
            System.Collections.Specialized.NameValueCollection querystringValues = HttpUtility.ParseQueryString(Request.QueryString.ToString());
            querystringValues.Set("wizardtype", "standard");
            Response.Redirect(Request.Url.AbsolutePath + "?" + querystringValues);
        }

        #endregion
    }
}
