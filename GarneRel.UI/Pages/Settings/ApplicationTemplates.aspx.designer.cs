namespace GarneRel.UI.Pages.Settings
{
    public partial class ApplicationTemplates
    {
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
    }
}
