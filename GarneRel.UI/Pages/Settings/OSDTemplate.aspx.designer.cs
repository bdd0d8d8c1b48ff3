namespace GarneRel.UI.Pages.Settings
{
    public partial class OSDTemplate
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;

        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedRowIndex;

        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedID;

        protected global::Telerik.Web.UI.RadGrid RadTemplatesGrid;

        protected global::Telerik.Web.UI.RadContextMenu RadMenuOSTemplate;
    }
}
