namespace GarneRel.UI.Pages.Settings
{
    public partial class DistributionScope
    {
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedRowIndex;

        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedID;

        protected global::Telerik.Web.UI.RadToolBar RadToolBarDistScope;

        protected global::Telerik.Web.UI.RadGrid RadGridDefault;

        protected global::Telerik.Web.UI.RadContextMenu RadMenuDS;
    }
}
