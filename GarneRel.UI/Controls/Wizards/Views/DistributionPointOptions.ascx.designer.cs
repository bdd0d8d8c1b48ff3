namespace GarneRel.UI.Controls.Wizards.Views
{
    public partial class DistributionPointOptions
    {
        protected global::Telerik.Web.UI.RadScriptBlock RadScriptBlock1;
        protected global::Telerik.Web.UI.RadTabStrip RadTabStripApplication;
        protected global::Telerik.Web.UI.RadMultiPage RadMultiPageApplication;
        protected global::Telerik.Web.UI.RadPageView RadPageViewPackageDataSource;
        protected global::System.Web.UI.WebControls.Panel ApplicationPanel;
        protected global::System.Web.UI.WebControls.Label LabelOptionalRef;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxOptionalRef;
        protected global::System.Web.UI.WebControls.Label LabelAdminCatDesc;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxAdminCategories;
        protected global::System.Web.UI.WebControls.Label LabelAdminResponDesc;
        protected global::System.Web.UI.WebControls.Label LabelOwners;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxOwners;
        protected global::System.Web.UI.WebControls.Label LabelSupport;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxContacts;
        protected global::System.Web.UI.WebControls.Panel PackagePanel;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPackageUpdateDPOnSchedule;
        protected global::System.Web.UI.WebControls.Label LabelDPScheduleUpdate;
        protected global::Telerik.Web.UI.RadLabel RadLabelDPScheduleUpdate;
        protected global::System.Web.UI.WebControls.HiddenField HiddenDPScheduleUpdateValue;
        protected global::Telerik.Web.UI.RadButton RadButtonDPSchedule;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPackagePersistContent;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPackageBinaryReplication;
        protected global::System.Web.UI.WebControls.Label Label3;
        protected global::System.Web.UI.WebControls.Label LabelDPs;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxDP;
        protected global::System.Web.UI.WebControls.Label LabelDPGroups;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxDPGroups;
        protected global::Telerik.Web.UI.RadPageView RadPageViewDataAccess;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPackageCopyToShare;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPackageCustomShareName;
        protected global::System.Web.UI.WebControls.Label LabelShareName;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxPackageShareName;
        protected global::System.Web.UI.WebControls.Label LabelPackageUpdateDesc;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPackageDisconnectUsers;
        protected global::System.Web.UI.WebControls.Label LabelPackageDisconnectRetriesDesc;
        protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxPackageDisconnectRetries;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::Telerik.Web.UI.RadNumericTextBox RadNumericTextBoxPackageDisconnectInterval;
        protected global::Telerik.Web.UI.RadPageView RadPageViewDistributionSettings;
        protected global::System.Web.UI.WebControls.Label LabelPackagePriority;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxPackagePriority;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPackageDistributeToPreferredDP;
        protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonListPackagePrestagedContent;
        protected global::System.Web.UI.WebControls.Panel PanelDistirbutionSettingsPackage;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPackageWinPEMulticast;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPackageWinPEEncrypt;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxPackageWinPETranferMulticastOnly;
    }
}
