namespace GarneRel.UI.Pages.Settings
{
    public partial class Cache
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock2;

        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedRowIndex;

        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedID;

        protected global::Telerik.Web.UI.RadGrid RadGridDefault;

        protected global::Telerik.Web.UI.RadContextMenu RadMenuCache;

        protected global::Telerik.Web.UI.RadButton ButtonClear;
    }
}
