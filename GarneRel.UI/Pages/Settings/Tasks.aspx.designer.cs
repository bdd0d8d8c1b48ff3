namespace GarneRel.UI.Pages.Settings
{
    public partial class Tasks
    {
        protected global::System.Web.UI.WebControls.Label ComboLabel;

        protected global::Telerik.Web.UI.RadComboBox ComboBox_TaskType;

        protected global::System.Web.UI.WebControls.Label label_TaskInfoPCs;

        protected global::Telerik.Web.UI.RadNumericTextBox textBox_RadNumericPCs;

        protected global::Telerik.Web.UI.RadComboBox ComboBox_TimeValuesPCs;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trMergeSMBIOS;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxMergeSMBIOS;

        protected global::System.Web.UI.HtmlControls.HtmlTableRow trClearMAC;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxClearMAC;

        protected global::Telerik.Web.UI.RadButton button_SaveChanges;
    }
}
