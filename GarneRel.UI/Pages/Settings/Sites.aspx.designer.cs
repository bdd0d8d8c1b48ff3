namespace GarneRel.UI.Pages.Settings
{
    public partial class Sites
    {
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
        protected global::Telerik.Web.UI.RadButton ButtonSave;
    }
}
