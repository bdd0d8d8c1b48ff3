/*
 * Lets the portal's system administrator group be set. The page shows the current
 * Core.Settings.SystemAdministratorGroup value on the first request. The save handler accepts the
 * entered name only if AccountManagement finds it as a group or, failing that, as a user. A name
 * found as neither leaves the setting unchanged and shows an error, and exceptions from the lookup
 * or the save are caught and shown as notifications.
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
using System.Text.RegularExpressions;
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
    public class Security : BaseDialog
    {
        #region "Controls"
        protected TextBox TextBoxSystemAdministratorGroup;
        
        
        protected RadButton ButtonSave;
        #endregion

        /// <summary>
        /// Loading only on the first request keeps the typed name from being replaced before
        /// ButtonSave_Click reads it.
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
                // A read failure leaves the box at its markup default and shows the error alert
                // instead.
                TextBoxSystemAdministratorGroup.Text = Core.Settings.SystemAdministratorGroup;
            }
            catch (System.Exception ex)
            {
                string errorMsg = "Error loading settings:\n" + ex.Message;
                gui.ShowNotification(errorMsg, RadAlertIconType.Error, Page, null, null);
            }
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                // The user lookup runs only when the group lookup fails; for example, a name that
                // exists only as a user passes the second check and is saved.
                if (!AccountManagement.GroupExists(TextBoxSystemAdministratorGroup.Text))
                {
                    if (!AccountManagement.UserExists(TextBoxSystemAdministratorGroup.Text))
                        {
                    gui.ShowNotification("The specified group or user could not be found in current AD!", RadAlertIconType.Error, Page, null, null);
                    // Returning here skips the assignment, so the stored value stays as it was.
                    return;
                        }
                }

                // Assigned only after one of the two lookups succeeded.
                GarneRel.Core.Settings.SystemAdministratorGroup = TextBoxSystemAdministratorGroup.Text;

                gui.ShowNotification("The Administrator Group has been saved! This change will take effect after the next restart of the Portal.", RadAlertIconType.OK, Page, null, null);
            }
            catch (System.Exception ex)
            {
                string errorMsg = "Error saving settings:\n" + ex.Message;
                gui.ShowNotification(errorMsg, RadAlertIconType.Error, Page, null, null);
            }
        }


      

    }
}
