namespace GarneRel.UI.Pages.Settings
{
    public partial class Platforms_AddEdit
    {
        protected global::System.Web.UI.WebControls.TextBox TextBoxPlatform;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxDefaultPlatform;
        protected global::System.Web.UI.WebControls.Button ButtonCancel;
    }
}
