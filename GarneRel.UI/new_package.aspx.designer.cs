namespace
    GarneRel.UI.Pages.Packages
{
    public partial class NewPackage
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;
        protected global::System.Web.UI.WebControls.Label packageShareLabel;
        protected global::Telerik.Web.UI.RadComboBox DropDownListPackageShares;
        protected global::System.Web.UI.WebControls.Label vendorLabel;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxVendors;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegExValidatorVendor;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorVendor;
        protected global::System.Web.UI.WebControls.Label nameLabel;
        protected global::System.Web.UI.WebControls.TextBox TextBoxApplicationName;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegExValidatorName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorName;
        protected global::System.Web.UI.WebControls.Label versionLabel;
        protected global::System.Web.UI.WebControls.TextBox TextBoxPackageVersion;
        protected global::System.Web.UI.WebControls.RegularExpressionValidator RegExValidatorVersion;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorVersion;
        protected global::System.Web.UI.WebControls.Label languageLabel;
        protected global::Telerik.Web.UI.RadComboBox RadDropDownListLanguageAndCountry;
        protected global::System.Web.UI.WebControls.Label Labelprograms;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxPrograms;
        protected global::Telerik.Web.UI.RadButton RadButtonAddProgram;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxKeepOpen;
        protected global::Telerik.Web.UI.RadButton RadButtonCreate;
        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
    }
}
