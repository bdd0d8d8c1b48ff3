namespace GarneRel.UI.Pages.Distribution
{
    public partial class Clone
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlockClone;
        protected global::System.Web.UI.WebControls.Label LabelSource;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxSource;
        protected global::System.Web.UI.WebControls.Label LabelSourcePackages;
        protected global::Telerik.Web.UI.RadGrid RadGridSourcePackages;
        protected global::System.Web.UI.WebControls.Label LabelDestination;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxDestination;
        protected global::System.Web.UI.WebControls.Label LabelDestinationPackages;
        protected global::Telerik.Web.UI.RadGrid RadGridDestinationPackages;
        protected global::System.Web.UI.WebControls.Button ButtonAppend;
        protected global::System.Web.UI.WebControls.Label LabelMergedPackages;
        protected global::Telerik.Web.UI.RadGrid RadGridNewPackages;
        protected global::Telerik.Web.UI.RadButton RadButtonClone;
    }
}
