namespace GarneRel.UI.Pages.Settings
{
	public partial class Category_AddEdit
	{
		protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;
		protected global::System.Web.UI.WebControls.Label LabelIDDesc;
		protected global::System.Web.UI.WebControls.Label LabelID;
		protected global::System.Web.UI.WebControls.Label LabelParent;
		protected global::Telerik.Web.UI.RadComboBox RadComboBoxParentCategories;
		protected global::System.Web.UI.WebControls.Label LabelName;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxName;
		protected global::System.Web.UI.WebControls.Label LabelDefaultOnPub;
		protected global::System.Web.UI.WebControls.CheckBox CheckBoxImportDefault;
		protected global::Telerik.Web.UI.RadButton ButtonSubmit;
		protected global::Telerik.Web.UI.RadButton RadButtonCancel;
	}
}
