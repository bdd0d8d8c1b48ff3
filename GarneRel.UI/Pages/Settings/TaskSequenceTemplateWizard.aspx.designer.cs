namespace GarneRel.UI.Pages.Settings
{
    public partial class TaskSequenceTemplateWizard
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;

        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldPageTitle;

        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaLoadingPanelTSWizard;

        protected global::Telerik.Web.UI.RadWizard RadWizardTSWizard;

        protected global::System.Web.UI.WebControls.Panel PanelGeneral;

        protected global::System.Web.UI.WebControls.Label LabelProfileNameDesc;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxName;

        protected global::System.Web.UI.WebControls.Label LabelProfileDesc;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDesc;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelOSImage;

        protected global::System.Web.UI.WebControls.Label LabelOSImage;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxBootImage;

        protected global::System.Web.UI.WebControls.Label LabelImagePackage;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxImagePackages;

        protected global::System.Web.UI.WebControls.Label LabelImage;

        protected global::Telerik.Web.UI.RadToolTipManager RadToolTipManagerImage;

        protected global::Telerik.Web.UI.RadToolTip RadToolTipImage;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxImage;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxFormat;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxUseBitLocker;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelWindows;

        protected global::System.Web.UI.WebControls.Label LabelOrganizationUserName;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxOrganizationUserName;

        protected global::System.Web.UI.WebControls.Label LabelOrganization;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxOrganization;

        protected global::System.Web.UI.WebControls.Label LabelWindowsKey;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxKey;

        protected global::System.Web.UI.WebControls.Label LabelServerLicMode;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxLicMode;

        protected global::System.Web.UI.WebControls.Label LabelMaxServerConn;

        protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxMaxServerConn;

        protected global::System.Web.UI.WebControls.RadioButton RadioButtonRandomizeAdminPassword;

        protected global::System.Web.UI.WebControls.RadioButton RadioButtonEnableAdminAccount;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxLocalAdminPassword;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelNetwork;

        protected global::System.Web.UI.WebControls.RadioButton RadioButtonWorkgroup;

        protected global::System.Web.UI.WebControls.Label LabelJoinWorkgroup;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxWorkgroup;

        protected global::System.Web.UI.WebControls.RadioButton RadioButtonDomain;

        protected global::System.Web.UI.WebControls.Label LabelDomain;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDomain;

        protected global::System.Web.UI.WebControls.Label LabelDomainOU;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDomainOU;

        protected global::System.Web.UI.WebControls.Label LabelDomainAccount;

        protected global::System.Web.UI.WebControls.Label LabelUser;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDomainUserName;

        protected global::System.Web.UI.WebControls.Label LabelUserPassword;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDomainUserPassword;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelClient;

        protected global::System.Web.UI.WebControls.Label LabelDesc;

        protected global::System.Web.UI.WebControls.Label LabelClientPackage;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxClientPackage;

        protected global::System.Web.UI.WebControls.Label LabelClientPackageInstallProp;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxClientPackageInstallProp;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelStateMigration;

        protected global::System.Web.UI.WebControls.Label LabelStateMigrationDesc;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxUseUSMT;

        protected global::System.Web.UI.WebControls.Label LabelUSMTPackage;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxUSMT;

        protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonListSavePoint;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxCaptureLinks;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxCaptureNetwork;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxCaptureWindowsSettings;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelUpdates;

        protected global::System.Web.UI.WebControls.Label LabelUpdatesDesc;

        protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonListUpdates;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxUpdatesUseCache;
    }
}
