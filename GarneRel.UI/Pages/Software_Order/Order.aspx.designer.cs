namespace GarneRel.UI.Pages.Software_Order
{
    public partial class List
    {
        protected global::Telerik.Web.UI.RadToolBar RadToolBar1;
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
    }
}
