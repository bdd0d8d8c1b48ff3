/*
 * Edits or creates a package deployment template inside a dialog wizard. On the first request
 * LoadData reads the template named by the id query value and copies its settings into the
 * wizard's controls. It also fills the schedule list box from the stored event schedule codes and
 * keeps the item in ViewState. While the dialog is open, the add button appends schedules chosen
 * in a combo box to that list box, skipping duplicates. On finish, the list box is first read back
 * into selectedEventSchedules. Save then validates the name, takes the item from ViewState or
 * creates a new one, copies every control value and the schedule list onto it, saves it and closes
 * the dialog.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using GarneRel.Core;
using GarneRel.Core.UI;
using GarneRel.Core.DAL;
using Telerik.Web.UI;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ApplicationManagement;

namespace GarneRel.UI.Pages.Settings
{
    public partial class PackageDeploymentTemplateWizard : BaseDialog
    {
        /// <summary>
        /// Stays 0 when the id query value is missing or not an integer, which leads LoadData to
        /// leave the form at its defaults.
        /// </summary>
        private int templateID = 0;
        /// <summary>
        /// Filled only by GetSelectedEventSchedules and empty at the start of every request, so it
        /// must be filled before Save copies it onto the template.
        /// </summary>
        private List<int> selectedEventSchedules = new List<int>();
        /// <summary>
        /// Null at the start of every request, so Save gets the edited item back from ViewState.
        /// </summary>
        private PackageDeploymentTemplateItem currentTemplate = null;

        #region Page Events
        protected void Page_Load(object sender, EventArgs e)
        {
            int.TryParse(Request.QueryString["id"], out templateID);

            // Loading only on the first request keeps postbacks, such as the add schedule button,
            // from resetting the user's changes.
            if (!IsPostBack)
            {
                LoadData();
            }
        }
        #endregion Page Events

        #region Private Methods
        /// <summary>
        /// A missing template (id 0 or an unknown id) leaves the markup defaults and no ViewState
        /// entry, which makes Save create a new template.
        /// </summary>
        private void LoadData()
        {
            RadComboBoxItem listItem = null;

            // Set the template if we are editing
            if (templateID > 0) currentTemplate = PackageDeploymentTemplate.GetItem(templateID);

            // Set the page defaults
            if (currentTemplate != null)
            {
                // Template Defaults
                RadTextBoxName.Text = currentTemplate.TemplateName;
                RadTextBoxDesc.Text = currentTemplate.TemplateDescription;
                // When FindItemByValue finds no item with the stored number, the combo keeps its
                // default selection.
                listItem = RadComboBoxAction.Items.FindItemByValue(currentTemplate.Action.ToString());
                if (listItem != null) listItem.Selected = true;
                listItem = RadComboBoxPurpose.Items.FindItemByValue(currentTemplate.Purpose.ToString());
                if (listItem != null) listItem.Selected = true;
                listItem = RadComboBoxRerun.Items.FindItemByValue(currentTemplate.RerunBehavior.ToString());
                if (listItem != null) listItem.Selected = true;
                CheckBoxAllowIndependentUserRun.Checked = currentTemplate.AllowUserInstallation;
                CheckBoxAllowSoftwareInstall.Checked = currentTemplate.AllowInstallOutsideMW;
                CheckBoxAllowRestart.Checked = currentTemplate.AllowRestartOutsideMW;
                CheckBoxWOL.Checked = currentTemplate.SendWOL;
                CheckBoxAllowMeteredDownload.Checked = currentTemplate.AllowMeteredInternetClients;
                CheckBoxPredeploy.Checked = currentTemplate.Predeploy;
                listItem = RadComboBoxDPOptionFast.Items.FindItemByValue(currentTemplate.CurrentBoundaryOption.ToString());
                if (listItem != null) listItem.Selected = true;
                listItem = RadComboBoxDPOptionSlow.Items.FindItemByValue(currentTemplate.NeighborBoundaryOption.ToString());
                if (listItem != null) listItem.Selected = true;
                CheckBoxAllowBracnhCache.Checked = currentTemplate.AllowBranchCache;
                CheckBoxAllowFallback.Checked = currentTemplate.AllowFallback;
                // Stored codes outside 1 to 4 get no list box entry here. Because Save rebuilds
                // the list from the list box, such codes are dropped on the next save.
                LoadRequiredEventSchedules(currentTemplate.RequiredEventSchedules);

                // Save the data in the view serivce (state persist);
                ViewState["PackageDeploymentTemplate"] = currentTemplate;
            }
        }

        /// <summary>
        /// A blank or whitespace-only name shows a warning and returns, leaving the dialog open
        /// without saving.
        /// </summary>
        private void Save()
        {
            // Required Fields Check!
            bool formValid = true;
            if (RadTextBoxName.Text.Trim() == string.Empty)
            {
                gui.ShowNotification("A name for the Package Deployment Template is required.", GUI.RadAlertIconType.Warning, Page);
                formValid = false;
            }

            // An item kept in ViewState means an edit. Otherwise AddNew creates a template from
            // the trimmed name, which the untrimmed text box value then replaces.
            if (formValid)
            {
                // Create or Save?
                if (ViewState["PackageDeploymentTemplate"] != null) currentTemplate = ViewState["PackageDeploymentTemplate"] as PackageDeploymentTemplateItem;

                // Create the default template if we are creating
                if (currentTemplate == null) currentTemplate = PackageDeploymentTemplate.AddNew(RadTextBoxName.Text.Trim());
                currentTemplate.TemplateName = RadTextBoxName.Text;
                currentTemplate.TemplateDescription = RadTextBoxDesc.Text;
                // Each combo must have a numeric selected value, because int.Parse throws
                // otherwise and nothing is saved.
                currentTemplate.Action = int.Parse(RadComboBoxAction.SelectedValue);
                currentTemplate.Purpose = int.Parse(RadComboBoxPurpose.SelectedValue);
                // The template receives the field's list itself, in list box order. If
                // GetSelectedEventSchedules has not run first, the list is empty.
                currentTemplate.RequiredEventSchedules = selectedEventSchedules;
                currentTemplate.RerunBehavior = int.Parse(RadComboBoxRerun.SelectedValue);
                currentTemplate.AllowUserInstallation = CheckBoxAllowIndependentUserRun.Checked;
                currentTemplate.AllowInstallOutsideMW = CheckBoxAllowSoftwareInstall.Checked;
                currentTemplate.AllowRestartOutsideMW = CheckBoxAllowRestart.Checked;
                currentTemplate.SendWOL = CheckBoxWOL.Checked;
                currentTemplate.AllowMeteredInternetClients = CheckBoxAllowMeteredDownload.Checked;
                currentTemplate.Predeploy = CheckBoxPredeploy.Checked;
                currentTemplate.CurrentBoundaryOption = int.Parse(RadComboBoxDPOptionFast.SelectedValue);
                currentTemplate.NeighborBoundaryOption = int.Parse(RadComboBoxDPOptionSlow.SelectedValue);
                currentTemplate.AllowBranchCache = CheckBoxAllowBracnhCache.Checked;
                currentTemplate.AllowFallback = CheckBoxAllowFallback.Checked;

                // The dialog closes only after Save returns without an exception.
                currentTemplate.Save();

                // Close the dialog!
                GUI.CloseRadWindow(Page);
            }
        }

        /// <summary>
        /// Turns stored schedule codes into list box entries with fixed labels, so [1, 4] becomes
        /// "As soon as possible" then "On system startup". A null list adds nothing.
        /// </summary>
        private void LoadRequiredEventSchedules(List<int> deploymentSchedules)
        {
            if (deploymentSchedules != null)
            {
                foreach (int i in deploymentSchedules)
                {
                    // Codes without a case add no entry. Repeated codes add repeated entries,
                    // since no duplicate check is made here.
                    switch (i)
                    {
                        case 1:
                            RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("As soon as possible", i.ToString()));
                            break;
                        case 2:
                            RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("After log on", i.ToString()));
                            break;
                        case 3:
                            RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("After log off", i.ToString()));
                            break;
                        case 4:
                            RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem("On system startup", i.ToString()));
                            break;
                    }

                }
            }

        }

        /// <summary>
        /// Rebuilds the code list from the list box values in display order, so entries with values
        /// "2" and "3" give [2, 3].
        /// </summary>
        private void GetSelectedEventSchedules()
        {
            // Clearing first keeps a repeated call from doubling the list.
            selectedEventSchedules.Clear();

            foreach (RadListBoxItem rlbi in RadListBoxAssigmentSchedules.Items)
            {
                // Every item value must parse as an integer, whether it came from
                // LoadRequiredEventSchedules or from the schedule combo.
                selectedEventSchedules.Add(int.Parse(rlbi.Value));
            }
        }
        #endregion Private Methods

        #region Control Events
        protected void RadWizardAppDeploymentWizard_FinishButtonClick(object sender, WizardEventArgs e)
        {
            // The schedules must be read before Save, which copies selectedEventSchedules onto the
            // template.
            GetSelectedEventSchedules();
            Save();
        }

        /// <summary>
        /// Appends the combo's current choice to the schedule list box, labelled with the combo's
        /// text.
        /// </summary>
        protected void RadButtonAddAssignmentSchedule_Click(object sender, EventArgs e)
        {
            if (RadComboBoxAssignmentSchedule.SelectedValue != null)
            {
                // A value already in the list box is not added again, so each code added through
                // this button appears only once in the saved list.
                if (RadListBoxAssigmentSchedules.FindItemByValue(RadComboBoxAssignmentSchedule.SelectedValue) == null)
                {
                    RadListBoxAssigmentSchedules.Items.Add(new RadListBoxItem(RadComboBoxAssignmentSchedule.Text, RadComboBoxAssignmentSchedule.SelectedValue));
                }
            }
        }
        #endregion #region Control Events
    }
}
