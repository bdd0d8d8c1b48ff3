/*
 * Sets up the server side of a deployment wizard dialog. During page init it reads the user's
 * per-group deployment limits into session state. It then uses the "wizardtype" query string to
 * remove wizard steps and hide deployment tabs, so the quick or standard flow shows only the steps
 * it uses. During page load it looks up three controls nested in the resources toolbar, adds a
 * script service reference when none exists, and runs the permission check; on the first request
 * it also clears cached distribution modes and loads the data. Init runs before load, so the steps
 * removed there are already gone when load and later events run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using CodeEngine.Framework.QueryBuilder.Enums;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;

namespace GarneRel.UI.Pages.Distribution
{
    public partial class DeployWizard : BaseDialog
    {
        #region Fields

        IList<SoftwareItem> allowedSoftware;
        IList<SoftwareItem> categorisedSoftware;
        IList<ComputerItem> allowedComputers;
        IList<UserItem> allowedUsers;
        IList<string> allowedADGroups;
        IList<DistributionResourceItem> allResources; //list of users, computers or device depending on what the end use is allowed to see.
        IList<DistributionResourceItem> limitingCollectionResources; //As above but for limiting collections

        //Fields for UI
        RadDropDownTree RadDropDownTreeGroup;
        /// <summary>
        /// Together with RadDropDownTreeGroup above, this field and RadComboBoxDeploymentScopes
        /// live inside RadToolBarResources items rather than directly on the page. RevokeControls
        /// assigns them, and Page_Load treats a null RadDropDownTreeGroup as the sign that this
        /// lookup has not yet run for the current page instance.
        /// </summary>
        RadDropDownTree RadDropDownTreeQueries;
        RadComboBox RadComboBoxDeploymentScopes;

        //support fields
        List<DistributionResourceItem> currentFilterResourceList;
        List<SoftwareItem> currentFilterSoftwareList;

        bool allowADGroupDeployment;
        string filterType;
        #endregion

        #region Controls

        /// <summary>
        /// ASP.NET assigns these protected fields to the server controls whose IDs match the field
        /// names when it builds the page.
        /// </summary>
        protected RadScriptBlock RadScriptBlock1;
        protected HiddenField HiddenFieldSelectedSoftwareType;
        protected HiddenField HiddenFieldSelectedResourceType;
        protected HiddenField HiddenFieldCollectionMemberCount;
        protected HiddenField HiddenFieldWizardType;
        protected RadWizard RadWizardDeploy;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelWizardType;
        protected RadAjaxPanel RadAjaxPanelWizardType;
        protected RadioButton RadioButtonQuickDeployment;
        protected Label LabelQuickDeploymentDesc;
        protected RadioButton RadioButtonStandardDeployment;
        protected Label LabelStandardDeploymentDesc;
        protected HiddenField HiddenFieldSoftwareCurrentFilterType;
        protected RadGrid RadGridPackages;
        protected RadGrid RadGridSelectedPackages;
        protected Label labelSoftwareCount;
        protected Label labelSelectedSoftwareCount;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelTarget;
        protected RadAjaxPanel RadAjaxPanelTarget;
        protected RadioButtonList RadioButtonListDeploymentMethod;
        protected HtmlTableCell tdRadGridCollections;
        protected RadGrid RadGridCollections;
        protected RadComboBox RadComboBoxCollectionType;
        protected RadTreeView RadTreeViewCollections;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelResources;
        protected RadAjaxPanel RadAjaxPanelResources;
        protected RadToolBar RadToolBarResources;
        protected RadGrid RadGridResource;
        protected RadGrid RadGridSelectedResources;
        protected Label labelResourceCount;
        protected Label labelSelectedResourceCount;
        protected RadAjaxLoadingPanel RadAjaxLoadingPanelDeployment;
        protected RadAjaxPanel RadAjaxPanelDeployment;
        protected Label LabelDeployments;
        protected RadComboBox RadComboBoxDeploymentTemplates;
        protected CheckBox RadCheckBoxRefreshPolicy;
        protected RadTabStrip RadTabStripDeployments;
        protected RadMultiPage RadMultiPageDeployment;
        protected RadPageView RadPageViewDeploymentSettings;
        protected Label LabelDeploymentAction;
        protected RadComboBox RadComboBoxAction;
        protected Label LabelDeploymentPurpose;
        protected RadComboBox RadComboBoxPurpose;
        protected HtmlTableRow trAdminApproval;
        protected CheckBox CheckBoxAdminApproval;
        protected CheckBox CheckBoxPredeploy;
        protected CheckBox CheckBoxWOL;
        protected CheckBox CheckBoxAllowMeteredDownload;
        protected HtmlTableRow trTSAvailability;
        protected Label LabelAvailability;
        protected RadComboBox RadComboBoxAvailable;
        protected RadPageView RadPageViewDeploymentScheduling;
        protected Panel PanelDeploymentSchedulingPackages;
        protected RadDateTimePicker RadDateTimePickerDeploymentAvailable;
        protected CheckBox CheckBoxDeploymentAvailableUTC;
        protected HtmlTableRow trDeploymentExpiration;
        protected RadDateTimePicker RadDateTimePickerDeploymentExpire;
        protected CheckBox CheckBoxDeploymentExpireUTC;
        protected RadToolBar RadToolBarAssignmentSchedule;
        protected RadToolBarDropDown RadToolBarDropDownPicker;
        protected RadListBox RadListBoxAssigmentSchedules;
        protected Label LabelRerunbehavior;
        protected RadComboBox RadComboBoxRerun;
        protected Panel PanelDeploymentSchedulingApplications;
        protected Label LabelDeploymentSchedule;
        protected RadDateTimePicker RadDateTimePickerApplicationAvailable;
        protected CheckBox CheckBoxApplicationAvailableUTC;
        protected HtmlTableRow trAppDepExpire1;
        protected HtmlTableRow trAppDepExpire2;
        protected Label LabelDeploymentScheduleType;
        protected HtmlTableRow trAppDepExpire3;
        protected RadioButtonList RadioButtonListScheduleType;
        protected RadDateTimePicker RadDateTimePickerApplicationDeadline;
        protected CheckBox CheckBoxApplicationDeadlineUTC;
        protected RadPageView RadPageViewUserExperience;
        protected Panel PanelUserExperiencePackages;
        protected Label LabelDeploymentNotificationDesc;
        protected CheckBox CheckBoxAllowIndependentUserRun;
        protected HtmlTableRow trTSProgress;
        protected CheckBox CheckBoxShowTSProgress;
        protected Label LabelAllowOutsideServiceWindows_Package;
        protected CheckBox CheckBoxAllowSoftwareInstall_Package;
        protected CheckBox CheckBoxAllowRestart_Package;
        protected Panel PanelUserExperienceApplications;
        protected Label LAbelUserNotificationDesc;
        protected RadComboBox RadComboBoxUserNotifications;
        protected Label LabelAllowOutsideServiceWindows_Application;
        protected CheckBox CheckBoxAllowSoftwareInstall_Application;
        protected CheckBox CheckBoxAllowRestart_Application;
        protected RadPageView RadPageViewDeploymentDP;
        protected Panel PanelDeploymentPackages;
        protected Label LabeldeploymentOnLAN;
        protected RadComboBox RadComboBoxDPOptionFast;
        protected Label Label2;
        protected RadComboBox RadComboBoxDPOptionSlow;
        protected CheckBox CheckBoxAllowBracnhCache;
        protected CheckBox CheckBoxAllowFallback;
        protected Panel PanelDeploymentTaskSequences;
        protected Label LabeldeploymentOptions;
        protected RadComboBox RadComboBoxTSDeploymentOptions;
        protected CheckBox CheckBoxUseRemoteDP;
        protected CheckBox CheckBoxAllowBoundary;
        protected CheckBox CheckBoxAllowBranchCache;
        protected RadPageView RadPageViewAlerts;
        protected Label LabelAlertsHead;
        protected CheckBox CheckBoxDeploymentAlertThresholdIsLower;
        protected Label LabelPercentSuccessDesc;
        protected RadNumericTextBox RadNumericTextBoxDeploymentAlertPercentSuccess;
        protected Label LabelThresholdAfterTime;
        protected RadDateTimePicker RadDateTimePickerDeploymentAlertAfter;
        protected Label LabelAlertThresholdFailed;
        protected CheckBox CheckBoxDeploymentAlertThresholdIsHigher;
        protected Label LabelAlertPercentFailure;
        protected RadNumericTextBox RadNumericTextBoxDeploymentAlertPercentFailed;
        protected CheckBox CheckBoxDeploymentOpsMgrMaintenanceMode;
        protected CheckBox CheckBoxDeploymentOpgMgrAlertOnFailure;

        #endregion

        /// <summary>
        /// Init runs before view state and postback data are applied. Steps removed here are
        /// therefore gone before the wizard restores its state, and this happens on every request,
        /// postbacks included.
        /// </summary>
        protected void Page_Init(object sender, EventArgs e)
        {
            // Default of -1 is kept for portal super admins, whose limits are never looked
            // up, and for users none of whose groups sets the limit.
            Session["ResourceDeploymentLimitAmount"] = "-1";
            Session["SoftwareDeploymentLimitAmount"] = "-1";

            if (!Security.IsPortalSuperAdmin())
            {
                // Flattens every permission of every security group the user belongs to and keeps
                // the values of entries named ResourceDeploymentLimitAmount. A group holding
                // several such entries adds each of them to the list.
                List<int> resourceLimits = (from userSecurityGroupEntry in GlobalSettings.UserSecurityGroups()
                                            from groupPermissionItem in SecurityGroupPermissions.GetAll(userSecurityGroupEntry.Key)
                                            where groupPermissionItem.Name == "ResourceDeploymentLimitAmount"
                                            select groupPermissionItem.Value).ToList();

                //Software Limits
                List<int> softwareLimits = (from userSecurityGroupEntry in GlobalSettings.UserSecurityGroups()
                                            from groupPermissionItem in SecurityGroupPermissions.GetAll(userSecurityGroupEntry.Key)
                                            where groupPermissionItem.Name == "PackageDeploymentLimitAmount"
                                            select groupPermissionItem.Value).ToList();

                // With several security groups, the smallest value wins, so the strictest group
                // sets the limit. If none of the user's groups has this permission, the default
                // is kept. For example, groups granting 50 and 10 give a limit
                // of 10.
                if (resourceLimits.Count > 0)
                    Session["ResourceDeploymentLimitAmount"] = resourceLimits.Min();
                // The value comes from the "PackageDeploymentLimitAmount" permission but is stored
                // under the "SoftwareDeploymentLimitAmount" session key. Code reading the session
                // must use this key. The default is kept here too when the list is empty.
                if (softwareLimits.Count > 0)
                    Session["SoftwareDeploymentLimitAmount"] = softwareLimits.Min();
            }


            // The comparisons below are exact and case-sensitive. A value such as "Quick" or any
            // unknown word sets all three flags to false, so neither branch further down runs and
            // every wizard step stays.
            if (Request.QueryString["wizardtype"] != null && !String.IsNullOrEmpty(Request.QueryString["wizardtype"]))
            {
                quickDeploy = Request.QueryString["wizardtype"].ToString() == "quick";
                standardDeploy = Request.QueryString["wizardtype"].ToString() == "standard";
                // A value of "both" leaves quickDeploy and standardDeploy false, so no step is
                // removed and the Deployment Method step stays. The welcomeStep flag is set here
                // but not read anywhere in this method.
                welcomeStep = Request.QueryString["wizardtype"].ToString() == "both";
            }
            else
            {
                // A request with no wizardtype at all falls back to the quick flow. This differs
                // from an unrecognised value, which keeps every step.
                quickDeploy = true;
            }

            if (quickDeploy)
            {
                //Remove init wizard steps
                var deploymentStep = -1;
                // Steps are matched by their title text, so renaming a step in the markup stops it
                // from being removed, with no error. The loop records the index and breaks before
                // RemoveAt, because changing the collection while it is being enumerated would
                // break the enumeration.
                foreach (RadWizardStep wizardStep in RadWizardDeploy.WizardSteps)
                {
                    if (wizardStep.Title == "Deployment Method")
                    {
                        deploymentStep = wizardStep.Index;
                        break;
                    }
                }
                if (deploymentStep >= 0)
                    RadWizardDeploy.WizardSteps.RemoveAt(deploymentStep);

                // The search runs again because RemoveAt shifts every later step down by one. For
                // example, if Deployment Method sat at index 1 and Target at index 2, Target is at
                // index 1 after the first removal.
                deploymentStep = -1;
                foreach (RadWizardStep wizardStep in RadWizardDeploy.WizardSteps)
                {
                    if (wizardStep.Title == "Target")
                    {
                        deploymentStep = wizardStep.Index;
                        break;
                    }
                }
                if (deploymentStep >= 0)
                    RadWizardDeploy.WizardSteps.RemoveAt(deploymentStep);

                //Remove unwanted tabs from 'Deployment' wizard step
                foreach (RadWizardStep wizardStep in RadWizardDeploy.WizardSteps)
                {
                    // Only the visibility and selection of controls change inside this loop, so
                    // the collection being enumerated is never altered. If no step has this title,
                    // nothing is hidden and every tab stays visible.
                    if (wizardStep.Title == "Deployment")
                    {
                        RadTab settingsTab = this.RadTabStripDeployments.Tabs.FindTabByValue("settings");
                        if (settingsTab != null) settingsTab.Visible = false;

                        RadTab uxTab = this.RadTabStripDeployments.Tabs.FindTabByValue("ux");
                        if (uxTab != null) uxTab.Visible = false;

                        RadTab dpTab = this.RadTabStripDeployments.Tabs.FindTabByValue("dp");
                        if (dpTab != null) dpTab.Visible = false;

                        RadTab alertsTab = this.RadTabStripDeployments.Tabs.FindTabByValue("alerts");
                        if (alertsTab != null) alertsTab.Visible = false;

                        RadTab schedulingTab = this.RadTabStripDeployments.Tabs.FindTabByValue("scheduling");
                        // The scheduling tab is selected because the settings tab, normally the
                        // first, is now hidden. Its page view is selected alongside it so the tab
                        // strip and the multipage agree.
                        if (schedulingTab != null) schedulingTab.Selected = true;

                        RadPageViewDeploymentScheduling.Selected = true;

                        // Quick deployments also hide the rerun behavior setting and the
                        // expiration row on the scheduling page.
                        this.LabelRerunbehavior.Visible = false;
                        this.RadComboBoxRerun.Visible = false;

                        this.trDeploymentExpiration.Visible = false;

                    }

                }

                // The quick flow starts at the first remaining step, with option index 0 of
                // RadioButtonListDeploymentMethod chosen.
                RadWizardDeploy.ActiveStepIndex = 0;
                RadioButtonListDeploymentMethod.SelectedIndex = 0;
            }
            else if (standardDeploy)
            {
                // The standard flow keeps Target and every deployment tab and drops only
                // Deployment Method. ActiveStepIndex is reset only when that step was found, so if
                // it is absent the active index is left as it was.
                var deploymentStep = -1;
                foreach (RadWizardStep wizardStep in RadWizardDeploy.WizardSteps)
                {
                    if (wizardStep.Title == "Deployment Method")
                    {
                        deploymentStep = wizardStep.Index;
                        break;
                    }
                }
                if (deploymentStep >= 0)
                {
                    RadWizardDeploy.WizardSteps.RemoveAt(deploymentStep);
                    RadWizardDeploy.ActiveStepIndex = 0;
                }
            }


        }


        protected void Page_Load(object sender, EventArgs e)
        {

            // A new page instance is created for each request, so this field starts out null and
            // the toolbar lookup runs on first loads and postbacks alike.
            if (RadDropDownTreeGroup == null)
                this.RevokeControls();

            // The reference is added only when the ScriptManager has no services registered. If
            // any service is already present, even a different one, this page adds nothing.
            if (ScriptManager.GetCurrent(this.Page).Services.Count == 0) //Local ajax handling
            {
                Logging.Trace(LogLevel.Debug, "Load", "Adding webservice reference.");
                // ResolveUrl turns the application-relative "~" path into a URL that the browser
                // can use from this page's location.
                var servicePath = this.ResolveUrl("~/Webservice/DistSelection.asmx");
                ScriptManager.GetCurrent(this.Page).Services.Add(new ServiceReference(servicePath));
            }

            //Check user permissions
            this.CheckData();

            // Only the first request of the dialog clears the cached distribution modes for the
            // current user name and calls LoadData. Postbacks within the same dialog leave that
            // cache in place.
            if (!IsPostBack)
            {
                // Client script can read this header attribute to tell a first load apart from a
                // postback. The else branch sets it to "true" so the value is written on every
                // request.
                Page.Header.Attributes["data-is-postback"] = "false";

                //Clear old cache
                Caching.Remove(Caching.OBJECT_TYPE.DistributionModes, this.Page.User.Identity.Name);

                LoadData();
            }
            else //Set postbacks to true so the other fucntions can handle this correctly
            {
                Page.Header.Attributes["data-is-postback"] = "true";
            }
        }

        /// <summary>
        /// Each lookup finds a toolbar item by its text, then the named control inside it. If an
        /// item's text changes, FindItemByText returns null and the chained FindControl call throws
        /// a NullReferenceException. A found control of a different type makes the cast throw an
        /// InvalidCastException.
        /// </summary>
        private void RevokeControls()
        {
            RadDropDownTreeGroup = (RadDropDownTree)RadToolBarResources.FindItemByText("RadDropDownTreeGroupButton").FindControl("RadDropDownTreeGroup");
            RadDropDownTreeQueries = (RadDropDownTree)RadToolBarResources.FindItemByText("RadDropDownTreeQueriesButton").FindControl("RadDropDownTreeQueries");
            RadComboBoxDeploymentScopes = (RadComboBox)RadToolBarResources.FindItemByText("RadComboBoxDeploymentScopesButton").FindControl("RadComboBoxDeploymentScopes");
        }

        protected RadButton RecurrenceButton;
    }


}
