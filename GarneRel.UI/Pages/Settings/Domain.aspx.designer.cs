namespace GarneRel.UI.Pages.Settings
{
    public partial class Domain
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedRowIndex;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedRoleID;
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
        protected global::Telerik.Web.UI.RadContextMenu RadMenuDomain;
        protected global::System.Web.UI.WebControls.Label LabelID;
    }
}
