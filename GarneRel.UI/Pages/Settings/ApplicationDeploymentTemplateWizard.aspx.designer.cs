namespace GarneRel.UI.Pages.Settings
{
    public partial class ApplicationDeploymentTemplateWizard
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaLoadingPanelAppDeploymentWizard;
        protected global::Telerik.Web.UI.RadWizard RadWizardAppDeploymentWizard;
        protected global::System.Web.UI.WebControls.Panel PanelGeneral;
        protected global::System.Web.UI.WebControls.Label LabelProfileNameDesc;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxName;
        protected global::System.Web.UI.WebControls.Label LabelProfileDesc;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDesc;
        protected global::System.Web.UI.WebControls.Panel Panel1;
        protected global::Telerik.Web.UI.RadTabStrip RadTabStripDeployments;
        protected global::Telerik.Web.UI.RadMultiPage RadMultiPageDeployment;
        protected global::Telerik.Web.UI.RadPageView RadPageViewDeploymentSettings;
        protected global::System.Web.UI.WebControls.Label LabelDeploymentAction;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxAction;
        protected global::System.Web.UI.WebControls.Label LabelDeploymentPurpose;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxPurpose;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAdminApproval;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPredeploy;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxWOL;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllowMeteredDownload;
        protected global::Telerik.Web.UI.RadPageView RadPageViewDeploymentScheduling;
        protected global::System.Web.UI.WebControls.Label LabelDeploymentSchedule;
        protected global::System.Web.UI.WebControls.Label LabelDeploymentScheduleType;
        protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonListScheduleType;
        protected global::Telerik.Web.UI.RadPageView RadPageViewUserExperience;
        protected global::System.Web.UI.WebControls.Label LAbelUserNotificationDesc;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxUserNotifications;
        protected global::System.Web.UI.WebControls.Label LabelAllowOutsideServiceWindows;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllowSoftwareInstall;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllowRestart;
        protected global::Telerik.Web.UI.RadPageView RadPageViewAlerts;
        protected global::System.Web.UI.WebControls.Label LabelAlertsHead;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxDeploymentAlertThresholdIsLower;
        protected global::System.Web.UI.WebControls.Label LabelPercentSuccessDesc;
        protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxDeploymentAlertPercentSuccess;
        protected global::System.Web.UI.WebControls.Label LabelThresholdAfterTime;
        protected global::Telerik.Web.UI.RadDateTimePicker RadDateTimePickerDeploymentAlertAfter;
        protected global::System.Web.UI.WebControls.Label LabelAlertThresholdFailed;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxDeploymentAlertThresholdIsHigher;
        protected global::System.Web.UI.WebControls.Label LabelAlertPercentFailure;
        protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxDeploymentAlertPercentFailed;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxDeploymentOpsMgrMaintenanceMode;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxDeploymentOpgMgrAlertOnFailure;
    }
}
