/*
 * Creates an MDT role from the entered name after checking that the name is free and that the user
 * may create roles. On success it logs the creation and closes the window, passing back whether
 * the user may browse roles.
 */
namespace GarneRel.UI.Pages.OSD
{
    using Query = GarneRel.MDT.Query;
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Telerik.Web.UI;

    using GarneRel.MDT;
    using GarneRel.Core;
    using GarneRel.Core.UI;
    using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

    public class Role_Create : BaseDialog
    {
        protected RadCodeBlock RadCodeBlock1;
        protected Label LabelName;
        protected RadTextBox RadTextBoxRoleName;
        protected RadButton RadButtonSave;
        protected RadButton RadButtonCancel;
        private Log log = new Log();

        protected void Page_Load(object sender, EventArgs e)
        {
        }

		#region Save
		private void Save()
		{
            // Super admins always count as having access; the value tells the caller whether to
            // refresh the role list.
            bool hasAccess = (Security.IsPortalSuperAdmin()) ? true : Security.HasAccessToFeature("BrowseMDTRoles");
            string errorMessage = "";

			// Get values for creation
			string roleName = RadTextBoxRoleName.Text;
			
			// Make some checks
			if (Query.GetRoleID(roleName) > 0)
				errorMessage = "Role with that name already exist.";
			// This check runs second and overwrites any earlier message, so a missing permission
			// is reported in place of a duplicate name.
			if (!Security.HasAccessToFeature("NewMDTRoles"))
				errorMessage = "You do not have access to create roles.";

			// Display error if there were any
			if (errorMessage != "") {
                gui.ShowNotification(errorMessage, RadAlertIconType.Information, Page);
				return;
			}

			// Add to database
			try {
				// The current user's name is stored with the role.
				Query.AddRole(roleName, User.Identity.Name);

				Logging.AddNew(LogType.MDTRole, "Role_Create: A role with the name \"" + roleName + "\" has been created.", LogLevel.Information);

                // Close popup, must be refreshed
                GarneRel.Core.GUI.CloseRadWindow(Page, hasAccess);

			} catch (Exception ex) {
				Logging.AddNew(LogType.MDTRole, "Role_Create: Error in Pages.OSD.Save: " + ex.Message, LogLevel.Error);
				gui.ShowNotification(errorMessage, RadAlertIconType.Warning, Page);
			}
		}

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            // Passes false, so the caller is told to skip the refresh it does after a save.
            GarneRel.Core.GUI.CloseRadWindow(Page, false);
        }

        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            Save();
        }
        #endregion
    }
}
