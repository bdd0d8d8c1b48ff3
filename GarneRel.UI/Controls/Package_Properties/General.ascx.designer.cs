namespace GarneRel.UI.Controls.Package_Properties
{
    public partial class General
    {
        protected global::System.Web.UI.WebControls.Label LabelName;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxName;
        protected global::System.Web.UI.WebControls.Label LabelTypeDesc;
        protected global::System.Web.UI.WebControls.Label LabelType;
        protected global::System.Web.UI.WebControls.Label LabelOwner;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxOwner;
        protected global::System.Web.UI.WebControls.Label LabelDesc;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxPackageDescription;
    }
}
