namespace GarneRel.UI.Dialogs
{
    public partial class FileExplorer
    {
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldFileName;

        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldFilePath;

        protected global::Telerik.Web.UI.RadFileExplorer RadFileExplorerMain;

        protected global::Telerik.Web.UI.RadButton RadButtonSave;

        protected global::Telerik.Web.UI.RadButton RadButtonClose;
    }
}
