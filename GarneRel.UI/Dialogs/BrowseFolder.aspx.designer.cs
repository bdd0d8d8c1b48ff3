namespace GarneRel.UI.Dialogs
{
    public partial class BrowseFolder
    {
        protected global::Telerik.Web.UI.RadProgressManager RadProgressManager1;
        protected global::Telerik.Web.UI.RadProgressArea RadProgressArea1;
        protected global::System.Web.UI.WebControls.Label LabelCollDesc;
        protected global::Telerik.Web.UI.RadTreeView RadTreeViewCollection;
        protected global::Telerik.Web.UI.RadButton RadButtonSave;
        protected global::Telerik.Web.UI.RadButton RadButtonClose;
    }
}
