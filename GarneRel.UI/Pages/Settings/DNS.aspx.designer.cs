namespace GarneRel.UI.Pages.Settings
{
    public partial class DNS
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedRowIndex;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedRoleID;
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
        protected global::Telerik.Web.UI.RadContextMenu RadMenuDNS;
        protected global::System.Web.UI.WebControls.CheckBoxList CheckBoxListDNS;
        protected global::Telerik.Web.UI.RadButton ButtonSave;
    }
}
