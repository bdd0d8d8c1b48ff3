namespace
    GarneRel.UI.Pages.Packages
{
    public partial class Supersedence_AddEdit
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlockSuperSedence;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelSupersedence;
        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelSupersedence;
        protected global::System.Web.UI.WebControls.Label LabelDesc;
        protected global::Telerik.Web.UI.RadAutoCompleteBox RadAutoCompleteBoxSupersede;
        protected global::System.Web.UI.WebControls.Label LabelReplDesc;
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
        protected global::Telerik.Web.UI.RadButton RadButtonOK;
        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
    }
}
