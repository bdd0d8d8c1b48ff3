namespace GarneRel.UI.Pages.Groups
{
    public partial class DepartmentGroups_AddEdit
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadScriptBlock1;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden nameValue;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxName;
        protected global::System.Web.UI.WebControls.Label LabelTypeDesc;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxType;
        protected global::Telerik.Web.UI.RadProgressManager RadProgressManager1;
        protected global::Telerik.Web.UI.RadProgressArea RadProgressArea1;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowCollectionDesc;
        protected global::System.Web.UI.WebControls.Label LabelCollDesc;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowCollection;
        protected global::Telerik.Web.UI.RadTreeView RadTreeViewCollection;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowCollectionSpace;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowFilterDesc;
        protected global::System.Web.UI.WebControls.Label LabelFilterDesc;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowFilter;
        protected global::Telerik.Web.UI.RadFilter RadFilter1;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowPreviewButton;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdPreviewButton;
        protected global::Telerik.Web.UI.RadButton RadButtonPreview;
        protected global::Telerik.Web.UI.RadGrid RadGridComputers;
        protected global::Telerik.Web.UI.RadButton RadButtonSave;
        protected global::Telerik.Web.UI.RadButton RadButtonClose;
    }
}
