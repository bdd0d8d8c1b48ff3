namespace GarneRel.UI.Pages.Packages
{
	public partial class PackageMapping
	{
		protected global::Telerik.Web.UI.RadScriptBlock ScriptBlock100;

		protected global::Telerik.Web.UI.RadSearchBox RadSearchBoxArp;

		protected global::Telerik.Web.UI.RadSearchBox RadSearchBoxPackages;

		protected global::Telerik.Web.UI.RadGrid RadGridArp;

		protected global::Telerik.Web.UI.RadButton RadButtonLink;

		protected global::Telerik.Web.UI.RadGrid RadGridPackages;

		protected global::Telerik.Web.UI.RadGrid RadGridPackageMappings;
	}
}
