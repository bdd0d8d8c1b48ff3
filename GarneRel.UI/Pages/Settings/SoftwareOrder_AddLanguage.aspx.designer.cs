namespace GarneRel.UI.Pages.Settings
{
    public partial class SoftwareOrder_AddLanguage
    {
        protected global::System.Web.UI.WebControls.Label LabelDesc;
        protected global::System.Web.UI.WebControls.Label LabelLanguage;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxLanguages;
        protected global::Telerik.Web.UI.RadButton ButtonSubmit;
        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
    }
}
