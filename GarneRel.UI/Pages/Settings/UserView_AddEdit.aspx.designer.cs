namespace GarneRel.UI.Pages.Settings
{
    public partial class UserView_AddEdit
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock2;
        protected global::Telerik.Web.UI.RadAjaxManagerProxy RadAjaxManagerProxyUserViewAddEdit;
        protected global::Telerik.Web.UI.RadPersistenceManager RadPersistenceManagerUserView;
        protected global::System.Web.UI.WebControls.Label LabelNameDesc;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxName;
        protected global::Telerik.Web.UI.RadFilter RadFilterQueryBuilder;
        protected global::Telerik.Web.UI.RadToolBar RadToolBarUser;
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaxLoadingPanelUsers;
        protected global::Telerik.Web.UI.RadGrid RadGridUsers;
        protected global::Telerik.Web.UI.RadButton RadButtonSave;
        protected global::Telerik.Web.UI.RadButton RadButtonClose;
    }
}
