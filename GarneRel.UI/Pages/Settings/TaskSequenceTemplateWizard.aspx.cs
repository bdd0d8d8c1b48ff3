/*
 * Drives a dialog wizard that creates a new task sequence template or edits an existing one. On
 * the first request, LoadData fills the combo boxes and, when the "id" query string names a stored
 * template, copies that template's values into the controls. Postback handlers keep paired radio
 * buttons in step, enable or disable dependent fields, and rebuild the image index list whenever a
 * different image package is chosen. The Finish handler checks the name for new templates and runs
 * ReadyForCreation. It then copies every control back into a TaskSequenceTemplateItem, saves it
 * and closes the window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.UI;
using GarneRel.ConfigMgr;
using GarneRel.Core.DAL;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

namespace GarneRel.UI.Pages.Settings
{
    public partial class TaskSequenceTemplateWizard : BaseDialog
    {
        #region Page Events

        /// <summary>
        /// Zero means create mode. Page_Load parses it on every request, postbacks included, so it
        /// is already set when the Finish handler runs.
        /// </summary>
        private int templateID = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            // TryParse leaves 0 when "id" is missing or not a number, which sends both LoadData
            // and the Finish handler down the create path.
            int.TryParse(Request.QueryString["id"], out templateID);

            // Controls are filled only on the first request. On postbacks their items and
            // selections come back from view state, and reloading would overwrite what the user
            // has entered.
            if (!IsPostBack)
            {
                LoadData();
            }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Binds the client and USMT combo boxes to the same global package table and prepends a
        /// "None" item with value "0". ReadyForCreation treats that value as "nothing chosen". If a
        /// box has no text yet, it preselects the package whose Name matches a fixed string.
        /// LoadData calls this before applying a saved template, so a saved package ID is applied
        /// after this default.
        /// </summary>
        private void LoadSearchBoxData()
        {
            RadComboBoxClientPackage.DataSource = GlobalSettings.GlobalPackages();
            // The text and value field names come from the enum members' ToString(), so they must
            // match the column names of the table GlobalPackages returns.
            RadComboBoxClientPackage.DataTextField = SoftwareItem.Field.Name.ToString();
            RadComboBoxClientPackage.DataValueField = SoftwareItem.Field.PackageID.ToString();
            RadComboBoxClientPackage.DataBind();

            // Insert an empty entry
            RadComboBoxClientPackage.Items.Insert(0, new Telerik.Web.UI.RadComboBoxItem("None", "0"));

            // Try to locate the Client
            if (string.IsNullOrEmpty(RadComboBoxClientPackage.Text))
            {
                // Locate the Configuration Manager Client package
                var clientPkg = GlobalSettings.GlobalPackages().AsEnumerable().FirstOrDefault(x => x.Field<string>("Name").ToString() == "Configuration Manager Client Package");
                
                // FirstOrDefault returns null when no row has exactly that name, and then nothing
                // is preselected here.
                if (clientPkg != null)
                {
                    // Select this item
                    var packageItem = RadComboBoxClientPackage.Items.FindItemByValue(clientPkg.Field<string>("PackageID"));
                    // FindItemByValue returns null when the package ID is not among the bound
                    // items, so the selection is skipped rather than failing.
                    if (packageItem != null) packageItem.Selected = true;
                }
            }

            // USMT Packages
            RadComboBoxUSMT.DataSource = GlobalSettings.GlobalPackages();
            RadComboBoxUSMT.DataTextField = SoftwareItem.Field.Name.ToString();
            RadComboBoxUSMT.DataValueField = SoftwareItem.Field.PackageID.ToString();
            RadComboBoxUSMT.DataBind();

            // Insert an empty entry
            RadComboBoxUSMT.Items.Insert(0, new Telerik.Web.UI.RadComboBoxItem("None", "0"));

            // Try to locate the USMT package
            if (string.IsNullOrEmpty(RadComboBoxUSMT.Text))
            {
                // Locate the User State Migration Tool package
                var clientPkg = GlobalSettings.GlobalPackages().AsEnumerable().FirstOrDefault(x => x.Field<string>("Name").ToString() == "User State Migration Tool for Windows");
                
                if (clientPkg != null)
                {
                    // Select this item
                    var packageItem = RadComboBoxUSMT.Items.FindItemByValue(clientPkg.Field<string>("PackageID"));
                    if (packageItem != null) packageItem.Selected = true;
                }
            }
        }

        /// <summary>
        /// Fills the boot image and OS image lists, then the package lists, and only then applies a
        /// stored template. FindItemByValue can only select items that are already bound.
        /// </summary>
        private void LoadData()
        {
            // Data Sources
            DataTable dtBootImages = GarneRel.ConfigMgr.Query.GetBootImages();

            // Filter out unwanted objects (Use GlobalSettings to filter BootImages)
            for (int i = dtBootImages.Rows.Count - 1; i >= 0; i--)
            {
                // The loop walks backwards so that deleting a row never shifts the index of a row
                // not yet visited.
                DataRow dr = dtBootImages.Rows[i];

                // Keeps only rows whose PackageID appears in the RBAC boot image list from
                // GlobalSettings. That list is requested again for every row.
                if (!GlobalSettings.RBACBootImages().Contains(dr["PackageID"].ToString()))
                {
                    dr.Delete();
                }
            }
            // AcceptChanges removes the rows marked as deleted, so the combo box binds only the
            // permitted boot images.
            dtBootImages.AcceptChanges();

            RadComboBoxBootImage.DataSource = dtBootImages;

            RadComboBoxBootImage.DataTextField = "Name";
            RadComboBoxBootImage.DataValueField = "PackageID";
            RadComboBoxBootImage.DataBind();

            // OS Images
            DataTable dtOSImages = GarneRel.ConfigMgr.Query.GetOSImages();

            // Filter out unwanted objects (Use GlobalSettings to filter OSImages)
            for (int i = dtOSImages.Rows.Count - 1; i >= 0; i--)
            {
                DataRow dr = dtOSImages.Rows[i];

                // Applies the same RBAC filtering to OS images, using the OS image list from
                // GlobalSettings.
                if (!GlobalSettings.RBACOSImages().Contains(dr["PackageID"].ToString()))
                {
                    dr.Delete();
                }
            }
            dtOSImages.AcceptChanges();

            // Prepare dataset for ComboBox content
            Dictionary<string, string> cboImageDataset = new Dictionary<string, string>();
            // The dictionary is keyed by PackageID, so Add throws if two rows share an ID. The
            // display text joins three columns with spaces: Name "Base", Version "2" and Language
            // "x" give "Base 2 x".
            foreach (DataRow dr in dtOSImages.Rows)
            {
                cboImageDataset.Add(dr["PackageID"].ToString(), dr["Name"].ToString() + " " + dr["Version"].ToString() + " " + dr["Language"].ToString());
            }

            RadComboBoxImagePackages.DataSource = cboImageDataset;

            // A bound dictionary yields KeyValuePair items, so "Key" supplies the PackageID value
            // and "Value" the display text.
            RadComboBoxImagePackages.DataTextField = "Value";
            RadComboBoxImagePackages.DataValueField = "Key";
            RadComboBoxImagePackages.DataBind();
            // The prompt is inserted at index 0 after DataBind, so it stays at the top above the
            // bound images.
            RadComboBoxImagePackages.Items.Insert(0, "Select an Image package");

            // Data Sources
            LoadSearchBoxData();

            // Populate data if this is edit mode
            TaskSequenceTemplateItem tstItem = null;
            // GetItem is called only for positive IDs. Any other value leaves tstItem null, and
            // the else branch sets defaults instead.
            if (templateID > 0) tstItem = TaskSequenceTemplate.GetItem(templateID);

            if (tstItem != null)
            {

                // Populate the form
                Telerik.Web.UI.RadComboBoxItem cboItem = null;
                ListItem listItem = null;

                RadTextBoxName.Text = tstItem.TemplateName;
                RadTextBoxDesc.Text = tstItem.TemplateDescription;

                // Boot Image
                cboItem = RadComboBoxBootImage.Items.FindItemByValue(tstItem.BootImageID);
                if (cboItem != null) cboItem.Selected = true;

                // OS Image Package
                cboItem = RadComboBoxImagePackages.Items.FindItemByValue(tstItem.OSImageID);
                // Selecting an item in code does not raise SelectedIndexChanged, so the image
                // index list is rebuilt here in the same way the change handler rebuilds it.
                if (cboItem != null)
                {
                    cboItem.Selected = true;

                    // Repopulate the image indexes
                    
                    RadComboBoxImage.Items.Clear();
                    // SelectedValue already reflects the package item selected just above.
                    var imageIndex = OSImage.GetImageInformation(RadComboBoxImagePackages.SelectedValue);

                    foreach (Dictionary<string, string> wimIndex in imageIndex)
                    {
                        string indexValue = wimIndex["Index"];
                        string indexName = wimIndex["Name"];

                        RadComboBoxImage.Items.Add(new Telerik.Web.UI.RadComboBoxItem(indexValue + " - " + indexName, indexValue));
                    }

                    // The stored index is an int, so it is compared as a string against the index
                    // values added in the loop.
                    cboItem = RadComboBoxImage.Items.FindItemByValue(tstItem.OSImageIndex.ToString());
                    if (cboItem != null) cboItem.Selected = true;
                    
                }

                CheckBoxFormat.Checked = tstItem.FormatTarget;
                CheckBoxUseBitLocker.Checked = tstItem.UseBitLocker;


                // Organization Information
                RadTextBoxOrganization.Text = tstItem.Organization;
                RadTextBoxOrganizationUserName.Text = tstItem.OrganizationUserName;
                RadTextBoxKey.Text = tstItem.WindowsProductKey;

                // License Mode
                cboItem = RadComboBoxLicMode.Items.FindItemByValue(tstItem.ServerLicensingMode.ToString());
                if (cboItem != null) cboItem.Selected = true;

                RadNumericTextBoxMaxServerConn.Value = tstItem.MaxServerConnections;

                // Both radio buttons are set explicitly, so exactly one is checked. The stored
                // password is shown only when the password is not randomized.
                if (tstItem.RandomizeLocalAdmin)
                {
                    RadioButtonRandomizeAdminPassword.Checked = true;
                    RadioButtonEnableAdminAccount.Checked = false;
                }
                else
                {
                    RadioButtonRandomizeAdminPassword.Checked = false;
                    RadioButtonEnableAdminAccount.Checked = true;
                    RadTextBoxLocalAdminPassword.Text = tstItem.LocalAdminPassword;
                }

                // The workgroup and domain radio buttons take their stored flags independently of
                // each other.
                RadioButtonWorkgroup.Checked = tstItem.JoinWorkgroup;
                RadTextBoxWorkgroup.Text = tstItem.WorkgroupName;

                RadioButtonDomain.Checked = tstItem.JoinDomain;
                RadTextBoxDomain.Text = tstItem.DomainName;
                RadTextBoxDomainOU.Text = tstItem.DomainOU;
                RadTextBoxDomainUserName.Text = tstItem.DomainJoinUserName;
                RadTextBoxDomainUserPassword.Text = tstItem.DomainJoinUserPassword;


                // Configuration Manager Client
                if (!string.IsNullOrEmpty(tstItem.ConfigMgrClientPackageID))
                {
                    // Applied after LoadSearchBoxData has chosen its name-based default, so a
                    // saved client package ID is applied last.
                    cboItem = RadComboBoxClientPackage.FindItemByValue(tstItem.ConfigMgrClientPackageID);
                    if (cboItem != null) cboItem.Selected = true;
                }

                // The install properties are copied whether or not a client package ID was stored.
                RadTextBoxClientPackageInstallProp.Text = tstItem.ConfigMgrClientPackageProperties;

                // State Migration
                CheckBoxUseUSMT.Checked = tstItem.CaptureUSMT;

                if (!string.IsNullOrEmpty(tstItem.USMTPackageID))
                {
                    cboItem = RadComboBoxUSMT.FindItemByValue(tstItem.USMTPackageID);
                    if (cboItem != null) cboItem.Selected = true;
                }


                // When the stored save point type matches no list item, the list falls back to
                // value "1".
                listItem = RadioButtonListSavePoint.Items.FindByValue(tstItem.CaptureSavePointType.ToString());
                if (listItem != null) listItem.Selected = true; else RadioButtonListSavePoint.SelectedValue = "1";

                CheckBoxCaptureLinks.Checked = tstItem.CaptureLinks;
                CheckBoxCaptureNetwork.Checked = tstItem.CaptureNetwork;
                CheckBoxCaptureWindowsSettings.Checked = tstItem.CaptureWindowsSettings;


                // Updates
                listItem = RadioButtonListUpdates.Items.FindByValue(tstItem.UpdateInstallMode.ToString());
                // When the stored update mode matches no list item, the list falls back to value
                // "0".
                if (listItem != null) listItem.Selected = true; else RadioButtonListUpdates.SelectedValue = "0";

                CheckBoxUpdatesUseCache.Checked = tstItem.UseUpdatesCache;

            }
            else
            {
                // Defaults for a new template: the first save point option and the third update
                // option. The updates list needs at least three items for Items[2] to exist.
                RadioButtonListSavePoint.Items[0].Selected = true;
                RadioButtonListUpdates.Items[2].Selected = true;
            }

            
        }

        #endregion

        #region Control Events

        /// <summary>
        /// Runs on a postback when the image package changes. Clearing first stops indexes of the
        /// previous package from remaining. Each entry shows "Index - Name" and carries the index
        /// as its value: index "1" with name "Core" becomes "1 - Core" with value "1". The Finish
        /// handler parses that value into OSImageIndex.
        /// </summary>
        protected void RadComboBoxImagePackages_SelectedIndexChanged(object sender, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBoxImage.Items.Clear();
            var imageIndex = OSImage.GetImageInformation(RadComboBoxImagePackages.SelectedValue);

            foreach (Dictionary<string, string> wimIndex in imageIndex)
            {
                string indexValue = wimIndex["Index"];
                string indexName = wimIndex["Name"];

                RadComboBoxImage.Items.Add(new Telerik.Web.UI.RadComboBoxItem(indexValue + " - " + indexName, indexValue));
            }
        }
        
        protected void RadComboBoxLicMode_SelectedIndexChanged(object sender, Telerik.Web.UI.RadComboBoxSelectedIndexChangedEventArgs e)
        {
            // The maximum connections label and box are enabled only while licence mode value "2"
            // is selected.
            LabelMaxServerConn.Enabled = (RadComboBoxLicMode.SelectedValue == "2" ? true : false);
            RadNumericTextBoxMaxServerConn.Enabled = (RadComboBoxLicMode.SelectedValue == "2" ? true : false);
        }

        /// <summary>
        /// Closes the dialog without saving anything.
        /// </summary>
        protected void RadWizardTSWizard_CancelButtonClick(object sender, Telerik.Web.UI.WizardEventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }

        protected void RadioButtonWorkgroup_CheckedChanged(object sender, EventArgs e)
        {
            // The cast assumes the handler is wired only to a RadioButton. The opposite radio
            // button is unchecked by hand, and the workgroup and domain fields are enabled for
            // whichever side is checked.
            bool isWorkgroup = ((RadioButton)sender).Checked;

            RadioButtonDomain.Checked = !isWorkgroup;

            LabelJoinWorkgroup.Enabled = isWorkgroup;
            RadTextBoxWorkgroup.Enabled = isWorkgroup;

            LabelDomain.Enabled = !isWorkgroup;
            RadTextBoxDomain.Enabled = !isWorkgroup;
            LabelDomainOU.Enabled = !isWorkgroup;
            RadTextBoxDomainOU.Enabled = !isWorkgroup;

            LabelDomainAccount.Enabled = !isWorkgroup;
            LabelUser.Enabled = !isWorkgroup;
            RadTextBoxDomainUserName.Enabled = !isWorkgroup;
            LabelUserPassword.Enabled = !isWorkgroup;
            RadTextBoxDomainUserPassword.Enabled = !isWorkgroup;
        }

        protected void RadioButtonDomain_CheckedChanged(object sender, EventArgs e)
        {
         // Mirror of the workgroup handler: the domain fields follow this radio button and the
         // workgroup fields follow its opposite.
         bool isDomain = ((RadioButton)sender).Checked;

            RadioButtonWorkgroup.Checked = !isDomain;

            LabelJoinWorkgroup.Enabled = !isDomain;
            RadTextBoxWorkgroup.Enabled = !isDomain;

            LabelDomain.Enabled = isDomain;
            RadTextBoxDomain.Enabled = isDomain;
            LabelDomainOU.Enabled = isDomain;
            RadTextBoxDomainOU.Enabled = isDomain;

            LabelDomainAccount.Enabled = isDomain;
            LabelUser.Enabled = isDomain;
            RadTextBoxDomainUserName.Enabled = isDomain;
            LabelUserPassword.Enabled = isDomain;
            RadTextBoxDomainUserPassword.Enabled = isDomain;
        }

        /// <summary>
        /// For new templates it first requires a unique, non-blank name. It then validates the
        /// form, fills an existing or newly added item from the controls, saves it and closes the
        /// window. Any failed check returns early and leaves the dialog open.
        /// </summary>
        protected void RadWizardTSWizard_FinishButtonClick(object sender, Telerik.Web.UI.WizardEventArgs e)
        {
            
            // The name is checked only in create mode. When editing, the name may be changed
            // without a duplicate check.
            if (templateID == 0)
            {
                // Check if name exists
                if (!string.IsNullOrEmpty(RadTextBoxName.Text.Trim()))
                {
                    // Looks the name up after trimming. A non-null result means a template with
                    // that name is already stored.
                    if (TaskSequenceTemplate.GetItem(RadTextBoxName.Text.Trim()) != null)
                    {
                        gui.ShowNotification("A Task Sequence Template with that name already exists.", RadAlertIconType.Warning, Page);
                        return;
                    }
                }
                else
                {
                    // The Trim check also rejects names that consist only of whitespace.
                    gui.ShowNotification("You need to give the Task Sequence Template a name.", RadAlertIconType.Warning, Page);
                    return;
                }

            }

            // Check if Wizard is ready for creation ()
            if (ReadyForCreation())
            {
                // Prepare TaskSequenceTemplateItem
                TaskSequenceTemplateItem tempItem = TaskSequenceTemplate.GetItem(templateID);
                // When the lookup by templateID returns null, a new item is added under the
                // trimmed name and then filled like an existing one.
                if (tempItem == null) tempItem = TaskSequenceTemplate.AddNew(RadTextBoxName.Text.Trim());
                
                tempItem.TemplateName = RadTextBoxName.Text.Trim();
                tempItem.TemplateDescription = RadTextBoxDesc.Text;
                tempItem.BootImageID = RadComboBoxBootImage.SelectedValue;

                int imageIndex = 0;
                // An empty or non-numeric index value leaves imageIndex at 0.
                int.TryParse(RadComboBoxImage.SelectedValue, out imageIndex);
                tempItem.OSImageIndex = imageIndex;

                tempItem.FormatTarget = CheckBoxFormat.Checked;
                tempItem.UseBitLocker = CheckBoxUseBitLocker.Checked;
                tempItem.Organization = RadTextBoxOrganization.Text;
                tempItem.OrganizationUserName = RadTextBoxOrganizationUserName.Text;
                tempItem.WindowsProductKey = RadTextBoxKey.Text;

                int serverLicMode = 0;
                int.TryParse(RadComboBoxLicMode.SelectedValue, out serverLicMode);
                tempItem.ServerLicensingMode = serverLicMode;
                // Set the Max server connections
                
                int maxServer = Convert.ToInt32(RadNumericTextBoxMaxServerConn.Value);
                // Values below 5 are stored as 5, so 3 becomes 5 and 10 stays 10. An empty box
                // converts to 0 and is therefore stored as 5.
                tempItem.MaxServerConnections = (maxServer >= 5 ? maxServer : 5);

                tempItem.RandomizeLocalAdmin = RadioButtonRandomizeAdminPassword.Checked;
                tempItem.LocalAdminPassword = RadTextBoxLocalAdminPassword.Text;

                tempItem.JoinWorkgroup = RadioButtonWorkgroup.Checked;
                tempItem.WorkgroupName = RadTextBoxWorkgroup.Text;

                tempItem.JoinDomain = RadioButtonDomain.Checked;
                tempItem.DomainName = RadTextBoxDomain.Text;
                tempItem.DomainOU = RadTextBoxDomainOU.Text;
                tempItem.DomainJoinUserName = RadTextBoxDomainUserName.Text;
                tempItem.DomainJoinUserPassword = RadTextBoxDomainUserPassword.Text;

                // The client package ID is overwritten only when the combo box has a value,
                // otherwise the stored ID is kept. The "None" value "0" never reaches this point
                // because ReadyForCreation rejects it.
                if (!string.IsNullOrEmpty(RadComboBoxClientPackage.SelectedValue)) tempItem.ConfigMgrClientPackageID = RadComboBoxClientPackage.SelectedValue;
                    tempItem.ConfigMgrClientPackageProperties = RadTextBoxClientPackageInstallProp.Text;
                tempItem.CaptureUSMT = CheckBoxUseUSMT.Checked;
                // The USMT value "0" from "None" can be stored when USMT capture is unchecked,
                // since validation only rejects it while the checkbox is checked.
                if (!string.IsNullOrEmpty(RadComboBoxUSMT.SelectedValue)) tempItem.USMTPackageID = RadComboBoxUSMT.SelectedValue;

                int saveType = 0;
                // Stores 0 when no save point option is selected or its value is not numeric.
                int.TryParse(RadioButtonListSavePoint.SelectedValue, out saveType);
                tempItem.CaptureSavePointType = saveType;

                tempItem.CaptureLinks = CheckBoxCaptureLinks.Checked;
                tempItem.CaptureNetwork = CheckBoxCaptureNetwork.Checked;
                tempItem.CaptureWindowsSettings = CheckBoxCaptureWindowsSettings.Checked;

                int updateMode = 0;
                // Stores 0 when no update option is selected or its value is not numeric.
                int.TryParse(RadioButtonListUpdates.SelectedValue, out updateMode);
                tempItem.UpdateInstallMode = updateMode;

                // The OS image package ID is assigned only when a value is selected, otherwise the
                // stored ID is kept.
                if (!string.IsNullOrEmpty(RadComboBoxImagePackages.SelectedValue)) tempItem.OSImageID = RadComboBoxImagePackages.SelectedValue;
                tempItem.UseUpdatesCache = CheckBoxUpdatesUseCache.Checked;

                // The window closes only after Save returns. If Save throws, the exception
                // propagates and the dialog stays open.
                tempItem.Save();

                // Close the window
                GUI.CloseRadWindow(Page);

            }
            
        }

        /// <summary>
        /// Runs the checks in a fixed order, shows the message of the first failing check and
        /// returns false. Returns true only when every check passes.
        /// </summary>
        private bool ReadyForCreation()
        {
            // If bool is true it's an update
            var title = HiddenFieldPageTitle.Value.ToLower();
            // Edit mode is inferred from the hidden page title containing "edit" in any letter
            // case, not from templateID.
            bool edit = title.Contains("edit");

            // Validate Boot Image
            if (string.IsNullOrEmpty(RadComboBoxBootImage.SelectedValue))
            {
                gui.ShowNotification("Please select a Boot Image package", RadAlertIconType.Warning, Page);
                return false;
            }

            // Validate OS Image
            if (string.IsNullOrEmpty(RadComboBoxImage.SelectedValue))
            {
                // Checks the image index combo box, which is filled only after an image package is
                // chosen.
                gui.ShowNotification("Please select a Windows installation Image package", RadAlertIconType.Warning, Page);
                return false;
            }

            // Validate USMT
            if (CheckBoxUseUSMT.Checked && RadComboBoxUSMT.SelectedValue == "0")
            {
                // "0" is the "None" item that LoadSearchBoxData inserts.
                gui.ShowNotification("Please select a User State Migration Tool package", RadAlertIconType.Warning, Page);
                return false;
            }

            // Validate Client
            if (RadComboBoxClientPackage.SelectedValue == "0")
            {
                // A client package other than "None" is required in every case.
                gui.ShowNotification("Please select a Configuration Manager client package", RadAlertIconType.Warning, Page);
                return false;
            }

            // Validate Domain
            if (RadioButtonWorkgroup.Checked && string.IsNullOrEmpty(RadTextBoxWorkgroup.Text))
            {
                gui.ShowNotification("Please enter a Workgroup name", RadAlertIconType.Warning, Page);
                return false;
            }

            if (RadioButtonDomain.Checked && string.IsNullOrEmpty(RadTextBoxDomain.Text))
            {
                gui.ShowNotification("Please enter a Domain name", RadAlertIconType.Warning, Page);
                return false;
            }

            // With a domain join, both a join account and a domain name are required.
            if (RadioButtonDomain.Checked && string.IsNullOrEmpty(RadTextBoxDomainUserName.Text))
            {
                gui.ShowNotification("Please specify an account with permissions to add computers to the domain", RadAlertIconType.Warning, Page);
                return false;
            }

            // Don't make this a requirement if we are editing
            if (RadioButtonDomain.Checked && string.IsNullOrEmpty(RadTextBoxDomainUserPassword.Text) && !edit)
            {
                // The join password is required only in create mode, so an edit can pass
                // validation with the password box left empty.
                gui.ShowNotification("Please specify a password for the user account", RadAlertIconType.Warning, Page);
                return false;
            }
            
            return true;
        }
        
        #endregion

        /// <summary>
        /// Keeps the two admin radio buttons exclusive. The password box is enabled only when the
        /// password is not randomized.
        /// </summary>
        protected void RadioButtonRandomizeAdminPassword_CheckedChanged(object sender, EventArgs e)
        {
            bool isChecked = ((RadioButton)sender).Checked;

            RadioButtonEnableAdminAccount.Checked = !isChecked;
            RadTextBoxLocalAdminPassword.Enabled = !isChecked;
        }

        /// <summary>
        /// Mirror of the randomize handler: the password box is enabled while the enable-account
        /// option is checked.
        /// </summary>
        protected void RadioButtonEnableAdminAccount_CheckedChanged(object sender, EventArgs e)
        {
            bool isChecked = ((RadioButton)sender).Checked;

            RadioButtonRandomizeAdminPassword.Checked = !isChecked;
            RadTextBoxLocalAdminPassword.Enabled = isChecked;
        }

        protected void RadioButtonListSavePoint_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The capture links checkbox is enabled only while the save point item with value "2"
            // is selected. The list must contain an item with that value.
            CheckBoxCaptureLinks.Enabled = (RadioButtonListSavePoint.Items.FindByValue("2").Selected ? true : false);
        }

        
    }
}
