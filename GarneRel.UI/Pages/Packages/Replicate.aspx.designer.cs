namespace GarneRel.UI.Pages.Packages
{
    public partial class Replicate
    {
        protected global::Telerik.Web.UI.RadCodeBlock RadCodeBlockReplicate;

        protected global::System.Web.UI.HtmlControls.HtmlInputHidden inputSelectedPackages;

        protected global::Telerik.Web.UI.RadAjaxManagerProxy RadAjaxManagerProxy_RadGrid1;

        protected global::System.Web.UI.WebControls.HiddenField HiddenFieldPackageID;

        protected global::Telerik.Web.UI.RadGrid RadGrid1;

        protected global::Telerik.Web.UI.RadContextMenu RadMenuReplicate;

        protected global::System.Web.UI.WebControls.Label labelDistributionGroupsDescription;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxDistGroups;

        protected global::System.Web.UI.WebControls.Label labelDistributionPointsDescription;

        protected global::Telerik.Web.UI.RadGrid RadGridDistributionPoints;

        protected global::System.Web.UI.WebControls.Label labelReplicateType;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxReplicateType;

        protected global::Telerik.Web.UI.RadButton RadButtonReplicate;
    }
}
