namespace GarneRel.UI.Pages.Settings
{
    public partial class SystemPage
    {
        protected global::Telerik.Web.UI.RadToolBar RadToolBarUpper;
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
    }
}
