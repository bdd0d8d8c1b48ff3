/*
 * Dialog that registers a new DNS server entry or edits an existing one, with its server name,
 * domain, administrator account and password. Page_Load reads the "id" query value into itemId,
 * where -1 means register mode, and on the first request fills the fields from DNS.GetItem in edit
 * mode. It also keeps the stored password in HiddenFieldPass. ButtonSave_Click runs ValidateInput,
 * which gathers every problem into one warning. It then turns an unchanged password back into
 * plain text, creates the record if GetItem finds none, assigns all fields, saves and closes the
 * window.
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System;
using Telerik.Web.UI;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

namespace GarneRel.UI.Pages.Settings
{
    public partial class DNS_AddEdit : BaseDialog
    {
        /// <summary>
        /// -1 marks register mode. Any parsed query value puts the page in edit mode, including 0.
        /// </summary>
        int itemId = -1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString.Count > 0)
            {
                // A failed TryParse sets itemId to 0, so it is reset to -1 to stay in register
                // mode.
                if (!Int32.TryParse(Request.QueryString["id"], out itemId)) itemId = -1;
                
            }

            if (!Page.IsPostBack)
            {
                if (itemId != -1)
                {
                    // Clears the fields first. The edit branch then fills them from the stored
                    // record.
                    LoadData();

                    DNSItem item = GarneRel.Core.DAL.DNS.GetItem(itemId);
                    HeaderTitle = "Edit DNS Server";
                    RadTextBoxServerName.Text = item.ServerName;
                    RadTextBoxDomain.Text = item.DomainName;
                    RadTextBoxAdmin.Text = item.UserName;
                    // The stored password is written into the rendered value attribute instead of
                    // Text. The hidden field keeps the same value so the save can tell whether the
                    // user retyped it.
                    RadTextBoxPassword.Attributes.Add("value", item.UserPwd);
                    HiddenFieldPass.Value = item.UserPwd;

                }
                else
                {
                    HeaderTitle = "Register DNS Server";
                    LoadData();
                }
                
                Session["Category"] = "Settings";
            }
        }

        private void LoadData()
        {
            RadTextBoxServerName.Text = "";
            RadTextBoxDomain.Text = "";
            RadTextBoxAdmin.Text = "";
            RadTextBoxPassword.Attributes.Add("value", "");
        }

        protected bool ValidateInput()
        {
            String serverName = RadTextBoxServerName.Text;
            String domain = RadTextBoxDomain.Text;
            String domainAdmin = RadTextBoxAdmin.Text;
            String pass = RadTextBoxPassword.Text;
            String hiddenPass = HiddenFieldPass.Value;
            // The ID of any record already using this server name. Editing record 5 with a name
            // owned by 5 passes, while a name owned by 7 is a duplicate. In register mode (-1) any
            // non-zero ID is a duplicate.
            int ID = GarneRel.Core.DAL.DNS.GetItemID(serverName);
            String msg = "";

            if (serverName == "")
            {
                msg += "DNS Server must be specified.";
            }
            else
            {
                if (ID != itemId && ID != 0)
                {
                    msg += "DNS Server '" + serverName + "' is already registered.";
                }
                else if (domain == "")
                {
                    msg += "Domain Name must be specified.";
                }
            }

            
            // A server whose name matches the local machine (ignoring case) may not have an
            // account. The fields are cleared after the warning, so saving again with them empty
            // passes.
            if (serverName.Equals(System.Environment.MachineName, StringComparison.OrdinalIgnoreCase))
            {
                if (!string.IsNullOrEmpty(domainAdmin))
                {
                    msg += "Since DNS is the same server as IIS, a separate account cannot be used. IIS Application Pool account will be used.";
                    RadTextBoxAdmin.Text = string.Empty;
                    RadTextBoxPassword.Text = string.Empty;
                }
            }
            else
            {
                // The account and password must be given together. For example, an account with an
                // empty password gives "Password must be specified."
                if (domainAdmin != "")
                {
                    if (pass == "")
                    {
                        msg += "Password must be specified.";
                    }
                }
                if (pass != "")
                {
                    if (domainAdmin == "")
                    {
                        msg += "Administrator Account must be specified.";
                    }
                }
            }


            if (msg != "")
            {
                // Messages are joined without separators into one warning, and nothing is saved.
                gui.ShowNotification(msg, RadAlertIconType.Warning, Page);
                return false;
            }
            else return true;
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            if (!ValidateInput()) return;

            String serverName = RadTextBoxServerName.Text;
            String domain = RadTextBoxDomain.Text;
            String domainAdmin = RadTextBoxAdmin.Text;
            String pass = RadTextBoxPassword.Text;
            String hiddenPass = HiddenFieldPass.Value;

            // If the password box still holds the stored value, the user did not retype it, so the
            // stored value is decrypted and the plain text is assigned. Retyped text is used as
            // entered.
            if (hiddenPass != "")
            {
                if (pass == hiddenPass)
                {
                    pass = DPAPICrypt.Decrypt(hiddenPass);
                }
            }

            try
            {
                // A null result, as expected in register mode, leads to AddNew. The fields are
                // then assigned to new and existing records alike before Save.
                DNSItem i = GarneRel.Core.DAL.DNS.GetItem(itemId);
                if (i == null)
                {
                    i = GarneRel.Core.DAL.DNS.AddNew(serverName, domain);
                }

                i.ServerName = serverName;
                i.DomainName = domain;
                i.UserName = domainAdmin;
                i.UserPwd = pass;

                i.Save();
            }
            catch (Exception ex)
            {
                // The error is logged and shown.
                Logging.AddNew(LogType.System, "Error in Presentation.DNS.SaveData. Error: " + ex.Message);
                gui.ShowNotification(ex.Message, RadAlertIconType.Error, Page);
            }

            // Runs after both success and the catch, so the dialog closes either way.
            GUI.CloseRadWindow(Page);
        }


        protected void btnCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
    }
}
