/*
 * Edits the software order settings: the currency text and whether it is prefixed, the
 * administrator and system email addresses, whether mail is used, and the subjects of the request
 * and status mails. Plain values go through Core.Settings. The subjects are read from and written
 * to mail template string items, looked up by mail type, locale 1033 and the "%MailSubject%" key.
 * Page_Load fills the controls on the first request only, and ButtonSave_Click writes them back in
 * order and reports success, or the caught exception's message, as a notification.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using GarneRel.UI;
using System.Web.UI.WebControls.Expressions;
using System.ServiceModel.Activation;
using System.Management;
using System.Security.AccessControl;
using System.DirectoryServices;
using System.Data.OleDb;
using System.Net.Security;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using System.Security;
using System.Dynamic;
using PortalRBC;
using GarneRel.Core;
using GarneRel.Core.Notifications;
using GarneRel.Core.Powershell;
using GarneRel.Core.WMI;
using GarneRel.Controls.Base;
using GarneRel.Core.UI;
using GarneRel.Core.Web;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ApplicationManagement.Msi;
using Microsoft.ConfigurationManagement.ApplicationManagement.Serialization;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using static GarneRel.Core.GUI;
using System.Web.UI.WebControls.Expressions;
using PortalRBC.Auditing.Model;

namespace GarneRel.UI.Pages.Settings
{
    public class SoftwareOrder : BaseDialog
    {
        #region "Controls"
        protected Telerik.Web.UI.RadCodeBlock RadCodeBlock1;
        protected TextBox TextBoxCurrency;
        protected CheckBox CheckBoxCurrencyPrefixed;
        
        protected TextBox TextBoxAdministratorEmail;
        protected TextBox TextBoxSystemEmail;
        protected CheckBox CheckBoxUseMail;
        protected TextBox TextBoxRequestMailSubject;
        protected TextBox TextBoxStatusMailSubject;
        
        protected RadButton ButtonSave;
        protected Label LabelInformation;
        #endregion

        /// <summary>
        /// Postbacks skip LoadData so the edited values survive until ButtonSave_Click reads them.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadData();
                Session["Category"] = "Settings";
            }
        }

        private void LoadData()
        {
            try
            {
                TextBoxCurrency.Text = GarneRel.Core.Settings.SoftwareOrderCurrency;
                // The checkbox mirrors the stored flag for whether the currency text goes before
                // the amount.
                CheckBoxCurrencyPrefixed.Checked = GarneRel.Core.Settings.SoftwareOrderCurrencyIsPrefixed;

                TextBoxAdministratorEmail.Text = GarneRel.Core.Settings.SoftwareOrderAdminEmail;
                TextBoxSystemEmail.Text = GarneRel.Core.Settings.SoftwareOrderSystemEmail;
                CheckBoxUseMail.Checked = GarneRel.Core.Settings.SoftwareOrderUseMail;

                // Both subjects are read for locale 1033 under the "%MailSubject%" key. The
                // request-subject box is filled from the request template, and the
                // status-subject box from the status template.
                TextBoxRequestMailSubject.Text = GarneRel.Core.SoftwareOrder.MailTemplateString.GetItemString(Core.SoftwareOrder.MailTemplateStringItem.MailType.request.ToString(), 1033, "%MailSubject%");
                TextBoxStatusMailSubject.Text = GarneRel.Core.SoftwareOrder.MailTemplateString.GetItemString(Core.SoftwareOrder.MailTemplateStringItem.MailType.status.ToString(), 1033, "%MailSubject%");
            }
            catch (System.Exception ex)
            {
                string errorMsg = "Error loading settings:\n" + ex.Message;
                // A failure part way leaves the controls set before it filled and the rest at
                // their markup defaults.
                gui.ShowNotification(errorMsg, RadAlertIconType.Error, Page, null, null);
            }
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                GarneRel.Core.Settings.SoftwareOrderCurrency = TextBoxCurrency.Text;
                // Plain settings are assigned first, so they are already applied if a template
                // lookup or save below throws.
                GarneRel.Core.Settings.SoftwareOrderCurrencyIsPrefixed = CheckBoxCurrencyPrefixed.Checked;

                GarneRel.Core.Settings.SoftwareOrderAdminEmail = TextBoxAdministratorEmail.Text;
                GarneRel.Core.Settings.SoftwareOrderSystemEmail = TextBoxSystemEmail.Text;
                GarneRel.Core.Settings.SoftwareOrderUseMail = CheckBoxUseMail.Checked;

                // The request subject is stored both as a plain setting and in the request
                // template item below.
                GarneRel.Core.Settings.SoftwareOrderRequestMailSubject = TextBoxRequestMailSubject.Text;

                // GetItem can return null, and then the status subject box is not written
                // anywhere; the success message still follows.
                Core.SoftwareOrder.MailTemplateStringItem statusMailSubjectItem = GarneRel.Core.SoftwareOrder.MailTemplateString.GetItem(Core.SoftwareOrder.MailTemplateStringItem.MailType.status.ToString(), 1033, "%MailSubject%");
                if (statusMailSubjectItem != null)
                {
                    statusMailSubjectItem.LocalizedString = TextBoxStatusMailSubject.Text;
                    // Save runs only after the new text is set, so the item is saved with the
                    // edited subject.
                    statusMailSubjectItem.Save();
                }

                // If saving the status item throws, execution jumps to the catch and this request
                // item is not updated.
                Core.SoftwareOrder.MailTemplateStringItem RequestAcceptedMailSubjectItem = GarneRel.Core.SoftwareOrder.MailTemplateString.GetItem(Core.SoftwareOrder.MailTemplateStringItem.MailType.request.ToString(), 1033, "%MailSubject%");
                if (RequestAcceptedMailSubjectItem != null)
                {
                    // The request item takes the request-subject box, which matches the
                    // pairing used when loading.
                    RequestAcceptedMailSubjectItem.LocalizedString = TextBoxRequestMailSubject.Text;
                    // As with the status item, a null lookup skips this save without any message.
                    RequestAcceptedMailSubjectItem.Save();
                }

                // Shown whenever no exception occurred, including when one or both template items
                // were not found.
                gui.ShowNotification("Settings saved!", RadAlertIconType.Information, Page, null, null);
            }
            catch (System.Exception ex)
            {
                string errorMsg = "Error saving settings:\n" + ex.Message;
                gui.ShowNotification(errorMsg, RadAlertIconType.Error, Page, null, null);                
            }
        }


        
    }
}
