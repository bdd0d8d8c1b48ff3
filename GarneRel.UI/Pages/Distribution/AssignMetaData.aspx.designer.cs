namespace GarneRel.UI.Pages.Distribution
{
    public partial class AssignMetaData
    {
        protected global::System.Web.UI.WebControls.CheckBox CheckBox1;
        protected global::GarneRel.UI.Controls.MetaDataView MetaDataView1;
        protected global::Telerik.Web.UI.RadTreeView RadTreeViewMenu;
    }
}
