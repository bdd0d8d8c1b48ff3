namespace GarneRel.UI.Pages.Groups
{
    public partial class DepartmentGroups
    {
        protected global::Telerik.Web.UI.RadSplitter RadSplitterTreeContent;

        protected global::Telerik.Web.UI.RadPane treePane;

        protected global::Telerik.Web.UI.RadTreeView RadTreeView1;

        protected global::Telerik.Web.UI.RadTreeViewContextMenu MainContextMenu;

        protected global::Telerik.Web.UI.RadTreeViewContextMenu EmptyFolderContextMenu;

        protected global::Telerik.Web.UI.RadSplitBar RadSplitbarTree;

        protected global::Telerik.Web.UI.RadPane detailPane;

        protected global::System.Web.UI.WebControls.Label LabelNameDesc;

        protected global::System.Web.UI.WebControls.Label LabelName;

        protected global::System.Web.UI.WebControls.Label LabelTypeDesc;

        protected global::System.Web.UI.WebControls.Label LabelType;

        protected global::System.Web.UI.WebControls.Label LabelMembersDesc;

        protected global::System.Web.UI.WebControls.ImageButton ImageButtonRefresh;

        protected global::System.Web.UI.WebControls.Label LabelMembersDesc2;

        protected global::Telerik.Web.UI.RadGrid RadGridMembers;
    }
}
