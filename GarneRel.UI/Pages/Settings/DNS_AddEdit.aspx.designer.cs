namespace GarneRel.UI.Pages.Settings
{
    public partial class DNS_AddEdit
    {
        protected global::System.Web.UI.WebControls.Label LabelName;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxServerName;
        protected global::System.Web.UI.WebControls.Label LabelDomain;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDomain;
        protected global::System.Web.UI.WebControls.Label LabelUserGrup;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxAdmin;
        protected global::System.Web.UI.WebControls.Label LabelPassword;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxPassword;
        protected global::Telerik.Web.UI.RadButton ButtonSubmit;
        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldPass;
    }
}
