namespace GarneRel.UI.Pages.Software_Order
{
    public partial class History
    {
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
    }
}
