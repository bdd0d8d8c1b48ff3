/*
 * Backs a dialog for deployment settings: MDT integration and its database login, the collection
 * root folder, USMT backup locations, and which records are removed when a computer is deleted.
 * The controls sit inside RadPanelBarOSD items and are looked up again in each method rather than
 * kept in fields. On the first request LoadData copies Core.Settings into the controls.
 * ButtonSave_Click writes them back, turning MDT on only when a database server and name are
 * present. The root folder is chosen in a separate browse dialog, and its ID travels in a hidden
 * field.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using GarneRel.ConfigMgr;
using GarneRel.Core;
using GarneRel.UI.Controls;
using GarneRel.Core.DAL;
using static GarneRel.Core.Security;
using GarneRel.Core.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
    public partial class OSD : BaseDialog
    {
        #region Page_Load

        protected void Page_Load(object sender, EventArgs e)
        {
            // The login control's type is set on every request, before the IsPostBack branch, so
            // that SaveSettings during a postback acts as the MDT database login.
            SLQLogin SLQLogin1 = (SLQLogin)RadPanelBarOSD.FindItemByValue("Database").FindControl("SLQLogin1");
            SLQLogin1._type = SLQLogin.Type.MDT;

            if (!IsPostBack)
            {
                LoadData();
                Session["Category"] = "Settings";
            }
        }
        #endregion
        #region LoadData
        /// <summary>
        /// Any exception stops the remaining assignments and is shown as an error notification,
        /// leaving later controls at their markup values.
        /// </summary>
        private void LoadData()
        {
            try
            {
                CheckBox CheckBoxMDT = (CheckBox)RadPanelBarOSD.FindItemByValue("MDTEnbled").FindControl("CheckBoxMDT");
                CheckBox CheckBoxAllowInstall = (CheckBox)RadPanelBarOSD.FindItemByValue("Defaults").FindControl("CheckBoxAllowInstall");
                RadTextBox RadTextBoxOSImageRootFolder = (RadTextBox)RadPanelBarOSD.FindItemByValue("Defaults").FindControl("RadTextBoxOSImageRootFolder");
                CheckBox CheckBoxEnableUSMT = (CheckBox)RadPanelBarOSD.FindItemByValue("USMT").FindControl("CheckBoxEnableUSMT");
                RadTextBox RadTextBoxBackupLocation = (RadTextBox)RadPanelBarOSD.FindItemByValue("USMT").FindControl("RadTextBoxBackupLocation");
                RadTextBox RadTextBoxShare = (RadTextBox)RadPanelBarOSD.FindItemByValue("USMT").FindControl("RadTextBoxShare");
                RadTextBox RadTextBoxShareDir = (RadTextBox)RadPanelBarOSD.FindItemByValue("USMT").FindControl("RadTextBoxShareDir");
                SLQLogin SLQLogin1 = (SLQLogin)RadPanelBarOSD.FindItemByValue("Database").FindControl("SLQLogin1");

                CheckBox CheckBoxDeleteFromMDT = (CheckBox)RadPanelBarOSD.FindItemByValue("DeleteMethods").FindControl("CheckBoxDeleteFromMDT");
                CheckBox CheckBoxDeleteFromConfigMgr = (CheckBox)RadPanelBarOSD.FindItemByValue("DeleteMethods").FindControl("CheckBoxDeleteFromConfigMgr");
                CheckBox CheckBoxDeleteFromAD = (CheckBox)RadPanelBarOSD.FindItemByValue("DeleteMethods").FindControl("CheckBoxDeleteFromAD");
                CheckBox CheckBoxDeleteDNSRecord = (CheckBox)RadPanelBarOSD.FindItemByValue("DeleteMethods").FindControl("CheckBoxDeleteDNSRecord");

                HiddenFielOSRootFolderID.Value = Core.Settings.OSDRootCollection;
                int outid = 0;
                // The hidden field holds a folder ID. Its name is looked up only when the value
                // parses as an integer: "42" calls GetFolderName(42), while an empty or
                // non-numeric value leaves the text box unchanged.
                if (int.TryParse(HiddenFielOSRootFolderID.Value, out outid)) RadTextBoxOSImageRootFolder.Text = GarneRel.ConfigMgr.Query.GetFolderName(outid);

                CheckBoxMDT.Checked = Core.Settings.MDT_Enabled;
                CheckBoxAllowInstall.Checked = Core.Settings.MDT_AllowInstall;

                // Load SQL settings
                SLQLogin1.LoadSettings(Core.Settings.MDT_DBServer, Core.Settings.MDT_DBName, Core.Settings.MDT_DBAuthenticationMode, Core.Settings.MDT_DBUser, Core.Settings.MDT_DBPassword);

                CheckBoxEnableUSMT.Checked = Core.Settings.MDT_EnableUSMT;
                RadTextBoxBackupLocation.Text = Core.Settings.MDT_ComputerBackupLocation;
                RadTextBoxShare.Text = Core.Settings.MDT_BackupShare;
                RadTextBoxShareDir.Text = Core.Settings.MDT_BackupDirectory;

                // With MDT disabled, the delete-from-MDT box is disabled and shown unchecked
                // whatever value is stored.
                CheckBoxDeleteFromMDT.Enabled = Core.Settings.MDT_Enabled;
                if (Core.Settings.MDT_Enabled) CheckBoxDeleteFromMDT.Checked = Core.Settings.MDT_DeleteFromMDT; else CheckBoxDeleteFromMDT.Checked = false;
                CheckBoxDeleteFromConfigMgr.Checked = Core.Settings.MDT_DeleteFromConfigMgr;
                CheckBoxDeleteFromAD.Checked = Core.Settings.MDT_DeleteFromAD;
                CheckBoxDeleteDNSRecord.Checked = Core.Settings.DNS_DeleteOnComputerDelete;
            }
            catch (Exception ex)
            {
                string outMsg = "Error loading settings:\n" + ex.Message;
                gui.ShowNotification(outMsg, GarneRel.Core.GUI.RadAlertIconType.Error, this.Page);
            }
        }
        #endregion
        #region ButtonSave_Click
        protected void ButtonSave_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Controls are found again here because this page keeps no control fields; the IDs
                // must match those used in LoadData.
                CheckBox CheckBoxMDT = (CheckBox)RadPanelBarOSD.FindItemByValue("MDTEnbled").FindControl("CheckBoxMDT");
                CheckBox CheckBoxAllowInstall = (CheckBox)RadPanelBarOSD.FindItemByValue("Defaults").FindControl("CheckBoxAllowInstall");
                CheckBox CheckBoxEnableUSMT = (CheckBox)RadPanelBarOSD.FindItemByValue("USMT").FindControl("CheckBoxEnableUSMT");
                RadTextBox RadTextBoxBackupLocation = (RadTextBox)RadPanelBarOSD.FindItemByValue("USMT").FindControl("RadTextBoxBackupLocation");
                RadTextBox RadTextBoxShare = (RadTextBox)RadPanelBarOSD.FindItemByValue("USMT").FindControl("RadTextBoxShare");
                RadTextBox RadTextBoxShareDir = (RadTextBox)RadPanelBarOSD.FindItemByValue("USMT").FindControl("RadTextBoxShareDir");
                SLQLogin SLQLogin1 = (SLQLogin)RadPanelBarOSD.FindItemByValue("Database").FindControl("SLQLogin1");

                CheckBox CheckBoxDeleteFromMDT = (CheckBox)RadPanelBarOSD.FindItemByValue("DeleteMethods").FindControl("CheckBoxDeleteFromMDT");
                CheckBox CheckBoxDeleteFromConfigMgr = (CheckBox)RadPanelBarOSD.FindItemByValue("DeleteMethods").FindControl("CheckBoxDeleteFromConfigMgr");
                CheckBox CheckBoxDeleteFromAD = (CheckBox)RadPanelBarOSD.FindItemByValue("DeleteMethods").FindControl("CheckBoxDeleteFromAD");
                CheckBox CheckBoxDeleteDNSRecord = (CheckBox)RadPanelBarOSD.FindItemByValue("DeleteMethods").FindControl("CheckBoxDeleteDNSRecord");

                // The root collection is taken from the hidden field, not the text box, so only a
                // folder chosen through the browse dialog changes it.
                Core.Settings.OSDRootCollection = HiddenFielOSRootFolderID.Value.ToString();
                Core.Settings.MDT_AllowInstall = CheckBoxAllowInstall.Checked;

                // SaveSettings runs before the MDT check below, which reads
                // Core.Settings.MDT_DBServer and MDT_DBName.
                SLQLogin1.SaveSettings();

                if (CheckBoxMDT.Checked)
                {
                    // MDT is enabled only when both names are non-empty. Otherwise it stays off
                    // with a warning, but the remaining settings are still saved and "Settings
                    // saved!" follows the warning.
                    if (Core.Settings.MDT_DBServer != string.Empty && Core.Settings.MDT_DBName != string.Empty)
                    {
                        Core.Settings.MDT_Enabled = true;
                    }
                    else
                    {
                        Core.Settings.MDT_Enabled = false;
                        gui.ShowNotification("You need to set the name of the SQL server and the name of the MDT database in order to enable MDT integration", GarneRel.Core.GUI.RadAlertIconType.Warning, this.Page);
                    }
                }
                else
                {
                    Core.Settings.MDT_Enabled = false;
                }

                Core.Settings.MDT_EnableUSMT = CheckBoxEnableUSMT.Checked;
                Core.Settings.MDT_ComputerBackupLocation = RadTextBoxBackupLocation.Text;
                Core.Settings.MDT_BackupShare = RadTextBoxShare.Text;
                Core.Settings.MDT_BackupDirectory = RadTextBoxShareDir.Text;

                // This mirrors LoadData: with MDT off, the delete-from-MDT option is stored as
                // false and its box disabled, whatever the user ticked.
                CheckBoxDeleteFromMDT.Enabled = Core.Settings.MDT_Enabled;
                if (Core.Settings.MDT_Enabled)
                {
                    Core.Settings.MDT_DeleteFromMDT = CheckBoxDeleteFromMDT.Checked;
                }
                else
                {
                    Core.Settings.MDT_DeleteFromMDT = false;
                }

                Core.Settings.MDT_DeleteFromConfigMgr = CheckBoxDeleteFromConfigMgr.Checked;
                Core.Settings.MDT_DeleteFromAD = CheckBoxDeleteFromAD.Checked;


                Core.Settings.DNS_DeleteOnComputerDelete = CheckBoxDeleteDNSRecord.Checked;

                gui.ShowNotification("Settings saved!", GarneRel.Core.GUI.RadAlertIconType.OK, this.Page);
            }
            catch (Exception ex)
            {
                string outMsg = "Error saving settings:\n" + ex.Message;
                gui.ShowNotification(outMsg, GarneRel.Core.GUI.RadAlertIconType.Error, this.Page);
            }
        }
        #endregion

        protected void RadButtonOSImageRootFolder_Click(object sender, EventArgs e)
        {
            // The query string asks the browse dialog for collections, device collections and
            // folders with the "osdrootfolder" caller ID. "OnClientClose" is passed as the
            // client-side function name for handling the dialog's close.
            gui.OpenRadWindow("/dialogs/browsefolder.aspx?collections=true&devicecollections=true&folders=true&callerid=osdrootfolder", 470, 630, "Browse OS Deployment Collection root folder", true, "OnClientClose", this.Page);
        }
    }
}
