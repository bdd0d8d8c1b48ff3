namespace GarneRel.UI.Pages.Distribution
{
    public partial class Deploy
    {
        protected global::Telerik.Web.UI.RadGrid RadGridDeploymentStatus;
        protected global::Telerik.Web.UI.RadToolBar RadToolBarDeployments;
    }
}
