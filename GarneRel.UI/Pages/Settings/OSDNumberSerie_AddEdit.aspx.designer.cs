namespace GarneRel.UI.Pages.Settings
{
    public partial class OSDNumberSerie_AddEdit
    {
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxName;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDescription;
        protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxStart;
        protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxEnd;
    }
}
