namespace GarneRel.UI.Pages.Settings
{
    public partial class Platforms
    {
        protected global::Telerik.Web.UI.RadGrid RadDataGrid;
    }
}
