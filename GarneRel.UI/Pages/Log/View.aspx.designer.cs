namespace GarneRel.UI.Pages.Log
{
    public partial class View
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlockLogView;
        protected global::Telerik.Web.UI.RadAjaxManagerProxy RadAjaxManagerLogView;
        protected global::Telerik.Web.UI.RadSplitter RadSplitterComputerList;
        protected global::Telerik.Web.UI.RadPane RadPaneComputerListUpper;
        protected global::Telerik.Web.UI.RadToolBar RadToolBar1;
        protected global::Telerik.Web.UI.RadToolBarDropDown RadToolBarDropDownPicker;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelLog;
        protected global::Telerik.Web.UI.RadGrid RadGridLog;
    }
}
