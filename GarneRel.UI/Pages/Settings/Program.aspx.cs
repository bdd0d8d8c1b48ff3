/*
 * Edits the stored settings for the install, reinstall, uninstall, repair and patch operations,
 * plus a custom command line, on one settings page. On the first request Page_Load copies each
 * value from Core.Settings into its textbox. ButtonSave_Click writes the boxes back in the same
 * order and parses each flag box as an unsigned integer. The flag image buttons share one Command
 * handler: it picks a box by command name, registers a startup script that names that box, and
 * opens a flag dialog seeded with the box's current text. Load and save failures are caught and
 * shown as error notifications.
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
    public class Program : BaseDialog
    {
        #region "Controls"
        /// <summary>
        /// Each operation has a name box, a command line box and a flag box, except custom, which
        /// has no name box.
        /// </summary>
        protected TextBox TextBoxInstallProgramName;
        protected TextBox TextboxReinstallProgramName;
        protected TextBox TextBoxUninstallProgramName;
        protected TextBox TextBoxRepairProgramName;
        protected TextBox TextBoxPatchProgramName;

        protected TextBox TextBoxInstallCommandline;
        protected TextBox TextBoxReinstallCommandline;
        protected TextBox TextBoxUninstallCommandline;
        protected TextBox TextBoxRepairCommandLine;
        protected TextBox TextBoxPatchCommandLine;
        protected TextBox TextBoxCustomCommandLine;

        protected TextBox TextBoxInstallProgramFlag;
        protected ImageButton ImageButtonInstallProgramFlag;

        protected TextBox TextBoxReinstallProgramFlag;
        protected ImageButton ImageButtonReinstallProgramFlag;

        protected TextBox TextBoxUninstallProgramFlag;
        protected ImageButton ImageButtonUninstallProgramFlag;

        protected TextBox TextBoxRepairProgramFlag;
        protected ImageButton ImageButtonRepairProgramFlag;

        protected TextBox TextBoxPatchProgramFlag;
        protected ImageButton ImageButtonPatchProgramFlag;

        protected TextBox TextBoxCustomProgramFlag;
        protected ImageButton ImageButtonCustomProgramFlag;

        protected RadButton ButtonSave;
        #endregion

        /// <summary>
        /// Loading only when the request is not a postback keeps the stored settings from
        /// overwriting what the user typed before ButtonSave_Click reads the boxes.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadData();
                // Set once on the first request; later postbacks leave the session value as it is.
                Session["Category"] = "Settings";
            }
        }

        private void LoadData()
        {
            try
            {
                TextBoxInstallProgramName.Text = Core.Settings.InstallProgramName;
                TextBoxInstallCommandline.Text = Core.Settings.InstallCommandLine;
                // Flags are shown through ToString and read back with uint.Parse on save, so the
                // box must hold a whole number from 0 to 4294967295 to save again.
                TextBoxInstallProgramFlag.Text = Core.Settings.InstallProgramFlags.ToString();

                TextboxReinstallProgramName.Text = Core.Settings.ReinstallProgramName;
                TextBoxReinstallCommandline.Text = Core.Settings.ReinstallCommandLine;
                TextBoxReinstallProgramFlag.Text = Core.Settings.ReinstallProgramFlags.ToString();

                TextBoxUninstallProgramName.Text = Core.Settings.UninstallProgramName;
                TextBoxUninstallCommandline.Text = Core.Settings.UninstallCommandLine;
                TextBoxUninstallProgramFlag.Text = Core.Settings.UninstallProgramFlags.ToString();

                TextBoxRepairProgramName.Text = Core.Settings.RepairProgramName;
                TextBoxRepairCommandLine.Text = Core.Settings.RepairCommandLine;
                TextBoxRepairProgramFlag.Text = Core.Settings.RepairProgramFlags.ToString();

                TextBoxPatchProgramName.Text = Core.Settings.PatchProgramName;
                TextBoxPatchCommandLine.Text = Core.Settings.PatchCommandLine;
                TextBoxPatchProgramFlag.Text = Core.Settings.PatchProgramFlags.ToString();

                // Custom has no program name setting, so only its command line and flags are
                // loaded.
                TextBoxCustomCommandLine.Text = Core.Settings.CustomCommandLine;
                TextBoxCustomProgramFlag.Text = Core.Settings.CustomProgramFlags.ToString();
            }
            catch (System.Exception ex)
            {
                string errorMsg = "Error loading settings:\n" + ex.Message;
                // If a read fails part way, the boxes filled before it keep their values and the
                // rest stay at their markup defaults; the page still renders with the alert.
                gui.ShowNotification(errorMsg, RadAlertIconType.Error, Page, null, null);
            }
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                // Settings are assigned one at a time in this order, so a failure further down
                // leaves the earlier assignments already made.
                GarneRel.Core.Settings.InstallProgramName = TextBoxInstallProgramName.Text;
                GarneRel.Core.Settings.InstallCommandLine = TextBoxInstallCommandline.Text;
                // uint.Parse throws on empty text, non-digits or values over 4294967295; for
                // example "abc" in the patch flag box stops the save after the patch name and
                // command line, with the earlier operations already assigned.
                Core.Settings.InstallProgramFlags = uint.Parse(TextBoxInstallProgramFlag.Text);

                GarneRel.Core.Settings.ReinstallProgramName = TextboxReinstallProgramName.Text;
                GarneRel.Core.Settings.ReinstallCommandLine = TextBoxReinstallCommandline.Text;
                Core.Settings.ReinstallProgramFlags = uint.Parse(TextBoxReinstallProgramFlag.Text);

                GarneRel.Core.Settings.UninstallProgramName = TextBoxUninstallProgramName.Text;
                GarneRel.Core.Settings.UninstallCommandLine = TextBoxUninstallCommandline.Text;
                Core.Settings.UninstallProgramFlags = uint.Parse(TextBoxUninstallProgramFlag.Text);

                GarneRel.Core.Settings.RepairProgramName = TextBoxRepairProgramName.Text;
                GarneRel.Core.Settings.RepairCommandLine = TextBoxRepairCommandLine.Text;
                Core.Settings.RepairProgramFlags = uint.Parse(TextBoxRepairProgramFlag.Text);


                GarneRel.Core.Settings.PatchProgramName = TextBoxPatchProgramName.Text;
                GarneRel.Core.Settings.PatchCommandLine = TextBoxPatchCommandLine.Text;
                Core.Settings.PatchProgramFlags = uint.Parse(TextBoxPatchProgramFlag.Text);

                GarneRel.Core.Settings.CustomCommandLine = TextBoxCustomCommandLine.Text;
                Core.Settings.CustomProgramFlags = uint.Parse(TextBoxCustomProgramFlag.Text);

                // Reached only when every flag box parsed, so this message means all fields were
                // assigned.
                gui.ShowNotification("Settings saved!", RadAlertIconType.Information, Page, null, null);
            }
            catch (System.Exception ex)
            {
                string errorMsg = "Error saving settings:\n" + ex.Message;
                // Any parse or setter exception lands here, and its message is shown after the
                // "Error saving settings:" prefix.
                gui.ShowNotification(errorMsg, RadAlertIconType.Error, Page, null, null);
            }
        }



        /// <summary>
        /// All flag image buttons route here, and the button's CommandName selects which flag box
        /// supplies the dialog's value and receives the script target.
        /// </summary>
        protected void ImageButtonProgramFlag_Command(object sender, CommandEventArgs e)
        {
            string label = "";
            string value = "";
            string js = "";

            // Lower-casing lets "Install" and "install" both match the case labels.
            switch (e.CommandName.ToLower())
            {
                case "install":
                    label = "Install Program Flag";
                    value = TextBoxInstallProgramFlag.Text;
                    // Replacing '$' with '_' turns the UniqueID into an underscore-separated id;
                    // for example "ctl00$Main$TextBoxInstallProgramFlag" becomes
                    // "ctl00_Main_TextBoxInstallProgramFlag", which is written into the client
                    // variable HiddenJsRetVal.
                    js = "HiddenJsRetVal=\'" + TextBoxInstallProgramFlag.UniqueID.Replace("$", "_") + "\'";
                    break;
                case "reinstall":
                    label = "Reinstall Program Flag";
                    value = TextBoxReinstallProgramFlag.Text;
                    js = "HiddenJsRetVal=\'" + TextBoxReinstallProgramFlag.UniqueID.Replace("$", "_") + "\'"; ;
                    break;
                case "uninstall":
                    label = "Uninstall Program Flag";
                    value = TextBoxUninstallProgramFlag.Text;
                    js = "HiddenJsRetVal=\'" + TextBoxUninstallProgramFlag.UniqueID.Replace("$", "_") + "\'"; ;
                    break;
                case "repair":
                    label = "Repair Program Flag";
                    value = TextBoxRepairProgramFlag.Text;
                    js = "HiddenJsRetVal=\'" + TextBoxRepairProgramFlag.UniqueID.Replace("$", "_") + "\'"; ;
                    break;
                case "patch":
                    label = "Patch Program Flag";
                    value = TextBoxPatchProgramFlag.Text;
                    js = "HiddenJsRetVal=\'" + TextBoxPatchProgramFlag.UniqueID.Replace("$", "_") + "\'"; ;
                    break;
                // No AppV flag box is declared among the controls, so this case reads from the
                // patch flag box and names it as the target.
                case "appv":
                    label = "AppV Program Flag";
                    value = TextBoxPatchProgramFlag.Text;
                    js = "HiddenJsRetVal=\'" + TextBoxPatchProgramFlag.UniqueID.Replace("$", "_") + "\'"; ;
                    break;
                case "custom":
                    label = "Custom Program Flag";
                    value = TextBoxCustomProgramFlag.Text;
                    js = "HiddenJsRetVal=\'" + TextBoxCustomProgramFlag.UniqueID.Replace("$", "_") + "\'"; ;
                    break;

            }
            // For a command name that matches no case, label, value and js stay empty, so the
            // script tag has an empty body.
            string jsstring = string.Format("<script language='javascript'>{0}</script>", js);
            // RegisterStartupScript keeps only the first script per type and key in a request, so
            // a second registration under "HiddenJs" in the same request is ignored.
            this.Page.ClientScript.RegisterStartupScript(typeof(string), "HiddenJs", jsstring);





            this.VisibleDuringInit = true;
            // The dialog gets the current flag text and the label through the query string and
            // opens at 700 by 530.
            gui.OpenDialogWithRetVal("/dialogs/ProgramFlag.aspx?value=" + value + "&label=" + label, 700, 530, "window", false, false);
        }

    }
}
