namespace GarneRel.UI.Pages.TaskSequence
{
	public partial class TaskSequence_AddEdit
	{
		protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlockTS;
		protected global::Telerik.Web.UI.RadSplitter RadSplitterTSEdit;
		protected global::Telerik.Web.UI.RadPane RadPaneTSTree;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxTSStepSearch;
		protected global::Telerik.Web.UI.RadButton RadButtonClearSearch;
		protected global::Telerik.Web.UI.RadTreeView RadTreeViewTSSteps;
		protected global::Telerik.Web.UI.RadSplitBar RadSplitBarTSEdit;
		protected global::Telerik.Web.UI.RadPane RadPaneTSConent;
		protected global::System.Web.UI.WebControls.Label LabelStepTypeDesc;
		protected global::System.Web.UI.WebControls.Label LabelStepType;
		protected global::System.Web.UI.WebControls.Label LabelStepNameDesc;
		protected global::System.Web.UI.WebControls.Label LabelStepName;
		protected global::System.Web.UI.WebControls.Label LabelStepDescription;
		protected global::System.Web.UI.WebControls.Label LabelStepDesc;
		protected global::Telerik.Web.UI.RadButton RadBtnSave;
		protected global::Telerik.Web.UI.RadButton RadButtonCancel;
	}
}
