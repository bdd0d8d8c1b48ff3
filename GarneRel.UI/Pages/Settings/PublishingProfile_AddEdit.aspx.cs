/*
 * Edits one publishing profile inside a dialog. The id is read from the query string on every
 * request. The first request fills the combo boxes with fixed choices, sets defaults, and then
 * applies the stored profile's values on top. The save button reads the same controls back into a
 * new or existing profile. Loading and saving share one encoding: the content download list holds
 * 4 or 6 and the fallback flag is folded into the stored code, while the MSI logging options are
 * stored as a three-character prefix followed by one character per checked item.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

using Microsoft.ConfigurationManagement.ApplicationManagement;

using Telerik.Web.UI;

using GarneRel.Core;
using GarneRel.Core.Auxiliary;

namespace GarneRel.UI.Pages.Settings
{
    public partial class PublishingProfile_AddEdit : Core.UI.BaseDialog
    {
        /// <summary>
        /// Zero means a new profile; it stays zero when the query string has no "id" or a
        /// non-numeric one, because TryParse writes 0 on failure.
        /// </summary>
        int profileID = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs on every request, postbacks included, so ButtonSave_Click sees the same id
            // that LoadData used.
            int.TryParse(Request.QueryString["id"], out profileID);


            // Both methods depend on the items LoadData adds, which come back from view state on a
            // postback; filling them again on a postback would add each item a second time.
            if (!IsPostBack)
            {
                LoadData();
            }
        }

        /// <summary>
        /// Fills every combo box before it reads the profile, since the profile values are applied
        /// by finding items that must already exist. It runs only on the first request, so the
        /// items then come back from view state.
        /// </summary>
        private void LoadData()
        {
            // Each control is found by its ID inside its panel bar item ("General", "MSI" or
            // "UX"). ButtonSave_Click repeats the same lookups, so renaming a control in the
            // markup means changing both methods.
            RadTextBox nameBox = ((RadTextBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("RadTextBoxName"));
            RadComboBox priorityBox = ((RadComboBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("RadComboBoxPriority"));
            RadComboBox contentDownloadBox = ((RadComboBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("RadComboBoxContentDownload"));
            CheckBox downloadFallbackCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("CheckBoxAllowFallback"));
            CheckBox allowMeteredClientCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("CheckBoxAllowClientDownload"));
            CheckBox preDeployCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("CheckBoxPreDeploy"));
            CheckBox wolCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("CheckBoxWOL"));

            RadComboBox msiLoggingOptionsBox = ((RadComboBox)this.RadPanelBarTemplate.FindItemByValue("MSI").FindControl("RadComboBoxMSILoggingOptions"));
            CheckBox msiForce32bitCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("MSI").FindControl("CheckBoxForce32bit"));

            RadComboBox installBehaviourBox = ((RadComboBox)this.RadPanelBarTemplate.FindItemByValue("UX").FindControl("RadComboBoxInstallBehaviour"));
            RadComboBox logonBehaviourBox = ((RadComboBox)this.RadPanelBarTemplate.FindItemByValue("UX").FindControl("RadComboBoxLogonBehaviour"));
            CheckBox hideProgramCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("UX").FindControl("CheckBoxHideProgram"));
            CheckBox allowUninstallCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("UX").FindControl("CheckBoxAllowSoftwareUninstall"));
            CheckBox allowRestartCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("UX").FindControl("CheckBoxAllowRestart"));


            //add values
            priorityBox.Items.Add(new RadComboBoxItem("Low", "0"));
            // The item values are what ButtonSave_Click stores in Priority through int.Parse, so
            // each value must stay a whole number.
            priorityBox.Items.Add(new RadComboBoxItem("Medium", "1"));
            priorityBox.Items.Add(new RadComboBoxItem("High", "2"));

            //select default value
            RadComboBoxItem tempItem = priorityBox.Items.FindItemByValue("1");
            // FindItemByValue returns null when no item matches, so the default value must match
            // one of the items added just above.
            tempItem.Selected = true;

            // These two values are the only base codes the switch in the profile block below can
            // map a stored code onto. ButtonSave_Click parses the selected one as the base content
            // download code.
            contentDownloadBox.Items.Add(new RadComboBoxItem("Download locally", "4")); //Download
            contentDownloadBox.Items.Add(new RadComboBoxItem("Run from source", "6")); //DownloadContentForStreaming

            downloadFallbackCheck.Checked = false;

            // Each value is one character because ButtonSave_Click joins the checked values into
            // one string and the profile block reads them back one character at a time. A value
            // longer than one character would not be found again on reload.
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("i - Status Messages", "i"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("w - Nonfatal warnings", "w"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("e - All error messages", "e"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("a - Start up of actions", "a"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("r - Actions-specific records", "r"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("u - User requests", "u"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("c - Initial UI parameters", "c"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("m - Out-of-memory or fatal exit", "m"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("o - Out-of-disk-space messages", "o"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("p - Terminal properties", "p"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("v - Verbose output", "v"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("x - Extra debugging information", "x"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("+ - Append to existing log file", "+"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("! - Flush each line to the log", "!"));
            msiLoggingOptionsBox.Items.Add(new RadComboBoxItem("* - All, except for v and x options", "*"));

            // The MSI box uses check marks rather than selection, so "v" starts checked. Loading a
            // profile only adds checks and never clears this one.
            RadComboBoxItem tempLogItem = msiLoggingOptionsBox.Items.FindItemByValue("v");
            tempLogItem.Checked = true;

            installBehaviourBox.Items.Add(new RadComboBoxItem("Install for user", "0"));
            installBehaviourBox.Items.Add(new RadComboBoxItem("Install for system", "1"));
            installBehaviourBox.Items.Add(new RadComboBoxItem("Install for system on device, otherwise user", "2"));

            // A new profile starts with "Install for system" selected.
            tempItem = installBehaviourBox.Items.FindItemByValue("1");
            tempItem.Selected = true;

            logonBehaviourBox.Items.Add(new RadComboBoxItem("User must be logged on", "0"));
            logonBehaviourBox.Items.Add(new RadComboBoxItem("User must be logged off", "1"));
            logonBehaviourBox.Items.Add(new RadComboBoxItem("No requirement", "2"));

            // A new profile starts with "No requirement" selected.
            tempItem = logonBehaviourBox.Items.FindItemByValue("2");
            tempItem.Selected = true;


            //Load profile
            if (profileID > 0)
            {
                // When the id no longer matches a stored profile, GetItem gives null here and the
                // form keeps the defaults set above.
                var profile = Core.DAL.PublishingProfile.GetItem(profileID);
                if (profile != null)
                {
                    //general
                    nameBox.Text = profile.Name;
                    // The stored number is matched against the item values as text. For example,
                    // priority 2 selects "High", while a value such as 7 matches nothing and
                    // leaves "Medium" selected.
                    tempItem = priorityBox.Items.FindItemByValue(profile.Priority.ToString());
                    if (tempItem != null)
                        tempItem.Selected = true;

                    // Stored codes 21 and 23 are shown as 4 and 6. Any other positive code matches
                    // no case and leaves tempItem holding the priority item, which is then
                    // selected again.
                    if (profile.ContentDownload > 0)
                    {
                        // Codes 4 and 21 both select "Download locally", and 6 and 23 both select
                        // "Run from source". A code of zero or less skips this block, so the
                        // profile selects nothing in this list.
                        switch (profile.ContentDownload)
                        {
                            case 4:
                                tempItem = contentDownloadBox.Items.FindItemByValue("4");
                                break;
                            case 6:
                                tempItem = contentDownloadBox.Items.FindItemByValue("6");
                                break;

                            case 21:
                                tempItem = contentDownloadBox.Items.FindItemByValue("4");
                                break;

                            case 23:
                                tempItem = contentDownloadBox.Items.FindItemByValue("6");
                                break;
                        }

                        if (tempItem != null)
                            tempItem.Selected = true;
                    }
                        
                    // Only 21 and 23 among the mapped codes are above 6, so these two turn on the
                    // fallback check.
                    if (profile.ContentDownload > 6)
                        downloadFallbackCheck.Checked = true;

                    // This works like the priority lookup: a stored value outside 0 to 2 leaves
                    // the default "Install for system" selected.
                    tempItem = installBehaviourBox.Items.FindItemByValue(profile.InstallBehaviour.ToString());
                    if (tempItem != null)
                        tempItem.Selected = true;

                    // A stored value outside 0 to 2 leaves the default "No requirement" selected.
                    tempItem = logonBehaviourBox.Items.FindItemByValue(profile.LogonBehaviour.ToString());
                    if (tempItem != null)
                        tempItem.Selected = true;

                    //msi
                    foreach (char option in profile.MSILoggingOptions.Substring(3))
                    {
                        // The loop first skips three characters, which match the "l*v" prefix
                        // ButtonSave_Click writes, so the stored string needs at least three
                        // characters. For "l*v+!", this checks "+" and "!". Characters that match
                        // no item are ignored.
                        RadComboBoxItem item = msiLoggingOptionsBox.FindItemByValue(option.ToString());
                        if (item != null)
                            item.Checked = true;
                    }

                    // The remaining flags are copied directly onto the check boxes. The
                    // hide-program check is not set from the profile.
                    msiForce32bitCheck.Checked = profile.Forcex86;
                    allowMeteredClientCheck.Checked = profile.AllowMeteredClientDownload;
                    allowRestartCheck.Checked = profile.AllowRestartAfterDeadline;
                    allowUninstallCheck.Checked = profile.AllowUninstallAfterDeadline;
                    preDeployCheck.Checked = profile.PreDeploy;
                    wolCheck.Checked = profile.SendWOL;
                }
            }
        }

        /// <summary>
        /// The profile is rebuilt from the controls; the hide-program check is read but never
        /// written to it.
        /// </summary>
        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            // These lookups must match the ones in LoadData. They find the posted controls, whose
            // items were restored from view state.
            RadTextBox nameBox = ((RadTextBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("RadTextBoxName"));
            RadComboBox priorityBox = ((RadComboBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("RadComboBoxPriority"));
            RadComboBox downloadBox = ((RadComboBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("RadComboBoxContentDownload"));
            CheckBox fallbackCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("CheckBoxAllowFallback"));
            CheckBox allowMeteredClientCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("CheckBoxAllowClientDownload"));
            CheckBox preDeployCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("CheckBoxPreDeploy"));
            CheckBox wolCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("General").FindControl("CheckBoxWOL"));

            RadComboBox msiLoggingOptionsBox = ((RadComboBox)this.RadPanelBarTemplate.FindItemByValue("MSI").FindControl("RadComboBoxMSILoggingOptions"));
            CheckBox msiForce32bitCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("MSI").FindControl("CheckBoxForce32bit"));

            RadComboBox installBehaviourBox = ((RadComboBox)this.RadPanelBarTemplate.FindItemByValue("UX").FindControl("RadComboBoxInstallBehaviour"));
            RadComboBox logonBehaviourBox = ((RadComboBox)this.RadPanelBarTemplate.FindItemByValue("UX").FindControl("RadComboBoxLogonBehaviour"));
            CheckBox hideProgramCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("UX").FindControl("CheckBoxHideProgram"));
            CheckBox allowUninstallCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("UX").FindControl("CheckBoxAllowSoftwareUninstall"));
            CheckBox allowRestartCheck = ((CheckBox)this.RadPanelBarTemplate.FindItemByValue("UX").FindControl("CheckBoxAllowRestart"));

            Core.DAL.PublishingProfileItem profile = null;

            // A positive id from the query string updates that profile. Otherwise AddNew creates
            // one, using the name typed in the box.
            if (profileID > 0)
                profile = Core.DAL.PublishingProfile.GetItem(profileID);
            else
                profile = Core.DAL.PublishingProfile.AddNew(nameBox.Text);

            // The name is assigned on both paths, so an edit also picks up a changed name.
            profile.Name = nameBox.Text;

            // SelectedItem.Value is one of the numeric strings added in LoadData, so int.Parse
            // receives "0", "1" or "2".
            profile.Priority = int.Parse(priorityBox.SelectedItem.Value);
            // The list gives 4 or 6; the fallback check adds 17, giving 21 or 23.
            profile.ContentDownload = int.Parse(downloadBox.SelectedItem.Value) + (fallbackCheck.Checked ? 17 : 0);

            // Each checked value is appended after "l*v". For example, checking "+" and "!" gives
            // "l*v+!".
            string msiOptions = "l*v";
            // The characters follow the order of CheckedItems. Because "v" is checked by default,
            // leaving the default gives "l*vv".
            foreach (RadComboBoxItem item in msiLoggingOptionsBox.CheckedItems)
            {
                msiOptions += item.Value;
            }
            profile.MSILoggingOptions = msiOptions;

            // Both values come from the lists filled in LoadData. They are written back in the
            // same numeric form that LoadData matched when it selected items.
            profile.InstallBehaviour = int.Parse(installBehaviourBox.SelectedItem.Value);
            profile.LogonBehaviour = int.Parse(logonBehaviourBox.SelectedItem.Value);

            // Each check box writes its matching flag. This is the reverse of the copy at the end
            // of LoadData.
            profile.Forcex86 = msiForce32bitCheck.Checked;
            profile.AllowMeteredClientDownload = allowMeteredClientCheck.Checked;
            profile.AllowRestartAfterDeadline = allowRestartCheck.Checked;
            profile.AllowUninstallAfterDeadline = allowUninstallCheck.Checked;
            profile.PreDeploy = preDeployCheck.Checked;
            profile.SendWOL = wolCheck.Checked;

            // Save runs for both the new and the existing profile. The dialog closes only after
            // Save returns, so an exception leaves the window open.
            profile.Save();

            // The window is closed through the page that hosts the dialog.
            GUI.CloseRadWindow(this.Page);
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            // Cancel writes nothing. Changes made in the controls are discarded when the window
            // closes.
            GUI.CloseRadWindow(this.Page);
        }
    }
}
