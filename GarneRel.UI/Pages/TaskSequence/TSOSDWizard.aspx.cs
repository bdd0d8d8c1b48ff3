/*
 * Runs a multi-step dialog that collects settings for an operating-system deployment task sequence
 * and then starts building it on a background thread. Page_Load registers the DistSelection script
 * service and calls CheckData to fill allowedSoftware from a per-user cache. Only on the first
 * request do LoadData and LoadSearchBoxData bind the image, template, client and USMT lists and
 * the software grid. Two ViewState lists carry state across postbacks: SoftwareList holds the
 * packages and applications that can be added, and SelectedSoftware holds the ordered picks that
 * the add, remove, up, down and drag-drop handlers rewrite. On finish, ReadyForCreation checks the
 * form, the controls are copied into a TaskSequenceTemplateItem, and
 * TaskSequence.CreateOSDTaskSequencePackage runs in the background while GUI.CloseRadWindow is
 * called.
 */
using GarneRel.Core.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.Core;
using GarneRel.ConfigMgr;
using GarneRel.UI.Webservice;
using GarneRel.Core.UI;

namespace GarneRel.UI.Pages.TaskSequence
{
    using Query = GarneRel.ConfigMgr.Query;
    /// <summary>
    /// The protected control fields below are filled by ASP.NET from the controls with matching IDs
    /// in the page markup.
    /// </summary>
    public class TSOSDWizard : BaseDialog
    {
        /// <summary>
        /// Holds the software the user may distribute. CheckData sets it on every request, either
        /// from the per-user cache or, when the cache is empty, from GetAllowedSoftware.
        /// RestrictSoftwareItemTypes reads it and yields nothing while it is null.
        /// </summary>
        private IList<SoftwareItem> allowedSoftware;
        /// <summary>
        /// Holds the result of the last name search. It lives only as long as this page instance,
        /// so it is set by the grid's filter command and read by RadGridSoftware_NeedDataSource
        /// within the same postback. On any other request it stays null and the unfiltered list is
        /// bound.
        /// </summary>
        private List<SoftwareItem> currentFilterSoftwareList;

        protected HiddenField HiddenFieldSelectedSoftwareType;
        protected RadAjaxLoadingPanel RadAjaLoadingPanelTSWizard;
        protected RadWizard RadWizardTSWizard;
        protected RadAjaxPanel RadAjaxPanelBootImage;
        protected Label LabelTSName;
        protected RadTextBox RadTextBoxTSName;
        protected Label LabelTSDescription;
        protected RadTextBox RadTextBoxDescription;
        protected Label LabelPubProfile;
        protected RadComboBox RadComboBoxTSTemplate;
        protected RadButton RadButtonLoadTemplate;
        protected RadAjaxPanel RadAjaxPanelOSImage;
        protected Label LabelOSImage;
        protected RadComboBox RadComboBoxBootImage;
        protected Label LabelImagePackage;
        protected RadComboBox RadComboBoxImagePackages;
        protected Label LabelImage;
        protected RadToolTipManager RadToolTipManagerImage;
        protected RadToolTip RadToolTipImage;
        protected RadComboBox RadComboBoxImage;
        protected CheckBox CheckBoxFormat;
        protected CheckBox CheckBoxUseBitLocker;
        protected RadAjaxPanel RadAjaxPanelWindows;
        protected Label LabelOrganizationUserName;
        protected RadTextBox RadTextBoxOrganizationUserName;
        protected Label LabelOrganization;
        protected RadTextBox RadTextBoxOrganization;
        protected Label LabelWindowsKey;
        protected RadTextBox RadTextBoxKey;
        protected Label LabelServerLicMode;
        protected RadComboBox RadComboBoxLicMode;
        protected Label LabelMaxServerConn;
        protected RadNumericTextBox RadNumericTextBoxMaxServerConn;
        protected RadioButton RadioButtonRandomizeAdminPassword;
        protected RadioButton RadioButtonEnableAdminAccount;
        protected RadTextBox RadTextBoxLocalAdminPassword;
        protected RadAjaxPanel RadAjaxPanelNetwork;
        protected RadioButton RadioButtonWorkgroup;
        protected Label LabelJoinWorkgroup;
        protected RadTextBox RadTextBoxWorkgroup;
        protected RadioButton RadioButtonDomain;
        protected Label LabelDomain;
        protected RadTextBox RadTextBoxDomain;
        protected Label LabelDomainOU;
        protected RadTextBox RadTextBoxDomainOU;
        protected Label LabelDomainAccount;
        protected Label LabelUser;
        protected RadTextBox RadTextBoxDomainUserName;
        protected Label LabelUserPassword;
        protected RadTextBox RadTextBoxDomainUserPassword;
        protected RadAjaxPanel RadAjaxPanelClient;
        protected Label LabelDesc;
        protected Label LabelClientPackage;
        protected RadComboBox RadComboBoxClientPackage;
        protected Label LabelClientPackageInstallProp;
        protected RadTextBox RadTextBoxClientPackageInstallProp;
        protected RadAjaxPanel RadAjaxPanelStateMigration;
        protected Label LabelStateMigrationDesc;
        protected CheckBox CheckBoxUseUSMT;
        protected Label LabelUSMTPackage;
        protected RadComboBox RadComboBoxUSMT;
        protected RadioButtonList RadioButtonListSavePoint;
        protected CheckBox CheckBoxCaptureLinks;
        protected CheckBox CheckBoxCaptureNetwork;
        protected CheckBox CheckBoxCaptureWindowsSettings;
        protected RadAjaxPanel RadAjaxPanelUpdates;
        protected Label LabelUpdatesDesc;
        protected RadioButtonList RadioButtonListUpdates;
        protected CheckBox CheckBoxUpdatesUseCache;
        protected RadAjaxPanel RadAjaxPanelSoftware;
        protected HiddenField HiddenFieldSoftwareCurrentFilterType;
        protected RadGrid RadGridSoftware;
        protected RadGrid RadGridSelected;
        protected Label labelSoftwareCount;
        protected Label labelSelectedSoftwareCount;

        /// <summary>
        /// The field is static, so CheckData creates one DistSelection instance on first use and
        /// every request and user in the application domain then shares it.
        /// RadGridSoftware_NeedDataSource reads its software list to remove matching items from the
        /// search result.
        /// </summary>
        private static DistSelection ws = null;

        /// <summary>
        /// Runs on every request. CheckData must run before LoadData, because LoadData builds the
        /// filter column from RestrictSoftwareItemTypes, which yields an empty sequence until
        /// allowedSoftware is set.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // Add the local webservice
            if (ScriptManager.GetCurrent(Page).Services.Count == 0)
            {
                // Registers the DistSelection web service with the page's ScriptManager so client
                // script can call it. The Count check skips this when a service is already
                // registered.
                Logging.Trace(LogLevel.Debug, "Load", "Adding webservice reference.");
                string serviceUrl = ResolveUrl("~/Webservice/DistSelection.asmx");
                ScriptManager.GetCurrent(Page).Services.Add(new ServiceReference(serviceUrl));
            }

            // Check data
            CheckData();

            // Lists and defaults are bound only on the first request. On postbacks the controls
            // restore their items and selections from view state.
            if (!IsPostBack)
            {
                // Load the data
                LoadData();
                LoadSearchBoxData();
            }
        }

        /// <summary>
        /// Binds the client package and USMT combos to the same global package table, each with a
        /// "None" entry of value "0" at the top. ReadyForCreation treats "0" as no choice, so a
        /// client package is always required, while a USMT package is required only when USMT is
        /// checked.
        /// </summary>
        private void LoadSearchBoxData()
        {
            RadComboBoxClientPackage.DataSource = GlobalSettings.GlobalPackages();
            RadComboBoxClientPackage.DataTextField = SoftwareItem.Field.Name.ToString();
            RadComboBoxClientPackage.DataValueField = SoftwareItem.Field.PackageID.ToString();
            RadComboBoxClientPackage.DataBind();
            RadComboBoxClientPackage.Items.Insert(0, new RadComboBoxItem("None", "0"));

            // Applies only when the box shows no text yet. The package whose Name exactly equals
            // the given title is preselected. If no row has that name, or the combo has no item
            // with its PackageID, the combo keeps its first item.
            if (String.IsNullOrEmpty(RadComboBoxClientPackage.Text))
            {
                // FirstOrDefault takes the first row with that exact, case-sensitive name, so with
                // duplicate names only the first one's PackageID is tried.
                DataRow packageRow = GlobalSettings.GlobalPackages().AsEnumerable().FirstOrDefault(x => x.Field<string>("Name").ToString() == "Configuration Manager Client Package");
                if (packageRow != null)
                {

                        var item = RadComboBoxClientPackage.Items.FindItemByValue(packageRow.Field<string>("PackageID"));
                        if (item != null)
                            item.Selected = true;
                }
            }


            // Uses the same binding and default pattern as the client combo, matching on the USMT
            // package title instead.
            RadComboBoxUSMT.DataSource = GlobalSettings.GlobalPackages();
            RadComboBoxUSMT.DataTextField = SoftwareItem.Field.Name.ToString();
            RadComboBoxUSMT.DataValueField = SoftwareItem.Field.PackageID.ToString();
            RadComboBoxUSMT.DataBind();
            RadComboBoxUSMT.Items.Insert(0, new RadComboBoxItem("None", "0"));

            if (String.IsNullOrEmpty(RadComboBoxUSMT.Text))
            {
                DataRow packageRow = GlobalSettings.GlobalPackages().AsEnumerable().FirstOrDefault(x => x.Field<string>("Name").ToString() == "User State Migration Tool for Windows");
                if (packageRow != null)
                {

                    var item = RadComboBoxUSMT.Items.FindItemByValue(packageRow.Field<string>("PackageID"));
                    if (item != null)
                        item.Selected = true;
                }
            }
        }

        /// <summary>
        /// Fills every list the wizard needs on the first request. Boot images and OS images are
        /// cut down to the IDs in the RBAC lists, then the templates, the custom name-filter column
        /// and the addable software list are bound, and default choices are set for the save point
        /// and updates radio lists.
        /// </summary>
        private void LoadData()
        {
            DataTable dt = Query.GetBootImages();
            // Rows are walked from the end, so a Delete that removes a row at once cannot shift
            // the rows still to be visited.
            for (int i = dt.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = dt.Rows[i];
                if (!GlobalSettings.RBACBootImages().Contains(dr["PackageID"].ToString()))
                {
                    dr.Delete();
                }
            }
            // AcceptChanges drops the rows marked deleted, so only boot images whose PackageID is
            // in the RBAC list are bound to the combo.
            dt.AcceptChanges();

            RadComboBoxBootImage.DataSource = dt;
            RadComboBoxBootImage.DataTextField = "Name";
            RadComboBoxBootImage.DataValueField = "PackageID";
            RadComboBoxBootImage.DataBind();

            // Applies the same backward delete and AcceptChanges pattern, keeping only OS image
            // packages whose PackageID is in the RBAC OS image list.
            DataTable osImages = Query.GetOSImages();
            for (int i = osImages.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = osImages.Rows[i];
                if (!GlobalSettings.RBACOSImages().Contains(dr["PackageID"].ToString()))
                {
                    dr.Delete();
                }
            }
            osImages.AcceptChanges();

            // Each OS image package is shown as "Name Version Language" with its PackageID as the
            // value. For example, Name "Base", Version "1.0" and Language "en-US" show as "Base
            // 1.0 en-US". Dictionary.Add throws on a repeated key, so PackageIDs must be unique in
            // the filtered table.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            foreach (DataRow dr in osImages.Rows)
            {
                dict.Add(dr["PackageID"].ToString(), dr["Name"].ToString() + " " + dr["Version"].ToString() + " " + dr["Language"].ToString());
            }
            RadComboBoxImagePackages.DataSource = dict;
            RadComboBoxImagePackages.DataTextField = "Value";
            RadComboBoxImagePackages.DataValueField = "Key";
            RadComboBoxImagePackages.DataBind();
            // The prompt sits at index 0, so no package is chosen at first. The image combo is
            // filled only when RadComboBoxImagePackages_SelectedIndexChanged or a template load
            // runs.
            RadComboBoxImagePackages.Items.Insert(0, "Select an Image package");

            RadComboBoxTSTemplate.DataSource = TaskSequenceTemplate.GetAll();
            RadComboBoxTSTemplate.DataValueField = TaskSequenceTemplateItem.Field.ID.ToString();
            RadComboBoxTSTemplate.DataTextField = TaskSequenceTemplateItem.Field.TemplateName.ToString();
            RadComboBoxTSTemplate.DataBind();
            // With the prompt at index 0, RadButtonLoadTemplate_Click does nothing until a
            // template is chosen, because it looks up only values that parse to an ID above 0.
            RadComboBoxTSTemplate.Items.Insert(0, "Select a template");

            RadComboBox rcmbCategory = null;
            foreach (GridItem gitem in RadGridSoftware.MasterTableView.GetItems(GridItemType.FilteringItem))
            {
                GridFilteringItem filteringItem = (GridFilteringItem)gitem;
                rcmbCategory = (RadComboBox)filteringItem.FindControl("RadComboBoxTypeFilter");
                if (rcmbCategory != null)
                {
                    break;
                }
            }

            // The name-filter column gets the restricted software list. It is added to the Columns
            // collection before its properties are set, so the grid tracks those settings in its
            // view state.
            SoftwareFilteringColumn customColumn = new SoftwareFilteringColumn(RestrictSoftwareItemTypes().ToList());
            RadGridSoftware.MasterTableView.Columns.Add(customColumn);
            customColumn.AllowFiltering = true;
            customColumn.FilterControlWidth = Unit.Pixel(520);
            customColumn.DataField = "Name";
            customColumn.HeaderText = "Name";

            // Keeps only packages and applications whose LogonRequirement is false; a null
            // LogonRequirement is excluded. The list is stored in ViewState so AddPackage can find
            // items by PackageID on later postbacks.
            if (this.ViewState["SoftwareList"] == null)
            {
                List<SoftwareItem> softwareList = new List<SoftwareItem>();
                // The bitwise | between the two bool tests gives the same result as ||; both
                // comparisons are always evaluated.
                foreach (SoftwareItem item in GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).Where(x => x.PackageTypeId == (int)Software.SoftwareType.Packages | x.PackageTypeId == (int)Software.SoftwareType.Applications).ToList())
                {
                    if (item.LogonRequirement != null && item.LogonRequirement == false)
                    {
                        softwareList.Add(item);
                    }
                }
                ViewState["SoftwareList"] = softwareList;
            }

            RadGridSoftware.DataSource = ViewState["SoftwareList"] as List<SoftwareItem>;
            RadGridSoftware.DataBind();


            // The default save point "1" and update mode "0" make sure the int.Parse calls in the
            // finish handler always have a value, even if the user never touches these lists.
            if (RadioButtonListSavePoint.SelectedValue == String.Empty)
                RadioButtonListSavePoint.SelectedValue = "1";

            if (RadioButtonListUpdates.SelectedValue == String.Empty)
                RadioButtonListUpdates.SelectedValue = "0";
        }

        /// <summary>
        /// Builds the task sequence settings from the form and hands creation to a background
        /// thread. returnToParent is true for portal super admins or users with the BrowseTS
        /// feature, and it is passed on to GUI.CloseRadWindow. When ReadyForCreation fails it has
        /// already shown a notification, and the dialog stays open.
        /// </summary>
        protected void RadWizardTSWizard_FinishButtonClick(object sender, WizardEventArgs e)
        {
            Boolean returnToParent = (Security.IsPortalSuperAdmin()) ? true : Security.HasAccessToFeature("BrowseTS");

            if (ReadyForCreation())
            {
                TaskSequenceTemplateItem currentTaskSequenceInfo = new TaskSequenceTemplateItem();
                currentTaskSequenceInfo.TaskSequenceName = RadTextBoxTSName.Text;
                currentTaskSequenceInfo.TaskSequenceDescription = RadTextBoxDescription.Text;
                currentTaskSequenceInfo.BootImageID = RadComboBoxBootImage.SelectedValue;
                currentTaskSequenceInfo.CaptureLinks = CheckBoxCaptureLinks.Checked;
                currentTaskSequenceInfo.CaptureNetwork = CheckBoxCaptureNetwork.Checked;
                // This parse and the update-mode parse below rely on the defaults set in LoadData
                // or on a value restored from a template.
                currentTaskSequenceInfo.CaptureSavePointType = int.Parse(RadioButtonListSavePoint.SelectedValue);
                currentTaskSequenceInfo.CaptureUSMT = CheckBoxUseUSMT.Checked;
                currentTaskSequenceInfo.CaptureWindowsSettings = CheckBoxCaptureWindowsSettings.Checked;
                // An empty client value leaves the property at the template item's default. The
                // "0" None entry cannot reach this line, because ReadyForCreation rejects it.
                if (!String.IsNullOrEmpty(RadComboBoxClientPackage.SelectedValue))
                    currentTaskSequenceInfo.ConfigMgrClientPackageID = RadComboBoxClientPackage.SelectedValue;
                currentTaskSequenceInfo.ConfigMgrClientPackageProperties = RadTextBoxClientPackageInstallProp.Text;
                currentTaskSequenceInfo.DomainJoinUserName = RadTextBoxDomainUserName.Text;
                currentTaskSequenceInfo.DomainJoinUserPassword = RadTextBoxDomainUserPassword.Text;
                currentTaskSequenceInfo.DomainName = RadTextBoxDomain.Text;
                currentTaskSequenceInfo.DomainOU = RadTextBoxDomainOU.Text;
                currentTaskSequenceInfo.FormatTarget = CheckBoxFormat.Checked;
                currentTaskSequenceInfo.JoinDomain = RadioButtonDomain.Checked;
                currentTaskSequenceInfo.JoinWorkgroup = RadioButtonWorkgroup.Checked;
                currentTaskSequenceInfo.LocalAdminPassword = RadTextBoxLocalAdminPassword.Text;
                // The cast to int drops any fraction; for example, 5.7 becomes 5.
                currentTaskSequenceInfo.MaxServerConnections = (int)RadNumericTextBoxMaxServerConn.Value.Value;
                currentTaskSequenceInfo.Organization = RadTextBoxOrganization.Text;
                currentTaskSequenceInfo.OrganizationUserName = RadTextBoxOrganizationUserName.Text;
                currentTaskSequenceInfo.OSImageID = RadComboBoxImagePackages.SelectedValue;
                // The image combo's values are the Index strings from OSImage.GetImageInformation,
                // so this is the chosen image's index inside the package. ReadyForCreation has
                // already made sure a value exists.
                currentTaskSequenceInfo.OSImageIndex = int.Parse(RadComboBoxImage.SelectedValue);
                currentTaskSequenceInfo.RandomizeLocalAdmin = RadioButtonRandomizeAdminPassword.Checked;
                currentTaskSequenceInfo.ServerLicensingMode = int.Parse(RadComboBoxLicMode.SelectedValue);
                currentTaskSequenceInfo.UpdateInstallMode = int.Parse(RadioButtonListUpdates.SelectedValue);
                currentTaskSequenceInfo.UseUpdatesCache = CheckBoxUpdatesUseCache.Checked;
                currentTaskSequenceInfo.UseBitLocker = CheckBoxUseBitLocker.Checked;
                // "0" can be stored here when USMT is unchecked and None is selected, because
                // ReadyForCreation rejects "0" only while USMT is checked.
                if (!String.IsNullOrEmpty(RadComboBoxUSMT.SelectedValue))
                    currentTaskSequenceInfo.USMTPackageID = RadComboBoxUSMT.SelectedValue;
                currentTaskSequenceInfo.WindowsProductKey = RadTextBoxKey.Text;
                currentTaskSequenceInfo.WorkgroupName = RadTextBoxWorkgroup.Text;

                // The application and package collections are created only when the selected grid
                // has rows; otherwise they keep the template item's defaults.
                if (RadGridSelected.Items != null && RadGridSelected.Items.Count > 0)
                {
                    currentTaskSequenceInfo.ApplicationList = new List<SoftwareItem>();
                    currentTaskSequenceInfo.PackageList = new Dictionary<SoftwareItem, string>();

                    // Each selected row is matched back to the portal list by PackageID and sorted
                    // by its PackageType text. "Application" rows go to ApplicationList in grid
                    // order, and "Package" rows go to PackageList with the row's Program text.
                    // Rows of any other type, or with no match, are skipped.
                    foreach (GridDataItem dataItem in RadGridSelected.Items)
                    {
                        var softwareItem = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).FirstOrDefault(x => x.PackageId == dataItem["PackageID"].Text);

                        if (softwareItem != null)
                        {
                            switch (dataItem["PackageType"].Text)
                            {
                                case "Application":
                                    currentTaskSequenceInfo.ApplicationList.Add(softwareItem);
                                    break;
                                case "Package":
                                    currentTaskSequenceInfo.PackageList.Add(softwareItem, dataItem["Program"].Text);
                                    break;
                            }
                        }
                    }
                }

                // The user name and the user's security scopes are copied onto the object while
                // Page.User is still available in this request.
                GarneRel.Core.TaskSequence ts = new GarneRel.Core.TaskSequence();
                ts.logUser = Page.User.Identity.Name;
                ts.TaskSequenceTemplateProperties = currentTaskSequenceInfo;

                SecurityScope security = new SecurityScope();
                ts.ConfigMgrSecurityScopeList = security.GetSecurityScopes(Page.User);

                // Creation runs on a background thread, so the window closes without waiting for
                // it. IsBackground lets the process shut down without waiting either. This handler
                // never joins the thread and never sees its result or any error.
                Thread newThread = new Thread(new ThreadStart(ts.CreateOSDTaskSequencePackage));
                newThread.Priority = ThreadPriority.AboveNormal;
                newThread.IsBackground = true;
                newThread.Start();
                GUI.CloseRadWindow(Page, returnToParent);
            }
        }

        /// <summary>
        /// Checks the data before creation.
        /// </summary>
        /// <returns>A boolean indicating that data is correct (true) or not (false)</returns>
        private Boolean ReadyForCreation()
        {
            // The checks run in a fixed order and stop at the first failure, showing one
            // notification and returning false. That order decides which message the user sees
            // when several fields are missing.
            if (String.IsNullOrEmpty(RadTextBoxTSName.Text.Trim()))
            {
                gui.ShowNotification("Please name the Task Sequence Package.", GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            // The trimmed name must not equal the Name of any existing software item of any type.
            // The match is exact and case-sensitive, so "Deploy" and "deploy" count as different
            // names.
            IList<SoftwareItem> allExistingSoftware = Software.GetAll();
            if (allExistingSoftware.Any(x => x.Name == RadTextBoxTSName.Text.Trim()))
            {
                SoftwareItem existingSoftware = allExistingSoftware.FirstOrDefault(x => x.Name == RadTextBoxTSName.Text.Trim());
                if (existingSoftware != null)
                {
                    string softwareItemType = string.Empty;
                    // The message names the kind of the clashing item from its PackageTypeId; any
                    // other type ID gets a generic wording.
                    switch (existingSoftware.PackageTypeId)
                    {
                        case (int)Software.SoftwareType.Packages:
                            softwareItemType = "A software Package";
                            break;
                        case (int)Software.SoftwareType.TaskSequence:
                            softwareItemType = "A Task Sequence";
                            break;
                        case (int)Software.SoftwareType.Applications:
                            softwareItemType = "An application";
                            break;
                        default:
                            softwareItemType = "A software item";
                            break;
                    }
                    gui.ShowNotification(String.Format("{0} with the name '{1}' already exists.", softwareItemType, RadTextBoxTSName.Text), GUI.RadAlertIconType.Error, Page);
                    return false;
                }
                else
                {
                    gui.ShowNotification("A software item already exists with the specified name.", GUI.RadAlertIconType.Warning, Page);
                    return false;
                }
            }

            // A boot image is required. The OS image check below tests the image combo rather than
            // the package combo, because that combo is filled only after a package has been
            // chosen.
            if (String.IsNullOrEmpty(RadComboBoxBootImage.SelectedValue))
            {
                gui.ShowNotification("Please select a Boot Image package.", GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            if (String.IsNullOrEmpty(RadComboBoxImage.SelectedValue))
            {
                gui.ShowNotification("Please select a Windows installation Image package.", GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            // IsNullOrEmpty lets a value made only of spaces pass here and in the organization
            // check, unlike the name check, which trims first.
            if (String.IsNullOrEmpty(RadTextBoxOrganizationUserName.Text))
            {
                gui.ShowNotification("Please specify a Windows User Name.", GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            if (String.IsNullOrEmpty(RadTextBoxOrganization.Text))
            {
                gui.ShowNotification("Please specify an Organization Name.", GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            // The workgroup name is required only while the workgroup option is checked. The
            // domain name, join account and password are required only while the domain option is
            // checked, and the OU may be empty.
            if (RadioButtonWorkgroup.Checked && String.IsNullOrEmpty(RadTextBoxWorkgroup.Text))
            {
                gui.ShowNotification("Please enter a Workgroup name.", GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            if (RadioButtonDomain.Checked && String.IsNullOrEmpty(RadTextBoxDomain.Text))
            {
                gui.ShowNotification("Please enter a Domain name.", GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            if (RadioButtonDomain.Checked && String.IsNullOrEmpty(RadTextBoxDomainUserName.Text))
            {
                gui.ShowNotification("Please specify an account with permissions to add computers to the domain.", GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            if (RadioButtonDomain.Checked && String.IsNullOrEmpty(RadTextBoxDomainUserPassword.Text))
            {
                gui.ShowNotification("Please specify a password for the user account.", GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            // "0" is the None entry inserted by LoadSearchBoxData; an empty value passes this
            // check.
            if (RadComboBoxClientPackage.SelectedValue == "0")
            {
                gui.ShowNotification("Please select a Configuration Manager client package.", GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            if (CheckBoxUseUSMT.Checked && RadComboBoxUSMT.SelectedValue == "0")
            {
                gui.ShowNotification("Please select a User State Migration Tool package.", GUI.RadAlertIconType.Warning, Page);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Refills the image combo with the images in the chosen package. Each image is shown as
        /// "index - name" with the index as its value; for example, Index "2" and Name "Pro" give
        /// the text "2 - Pro" and the value "2". Clearing first means images from a previously
        /// chosen package never remain.
        /// </summary>
        protected void RadComboBoxImagePackages_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBoxImage.Items.Clear();

            IList<IDictionary<string, string>> packageProperties = OSImage.GetImageInformation(RadComboBoxImagePackages.SelectedValue);

            foreach (Dictionary<string, string> image in packageProperties)
            {
                string imageIndex = image["Index"];
                string imageName = image["Name"];

                RadComboBoxImage.Items.Add(new RadComboBoxItem(imageIndex + " - " + imageName, imageIndex));
            }
        }

        /// <summary>
        /// Max server connections can be edited only while license mode "2" is selected; any other
        /// value disables both the label and the box.
        /// </summary>
        protected void RadComboBoxLicMode_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            LabelMaxServerConn.Enabled = (RadComboBoxLicMode.SelectedValue == "2") ? true : false;
            RadNumericTextBoxMaxServerConn.Enabled = (RadComboBoxLicMode.SelectedValue == "2") ? true : false;
        }

        /// <summary>
        /// Keeps the workgroup and domain options exclusive in code and enables only the fields
        /// that belong to the checked option. RadioButtonDomain_CheckedChanged is its mirror, so
        /// any change to these fields must be made in both handlers.
        /// </summary>
        protected void RadioButtonWorkgroup_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton selectedOption = (RadioButton)sender;

            Boolean checkedVal = selectedOption.Checked;

            RadioButtonDomain.Checked = !checkedVal;

            LabelJoinWorkgroup.Enabled = checkedVal;
            RadTextBoxWorkgroup.Enabled = checkedVal;

            LabelDomain.Enabled = !checkedVal;
            RadTextBoxDomain.Enabled = !checkedVal;

            LabelDomainOU.Enabled = !checkedVal;
            RadTextBoxDomainOU.Enabled = !checkedVal;

            LabelDomainAccount.Enabled = !checkedVal;

            LabelUser.Enabled = !checkedVal;
            RadTextBoxDomainUserName.Enabled = !checkedVal;

            LabelUserPassword.Enabled = !checkedVal;
            RadTextBoxDomainUserPassword.Enabled = !checkedVal;
        }

        protected void RadioButtonDomain_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton selectedOption = (RadioButton)sender;

            Boolean checkedVal = selectedOption.Checked;

            // Mirror of the workgroup handler, with the enabled states reversed.
            RadioButtonWorkgroup.Checked = !checkedVal;

            LabelJoinWorkgroup.Enabled = !checkedVal;
            RadTextBoxWorkgroup.Enabled = !checkedVal;

            LabelDomain.Enabled = checkedVal;
            RadTextBoxDomain.Enabled = checkedVal;

            LabelDomainOU.Enabled = checkedVal;
            RadTextBoxDomainOU.Enabled = checkedVal;

            LabelDomainAccount.Enabled = checkedVal;

            LabelUser.Enabled = checkedVal;
            RadTextBoxDomainUserName.Enabled = checkedVal;

            LabelUserPassword.Enabled = checkedVal;
            RadTextBoxDomainUserPassword.Enabled = checkedVal;
        }

        /// <summary>
        /// Searches the list in order and returns the first item whose Name matches exactly, case
        /// included, or null when none matches or the sequence is empty.
        /// </summary>
        private static SoftwareItem GetOrder(IEnumerable<SoftwareItem> ordersToSearchIn, string name)
        {
            foreach (SoftwareItem order in ordersToSearchIn)
            {
                if (order.Name == name)
                {
                    return order;
                }
            }

            return null;
        }

        /// <summary>
        /// Closes the window passing false, whereas the finish path passes returnToParent.
        /// </summary>
        protected void RadWizardTSWizard_CancelButtonClick(object sender, WizardEventArgs e)
        {
            GUI.CloseRadWindow(Page, false);
        }

        /// <summary>
        /// Keeps the two admin options exclusive in code. The password box is usable only when the
        /// enable-account option is on, and RadioButtonEnableAdminAccount_CheckedChanged mirrors
        /// this handler.
        /// </summary>
        protected void RadioButtonRandomizeAdminPassword_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton selectedOption = (RadioButton)sender;

            Boolean checkedVal = selectedOption.Checked;

            RadioButtonEnableAdminAccount.Checked = !checkedVal;
            RadTextBoxLocalAdminPassword.Enabled = !checkedVal;
        }

        protected void RadioButtonEnableAdminAccount_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton selectedOption = (RadioButton)sender;

            Boolean checkedVal = selectedOption.Checked;

            RadioButtonRandomizeAdminPassword.Checked = !checkedVal;
            RadTextBoxLocalAdminPassword.Enabled = checkedVal;
        }

        /// <summary>
        /// Capture links can be enabled only while the save point item with value "2" is selected.
        /// </summary>
        protected void RadioButtonListSavePoint_SelectedIndexChanged(object sender, EventArgs e)
        {
            CheckBoxCaptureLinks.Enabled = RadioButtonListSavePoint.Items.FindByValue("2").Selected;
        }

        /// <summary>
        /// Copies a saved template into the form. TryParse leaves ID at 0 for any value that is not
        /// a number, and only IDs above 0 are looked up, so the prompt item or an unknown template
        /// changes nothing. Each combo selection is applied only when an item with the stored value
        /// exists; otherwise that combo keeps its current choice.
        /// </summary>
        protected void RadButtonLoadTemplate_Click(object sender, EventArgs e)
        {
            int ID = 0;
            int.TryParse(RadComboBoxTSTemplate.SelectedValue, out ID);

            TaskSequenceTemplateItem ts = null;

            if (ID > 0)
                ts = TaskSequenceTemplate.GetItem(ID);

            if (ts != null)
            {
                RadComboBoxItem item = null;

                // Boot Image
                item = RadComboBoxBootImage.Items.FindItemByValue(ts.BootImageID);
                if (item != null)
                    item.Selected = true;

                // Image packages
                item = RadComboBoxImagePackages.Items.FindItemByValue(ts.OSImageID);
                if (item != null)
                {
                    item.Selected = true;

                    // Image
                    RadComboBoxImage.Items.Clear();

                    IList<IDictionary<string, string>> packageProperties = OSImage.GetImageInformation(RadComboBoxImagePackages.SelectedValue);

                    foreach (Dictionary<string, string> image in packageProperties)
                    {
                        string imageIndex = image["Index"];
                        string imageName = image["Name"];

                        RadComboBoxImage.Items.Add(new RadComboBoxItem(imageIndex + " - " + imageName, imageIndex));
                    }

                    // OSImageIndex is matched as a string against the Index values, so an index
                    // that no longer exists in the package leaves no image selected.
                    item = RadComboBoxImage.Items.FindItemByValue(ts.OSImageIndex.ToString());
                    if (item != null)
                        item.Selected = true;
                }

                // Format Hard-drive
                CheckBoxFormat.Checked = ts.FormatTarget;

                // Use BitLocker
                CheckBoxUseBitLocker.Checked = ts.UseBitLocker;

                // Organization
                RadTextBoxOrganization.Text = ts.Organization;

                // Organization User Name
                RadTextBoxOrganizationUserName.Text = ts.OrganizationUserName;

                // Windows Product Key
                RadTextBoxKey.Text = ts.WindowsProductKey;

                // Server License Mode
                item = RadComboBoxLicMode.Items.FindItemByValue(ts.ServerLicensingMode.ToString());
                if (item != null)
                    item.Selected = true;

                // Max Server Connections
                RadNumericTextBoxMaxServerConn.Value = ts.MaxServerConnections;

                // Local Admin account
                if (ts.RandomizeLocalAdmin == true)
                {
                    RadioButtonRandomizeAdminPassword.Checked = true;
                    RadioButtonEnableAdminAccount.Checked = false;
                }
                else
                {
                    RadioButtonRandomizeAdminPassword.Checked = false;
                    RadioButtonEnableAdminAccount.Checked = true;
                    RadTextBoxLocalAdminPassword.Text = ts.LocalAdminPassword;
                }

                // Network access Workgroup
                RadioButtonWorkgroup.Checked = ts.JoinWorkgroup;
                RadTextBoxWorkgroup.Text = ts.WorkgroupName;

                // Network access Domain
                RadioButtonDomain.Checked = ts.JoinDomain;
                RadTextBoxDomain.Text = ts.DomainName;

                RadTextBoxDomainOU.Text = ts.DomainOU;

                RadTextBoxDomainUserName.Text = ts.DomainJoinUserName;

                RadTextBoxDomainUserPassword.Text = ts.DomainJoinUserPassword;

                // ConfigMgr client
                if (!String.IsNullOrEmpty(ts.ConfigMgrClientPackageID))
                {
                    item = RadComboBoxClientPackage.FindItemByValue(ts.ConfigMgrClientPackageID);
                    if (item != null)
                        item.Selected = true;
                }

                RadTextBoxClientPackageInstallProp.Text = ts.ConfigMgrClientPackageProperties;

                // USMT
                CheckBoxUseUSMT.Checked = ts.CaptureUSMT;
                if (!String.IsNullOrEmpty(ts.USMTPackageID))
                {
                    item = RadComboBoxUSMT.FindItemByValue(ts.USMTPackageID);
                    if (item != null)
                        item.Selected = true;
                }

                // A save point or update mode that has no matching item falls back to the LoadData
                // defaults, "1" and "0".
                ListItem savepoint = RadioButtonListSavePoint.Items.FindByValue(ts.CaptureSavePointType.ToString());
                if (savepoint != null)
                    savepoint.Selected = true;
                else
                    RadioButtonListSavePoint.SelectedValue = "1";

                CheckBoxCaptureLinks.Checked = ts.CaptureLinks;

                CheckBoxCaptureNetwork.Checked = ts.CaptureNetwork;

                CheckBoxCaptureWindowsSettings.Checked = ts.CaptureWindowsSettings;

                ListItem update = RadioButtonListUpdates.Items.FindByValue(ts.UpdateInstallMode.ToString());
                if (update != null)
                    update.Selected = true;
                else
                    RadioButtonListUpdates.SelectedValue = "0";

                CheckBoxUpdatesUseCache.Checked = ts.UseUpdatesCache;
            }
        }

        /// <summary>
        /// Moves the selected rows one place up in the SelectedSoftware list, which is the grid's
        /// data source, so each grid ItemIndex equals a list position. insertAt is the row just
        /// above the first selected row. When that row is already at the top, insertAt is -1 and
        /// nothing moves.
        /// </summary>
        protected void RadButtonUpSoftware_Click(object sender, EventArgs e)
        {
            if (RadGridSelected.SelectedItems == null || RadGridSelected.SelectedItems.Count == 0)
                return;

            GridItemCollection items = RadGridSelected.SelectedItems;
            var existing = this.ViewState["SelectedSoftware"] as List<SelectedSoftware>;
            int insertAt = -1;

            try
            {
                // If reading the first selected item's index throws, a notice is shown and
                // insertAt stays -1, so the method returns without moving anything.
                insertAt = items[0].ItemIndex - 1;
            }
            catch (ArgumentOutOfRangeException)
            {
                gui.ShowNotification("Select an item to move", GUI.RadAlertIconType.Information, Page);
            }
            if (insertAt < 0)
                return;

            IList<SelectedSoftware> selectedOrders = new List<SelectedSoftware>();
            foreach (GridDataItem item in items)
            {
                // Grid rows are mapped back by PackageID to the very objects in the ViewState
                // list, so that List.Remove removes those objects.
                SelectedSoftware order = GetOrder(existing, item["PackageID"].Text);
                if (order != null)
                    selectedOrders.Add(order);
            }

            // The rows are reversed so that each one, reinserted at the same index, lands above
            // the row inserted before it and the group keeps its order. For example, with A,B,C,D
            // and C then D selected, insertAt is 1; inserting D gives A,D,B,C, and then inserting
            // C gives A,C,D,B.
            selectedOrders = selectedOrders.Reverse().ToList();
            foreach (SelectedSoftware order in selectedOrders)
            {
                existing.Remove(order);
                existing.Insert(insertAt, order);
            }

            this.ViewState["SelectedSoftware"] = existing;
            RadGridSelected.DataSource = this.ViewState["SelectedSoftware"] as List<SelectedSoftware>;
            RadGridSelected.DataBind();

            // After the rebind, the moved rows are selected again one index above their old
            // positions, so repeated clicks keep moving the same rows.
            var shifted = new List<int>();
            foreach (GridDataItem item in items)
            {
                int newIndex = item.ItemIndex - 1;
                shifted.Add(newIndex);
            }

            foreach (int index in shifted)
            {
                RadGridSelected.Items[index].Selected = true;
            }
        }

        protected void RadButtonDownSoftware_Click(object sender, EventArgs e)
        {
            if (RadGridSelected.SelectedItems == null || RadGridSelected.SelectedItems.Count == 0)
                return;

            GridItemCollection items = RadGridSelected.SelectedItems;
            var existing = this.ViewState["SelectedSoftware"] as List<SelectedSoftware>;

            Logging.Trace(LogLevel.Debug, "Reordering rows upon button down action.");
            int insertAt = -1;

            // After the loop, insertAt is one past the last item in the selection, which is the
            // row the group will move below.
            foreach (GridDataItem item in items)
            {
                insertAt = item.ItemIndex + 1; // insert after the last selected item
            }

            // Check that the insertAt pos is still within the bounds 
            if (insertAt > ((GridItemCollection)RadGridSelected.Items).Count - 1)
            {
                return;
            }

            if (insertAt == -1)
                return;

            IList<SelectedSoftware> selectedOrders = new List<SelectedSoftware>();
            foreach (GridDataItem item in items)
            {
                SelectedSoftware order = GetOrder(existing, item["PackageID"].Text);
                if (order != null)
                    selectedOrders.Add(order);
            }

            // The rows are reinserted in selection order without reversing. For example, with
            // A,B,C,D and A then B selected, insertAt is 2; A gives B,C,A,D, and then B gives
            // C,A,B,D.
            foreach (SelectedSoftware order in selectedOrders)
            {
                existing.Remove(order);
                existing.Insert(insertAt, order);
            }

            this.ViewState["SelectedSoftware"] = existing;
            RadGridSelected.DataSource = this.ViewState["SelectedSoftware"] as List<SelectedSoftware>;
            RadGridSelected.DataBind();

            // The moved rows are selected again one index below their old positions.
            var shifted = new List<int>();
            foreach (GridDataItem item in items)
            {
                int newIndex = item.ItemIndex + 1;
                shifted.Add(newIndex);
            }

            foreach (int index in shifted)
            {
                RadGridSelected.Items[index].Selected = true;
            }
        }
        /// <summary>
        /// Returns the first selected row with this PackageID, or null. The up, down and drag
        /// handlers use it to turn grid rows into the objects held in the ViewState list.
        /// </summary>
        private static SelectedSoftware GetOrder(IEnumerable<SelectedSoftware> ordersToSearchIn, string packageID)
        {
            foreach (SelectedSoftware order in ordersToSearchIn)
            {
                if (order.PackageID == packageID)
                {
                    return order;
                }
            }

            return null;
        }

        /// <summary>
        /// Handles drops of rows within RadGridSelected only. An empty HtmlElement means the drop
        /// landed on a grid row rather than on an HTML element, and both the dragged row and the
        /// destination row must belong to this grid. Drops anywhere else change nothing.
        /// </summary>
        protected void RadGridSelected_RowDrop(object sender, GridDragDropEventArgs e)
        {
            if (string.IsNullOrEmpty(e.HtmlElement))
            {
                //when reordering rows inside the same grid
                if (e.DraggedItems[0].OwnerGridID == ((RadGrid)sender).ClientID)
                {
                    if (e.DestDataItem != null && e.DestDataItem.OwnerGridID == ((RadGrid)sender).ClientID)
                    {
                        Logging.Trace(LogLevel.Debug, "Reordering rows upon DragnDrop action.");

                        var existing = this.ViewState["SelectedSoftware"] as List<SelectedSoftware>;
                        var destination = GetOrder(existing, e.DestDataItem["PackageID"].Text);
                        // insertAt starts at the destination's list position and is shifted so
                        // that the removals land the rows on the intended side. For example, with
                        // A,B,C,D, dragging A above C gives 2, then 1, and the result is B,A,C,D.
                        // Dragging D below B gives 1, then 2, and the result is A,B,D,C.
                        int insertAt = existing.IndexOf(destination);

                        if (e.DropPosition == GridItemDropPosition.Above && e.DestDataItem.ItemIndex > e.DraggedItems[0].ItemIndex)
                        {
                            insertAt--; //insert at top causes issues, so insert above, but one below top instead
                        }
                        if (e.DropPosition == GridItemDropPosition.Below && e.DestDataItem.ItemIndex < e.DraggedItems[0].ItemIndex)
                        {
                            insertAt++;
                        }

                        // The moved rows are the grid's selected rows, reversed for the same
                        // reason as in the up handler, so that inserting each one at the same
                        // index keeps their relative order.
                        List<SelectedSoftware> selectedOrders = new List<SelectedSoftware>();
                        foreach (GridDataItem item in e.DestinationGrid.SelectedItems)
                        {
                            SelectedSoftware order = GetOrder(existing, item["PackageID"].Text);
                            if (order != null)
                                selectedOrders.Add(order);
                        }

                        selectedOrders.Reverse();
                        foreach (SelectedSoftware order in selectedOrders)
                        {
                            existing.Remove(order);
                            existing.Insert(insertAt, order);
                        }

                        this.ViewState["SelectedSoftware"] = existing;
                        RadGridSelected.DataSource = this.ViewState["SelectedSoftware"] as List<SelectedSoftware>;
                        RadGridSelected.DataBind();
                    }
                }
            }
        }

        /// <summary>
        /// Appends one row to the SelectedSoftware list in ViewState, creating the list on first
        /// use. The item is looked up by PackageID only in the SoftwareList stored by LoadData, so
        /// an ID outside that list adds nothing. The program text becomes the row's Action. Adding
        /// the same package twice gives two rows, and any exception is logged and not rethrown.
        /// </summary>
        private void AddPackage(string packageId, string program)
        {
            try
            {
                List<SoftwareItem> currentSoftware = this.ViewState["SoftwareList"] as List<SoftwareItem>;
                SoftwareItem softwareItem = currentSoftware.Where(x => x.PackageId == packageId).FirstOrDefault();

                if (softwareItem != null)
                {
                    List<SelectedSoftware> selectedSoftware = new List<SelectedSoftware>();
                    if (this.ViewState["SelectedSoftware"] != null)
                        selectedSoftware = this.ViewState["SelectedSoftware"] as List<SelectedSoftware>;

                    SelectedSoftware row = new SelectedSoftware();
                    row.Software = softwareItem;
                    row.PackageID = softwareItem.PackageId;
                    row.ID = softwareItem.Id;
                    row.Name = softwareItem.Name;
                    row.Action = program;
                    // Type stores the formatted type text, while PackageID is the key that later
                    // handlers use to find this row.
                    row.Type = softwareItem.PackageTypeIdFormatted;

                    selectedSoftware.Add(row);

                    // Assigning the list back to ViewState covers the first add, when a new list
                    // was created above.
                    this.ViewState["SelectedSoftware"] = selectedSoftware;
                }
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, "TS_Manage: Error in AddPackage: " + ex.Message, 0);
            }
        }

        /// <summary>
        /// For each data row, sets the PackageType text from the numeric Type cell and picks the
        /// program the Action button will add. For the filter row, reselects the type combo that
        /// matches the current filter expression.
        /// </summary>
        protected void RadGridSoftware_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem dataItem = e.Item as GridDataItem;

                string whatsOnDP = ((SoftwareItem)(dataItem.DataItem)).DPCountFormatted;

                // TryParse writes 0 into type when the Type cell is not a number, replacing the
                // initial 1. A type that matches none of the four cases leaves the PackageType
                // text as bound.
                int type = 1;
                int.TryParse(dataItem["Type"].Text, out type);
                // type 1= Package
                // type 2 = Sequence
                // type 7 = AppV
                // type 6000 = application
                switch (type)
                {
                    case (int)Software.SoftwareType.Packages:
                        dataItem["PackageType"].Text = "Package";
                        break;
                    case (int)Software.SoftwareType.TaskSequence:
                        dataItem["PackageType"].Text = "Task Sequence";
                        break;
                    case (int)Software.SoftwareType.AppV:
                        dataItem["PackageType"].Text = "AppV Package";
                        break;
                    case (int)Software.SoftwareType.Applications:
                        dataItem["PackageType"].Text = "Application";
                        break;
                }

                // The button is taken as the second control in the Action cell, which depends on
                // the cell's template layout. When that control is not a RadButton, the row is
                // left as it is.
                RadButton button = dataItem["Action"].Controls[1] as RadButton;

                if (button != null)
                {
                    string defaultText = "Install";

                    // Applications are always "Install" and ignore programs.
                    if (dataItem["PackageType"].Text != "Application")
                    {
                        defaultText = String.Empty;

                        // button.Value collects all program names of the package joined with "|";
                        // for example, programs "Install" and "Uninstall" give
                        // "Install|Uninstall".
                        EnumerableRowCollection<DataRow> programs = GlobalSettings.GlobalPrograms().AsEnumerable().Where(rows => rows.Field<string>("PkgID") == dataItem["PackageID"].Text);

                        List<string> programList = new List<string>();
                        foreach (DataRow dr in programs)
                        {
                            string program = dr.Field<string>("Name");
                            programList.Add(program);

                            if (defaultText == String.Empty)
                            {
                                defaultText = program;
                            }
                            else
                            {
                                defaultText = defaultText + "|" + program;
                            }
                        }

                        // The button text is chosen in this order: a program named exactly
                        // "Install"; otherwise the first name starting with "install"; otherwise
                        // the first starting with "run" (both ignoring case); otherwise the first
                        // program. For "Uninstall" and "Run quiet" the text is "Run quiet",
                        // because "Uninstall" does not start with "install".
                        string install = programList.FirstOrDefault(x => x.StartsWith("install", StringComparison.OrdinalIgnoreCase));

                        if (install == null)
                            install = programList.FirstOrDefault(x => x.StartsWith("run", StringComparison.OrdinalIgnoreCase));

                        if (install == null)
                        {
                            if (programList.Count > 0)
                                button.Text = programList[0];
                        }
                        else
                        {
                            if (programList.Contains("Install"))
                                button.Text = "Install";
                            else
                                button.Text = install;
                        }
                    }
                    else
                    {
                        button.Text = "Install";
                    }

                    button.Value = defaultText;

                    // A package with no programs ends up with empty button text, and its row is
                    // hidden so it cannot be added.
                    if (String.IsNullOrEmpty(button.Text))
                        e.Item.Display = false;
                }
            }
            else if (e.Item is GridFilteringItem)
            {
                // Only the exact expressions for types 1, 2 and 6000 are recognised; any other
                // expression leaves both the combo and the count label as they are. The count
                // comes from the restricted list for that type, not from the rows currently shown.
                RadComboBox rcmbCategory = (e.Item as GridFilteringItem)["PackageType"].FindControl("RadComboBoxTypeFilter") as RadComboBox;

                // Restore Software Type
                string currentFilter = RadGridSoftware.MasterTableView.FilterExpression;
                RadComboBoxItem foundItem = null;
                if (currentFilter != string.Empty)
                {
                    var noOfItems = 0;

                    switch (currentFilter)
                    {
                        case "([PackageTypeID] = 1)":
                            foundItem = rcmbCategory.Items.FindItemByValue("1");

                            noOfItems = RestrictSoftwareItemTypes().Where(s => s.PackageTypeId == (int)Software.SoftwareType.Packages).Count();

                            labelSoftwareCount.Text = DisplayCountResult(noOfItems, "software items", "item");
                            break;
                        case "([PackageTypeID] = 2)":
                            foundItem = rcmbCategory.Items.FindItemByValue("2");

                            noOfItems = RestrictSoftwareItemTypes().Where(s => s.PackageTypeId == (int)Software.SoftwareType.TaskSequence).Count();

                            labelSoftwareCount.Text = DisplayCountResult(noOfItems, "software items", "item");
                            break;
                        case "([PackageTypeID] = 6000)":
                            foundItem = rcmbCategory.Items.FindItemByValue("6000");

                            noOfItems = RestrictSoftwareItemTypes().Where(s => s.PackageTypeId == 6000).Count();

                            labelSoftwareCount.Text = DisplayCountResult(noOfItems, "software items", "item");
                            break;
                    }
                }
                if (foundItem != null)
                    foundItem.Selected = true;
            }
        }

        /// <summary>
        /// Removes the first SelectedSoftware entry that has the row's PackageID. The loop breaks
        /// right after Remove, because continuing a foreach over a list that has changed throws.
        /// The list object is the one held in ViewState, so the change persists, and Rebind then
        /// reloads the grid through RadGridSelected_NeedDataSource.
        /// </summary>
        protected void RadGridSelected_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "remove":
                    GridDataItem dataItem = e.Item as GridDataItem;

                    if (this.ViewState["SelectedSoftware"] != null)
                    {
                        List<SelectedSoftware> selectedSoftware = this.ViewState["SelectedSoftware"] as List<SelectedSoftware>;

                        foreach (SelectedSoftware item in selectedSoftware)
                        {
                            if (dataItem["PackageID"].Text == item.PackageID)
                            {
                                selectedSoftware.Remove(item);
                                break;
                            }
                        }
                    }

                    RadGridSelected.Rebind();
                    break;
            }
        }

        /// <summary>
        /// An empty array gives an empty grid until something is added.
        /// </summary>
        protected void RadGridSelected_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            if (this.ViewState["SelectedSoftware"] != null)
                RadGridSelected.DataSource = this.ViewState["SelectedSoftware"] as List<SelectedSoftware>;
            else
                RadGridSelected.DataSource = new string[] { };
        }

        /// <summary>
        /// The "add" command passes the row's PackageID and the Action button's text, which is the
        /// program chosen in ItemDataBound, to AddPackage and then rebinds the selected grid. The
        /// "filter" command runs the name search for the custom filter column.
        /// </summary>
        protected void RadGridSoftware_ItemCommand(object sender, GridCommandEventArgs e)
        {
            switch (e.CommandName.ToLower())
            {
                case "add":
                    GridDataItem dataItem = e.Item as GridDataItem;

                    AddPackage(dataItem["packageID"].Text, ((RadButton)dataItem["Action"].Controls[1]).Text);

                    RadGridSelected.Rebind();
                    break;

                case "filter":
                    foreach (GridColumn actualColumn in e.Item.OwnerTableView.Columns)
                    {
                        // The column's own filter value and function are cleared so the grid does
                        // not apply its own filter, and SetSoftwareFilterFromCustomFilter computes
                        // the list from the owner's expression instead.
                        if (actualColumn.ColumnType == typeof(SoftwareFilteringColumn).Name)
                        {
                            // Clear filter first
                            actualColumn.CurrentFilterValue = string.Empty;
                            actualColumn.CurrentFilterFunction = GridKnownFunction.NoFilter;
                            SetSoftwareFilterFromCustomFilter(actualColumn);
                            actualColumn.ResetCurrentFilterValue();
                        }
                        if (actualColumn.UniqueName == "SoftwareType")
                        {
                            string filterDataType = actualColumn.ColumnType;
                            Pair argument = (Pair)e.CommandArgument;
                            RadComboBox rcmbCategory = ((GridFilteringItem)e.Item)[argument.Second.ToString()].FindControl("RadComboBoxTypeFilter") as RadComboBox;
                            if (rcmbCategory != null)
                            {
                                RadComboBoxItem item = rcmbCategory.FindItemByText(rcmbCategory.SelectedItem.Text);
                            }
                        }
                    }
                    break;
            }
        }

        private void SetSoftwareFilterFromCustomFilter(GridColumn actualColumn)
        {
            // The incoming query seems "wrong".
            // For example, if I want to search for "powered" my filter looks like this
            // (ColumnName contains 'Powered')
            // Which I expected.
            // But if I search for say "adobe audition"

            // My filter looks like (ColumnName contains 'Adobe Audition')
            // So it does not seem to know that I want it to see they are two search strings.
            // That is why I need to do this

            // Then when I search for "Adobe*Audition*Rev.4*CS3"
            // The filter actually looks like this
            // (ColumnName contains 'Adobe*Audition*Rev.4*CS3') or something equally wrong

            // My first iteration  was to make the query .Contains(actualColumn.Owner.FilterExpression)
            // which did search for Adobe, but not Adobe*Audition in that order.
            // Thereafter I would have had to search through the query for the multiple instances.

            // Too convoluted
            // Instead we will now split the query out and search for a maximum of Six parts seperated either by a * or a space char
            // This is defintely not ideal, but probably 95% of the use cases are covered.

            string[] searchStrings = new string[] { };
            string orderBy = string.Empty;

            // With no expression, the result is the whole restricted list. Either way
            // currentFilterSoftwareList ends up non-null, which is one of the two conditions
            // RadGridSoftware_NeedDataSource checks before binding it.
            if (actualColumn.Owner.FilterExpression != string.Empty)
            {
                // Split the incoming query into separate parts
                searchStrings = actualColumn.Owner.FilterExpression.Split(new char[] { ' ', '*' });

                // Empty parts produced by repeated separators match every name, because IndexOf
                // with an empty string returns 0. For example, "Adobe  CS3" splits into "Adobe",
                // "" and "CS3", and the middle part always passes.
                switch (searchStrings.Length)
                {
                    case 1: // one spaces/*, e.g. Adobe
                        var output1 = RestrictSoftwareItemTypes().Where(sw => (sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1));
                        currentFilterSoftwareList = output1.ToList();
                        break;

                    // Each part may appear anywhere in the name and in any order, ignoring case;
                    // for example, "Audition*Adobe" also matches "adobe audition cs3".
                    case 2: // two spaces/*, e.g. Adobe Audition
                        var output2 = RestrictSoftwareItemTypes().Where(sw => (sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 // Adobe Cs3
                                                                           ));
                        currentFilterSoftwareList = output2.ToList();
                        break;

                    case 3: // three spaces/*, e.g. Adobe Audition Rev.4
                        var output3 = RestrictSoftwareItemTypes().Where(sw => (sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1
                                                                           ));
                        currentFilterSoftwareList = output3.ToList();
                        break;

                    case 4: // four spaces/*, e.g. Adobe Audition Rev.4 CS3
                        var output4 = RestrictSoftwareItemTypes().Where(sw => (sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1
                                                                           ));
                        currentFilterSoftwareList = output4.ToList();
                        break;

                    case 5: // five spaces/*, e.g. Adobe Audition Rev.4 CS3 
                        var output5 = RestrictSoftwareItemTypes().Where(sw => (sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[4], StringComparison.OrdinalIgnoreCase) != -1
                                                                           ));
                        currentFilterSoftwareList = output5.ToList();
                        break;

                    case 6: // six spaces/*, e.g. Adobe Audition Rev.4 CS3 EN3
                        var output6 = RestrictSoftwareItemTypes().Where(sw => (sw.Name.IndexOf(searchStrings[0], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[1], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[2], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[3], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[4], StringComparison.OrdinalIgnoreCase) != -1 &&
                                                                           sw.Name.IndexOf(searchStrings[5], StringComparison.OrdinalIgnoreCase) != -1
                                                                           ));
                        currentFilterSoftwareList = output6.ToList();
                        break;

                    // More than six parts falls back to one search for the whole expression, and
                    // unlike the cases above this search is case-sensitive.
                    default: // Filter as usual
                        var outputDefault = RestrictSoftwareItemTypes().Where(sw => (sw.Name.IndexOf(actualColumn.Owner.FilterExpression) != -1));
                        currentFilterSoftwareList = outputDefault.ToList();
                        break;
                }

                actualColumn.Owner.FilterExpression = string.Empty;
            }
            else
            {
                currentFilterSoftwareList = RestrictSoftwareItemTypes().ToList();
            }
        }

        /// <summary>
        /// Runs on every request. The per-user cache entry "allDistributionSoftware" is read first.
        /// On a miss, the list is built with GetAllowedSoftware, logged with its count and stored
        /// for later requests, so a user's list changes only once that cache entry is gone.
        /// </summary>
        private void CheckData()
        {
            if (ws == null)
                ws = new DistSelection();

            allowedSoftware = (IList<SoftwareItem>)Caching.GetCustom("allDistributionSoftware", Page.User.Identity.Name);
            if (allowedSoftware == null)
            {
                Logging.Trace(LogLevel.Debug, "CheckData", "Getting software.");
                allowedSoftware = GetAllowedSoftware();
                Logging.Trace(LogLevel.Debug, "CheckData", DisplayCountResult(allowedSoftware.Count, "Software items returned", "item"));
                Caching.AddCustom("allDistributionSoftware", Page.User.Identity.Name, allowedSoftware);
            }
        }

        /// <summary>
        /// Builds a count label and turns the plural into the singular for counts up to 1 by
        /// replacing singular + "s" in msg. For example, (3, "software items", "item") gives "3
        /// software items", and (1, "software items", "item") gives "1 software item".
        /// </summary>
        private string DisplayCountResult(int count, string msg, string singular)
        {
            string singularPlural = String.Format("{0}s", singular);
            string msgToDisplay = (count > 1) ? msg : msg.Replace(singularPlural, singular);
            return String.Format("{0} {1}", count.ToString(), msgToDisplay);
        }

        /// <summary>
        /// Keeps the current user's portal software that is neither expired nor superseded.
        /// </summary>
        private List<SoftwareItem> GetAllowedSoftware()
        {
            List<SoftwareItem> filteredSoftware = new List<SoftwareItem>();
            IList<SoftwareItem> integratedSoftware = GlobalSettings.PortalSoftwareList(Page.User.Identity.Name).Where(s => !s.IsExpired).ToList();

            foreach (SoftwareItem item in integratedSoftware)
            {
                if (!(item.IsExpired || item.IsSuperseded))
                {
                    filteredSoftware.Add(item);
                }
            }
            return filteredSoftware;
        }

        /// <summary>
        /// Any custom filter column the grid creates gets the current restricted list, like the one
        /// added in LoadData.
        /// </summary>
        protected void RadGridSoftware_ColumnCreating(object sender, GridColumnCreatingEventArgs e)
        {
            if (e.ColumnType == typeof(SoftwareFilteringColumn).Name)
            {
                e.Column = new SoftwareFilteringColumn(RestrictSoftwareItemTypes().ToList());
            }
        }

        /// <summary>
        /// Yields allowedSoftware without task sequences (PackageTypeId 2) when the session's
        /// fromView value is "user", in any case. A missing session value counts as not user view,
        /// and a null allowedSoftware gives an empty array. The session flag is read once per call,
        /// while the Where runs again each time the result is enumerated.
        /// </summary>
        private IEnumerable<SoftwareItem> RestrictSoftwareItemTypes()
        {
            bool fromUserView = Session["fromView"]?.ToString().Equals("user", StringComparison.InvariantCultureIgnoreCase) ?? false;
            // PackageTypeId == 1 - Package
            // PackageTypeId == 2 - Sequence
            // PackageTypeId == 7 - AppV
            // PackageTypeId == 6000 - Application
            return allowedSoftware?.Where(s => !fromUserView || s.PackageTypeId != 2) ?? new SoftwareItem[0];
        }

        /// <summary>
        /// Chooses the grid's data: the name-search result when a Name clause was found in the
        /// filter expression and currentFilterSoftwareList is set, and otherwise the full
        /// restricted list. The count label follows whichever list is bound.
        /// </summary>
        protected void RadGridSoftware_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            Boolean filterExists = false;

            Logging.Trace(LogLevel.Debug, "RadGridPackages_NeedDataSource", "Getting filter expressions");
            string rebindReason = e.RebindReason.ToString();

            string currentFilter = RadGridSoftware.MasterTableView.FilterExpression;
            Logging.Trace(LogLevel.Debug, "RadGridPackages_NeedDataSource", "filter expression '" + currentFilter);

            // Cuts the Name LIKE clause out so only the type conditions remain for the grid. The
            // clause is taken to end at the first ")" after its start, so search text containing
            // ")" ends it early. For example, "(([PackageTypeID] = 1)) AND ([Name] LIKE '%x%')"
            // leaves "(([PackageTypeID] = 1)) AND ". Its trimmed form ends in " AND", so the last
            // four characters are cut, giving "(([PackageTypeID] = 1)) ".
            if (currentFilter.Contains("([Name] LIKE"))
            {
                // We need to do this because the filter incorrecty mixes AND & OR queries
                // e.g. ([Name] LIKE '%Example Deploy%') AND (([PackageTypeID] = '1') OR ([PackageTypeID] = '6000'))

                // Remove the [Name] part of the filter
                // Return only the part prior to the AND
                int startIndexOfFilter = currentFilter.IndexOf("([Name] LIKE");
                int EndIndexOfFilter = currentFilter.IndexOf(")", startIndexOfFilter);
                string exactPartOfSearchString = currentFilter.Substring(startIndexOfFilter, EndIndexOfFilter - startIndexOfFilter + 1);

                string filter = currentFilter.Replace(exactPartOfSearchString, string.Empty);
                if (filter.Trim().EndsWith(" AND"))
                    filter = filter.Substring(0, filter.Length - 4);

                // Remove the Name part of the filter
                RadGridSoftware.MasterTableView.FilterExpression = filter;
                Logging.Trace(LogLevel.Debug, "RadGridPackages_NeedDataSource", "Recalculated filter expression and returned '" + filter);
                filterExists = true;
            }

            // Check for any previously selected software from webservice
            if (currentFilterSoftwareList != null & filterExists)
            {
                Logging.Trace(LogLevel.Debug, "RadGridPackages_NeedDataSource", "Returning filtered software");

                // Remove selected software packages if found in any filterlist
                if (ws.GetSoftwareList().Count > 0)
                {
                    foreach (DistributionSoftwareItem selectedSoftware in ws.GetSoftwareList())
                    {
                        var existing = currentFilterSoftwareList.Where(x => x.Id == selectedSoftware.Id).ToList();
                        foreach(var existingItem in existing)
                        {
                            currentFilterSoftwareList.Remove(existingItem);
                        }
                    }
                }

                RadGridSoftware.DataSource = currentFilterSoftwareList;
                labelSoftwareCount.Text = DisplayCountResult(currentFilterSoftwareList.Count, "software items", "item");
            }
            else
            {
                Logging.Trace(LogLevel.Debug, "RadGridPackages_NeedDataSource", "Returning all (unfiltered) software");

                // RestrictSoftwareItemTypes is called twice, once for the data source and once for
                // the count, and both reflect allowedSoftware and the session flag at this moment.
                RadGridSoftware.DataSource = RestrictSoftwareItemTypes();
                labelSoftwareCount.Text = DisplayCountResult(RestrictSoftwareItemTypes().Count(), "software items", "item");
            }

        }

        /// <summary>
        /// Internal container class for the Already selected packages.
        /// </summary>
        [Serializable]
        private class SelectedSoftware
        {
            /// <summary>
            /// Instances are stored in ViewState, which is why the class is marked Serializable.
            /// PackageID is the key used by both GetOrder overloads' callers and the remove
            /// command, Action holds the program text passed to AddPackage, and Type holds the
            /// formatted package type.
            /// </summary>
            public int ID { get; set; }
            public string PackageID { get; set; }
            public string Name { get; set; }
            public SoftwareItem Software { get; set; }
            public string Action { get; set; }
            public string Type { get; set; }
        }

    }
}
