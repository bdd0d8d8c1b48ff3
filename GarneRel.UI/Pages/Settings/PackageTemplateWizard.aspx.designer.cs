namespace GarneRel.UI.Pages.Settings
{
	public partial class PackageTemplateWizard
	{
		protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;
		protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaLoadingPanelPackageWizard;
		protected global::Telerik.Web.UI.RadWizard RadWizardPubWizard;
		protected global::System.Web.UI.WebControls.Panel PanelGeneral;
		protected global::System.Web.UI.WebControls.Label LabelProfileNameDesc;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxName;
		protected global::System.Web.UI.WebControls.Label LabelProfileDesc;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxDesc;
		protected global::GarneRel.UI.Controls.Wizards.Views.DistributionPointOptions distributionPointOptions;
		protected global::System.Web.UI.WebControls.Panel PanelPrograms;
		protected global::Telerik.Web.UI.RadTabStrip RadTabStripPrograms;
		protected global::Telerik.Web.UI.RadMultiPage RadMultiPagePrograms;
		protected global::Telerik.Web.UI.RadPageView RadPageViewProgramGeneral;
		protected global::System.Web.UI.WebControls.Label LabelProgramDesc;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxUserDescription;
		protected global::System.Web.UI.WebControls.Label LabelCommandLine;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxCommandLine;
		protected global::System.Web.UI.WebControls.Label LabelStartIn;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxStartIn;
		protected global::System.Web.UI.WebControls.Label LabelRun;
		protected global::Telerik.Web.UI.RadComboBox RadComboBoxRun;
		protected global::System.Web.UI.WebControls.Label LabelAfterRun;
		protected global::Telerik.Web.UI.RadComboBox RadComboBoxAfterRun;
		protected global::System.Web.UI.WebControls.Label LabelCategory;
		protected global::Telerik.Web.UI.RadComboBox RadComboBoxCategory;
		protected global::Telerik.Web.UI.RadPageView RadPageViewProgramReq;
		protected global::System.Web.UI.WebControls.Label LabelRequirementUpperDesc;
		protected global::System.Web.UI.WebControls.Label LabelReqDiskSpaceDesc;
		protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxDisSpace;
		protected global::Telerik.Web.UI.RadComboBox RadComboBoxSpaceType;
		protected global::System.Web.UI.WebControls.Label LabelReqMaxRuntimeDesc;
		protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxMaxRuntime;
		protected global::System.Web.UI.WebControls.Label LabelReqMaxRuntimeMin;
		protected global::System.Web.UI.WebControls.Label LabelReqPlatform;
		protected global::Telerik.Web.UI.RadListBox RadListBoxPlatforms;
		protected global::Telerik.Web.UI.RadPageView RadPageViewProgramEnv;
		protected global::System.Web.UI.WebControls.Label LabelRunMode;
		protected global::Telerik.Web.UI.RadComboBox RadComboBoxRunMode;
		protected global::System.Web.UI.WebControls.Label LabelRunModeDesc;
		protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonListRunMode;
		protected global::System.Web.UI.WebControls.Label LabelDriveModeDesc;
		protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonListDriveMode;
		protected global::Telerik.Web.UI.RadComboBox RadComboBoxDriveLetter;
		protected global::Telerik.Web.UI.RadPageView RadPageViewProgramAdvanced;
		protected global::System.Web.UI.WebControls.Label LabelProgramAdvDesc;
		protected global::System.Web.UI.WebControls.CheckBox CheckBoxRunAnotherProgram;
		protected global::System.Web.UI.WebControls.Label LabelRunFirstPackage;
		protected global::Telerik.Web.UI.RadSearchBox RadSearchBoxRunFirstPackage;
		protected global::System.Web.UI.WebControls.Label LabelRunFirstProgram;
		protected global::Telerik.Web.UI.RadComboBox RadComboBoxRunFirstProgram;
		protected global::System.Web.UI.WebControls.CheckBox CheckBoxAlwaysRunFirst;
		protected global::System.Web.UI.WebControls.Label LabelProgramWhenAssignedDesc;
		protected global::Telerik.Web.UI.RadComboBox RadComboBoxProgramWhenAssigned;
		protected global::System.Web.UI.WebControls.CheckBox CheckBoxSuppresNotifications;
		protected global::System.Web.UI.WebControls.CheckBox CheckBoxProgramTS;
		protected global::Telerik.Web.UI.RadPageView RadPageViewOpsMgr;
		protected global::System.Web.UI.WebControls.Label Label1;
		protected global::System.Web.UI.WebControls.CheckBox CheckBoxDisableOpsMgrAlerts;
		protected global::System.Web.UI.WebControls.CheckBox CheckBoxGenerateAlerts;
	}
}
