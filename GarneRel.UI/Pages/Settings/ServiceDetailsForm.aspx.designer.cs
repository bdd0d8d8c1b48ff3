namespace GarneRel.UI.Pages.Settings
{
    public partial class ServiceDetailsForm
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label HeadLine;
        protected global::System.Web.UI.ScriptManager ScriptManager2;
        protected global::Telerik.Web.UI.RadFormDecorator RadFormDecorator1;
        protected global::Telerik.Web.UI.RadGrid HostedServicesGrid;
    }
}
