namespace GarneRel.UI.Pages.Settings
{
    public partial class DistributionScope_AddEdit
    {
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxName;
        protected global::System.Web.UI.WebControls.Label LabelTypeDesc;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxType;
        protected global::Telerik.Web.UI.RadProgressManager RadProgressManager1;
        protected global::Telerik.Web.UI.RadProgressArea RadProgressArea1;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowCollection;
        protected global::System.Web.UI.WebControls.Label LabelCollDesc;
        protected global::System.Web.UI.WebControls.Label LabelCollectionName;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldCollectionName;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldCollectionID;
        protected global::Telerik.Web.UI.RadButton RadButtonBrowseCollections;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowCollectionSpace;
        protected global::System.Web.UI.WebControls.Label LabelCollectionID;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowFilterDesc;
        protected global::System.Web.UI.WebControls.Label LabelFilterDesc;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowFilter;
        protected global::Telerik.Web.UI.RadFilter RadFilter_v2;
        protected global::Telerik.Web.UI.RadFilter RadFilter_v3;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow rowPreviewButton;
        protected global::System.Web.UI.HtmlControls.HtmlTableCell tdPreviewButton;
        protected global::Telerik.Web.UI.RadButton RadButtonPreview;
        protected global::Telerik.Web.UI.RadGrid RadGridComputers_v2;
        protected global::Telerik.Web.UI.RadToolBar RadToolBarComputers_v3;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelComputers_v3;
        protected global::Telerik.Web.UI.RadGrid RadGridComputers_v3;
        protected global::Telerik.Web.UI.RadButton RadButtonSave;
        protected global::Telerik.Web.UI.RadButton RadButtonClose;
    }
}
