/*
 * Shows deployment status summaries in a grid, limited to a time span picked in a toolbar combo.
 * Each row's counts are reformatted, and the row gets a summary and colour from its worst state.
 * Row commands redirect to the user, computer or software list pages with the row's details in the
 * query string. Page_Load checks page access and restores the session's interval choice;
 * NeedDataSource reads that combo to set the earliest date. ItemCommand's details_status branch
 * reads back the summary text that ItemDataBound wrote into the row's StatusLabel button.
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using GarneRel.Core.UI;
using Microsoft.ConfigurationManagement.ManagementProvider;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Distribution {
    public partial class Deploy : BasePage {
        /// <summary>
        /// Throws or redirects inside the helper for users without the BrowseDeployments area; the
        /// page does nothing else first.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {
            Security.HasAccessToPage("BrowseDeployments");

            if (!IsPostBack) {
                CheckQueryString();
                
                // Restores the span the user last picked in this session, since the combo is
                // rebuilt on each first load.
                if(Session["DeploymentIntervalValue"] != null)
                {
                    // The combo lives inside a toolbar item template, so it is reached through the
                    // toolbar item whose value is RadToolbarButtonIntervalCombo and then by
                    // control ID; the stored value is matched against item values, not indexes.
                    RadComboBoxItem radComboBoxItem = ((RadComboBox)RadToolBarDeployments.FindItemByValue("RadToolbarButtonIntervalCombo").FindControl("RadComboBoxInterval")).FindItemByValue(Session["DeploymentIntervalValue"].ToString());

                    // A stored value that matches no combo item finds nothing, and the combo keeps
                    // its default selection.
                    if (radComboBoxItem != null)
                        radComboBoxItem.Selected = true;
                }
            }
        }

        private void CheckQueryString()
        {
            pageHelper.QueryCheck_RadWizard(false);
        }
        #region RadGridDeploymentStatus
        protected void RadGridDeploymentStatus_NeedDataSource(object sender, GridNeedDataSourceEventArgs e) {
            int days = -1;
            // Same lookup as in Page_Load; int.Parse below throws if the selected value is empty
            // or not a number, so the combo item values are expected to be the indexes 0 to 8.
            RadComboBox radComboBoxInterval = (RadComboBox)RadToolBarDeployments.FindItemByValue("RadToolbarButtonIntervalCombo").FindControl("RadComboBoxInterval");

            // Maps the combo index to a negative day offset; index 8 means all time and unknown
            // values fall back to one day.
            switch (int.Parse(radComboBoxInterval.SelectedValue))
            {
                case 0:
                    days = -1;
                    break;
                case 1:
                    days = -2;
                    break;
                case 2:
                    days = -3;
                    break;
                case 3:
                    days = -7;
                    break;
                case 4:
                    days = -14;
                    break;
                case 5:
                    days = -30;
                    break;
                case 6:
                    days = -90;
                    break;
                case 7:
                    days = -180;
                    break;
                case 8:
                    days = 0;
                    break;
                default:
                    days = -1;
                    break;
            }

            // Zero days uses a fixed early date so all summaries are returned; otherwise, for
            // example, index 3 gives now minus 7 days in UTC.
            DateTime minDate = days == 0 ? new DateTime(1900, 2, 1) : DateTime.UtcNow.AddDays(days);

            // Read deployment
            DeploymentStatus ds = new DeploymentStatus();
            // Only the data source is assigned here; the grid binds it itself after NeedDataSource
            // returns.
            IList<DeploymentStatus.DeploymentSummary> summary = ds.GetDeploymentSummaries(minDate);
            RadGridDeploymentStatus.DataSource = summary;
        }

        // A grid cell's text as a query string value. An empty cell holds "&nbsp;", which gives
        // an empty value.
        private static string QueryValue(string cellText) {
            // Every value is URL-encoded so names containing spaces, ampersands or question marks
            // cannot split the query string; an empty string encodes to empty.
            return HttpUtility.UrlEncode(cellText == "&nbsp;" ? string.Empty : cellText);
        }

        protected void RadGridDeploymentStatus_OnItemCommand(object sender, GridCommandEventArgs e) {
            GridDataItem dataItem = e.Item as GridDataItem;

            if (dataItem != null) {
                // Command names look like details_<state>; details_status takes the state from the
                // row's summary button text instead.
                if (e.CommandName.ToLower().StartsWith("details", StringComparison.InvariantCultureIgnoreCase)) 
                {
                    // For example "Details_Error" lowercases to "details_error" and yields
                    // "error"; a command named just "details" has no underscore part and stays
                    // "details".
                    string status = e.CommandName.ToLower().Replace("details_", string.Empty);

                    if (status.Equals("status", StringComparison.InvariantCultureIgnoreCase)) {
                        // This text is the summary that ItemDataBound wrote, such as "In
                        // Progress", which becomes "inprogress".
                        RadButton statusRadButton = dataItem.FindControl("StatusLabel") as RadButton;
                        // Turns the shown summary into a query value, for example "Req. Not Met"
                        // becomes "reqnotmet".
                        status = statusRadButton.Text.ToLowerInvariant().Replace(".", string.Empty).Replace(" ", string.Empty).Trim();
                    }

                    Collection collection = new Collection();
                    // The collection type is looked up by the row's CollectionID cell text and
                    // decides which list page the details open on.
                    int featureType = collection.GetCollectionType(dataItem["CollectionID"].Text);

                    // Collection type 1 opens the user list; every other type is treated as a
                    // device collection.
                    switch (featureType) {
                        case (int)Collection.CollectionType.User:
                            // Allowed for portal super admins or for users whose page areas
                            // include BrowseUsers; Response.Redirect with one argument ends the
                            // request, so nothing after it runs on success.
                            if (GarneRel.Core.Security.IsPortalSuperAdmin() || GarneRel.Core.GlobalSettings.GetPageAreas().Any(x => x.Area == "BrowseUsers")) {
                                // Status and intent skip QueryValue: status already has its dots
                                // and spaces removed, and the intent cell text is inserted as it
                                // stands.
                                Response.Redirect(string.Format("/pages/lists/users.aspx?collectionName={0}&collectionId={1}&policyModelID={2}&deploymentID={3}&deploymentSoftware={4}&deploymentDate={5}&deploymentStatus={6}&deploymentIntent={7}",
                                    QueryValue(dataItem["CollectionName"].Text),
                                    QueryValue(dataItem["collectionId"].Text),
                                    QueryValue(dataItem["PolicyModelID"].Text),
                                    QueryValue(dataItem["DeploymentID"].Text),
                                    QueryValue(dataItem["SoftwareName"].Text),
                                    QueryValue(dataItem["SummarizationTime"].Text),
                                    status,
                                    dataItem["FeatureTypeString"].Text
                                    ));
                            }
                            else
                                gui.ShowNotification("Your current security profile does not allow to view detailed status for users", RadAlertIconType.Warning, this.Page);
                            break;
                        // Any type other than User, including unexpected values, goes to the
                        // computer list.
                        default:    // Device
                            if (GarneRel.Core.Security.IsPortalSuperAdmin() || GarneRel.Core.GlobalSettings.GetPageAreas().Any(x => x.Area == "BrowseComputers")) {
                                Response.Redirect(string.Format("/pages/lists/computers.aspx?collectionName={0}&collectionId={1}&policyModelID={2}&deploymentID={3}&deploymentSoftware={4}&deploymentDate={5}&deploymentStatus={6}&deploymentIntent={7}",
                                    QueryValue(dataItem["CollectionName"].Text),
                                    QueryValue(dataItem["collectionId"].Text),
                                    QueryValue(dataItem["PolicyModelID"].Text),
                                    QueryValue(dataItem["DeploymentID"].Text),
                                    QueryValue(dataItem["SoftwareName"].Text),
                                    QueryValue(dataItem["SummarizationTime"].Text),
                                    status,
                                    dataItem["FeatureTypeString"].Text
                                    ));
                            }
                            else
                                gui.ShowNotification("Your current security profile does not allow to view detailed status for computers", RadAlertIconType.Warning, this.Page);
                            break;
                    }
                }
                else if (e.CommandName.ToLower().StartsWith("software", StringComparison.InvariantCultureIgnoreCase)) {
                    // The software page gets the CI_ID and package ID, so it only needs the
                    // BrowseSoftware area, not BrowseUsers or BrowseComputers.
                    if (GarneRel.Core.Security.IsPortalSuperAdmin() || GarneRel.Core.GlobalSettings.GetPageAreas().Any(x => x.Area == "BrowseSoftware")) {
                        Response.Redirect(string.Format("/pages/lists/software.aspx?ci_id={0}&packageId={1}&deploymentSoftware={2}&deploymentDate={3}",
                        QueryValue(dataItem["CI_ID"].Text),
                        QueryValue(dataItem["packageID"].Text),
                        QueryValue(dataItem["SoftwareName"].Text),
                        QueryValue(dataItem["SummarizationTime"].Text)
                        ));
                    }
                    else
                        gui.ShowNotification("Your current security profile does not allow to view detailed status for software", RadAlertIconType.Warning, this.Page);
                }
            }
            else
            {
                // Commands from rows that are not data items, such as the filter row, arrive here
                // instead.
                if (e.CommandName.ToLower() == "filter") {
                    // For a grid filter command, First holds the filter function name and Second
                    // holds the column's unique name.
                    Pair commandArgument = (Pair)e.CommandArgument;
                    // For NoFilter on columns without a filter icon, the function is swapped to
                    // Contains for strings and Equals otherwise, so the typed value still filters.
                    if (commandArgument.First.ToString() == "NoFilter") {
                        GridColumn column = ((RadGrid)sender).MasterTableView.Columns.FindByUniqueNameSafe(commandArgument.Second.ToString());
                        if (column != null) {
                            // Columns that show a filter icon keep NoFilter, so picking NoFilter
                            // from their menu still clears the filter.
                            if (!column.ShowFilterIcon) {
                                // For example, typing into a hidden-icon text column filters with
                                // Contains, while a number or date column filters with Equals.
                                switch (column.DataTypeName) {
                                    case "System.String":
                                        commandArgument.First = "Contains";
                                        break;
                                    default:
                                        commandArgument.First = "Equals";
                                        break;
                                }
                            }
                        }
                    }
                }
            }
        }

        protected void RadGridDeploymentStatus_OnItemDataBound(object sender, GridItemEventArgs e) {
            GridDataItem dataItem = e.Item as GridDataItem;

            if (dataItem != null) {
                // These starting values are overwritten by TryParse, which also writes 0 when
                // parsing fails.
                int numberSuccess = 0;
                int numberInProgress = 0;
                int numberUnknown = 0;
                int numberError = 0;
                int numberOther = 0;

                // Non-numeric cell text parses as 0 and so shows as a dash.
                int.TryParse(dataItem["NumberSuccess"].Text, out numberSuccess);
                int.TryParse(dataItem["NumberInProgress"].Text, out numberInProgress);
                int.TryParse(dataItem["NumberUnknown"].Text, out numberUnknown);
                int.TryParse(dataItem["NumberErrors"].Text, out numberError);
                int.TryParse(dataItem["NumberOther"].Text, out numberOther);

                // Pads to the cell's original text width, which is the number's own digit count,
                // so no leading zeros appear in practice.
                dataItem["NumberInProgress"].Text = numberInProgress == 0 ? "-" : numberInProgress.ToString().PadLeft(dataItem["NumberInProgress"].Text.Length, '0');
                // For example an Unknown cell of "3" stays "3", and "0" becomes "-".
                dataItem["NumberUnknown"].Text = numberUnknown == 0 ? "-" : numberUnknown.ToString().PadLeft(dataItem["NumberUnknown"].Text.Length, '0');
                dataItem["NumberErrors"].Text = numberError == 0 ? "-" : numberError.ToString().PadLeft(dataItem["NumberErrors"].Text.Length, '0');
                dataItem["NumberOther"].Text = numberOther == 0 ? "-" : numberOther.ToString().PadLeft(dataItem["NumberOther"].Text.Length, '0');

                // The ReqsNotMet button shows the NumberOther count.
                SetLabel(dataItem, numberInProgress, dataItem["NumberInProgress"].Text.Length, "NumberInProgress");
                // The width passed here is the length of the already rewritten text, which is 1
                // for a dash and the digit count otherwise, so SetLabel never adds leading zeros.
                SetLabel(dataItem, numberUnknown, dataItem["NumberUnknown"].Text.Length, "NumberUnknown");
                SetLabel(dataItem, numberError, dataItem["NumberErrors"].Text.Length, "NumberErrors");
                SetLabel(dataItem, numberOther, dataItem["NumberOther"].Text.Length, "NumberReqsNotMet");

                // A row without successes skips the division, which also avoids dividing by zero
                // when every count is 0.
                decimal successPercentage = 0.0M;

                // Success is rounded half away from zero over all five counts, for example 1 of 8
                // gives 12.5, shown as 13%.
                if (numberSuccess > 0)
                    successPercentage = Math.Round((decimal)numberSuccess / (numberSuccess + numberInProgress + numberUnknown + numberError + numberOther) * 100, 0, MidpointRounding.AwayFromZero);

                // Unlike the other four counts, the NumberSuccess cell still holds its original
                // text at this point; SetSuccessLabel rewrites it.
                SetSuccessLabel(dataItem, numberSuccess, dataItem["NumberSuccess"].Text.Length, successPercentage);

                // Both are assigned on every branch below, so no default is needed.
                string summary;
                Color backgroundColor;

                // Colour precedence is Error, then In Progress, Unknown, Req. Not Met and Success;
                // a row with no counts at all shows No Status.
                if (numberError > 0) {
                    summary = "Error";
                    // Each state's colour is set as an RGB triple so the summary button carries
                    // it.
                    backgroundColor = Color.FromArgb(255, 173, 173);
                }
                else if (numberInProgress > 0) {
                    summary = "In Progress";
                    backgroundColor = Color.FromArgb(242, 242, 121);
                }
                else if (numberUnknown > 0) {
                    summary = "Unknown";
                    backgroundColor = Color.FromArgb(230, 230, 230);
                }
                else if (numberOther > 0) {
                    summary = "Req. Not Met";
                    backgroundColor = Color.FromArgb(170, 230, 242);
                }
                else
                {
                    // The four other counts are already zero on this branch, so this test reduces
                    // to numberSuccess > 0; a row of all zeros falls to No Status.
                    if (numberSuccess > 0 && numberInProgress + numberUnknown + numberError + numberOther == 0)
                    {
                        summary = "Success";
                        backgroundColor = Color.FromArgb(156, 235, 141);
                    }
                    else
                    {
                        summary = "No Status";
                        backgroundColor = Color.FromArgb(230, 230, 230);
                    }
                }

                RadButton summaryRadButton = dataItem.FindControl("StatusLabel") as RadButton;
                summaryRadButton.Text = summary;
                // MergeStyle copies only style settings the button has not set itself, so a back
                // colour already set on the button in markup would be kept.
                summaryRadButton.MergeStyle(new Style { BackColor = backgroundColor });

                // Each name is rendered twice, as a link-style button and as a plain label, and
                // visibility decides which one shows.
                RadButton softwareNameRadButton = (RadButton)dataItem["SoftwareNameClientTemplateColumn"].FindControl("SoftwareNameButton");
                RadLabel softwareNameRadLabel = (RadLabel)dataItem["SoftwareNameClientTemplateColumn"].FindControl("SoftwareNameLabel");

                string softwareName = dataItem["SoftwareName"].Text;
                softwareNameRadButton.Text = softwareName;
                softwareNameRadLabel.Text = softwareName;

                RadButton collectionNameRadButton = (RadButton)dataItem["CollectionNameClientTemplateColumn"].FindControl("CollectionNameButton");
                RadLabel collectionNameRadLabel = (RadLabel)dataItem["CollectionNameClientTemplateColumn"].FindControl("CollectionNameLabel");

                string collectionName = dataItem["CollectionName"].Text;
                collectionNameRadButton.Text = collectionName;
                collectionNameRadLabel.Text = collectionName;

                // The collection name always shows as the button and never as the label.
                collectionNameRadButton.Visible = true;
                collectionNameRadLabel.Visible = false;

                // The CI_ID cell text is tested below; the out variable from TryParse is not used
                // afterwards.
                string deploymentCI_ID = dataItem["CI_ID"].Text;

                // The software name shows as plain text only when the row has no usable CI_ID and
                // no name; otherwise it stays a link.
                if ((string.IsNullOrWhiteSpace(deploymentCI_ID) || deploymentCI_ID == "0" || !int.TryParse(deploymentCI_ID, out int CI_ID)) && string.IsNullOrWhiteSpace(softwareName))
                {
                    // For example CI_ID "0" with a blank name passes both tests, so the name shows
                    // as the label instead of the button.
                    softwareNameRadButton.Visible = false;
                    softwareNameRadLabel.Visible = true;
                }
            }
        }

        /// <summary>
        /// maxLength is only a minimum width, and PadLeft never shortens text, so 42 with width 1
        /// stays "42".
        /// </summary>
        private static void SetLabel(GridDataItem dataItem, int number, int maxLength, string controlId) {
            RadButton labelRadButton = dataItem.FindControl(controlId) as RadButton;
            labelRadButton.Text = number == 0 ? "-" : number.ToString().PadLeft(maxLength, '0');
        }

        private static void SetSuccessLabel(GridDataItem dataItem, int success, int maxLength, decimal percentage) {
            // The Success count is written to the NumberSuccess button in the same format SetLabel
            // uses: a dash for zero, otherwise the number.
            RadButton labelSuccessRadButton = dataItem.FindControl("NumberSuccess") as RadButton;
            labelSuccessRadButton.Text = success == 0 ? "-" : success.ToString().PadLeft(maxLength, '0');

            Label lblSuccessPercentage = dataItem.FindControl("NumberSuccessPercentage") as Label;

            // A zero percentage leaves the label hidden and its text unchanged.
            if (percentage > 0) {
                // For example a rounded percentage of 13 gives " · 13%", with a middle dot
                // separating it from the count.
                lblSuccessPercentage.Text = string.Format(" · {0}%", percentage);
                lblSuccessPercentage.Visible = true;
            }

            // The cell keeps the count plus percentage text, for example "12 · 13%".
            dataItem["NumberSuccess"].Text = labelSuccessRadButton.Text + lblSuccessPercentage.Text;
        }
        #endregion
        #region Toolbar events
        protected void RadToolBarDeployments_ButtonClick(object sender, RadToolBarEventArgs e) {
            RadToolBarButton selectedButton = (RadToolBarButton)e.Item;

            switch (selectedButton.Value) {
                case "Add":
                    // Opens the deploy wizard in a resizable, movable 1200 by 650 window titled
                    // Deploy Software.
                    gui.OpenRadWindow("/pages/distribution/deploywizard.aspx",
                                                1200, 650,
                                                string.Format("Deploy Software"),
                                                true, WindowBehaviors.Resize | WindowBehaviors.Move,
                                                false,
                                                this.Page);

                    // Cleared so the wizard does not act on a view set by another page.
                    this.Session["fromView"] = "";
                    break;
                case "Refresh":
                    // Rebind raises NeedDataSource again, so the interval combo and the date limit
                    // are read fresh.
                    RadGridDeploymentStatus.Rebind();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The event value is the new item's value, the same index string that NeedDataSource
        /// parses.
        /// </summary>
        protected void RadComboBoxInterval_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e) {
            // Stored before rebinding so the choice survives later first loads in this session.
            this.Session["DeploymentIntervalValue"] = e.Value;
            // Rebinding reloads the summaries using the span just chosen.
            RadGridDeploymentStatus.Rebind();
        }
        #endregion
    }
}
