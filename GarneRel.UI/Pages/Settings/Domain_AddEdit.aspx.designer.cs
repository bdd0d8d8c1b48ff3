namespace GarneRel.UI.Pages.Settings
{
    public partial class Domain_AddEdit
    {
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDomainName;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxNetbiosDomainName;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxAdmin;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxPassword;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldPass;
    }
}
