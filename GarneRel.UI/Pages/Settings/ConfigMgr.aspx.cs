/*
 * Edits the Configuration Manager settings. LoadData copies stored values from Core.Settings into
 * the form controls on first load. ButtonSave_Click writes the control values back and asks the
 * SLQLogin1 control to save its own database login fields. Page_Load sets the login control's type
 * on every request, before either load or save runs. Errors while loading or saving are caught and
 * shown to the user as notifications instead of propagating.
 */
using System;
using System.Linq;

using Telerik.Web.UI;
using System.Web.SessionState;

using GarneRel.Core;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using GarneRel.Core.Interfaces;
using static GarneRel.Core.Security;
using GarneRel.Core.Common;
using GarneRel.UI.Controls;

namespace GarneRel.UI.Pages.Settings
{
    public partial class ConfigMgr : GarneRel.Core.UI.BaseDialog
    {
        #region Page-Events
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set on each request, postbacks included, so the type is in place before LoadSettings
            // or SaveSettings is called later in the request.
            SLQLogin1._type = SLQLogin.Type.ConfigMgr;

            if (!Page.IsPostBack)
            {
                LoadData();
                // Mark where we came from for the side navigation
                Session["Category"] = "Settings";
            }
        }

        private void LoadData()
        {
            try
            {
                TextBoxSCCMServer.Text = Core.Settings.ConfigMgr_Server;

                string rerun = Core.Settings.ConfigMgr_RerunMethod;
                
                // The query-type combo must contain both "WQL" and "Direct" items. FindItemByValue
                // returns null for a missing item, and the resulting exception is reported by the
                // catch below.
                if (Core.Settings.UseWQLQueries)
                    RadComboBoxQueryType.Items.FindItemByValue("WQL").Selected = true;
                else
                    RadComboBoxQueryType.Items.FindItemByValue("Direct").Selected = true;


                SLQLogin1.LoadSettings(Core.Settings.ConfigMgr_DBServer, Core.Settings.ConfigMgr_DBName, Core.Settings.ConfigMgr_DBAuthenticationMode, Core.Settings.ConfigMgr_DBUser, Core.Settings.ConfigMgr_DBPassword);

                CheckBoxUserRBAC.Checked = Core.Settings.ConfigMgr_UseRBAC;

                // AD Queries             
                int interval = Core.Settings.ADGroupQueryIntervalValue;;
                // A stored interval of 0 is treated as unset and shown as 24. Combined with an
                // empty interval type, the form then displays 24 hours.
                if (interval == 0)
                    interval = 24;

                RadMaskedTextBoxInterval.Text = interval.ToString();

                string intervalType = Core.Settings.ADGroupQueryIntervalType;
                if (intervalType == string.Empty)
                    intervalType = "hours";

                RadComboBoxItem item = RadComboBoxInterval.Items.FindItemByValue(intervalType);
                // Unlike the query-type combo, a missing interval-type item is tolerated and
                // leaves the combo's current selection.
                if (item != null)
                    item.Selected = true;


                RadTextBoxCustomRBACAccount.Text = Core.Settings.ConfigMgr_CustomAccount;


                // The custom account box and its label are shown only in development mode,
                // although the value is loaded in every mode.
                RadTextBoxCustomRBACAccount.Visible = Core.Settings.DevelopmentMode;
                LabelCustomRBACAccount.Visible = RadTextBoxCustomRBACAccount.Visible;
            }
            catch (Exception E)
            {
                string MSG = "Error loading settings:\n" + E.Message;
                gui.ShowNotification(MSG, Core.GUI.RadAlertIconType.Error, Page);
            }
        }
        #endregion


        #region Button-Events
        protected void RadButtonInfo_Click(object sender, EventArgs e)
        {
            gui.OpenRadWindow(@"/pages/Settings/ConfigMgrInfo.aspx", 1280, 400, "Configuration Manager Info", true, WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Resize, false, Page);
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                Core.Settings.ConfigMgr_Server = TextBoxSCCMServer.Text;
                Core.Settings.ConfigMgr_UseRBAC = CheckBoxUserRBAC.Checked;

                // Any selected value other than "WQL" stores false, meaning direct queries.
                Core.Settings.UseWQLQueries = (RadComboBoxQueryType.SelectedValue == "WQL" ? true : false);

                Core.Settings.ADGroupQueryIntervalType = RadComboBoxInterval.SelectedValue;
                // int.Parse throws on empty or non-numeric text, and the catch reports it.
                // Settings assigned above have already been written at that point; the custom
                // account and the login fields below are not saved.
                Core.Settings.ADGroupQueryIntervalValue = int.Parse(RadMaskedTextBoxInterval.Text);

                Core.Settings.ConfigMgr_CustomAccount = RadTextBoxCustomRBACAccount.Text;
                

                // The login control saves the database server, name, authentication mode, user and
                // password, the same values it received in LoadSettings.
                SLQLogin1.SaveSettings();

                gui.ShowNotification("Settings saved!", Core.GUI.RadAlertIconType.OK, Page);
            }
            catch (Exception E)
            {
                string MSG = "Error saving settings:\n" + E.Message;
                gui.ShowNotification(MSG, Core.GUI.RadAlertIconType.Error, Page);
            }
        }
        #endregion
    }
}
