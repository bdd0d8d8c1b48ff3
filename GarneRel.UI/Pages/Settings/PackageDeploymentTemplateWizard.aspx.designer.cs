namespace GarneRel.UI.Pages.Settings
{
    public partial class PackageDeploymentTemplateWizard
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaLoadingPanelAppDeploymentWizard;
        protected global::Telerik.Web.UI.RadWizard RadWizardAppDeploymentWizard;
        protected global::System.Web.UI.WebControls.Panel PanelGeneral;
        protected global::System.Web.UI.WebControls.Label LabelProfileNameDesc;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxName;
        protected global::System.Web.UI.WebControls.Label LabelProfileDesc;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDesc;
        protected global::System.Web.UI.WebControls.Panel PanelDeployment;
        protected global::Telerik.Web.UI.RadTabStrip RadTabStripDeployments;
        protected global::Telerik.Web.UI.RadMultiPage RadMultiPageDeployment;
        protected global::Telerik.Web.UI.RadPageView RadPageViewDeploymentSettings;
        protected global::System.Web.UI.WebControls.Label LabelDeploymentSettingsDesc;
        protected global::System.Web.UI.WebControls.Label LabelDeploymentAction;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxAction;
        protected global::System.Web.UI.WebControls.Label LabelDeploymentPurpose;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxPurpose;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPredeploy;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxWOL;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllowMeteredDownload;
        protected global::Telerik.Web.UI.RadPageView RadPageViewDeploymentScheduling;
        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelScheduling;
        protected global::System.Web.UI.WebControls.Label LabelDeploymentSchedule;
        protected global::System.Web.UI.WebControls.Label LabelAssignmentSchedule;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxAssignmentSchedule;
        protected global::Telerik.Web.UI.RadButton RadButtonAddAssignmentSchedule;
        protected global::Telerik.Web.UI.RadListBox RadListBoxAssigmentSchedules;
        protected global::System.Web.UI.WebControls.Label LabelRerun;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxRerun;
        protected global::Telerik.Web.UI.RadPageView RadPageViewUserExperience;
        protected global::System.Web.UI.WebControls.Label LabelDeploymentNotificationDesc;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllowIndependentUserRun;
        protected global::System.Web.UI.WebControls.Label LabelAllowOutsideServiceWindows;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllowSoftwareInstall;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllowRestart;
        protected global::Telerik.Web.UI.RadPageView RadPageViewDeploymentDP;
        protected global::System.Web.UI.WebControls.Label LabeldeploymentOnLAN;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxDPOptionFast;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxDPOptionSlow;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllowBracnhCache;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxAllowFallback;
    }
}
