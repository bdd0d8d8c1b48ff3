namespace GarneRel.UI.Pages.Settings
{
    public partial class OSD
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlockRootFolders;

        protected global::System.Web.UI.WebControls.HiddenField HiddenFielOSRootFolderID;

        protected global::Telerik.Web.UI.RadPanelBar RadPanelBarOSD;

        protected global::Telerik.Web.UI.RadButton ButtonSave;
    }
}
