namespace GarneRel.UI.Pages.TaskSequence
{
    public partial class TaskSequence
    {
        protected global::Telerik.Web.UI.RadScriptBlock ScriptBlock;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedRowIndex;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedPackageID;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldClassID;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldCurrentUser;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldIsSystemAdmin;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldHasClassViewPermissions;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldHasClassCreatePermissions;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldHasClassModifyPermissions;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldHasClassDeletePermissions;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldHasClassManagePermissions;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedPackageIDs;
        protected global::Telerik.Web.UI.RadToolBar RadToolBarTaskSequences;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelTS;
        protected global::Telerik.Web.UI.RadFilter RadFilterView;
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
        protected global::Telerik.Web.UI.RadContextMenu RadMenuTS;
    }
}
