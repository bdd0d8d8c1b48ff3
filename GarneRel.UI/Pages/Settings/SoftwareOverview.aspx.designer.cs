namespace GarneRel.UI.Pages.Settings
{
    public partial class SoftwareOverview
    {
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelSoftwareOverview;
        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelSoftwareOverview;
        protected global::Telerik.Web.UI.RadToolBar RadToolBarSoftwareSettings;
        protected global::Telerik.Web.UI.RadTabStrip RadTabStripGeneral;
        protected global::Telerik.Web.UI.RadMultiPage RadMultiPageSoftware;
        protected global::Telerik.Web.UI.RadPageView RagPageViewSource;
        protected global::Telerik.Web.UI.RadPageView RadPageViewReplicate;
        protected global::Telerik.Web.UI.RadPageView RadPageViewLanguages;
        protected global::Telerik.Web.UI.RadPageView RadPageViewSWOrder;
        protected global::Telerik.Web.UI.RadPageView RadPageViewSWOrderLinking;
        protected global::Telerik.Web.UI.RadPageView RadPageViewSWOrderLocalization;
    }
}
