namespace GarneRel.UI.Pages.Packages
{
    public partial class PackageDefinition
    {
        protected global::Telerik.Web.UI.RadPanelBar RadPanelBarDefinition;
    }
}
