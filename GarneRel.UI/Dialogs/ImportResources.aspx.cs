/*
 * Imports a list of computer names from an uploaded delimited text file. The upload handler saves
 * the file in the temp folder and fills the column combo from its first non-empty line, split on
 * the chosen separator. On submit, every row is read again, and the chosen column is lowercased,
 * de-duplicated and stored in Session under the user name plus "_ImportResources". LabelFileName
 * and the two combos carry the file name, separator and column between these postbacks, so submit
 * is only enabled after columns have been loaded.
 */
using System;
using System.IO;
using System.Web.UI;
using System.Drawing.Design;
using System.Collections.Generic;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Telerik.Web.UI;

using GarneRel.Core;
using GarneRel.Core.UI;

namespace GarneRel.UI.Dialogs
{
    public partial class ImportResources : BaseDialog
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                RadButtonSubmit.Enabled = false;
            }
        }

        protected void ButtonUpload_Click(object sender, EventArgs e)
        {
            if (RadUpload1.UploadedFiles.Count == 0)
            {
                LabelFileName.Text = "";
                gui.ShowNotification("The file extension is not allowed for this upload.", GUI.RadAlertIconType.Information, Page);
            }
            else
            {
                // GetTempFileName creates a file and returns its path; only its name is reused, to
                // make the saved name unique.
                string fileName = Path.GetTempFileName();

                try
                {
                    FileInfo file = new FileInfo(fileName);
                    // Cuts the first three characters and everything from the first dot:
                    // "tmp1A2B.tmp" gives "1A2B", and the upload's extension is added, giving
                    // "1A2B.csv".
                    fileName = file.Name.Substring(3, file.Name.IndexOf(".") - 3) + RadUpload1.UploadedFiles[0].GetExtension();
                    // An upload named "hosts.csv" therefore becomes "hosts_1A2B.csv".
                    fileName = RadUpload1.UploadedFiles[0].GetNameWithoutExtension() + "_" + fileName;
                    // The label carries the name to LoadComputerNames, which rebuilds the same
                    // temp path on the submit postback.
                    LabelFileName.Text = fileName;
                    String savePath = Path.GetTempPath() + fileName;
                    RadUpload1.UploadedFiles[0].SaveAs(savePath, true);

                    LoadControlData(savePath);
                    EnableControls();
                }
                catch (Exception ex)
                {
                    gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, Page);
                }
            }
        }

        private void LoadControlData(string filePath)
        {
            StreamReader inputstream = new StreamReader(filePath);

            try
            {
                String line = "";
                int lineNumber = 0;
                // Blank lines are skipped, and the first non-empty line, with quotes removed, is
                // taken as the header that names the columns.
                while (inputstream.Peek() >= 0)
                {
                    line = inputstream.ReadLine();

                    if (line != "")
                    {
                        LoadColumns(line.Replace("\"", ""));
                        break;
                    }
                    else
                    {
                        lineNumber++;
                    }
                }
                // This is reached even when the file has only blank lines; the column combo is
                // then not refilled.
                RadButtonSubmit.Enabled = true;

            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, Page);
            }
            finally
            {
                inputstream.Close();
                inputstream.Dispose();
            }
        }

        private void EnableControls()
        {
            LabelFileNameDesc.Enabled = true;
            LabelFileName.Enabled = true;
            LabelNameColumnDesc.Enabled = true;
            RadComboBoxNameColumn.Enabled = true;
            LabelExcludeRow.Enabled = true;
            CheckBoxOmitFirstRow.Enabled = true;
            LabelImportDesc.Enabled = true;
        }

        private void LoadColumns(String line)
        {
            RadComboBoxNameColumn.Items.Clear();

            // char.Parse throws unless the separator value is exactly one character; the catch in
            // LoadControlData shows the message.
            char chrFieldSep = char.Parse(RadComboBoxFieldSep.SelectedValue);
            string[] splitLine;
            splitLine = line.Split(chrFieldSep);

            for (int i = 0; i < splitLine.Length; i++)
            {
                // The item value is the column index as text, which GetComputerName parses back.
                RadComboBoxNameColumn.Items.Add(new RadComboBoxItem(splitLine[i], i.ToString()));
            }
        }

        protected void RadButtonSubmit_Click(object sender, EventArgs e)
        {
            try
            {
                LoadComputerNames();
            }
            catch (Exception)
            {
                // LoadComputerNames has already shown the error, so the dialog stays open instead
                // of closing.
                return;
            }
            GUI.CloseRadWindow(Page);
        }
    
        private void LoadComputerNames()
        {
            string filePath = Path.GetTempPath() + LabelFileName.Text;
            List<string> computerName = new List<string>();
            StreamReader inputstream = new StreamReader(filePath);

            try
            {
                String line = "";
                int lineNumber = 0;
                while (inputstream.Peek() >= 0)
                {
                    line = inputstream.ReadLine();

                    // Unlike LoadControlData, the first physical line is skipped here even if it
                    // is blank.
                    if (CheckBoxOmitFirstRow.Checked && lineNumber == 0)
                    {
                        lineNumber++;
                        continue;
                    }

                    if (line != "")
                    {
                        String computer = GetComputerName(line.Replace("\"", ""));
                        // Lowercasing before the check makes duplicates case-insensitive: "PC1"
                        // and "pc1" give one entry.
                        if (!computerName.Contains(computer.ToLower()))
                        {
                            computerName.Add(computer.ToLower());
                        }
                    }
                    lineNumber++;
                }
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, GUI.RadAlertIconType.Error, Page);
                throw;
            }
            finally
            {
                inputstream.Close();
                inputstream.Dispose();
            }

            // Reached only when the whole file was read, because the catch rethrows.
            Session[Page.User.Identity.Name + "_ImportResources"] = computerName;
        }

        private String GetComputerName(String line)
        {
            char chrFieldSep = char.Parse(RadComboBoxFieldSep.SelectedValue);
            string[] splitLine;
            splitLine = line.Split(chrFieldSep);
            // A row with fewer fields than this index throws, which stops the import and keeps the
            // dialog open.
            int columnIndex = int.Parse(RadComboBoxNameColumn.SelectedValue);
            return splitLine[columnIndex];
        }
    }
}
