/*
 * Builds and sends one e-mail over SMTP on port 25. SendMail reports every failure to the mail log
 * instead of throwing. The constructor captures the sender, recipients, subject, trimmed body and
 * the SMTP host from Settings. The display name, CC, BCC, encoding and HTML fields can be changed
 * afterwards and are read only when SendMail runs. SendMail checks the required values, fetches
 * the body through LoadHtml when it is an http or https address, fills a MailMessage and hands it
 * to SmtpClient, returning true only when Send returned; ThreadSendMail adds one retry.
 */
using System;
using System.Text;
using System.Net.Mail;
using System.Net;
using System.IO;
using System.Threading;

namespace GarneRel.Core
{
    public class Mail
    {
        #region Enumerators

        public enum MailPriority
        {
            High,
            Low,
            Normal
        }

        #endregion
        #region Fields

        // Required
        private string _smtpServer;
        /// <summary>
        /// The three required values below are checked only against the empty string in SendMail;
        /// recipients may hold several addresses in the comma-separated form that
        /// MailAddressCollection.Add accepts.
        /// </summary>
        private string _senderAddress;
        private string _recipientAddresses;
        private string _subject;
        private string _body = "";

        // Optional
        public string senderDisplayName = null;
        /// <summary>
        /// An empty string means none are added; otherwise the value is parsed like the recipient
        /// list.
        /// </summary>
        public string CcAddresses = "";
        public string BccAddresses = "";
        public bool IsBodyHtml = false;
        /// <summary>
        /// Latin-1 by default, so characters outside that set cannot be carried unless a caller
        /// assigns another encoding such as UTF-8.
        /// </summary>
        public Encoding BodyEncoding = System.Text.Encoding.GetEncoding("ISO-8859-1");
        public MailPriority Priority = MailPriority.Normal;

        #endregion
        #region Constructors
        /// <summary>
        /// body must not be null, because Trim is called on it here; the SMTP host is read once, so
        /// later changes to Settings do not reach this instance.
        /// </summary>
        public Mail(string senderAddress, string recipientAddresses, string subject, string body)
        {
            _smtpServer = Settings.SMTPServer;
            _senderAddress = senderAddress;
            _recipientAddresses = recipientAddresses;
            _subject = subject;
            _body = body.Trim();
        }
        #endregion
        #region Private Methods
        private void ThrowPropertyException(string propertyName)
        {
            throw new ArgumentException("Property not set!", propertyName);
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Calls SendMail at most twice, stopping after the first success; the outcome is not
        /// returned, only logged by SendMail.
        /// </summary>
        public void ThreadSendMail()
        {
                for (int i = 0; i < 2; i++)
                {
                    if (SendMail())
                        break;
                }
        }

        public bool SendMail()
        {
            bool _retVal = false;
            SmtpClient smtpClient;

            try
            {
                // ThrowPropertyException raises an ArgumentException whose ParamName the catch
                // below puts into the log; null values pass these checks and fail later inside the
                // mail classes.
                if (_senderAddress == "")
                    ThrowPropertyException("Sender Address");

                if (_recipientAddresses == "")
                    ThrowPropertyException("Recipient Address");

                if (_subject == "")
                    ThrowPropertyException("Subject");

                using (MailMessage mail = new MailMessage())
                {
                    mail.From = new MailAddress(_senderAddress, senderDisplayName);
                    Logging.AddNew(LogType.Mail, "mail.Sender = " + _senderAddress + ", DisplayName = " + senderDisplayName, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    mail.To.Add(_recipientAddresses);
                    Logging.AddNew(LogType.Mail, "mail.To = " + _recipientAddresses, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    mail.Subject = _subject;
                    Logging.AddNew(LogType.Mail, "mail.Subject = " + _subject, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    // ToLower makes the scheme test case-insensitive; IsBodyHtml is not changed
                    // here, so a fetched page is sent as HTML only if the caller set that flag.
                    if (_body.ToLower().StartsWith("http://") || _body.ToLower().StartsWith("https://"))
                        mail.Body = LoadHtml(_body);
                    else
                        mail.Body = _body;
                    if (CcAddresses != "")
                        mail.CC.Add(CcAddresses);
                    if (BccAddresses != "")
                        mail.Bcc.Add(BccAddresses);
                    mail.BodyEncoding = BodyEncoding;
                    mail.IsBodyHtml = IsBodyHtml;

                    // Without a configured server, Host keeps the default that SmtpClient reads
                    // from application configuration.
                    smtpClient = new SmtpClient();
                    if (!string.IsNullOrEmpty(_smtpServer))
                        smtpClient.Host = _smtpServer;
                    Logging.AddNew(LogType.Mail, "SmtpClient.Host = " + smtpClient.Host + ", port 25", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

                    // 3 * 60 * 1000 = 180000 ms, a three-minute limit for the synchronous Send.
                    smtpClient.Timeout = 3 * 60 * 1000;
                    smtpClient.Port = 25;
                    
                    Logging.AddNew(LogType.Mail, "Trying to send the actual mail.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    smtpClient.Send(mail);

                    Logging.AddNew(LogType.Mail, "Mail to '" + _recipientAddresses + " send to the SMTP server without errors.", LogLevel.Information, GlobalSettings.ApplicationPoolUserName);
                }
                // Reached only when Send returned without throwing.
                _retVal = true;

            }
            catch (ArgumentException ex)
            {
                // Also receives ArgumentException and its subclasses raised by MailAddress or the
                // address collections, so ParamName may name a framework parameter rather than one
                // of the properties.
                string msg = string.Format("Error sending e-mail! Details: Property \"{0}\" not specified.", ex.ParamName);
                Logging.AddNew(LogType.Mail, msg, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
            }
            catch (SmtpFailedRecipientsException ex)
            {
                // SmtpFailedRecipientsException derives from SmtpFailedRecipientException, which
                // derives from SmtpException, so these catches must keep this order to compile and
                // to reach the most specific handler.
                string msg = string.Format("Error sending e-mail to {0}! Status Code: {1} / Details: {2}", ex.FailedRecipient, ex.StatusCode.ToString(), ex.Message);
                Logging.AddNew(LogType.Mail, msg, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
            }
            catch (SmtpFailedRecipientException ex)
            {
                string msg = string.Format("Error sending e-mail to {0}! Status Code: {1} / Details: {2}", ex.FailedRecipient, ex.StatusCode.ToString(), ex.Message);
                Logging.AddNew(LogType.Mail, msg, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
            }
            catch (SmtpException ex)
            {
                string msg = string.Format("Error sending e-mail! Status Code: {0} / Details: {1}", ex.StatusCode.ToString(), ex.Message);
                Logging.AddNew(LogType.Mail, msg, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
                // Traces longer than 1000 characters are cut to their first 999; a trace of
                // exactly 1000 is logged whole.
                if (ex.StackTrace.Length > 1000)
                    Logging.AddNew(LogType.Mail, ex.StackTrace.Substring(0, 999), LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
                else
                    Logging.AddNew(LogType.Mail, ex.StackTrace, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
            }
            catch (Exception ex)
            {
                string msg = string.Format("Error sending e-mail! General exception. Details: {0}", ex.Message);
                Logging.AddNew(LogType.Mail, msg, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
            }

            return _retVal;
        }

        /// <summary>
        /// Fetches the page at url and returns its text; on any failure the exception message is
        /// returned instead and becomes the mail body.
        /// </summary>
        private string LoadHtml(string url)
        {
            try
            {
                WebRequest objRequest = System.Net.WebRequest.Create(url);
                WebResponse objResponse = objRequest.GetResponse();
                Stream sResponse = objResponse.GetResponseStream();
                // The response is decoded with the charset the server declares, else as UTF-8
                // unless a byte order mark says otherwise. Changing this changes how non-ASCII
                // bytes in the fetched page come out.
                Encoding encode = System.Text.Encoding.UTF8;
                HttpWebResponse httpResponse = objResponse as HttpWebResponse;
                if (httpResponse != null && httpResponse.ContentType != null && httpResponse.ContentType.IndexOf("charset=", StringComparison.OrdinalIgnoreCase) >= 0)
                    encode = System.Text.Encoding.GetEncoding(httpResponse.CharacterSet.Trim('"'));
                StreamReader strmResponse = new StreamReader(sResponse, encode, true);

                string htmlbody;
                htmlbody = "";
                string line;
                // Reading by line turns CRLF and CR endings into \n and ends the result with \n;
                // an empty response yields an empty string.
                while ((line = strmResponse.ReadLine()) != null)
                {
                    htmlbody = htmlbody + line + "\n";
                }
                return htmlbody;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
        #endregion
    }
}
