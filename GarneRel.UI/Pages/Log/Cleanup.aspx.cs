/*
 * A dialog that lets a portal super administrator start a background purge of event log entries
 * older than a chosen date, optionally only debug entries. The OK handler copies the checkbox and
 * date into an EventLogs object and runs its CleanUp on a new thread. It then logs the request,
 * stores a message under a per-user cache key and closes the window, while other users only get an
 * error notification.
 */
using System;
using System.Threading;
using System.Web.UI.WebControls;
using GarneRel.Core.DAL;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Log
{
	public class Cleanup : Core.UI.BaseDialog
	{
		protected RadCodeBlock RadCodeBlockCleanLog;
		protected Label LabelDesc;
		protected RadCalendar RadCalendarLog;
		protected CheckBox CheckBoxDebugOnly;
		protected RadButton RadButtonOK;
		protected RadButton RadButtonCancel;

		protected void Page_Load( object sender, EventArgs e )
		{
			if ( !Page.IsPostBack )
			{
			}
		}

		#region Button Click
		protected void RadButtonOK_Click( object sender, EventArgs e )
		{
			if ( Core.Security.IsPortalSuperAdmin() )
			{
				EventLogs tmpLog = new EventLogs();
				tmpLog.DebugOnly = CheckBoxDebugOnly.Checked;
				tmpLog.Time = RadCalendarLog.SelectedDate;

				// CleanUp runs on its own thread, so the dialog closes without waiting and the log
				// entry below is written as soon as the thread starts.
				Thread oThread = new Thread( tmpLog.CleanUp );
				// The thread name joins the action, the user name, a new GUID and two fixed values
				// with '|' separators.
				oThread.Name = "CleanUp|" + Page.User.Identity.Name + "|" + Guid.NewGuid().ToString() + "|Portal|false";
				oThread.Start();

				// Add entry to the Log
				Core.Logging.AddNew( Core.LogType.System, ( tmpLog.DebugOnly ? "Debug " : "" ) + "Eventlog entries older than " + RadCalendarLog.SelectedDate.ToString() + " has been deleted by " + Page.User.Identity.Name + "." );

				// Add caching flag
				Core.Caching.AddCustom( "ReturnCleanUpMessage", Page.User.Identity.Name, "The clean up has begun in a seperate thread." );

				Core.GUI.CloseRadWindow( this.Page, true );
			}
			else
			{
				// If it isn't an SuperAdmin
				gui.ShowNotification( "Sorry, you must be a System Center Portal Administrator to perform this action.", Core.GUI.RadAlertIconType.Error, this.Page );
			}
		}

		protected void RadButtonCancel_Click( object sender, EventArgs e )
		{
			Core.GUI.CloseRadWindow( this.Page );
		}
		#endregion
	}
}
