namespace GarneRel.UI.Pages.Packages
{
    public partial class Properties
    {
        protected global::Telerik.Web.UI.RadTabStrip RadTabStripProperties;
        protected global::Telerik.Web.UI.RadMultiPage RadMultiPageSupport;
        protected global::Telerik.Web.UI.RadButton RadButtonClose;
        protected global::Telerik.Web.UI.RadButton RadButtonSave;
    }
}
