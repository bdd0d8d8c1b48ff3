namespace GarneRel.UI.Pages.Settings
{
    public partial class Folder_AddEdit
    {
        protected global::System.Web.UI.WebControls.TextBox TextBoxLanguage;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxDefaultLanguage;
        protected global::System.Web.UI.WebControls.Button ButtonCancel;
    }
}
