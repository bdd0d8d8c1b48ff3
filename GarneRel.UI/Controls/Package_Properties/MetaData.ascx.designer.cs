namespace GarneRel.UI.Controls.Package_Properties
{
    public partial class MetaData
    {
        protected global::System.Web.UI.HtmlControls.HtmlTable tableMain;
        protected global::System.Web.UI.WebControls.Label LabelName;
        protected global::Telerik.Web.UI.RadGrid RadGridMeta;
        protected global::System.Web.UI.WebControls.Label LabelDesc;
        protected global::Telerik.Web.UI.RadEditor RadEditMetaDescription;
        protected global::System.Web.UI.WebControls.Label LabelExpression;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxRegularExpression;
        protected global::Telerik.Web.UI.RadButton RadButtonAddNew;
    }
}
