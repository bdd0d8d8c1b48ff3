namespace GarneRel.UI.Pages.User
{
    public partial class SetUserPassword
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock2;

        protected global::System.Web.UI.WebControls.Label LabelSetPassword;

        protected global::System.Web.UI.WebControls.Label LabelPasswordDesc;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxPassword;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxForceChange;

        protected global::Telerik.Web.UI.RadButton RadButtonSave;

        protected global::Telerik.Web.UI.RadButton RadButtonClose;
    }
}
