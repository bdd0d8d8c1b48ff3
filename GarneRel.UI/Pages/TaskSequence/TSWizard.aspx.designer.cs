namespace GarneRel.UI.Pages.TaskSequence
{
    public partial class TSWizard
    {
        protected global::Telerik.Web.UI.RadAjaxLoadingPanel RadAjaLoadingPanelTSWizard;

        protected global::Telerik.Web.UI.RadWizard RadWizardTSWizard;

        protected global::Telerik.Web.UI.RadProgressManager RadProgressManager1;

        protected global::Telerik.Web.UI.RadProgressArea RadProgressArea1;

        protected global::Telerik.Web.UI.RadAjaxPanel RadAjaxPanelBootImage;

        protected global::System.Web.UI.WebControls.Label LabelTSName;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxTSName;

        protected global::System.Web.UI.WebControls.Label LabelTSDescription;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxDescription;

        protected global::System.Web.UI.WebControls.Label LabelOSImage;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxBootImage;
    }
}
