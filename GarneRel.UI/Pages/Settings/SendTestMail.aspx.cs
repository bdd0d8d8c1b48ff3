namespace GarneRel.UI.Pages.Settings
{
    using GarneRel.Core;
    using GarneRel.Core.SoftwareOrder;
    using GarneRel.Core.UI;
    using System;
    using System.Net.Mail;
    using System.Web.UI;
    using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

    public partial class SendTestMail : BaseDialog
    {
        #region Event handling methods
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (!Settings.LDAPPath.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase)) this.gui.ShowRadAlert("LDAP Path not valid", "The LDAP path is not set or is invalid, must start with LDAP://. The Software Order system will not process mails unless the LDAP value is set.", RadAlertIconType.Warning);

                // The user is looked up by the authenticated identity name; with no match both
                // address boxes stay empty for the user to fill.
                Core.DAL.ADUserItem currentUser = Core.DAL.ADUser.GetItem(Page.User.Identity.Name);

                if (currentUser != null)
                {
                    RadTextBoxFrom.Text = currentUser.Email;
                    RadTextBoxRecipient.Text = currentUser.Email;
                }

                RadTextBoxSMTP.Text = Settings.SMTPServer;
                // 25 is the standard SMTP port; the user may type another one.
                RadTextBoxPort.Text = "25";
                RadTextBoxBody.Text = "Hello from ConfigMgr Portal\nJust sending a test mail to verify the SMTP server is responding and will process my mail.";
            }
        }

        protected void RadButtonSend_Click(object sender, EventArgs e)
        {
            // Port, subject, body and credentials are not checked here; a non-numeric port makes
            // int.Parse throw inside SendMail's try block, and the catch reports it.
            if (RadTextBoxSMTP.Text != string.Empty && RadTextBoxFrom.Text != string.Empty && RadTextBoxRecipient.Text != string.Empty) this.SendMail();
            else this.gui.ShowRadAlert("Please fill in all fields");
        }
        #endregion

        #region Private methods
        private void SendMail()
        {
            try
            {
                // The using block disposes the message once Send returns or throws.
                using (MailMessage msg = new MailMessage())
                {
                    msg.From = new MailAddress(RadTextBoxFrom.Text);
                    msg.To.Add(new MailAddress(RadTextBoxRecipient.Text));
                    msg.Subject = RadTextBoxSubject.Text;
                    msg.IsBodyHtml = true;
                    msg.Body = RadTextBoxBody.Text;

                    SmtpClient client = new SmtpClient();
                    client.Host = RadTextBoxSMTP.Text;
                    client.Port = int.Parse(RadTextBoxPort.Text);

                    // Credentials are attached only when a user name is entered; the password may
                    // be empty.
                    if (RadTextBoxUserName.Text != string.Empty) client.Credentials = new System.Net.NetworkCredential(RadTextBoxUserName.Text, RadTextBoxPassword.Text);

                    client.Send(msg);
                }
            }
            catch (Exception ex)
            {
                // If building or showing this detailed alert throws, the inner catch logs the
                // messages to the trace log instead and shows a generic alert.
                try
                {
                    this.gui.ShowRadAlert("Error sending mail", "There was an error sending the mail. " + ex.Message + "\nInnerException: " + ex.InnerException.Message.Replace("'", ""), RadAlertIconType.Error);
                }
                catch (Exception)
                {
                    Logging.Trace(LogLevel.Error, "Mail", ex.Message);
                    // The inner exception's message is logged only when one exists.
                    if (ex.InnerException != null) Logging.Trace(LogLevel.Error, "Mail", ex.InnerException.Message);
                    this.gui.ShowRadAlert("Error sending mail", "There was an error sending the mail, however the error message could not be printet, please refer to the trace log.", RadAlertIconType.Error);
                }
            }
        }

        /// <summary>
        /// Returns an HTML fragment inside a verdana font tag: a greeting line, an ordered-by line,
        /// a two-row table with the software name and price over the comment and description, and
        /// an approve/decline link.
        /// </summary>
        private string CreateRequestMailContent()
        {
            #region Possible variables

            string username = "Jane Example";
            string manager = "John Sample";
            string comment = "Would like it";
            string reason = "Likely a good application";
            string softwarename = "Adobe Acrobat Reader 34.2";
            string price = "0";
            string currency = "kr.";
            // The value named time is used below as the href of the approve/decline link.
            string time = "http://portal.example/pages/softwareorder/flushme.aspx";

            #endregion

            // Built with StringBuilder.Append and AppendFormat, so the values are inserted into
            // the HTML as given, without encoding.
            System.Text.StringBuilder content = new System.Text.StringBuilder();

            content.Append("<font face='verdana' size='2'>");
            // Each label is a GarneRel mail template string for LCID 1033, keyed by its
            // English text.
            content.AppendFormat("{0} {1}<br/>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.request.ToString(), 1033, "Hello"), username);
            content.Append("<br/>");
            // The format "{0} {1}:" gives the localized label, a space, the name and a colon.
            content.AppendFormat("{0} {1}:<br/>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.request.ToString(), 1033, "The following software has been ordered by"), manager);
            content.Append("<br/>");
            content.Append("<table width='500' cellspacing='0' cellpadding='3' style='border: 1px solid #000000;'>");
            content.Append("  <tr height='22px'>");
            content.AppendFormat("    <td bgcolor='#003366' style='border-bottom: 1px solid #000000; color: #FFFFFF;' align='left'><font face='verdana' size='2'><b>{0}</b></font></td>", softwarename);
            // The right header cell shows price and currency joined by a space, for example "0
            // kr.".
            content.AppendFormat("    <td bgcolor='#003366' style='border-bottom: 1px solid #000000; color: #FFFFFF;' align='right'><font face='verdana' size='2'><b>{0} {1}</b></font></td>", price, currency);
            content.Append("  </tr>");
            content.Append("  <tr>");
            content.Append("    <td colspan='2'><font face='verdana' size='1'>");
            content.Append(comment);
            content.Append("<br>");
            content.Append("<br>");
            // The description heading is bold and underlined, and the reason text follows it
            // inside the same cell.
            content.AppendFormat("<b><u>{0}</u></b><br/>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.request.ToString(), 1033, "Software description"));
            content.Append(reason);
            content.Append("    </font></td>");
            content.Append("  </tr>");
            content.Append("</table>");
            content.Append("<br/>");
            // The link text is the localized "Approve/Decline Orders" label.
            content.AppendFormat("<a href='{0}'>{1}</a>", time, MailTemplateString.GetItemString(MailTemplateStringItem.MailType.request.ToString(), 1033, "Approve/Decline Orders"));
            content.Append("</font>");

            return content.ToString();
        } 
        #endregion
    }
}
