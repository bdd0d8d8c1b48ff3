namespace GarneRel.UI.Pages.Settings
{
    public partial class ComputerView
    {
        protected global::Telerik.Web.UI.RadGrid RadGridDefault;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedID;
        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedType;
    }
}
