namespace GarneRel.UI.Pages.Settings
{
    public partial class GeneralOverview
    {
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelGeneralOverview;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelGeneralOverview;

        protected global::Telerik.Web.UI.RadToolBar RadToolBarGeneralSettings;

        protected global::Telerik.Web.UI.RadTabStrip RadTabStripGeneral;

        protected global::Telerik.Web.UI.RadMultiPage RadMultiPageGeneral;

        protected global::Telerik.Web.UI.RadPageView RagPageViewGeneral;

        protected global::Telerik.Web.UI.RadPageView RadPageViewDomains;

        protected global::Telerik.Web.UI.RadPageView RadPageViewDNS;

        protected global::Telerik.Web.UI.RadPageView RadPageViewViews;

        protected global::Telerik.Web.UI.RadPageView RadPageViewCache;

        protected global::Telerik.Web.UI.RadPageView RadPageViewRemote;

        protected global::Telerik.Web.UI.RadPageView RadPageViewLicense;
    }
}
