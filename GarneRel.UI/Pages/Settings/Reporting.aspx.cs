/*
 * Edits reporting settings: a SQL login control for the reporting database and the first reporting
 * server record's URL and credentials. On the first request the stored values are shown; saving
 * writes the SQL login settings, then updates the existing server record or adds one, choosing
 * custom or IIS credentials from the radio list. Any exception while saving is shown as an error
 * notification.
 */
using System;
using System.Linq;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
	
	public partial class Reporting : BaseDialog
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// Set on every request, before the first-load block, so the login control is in
			// reporting mode on postbacks too.
			SLQLogin1._type = UI.Controls.SLQLogin.Type.Reporting;

			if (!Page.IsPostBack)
			{
				Session["Category"] = "Settings";
				
				LoadData();

				SLQLogin1.LoadSettings(Core.Settings.Reporting_DBServer,
					Core.Settings.Reporting_DBName, Core.Settings.Reporting_DBAuthenticationMode,
					Core.Settings.Reporting_DBUser, Core.Settings.Reporting_DBPassword);
			}
		}

		private void LoadData()
		{
			// Only the first reporting server record is used; with none, the fields stay empty.
			ReportingServerItem reportingServer = ReportingServer.GetAll().FirstOrDefault();

			if (reportingServer != null)
			{
				RadTextBoxReportingURL.Text = reportingServer.ServerURL;

				// Any mode other than Custom shows as IIS.
				if (reportingServer.AuthenticationMode == ReportingServer.AuthenticationMode.Custom.ToString())
				{
					RadioButtonListCredentials.Items.FindByValue("Custom").Selected = true;
					RadTextBoxReportingUserName.Text = reportingServer.UserName;
				}
				else
				{
					RadioButtonListCredentials.Items.FindByValue("IIS").Selected = true;
				}
			}
		}

		protected void ButtonSave_Click(object sender, EventArgs e)
		{
			try
			{
				SLQLogin1.SaveSettings();

				
				ReportingServerItem reportingServer = ReportingServer.GetAll().FirstOrDefault();

				if (reportingServer != null)
				{
					reportingServer.ServerURL = RadTextBoxReportingURL.Text;
					
					if (RadioButtonListCredentials.Items.FindByValue("Custom").Selected)
					{
						//an empty password box keeps the stored password of an existing custom account
						bool keepStoredPwd = RadTextBoxReportingPwd.Text == string.Empty &&
							reportingServer.AuthenticationMode == ReportingServer.AuthenticationMode.Custom.ToString() &&
							!string.IsNullOrEmpty(reportingServer.UserPwd);

						reportingServer.UserName = RadTextBoxReportingUserName.Text;
						reportingServer.AuthenticationMode = ReportingServer.AuthenticationMode.Custom.ToString();
						// When the stored password is kept it is decrypted with DPAPICrypt, so
						// UserPwd holds plain text just as in the typed case.
						reportingServer.UserPwd = keepStoredPwd ? DPAPICrypt.Decrypt(reportingServer.UserPwd) : RadTextBoxReportingPwd.Text;
					}
					else
					{
						// IIS mode clears the stored account name and password and empties the
						// name box.
						reportingServer.AuthenticationMode = ReportingServer.AuthenticationMode.IIS.ToString();
						reportingServer.UserName = string.Empty;
						reportingServer.UserPwd = string.Empty;

						RadTextBoxReportingUserName.Text = reportingServer.UserName;
					}

					reportingServer.Save();
				}
				else
				{
					//first time might be nothing in the DB
					if (RadioButtonListCredentials.Items.FindByValue("Custom").Selected)
					{
						// Without a record a new one is added; the name and password boxes are
						// passed as typed even in IIS mode.
						GarneRel.Core.DAL.ReportingServer.AddNew(RadTextBoxReportingURL.Text,
							RadTextBoxReportingUserName.Text, RadTextBoxReportingPwd.Text, ReportingServer.AuthenticationMode.Custom);
					}
					else
					{
						GarneRel.Core.DAL.ReportingServer.AddNew(RadTextBoxReportingURL.Text,
							RadTextBoxReportingUserName.Text, RadTextBoxReportingPwd.Text, ReportingServer.AuthenticationMode.IIS);
					}
				}

				gui.ShowSystemMessage("Settings saved!", GarneRel.Core.GUI.RadAlertIconType.Information);
				gui.ShowNotification("Settings saved!", GarneRel.Core.GUI.RadAlertIconType.OK, this.Page);
				
			}
			catch (Exception ex)
			{
				string errMsg = "Error saving settings:\n" + ex.Message;
				gui.ShowNotification(errMsg, GarneRel.Core.GUI.RadAlertIconType.Error, this.Page);	
			}
			
		}

		private string encReadPwd = string.Empty;

	}
}
