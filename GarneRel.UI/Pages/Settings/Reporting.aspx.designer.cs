namespace GarneRel.UI.Pages.Settings
{
	public partial class Reporting
	{
		protected global::System.Web.UI.WebControls.Label LabelReportDesc;
		protected global::System.Web.UI.WebControls.Label LabelReportingServer;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxReportingURL;
		protected global::System.Web.UI.WebControls.Label LabelCredentials;
		protected global::System.Web.UI.WebControls.RadioButtonList RadioButtonListCredentials;
		protected global::System.Web.UI.WebControls.Label LabelReportingAccount;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxReportingUserName;
		protected global::System.Web.UI.WebControls.Label LabelReportingPassword;
		protected global::Telerik.Web.UI.RadTextBox RadTextBoxReportingPwd;
		protected global::System.Web.UI.WebControls.HiddenField HiddenField1;
		protected global::System.Web.UI.WebControls.Label LabelSQLProp;
		protected global::GarneRel.UI.Controls.SLQLogin SLQLogin1;
		protected global::Telerik.Web.UI.RadButton ButtonSave;
	}
}
