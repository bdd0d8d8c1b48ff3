namespace GarneRel.UI.Dialogs
{
    public partial class PermissionFlag
    {
        protected global::System.Web.UI.WebControls.Label LabelPermissionFlag;

        protected global::System.Web.UI.WebControls.TextBox TextBoxPermissionFlag;

        protected global::Telerik.Web.UI.RadButton ButtonSubmit;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;

        protected global::System.Web.UI.WebControls.CheckBoxList CheckBoxListFlags;
    }
}
