/*
 * Dialog page that creates or edits a domain record with a name, a NetBIOS name and an
 * administrator account with a password, picked by the id query value. On first load, LoadData
 * clears the fields, reads the ConfigMgr sites and, through NotifySiteAccess, warns about site
 * servers whose domain suffix has no saved domain entry with an administrator account. Saving
 * validates the fields, resolves the password against the hidden stored value, writes the record,
 * refreshes the application-wide Domains list and closes the dialog window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Security.Cryptography;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using GarneRel.Core.UI;
using Telerik.Web.UI;
using GarneRel.Core.TaskScheduler;


namespace GarneRel.UI.Pages.Settings
{
    using Query = GarneRel.ConfigMgr.Query;
    public partial class Domain_AddEdit : BaseDialog
    {
        #region Page events

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString.Count > 0)
            {
                // A missing or non-numeric id sets itemId to -1, which the later steps treat as
                // create mode.
                if (!int.TryParse(Request.QueryString["id"], out itemId)) itemId = -1;
            }

            if (!IsPostBack)
            {
                if (itemId != -1)
                {
                    // LoadData runs first because it blanks the text boxes; the edit values filled
                    // in below would otherwise be overwritten.
                    LoadData();
                    var domain = GarneRel.Core.DAL.Domain.GetItem(itemId);

                    base.HeaderTitle = "Edit Domain";

                    RadTextBoxDomainName.Text = domain.Name;
                    RadTextBoxNetbiosDomainName.Text = domain.NetBiosName;
                    RadTextBoxAdmin.Text = domain.UserName;
                    // The stored password goes only into the hidden field, not the password box;
                    // ButtonSave_Click passes this value to DPAPICrypt.Decrypt, so it holds the
                    // saved form of the password.
                    HiddenFieldPass.Value = domain.UserPwd;
                }
                else
                {
                    base.HeaderTitle = "Create Domain";
                    LoadData();
                }

                Session["Category"] = "Settings";
            }
        }

        #endregion

        #region load/save

        /// <summary>
        /// Resets the inputs and fills sites, which GetSiteServersWithNoAccess reads, so the query
        /// has to come before NotifySiteAccess.
        /// </summary>
        private void LoadData()
        {
            RadTextBoxDomainName.Text = "";
            RadTextBoxNetbiosDomainName.Text = "";
            RadTextBoxAdmin.Text = "";
            RadTextBoxPassword.Attributes.Add("value", "");

            sites = Query.GetSites();

            NotifySiteAccess();
        }

        #endregion

        #region Inputvalidation

        protected bool ValidateInput()
        {
            var domainName = RadTextBoxDomainName.Text;
            var netbiosDomainName = RadTextBoxNetbiosDomainName.Text;
            var admin = RadTextBoxAdmin.Text;
            var pass = RadTextBoxPassword.Text;
            var passHidden = HiddenFieldPass.Value;
            // GetItemID gives the id of a domain already using this name; 0 is taken as no match,
            // and a match equal to itemId is the record being edited.
            int iid = GarneRel.Core.DAL.Domain.GetItemID(domainName);

            String errorMessage = "";

            // All failures are appended to one string and shown together in a single notification.
            if (domainName == "")
            {
                errorMessage += "Domain Name must be specified.";
            }
            else
            {
                if (iid != itemId && iid != 0)
                    errorMessage += "Domain Name '" + domainName + "' already exists.";
                else if (netbiosDomainName == "")
                    errorMessage += "NetBIOS Domain Name must be specified.";
            }
            if (admin != "")
            {
                // A password is required with an administrator only when creating; on edit, an
                // empty box keeps the stored password.
                if (pass == "" && itemId == -1)
                    errorMessage += "Password must be specified.";
            }

            if (pass != "")
            {
                if (admin == "")
                    errorMessage += "Administrator Account must be specified.";
            }

            if (errorMessage != "")
            {
                gui.ShowNotification(errorMessage, RadAlertIconType.Warning, Page, null, null);
                return false;
            }

            return true;
        }

        #endregion

        #region Actions

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            if (!ValidateInput()) return;

            var domainName = RadTextBoxDomainName.Text;
            var netbiosDomainName = RadTextBoxNetbiosDomainName.Text;
            var admin = RadTextBoxAdmin.Text;
            var pass = RadTextBoxPassword.Text;
            var passHidden = HiddenFieldPass.Value;

            // When a stored password exists, an empty box or one equal to the decrypted stored
            // value resolves to the stored password; any other input becomes the new password,
            // e.g. stored 'abc' with typed '' gives 'abc', typed 'xyz' gives 'xyz'.
            if (passHidden != "")
            {
                if (pass == "" || pass == DPAPICrypt.Decrypt(passHidden))
                pass = DPAPICrypt.Decrypt(passHidden);
            }

            try
            {
                var domain = GarneRel.Core.DAL.Domain.GetItem(itemId);
                // GetItem returns null for itemId -1 or an unknown id, so a new record is added
                // here and then filled like an existing one.
                if (domain == null) domain = GarneRel.Core.DAL.Domain.AddNew(domainName, netbiosDomainName);

                domain.Name = domainName;
                domain.NetBiosName = netbiosDomainName;
                domain.UserName = admin;
                // An empty password leaves UserPwd as it was.
                if (!string.IsNullOrEmpty(pass)) domain.UserPwd = pass;
                domain.Save();

                //Update domains collection in App variable.
                HttpContext.Current.Application.Lock();
                // The Application lock keeps other requests from touching the shared Domains list
                // while it is replaced with a fresh copy that includes this save.
                HttpContext.Current.Application["Domains"] = GarneRel.Core.DAL.Domain.GetAll();
                HttpContext.Current.Application.UnLock();

            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Presentation.Domain.SaveData. Error: " + ex.Message);
                gui.ShowNotification(ex.Message, RadAlertIconType.Warning, Page, null, null);
            }

            // This sits after the try and catch, so the window closes whether or not the save
            // succeeded.
            GUI.CloseRadWindow(Page);
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
        #endregion

        #region NoAccess sitenotification functions and variables

        private int itemId = -1;
        private DataTable sites = null;
        /// <summary>
        /// Read when the page object is built, so it reflects the saved domains at the start of
        /// each request.
        /// </summary>
        private IList<DomainItem> domains = GarneRel.Core.DAL.Domain.GetAll();

        private List<string> GetSiteServersWithNoAccess()
        {
            List<string> serversWithNoAccess = new List<string>();
            // With zero or one saved domain the check is skipped and an empty list is returned.
            if (domains.Count <= 1)
            {
                return serversWithNoAccess; //If you only have one domain, then there cnanot exist sitServers without access.
            }
            try
            {
                //Check each site-server FQDN agains list of domains to see if domain is handled.

                // Loop through configmgr sites
                foreach (DataRow row in sites.Rows)
                {
                    var siteServer = row["ServerName"].ToString();
                    var sitename = row["SiteName"].ToString();
                    var siteCode = row["SiteCode"].ToString();

                    // Only the first remote name is used as the server's FQDN.
                    List<string> serverFQDNList = Query.GetSiteServerRemoteNames(siteCode, siteServer);

                    if (serverFQDNList.Count > 0) //If site has a FQDN.
                    {
                        string domain = ExtractDomain(serverFQDNList[0]);
                        if (domain != "") //If client has a domain.
                        {
                            bool hasAccess = false;
                            // Loop through added domains
                            foreach (var d in domains)
                            {
                                // Any saved domain with the same name, ignoring case, and a
                                // non-empty UserName grants access; a server whose domain matches
                                // no saved domain at all is reported too.
                                if (d.Name.Equals(domain, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    if (d.UserName != "")
                                        hasAccess = true;
                                }
                            }
                            if (!hasAccess)
                                serversWithNoAccess.Add("server:'" + siteServer + "'   name:'" + sitename + "'   FQDN:'" + serverFQDNList[0] + "'");
                        }
                    }
                } //foreach


            }
            catch (Exception e)
            {
                // Errors are only logged, so the entries gathered so far are still returned.
                Logging.AddNew(LogType.System, "Error in Presentation.Domain.GetSiteServersWithNoAccess. Error: " + e.Message);
            }
            return serversWithNoAccess;
        }

        /// <summary>
        /// Returns everything after the first dot: 'srv01.corp.local' gives IndexOf 5, pos 6 and
        /// 'corp.local'; 'srv01' gives pos 0 and '.local' gives pos 1, both returning an empty
        /// string.
        /// </summary>
        private string ExtractDomain(string server)
        {
            try
            {
                var pos = server.IndexOf(".") + 1;
                if (pos > 1)
                    return server.Substring(pos);
                else
                    return "";
            }
            catch (Exception e)
            {
                Logging.AddNew(LogType.System, "Error in Presentation.Domain.ExtractDomain. Error: " + e.Message);
            }
            return "";
        }

        #endregion

        #region NoAccess Sitenotification

        private void NotifySiteAccess()
        {
            try
            {
                //Check if there are any sitesystems with added domain, but no set useraccessto that domain.
                var serversWithNoAccess = GetSiteServersWithNoAccess();
                string hits = "";
                foreach (var server in serversWithNoAccess)
                {
                    // Entries are joined with line breaks, and the whole text is lowercased before
                    // it is shown.
                    hits += server + "</br>";
                }
                if (hits != "")
                {
                    // The notification control belongs to the master page, which has to be a
                    // GarneRel.UI.Page for this cast to succeed.
                    GarneRel.UI.Page page = (GarneRel.UI.Page)Page.Master;
                    RadNotification radNot = page.Notification();
                    radNot.Text = hits.ToLower();
                    radNot.Title = "These sites has no user access !";
                    radNot.Width = Unit.Pixel(350);
                    radNot.Show();
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "Error in Presentation.Domain.NotifySiteAccess. Error: " + ex.Message);
            }
        }
        #endregion
    }
}
