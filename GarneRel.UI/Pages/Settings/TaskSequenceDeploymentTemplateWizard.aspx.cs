/*
 * Loads an existing deployment template, chosen by the query-string id, into the wizard's text
 * boxes, combos, check boxes and schedule list on the first request, and keeps that object in
 * ViewState. On Finish, the schedule list box is read into a list of ids, then Save copies every
 * control back onto the ViewState object, or onto a newly added template when none was stored,
 * saves it and closes the dialog. Schedules added during postbacks live only in the list box until
 * Finish collects them.
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System;
using System.Collections.Generic;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
    public partial class TaskSequenceDeploymentTemplateWizard : BaseDialog
    {
		/// <summary>
		/// Zero when the id is missing or non-numeric, which makes LoadData skip the lookup and
		/// leave the form at its defaults.
		/// </summary>
		private int _templateId;
        private TaskSequenceDeploymentTemplateItem _currentTemplate = null;

        /// <summary>
        /// Starts empty on every request because the page instance is new each time. It is filled
        /// only by GetSelectedEventSchedules.
        /// </summary>
        private readonly List<int> _selectedEventSchedules = new List<int>();

		protected void Page_Load(object sender, EventArgs e)
        {
			// Runs on postbacks too, although only LoadData uses the value.
			Int32.TryParse(Request.QueryString["id"], out _templateId);

			if (!Page.IsPostBack)
			{
				LoadData();
			}
        }

		private void LoadData()
		{
			if (_templateId > 0)
				_currentTemplate = TaskSequenceDeploymentTemplate.GetItem(_templateId);

			if (_currentTemplate != null)
			{
				RadComboBoxItem item = null;
				RadTextBoxName.Text = _currentTemplate.TemplateName;
				RadTextBoxDesc.Text = _currentTemplate.TemplateDescription;
				// A stored value with no matching combo item returns null, so the combo keeps
				// whatever it already had selected.
				item  = RadComboBoxPurpose.Items.FindItemByValue(_currentTemplate.Purpose.ToString());
				if (item != null)
					item.Selected = true;
				
				item  = RadComboBoxRerun.Items.FindItemByValue(_currentTemplate.RerunBehavior.ToString());
				if (item != null)
					item.Selected = true;
				
				item = RadComboBoxAvailable.Items.FindItemByValue(_currentTemplate.AvailableTo.ToString());
				if (item != null)
					item.Selected = true;

				CheckBoxAllowIndependentUserRun.Checked = _currentTemplate.AllowUserInstallation;
				CheckBoxShowTSProgress.Checked = _currentTemplate.ShowTSProgress;
				CheckBoxAllowSoftwareInstall.Checked = _currentTemplate.AllowInstallOutsideMW;
				CheckBoxAllowRestart.Checked = _currentTemplate.AllowRestartOutsideMW;
				CheckBoxWOL.Checked = _currentTemplate.SendWOL;
				CheckBoxAllowMeteredDownload.Checked = _currentTemplate.AllowMeteredInternetClients;
				CheckBoxAllowBranchCache.Checked = _currentTemplate.AllowBranchCache;
				CheckBoxUseRemoteDP.Checked = _currentTemplate.AllowRemoteDP;
				CheckBoxAllowBoundary.Checked = _currentTemplate.AllowBoundaryGroupDP;

				// Parse the deployment schedules from the database and insert them into the RadListBox for display

				LoadRequiredEventSchedules(_currentTemplate.RequiredEventSchedules);

				// Save the current object in the view state

				ViewState["TaskSequenceDeploymentTemplate"] = _currentTemplate;
			}
		}

		private void Save()
		{
			// A name of only spaces trims to empty, so it is rejected and the dialog stays open.
			if (RadTextBoxName.Text.Trim() == string.Empty)
			{
				gui.ShowNotification("A name for the Task Sequence Deployment Template is required.", GUI.RadAlertIconType.Warning, Page);
			}
			else
			{
				// See if the current object has been stored in view state

				if(ViewState["TaskSequenceDeploymentTemplate"] != null)
					_currentTemplate = ViewState["TaskSequenceDeploymentTemplate"] as TaskSequenceDeploymentTemplateItem;

				// No stored object means the form is for a new template, which AddNew creates
				// under the trimmed name.
				if(_currentTemplate == null)
					_currentTemplate = TaskSequenceDeploymentTemplate.AddNew(RadTextBoxName.Text.Trim());

				_currentTemplate.TemplateName = RadTextBoxName.Text;
				_currentTemplate.TemplateDescription = RadTextBoxDesc.Text;
				// Int32.Parse throws if the combo has no numeric selected value.
				_currentTemplate.Purpose = Int32.Parse(RadComboBoxPurpose.SelectedValue);
				// Holds the list box contents only if GetSelectedEventSchedules ran earlier in
				// this request; otherwise it is empty.
				_currentTemplate.RequiredEventSchedules = _selectedEventSchedules;
				_currentTemplate.RerunBehavior = Int32.Parse(RadComboBoxRerun.SelectedValue);
				_currentTemplate.AllowUserInstallation = CheckBoxAllowIndependentUserRun.Checked;
				_currentTemplate.AllowInstallOutsideMW = CheckBoxAllowSoftwareInstall.Checked;
				_currentTemplate.AllowRestartOutsideMW = CheckBoxAllowRestart.Checked;
				_currentTemplate.SendWOL = CheckBoxWOL.Checked;
				_currentTemplate.AllowMeteredInternetClients = CheckBoxAllowMeteredDownload.Checked;
				_currentTemplate.ShowTSProgress = CheckBoxShowTSProgress.Checked;
				_currentTemplate.AvailableTo = Int32.Parse(RadComboBoxAvailable.SelectedValue);
				_currentTemplate.AllowBranchCache = CheckBoxAllowBranchCache.Checked;
				_currentTemplate.AllowRemoteDP = CheckBoxUseRemoteDP.Checked;
				_currentTemplate.AllowBoundaryGroupDP = CheckBoxAllowBoundary.Checked;

				_currentTemplate.Save();

				GUI.CloseRadWindow(Page);
			}
		}

		private void LoadRequiredEventSchedules(List<int> deploymentSchedules)
		{
			if (deploymentSchedules != null)
			{
				foreach (Int32 scheduleId in deploymentSchedules)
				{
					// Only ids 1 to 4 get a list entry. Others are skipped and so are lost on the
					// next save. For example, stored [1, 5] shows one item and saves back as [1].
					switch (scheduleId)
					{
						//As soon as possible
						case 1:
							RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("As soon as possible", scheduleId.ToString()));
							break;
						//After log on
						case 2:
							RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("After log on", scheduleId.ToString()));
							break;
						//After log off
						case 3:
							RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("After log off", scheduleId.ToString()));
							break;
						//On system startup
						case 4:
							RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("On system startup", scheduleId.ToString()));
							break;
						default:
							break;
					}
				}
			}
		}

		private void GetSelectedEventSchedules()
		{
			// Clearing first keeps a second call in the same request from doubling the ids.
			_selectedEventSchedules.Clear();
			foreach (RadListBoxItem item in RadListBoxAssigmentSchedules.Items)
			{
				_selectedEventSchedules.Add(Int32.Parse(item.Value));
			}
		}
		#region GUI

		protected void RadWizardTSDeploymentWizard_FinishButtonClick(object sender, WizardEventArgs e)
        {
			// Must come before Save, which reads the list this call fills.
			GetSelectedEventSchedules();
			Save();
        }

		protected void RadButtonAddAssignmentSchedule_Click(object sender, EventArgs e)
		{
			if (RadComboBoxAssignmentSchedule.SelectedValue != null)
			{
				// Matching by value keeps each schedule in the list at most once.
				if (RadListBoxAssigmentSchedules.FindItemByValue(RadComboBoxAssignmentSchedule.SelectedValue) == null)
				{
					RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem(RadComboBoxAssignmentSchedule.Text, RadComboBoxAssignmentSchedule.SelectedValue));
				}
			}
		}
		#endregion
	}
}
