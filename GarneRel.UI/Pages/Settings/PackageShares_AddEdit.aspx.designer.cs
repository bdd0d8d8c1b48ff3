namespace GarneRel.UI.Pages.Settings
{
    public partial class PackageShares_AddEdit
    {
        protected global::System.Web.UI.WebControls.TextBox TextBoxName;
        protected global::System.Web.UI.WebControls.TextBox TextBoxPath;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxDefaultCreateShare;
    }
}
