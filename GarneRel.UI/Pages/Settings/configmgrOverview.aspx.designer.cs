namespace GarneRel.UI.Pages.Settings
{
    public partial class configmgrOverview
    {
        protected global::Telerik.Web.UI.RadTabStrip RadTabStripGeneral;
        protected global::Telerik.Web.UI.RadMultiPage RadMultiPageCM;
    }
}
