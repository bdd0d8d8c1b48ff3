namespace GarneRel.UI.Pages.Settings
{
    public partial class SoftwareOrder_StringEditor
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlockRootFolders;
        protected global::Telerik.Web.UI.RadToolBar RadToolBarSWOrder;
        protected global::System.Web.UI.WebControls.Label lbl_SWOrderMail;
        protected global::Telerik.Web.UI.RadGrid RadGridSWOrderStrings;
        protected global::System.Web.UI.WebControls.Label lbl_SWOrderPage;
        protected global::Telerik.Web.UI.RadGrid RadGridSWOrderPageStrings;
    }
}
