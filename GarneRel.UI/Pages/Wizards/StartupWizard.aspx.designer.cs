namespace GarneRel.UI.Pages.Wizards
{
    public partial class StartupWizard
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::Telerik.Web.UI.RadAjaxManager RadAjaxManager_Startup;
        protected global::Telerik.Web.UI.RadScriptManager RadScriptManager_Startup;
        protected global::Telerik.Web.UI.RadFormDecorator RadFormDecorator_Global;
        protected global::Telerik.Web.UI.RadNotification RadNotification_startup;
        protected global::System.Web.UI.WebControls.Label LabelHeader;
        protected global::System.Web.UI.WebControls.Wizard WizardStartup;
        protected global::System.Web.UI.WebControls.WizardStep Welcome;
        protected global::System.Web.UI.WebControls.WizardStep License;
        protected global::Telerik.Web.UI.RadTextBox TextBoxLicense;
        protected global::Telerik.Web.UI.RadButton ButtonValidate;
        protected global::System.Web.UI.WebControls.WizardStep PortalDb;
        protected global::Telerik.Web.UI.RadTextBox TextBoxServer;
        protected global::Telerik.Web.UI.RadTextBox TextBoxDatabase;
        protected global::Telerik.Web.UI.RadComboBox RadComboAuthMode_Boost;
        protected global::System.Web.UI.WebControls.Label label_sqlUser_Boost;
        protected global::Telerik.Web.UI.RadTextBox TextBoxSQLUser_Boost;
        protected global::System.Web.UI.WebControls.Label label_sqlPass_Boost;
        protected global::Telerik.Web.UI.RadTextBox TextBoxDatabasePassword_Boost;
        protected global::Telerik.Web.UI.RadButton buttonTestCon;
        protected global::System.Web.UI.WebControls.WizardStep ConfigMgr;
        protected global::Telerik.Web.UI.RadTextBox TextBoxSCCMServer;
        protected global::Telerik.Web.UI.RadButton RadButton1;
        protected global::Telerik.Web.UI.RadTextBox TextBoxSCCMSQLServer;
        protected global::Telerik.Web.UI.RadTextBox TextBoxSCCMDbName;
        protected global::Telerik.Web.UI.RadComboBox RadComboAuthMode_SCCM;
        protected global::System.Web.UI.WebControls.Label label_sqlUser_SCCM;
        protected global::Telerik.Web.UI.RadTextBox TextBoxSCCMDbUsername;
        protected global::System.Web.UI.WebControls.Label label_sqlPass_SCCM;
        protected global::Telerik.Web.UI.RadTextBox TextBoxSCCMDbPassword;
        protected global::Telerik.Web.UI.RadButton RadButtonSCCMDB;
        protected global::System.Web.UI.WebControls.WizardStep WizardStepMDT;
        protected global::System.Web.UI.WebControls.CheckBox CheckBoxMDT;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxMDTSQLServer;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxMDTDatabase;
        protected global::Telerik.Web.UI.RadComboBox RadComboBoxMDTAuthMode;
        protected global::System.Web.UI.WebControls.Label labelMDTDBUser;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxMDTDbUser;
        protected global::System.Web.UI.WebControls.Label labelMDTDbPassword;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxMDTDBPassword;
        protected global::Telerik.Web.UI.RadButton RadButtonMDTConnTest;
        protected global::System.Web.UI.WebControls.WizardStep Admin;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxAdminGroup;
        protected global::Telerik.Web.UI.RadButton buttonValidateADGroup;
        protected global::System.Web.UI.WebControls.WizardStep Finish;
    }
}
