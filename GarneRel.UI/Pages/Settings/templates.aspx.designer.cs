namespace GarneRel.UI.Pages.Settings
{
	public partial class Templates
	{
		protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
		protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedRowIndex;
		protected global::System.Web.UI.WebControls.HiddenField HiddenFieldSelectedID;
		protected global::Telerik.Web.UI.RadToolBar RadToolBarTemplates;
		protected global::Telerik.Web.UI.RadGrid RadGridDefault;
		protected global::Telerik.Web.UI.RadContextMenu RadMenuTemplates;
	}
}
