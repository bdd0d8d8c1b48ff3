namespace GarneRel.UI.Pages.Settings
{
    public partial class OperatingSystem_AddEdit
    {
        protected global::System.Web.UI.WebControls.Label LabelID;
        protected global::Telerik.Web.UI.RadTextBox TextBoxName;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxImportDefault;
        protected global::Telerik.Web.UI.RadButton ButtonSubmit;
        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
    }
}
