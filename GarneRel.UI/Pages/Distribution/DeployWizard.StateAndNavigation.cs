/*
 * Holds the deploy wizard's per-request flags and selection lists and checks the current step when
 * Next is pressed. A "both" wizard type is rewritten to "standard" before anything else. An empty
 * software selection sends the user back to the first step, and a missing target keeps them on the
 * second. The ws selection and currentObjectType are static, so every instance of the page class
 * shares them rather than holding them per request.
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Distribution
{
    public partial class DeployWizard : BaseDialog
    {
        private string currentQueryType = string.Empty;
        private static Webservice.DistSelection ws = null;
        /// <summary>
        /// Starts as the device collection object type.
        /// </summary>
        private static int currentObjectType = Folder.SMS_Collection_Device;

        private bool quickDeploy = false;
        private bool standardDeploy = false;
        private bool welcomeStep = false;
        private bool isComputerScope = false;
        private bool isUserScope = false;
        private bool isDeploymentScope = false;
        private bool hasLimitingCollection = false;

        private List<int> selectedEventSchedules = new List<int>();
        private List<string> selectedAssignmentSchedules = new List<string>();
        private bool userSelectionChanged = false;
        private bool scopeChanged = false;
        /// <summary>
        /// Numbered 0 to 2 for package, application and task sequence deployment templates.
        /// </summary>
        private enum DeploymenTemplateType
        {
            PackageDeploymentTemplate = 0,
            ApplicationDeploymentTemplate = 1,
            TaskSequenceDeploymentTemplate = 2
        }

        protected void RadWizardDeploy_OnNextButtonClick(object sender, Telerik.Web.UI.WizardEventArgs e)
        {
            // Verify wizardtype does not equal both
            NameValueCollection nvc = HttpUtility.ParseQueryString(Request.QueryString.ToString());
            // Rebuilds the URL with the same query parameters but wizardtype=standard; a
            // one-argument Response.Redirect ends the current response, so the step checks below
            // do not run on that request.
            if (nvc.Get("wizardtype") == "both")
            {
                nvc.Set("wizardtype", "standard");
                Response.Redirect(Request.Url.AbsolutePath + "?" + nvc.ToString());
            }

            // Verify if software has been provided
            int newIndex = RadWizardDeploy.ActiveStepIndex;
            // The stored step title picks the check; for any other title, ActiveStepIndex is left
            // as it is.
            string pageName = ViewState["CurrentWizardStepTitle"].ToString();

            switch (pageName)
            {
                case "Software":
                    // With no software chosen, the wizard returns to step 0, and the packages grid
                    // is cleared, checked with CheckData and rebound.
                    if (ws.GetSoftwareList().Count == 0)
                    {
                        gui.ShowNotification("No software has been selected.", GUI.RadAlertIconType.Warning, Page);
                        newIndex = 0;
                        RadWizardDeploy.ActiveStepIndex = newIndex;
                        RadGridPackages.DataSource = null;
                        this.CheckData();
                        RadGridPackages.Rebind();
                    }
                    else
                    {
                        newIndex = 1;
                    }
                    break;
                case "Target":
                    // Step 2 is reached only with a target; otherwise the wizard stays on step 1
                    // with a warning.
                    if (IsTargetSelected())
                    {
                        newIndex = 2;
                    }
                    else
                    {
                        gui.ShowNotification("No target collection has been selected.", GUI.RadAlertIconType.Warning, Page);
                        newIndex = 1;
                    }
                    RadWizardDeploy.ActiveStepIndex = newIndex;
                    break;
            }
        }

        /// <summary>
        /// Opens the schedule dialog in a 450 by 570 window with the caller set to
        /// assignmentschedule; the client callback OnClientClose is named to handle its closing.
        /// </summary>
        protected void RecurrenceButton_Click(object sender, System.EventArgs e)
        {
            // Open schedule window
            gui.OpenRadWindow("/pages/packages/schedule.aspx?caller=assignmentschedule", 450, 570, "Add schedule", true, "OnClientClose", Page);
        }

    }
}
