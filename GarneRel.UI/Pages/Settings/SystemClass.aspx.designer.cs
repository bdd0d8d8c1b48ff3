namespace GarneRel.UI.Pages.Settings
{
    public partial class SystemClass
    {
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
    }
}
