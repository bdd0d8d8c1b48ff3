/*
 * Dialog that sets a new password for the user named by the userid query parameter. Save passes
 * that user's UniqueName, the typed password and the force-change flag to
 * AccountManagement.ChangeUserPassword. The window closes with "PasswordChanged" only when the
 * result is "OK".
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.User
{
    public partial class SetUserPassword : BaseDialog
    {
        #region Variables
        private string userID = string.Empty;
        private UserItem curUser;
        #endregion

        #region Page Events
        /// <summary>
        /// Runs on postbacks too, so curUser is loaded again before the Save handler reads it.
        /// int.Parse throws on a non-numeric userid.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString["userid"] != null)
            {
                userID = Request.QueryString["userid"].ToString();
                curUser = Core.DAL.User.GetItem(int.Parse(userID));
                LabelSetPassword.Text = "This will set a new password for the user " + curUser.Name;
            }
        }
        #endregion

        #region Control Events
        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            if (curUser != null)
            {
                string result = AccountManagement.ChangeUserPassword(curUser.UniqueName, RadTextBoxPassword.Text, CheckBoxForceChange.Checked);
                // Any other result string is treated as the error text and shown in the
                // notification.
                if (result.Equals("OK"))
                {
                    GUI.CloseRadWindow(Page, "PasswordChanged");
                    return;
                }
                else
                {
                    gui.ShowNotification("Password could not be changed for the user " + curUser.Name + ". " + result, GUI.RadAlertIconType.Error, Page, null, "radNotification__password__reset");
                }
            }
            else
            {
                gui.ShowNotification("No userid specified, nothing changed", GUI.RadAlertIconType.Error, Page, null, null);
            }
        }

        protected void RadButtonClose_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
        #endregion
    }
}
