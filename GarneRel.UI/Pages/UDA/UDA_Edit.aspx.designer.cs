namespace GarneRel.UI.Pages.UDA
{
    public partial class UDA_Edit
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlockUDA;

        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaLoadingPanelUDAEdit;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelUDAEdit;

        protected global::System.Web.UI.WebControls.Label LabelHeaderPrefix;

        protected global::Telerik.Web.UI.RadSearchBox RadSearchBoxResources;

        protected global::Telerik.Web.UI.RadButton RadButtonAdd;

        protected global::Telerik.Web.UI.RadGrid RadGridUDA;

        protected global::Telerik.Web.UI.RadButton RadButtonSave;

        protected global::Telerik.Web.UI.RadButton RadButtonClose;
    }
}
