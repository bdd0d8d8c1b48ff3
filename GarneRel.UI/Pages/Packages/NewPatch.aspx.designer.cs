namespace GarneRel.UI.Pages.Packages
{
    public partial class NewPatch
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;
        protected global::System.Web.UI.WebControls.Label packageShareLabel;
        protected global::Telerik.Web.UI.RadComboBox RadDropDownListPackageShares;
        protected global::System.Web.UI.WebControls.Label vendorLabel;
        protected global::Telerik.Web.UI.RadComboBox RadDropDownListVendors;
        protected global::System.Web.UI.WebControls.Label nameLabel;
        protected global::Telerik.Web.UI.RadComboBox RadDropDownListPackages;
        protected global::System.Web.UI.WebControls.Label versionLabel;
        protected global::Telerik.Web.UI.RadComboBox RadDropDownListPackageVersions;
        protected global::System.Web.UI.WebControls.Label languageLabel;
        protected global::Telerik.Web.UI.RadComboBox RadDropDownListLanguageAndCountry;
        protected global::System.Web.UI.WebControls.Label platformLabel;
        protected global::Telerik.Web.UI.RadComboBox RadDropDownListPlatform;
        protected global::System.Web.UI.WebControls.Label ReleaseLabel;
        protected global::Telerik.Web.UI.RadComboBox RadDropDownListRelease;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxKeepOpen;
        protected global::Telerik.Web.UI.RadButton RadButtonCreate;
        protected global::Telerik.Web.UI.RadButton RadButtonCancel;
        protected global::Telerik.Web.UI.RadComboBox RadDropDownListPatch;
        protected global::System.Web.UI.WebControls.Label LabelPatch;
    }
}
