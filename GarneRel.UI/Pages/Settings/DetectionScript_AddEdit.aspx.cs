/*
 * Dialog for adding or editing a detection script's name, type, owner and content. A positive 'id'
 * in the query string loads that script into the form; otherwise the form starts with VBScript
 * selected and the current user as owner. Clicking OK writes the fields back to the stored script
 * or creates a new one, saves it and closes the RadWindow.
 */
#region

using System;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using Telerik.Web.UI;

#endregion

namespace GarneRel.UI.Pages.Settings
{
    public class DetectionScript_AddEdit : BaseDialog
    {
        private int scriptID = 0;

        protected RadScriptBlock RadScriptBlock1;
        protected System.Web.UI.WebControls.Label LabelScript;
        protected RadTextBox RadTextBoxName;
        protected System.Web.UI.WebControls.Label LabelScriptType;
        protected RadComboBox RadComboBoxScriptType;
        protected System.Web.UI.WebControls.Label LabelOwner;
        protected RadTextBox RadTextBoxOwner;
        protected System.Web.UI.WebControls.Label LabelContents;
        protected RadEditor RadEditorScript;
        protected RadButton RadButtonOK;
        protected RadButton RadButtonCancel;

        protected void Page_Load(object sender, EventArgs e)
        {
            int.TryParse(Request.QueryString["id"], out scriptID);
            // The form is filled only on first render, so the user's edits survive postbacks,
            // including the OK click that reads them.
            if (!Page.IsPostBack)
            {
                LoadData();
            }
        }

        private void LoadData()
        {
            // The item values 'vbs', 'ps' and 'js' are what gets stored as the script type and
            // what is matched when the script is reloaded.
            RadComboBoxScriptType.Items.Add(new RadComboBoxItem("VBScript", "vbs"));
            RadComboBoxScriptType.Items.Add(new RadComboBoxItem("Powershell Script", "ps"));
            RadComboBoxScriptType.Items.Add(new RadComboBoxItem("JScript","js"));

            if (scriptID > 0)
            {
                DetectionScriptItem script = DetectionScript.GetItem(scriptID);
                if (script != null)
                {
                    RadTextBoxName.Text = script.Name;
                    RadTextBoxOwner.Text = script.Owner;
                    // If the stored type matches none of the three values, no item is marked
                    // selected.
                    RadComboBoxItem item = RadComboBoxScriptType.FindItemByValue(script.Type);
                    if (item != null) item.Selected = true;
                    RadEditorScript.Content = script.Content;
                }
            }
            else
            {
                RadComboBoxItem item = RadComboBoxScriptType.FindItemByValue("vbs");
                if (item != null)  item.Selected = true;
                // A new script defaults its owner to the signed-in user's name, and the field
                // stays editable.
                RadTextBoxOwner.Text = Page.User.Identity.Name;
            }
        }

        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            DetectionScriptItem item = null;
            // The same positive-id test as LoadData decides between updating the existing script
            // and creating a new one.
            if (scriptID > 0)
            {
                item = DetectionScript.GetItem(scriptID);
                if (item != null)
                {
                    item.Name = RadTextBoxName.Text;
                    item.Type = RadComboBoxScriptType.SelectedItem.Value;
                    item.Content = RadEditorScript.Content;
                    item.Owner = RadTextBoxOwner.Text;
                }
            }
            else
            {
                // AddNew takes the name, type and content; the owner is set afterwards, and the
                // single Save below stores it with the rest.
                item = DetectionScript.AddNew(RadTextBoxName.Text, RadComboBoxScriptType.SelectedItem.Value, RadEditorScript.Content);
                item.Owner = RadTextBoxOwner.Text;
            }
            item.Save();
            GUI.CloseRadWindow(Page);
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
    } //Class
}
