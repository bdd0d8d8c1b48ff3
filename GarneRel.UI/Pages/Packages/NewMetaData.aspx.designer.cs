namespace GarneRel.UI.Pages.Packages
{
    public partial class NewMetaData
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
        protected global::System.Web.UI.WebControls.Label PackageLabel;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxPackage;
        protected global::System.Web.UI.WebControls.Label variableLabel;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxVariable;
        protected global::System.Web.UI.WebControls.Label variableTypeLabel;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxVariableType;
        protected global::System.Web.UI.WebControls.Label defaultValueLabel;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDefaultValue;
        protected global::System.Web.UI.WebControls.Label ExpressionLabel;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxExpr;
        protected global::System.Web.UI.WebControls.Label requiredLabel;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxRequired;
        protected global::System.Web.UI.WebControls.Label minlengthTypeLabel;
        protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxMinLenth;
        protected global::System.Web.UI.WebControls.Label maxlengthTypeLabel;
        protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxMaxLenght;
        protected global::System.Web.UI.WebControls.Label DescriptionLabel;
        protected global::Telerik.Web.UI.RadEditor RadEditDescription;
        protected global::Telerik.Web.UI.RadButton RadButtonCreate;
        protected global::Telerik.Web.UI.RadButton RadbuttonCreateWithMetadata;
    }
}
