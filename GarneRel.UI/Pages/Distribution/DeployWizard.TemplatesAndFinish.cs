/*
 * Part of the deploy wizard dialog. It fills the deployment settings controls from a saved
 * template, builds template items back from those controls, finishes the wizard, and narrows the
 * selectable resources with a saved query. The template kind is chosen from the first entry of the
 * wizard's software list held in ws. The finish step and the query filter share per-user state:
 * session keys and cache keys built from the signed-in user's name. They also share the ws
 * resource and software lists, which are cleared only after a successful deployment or when a new
 * filter is applied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Caching;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.DirectoryServices;
using GarneRel.Core;
using GarneRel.Core.UMF;
using GarneRel.Core.DAL;
using GarneRel.Core.DAL.BaseTypeDefinitions;
using static GarneRel.Core.DAL.MetaData;
using Telerik.Web.UI;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using GarneRel.ConfigMgr;

namespace GarneRel.UI.Pages.Distribution {
    using Query = GarneRel.ConfigMgr.Query;
    public partial class DeployWizard : GarneRel.Core.UI.BaseDialog {

        /// <summary>
        /// Runs when a template is picked in the combo box, and copies that template's settings
        /// into the matching controls. e.Value is parsed as the template id, so a value that is not
        /// an integer throws FormatException. For each combo box, an item is selected only when one
        /// with the template's value exists. Otherwise the previous selection stays as it was.
        /// </summary>
        protected void RadComboBoxDeploymentTemplates_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            var allSoftware = ws.GetSoftwareList();
            if (allSoftware.Count > 0)
            {
                // Only the first item of the software list decides which of the three template
                // kinds is loaded. The item is fetched again by id to read its PackageTypeId.
                var software = Software.GetItem(ws.GetSoftwareList()[0].Id);

                // A PackageTypeId that matches none of the three cases leaves every control
                // unchanged.
                switch (software.PackageTypeId)
                {
                    case (int)Software.SoftwareType.Applications:
                        ApplicationDeploymentTemplateItem appTemplate = ApplicationDeploymentTemplate.GetItem(int.Parse(e.Value));
                        if (appTemplate != null)
                        {
                            RadComboBoxItem item = null;
                            item = RadComboBoxAction.Items.FindItemByValue(appTemplate.Action.ToString());
                            if (item != null) item.Selected = true;
                            // Applications and packages take their Action from the template and
                            // keep the combo editable. The task sequence branch forces the value
                            // "1" and disables it.
                            RadComboBoxAction.Enabled = true;

                            item = RadComboBoxPurpose.Items.FindItemByValue(appTemplate.Purpose.ToString());
                            if (item != null) item.Selected = true;

                            CheckBoxAdminApproval.Visible = true;
                            CheckBoxAdminApproval.Checked = appTemplate.RequireAdminApproval;

                            CheckBoxAllowSoftwareInstall_Application.Checked = appTemplate.AllowInstallOutsideMW;
                            CheckBoxAllowRestart_Application.Checked = appTemplate.AllowRestartOutsideMW;
                            CheckBoxWOL.Checked = appTemplate.SendWOL;
                            CheckBoxAllowMeteredDownload.Checked = appTemplate.AllowMeteredInternetClients;

                            CheckBoxPredeploy.Visible = true;
                            CheckBoxPredeploy.Checked = appTemplate.Predeploy;

                            // A true AsapDeployment selects radio value "1" and anything else
                            // selects "2". CreateApplicationDeploymentObject reads it back by
                            // checking whether item "1" is selected.
                            RadioButtonListScheduleType.SelectedValue = appTemplate.AsapDeployment == true ? "1" : "2";

                            item = RadComboBoxUserNotifications.Items.FindItemByValue(appTemplate.UserNotification.ToString());
                            if (item != null) item.Selected = true;

                            CheckBoxDeploymentAlertThresholdIsLower.Checked = appTemplate.AlertFailedThresholdEnabled;
                            CheckBoxDeploymentAlertThresholdIsHigher.Checked = appTemplate.AlertLowSuccessThresholdEnabled;
                            RadNumericTextBoxDeploymentAlertPercentFailed.Value = (double)appTemplate.AlertFailedThresholdPercent;
                            RadNumericTextBoxDeploymentAlertPercentSuccess.Value = (double)appTemplate.AlertLowSuccessThresholdPercent;
                            // The alert date is copied only when it is later than the picker's
                            // MinDate. A template holding DateTime.MinValue therefore leaves the
                            // picker's current date untouched.
                            if(appTemplate.AlertLowSuccessThresholdDate > RadDateTimePickerDeploymentAlertAfter.MinDate) RadDateTimePickerDeploymentAlertAfter.SelectedDate = appTemplate.AlertLowSuccessThresholdDate;

                            CheckBoxDeploymentOpgMgrAlertOnFailure.Checked = appTemplate.OpsMgrAlertOnFailure;
                            CheckBoxDeploymentOpsMgrMaintenanceMode.Checked = appTemplate.EnableOpsMgrMaintMode;
                        }
                        break;
                    case (int)Software.SoftwareType.Packages:
                        PackageDeploymentTemplateItem packageTemplate = PackageDeploymentTemplate.GetItem(int.Parse(e.Value));
                        if (packageTemplate != null)
                        {
                            RadComboBoxItem item = null;
                            item = RadComboBoxAction.Items.FindItemByValue(packageTemplate.Action.ToString());
                            if (item != null) item.Selected = true;
                            RadComboBoxAction.Enabled = true;

                            item = RadComboBoxPurpose.Items.FindItemByValue(packageTemplate.Purpose.ToString());
                            if (item != null) item.Selected = true;

                            // Rerun behavior is loaded for packages and task sequences only,
                            // because application templates carry no such value here.
                            item = RadComboBoxRerun.Items.FindItemByValue(packageTemplate.RerunBehavior.ToString());
                            if (item != null) item.Selected = true;

                            CheckBoxAdminApproval.Visible = true;
                            CheckBoxAllowIndependentUserRun.Checked = packageTemplate.AllowUserInstallation;
                            CheckBoxAllowSoftwareInstall_Package.Checked = packageTemplate.AllowInstallOutsideMW;
                            CheckBoxAllowRestart_Package.Checked = packageTemplate.AllowRestartOutsideMW;
                            CheckBoxWOL.Checked = packageTemplate.SendWOL;
                            CheckBoxAllowMeteredDownload.Checked = packageTemplate.AllowMeteredInternetClients;

                            CheckBoxPredeploy.Visible = true;
                            CheckBoxPredeploy.Checked = packageTemplate.Predeploy;

                            item = RadComboBoxDPOptionFast.Items.FindItemByValue(packageTemplate.CurrentBoundaryOption.ToString());
                            if (item != null) item.Selected = true;

                            item = RadComboBoxDPOptionSlow.Items.FindItemByValue(packageTemplate.NeighborBoundaryOption.ToString());
                            if (item != null) item.Selected = true;

                            CheckBoxAllowBracnhCache.Checked = packageTemplate.AllowBranchCache;
                            CheckBoxAllowFallback.Checked = packageTemplate.AllowFallback;

                            // The template's event schedules are added to the list box after any
                            // entries already in it.
                            this.LoadRequiredEventSchedules(packageTemplate.RequiredEventSchedules);
                            // With Purpose 0 the list is emptied, which drops the entries just
                            // loaded. Then the toolbar's "As soon as possible" click handler is
                            // called as if the user pressed that button. The lookup is by exact
                            // text, so the toolbar must have a button with that label.
                            if (packageTemplate.Purpose == 0)
                            {
                                if (RadListBoxAssigmentSchedules.Items.Count > 0) RadListBoxAssigmentSchedules.Items.Clear();
                                RadToolBarEventArgs onSoonAsPosibleArgs = new RadToolBarEventArgs(RadToolBarAssignmentSchedule.FindItemByText("As soon as possible"));
                                this.RadToolBarAssignmentSchedule_ButtonClick(this.RadToolBarAssignmentSchedule, onSoonAsPosibleArgs);
                            }
                        }
                        break;
                    case (int)Software.SoftwareType.TaskSequence:
                        // Task sequence templates carry no Action value. The Action combo is fixed
                        // below instead of being read from the template.
                        TaskSequenceDeploymentTemplateItem tsTemplate = TaskSequenceDeploymentTemplate.GetItem(int.Parse(e.Value));
                        if (tsTemplate != null)
                        {
                            RadComboBoxItem item = null;
                            item = RadComboBoxAction.Items.FindItemByValue("1");
                            if (item != null) item.Selected = true;
                            RadComboBoxAction.Enabled = false;

                            item = RadComboBoxPurpose.Items.FindItemByValue(tsTemplate.Purpose.ToString());
                            if (item != null) item.Selected = true;

                            item = RadComboBoxRerun.Items.FindItemByValue(tsTemplate.RerunBehavior.ToString());
                            if (item != null) item.Selected = true;

                            item = RadComboBoxAvailable.Items.FindItemByValue(tsTemplate.AvailableTo.ToString());
                            if (item != null) item.Selected = true;

                            CheckBoxAllowIndependentUserRun.Checked = tsTemplate.AllowUserInstallation;
                            CheckBoxAllowSoftwareInstall_Package.Checked = tsTemplate.AllowInstallOutsideMW;
                            CheckBoxShowTSProgress.Checked = tsTemplate.ShowTSProgress;
                            CheckBoxAllowRestart_Package.Checked = tsTemplate.AllowRestartOutsideMW;
                            CheckBoxWOL.Checked = tsTemplate.SendWOL;
                            CheckBoxAllowMeteredDownload.Checked = tsTemplate.AllowMeteredInternetClients;

                            // Predeploy and admin approval are hidden for task sequences. The
                            // application and package branches make them visible again, so
                            // switching template kinds restores them.
                            CheckBoxPredeploy.Visible = false;
                            CheckBoxAdminApproval.Visible = false;

                            CheckBoxAllowBranchCache.Checked = tsTemplate.AllowBranchCache;
                            CheckBoxUseRemoteDP.Checked = tsTemplate.AllowRemoteDP;
                            CheckBoxAllowBoundary.Checked = tsTemplate.AllowBoundaryGroupDP;

                            // Same rule as the package branch: event schedules are added first and
                            // then replaced when Purpose is 0.
                            this.LoadRequiredEventSchedules(tsTemplate.RequiredEventSchedules);
                            if (tsTemplate.Purpose == 0)
                            {
                                if (RadListBoxAssigmentSchedules.Items.Count > 0) RadListBoxAssigmentSchedules.Items.Clear();
                                RadToolBarEventArgs onSoonAsPosibleArgs = new RadToolBarEventArgs(RadToolBarAssignmentSchedule.FindItemByText("As soon as possible"));
                                this.RadToolBarAssignmentSchedule_ButtonClick(this.RadToolBarAssignmentSchedule, onSoonAsPosibleArgs);
                            }
                        }
                        break;
                }
	        }
        }

        /// <summary>
        /// Turns stored event schedule codes into list box entries. Each entry shows a label and
        /// keeps the code as its value. A null list adds nothing, and codes outside 1 to 4 are
        /// skipped. For example, [1, 3, 7] adds "As soon as possible" with value "1" and "After log
        /// off" with value "3", and ignores 7. Entries are appended and nothing is cleared here.
        /// </summary>
        private void LoadRequiredEventSchedules(List<int> deploymentSchedules)
        {
            if (deploymentSchedules != null)
            {
                foreach (var scheduleType in deploymentSchedules)
                {
                    switch (scheduleType)
                    {
                        case 1:
                            this.RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("As soon as possible", scheduleType.ToString()));
                            break;
                        case 2:
                            this.RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("After log on", scheduleType.ToString()));
                            break;
                        case 3:
                            this.RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("After log off", scheduleType.ToString()));
                            break;
                        case 4:
                            this.RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("On system startup", scheduleType.ToString()));
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds categorisedSoftware from scratch each time the "check all" box changes. When it
        /// is checked, each software-to-category link adds the matching allowed item. A software
        /// linked to two categories is therefore added twice. When it is unchecked, the list stays
        /// empty and ViewState records "none".
        /// </summary>
        protected void RadComboBoxCategories_CheckAllCheck(object sender, RadComboBoxCheckAllCheckEventArgs e)
        {
            categorisedSoftware = new List<SoftwareItem>();
            if (e.CheckAllChecked)
            {
                this.ViewState["Categories"] = "all";
                var softwareToCategoryList = SoftwareToCategory.GetAll();
                foreach (var swCatItem in softwareToCategoryList)
                {
                    // Each category link is matched against the allowed software types. When none
                    // matches, the link adds nothing to the list.
                    var swItems = RestrictSoftwareItemTypes().Where(swItem => swItem.Id == swCatItem.SoftwareId);
                    var software = swItems.FirstOrDefault();
                    // RestrictSoftwareItemTypes is evaluated again for every link, and only the
                    // first match per link is kept.
                    if (software != null)
                        this.categorisedSoftware.Add(software);
                }
            }
            else
            {
                this.ViewState["Categories"] = "none";
            }

            // The result is cached per user under "allDistributionResources", the same key the
            // query filter removes. The grid is then rebound so it reflects the new list.
            Caching.AddCustom("allDistributionResources", Page.User.Identity.Name, categorisedSoftware);
            RadGridPackages.Rebind();
        }

        /// <summary>
        /// Finishes the wizard. If any chosen software has package variables, deployment waits
        /// until those variables have been assigned in a separate window. After a successful
        /// deployment the dialog is closed.
        /// </summary>
        protected void RadWizardDeploy_FinishButtonClick(object sender, WizardEventArgs e)
        {
            bool packagesWithMetadata = false;
            // Super admins always get true. Other users get true only with access to the
            // BrowseDeployments feature, and the value is handed to CloseRadWindow.
            bool redirectToPortal = Security.IsPortalSuperAdmin() ? true : Security.HasAccessToFeature("BrowseDeployments");

            // The scan stops at the first software whose package has metadata. Ids that return no
            // software item are skipped.
            foreach (var item in ws.GetSoftwareList())
            {
                SoftwareItem software = Software.GetItem(item.Id);
                if (software != null)
                {
                    if (SoftwareToMetadata.HasSoftwareMetadata(software.PackageId) == true)
                    {
                        packagesWithMetadata = true;
                        break;
                    }
                }
            }

            if (packagesWithMetadata == true)
            {
                // Deployment goes ahead only when the session value under the user name plus
                // "_computerPackagesMetadataWasSaved" is the string "true". Otherwise the
                // variables page opens in a 1110 by 625 window and nothing is deployed on this
                // click.
                if (this.Session[Page.User.Identity.Name + "_computerPackagesMetadataWasSaved"] != null && this.Session[Page.User.Identity.Name + "_computerPackagesMetadataWasSaved"].ToString() == "true")
                {
                    // Deployment runs first, and variables are saved only if it succeeds. If
                    // saving the variables fails, the wizard says so and stays open.
                    if (DistributeSoftware())
                    {
                        if (!SaveAllMetadata())
                        {
                            gui.ShowNotification("The deployment has started but Package variables failed.", GUI.RadAlertIconType.Warning, Page, null, null);
                            return;
                        }
                        // Both lists are cleared only after deployment and variable saving both
                        // succeed. If DistributeSoftware returns false, the selection is kept and
                        // the dialog stays open for another try.
                        ws.ClearResourceList();
                        ws.ClearSoftwareList();
                        GUI.CloseRadWindow(Page, redirectToPortal);
                    }
                }
                else
                {
                    gui.OpenRadWindow("/pages/distribution/AssignMetaData.aspx", 1110, 625, "Package Variables", true, WindowBehaviors.Resize | WindowBehaviors.Close | WindowBehaviors.Move, false, Page);
                }
            }
            else
            {
                // Without package variables the wizard deploys directly, and it follows the same
                // clear-and-close steps on success.
                if (DistributeSoftware())
                {
                    ws.ClearResourceList();
                    ws.ClearSoftwareList();
                    GUI.CloseRadWindow(Page, redirectToPortal);
                }
            }

        }

        /// <summary>
        /// Builds a package template item from the current control values.
        /// GetSelectedAssignmentSchedules must run first because it fills
        /// selectedAssignmentSchedules and selectedEventSchedules, which are copied below.
        /// int.Parse throws if a combo box has no selected value.
        /// </summary>
        private PackageDeploymentTemplateItem CreatePackageDeploymentObject()
        {
            GetSelectedAssignmentSchedules();
            var deploymentObject = new PackageDeploymentTemplateItem();

            deploymentObject.Action = int.Parse(RadComboBoxAction.SelectedValue);
            deploymentObject.Purpose = int.Parse(RadComboBoxPurpose.SelectedValue);
            deploymentObject.AssignmentSchedules = selectedAssignmentSchedules;
            deploymentObject.RequireAdminApproval = CheckBoxAdminApproval.Checked;
            deploymentObject.RequiredEventSchedules = selectedEventSchedules;      
            deploymentObject.RerunBehavior = int.Parse(RadComboBoxRerun.SelectedValue);
            deploymentObject.AllowUserInstallation = CheckBoxAllowIndependentUserRun.Checked;
            deploymentObject.AllowInstallOutsideMW = CheckBoxAllowSoftwareInstall_Package.Checked;
            deploymentObject.AllowRestartOutsideMW = CheckBoxAllowRestart_Package.Checked;
            deploymentObject.SendWOL = CheckBoxWOL.Checked;
            deploymentObject.AllowMeteredInternetClients = CheckBoxAllowMeteredDownload.Checked;
            deploymentObject.Predeploy = CheckBoxPredeploy.Checked;
            deploymentObject.CurrentBoundaryOption = int.Parse(RadComboBoxDPOptionFast.SelectedValue);
            deploymentObject.NeighborBoundaryOption = int.Parse(RadComboBoxDPOptionSlow.SelectedValue);
            deploymentObject.AllowBranchCache = CheckBoxAllowBracnhCache.Checked;
            deploymentObject.AllowFallback = CheckBoxAllowFallback.Checked;
            // Example: an empty expiry picker gives ExpirationSchedule DateTime.MinValue with
            // ExpirationScheduleEnabled false. A picked date gives that date with the flag true.
            // The availability pair below follows the same rule.
            deploymentObject.ExpirationSchedule = (RadDateTimePickerDeploymentExpire.SelectedDate.HasValue ? RadDateTimePickerDeploymentExpire.SelectedDate.Value : DateTime.MinValue);
            deploymentObject.ExpirationScheduleEnabled = (RadDateTimePickerDeploymentExpire.SelectedDate.HasValue ? true : false);
            deploymentObject.ExpirationScheduleIsUTC = CheckBoxDeploymentExpireUTC.Checked;
            deploymentObject.PresentAfterSchedule = (RadDateTimePickerDeploymentAvailable.SelectedDate.HasValue ? RadDateTimePickerDeploymentAvailable.SelectedDate.Value : DateTime.MinValue);
            deploymentObject.PresentAfterScheduleEnabled = (RadDateTimePickerDeploymentAvailable.SelectedDate.HasValue ? true : false);
            deploymentObject.PresentAfterScheduleIsUTC = CheckBoxDeploymentAvailableUTC.Checked;

            return deploymentObject;
        }

        /// <summary>
        /// Task sequence counterpart of CreatePackageDeploymentObject. It has no Action field and
        /// adds AvailableTo, progress display, remote distribution point and boundary group
        /// options. It also fills the schedule fields through GetSelectedAssignmentSchedules first.
        /// </summary>
        private TaskSequenceDeploymentTemplateItem CreateTSDeploymentObject()
        {
            GetSelectedAssignmentSchedules();
            var deploymentObject = new TaskSequenceDeploymentTemplateItem();
            deploymentObject.Purpose = int.Parse(RadComboBoxPurpose.SelectedValue);
            deploymentObject.AssignmentSchedules = selectedAssignmentSchedules;
            deploymentObject.RequiredEventSchedules = selectedEventSchedules;
            deploymentObject.RerunBehavior = int.Parse(RadComboBoxRerun.SelectedValue);
            deploymentObject.AvailableTo = int.Parse(RadComboBoxAvailable.SelectedValue);
            deploymentObject.AllowUserInstallation = CheckBoxAllowIndependentUserRun.Checked;
            deploymentObject.AllowInstallOutsideMW = CheckBoxAllowSoftwareInstall_Package.Checked;
            deploymentObject.AllowRestartOutsideMW = CheckBoxAllowRestart_Package.Checked;
            deploymentObject.SendWOL = CheckBoxWOL.Checked;
            deploymentObject.AllowMeteredInternetClients = CheckBoxAllowMeteredDownload.Checked;
            deploymentObject.AllowBranchCache = CheckBoxAllowBranchCache.Checked;
            deploymentObject.ShowTSProgress = CheckBoxShowTSProgress.Checked;
            deploymentObject.AllowRemoteDP = CheckBoxUseRemoteDP.Checked;
            deploymentObject.AllowBoundaryGroupDP = CheckBoxAllowBoundary.Checked;
            deploymentObject.ExpirationSchedule = (RadDateTimePickerDeploymentExpire.SelectedDate.HasValue ? RadDateTimePickerDeploymentExpire.SelectedDate.Value : DateTime.MinValue);
            deploymentObject.ExpirationScheduleEnabled = (RadDateTimePickerDeploymentExpire.SelectedDate.HasValue ? true : false);
            deploymentObject.ExpirationScheduleIsUTC = CheckBoxDeploymentExpireUTC.Checked;
            deploymentObject.PresentAfterSchedule = (RadDateTimePickerDeploymentAvailable.SelectedDate.HasValue ? RadDateTimePickerDeploymentAvailable.SelectedDate.Value : DateTime.MinValue);
            deploymentObject.PresentAfterScheduleEnabled = (RadDateTimePickerDeploymentAvailable.SelectedDate.HasValue ? true : false);
            deploymentObject.PresentAfterScheduleIsUTC = CheckBoxDeploymentAvailableUTC.Checked;

            return deploymentObject;
        }

        /// <summary>
        /// Application counterpart. It does not call GetSelectedAssignmentSchedules and sets no
        /// assignment schedules. Its deadline and availability dates come from the application
        /// pickers, while ExpirationScheduleIsUTC comes from the shared deployment expiry checkbox.
        /// </summary>
        private ApplicationDeploymentTemplateItem CreateApplicationDeploymentObject()
        {
            var deploymentObject = new ApplicationDeploymentTemplateItem();
            deploymentObject.Action = int.Parse(RadComboBoxAction.SelectedValue);
            deploymentObject.Purpose = int.Parse(RadComboBoxPurpose.SelectedValue);
            deploymentObject.RequireAdminApproval = CheckBoxAdminApproval.Checked;
            // True only when the radio item with value "1" is selected, matching how the template
            // loader sets it.
            deploymentObject.AsapDeployment = RadioButtonListScheduleType.Items.FindByValue("1").Selected;
            deploymentObject.UserNotification = int.Parse(RadComboBoxUserNotifications.SelectedValue);
            deploymentObject.AllowInstallOutsideMW = CheckBoxAllowSoftwareInstall_Application.Checked;
            deploymentObject.AllowRestartOutsideMW = CheckBoxAllowRestart_Application.Checked;
            deploymentObject.SendWOL = CheckBoxWOL.Checked;
            deploymentObject.AllowMeteredInternetClients = CheckBoxAllowMeteredDownload.Checked;
            deploymentObject.Predeploy = CheckBoxPredeploy.Checked;
            deploymentObject.ExpirationSchedule = (RadDateTimePickerApplicationDeadline.SelectedDate.HasValue ? RadDateTimePickerApplicationDeadline.SelectedDate.Value : DateTime.MinValue);
            deploymentObject.ExpirationScheduleEnabled = (RadDateTimePickerApplicationDeadline.SelectedDate.HasValue ? true : false);
            deploymentObject.ExpirationScheduleIsUTC = CheckBoxDeploymentExpireUTC.Checked;
            deploymentObject.PresentAfterSchedule = (RadDateTimePickerApplicationAvailable.SelectedDate.HasValue ? RadDateTimePickerApplicationAvailable.SelectedDate.Value : DateTime.MinValue);
            deploymentObject.PresentAfterScheduleEnabled = (RadDateTimePickerApplicationAvailable.SelectedDate.HasValue ? true : false);
            deploymentObject.PresentAfterScheduleIsUTC = CheckBoxApplicationAvailableUTC.Checked;
            deploymentObject.AlertFailedThresholdEnabled = CheckBoxDeploymentAlertThresholdIsHigher.Checked;
            // An empty box gives 0. Otherwise the double is truncated to an int, so 12.7 becomes
            // 12. The success percent below works the same way.
            deploymentObject.AlertFailedThresholdPercent = RadNumericTextBoxDeploymentAlertPercentFailed.Value.HasValue ? (int)RadNumericTextBoxDeploymentAlertPercentFailed.Value.Value : 0;
            deploymentObject.AlertLowSuccessThresholdEnabled = CheckBoxDeploymentAlertThresholdIsLower.Checked;
            deploymentObject.AlertLowSuccessThresholdPercent = RadNumericTextBoxDeploymentAlertPercentSuccess.Value.HasValue ? (int)RadNumericTextBoxDeploymentAlertPercentSuccess.Value.Value : 0;
            // An empty alert date becomes DateTime.MinValue. The template loader skips that value
            // when copying back into the picker.
            deploymentObject.AlertLowSuccessThresholdDate = RadDateTimePickerDeploymentAlertAfter.SelectedDate.HasValue ? RadDateTimePickerDeploymentAlertAfter.SelectedDate.Value : DateTime.MinValue;
            deploymentObject.EnableOpsMgrMaintMode = CheckBoxDeploymentOpsMgrMaintenanceMode.Checked;
            deploymentObject.OpsMgrAlertOnFailure = CheckBoxDeploymentOpgMgrAlertOnFailure.Checked;

            return deploymentObject;
        }

        /// <summary>
        /// Writes every package variable gathered in the variables window to its computer. The list
        /// is read from the session under the user name plus "_computerPackagesMetadata", then
        /// walked per computer and per package. The first variable that fails to save ends the run
        /// with false. Any exception returns false, including a missing session list, which makes
        /// the foreach throw.
        /// </summary>
        private bool SaveAllMetadata()
        {
            try
            {
                var computerPackageMedatadataList = (List<ComputerPackageMetadata>)HttpContext.Current.Session[Page.User.Identity.Name + "_computerPackagesMetadata"];

                foreach (var metadataObject in computerPackageMedatadataList)
                {
                    foreach (var pkgData in metadataObject.packageList)
                    {
                        List<ListEntry> mdEntryList = ComputerPackageMetadata.GetMedatadaList(computerPackageMedatadataList, metadataObject.computerId, pkgData.PackageId);
                        foreach (var mdEntryItem in mdEntryList)
                        {
                            // A variable that fails is logged by SaveMetadataToComputer and ends
                            // the save with false.
                            if (!SaveMetadataToComputer(mdEntryItem, metadataObject.computerId, metadataObject.siteCode, metadataObject.siteServer))
                                return false;
                        }
                    }

                }

                // Reached only when every entry of every package on every computer was written.
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Writes one variable to one computer through ComputerVariable.AddVariable, using the site
        /// code and server stored with that computer. Exceptions are logged with their message and
        /// turned into false, so SaveAllMetadata sees a result instead of an exception. Variables
        /// written before a failure are not undone here.
        /// </summary>
        private bool SaveMetadataToComputer(ListEntry metadataEntry, int computerId, string siteCode, string siteServer)
        {
            try
            {
                var computerVariable = new ComputerVariable();
                computerVariable.AddVariable(computerId, siteCode, siteServer, metadataEntry.Variable, metadataEntry.Value);
                return true;
            }
            catch (Exception ex)
            {
                Core.Logging.AddNew( LogType.System, "Error in DeployWizard.SaveMetadataToComputer Error: " + ex.Message );
                return false;
            }
        }

        #region FILTERING
        /// <summary>
        /// Applies a saved query as a resource filter. It first drops the user's cached computer,
        /// user and resource lists and clears the deployment scope and resource list. Then it
        /// branches on the query's class name, compared case-insensitively, to set filterType and
        /// cache the allowed matches. The "clear" entry only removes cache entries.
        /// </summary>
        protected void RadDropDownTreeQueries_EntryAdded(object sender, DropDownTreeEntryEventArgs e)
        {
            Caching.RemoveCustom("allowedComputers", Page.User.Identity.Name);
            Caching.RemoveCustom("allowedUsers", Page.User.Identity.Name);
            Caching.RemoveCustom("allDistributionResources", Page.User.Identity.Name);

            // clear Collection and Group DDT
            ClearDeploymentScope();
            ws.ClearResourceList();

            // Query.GetQueryType is called again for each branch tested, always with the same
            // entry value.
            if (Query.GetQueryType(e.Entry.Value).Equals("sms_r_system", StringComparison.OrdinalIgnoreCase)) {
                filterType = "Computer";
                var wqlQueryExpression = Query.GetQueryStatement(e.Entry.Value);

                // only the computer we have access to
                IList<ComputerItem> computerResult = GetComputerQueryResult(wqlQueryExpression);

                // The computer result is cached per user under "allowedComputers". The combined
                // resource list is removed again so it has to be rebuilt from the filtered data.
                Caching.AddCustom("allowedComputers", Page.User.Identity.Name, computerResult);
                Caching.RemoveCustom("allDistributionResources", Page.User.Identity.Name);
            } else if ( Query.GetQueryType( e.Entry.Value ).Equals( "sms_r_user", StringComparison.OrdinalIgnoreCase ) ) {
                filterType = "User";
                var wqlQueryExpression = Query.GetQueryStatement( e.Entry.Value );

                // only the users we have access to
                IList<UserItem> userResult = GetUserQueryResult( wqlQueryExpression );

                Caching.AddCustom( "allowedUsers", Page.User.Identity.Name, userResult );
                Caching.RemoveCustom( "allDistributionResources", Page.User.Identity.Name );
            } else if ( Query.GetQueryType( e.Entry.Value ).Equals( "sms_r_usergroup", StringComparison.OrdinalIgnoreCase ) ) {
                filterType = "ADGroups";
                var wqlQueryExpression = Query.GetQueryStatement( e.Entry.Value );

                //  the AD groups we have access to
                IList<string> userGroupResult = GetUserGroupQueryResult( wqlQueryExpression );

                Caching.AddCustom( "allowedADGroups", Page.User.Identity.Name, userGroupResult );
                Caching.RemoveCustom( "allDistributionResources", Page.User.Identity.Name );
            } else if (e.Entry.Value == "clear") {
                Caching.RemoveCustom("allowedComputers", Page.User.Identity.Name);
                Caching.RemoveCustom("allowedUsers", Page.User.Identity.Name);
                Caching.RemoveCustom("allDistributionResources", Page.User.Identity.Name);
            }

            // if the selected entry is not "Clear filter", reset the deployment scope selection
            if (e.Entry.Value != "clear")
            {
                // Any real query resets the scope combo to its first entry. Choosing "clear" keeps
                // the current scope.
                RadComboBoxDeploymentScopes.SelectedIndex = 0;
            }

            // clear Collection and Group DDT
            this.RadDropDownTreeGroup.Entries.Clear();
            // Dropping the old data source before Rebind makes the grid request its data again
            // rather than reuse the previous result.
            RadGridResource.DataSource = null;

            CheckData();
            RadGridResource.Rebind();
        }

        /// <summary>
        /// Runs the WQL statement on the configured ConfigMgr server to get resource ids, then
        /// keeps only computers from the portal's allowed list. A computer is kept when its
        /// ResourceID string equals an id. For example, ids [5, 9] with an allowed list holding
        /// ResourceID "9" yield one computer. A null id list returns an empty list.
        /// </summary>
        private List<ComputerItem> GetComputerQueryResult(string wqlQueryExpression)
        {
            var computerResult = new List<ComputerItem>();
            try
            {
                var computer = new Core.Computer(Core.Settings.ConfigMgr_Server);

                var allowedComputers = GlobalSettings.PortalComputerList();
                
                IList<int> resourceIDList = computer.WMIGetAllComputersFromQuery(wqlQueryExpression);

                if (resourceIDList != null)
                {
                    foreach (var resourceID in resourceIDList)
                    {
                        // The match is a string comparison, so an allowed entry whose id is
                        // formatted differently, such as with leading zeros, is not found.
                        // Duplicate allowed entries with the same id are each added.
                        var matchingComputers = allowedComputers.Where(cmp => cmp.ResourceID == resourceID.ToString());

                        if (matchingComputers != null)
                        {
                            foreach (var comp in matchingComputers)
                            {
                                computerResult.Add(comp);
                            }
                        }
                    }
                }
                else
                {
                    return new List<ComputerItem>();
                }

            }
            catch (Exception ex)
            {
                // The exception is rethrown as a plain Exception carrying only the message, so the
                // original type and stack trace do not reach the caller.
                throw new Exception(ex.Message);
            }

            return computerResult;
        }
        #endregion
    }
}
