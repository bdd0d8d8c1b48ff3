namespace GarneRel.UI.Dialogs
{
    public partial class PermissionView
    {
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
    }
}
