namespace GarneRel.UI.Pages.OSD
{
    public partial class AssignMetaDataRole
    {
        protected global::Telerik.Web.UI.RadProgressManager RadProgressManager1;

        protected global::Telerik.Web.UI.RadAjaxLoadingPanel LoadingPanel1;

        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;

        protected global::System.Web.UI.HtmlControls.HtmlTable otherTable;

        protected global::Telerik.Web.UI.RadSplitter metaSplitter;

        protected global::Telerik.Web.UI.RadPane metaPaneMenu;

        protected global::Telerik.Web.UI.RadTreeView RadTreeViewMenu;

        protected global::Telerik.Web.UI.RadSplitBar metaSplitBarLeft;

        protected global::Telerik.Web.UI.RadPane metaPaneContent;

        protected global::GarneRel.UI.Controls.MetaDataView MetaDataView1;

        protected global::Telerik.Web.UI.RadToolBar RadToolBarResourcesFooter;
    }
}
