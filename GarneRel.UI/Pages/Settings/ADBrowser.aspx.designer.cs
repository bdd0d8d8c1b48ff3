namespace GarneRel.UI.Pages.Settings
{
    public partial class ADBrowser
    {
        protected global::Telerik.Web.UI.RadProgressManager RadProgressManager1;

        protected global::Telerik.Web.UI.RadAjaxLoadingPanel LoadingPanel1;

        protected global::System.Web.UI.WebControls.HiddenField HiddenField1;

        protected global::Telerik.Web.UI.RadScriptBlock ScriptBlock;

        protected global::Telerik.Web.UI.RadComboBox RadComboDomains;

        protected global::System.Web.UI.WebControls.Label LabelAD;

        protected global::Telerik.Web.UI.RadTreeView RadTreeViewAD;

        protected global::System.Web.UI.WebControls.Label LabelldapPath;

        protected global::Telerik.Web.UI.RadButton ButtonSubmit;

        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
    }
}
