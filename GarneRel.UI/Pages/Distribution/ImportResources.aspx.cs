/*
 * A two-step wizard imports computer names from an uploaded delimited text file. Next saves the
 * upload to the temp folder under a generated name, kept in LabelFileName, then reads the first
 * non-empty line to choose the separator and list its fields as candidate name columns. Finish,
 * like the submit button, rereads the file, takes the chosen column from each row, removes
 * case-insensitive duplicates, and adds each name found in the portal computer list to the static
 * DistSelection. The full name list, matched or not, goes into session under a key built from the
 * user name.
 */
using GarneRel.Core;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.Core.UI;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Distribution
{
    public partial class ImportResources : BaseDialog
    {
        /// <summary>
        /// Static, so one selection object is shared by every instance of this page class; it is
        /// created on first use in LoadComputerNames.
        /// </summary>
        private static Webservice.DistSelection ws = null;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        private void LoadControlData(string filePath)
        {
            StreamReader srFile = new StreamReader(filePath);
            try
            {
                string lineOfText = "";
                int i = 0;
                // Stops at the first non-empty line, which decides both the separator and the
                // column list; a file of only blank lines leaves the column box unchanged.
                while (!(srFile.Peek() < 0))
                {
                    lineOfText = srFile.ReadLine();
                    if (lineOfText != "")
                    {
                        // Quotes are stripped before splitting. The columns are split with the
                        // separator detected from this line below.
                        if (lineOfText.Contains(";"))
                        {
                            RadComboBoxItem item = RadComboBoxFieldSep.FindItemByValue(";");
                            if (item != null) item.Selected = true;
                        }
                        else if (lineOfText.Contains(","))
                        {
                            RadComboBoxItem item = RadComboBoxFieldSep.FindItemByValue(",");
                            if (item != null) item.Selected = true;
                        }
                        LoadColumns(lineOfText.Replace("\"", ""));
                        break;
                    }
                    i++;
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Warning, Page);
            }
            finally
            {
                srFile.Close();
                srFile.Dispose();
            }
        }

        private void EnableControls()
        {
            this.LabelFileNameDesc.Enabled = true;
            this.LabelFileName.Enabled = true;
            this.LabelNameColumnDesc.Enabled = true;
            this.RadComboBoxNameColumn.Enabled = true;
            this.LabelExcludeRow.Enabled = true;
            this.CheckBoxOmitFirstRow.Enabled = true;
        }

        /// <summary>
        /// Fills the name-column box with one item per field, using the field index as value. For
        /// "Id;ComputerName;Site" split on ';', items 0, 1 and 2 are added and item 1 is selected,
        /// since it is the first header containing "name". Finding such a header also ticks the
        /// option to skip the first row as a header.
        /// </summary>
        private void LoadColumns(string line)
        {
            this.RadComboBoxNameColumn.Items.Clear();
            // char.Parse needs the separator value to be exactly one character.
            char delimiter = char.Parse(RadComboBoxFieldSep.SelectedValue);
            string[] substrings = line.Split(delimiter);
            RadComboBoxItem columnWithName = null;
            RadComboBoxItem rcbi = null;
            for (int x = 0; x < substrings.Length; x++)
            {
                rcbi = new RadComboBoxItem(substrings[x], x.ToString());
                this.RadComboBoxNameColumn.Items.Add(rcbi);
                if (columnWithName == null && substrings[x].IndexOf("name", StringComparison.OrdinalIgnoreCase) >= 0) columnWithName = rcbi;
            }

            // Set the name column to the first column containin the text "name"
            if (columnWithName != null)
            {
                columnWithName.Selected = true;
                CheckBoxOmitFirstRow.Checked = true;
            }
        }

        protected void RadButtonSubmit_Click(object sender, EventArgs e)
        {
            LoadComputerNames();
            GUI.CloseRadWindow(Page);
        }

        private void LoadComputerNames()
        {
            // Last uploaded file will be used
            string filePath = System.IO.Path.GetTempPath() + System.IO.Path.GetFileName(LabelFileName.Text);
            List<string> list = new List<string>();

            StreamReader srFile = new StreamReader(filePath);
            try
            {
                string lineOfText = "";
                int i = 0;
                while (!(srFile.Peek() < 0))
                {
                    lineOfText = srFile.ReadLine();
                    // With the header option ticked, only the very first line is skipped, even if
                    // it is blank.
                    if (CheckBoxOmitFirstRow.Checked && i == 0)
                    {
                        i++;
                    }
                    else
                    {
                        if (lineOfText != "")
                        {
                            // A row with fewer fields than the chosen column index gives no name
                            // and is skipped.
                            string computerName = GetComputerName(lineOfText.Replace("\"", ""));
                            // Names are compared in lower case: "PC01" and "pc01" give one entry,
                            // stored as "pc01".
                            if (computerName != null && !list.Contains(computerName.ToLower()))
                            {
                                list.Add(computerName.ToLower());
                            }
                        }
                        i++;
                    }
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Warning, Page);
            }
            finally
            {
                srFile.Close();
                srFile.Dispose();
            }

            if (list.Count > 0)
            {
                if (ws == null) ws = new Webservice.DistSelection();
                IList<ComputerItem> computers = GlobalSettings.PortalComputerList();
                List<ComputerItem> foundComputers = new List<ComputerItem>();

                foreach(string computerName in list)
                {
                    // Matches against the portal list ignore case; names not found are skipped
                    // here but still go into the session list.
                    var computer = computers.Where(x => x.Name.ToLower() == computerName.ToLower()).FirstOrDefault();
                    if (computer != null)
                    {
                        foundComputers.Add(computer);
                        ws.AddResource(computer.Id, computer.Name, "Computer");
                    }
                }
            }

            Session[Page.User.Identity.Name + "_ImportResources"] = list;
        }

        private string GetComputerName(string line)
        {
            char delimiter = char.Parse(RadComboBoxFieldSep.SelectedValue); 
            string[] substrings = line.Split(delimiter);
            // The chosen item's value is the column index set in LoadColumns. For "pc01,site1"
            // split on ',', index 0 gives "pc01" and index 2 gives null.
            int nameID = int.Parse(RadComboBoxNameColumn.SelectedValue);
            return nameID < substrings.Length ? substrings[nameID] : null;
        }

        protected void RadWizardImport_NextButtonClick(object sender, WizardEventArgs e)
        {
            // Without an uploaded file, the label is cleared and the wizard stays on the current
            // step.
            if (RadUpload1.UploadedFiles.Count == 0)
            {
                LabelFileName.Text = "";
                gui.ShowNotification("The file extension is not supported.", GUI.RadAlertIconType.Warning, Page);
                RadWizardImport.ActiveStepIndex = e.CurrentStepIndex;
            }
            else
            {
                string sourcePath = System.IO.Path.GetTempFileName();
                try
                {
                    FileInfo file = new FileInfo(sourcePath);
                    // GetTempFileName gives a name such as "tmpA1B2.tmp"; the text between "tmp"
                    // and the first dot plus the upload's extension gives "A1B2.csv". An upload
                    // named "hosts" then becomes "hosts_A1B2.csv".
                    sourcePath = file.Name.Substring(3, file.Name.IndexOf(".") - 3) + RadUpload1.UploadedFiles[0].GetExtension();
                    sourcePath = System.IO.Path.GetFileName(RadUpload1.UploadedFiles[0].GetNameWithoutExtension() +"_" + sourcePath);
                    LabelFileName.Text = sourcePath;

                    string destinationPath = System.IO.Path.GetTempPath() + sourcePath;
                    // Overwrites any file of that name; the label keeps the name so
                    // LoadComputerNames can find the file on a later request.
                    RadUpload1.UploadedFiles[0].SaveAs(destinationPath, true);

                    LoadControlData(destinationPath);
                    // The next step is enabled only after the file has been saved and read.
                    RadWizardImport.ActiveStepIndex = e.CurrentStepIndex + 1;
                    RadWizardImport.ActiveStep.Enabled = true;
                }
                catch (Exception ex)
                {
                    gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Warning, Page);
                }
            }
        }

        protected void RadWizardImport_FinishButtonClick(object sender, WizardEventArgs e)
        {
            LoadComputerNames();
            GUI.CloseRadWindow(Page);
        }
    }
}
