namespace GarneRel.UI.Pages.Software_Order
{
    public partial class LinkedDepartments
    {
        protected global::System.Web.UI.WebControls.Label LabelPackages;

        protected global::System.Web.UI.WebControls.Label LabelGroups;

        protected global::Telerik.Web.UI.RadGrid RadGridSoftwareOrderPackages;

        protected global::Telerik.Web.UI.RadButton RadButtonLink;

        protected global::Telerik.Web.UI.RadGrid RadGridDepartmentGroups;
    }
}
