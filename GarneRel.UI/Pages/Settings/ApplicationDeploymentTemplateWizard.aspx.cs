/*
 * Edits or creates an application deployment template inside a dialog wizard. On the first request
 * LoadData reads the template named by the id query value, copies each of its settings into the
 * wizard's controls and keeps the item in ViewState. On postbacks nothing is reloaded, and the
 * controls keep their own values. When the finish button is clicked, Save checks the name, takes
 * the item back from ViewState or creates a new one, copies every control value onto it, saves it
 * and closes the dialog window. ViewState is the only link between the loaded item and the save,
 * since the fields start empty on every request.
 */
using System;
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

namespace GarneRel.UI.Pages.Settings
{
    public partial class ApplicationDeploymentTemplateWizard : BaseDialog
    {
        /// <summary>
        /// Stays 0 when the id query value is missing or not an integer, which LoadData treats as
        /// creating a new template.
        /// </summary>
        private int templateID = 0;
        /// <summary>
        /// Null at the start of every request, including postbacks, so Save recovers the edited
        /// item from ViewState rather than from this field.
        /// </summary>
        ApplicationDeploymentTemplateItem currentTemplate = null;

        protected void Page_Load(object sender, EventArgs e)
        {

            // TryParse writes 0 on failure, so a value such as "abc" gives 0 instead of raising an
            // exception.
            int.TryParse(Request.QueryString["id"], out templateID);

            // Filling the controls only on the first request keeps postbacks from overwriting what
            // the user has changed.
            if (!IsPostBack)
            {
                LoadData();
            }
        }

        #region Private Methods
        /// <summary>
        /// When no item comes back (id 0, or no template with that id), the controls keep their
        /// markup defaults and nothing is put in ViewState, so Save later creates a new template.
        /// </summary>
        private void LoadData()
        {
            RadComboBoxItem listItem = null;

            // Set the template id
            if (templateID > 0) currentTemplate = ApplicationDeploymentTemplate.GetItem(templateID);

            // set fields
            if (currentTemplate != null)
            {
                // Template Defaults
                RadTextBoxName.Text = currentTemplate.TemplateName;
                RadTextBoxDesc.Text = currentTemplate.TemplateDescription;
                // FindItemByValue returns null when no combo item has the stored number as its
                // value, and the combo then keeps its default selection.
                listItem = RadComboBoxAction.Items.FindItemByValue(currentTemplate.Action.ToString());
                if (listItem != null) listItem.Selected = true;
                listItem = RadComboBoxPurpose.Items.FindItemByValue(currentTemplate.Purpose.ToString());
                if (listItem != null) listItem.Selected = true;
                CheckBoxAdminApproval.Checked = currentTemplate.RequireAdminApproval;
                CheckBoxAllowSoftwareInstall.Checked = currentTemplate.AllowInstallOutsideMW;
                CheckBoxAllowRestart.Checked = currentTemplate.AllowRestartOutsideMW;
                CheckBoxWOL.Checked = currentTemplate.SendWOL;
                CheckBoxAllowMeteredDownload.Checked = currentTemplate.AllowMeteredInternetClients;
                CheckBoxPredeploy.Checked = currentTemplate.Predeploy;
                // Schedule type "1" stands for ASAP. Save maps only "1" back to true, so any other
                // selection is stored as false.
                RadioButtonListScheduleType.SelectedValue = currentTemplate.AsapDeployment ? "1" : "2";
                listItem = RadComboBoxUserNotifications.Items.FindItemByValue(currentTemplate.UserNotification.ToString());
                if (listItem != null) listItem.Selected = true;
                CheckBoxDeploymentOpgMgrAlertOnFailure.Checked = currentTemplate.OpsMgrAlertOnFailure;
                CheckBoxDeploymentOpsMgrMaintenanceMode.Checked = currentTemplate.EnableOpsMgrMaintMode;
                CheckBoxDeploymentAlertThresholdIsLower.Checked = currentTemplate.AlertFailedThresholdEnabled;
                CheckBoxDeploymentAlertThresholdIsHigher.Checked = currentTemplate.AlertLowSuccessThresholdEnabled;
                RadNumericTextBoxDeploymentAlertPercentFailed.Value = currentTemplate.AlertFailedThresholdPercent;
                RadNumericTextBoxDeploymentAlertPercentSuccess.Value = currentTemplate.AlertLowSuccessThresholdPercent;
                // Only a date later than the picker's minimum is shown. The DateTime.MinValue that
                // Save writes for an empty picker can never pass this test, so the picker stays
                // empty on reload.
                if (currentTemplate.AlertLowSuccessThresholdDate > RadDateTimePickerDeploymentAlertAfter.MinDate) RadDateTimePickerDeploymentAlertAfter.SelectedDate = currentTemplate.AlertLowSuccessThresholdDate;

                // Save the data in the view serivce (state persist);
                ViewState["ApplicationDeploymentTemplate"] = currentTemplate;
            }
        }

        /// <summary>
        /// A blank or whitespace-only name shows a warning and returns, leaving the dialog open and
        /// nothing saved.
        /// </summary>
        private void Save()
        {
            // Required Fields Check!
            bool formValid = true;
            if (RadTextBoxName.Text.Trim() == string.Empty)
            {
                gui.ShowNotification("A name for the Application Deployment Template is required.", GUI.RadAlertIconType.Warning, Page);
                formValid = false;
            }

            // An item kept in ViewState means an edit. Otherwise AddNew creates the template from
            // the trimmed name before the other fields are set.
            if (formValid)
            {

                // Create or Save?
                if (ViewState["ApplicationDeploymentTemplate"] != null) currentTemplate = ViewState["ApplicationDeploymentTemplate"] as ApplicationDeploymentTemplateItem;

                // Create the default template if we are creating
                if (currentTemplate == null) currentTemplate = ApplicationDeploymentTemplate.AddNew(RadTextBoxName.Text.Trim());
                // The stored name is the untrimmed text box value, which replaces the trimmed name
                // given to AddNew.
                currentTemplate.TemplateName = RadTextBoxName.Text;
                currentTemplate.TemplateDescription = RadTextBoxDesc.Text;
                // Each combo must have a numeric selected value. Otherwise int.Parse throws before
                // anything is saved.
                currentTemplate.Action = int.Parse(RadComboBoxAction.SelectedValue);
                currentTemplate.Purpose = int.Parse(RadComboBoxPurpose.SelectedValue);
                currentTemplate.RequireAdminApproval = CheckBoxAdminApproval.Checked;
                currentTemplate.AllowInstallOutsideMW = CheckBoxAllowSoftwareInstall.Checked;
                currentTemplate.AllowRestartOutsideMW = CheckBoxAllowRestart.Checked;
                currentTemplate.SendWOL = CheckBoxWOL.Checked;
                currentTemplate.AllowMeteredInternetClients = CheckBoxAllowMeteredDownload.Checked;
                currentTemplate.Predeploy = CheckBoxPredeploy.Checked;
                currentTemplate.AsapDeployment = RadioButtonListScheduleType.SelectedValue == "1" ? true : false;
                currentTemplate.UserNotification = int.Parse(RadComboBoxUserNotifications.SelectedValue);
                currentTemplate.OpsMgrAlertOnFailure = CheckBoxDeploymentOpgMgrAlertOnFailure.Checked;
                currentTemplate.EnableOpsMgrMaintMode = CheckBoxDeploymentOpsMgrMaintenanceMode.Checked;
                currentTemplate.AlertFailedThresholdEnabled = CheckBoxDeploymentAlertThresholdIsLower.Checked;
                currentTemplate.AlertLowSuccessThresholdEnabled = CheckBoxDeploymentAlertThresholdIsHigher.Checked;
                // An empty picker is stored as DateTime.MinValue, which LoadData then treats as no
                // date.
                currentTemplate.AlertLowSuccessThresholdDate = RadDateTimePickerDeploymentAlertAfter.SelectedDate.HasValue ? (DateTime)RadDateTimePickerDeploymentAlertAfter.DbSelectedDate : DateTime.MinValue;
                // The numeric boxes hold a nullable double, and the cast truncates it, so 12.7 is
                // stored as 12. An empty box is stored as 0.
                currentTemplate.AlertFailedThresholdPercent = RadNumericTextBoxDeploymentAlertPercentFailed.Value.HasValue ? (int)RadNumericTextBoxDeploymentAlertPercentFailed.Value : 0;
                currentTemplate.AlertLowSuccessThresholdPercent = RadNumericTextBoxDeploymentAlertPercentSuccess.Value.HasValue ? (int)RadNumericTextBoxDeploymentAlertPercentSuccess.Value : 0;

                // The window is closed only after Save returns without an exception.
                currentTemplate.Save();
                GUI.CloseRadWindow(Page);
            }
        }

        #endregion Private Methods

        #region Control Events
        protected void RadWizardAppDeploymentWizard_FinishButtonClick(object sender, WizardEventArgs e)
        {
            Save();
        }
        #endregion Control Events
    }
}
