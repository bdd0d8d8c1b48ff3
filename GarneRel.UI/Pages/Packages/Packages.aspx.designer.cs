namespace GarneRel.UI.Pages.Packages
{
    public partial class Packages
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelPackages;
        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelPackages;
        protected global::Telerik.Web.UI.RadTabStrip RadTabStripGeneral;
        protected global::Telerik.Web.UI.RadMultiPage RadMultiPagePackages;
        protected global::Telerik.Web.UI.RadPageView RagPageViewPackage;
        protected global::Telerik.Web.UI.RadPageView RadPageViewProgram;
    }
}
