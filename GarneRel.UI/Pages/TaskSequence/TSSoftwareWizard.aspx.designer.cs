namespace GarneRel.UI.Pages.TaskSequence
{
	public partial class TSSoftwareWizard
	{
		protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaLoadingPanelTSWizard;
		protected global::Telerik.Web.UI.RadWizard RadWizardTSWizard;
		protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelBootImage;
		protected global::System.Web.UI.WebControls.Label LabelTSName;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxTSName;
		protected global::System.Web.UI.WebControls.Label LabelTSDescription;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxDescription;
		protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelSoftware;
		protected global::System.Web.UI.WebControls.Label LabelSoftwareDesc;
		protected global::System.Web.UI.WebControls.Label LabelSelDesc;
		protected global::Telerik.Web.UI.RadGrid RadGridSoftware;
		protected global::Telerik.Web.UI.RadGrid RadGridSelected;
		protected global::Telerik.Web.UI.RadButton BtnMoveUp;
		protected global::Telerik.Web.UI.RadButton BtnDown;
	}
}
