namespace GarneRel.UI.Pages.Distribution
{
    public partial class Clean
    {
        protected global::Telerik.Web.UI.RadScriptBlock ScriptBlock;
        protected global::System.Web.UI.WebControls.Label LabelComputer;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxComputers;
        protected global::System.Web.UI.WebControls.Label LabelComputerPackages;
        protected global::Telerik.Web.UI.RadGrid RadGridPackages;
        protected global::Telerik.Web.UI.RadButton RadButtonClean;
    }
}
