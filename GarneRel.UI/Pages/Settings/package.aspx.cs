/*
 * Runs a settings dialog page that shows and edits where packages, applications, task sequences
 * and on-demand collections are placed, and how package and application names are built. On each
 * request it first looks up the form controls inside the panel bar items. On first load it then
 * copies values from Core.Settings into those controls, and the save handler copies them back.
 * Each root has a radio list where value "0" means a built-in default path with folder ID 0 and
 * value "1" means a custom folder, whose ID sits in a hidden field and whose path sits in a text
 * box. The browse handlers select the second option of a radio list and open a folder browsing
 * dialog, and the naming check boxes refresh a sample name label.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using GarneRel.Core;

using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ApplicationManagement;

namespace GarneRel.UI.Pages.Settings
{
    /// <summary>
    /// The private control fields are not bound from the markup; they stay null until
    /// InstantiateControls fills them on each request.
    /// </summary>
    public class Package : Core.UI.BaseDialog
    {
        /// <summary>
        /// Radio list for the package root: item value "0" is the default location and "1" a custom
        /// folder, as LoadData and ButtonSave_Click use them.
        /// </summary>
        private RadioButtonList RadiobuttonListPackageRoot;
        private Telerik.Web.UI.RadTextBox RadTextBoxConfigMgrPackageFolder;
        private CheckBox CheckBoxCreateManufacturerFolder;
        private CheckBox CheckBoxNamingIncludeManufacturer;
        private CheckBox CheckBoxNamingIncludeVersion;
        private CheckBox CheckBoxNamingIncludeLanguage;
        /// <summary>
        /// Shows a sample package name built from the three naming check boxes;
        /// FormatPackageExampleText writes it.
        /// </summary>
        private Label LabelNamingExample;
        private RadioButtonList RadiobuttonListApplicationRoot;
        private Telerik.Web.UI.RadTextBox RadTextBoxConfigMgrApplicationFolder;
        private CheckBox CheckBoxCreateApplicationManufacturerFolder;
        private CheckBox CheckBoxNamingIncludeApplicationManufacturer;
        private CheckBox CheckBoxNamingIncludeApplicationVersion;
        private CheckBox CheckBoxNamingIncludeApplicationLanguage;
        private Label LabelNamingApplicationExample;
        private RadioButtonList RadiobuttonListTSRoot;
        private RadioButtonList RadiobuttonListCollectionRoot;
        private Telerik.Web.UI.RadTextBox RadTextBoxConfigMgrTSFolder;
        private Telerik.Web.UI.RadTextBox RadTextBoxConfigMgrCollectionDeviceFolder;
        private Telerik.Web.UI.RadTextBox RadTextBoxConfigMgrCollectionUserFolder;
        /// <summary>
        /// One radio list covers both device and user collection roots, and this check box is saved
        /// as its own setting whichever root option is chosen.
        /// </summary>
        private CheckBox CheckBoxCreateManufacturerCollectionFolder;

        protected Telerik.Web.UI.RadScriptBlock RadScriptBlock1;
        /// <summary>
        /// The hidden fields hold the numeric folder IDs as text; ButtonSave_Click parses them back
        /// into integers for the custom branch.
        /// </summary>
        protected HiddenField HiddenFieldPackageFolderId;
        protected HiddenField HiddenFieldApplicationFolderId;
        protected HiddenField HiddenFieldTSFolderId;
        protected HiddenField HiddenFieldCollectionDeviceFolderId;
        protected HiddenField HiddenFieldCollectionUserFolderId;
        /// <summary>
        /// Panel bar whose items, found by the values Packages, Applications, TaskSequences and
        /// Collections, contain all the nested controls.
        /// </summary>
        protected Telerik.Web.UI.RadPanelBar RadPanelBarSoftwareLibrary;
        protected Telerik.Web.UI.RadButton ButtonSave;

        /// <summary>
        /// Looks up the nested controls on every request, postback or not, because the private
        /// fields do not survive between requests and every handler below reads them.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            InstantiateControls();
            //on first load, fill page contents from the saved settings
            if (Page.IsPostBack == false)
            {
                // Runs only on first load, so that on postbacks the values the user posted are
                // kept instead of being overwritten by stored settings.
                LoadData();
                // Marks the current section as Settings in session state.
                Session["Category"] = "Settings";
            }
        }

        /// <summary>
        /// Copies stored settings into the controls. A folder ID of 0 selects the default option
        /// "0" and any other ID selects the custom option "1". The stored path and ID are copied in
        /// either case.
        /// </summary>
        private void LoadData()
        {
            // If any settings read or control access throws, the remaining controls keep their
            // markup values and the error text is shown as a notification instead of failing the
            // page.
            try
            {
                //PACKAGES SETTINGS
                int pkgRootFolderID = Core.Settings.PackageRootFolderID;
                //if folder settings is empty, set default value

                if (pkgRootFolderID == 0)
                    RadiobuttonListPackageRoot.Items.FindByValue("0").Selected = true;
                else
                    RadiobuttonListPackageRoot.Items.FindByValue("1").Selected = true;

                // For a default root the ID text becomes "0", which ButtonSave_Click would parse
                // back to ID 0.
                RadTextBoxConfigMgrPackageFolder.Text = Core.Settings.PackageRootFolder;
                HiddenFieldPackageFolderId.Value = Core.Settings.PackageRootFolderID.ToString();

                CheckBoxCreateManufacturerFolder.Checked = Core.Settings.PackageCategorizeByManufacturer;
                CheckBoxNamingIncludeManufacturer.Checked = Core.Settings.PackageNamingIncludeManufacturer;
                CheckBoxNamingIncludeVersion.Checked = Core.Settings.PackageNamingIncludeVersion;
                CheckBoxNamingIncludeLanguage.Checked = Core.Settings.PackageNamingIncludeLanguage;
                // Rebuilds the sample label now that the check boxes hold the stored values.
                FormatPackageExampleText();

                //APPLICATIONS SETTINGS
                int appRootFolderID = Core.Settings.ApplicationRootFolderID;
                //if folder settings is empty, set default value

                if (appRootFolderID == 0)
                    RadiobuttonListApplicationRoot.Items.FindByValue("0").Selected = true;
                else
                    RadiobuttonListApplicationRoot.Items.FindByValue("1").Selected = true;

                RadTextBoxConfigMgrApplicationFolder.Text = Core.Settings.ApplicationRootFolder;
                HiddenFieldApplicationFolderId.Value = Core.Settings.ApplicationRootFolderID.ToString();

                RadTextBoxConfigMgrCollectionDeviceFolder.Text = Core.Settings.OnDemandDeviceCollectionRootFolder;
                HiddenFieldCollectionDeviceFolderId.Value = Core.Settings.OnDemandDeviceCollectionRootFolderID.ToString();

                // The collection radio list is chosen only from the device collection folder ID;
                // the user folder ID is loaded into its hidden field but does not affect the
                // option.
                int appCollectionRootID = Core.Settings.OnDemandDeviceCollectionRootFolderID;
                //if folder settings is empty, set default value
                if (appCollectionRootID != 0)
                    RadiobuttonListCollectionRoot.Items.FindByValue("1").Selected = true;
                else
                    RadiobuttonListCollectionRoot.Items.FindByValue("0").Selected = true;

                RadTextBoxConfigMgrCollectionUserFolder.Text = Core.Settings.OnDemandUserCollectionRootFolder;
                HiddenFieldCollectionUserFolderId.Value = Core.Settings.OnDemandUserCollectionRootFolderID.ToString();

                CheckBoxCreateManufacturerCollectionFolder.Checked = Core.Settings.CreateOnDemandCollectionsInManufacturerFolder;


                //APPLICATIONS SETTINGS
                CheckBoxCreateApplicationManufacturerFolder.Checked = Core.Settings.ApplicationCategorizeByManufacturer;

                CheckBoxNamingIncludeApplicationManufacturer.Checked = Core.Settings.ApplicationNamingIncludeManufacturer;
                CheckBoxNamingIncludeApplicationVersion.Checked = Core.Settings.ApplicationNamingIncludeVersion;
                CheckBoxNamingIncludeApplicationLanguage.Checked = Core.Settings.ApplicationNamingIncludeLanguage;
                // Refreshes the application sample after its check boxes are loaded, the same way
                // as for packages.
                FormatApplicationExampleText();

                //TASK SEQUENCE SETTINGS
                int tsRootFolderID = Core.Settings.TSRootFolderID;
                //if folder settings is empty, set default value
                if (tsRootFolderID != 0)
                    RadiobuttonListTSRoot.Items.FindByValue("1").Selected = true;
                else
                    RadiobuttonListTSRoot.Items.FindByValue("0").Selected = true;

                RadTextBoxConfigMgrTSFolder.Text = Core.Settings.TSRootFolder;
                HiddenFieldTSFolderId.Value = Core.Settings.TSRootFolderID.ToString();
            }
            catch (Exception ex)
            {
                string error_message = "Error loading settings:\n" + ex.Message;
                gui.ShowNotification(error_message, GarneRel.Core.GUI.RadAlertIconType.Error, Page);
            }
        }

        /// <summary>
        /// Finds each nested control by searching the panel bar item with the given value and then
        /// calling FindControl with the control ID. The item values and control IDs must match the
        /// markup. A control of another type makes the cast throw InvalidCastException, and an item
        /// value that is not found makes the FindControl call fail.
        /// </summary>
        private void InstantiateControls()
        {
            ////PACKAGES SETTINGS
            RadiobuttonListPackageRoot = (RadioButtonList)RadPanelBarSoftwareLibrary.FindItemByValue("Packages").FindControl("RadiobuttonListPackageRoot");
            RadTextBoxConfigMgrPackageFolder = (Telerik.Web.UI.RadTextBox)RadPanelBarSoftwareLibrary.FindItemByValue("Packages").FindControl("RadTextBoxConfigMgrPackageFolder");
            CheckBoxCreateManufacturerFolder = (CheckBox)RadPanelBarSoftwareLibrary.FindItemByValue("Packages").FindControl("CheckBoxCreateManufacturerFolder");

            CheckBoxNamingIncludeManufacturer = (CheckBox)RadPanelBarSoftwareLibrary.FindItemByValue("Packages").FindControl("CheckBoxNamingIncludeManufacturer");
            CheckBoxNamingIncludeVersion = (CheckBox)RadPanelBarSoftwareLibrary.FindItemByValue("Packages").FindControl("CheckBoxNamingIncludeVersion");
            CheckBoxNamingIncludeLanguage = (CheckBox)RadPanelBarSoftwareLibrary.FindItemByValue("Packages").FindControl("CheckBoxNamingIncludeLanguage");
            LabelNamingExample = (Label)RadPanelBarSoftwareLibrary.FindItemByValue("Packages").FindControl("LabelNamingExample");

            //APPLICATIONS SETTINGS
            RadiobuttonListApplicationRoot = (RadioButtonList)RadPanelBarSoftwareLibrary.FindItemByValue("Applications").FindControl("RadiobuttonListApplicationRoot");
            RadTextBoxConfigMgrApplicationFolder = (Telerik.Web.UI.RadTextBox)RadPanelBarSoftwareLibrary.FindItemByValue("Applications").FindControl("RadTextBoxConfigMgrApplicationFolder");

            CheckBoxCreateApplicationManufacturerFolder = (CheckBox)RadPanelBarSoftwareLibrary.FindItemByValue("Applications").FindControl("CheckBoxCreateApplicationManufacturerFolder");

            CheckBoxNamingIncludeApplicationManufacturer = (CheckBox)RadPanelBarSoftwareLibrary.FindItemByValue("Applications").FindControl("CheckBoxNamingIncludeApplicationManufacturer");
            CheckBoxNamingIncludeApplicationVersion = (CheckBox)RadPanelBarSoftwareLibrary.FindItemByValue("Applications").FindControl("CheckBoxNamingIncludeApplicationVersion");
            CheckBoxNamingIncludeApplicationLanguage = (CheckBox)RadPanelBarSoftwareLibrary.FindItemByValue("Applications").FindControl("CheckBoxNamingIncludeApplicationLanguage");
            LabelNamingApplicationExample = (Label)RadPanelBarSoftwareLibrary.FindItemByValue("Applications").FindControl("LabelNamingApplicationExample");

            //TS SETTINGS
            RadiobuttonListTSRoot = (RadioButtonList)RadPanelBarSoftwareLibrary.FindItemByValue("TaskSequences").FindControl("RadiobuttonListTSRoot");
            RadTextBoxConfigMgrTSFolder = (Telerik.Web.UI.RadTextBox)RadPanelBarSoftwareLibrary.FindItemByValue("TaskSequences").FindControl("RadTextBoxConfigMgrTSFolder");

            // The collection controls live in the Collections item, not in TaskSequences.
            RadiobuttonListCollectionRoot = (RadioButtonList)RadPanelBarSoftwareLibrary.FindItemByValue("Collections").FindControl("RadiobuttonListCollectionRoot");
            RadTextBoxConfigMgrCollectionDeviceFolder = (Telerik.Web.UI.RadTextBox)RadPanelBarSoftwareLibrary.FindItemByValue("Collections").FindControl("RadTextBoxConfigMgrCollectionDeviceFolder");
            RadTextBoxConfigMgrCollectionUserFolder = (Telerik.Web.UI.RadTextBox)RadPanelBarSoftwareLibrary.FindItemByValue("Collections").FindControl("RadTextBoxConfigMgrCollectionUserFolder");
            CheckBoxCreateManufacturerCollectionFolder = (CheckBox)RadPanelBarSoftwareLibrary.FindItemByValue("Collections").FindControl("CheckBoxCreateManufacturerCollectionFolder");
        }

        /// <summary>
        /// Copies the controls back into Core.Settings section by section. Check boxes are stored
        /// as they are. For each root, option "0" stores a fixed default path with ID 0; otherwise
        /// the ID is parsed from the hidden field and the path is taken from the text box.
        /// Assignments happen one at a time, so an exception part way leaves earlier sections
        /// already assigned and shows the error instead of the success message.
        /// </summary>
        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                ////PACKAGES SETTINGS
                Core.Settings.PackageCategorizeByManufacturer = CheckBoxCreateManufacturerFolder.Checked;

                Core.Settings.PackageNamingIncludeManufacturer = CheckBoxNamingIncludeManufacturer.Checked;
                Core.Settings.PackageNamingIncludeVersion = CheckBoxNamingIncludeVersion.Checked;
                Core.Settings.PackageNamingIncludeLanguage = CheckBoxNamingIncludeLanguage.Checked;
                                
                // Only option "0" is tested, so any other state, including no selection at all,
                // takes the custom branch.
                if (RadiobuttonListPackageRoot.Items.FindByValue("0").Selected == true)
                {
                    Core.Settings.PackageRootFolder = "Application Management/Packages";
                    Core.Settings.PackageRootFolderID = 0;
                }
                else
                {
                    int id = 0;
                    // TryParse sets id to 0 when the hidden field is empty or not a number: ""
                    // gives 0 and "42" gives 42.
                    Int32.TryParse(HiddenFieldPackageFolderId.Value, out id);
                    Core.Settings.PackageRootFolderID = id;

                    Core.Settings.PackageRootFolder = RadTextBoxConfigMgrPackageFolder.Text;
                }

                //APPLICATIONS SETTINGS
                Core.Settings.ApplicationCategorizeByManufacturer = CheckBoxCreateApplicationManufacturerFolder.Checked;

                Core.Settings.ApplicationNamingIncludeManufacturer = CheckBoxNamingIncludeApplicationManufacturer.Checked;
                Core.Settings.ApplicationNamingIncludeVersion = CheckBoxNamingIncludeApplicationVersion.Checked;
                Core.Settings.ApplicationNamingIncludeLanguage = CheckBoxNamingIncludeApplicationLanguage.Checked;

                if (RadiobuttonListApplicationRoot.Items.FindByValue("0").Selected == true)
                {
                    Core.Settings.ApplicationRootFolder = "Application Management/Applications";
                    Core.Settings.ApplicationRootFolderID = 0;
                }
                else
                {
                    int id = 0;
                    Int32.TryParse(HiddenFieldApplicationFolderId.Value, out id);
                    Core.Settings.ApplicationRootFolderID = id;
                    Core.Settings.ApplicationRootFolder = RadTextBoxConfigMgrApplicationFolder.Text;
                }


                //TASK SEQUENCE SETTINGS
                if (RadiobuttonListTSRoot.Items.FindByValue("0").Selected == true)
                {
                    Core.Settings.TSRootFolder = "Operating Systems/Task Sequences";
                    Core.Settings.TSRootFolderID = 0;
                }
                else
                {
                    int id = 0;
                    Int32.TryParse(HiddenFieldTSFolderId.Value, out id);
                    Core.Settings.TSRootFolderID = id;
                    Core.Settings.TSRootFolder = RadTextBoxConfigMgrTSFolder.Text;
                }

                //Application On-Demand Collections
                if (RadiobuttonListCollectionRoot.Items.FindByValue("0").Selected == true)
                {
                    // Device and user roots are reset together because one radio list covers both.
                    Core.Settings.OnDemandDeviceCollectionRootFolder = "Device Collections";
                    Core.Settings.OnDemandUserCollectionRootFolder = "User Collections";
                    Core.Settings.OnDemandDeviceCollectionRootFolderID = 0;
                    Core.Settings.OnDemandUserCollectionRootFolderID = 0;
                }
                else
                {
                    int id = 0;
                    Int32.TryParse(HiddenFieldCollectionDeviceFolderId.Value, out id);
                    Core.Settings.OnDemandDeviceCollectionRootFolderID = id;
                    Core.Settings.OnDemandDeviceCollectionRootFolder = RadTextBoxConfigMgrCollectionDeviceFolder.Text;

                    // Reuses id; TryParse always overwrites it, with 0 on failure, so the device
                    // ID never carries over into the user ID.
                    Int32.TryParse(HiddenFieldCollectionUserFolderId.Value, out id);
                    Core.Settings.OnDemandUserCollectionRootFolderID = id;
                    Core.Settings.OnDemandUserCollectionRootFolder = RadTextBoxConfigMgrCollectionUserFolder.Text;
                }

                // Stored outside the radio branches, so it is saved whether the default or a
                // custom collection root is chosen.
                Core.Settings.CreateOnDemandCollectionsInManufacturerFolder = CheckBoxCreateManufacturerCollectionFolder.Checked;

                gui.ShowNotification("Settings saved !", GarneRel.Core.GUI.RadAlertIconType.OK, Page);
            }
            catch (Exception ex)
            {
                string error_message = "Error saving settings:\n" + ex.Message;
                gui.ShowNotification(error_message, GarneRel.Core.GUI.RadAlertIconType.Error, Page);
            }
        }

        /// <summary>
        /// Selects the radio item at index 1 and then opens the browse-folder dialog in a 470 by
        /// 480 window, passing callerid=package and the software and packages flags in the query
        /// string.
        /// </summary>
        protected void RadButtonBrowseFolder_Click(object sender, EventArgs e)
        {

            RadiobuttonListPackageRoot = (RadioButtonList)RadPanelBarSoftwareLibrary.FindItemByValue("Packages").FindControl("RadiobuttonListPackageRoot");
            RadiobuttonListPackageRoot.Items[1].Selected = true;
            gui.OpenRadWindow("/dialogs/browsefolder.aspx?software=true&packages=true&callerid=package", 470, 480, "Define Package Root", true,           Page);
        }

        /// <summary>
        /// Redraws the package sample label from the current check box states on a check change.
        /// </summary>
        protected void CheckBoxPackageNaming_CheckedChanged(object sender, EventArgs e)
        {
            FormatPackageExampleText();
        }

        /// <summary>
        /// Builds the sample from fixed values: manufacturer first, then the name, then version and
        /// language, each joined by one space only when its box is checked. With manufacturer and
        /// version checked and language not, the label reads "Microsoft Word Viewer 2013
        /// 15.0.4420.1017"; with none checked it is just "Word Viewer 2013". It calls
        /// InstantiateControls itself, so the fields are set even if it runs before Page_Load has
        /// filled them.
        /// </summary>
        private void FormatPackageExampleText()
        {

            InstantiateControls();

            string appName = "Word Viewer 2013";
            string manufacturer = "Microsoft";
            string version = "15.0.4420.1017";
            string language = "Spanish";

            LabelNamingExample.Text = (CheckBoxNamingIncludeManufacturer.Checked == true ? manufacturer + " " : string.Empty) + appName + (CheckBoxNamingIncludeVersion.Checked == true ? " " + version : string.Empty) + (CheckBoxNamingIncludeLanguage.Checked == true ? " " + language : string.Empty);
        }

        /// <summary>
        /// Redraws the application sample label on a check change.
        /// </summary>
        protected void CheckBoxApplicationNaming_CheckedChanged(object sender, EventArgs e)
        {
            FormatApplicationExampleText();
        }

        /// <summary>
        /// Same layout as the package sample, but it reads the application naming check boxes and
        /// writes the application label. With all three checked it gives "Microsoft Word Viewer
        /// 2013 15.0.4420.1017 Spanish".
        /// </summary>
        private void FormatApplicationExampleText()
        {
            InstantiateControls();

            string appName = "Word Viewer 2013";
            string manufacturer = "Microsoft";
            string version = "15.0.4420.1017";
            string language = "Spanish";

            LabelNamingApplicationExample.Text = (CheckBoxNamingIncludeApplicationManufacturer.Checked == true ? manufacturer + " " : string.Empty) + appName + (CheckBoxNamingIncludeApplicationVersion.Checked == true ? " " + version : string.Empty) + (CheckBoxNamingIncludeApplicationLanguage.Checked == true ? " " + language : string.Empty);
        }

        /// <summary>
        /// Same pattern as the package browse button, for the application root, with
        /// applications=true and callerid=application.
        /// </summary>
        protected void RadButtonBrowseApplicationFolder_Click(object sender, EventArgs e)
        {
            RadiobuttonListApplicationRoot = (RadioButtonList)RadPanelBarSoftwareLibrary.FindItemByValue("Applications").FindControl("RadiobuttonListApplicationRoot");
            RadiobuttonListApplicationRoot.Items[1].Selected = true;
            gui.OpenRadWindow("/dialogs/browsefolder.aspx?software=true&applications=true&callerid=application", 470, 480, "Define Application Root", true,           Page);
        }

        /// <summary>
        /// Task sequence variant; the query string asks for tasksequence instead of the software
        /// flags.
        /// </summary>
        protected void RadButtonBrowseTSFolder_Click(object sender, EventArgs e)
        {
            RadiobuttonListTSRoot = (RadioButtonList)RadPanelBarSoftwareLibrary.FindItemByValue("TaskSequences").FindControl("RadiobuttonListTSRoot");
            RadiobuttonListTSRoot.Items[1].Selected = true;
            gui.OpenRadWindow("/dialogs/browsefolder.aspx?tasksequence=true&callerid=tasksequence", 470, 480, "Define Task Sequence Root", true,           Page);
        }

        /// <summary>
        /// The device and user browse buttons both select index 1 of the shared collection radio
        /// list and differ only in their query string flag and callerid.
        /// </summary>
        protected void RadButtonBrowseCollectionDeviceFolder_Click(object sender, EventArgs e)
        {
            RadiobuttonListCollectionRoot = (RadioButtonList)RadPanelBarSoftwareLibrary.FindItemByValue("Collections").FindControl("RadiobuttonListCollectionRoot");
            RadiobuttonListCollectionRoot.Items[1].Selected = true;
            gui.OpenRadWindow("/dialogs/browsefolder.aspx?devicecollections=true&callerid=devicecollection", 470, 480, "Define On-Demand Collections Root", true,           Page);
        }

        protected void RadButtonBrowseCollectionUserFolder_Click(object sender, EventArgs e)
        {
            RadiobuttonListCollectionRoot = (RadioButtonList)RadPanelBarSoftwareLibrary.FindItemByValue("Collections").FindControl("RadiobuttonListCollectionRoot");
            RadiobuttonListCollectionRoot.Items[1].Selected = true;
            gui.OpenRadWindow("/dialogs/browsefolder.aspx?usercollections=true&callerid=usercollection", 470, 480, "Define On-Demand Collections Root", true,           Page);
        }
    }
}
