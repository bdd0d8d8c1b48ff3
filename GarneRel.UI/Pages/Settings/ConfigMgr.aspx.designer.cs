namespace GarneRel.UI.Pages.Settings
{
    public partial class ConfigMgr
    {
        protected global::System.Web.UI.WebControls.Label LabelConfigDesc;

        protected global::System.Web.UI.WebControls.TextBox TextBoxSCCMServer;

        protected global::Telerik.Web.UI.RadButton RadButtonInfo;

        protected global::System.Web.UI.WebControls.Label LabelMembershipRules;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxQueryType;

        protected global::System.Web.UI.WebControls.Label LabelADQuery;

        protected global::Telerik.Web.UI.RadMaskedTextBox RadMaskedTextBoxInterval;

        protected global::Telerik.Web.UI.RadComboBox RadComboBoxInterval;

        protected global::System.Web.UI.WebControls.Label LabelCustomRBACAccount;

        protected global::Telerik.Web.UI.RadTextBox RadTextBoxCustomRBACAccount;

        protected global::System.Web.UI.WebControls.CheckBox CheckBoxUserRBAC;

        protected global::GarneRel.UI.Controls.SLQLogin SLQLogin1;

        protected global::Telerik.Web.UI.RadButton ButtonSave;
    }
}
