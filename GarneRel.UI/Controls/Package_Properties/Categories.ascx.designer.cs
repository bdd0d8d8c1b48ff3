namespace GarneRel.UI.Controls.Package_Properties
{
    public partial class Categories
    {
        protected global::System.Web.UI.WebControls.Label LabelPackageCatDesc;
        protected global::Telerik.Web.UI.RadListBox RadListBoxSourceCategories;
        protected global::Telerik.Web.UI.RadListBox RadListBoxDestinationCategories;
    }
}
