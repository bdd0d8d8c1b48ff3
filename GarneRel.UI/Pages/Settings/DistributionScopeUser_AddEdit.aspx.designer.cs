namespace GarneRel.UI.Pages.Settings
{
    public partial class DistributionScopeUser_AddEdit
    {
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelDP;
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
        protected global::Telerik.Web.UI.RadFilter RadFilter1;
        protected global::Telerik.Web.UI.RadToolBar RadToolBarUsers;
        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelDP;
        protected global::Telerik.Web.UI.RadGrid RadGridUsers;
        protected global::Telerik.Web.UI.RadButton RadButtonSave;
        protected global::Telerik.Web.UI.RadButton RadButtonClose;
    }
}
