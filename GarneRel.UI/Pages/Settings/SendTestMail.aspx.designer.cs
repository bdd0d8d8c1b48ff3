namespace GarneRel.UI.Pages.Settings
{
    public partial class SendTestMail
    {
        protected global::System.Web.UI.WebControls.Label LabelFrom;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxFrom;
        protected global::System.Web.UI.WebControls.Label LabelTo;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxRecipient;
        protected global::System.Web.UI.WebControls.Label LabelSMTP;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxSMTP;
        protected global::System.Web.UI.WebControls.Label LabelPort;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxPort;
        protected global::System.Web.UI.WebControls.Label LabelUser;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxUserName;
        protected global::System.Web.UI.WebControls.Label LabelPassword;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxPassword;
        protected global::System.Web.UI.WebControls.Label LabelSubject;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxSubject;
        protected global::System.Web.UI.WebControls.Label LabelBody;
        protected global::Telerik.Web.UI.RadTextBox RadTextBoxBody;
        protected global::Telerik.Web.UI.RadButton RadButtonSend;
    }
}
