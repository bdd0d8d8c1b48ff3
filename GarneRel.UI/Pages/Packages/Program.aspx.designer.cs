namespace GarneRel.UI.Pages.Packages
{
    public partial class Program
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;
        protected global::System.Web.UI.WebControls.Label LabelSelectPackage;
        protected global::Telerik.Web.UI.RadComboBox RadComboBox1;
        protected global::System.Web.UI.WebControls.Label LabelSelectedPackage;
        protected global::System.Web.UI.WebControls.Label LabelPackageName;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.TextBox TextBoxProgramName;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxKeepOpen;
        protected global::Telerik.Web.UI.RadButton RadButtonCreate;
        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
    }
}
