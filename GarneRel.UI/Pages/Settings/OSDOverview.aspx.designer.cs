namespace GarneRel.UI.Pages.Settings
{
    public partial class OSDOverview
    {
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelOSDOverview;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelOSDOverview;

        protected global::Telerik.Web.UI.RadToolBar RadToolBarOSDSettings;

        protected global::Telerik.Web.UI.RadTabStrip RadTabStripGeneral;

        protected global::Telerik.Web.UI.RadMultiPage RadMultiPageOSD;

        protected global::Telerik.Web.UI.RadPageView RagPageViewGeneral;

        protected global::Telerik.Web.UI.RadPageView RadPageViewOU;

        protected global::Telerik.Web.UI.RadPageView RadPageViewSeries;

        protected global::Telerik.Web.UI.RadPageView RadPageViewTemplates;
    }
}
