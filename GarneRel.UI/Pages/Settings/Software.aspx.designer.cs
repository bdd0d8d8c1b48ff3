namespace GarneRel.UI.Pages.Settings
{
    public partial class Software
    {
        protected global::System.Web.UI.WebControls.DropDownList DropDownListPackageSourceFolder;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListPackageSettingsFilename;
        protected global::Telerik.Web.UI.RadButton ButtonSave;
    }
}
