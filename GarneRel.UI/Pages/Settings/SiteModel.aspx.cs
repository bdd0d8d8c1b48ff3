/*
 * Backs a settings page derived from BasePage rather than BaseDialog, with a site group box, a
 * site drop-down, members and collection boxes and a save button. Page_Load runs LoadData and sets
 * the Session category on the first request only. The save handler reports its outcome through a
 * notification, and any exception caught during load or save is shown as an error alert carrying
 * its message.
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
using PortalRBC.Auditing.Model;
using static GarneRel.Core.GUI;

namespace GarneRel.UI.Pages.Settings
{
    public class SiteModel : BasePage
    {
        #region "Controls"
        protected TextBox TextBoxSiteGroup;
        protected DropDownList DropDownListSite;
        protected TextBox TextBoxMembers;
        protected TextBox TextBoxCollection;
        
        protected Button ButtonSave;
        #endregion

        /// <summary>
        /// Postbacks skip LoadData, so values entered on the page are not reset before the save
        /// handler runs.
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

            }
            catch (System.Exception ex)
            {
                string errorMsg = "Error loading settings:\n" + ex.Message;
                // The caught exception's message follows the "Error loading settings:" prefix in
                // the alert.
                gui.ShowNotification(errorMsg, RadAlertIconType.Error, Page, null, null);
            }
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                gui.ShowNotification("Settings saved!", RadAlertIconType.Information, Page, null, null);
            }
            catch (System.Exception ex)
            {
                string errorMsg = "Error saving settings:\n" + ex.Message;
                // Errors from the save path are reported the same way, with an "Error saving
                // settings:" prefix.
                gui.ShowNotification(errorMsg, RadAlertIconType.Error, Page, null, null);
            }
        }

        protected void DropDownListSite_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
    }
}
