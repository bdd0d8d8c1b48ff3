namespace GarneRel.UI.Pages.Settings
{
    public partial class SecurityOverview
    {
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelSecurityOverview;
        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelSecurityOverview;
        protected global::Telerik.Web.UI.RadToolBar RadToolBarSecuritySettings;
        protected global::Telerik.Web.UI.RadTabStrip RadTabStripGeneral;
        protected global::Telerik.Web.UI.RadMultiPage RadMultiPageSecurity;
        protected global::Telerik.Web.UI.RadPageView RadPageViewScopes;
        protected global::Telerik.Web.UI.RadPageView RadPageViewGroups;
        protected global::Telerik.Web.UI.RadPageView RadPageViewArea;
        protected global::Telerik.Web.UI.RadPageView RadPageViewGlobaladmin;
    }
}
