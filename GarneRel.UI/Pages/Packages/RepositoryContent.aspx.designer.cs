namespace GarneRel.UI.Pages.Packages
{
    public partial class RepositoryContent
    {
        protected global::Telerik.Web.UI.RadToolBar RadToolBarUpper;

        protected global::System.Web.UI.UpdatePanel UpdatePanelTree;

        protected global::Telerik.Web.UI.RadTreeView RadTreeSources;
    }
}
