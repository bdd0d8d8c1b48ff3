/*
 * Fills the detection-method dialog's panels with choices and loads a stored detection script into
 * the editor when one is picked. On first load, LoadData finds the Registry panel's hive and
 * value-type combo boxes and the Script panel's script list, looking each one up by panel item
 * value and control ID, and fills them. RadComboBoxScript_SelectedIndexChanged then looks up the
 * selected script by name and shows its content.
 */
using System;
using System.IO;
using System.Security.Principal;
using System.Web;
using CodeEngine.Framework.QueryBuilder.Enums;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using Telerik.Web.UI;
using Telerik.Web.UI.Upload;

namespace GarneRel.UI.Pages.Packages
{
    public class DetectionRule : BaseDialog
    {
        protected RadScriptBlock ScriptBlock;
        protected RadPanelBar RadPanelBarDetectionMethods;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadData();
            }
        }

        private void LoadData()
        {
            // Controls live inside panel bar items, so they are located by the item value
            // ("Registry", "Script") and the control ID, and both must match the markup.
            RadComboBox radComboBoxHive = (RadComboBox)RadPanelBarDetectionMethods.FindItemByValue("Registry").FindControl("RadComboBoxHive");
            RadComboBox radComboBoxType = (RadComboBox)RadPanelBarDetectionMethods.FindItemByValue("Registry").FindControl("RadComboBoxType");
            RadComboBox radComboBoxScript = (RadComboBox)RadPanelBarDetectionMethods.FindItemByValue("Script").FindControl("RadComboBoxScript");

            // Each hive shows its full name but carries the short form as its value, e.g. picking
            // HKEY_LOCAL_MACHINE yields the value "HKLM".
            radComboBoxHive.Items.Add(new RadComboBoxItem("HKEY_CLASSES_ROOT", "HKCR"));
            radComboBoxHive.Items.Add(new RadComboBoxItem("HKEY_CURRENT_CONFIG", "HKCC"));
            radComboBoxHive.Items.Add(new RadComboBoxItem("HKEY_CURRENT_USER", "HKCU"));
            radComboBoxHive.Items.Add(new RadComboBoxItem("HKEY_LOCAL_MACHINE", "HKLM"));
            radComboBoxHive.Items.Add(new RadComboBoxItem("HKEY_USERS", "HKU"));

            // The value types carry lower-case values: "string" for String and "int" for Integer.
            radComboBoxType.Items.Add(new RadComboBoxItem("String", "string"));
            radComboBoxType.Items.Add(new RadComboBoxItem("Integer", "int"));

            // Scripts are bound with their name as the display text and their ID as the value; the
            // field names come from the enum's ToString.
            radComboBoxScript.DataSource = DetectionScript.GetAll();
            radComboBoxScript.DataTextField = DetectionScriptItem.Field.Name.ToString();
            radComboBoxScript.DataValueField = DetectionScriptItem.Field.ID.ToString();
            radComboBoxScript.DataBind();
            // Inserted after DataBind so that binding does not wipe it out; it has an empty value
            // and the text "(Blank)", which the selection handler checks for.
            radComboBoxScript.Items.Insert(0, new RadComboBoxItem("(Blank)", ""));
        }

        protected void Uploadbtn_Click(object sender, EventArgs e)
        {

        }

        protected void RadButtonImport_Click(object sender, EventArgs e)
        {
           gui.ShowNotification("Not yet implemented.", GUI.RadAlertIconType.Warning, Page, null, null);
        }

        protected void FileUploadSingleFile_ValidatingFile(object sender, ValidateFileEventArgs e)
        {
            string fileName = e.UploadedFile.FileName;
            FileInfo fileInfo = new FileInfo(fileName);
            string shortFileName = fileInfo.Name;
            string shortFileDir = fileInfo.DirectoryName;


        }

        protected void RadComboBoxScript_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadEditor radEditorScript = (RadEditor)RadPanelBarDetectionMethods.FindItemByValue("Script").FindControl("RadEditorScript");

            // The check uses the trimmed item text rather than the value, so choosing "(Blank)"
            // clears the editor.
            if (e.Text.Trim() != "(Blank)")
            {
                // Scripts are looked up by name rather than ID, so when names repeat the first
                // match is used, and when none is found the editor is cleared.
                var scriptItems = DetectionScript.GetByField(DetectionScriptItem.Field.Name, Comparison.Equals, e.Text);
                radEditorScript.Content = scriptItems.Count > 0 ? scriptItems[0].Content : string.Empty;
            }
            else
                radEditorScript.Content = string.Empty;
        }
    }
}
