namespace GarneRel.UI.Pages.Settings
{
	public partial class Category
	{
		protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
		protected global::Telerik.Web.UI.RadGrid RadGridDefault;
	}
}
