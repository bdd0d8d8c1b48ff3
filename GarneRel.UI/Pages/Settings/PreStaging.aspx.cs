/*
 * Shows the stored naming method and prefix in a settings form and writes the form values back to
 * GarneRel.Core.Settings when saved. Page_Load fills the controls only on the first request, and
 * RadButtonSave_Click copies them back before showing a notification.
 */
using System;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

namespace GarneRel.UI.Pages.Settings
{
	public partial class Commence : GarneRel.Core.UI.BaseDialog
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// Loading only on the first request stops stored values from overwriting the user's
			// edits before the save handler reads them.
			if (!Page.IsPostBack) {
				LoadSettings();
			}
		}

		private void LoadSettings()
		{
			ListItem li = null;
			switch (GarneRel.Core.Settings.NamingMethod)
			{
				case "PrefixMAC":
					li = RadioButtonListAutonaming.Items.FindByValue("PrefixMAC");
					if (li != null) li.Selected = true;
					break;
				case "NoAuto":
					li = RadioButtonListAutonaming.Items.FindByValue("NoAuto");
					if (li != null) li.Selected = true;
					break;
				// Unknown or unset methods are shown as PrefixMAC.
				default:
					li = RadioButtonListAutonaming.Items.FindByValue("PrefixMAC");
					if (li != null) li.Selected = true;
					break;
			}
			
			string nameP = GarneRel.Core.Settings.NamingPrefix;
			// An empty stored prefix is shown as "PXE"; saving then stores that value.
			if (nameP == string.Empty) nameP = "PXE";
			RadTextBoxPrefix.Text = nameP;
            
		}

		protected void RadButtonSave_Click(object sender, EventArgs e)
		{
			SaveSettings();
            gui.ShowNotification("Setting saved", RadAlertIconType.OK, this.Page);
		}

		private void SaveSettings()
		{
			// With no radio item selected, SelectedValue is an empty string; that is stored and
			// later shown as PrefixMAC by the default case.
			GarneRel.Core.Settings.NamingMethod = RadioButtonListAutonaming.SelectedValue;
            GarneRel.Core.Settings.NamingPrefix = RadTextBoxPrefix.Text;
		}
	}
}
