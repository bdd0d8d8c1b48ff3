namespace GarneRel.UI.Pages.Settings
{
    public partial class SystemClass_AddEdit
    {
        protected global::System.Web.UI.WebControls.Label LabelID;
        protected global::System.Web.UI.WebControls.TextBox TextBoxName;
        protected global::System.Web.UI.WebControls.TextBox TextBoxAlias;
        protected global::System.Web.UI.WebControls.TextBox TextBoxClassPermissions;
        protected global::System.Web.UI.WebControls.ImageButton ImageButtonClassPermissionFlag;
        protected global::System.Web.UI.WebControls.TextBox TextBoxInstancePermissions;
        protected global::System.Web.UI.WebControls.ImageButton ImageButtonInstancePermissionFlag;
        protected global::System.Web.UI.WebControls.TextBox TextBoxPagePermissions;
        protected global::System.Web.UI.WebControls.ImageButton ImageButtonPagePermissionFlag;
        protected global::Telerik.Web.UI.RadButton ButtonSubmit;
        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
    }
}
