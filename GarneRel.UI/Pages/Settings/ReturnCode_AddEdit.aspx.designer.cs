namespace GarneRel.UI.Pages.Settings
{
    public partial class ReturnCode_AddEdit
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;

        protected global::System.Web.UI.WebControls.Label LabelCode;

        protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxReturnCode;

        protected global::System.Web.UI.WebControls.Label LabelScriptType;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxType;

        protected global::System.Web.UI.WebControls.Label LabelDescription;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDescription;

        protected global::Telerik.Web.UI.RadButton RadButtonOK;

        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
    }
}
