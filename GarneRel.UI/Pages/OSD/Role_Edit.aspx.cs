/*
 * Renames an MDT role whose id comes from the query string. The current name is loaded only on the
 * first request. Save rejects a name that belongs to another role, and closes without changes when
 * the name is unchanged. Otherwise it renames the role, logs the change and clears cached role
 * data.
 */
namespace GarneRel.UI.Pages.OSD
{
    using Query = GarneRel.MDT.Query;
    using System;
    using System.Web.UI.WebControls;
	using Telerik.Web.UI;

	using GarneRel.MDT;
    using GarneRel.Core;
    using GarneRel.Core.UI;
    using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;
	
	public class Role_Edit : BaseDialog
    {		
		private Log log = new Log();
		protected RadScriptBlock ScriptBlock;
		protected TextBox TextBoxName;
		protected RadButton RadButton1;
		protected RadButton btnCancel;
		/// <summary>
		/// A non-numeric ID leaves 0. The id is parsed on every request because postbacks need it
		/// for Save.
		/// </summary>
		private int itemId = 0;

		public void ButtonCancel_Click(object sender, EventArgs e)
		{
            GarneRel.Core.GUI.CloseRadWindow(Page);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
            int.TryParse(Request.QueryString["ID"].ToString(), out itemId);

			if (!IsPostBack)
				LoadData();
		}

		#region Load data
		private void LoadData()
		{
			TextBoxName.Text = Query.GetRoleName(itemId);                        
		}
		#endregion

		#region Save
		private void Save()
		{    
			string message = "";

			// Gets values that might be changed
			string roleNameOld = Query.GetRoleName(itemId);
			string roleNameNew = TextBoxName.Text;
            
			// Make some checks
			if (Query.GetRoleID(roleNameNew) > 0 && Query.GetRoleID(roleNameNew) != itemId) {
				message = "Role with same name already exist!";
			}
            
			// End if there are any errors
			if (message != "") {
                gui.ShowNotification(message, RadAlertIconType.Information, Page);               
				return;
			}

			// If the both names are the same, no update needs to be done
			if (roleNameOld == roleNameNew) {
                GarneRel.Core.GUI.CloseRadWindow(Page);
				return;
			}
            

			// All went well.. update the database
			try {
				// The rename is made from the old name to the new one, not by id.
				Query.RenameRole(roleNameOld, roleNameNew);

				string logMessage = String.Format("Role_Edit: MDT Role \"{1}\" (ID: {0}) successfully renamed to \"{2}\".", 
			                                  itemId.ToString(), roleNameOld, roleNameNew);
				Logging.AddNew(LogType.MDTRole, logMessage, LogLevel.Information);

				// Refresh cache keys
				Caching.RemoveAllCustomStartingWith("MDTRoles");

				// End the dialog
				GarneRel.Core.GUI.CloseRadWindow(Page);
			} catch (Exception ex) {
				message = String.Format("Role_Edit: Error occurred while renaming MDT Role \"{1}\" (ID: {0}) to \"{2}\".\n\nError description: {3}",
				                        itemId.ToString(), roleNameOld, roleNameNew, ex.Message);
				Logging.AddNew(LogType.MDTRole, message, LogLevel.Error);
                gui.ShowNotification(message, RadAlertIconType.Warning, Page);
			}
		}

		protected void ButtonSave_Click(object sender, EventArgs e)
		{
			Save();
		}
		#endregion
    }
}
