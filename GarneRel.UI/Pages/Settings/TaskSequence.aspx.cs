/*
 * Edits the task sequence settings held in Core.Settings: default manufacturer, name prefix,
 * program flags and advertisement flags. LoadData fills the boxes on the first request and shows
 * the two flag values as text. ButtonSave_Click writes the boxes back in order and parses both
 * flag boxes as unsigned integers. Any exception is caught and its message shown as an error
 * notification.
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
    public class TaskSequence : BaseDialog
    {
        #region "Controls"
        protected TextBox TextBoxDefaultManufacturer;
        
        protected TextBox TextBoxPreFix;
        protected TextBox TextBoxProgramFlags;
        protected TextBox TextBoxAdvertisementFlags;
        protected RadButton ButtonSave;
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // The if has no braces, so it covers only LoadData; the Session category line below
            // runs on every request, postbacks included.
            if (!IsPostBack)
                LoadData();
            Session["Category"] = "Settings";
            
        }

        private void LoadData()
        {
            try
            {
                TextBoxDefaultManufacturer.Text = Core.Settings.TaskSequenceDefaultManufacturer;
                TextBoxPreFix.Text = Core.Settings.TaskSequencePrefix;
                // Both flags round-trip as text: ToString here and uint.Parse on save, so they
                // must stay whole numbers from 0 to 4294967295.
                TextBoxProgramFlags.Text = Core.Settings.TSProgramFlags.ToString();
                TextBoxAdvertisementFlags.Text = Core.Settings.TSAdvertisementFlags.ToString();
            }
            catch (System.Exception ex)
            {
                string errorMsg = "Error loading settings:\n" + ex.Message;
                // A read failure leaves the later boxes at their markup defaults and shows the
                // error alert.
                gui.ShowNotification(errorMsg, RadAlertIconType.Error, Page, null, null);
            }
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                GarneRel.Core.Settings.TaskSequenceDefaultManufacturer = TextBoxDefaultManufacturer.Text;
                GarneRel.Core.Settings.TaskSequencePrefix = TextBoxPreFix.Text;

                // Manufacturer and prefix are already assigned before this parse; for example
                // "12a" here throws a FormatException, and the advertisement flags are left
                // unassigned.
                GarneRel.Core.Settings.TSProgramFlags = uint.Parse(TextBoxProgramFlags.Text);
                GarneRel.Core.Settings.TSAdvertisementFlags = uint.Parse(TextBoxAdvertisementFlags.Text);


                // Reached only when both flag boxes parsed.
                gui.ShowNotification("Settings saved !", RadAlertIconType.Information, Page, null, null);
            }
            catch (System.Exception ex)
            {
                string errorMsg = "Error saving settings:\n" + ex.Message;
                gui.ShowNotification(errorMsg, RadAlertIconType.Error, Page, null, null);

            }
        }

       
    }
}
