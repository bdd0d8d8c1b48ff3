namespace GarneRel.UI.Pages.Settings
{
    public partial class ServiceOverview
    {
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelServiceOverview;
        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelServiceOverview;
        protected global::Telerik.Web.UI.RadToolBar RadToolBarServiceSettings;
        protected global::Telerik.Web.UI.RadTabStrip RadTabStripGeneral;
        protected global::Telerik.Web.UI.RadMultiPage RadMultiPageService;
        protected global::Telerik.Web.UI.RadPageView RagPageViewServices;
        protected global::Telerik.Web.UI.RadPageView RadPageViewTasks;
    }
}
