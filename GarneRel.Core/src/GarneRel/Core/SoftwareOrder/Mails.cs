using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using GarneRel.Core;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.Net;
using System.Net.Mail;
using GarneRel.Core.DAL;
using GarneRel.Core.DAL.SoftwareOrder;

namespace GarneRel.Core.SoftwareOrder
{
    /// <summary>
    /// Instance class with no fields; each send method keeps all its state in locals, so one
    /// instance can serve any number of calls, including calls on different threads.
    /// </summary>
    public class Mails
    {
        /// <summary>
        /// Sends software request email to the software order approver
        /// Note: this method starts a new thread and then calls the SendMail function in that thread
        /// </summary>
        /// <param name="orderLineItem">OrderLine item for the specific software</param>
        /// <param name="orderUserName">Username for the ordering user</param>
        public void SendSoftwareRequestMail(OrderlineItem orderLineItem, string orderUserName)
        {
            // Ordering user properties
            string userFullName = string.Empty;
            // These start as empty strings, so a person found nowhere still yields text rather
            // than null; a directory value read below may itself be null and replaces the empty
            // string as is.
            string userMail = string.Empty;
            string userPhone = string.Empty;
            string userDepartment = string.Empty;

            // Approver properties
            string approverUserName = orderLineItem.Approver.Username;
            string approverFullName = string.Empty;
            string approverMail = string.Empty;
            string approverPhone = string.Empty;
            string approverDeparment = string.Empty;

            string domain = string.Empty;
            // With no backslash in the name, domain stays empty and username keeps the whole
            // value, so the domain lookup below runs by NetBIOS name with an empty string.
            string username = orderUserName; // e.g. test1
            if (orderUserName.Contains("\\"))
            {
                // IndexOf takes the text before the first backslash and LastIndexOf the text after
                // the last one: CORP\test1 gives domain CORP and username test1, and A\B\test1
                // gives A and test1, dropping the middle part.
                domain = orderUserName.Substring(0, orderUserName.IndexOf('\\'));
                username = orderUserName.Substring(orderUserName.LastIndexOf('\\') + 1); // e.g. test1
            }
            // All debug lines in this method are logged under the application pool user name, not
            // under the ordering user.
            Logging.AddNew(LogType.SoftwareOrder, "Domain (for ordering user) : " + domain, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            Logging.AddNew(LogType.SoftwareOrder, "UserName (for ordering user) : " + username, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

            #region Find ordering user
            // Get info for the domain the ordering user exists in
            DomainItem domainItem = null;
            // A dot marks a fully qualified name such as corp.local, which Domain.GetItem looks
            // up; a bare name such as CORP, or an empty one, goes to GetItemByNetBiosName.
            if (domain.Contains(".")) // We have a FQDN
                domainItem = Domain.GetItem(domain);
            else domainItem = Domain.GetItemByNetBiosName(domain);

            // Setup AD connection
            PrincipalContext pc = null;
            // This branch only writes a log line. When the domain was not found, no directory
            // lookup is made and the portal database is used instead.
            if (domainItem != null)
                Logging.AddNew(LogType.SoftwareOrder, "Domain is registered in database.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            else Logging.AddNew(LogType.SoftwareOrder, "Domain is not registered in database.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            // Does the domain have setup credentials for use with AD principal?
            if (domainItem == null)
                pc = null;
            else if (domainItem.UserName != string.Empty)
            {
                // A stored account name selects explicit credentials; a null UserName also takes
                // this branch, since null is not equal to string.Empty.
                Logging.AddNew(LogType.SoftwareOrder, "Using registered domain credentials. Username: " + domainItem.UserName, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                try
                {
                    Logging.AddNew(LogType.SoftwareOrder, "Obtaining PrincipalContext object in domain '" + domainItem.Name + "' using credentials for account " + domainItem.UserName, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    // The stored password is decrypted with DPAPICrypt each time it is needed; the
                    // credential check on the next lines decrypts it again.
                    pc = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName, DPAPICrypt.Decrypt(domainItem.UserPwd));
                    Logging.AddNew(LogType.SoftwareOrder, "PrincipalContext object obtained. Validating credentails against server '" + pc.ConnectedServer + "'.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    // The validation result is only written to the log: a false value does not
                    // stop the method, and the user lookup below still runs on this context.
                    bool validCred = pc.ValidateCredentials(domainItem.UserName, DPAPICrypt.Decrypt(domainItem.UserPwd), ContextOptions.Negotiate);
                    Logging.AddNew(LogType.SoftwareOrder, "Validation request returned " + validCred.ToString(), LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                }
                catch (Exception ex)
                {
                    Logging.AddNew(LogType.SoftwareOrder, "Unable to create PrincipalCentext. " + ex.Message, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
                    // throw; rethrows the original exception with its stack trace, so a failure to
                    // reach the domain aborts the whole request after logging and no mail is sent.
                    throw;
                }
            }
            else // Use the app pool identity
            {
                Logging.AddNew(LogType.SoftwareOrder, "Registered domain has no credentails set, using Application Pool identity.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                // Reached only for a registered domain whose UserName is empty, so domainItem is
                // not null here; the context binds with the identity the process runs under.
                pc = new PrincipalContext(ContextType.Domain, domainItem.Name);
            }

            // Find details on ordering user
            UserPrincipal user = null;
            try
            {
                Logging.AddNew(LogType.SoftwareOrder, "Retrieving identity for the user '" + username + "' in AD using passed PrincipalContext object.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                // With no context the lookup is skipped and user stays null, which later sends the
                // code to the portal database fallback; lookup errors are logged and rethrown like
                // context errors.
                user = pc != null ? UserPrincipal.FindByIdentity(pc, username) : null;
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.SoftwareOrder, "Error getting ordering users identity fra AD. " + ex.Message, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
                throw;
            }
            
            // Display name, mail and phone come straight from the principal; any of them may be
            // null when the directory entry lacks the attribute, and nothing here replaces such a
            // null.
            if (user != null)
            {
                Logging.AddNew(LogType.SoftwareOrder, "AD principal for username: " + username + " found, getting AD properties.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                userFullName = user.DisplayName;
                userMail = user.EmailAddress;
                userPhone = user.VoiceTelephoneNumber;
                // Department is not exposed on UserPrincipal, so it is read from the underlying
                // DirectoryEntry; the as cast yields null instead of throwing for other store
                // types, and only the first value of the attribute is taken.
                DirectoryEntry de = user.GetUnderlyingObject() as DirectoryEntry;
                if (de != null)
                    if (de.Properties["department"] != null && de.Properties["department"].Count > 0)
                    {
                        userDepartment = de.Properties["department"][0].ToString();
                        Logging.AddNew(LogType.SoftwareOrder, "AD property value for [department] found. Value is '" + userDepartment + "'", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    }

            } else Logging.AddNew(LogType.SoftwareOrder, "AD principal for username: " + username + " could not be found.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            #endregion

            #region Find approver
            // Refactor for approverUserName
            username = approverUserName;
            Logging.AddNew(LogType.SoftwareOrder, "Approver username is '" + username + "'", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            // Without a backslash in the approver name, domain is not reset and keeps the value
            // parsed from the ordering user's name, so the approver is searched in that domain.
            if (approverUserName.Contains("\\"))
            {
                domain = approverUserName.Substring(0, approverUserName.IndexOf('\\'));
                username = approverUserName.Substring(approverUserName.LastIndexOf('\\') + 1); // e.g. test1
            }
            Logging.AddNew(LogType.SoftwareOrder, "Approver Domain : " + domain, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            Logging.AddNew(LogType.SoftwareOrder, "Approver UserName : " + username, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);

            // Get info for the domain the approver
            domainItem = null;
            // Same FQDN or NetBIOS choice as for the ordering user; domainItem is cleared first so
            // a miss leaves it null rather than holding the ordering user's domain.
            if (domain.Contains(".")) // We have a FQDN
                domainItem = Domain.GetItem(domain);
            else domainItem = Domain.GetItemByNetBiosName(domain);

            if (domainItem != null)
                Logging.AddNew(LogType.SoftwareOrder, "Approver Domain is registered in database.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            else Logging.AddNew(LogType.SoftwareOrder, "Approver Domain is not registered in database.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            // Unlike the ordering-user block, the approver context and lookup below sit outside
            // any try/catch and do not validate credentials, so their exceptions reach the caller
            // without a log entry and no mail is sent.
            pc = null;
            if (domainItem == null)
                pc = null;
            else if (domainItem.UserName != string.Empty)
            {
                Logging.AddNew(LogType.SoftwareOrder, "Using registered domain credentials (Approver). Username: " + domainItem.UserName, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                pc = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName, DPAPICrypt.Decrypt(domainItem.UserPwd));
            }
            else  // Use the app pool identity
            {
                Logging.AddNew(LogType.SoftwareOrder, "Registered domain has no credentails set, using Application Pool identity.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                pc = new PrincipalContext(ContextType.Domain, domainItem.Name);
            }

            // Find details on approver
            UserPrincipal approver = pc != null ? UserPrincipal.FindByIdentity(pc, username) : null;
            // Same property extraction as for the ordering user, this time from the approver
            // principal, including the first department value from the underlying entry.
            if (approver != null)
            {
                Logging.AddNew(LogType.SoftwareOrder, "AD principal for approver username: " + username + " found, getting AD properties.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                approverFullName = approver.DisplayName;
                approverMail = approver.EmailAddress;
                approverPhone = approver.VoiceTelephoneNumber;
                DirectoryEntry de = approver.GetUnderlyingObject() as DirectoryEntry;
                if (de != null)
                    if (de.Properties["department"] != null && de.Properties["department"].Count > 0)
                    {
                        approverDeparment = de.Properties["department"][0].ToString();
                        Logging.AddNew(LogType.SoftwareOrder, "AD property value for [department] found. Value is '" + approverDeparment + "'", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                    }

                
            }
            #endregion

            // Handle empty users
            if (user == null)
            {
                // Get ADUser object from Portal DB instead
                ADUserItem adUser = ADUser.GetItem(orderUserName); // Here we use username in DOMAIN\USERNAME format
                // When neither the directory nor the database knows the user, the system address
                // is used as the sender.
                if (adUser == null) // Could not be found in Portal DB either
                {
                    // The placeholder item only carries the system address from Settings; userMail
                    // takes that address, so the request goes out from it, and the ordered-by line
                    // of the body shows an empty name.
                    adUser = new ADUserItem(Guid.Empty, "", "", orderUserName, "", "");
                    adUser.Email = Settings.SoftwareOrderSystemEmail;
                    userMail = adUser.Email;
                    userFullName = "";
                }
                else
                {
                    // First and last name are joined and trimmed, so a record with only a last
                    // name gives that name without a leading space; phone and mail are copied
                    // unchanged.
                    userFullName = (adUser.FirstName + " " + adUser.LastName).Trim();
                    userPhone = adUser.Phone;
                    userMail = adUser.Email;
                }
            }
            if (approver == null)
            {
                // Get ADUser object from Portal DB instead
                ADUserItem adUser = ADUser.GetItem(approverUserName); // Here we use username in DOMAIN\USERNAME format
                if (adUser == null) // Could not be found in Portal DB either
                {
                    adUser = new ADUserItem(Guid.Empty, "", "", approverUserName, "", "");
                    // With no record in the directory or the database, the request is addressed to
                    // the admin address from Settings, and the greeting uses the fixed name below.
                    adUser.Email = Settings.SoftwareOrderAdminEmail;
                    approverMail = adUser.Email;
                    // This fallback name appears in the greeting of the request mail. approverMail
                    // is the admin address here.
                    approverFullName = "Software Order Administrator";
                }
                else
                {
                    // Only name and mail are taken for the approver; the stored phone is not read
                    // on this path.
                    approverFullName = (adUser.FirstName + " " + adUser.LastName).Trim();
                    approverMail = adUser.Email;
                }
            }

            // Mail content & subject
            string mailContent = CreateRequestMailContent(orderLineItem, userFullName, approverFullName);
            // The subject is read with type request, LCID 1033 and key %MailSubject%;
            // GetItemString returns null when no single row matches, and that null is passed on as
            // the subject.
            string mailSubject = MailTemplateString.GetItemString(MailTemplateStringItem.MailType.request.ToString(), 1033, "%MailSubject%");

            // Send mail
            Logging.AddNew(LogType.SoftwareOrder, "Preparing to send mail. From: " + userMail + ", To: " + approverMail + ", Subject: " + mailSubject, LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
            Mail mail = new Mail(userMail, approverMail, mailSubject, mailContent); // Use ordering users Email address as the sender mail

            // Setting IsBodyHtml and BodyEncoding must happen before the thread starts, because
            // ThreadSendMail runs on the same Mail object.
            mail.IsBodyHtml = true; // Always create HTML mail - to preserve <br> tags
            // The request body is encoded as ISO-8859-1.
            mail.BodyEncoding = Encoding.GetEncoding("iso-8859-1");
            try
            {
                Logging.AddNew(LogType.SoftwareOrder, "Starting separate mail thread to free code.", LogLevel.Debug, GlobalSettings.ApplicationPoolUserName);
                // ThreadSendMail runs on a new thread, so this method returns before delivery; the
                // try block covers only creating and starting the thread, not errors raised inside
                // it.
                Thread thread = new Thread(mail.ThreadSendMail);
                thread.Priority = ThreadPriority.AboveNormal;
                thread.Name = "SendRequestMail|" + (user != null ? user.UserPrincipalName : orderUserName) + "|" + Guid.NewGuid().ToString() + "|Portal|false";
                // A background thread does not keep the process alive, so a send still running
                // when the process shuts down is cut off.
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception ex)
            {
                // A start failure is logged and swallowed, so the caller sees no error and cannot
                // tell that no mail went out.
                Logging.AddNew(LogType.SoftwareOrder, "Unable to send software request mail to software approver! Description: " + ex.Message, LogLevel.Error, GlobalSettings.ApplicationPoolUserName);
            }
        }

        /// <summary>
        /// Create mail content for software request mail
        /// </summary>
        /// <param name="orderLineItem">OrderLine item with informatjon about software being ordered</param>
        /// <param name="FullName">FullName of ordering user</param>
        /// <param name="AdminFullName">FullName of software order administrator</param>
        /// <returns>Mail content</returns>
        private string CreateRequestMailContent(OrderlineItem orderLineItem, string FullName, string AdminFullName)
        {
            // These defaults last only for values the lookups below do not set; the reason is
            // overwritten from the order line unconditionally.
            string orderedSoftwareReason = "No ordering reason specified by user";
            string orderedSoftwareDescription = "No description of software";
            string orderedSoftwareName = string.Empty;
            int orderedSoftwarePrice = 0;
            // Currency text from Settings; whether it goes before or after the price is decided by
            // SoftwareOrderCurrencyIsPrefixed further down.
            string currency = Settings.SoftwareOrderCurrency;
            // The link points at the order, not the order line.
            string orderUrl = GlobalSettings.BaseUrl + "/Pages/Software_Order/Order_Edit.aspx?ID=" + orderLineItem.OrdreId.ToString();
            orderedSoftwareReason = orderLineItem.Reason;

            // Software details are reached through the parent order's SoftwareId via the line's
            // OrdreId; if the order or the software is missing, the name stays empty, the price 0
            // and the description keeps its default.
            OrderItem orderItem = Order.GetItem(orderLineItem.OrdreId);
            if (orderItem != null)
            {
                SoftwareItem softwareItem = Software.GetItem(orderItem.SoftwareId);
                if (softwareItem != null)
                {
                    orderedSoftwareName = softwareItem.Name;
                    // An empty Description keeps the default text; a null one is not equal to
                    // string.Empty and is copied as is.
                    if (softwareItem.Description != string.Empty)
                        orderedSoftwareDescription = softwareItem.Description;
                    orderedSoftwarePrice = softwareItem.Price;
                }
            }

            // Create HTML mail content
            StringBuilder MailContentBuilder = new StringBuilder();
            MailContentBuilder.Append("<font face='verdana' size='2'>");
            // Every template text here uses type request and LCID 1033; a missing key gives null,
            // which AppendFormat renders as an empty string, leaving only the encoded name on the
            // line.
            MailContentBuilder.AppendFormat("{0} {1}<br/>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.request.ToString(), 1033, "Hello"), WebUtility.HtmlEncode(AdminFullName));
            MailContentBuilder.Append("<br/>");
            MailContentBuilder.AppendFormat("{0} {1}:<br/>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.request.ToString(), 1033, "The following software has been ordered by"), WebUtility.HtmlEncode(FullName));
            MailContentBuilder.Append("<br/>");
            MailContentBuilder.Append("<table width='500' cellspacing='0' cellpadding='3' style='border: 1px solid #000000;'>");
            MailContentBuilder.Append("  <tr height='22px'>");
            MailContentBuilder.AppendFormat("    <td bgcolor='#003366' style='border-bottom: 1px solid #000000; color: #FFFFFF;' align='left'><font face='verdana' size='2'><b>{0}</b></font></td>", WebUtility.HtmlEncode(orderedSoftwareName));
            // Example: currency EUR and price 250 give EUR250 when prefixed and 250 EUR otherwise;
            // the price is an int, so no decimals appear.
            if (Settings.SoftwareOrderCurrencyIsPrefixed)
                MailContentBuilder.AppendFormat("    <td bgcolor='#003366' style='border-bottom: 1px solid #000000; color: #FFFFFF;' align='right'><font face='verdana' size='2'><b>{0}{1}</b></font></td>", currency, orderedSoftwarePrice.ToString());
            else MailContentBuilder.AppendFormat("    <td bgcolor='#003366' style='border-bottom: 1px solid #000000; color: #FFFFFF;' align='right'><font face='verdana' size='2'><b>{0} {1}</b></font></td>", orderedSoftwarePrice.ToString(), currency);
            MailContentBuilder.Append("  </tr>");
            MailContentBuilder.Append("  <tr>");
            MailContentBuilder.Append("    <td colspan='2'><font face='verdana' size='1'>");
            // The user-entered reason is HTML-encoded like the names above, so markup in it shows
            // as text.
            MailContentBuilder.Append(WebUtility.HtmlEncode(orderedSoftwareReason));
            MailContentBuilder.Append("<br>");
            MailContentBuilder.Append("<br>");
            MailContentBuilder.AppendFormat("<b><u>{0}</u></b><br/>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.request.ToString(), 1033, "Software description"));
            MailContentBuilder.Append(orderedSoftwareDescription);
            MailContentBuilder.Append("    </font></td>");
            MailContentBuilder.Append("  </tr>");
            MailContentBuilder.Append("</table>");
            MailContentBuilder.Append("<br/>");
            // The link targets the order edit page for the order ID, so for order 42 it is BaseUrl
            // followed by /Pages/Software_Order/Order_Edit.aspx?ID=42.
            MailContentBuilder.AppendFormat("<a href='{0}'>{1}</a>", orderUrl, MailTemplateString.GetItemString(MailTemplateStringItem.MailType.request.ToString(), 1033, "Approve/Decline Orders"));
            MailContentBuilder.Append("</font>");
            
            return MailContentBuilder.ToString();
        }

        /// <summary>
        /// Sends software status mail to the user who has ordered software
        /// Note: this method starts a new thread and then calls the SendMail function in that thread
        /// </summary>
        /// <param name="orderID">OrderID of order to send status mail for</param>
        /// <param name="orderUserName">Username for the ordering user</param>
        /// <param name="approverUserName">Username for the approving user</param>
        public void SendSoftwareStatusMail(int orderID, string orderUserName, string approverUserName)
        {
            // Ordering user properties
            string userFullName = string.Empty;
            string userMail = string.Empty;
            string userPhone = string.Empty;
            string userDepartment = string.Empty;

            // Approver properties
            string approverFullName = string.Empty;
            string approverMail = string.Empty;
            string approverPhone = string.Empty;
            string approverDepartment = string.Empty;

            #region Find Ordering User
            // Order user properties
            string domain = string.Empty; 
            // Same backslash split as in the request mail, without any logging; this method writes
            // to the log only when the mail thread fails to start.
            string username = orderUserName; 
            if (orderUserName.Contains("\\"))
            {
                domain = orderUserName.Substring(0, orderUserName.IndexOf('\\'));
                username = orderUserName.Substring(orderUserName.LastIndexOf('\\') + 1);
            }

            // Get info for the domain the ordering user exists in
            DomainItem domainItem = null;
            if (domain.Contains(".")) // We have a FQDN
                domainItem = Domain.GetItem(domain);
            else domainItem = Domain.GetItemByNetBiosName(domain);

            // Setup AD connection
            PrincipalContext pc = null;
            // An unregistered domain makes domainItem null, and the directory lookup is then
            // skipped.
            if (domainItem == null)
                pc = null;
            else if (domainItem.UserName != string.Empty) // Use pass credentials
            {
                // Neither context creation nor the user lookup in this method is wrapped in
                // try/catch, so their errors reach the caller before any mail is built.
                pc = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName, DPAPICrypt.Decrypt(domainItem.UserPwd));
            } 
            else pc = new PrincipalContext(ContextType.Domain, domainItem.Name); // Use the app pool identity

            // Find details on ordering user
            UserPrincipal user = pc != null ? UserPrincipal.FindByIdentity(pc, username) : null;
            // Directory values are copied only when a principal is found; otherwise the empty
            // strings remain for the database fallback below.
            if (user != null)
            {
                userFullName = user.DisplayName;
                userMail = user.EmailAddress;
                userPhone = user.VoiceTelephoneNumber;
                DirectoryEntry de = user.GetUnderlyingObject() as DirectoryEntry;
                if (de != null)
                    if (de.Properties["department"] != null && de.Properties["department"].Count > 0)
                    {
                        userDepartment = de.Properties["department"][0].ToString();
                    }
            }
            #endregion

            #region Find Approver
            // Approver properties
            username = approverUserName; 
            // If approverUserName has no backslash, domain keeps the value parsed from
            // orderUserName, as in the request mail.
            if (approverUserName.Contains("\\"))
            {
                domain = approverUserName.Substring(0, approverUserName.IndexOf('\\'));
                username = approverUserName.Substring(approverUserName.LastIndexOf('\\') + 1);
            }

            // Get info for the domain the approver exists in
            domainItem = null;
            if (domain.Contains(".")) // We have a FQDN
                domainItem = Domain.GetItem(domain);
            else domainItem = Domain.GetItemByNetBiosName(domain);

            // Setup AD connection
            pc = null;
            // Credential choice mirrors the ordering-user block: no registered domain means no
            // context, a stored account name means explicit credentials, otherwise the process
            // identity.
            if (domainItem == null)
                pc = null;
            else if (domainItem.UserName != string.Empty) // Use pass credentials
            {
                pc = new PrincipalContext(ContextType.Domain, domainItem.Name, domainItem.UserName, DPAPICrypt.Decrypt(domainItem.UserPwd));
            }
            else pc = new PrincipalContext(ContextType.Domain, domainItem.Name); // Use the app pool identity

            // Find details on approver
            UserPrincipal approver = pc != null ? UserPrincipal.FindByIdentity(pc, username) : null;
            if (approver != null)
            {
                approverFullName = approver.DisplayName;
                approverMail = approver.EmailAddress;
                approverPhone = approver.VoiceTelephoneNumber;
                DirectoryEntry de = approver.GetUnderlyingObject() as DirectoryEntry;
                if (de != null)
                    if (de.Properties["department"] != null && de.Properties["department"].Count > 0)
                    {
                        approverDepartment = de.Properties["department"][0].ToString();
                    }


            }
            #endregion

            // Handle empty users
            if (user == null)
            {
                // Get ADUser object from Portal DB instead
                ADUserItem adUser = ADUser.GetItem(orderUserName); // Here we use username in DOMAIN\USERNAME format
                if (adUser == null) // Could not be found in Portal DB either
                {
                    adUser = new ADUserItem(Guid.Empty, "", "", orderUserName, "", "");
                    // With no record of the ordering user anywhere, the status mail is delivered
                    // to the admin address from Settings, and the greeting shows an empty name.
                    userMail = Settings.SoftwareOrderAdminEmail;
                    userFullName = "";
                }
                else
                {
                    // Name and mail are taken from the portal record; the name is trimmed so a
                    // missing first or last name leaves no stray space.
                    userFullName = (adUser.FirstName + " " + adUser.LastName).Trim();
                    userMail = adUser.Email;
                }
            }
            if (approver == null)
            {
                // Get ADUser object from Portal DB instead
                ADUserItem adUser = ADUser.GetItem(approverUserName); // Here we use username in DOMAIN\USERNAME format
                if (adUser == null) // Could not be found in Portal DB either
                {
                    adUser = new ADUserItem(Guid.Empty, "", "", approverUserName, "", "");
                    // With no record in either place, the system address is used as the
                    // sender.
                    adUser.Email = Settings.SoftwareOrderSystemEmail;
                    approverMail = adUser.Email;
                    approverFullName = "Software Order System";
                }
                else
                {
                    approverFullName = (adUser.FirstName + " " + adUser.LastName).Trim();
                    approverMail = adUser.Email;
                }
            }

            // Create mail
            string mailContent = CreateStatusMailContent(orderID, userFullName, 1033);
            // Subject and body both use type status with LCID 1033; CreateStatusMailContent
            // accepts any LCID, but this call passes 1033.
            string mailSubject = MailTemplateString.GetItemString(MailTemplateStringItem.MailType.status.ToString(), 1033, "%MailSubject%");

            // Send mail
            Mail mail = new Mail(approverMail, userMail, mailSubject, mailContent);
            // Compared with the request mail the addresses are swapped: the approver's address
            // takes the first argument and the ordering user's the second.
            mail.IsBodyHtml = true; // Always create HTML mail - to preserve <br> tags
            // The status body is encoded as UTF-7.
            mail.BodyEncoding = Encoding.GetEncoding("UTF-7");
            try
            {
                // Same pattern as the request mail: a background thread above normal priority
                // sends the mail, and this method does not wait for it.
                Thread thread = new Thread(mail.ThreadSendMail);
                thread.Priority = ThreadPriority.AboveNormal;
                thread.Name = "SendStatusMail|" + (user != null ? user.UserPrincipalName : orderUserName) + "|" + Guid.NewGuid().ToString() + "|Portal|false";
                thread.IsBackground = true;
                thread.Start();
            }
            catch (Exception ex)
            {
                // A start failure is logged under the approver's user name, unlike the request
                // mail, which logs under the application pool user.
                Logging.AddNew(LogType.SoftwareOrder, "Unable to send software status mail to user! Description: " + ex.Message, LogLevel.Error, approverUserName);
            }
        }

        /// <summary>
        /// Create mail content for software request mail
        /// </summary>
        /// <param name="orderID">Order item with information about software order and status</param>
        /// <param name="FullName">FullName of ordering user</param>
        /// <param name="LCID">LCID for languages</param>
        /// <returns>Mail content</returns>
        private string CreateStatusMailContent(int orderID, string FullName, int LCID)
        {
            // The table shows a single row for the order's software, with its icon chosen from the
            // order's Deleted flag.
            string orderedSoftwareName = string.Empty;
            bool orderDeleted = false;

            // If the order is not found, the software name stays empty and orderDeleted stays
            // false, so the row still shows the ok icon.
            OrderItem orderItem = Order.GetItem(orderID);
            IList<OrderlineItem> orderLines = OrderLine.GetFromOrderId(orderID);
            if (orderItem != null)
            {
                orderDeleted = orderItem.Deleted;
                SoftwareItem softwareItem = Software.GetItem(orderItem.SoftwareId);
                if (softwareItem != null)
                {
                    orderedSoftwareName = softwareItem.Name;
                }
            }

            // Create HTML mail content
            StringBuilder MailContentBuilder = new StringBuilder();
            MailContentBuilder.Append("<font face='verdana' size='2'>");
            // Texts here are looked up with the LCID parameter and type status; a missing key
            // renders as an empty string, as in the request body.
            MailContentBuilder.AppendFormat("{0} {1}<br/>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.status.ToString(), LCID, "Hello"), WebUtility.HtmlEncode(FullName));
            MailContentBuilder.Append("<br/>");
            MailContentBuilder.AppendFormat("{0}<br/>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.status.ToString(), LCID, "Your software order has been handled"));
            MailContentBuilder.Append("<br/>");
            MailContentBuilder.AppendFormat("{0}<br/>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.status.ToString(), LCID, "The status of each software request are listed below"));
            MailContentBuilder.Append("<br/>");
            MailContentBuilder.Append("<table width='500' cellspacing='0' cellpadding='3' style='border: 1px solid #000000;'>");
            MailContentBuilder.Append("  <tr height='22px'>");
            MailContentBuilder.AppendFormat("    <td colspan='2' bgcolor='#003366' style='border-bottom: 1px solid #000000; color: #FFFFFF;'><font face='verdana' size='2'><b>{0}</b></font></td>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.status.ToString(), LCID, "Ordered Software"));
            MailContentBuilder.Append("  </tr>");
            MailContentBuilder.Append("  <tr>");
            MailContentBuilder.AppendFormat("    <td><font face='verdana' size='2'>{0}</font></td>", WebUtility.HtmlEncode(orderedSoftwareName));
            // A deleted order shows delete.gif from the icons folder; any other order shows the
            // 16x16 ok.png.
            if (orderDeleted)
            {
                MailContentBuilder.Append("    <td align='right'><img src='" + GlobalSettings.BaseUrl + "/gfx/icons/delete.gif'></td>");
            }
            else
            {
                MailContentBuilder.Append("    <td align='right'><img src='" + GlobalSettings.BaseUrl + "/gfx/icons/16x16/ok.png'></td>");
            }
            MailContentBuilder.Append("  </tr>");
            MailContentBuilder.Append("</table>");
            MailContentBuilder.Append("<br/>");
            // {0} fills both the alt text and the visible label, so one template lookup serves
            // both; BaseUrl is concatenated into the format string itself rather than passed as an
            // argument.
            MailContentBuilder.AppendFormat("<img src='" + GlobalSettings.BaseUrl + "/gfx/icons/16x16/clear.png' alt='{0}' align='absmiddle'/> : {0}<br/>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.status.ToString(), LCID, "Rejected"));
            MailContentBuilder.AppendFormat("<img src='" + GlobalSettings.BaseUrl + "/gfx/icons/16x16/ok.png' alt='{0}' align='absmiddle'/> : {0}<br/>", MailTemplateString.GetItemString(MailTemplateStringItem.MailType.status.ToString(), LCID, "Approved"));
            MailContentBuilder.Append("</font>");
            
            return MailContentBuilder.ToString();
        }
    }
}
