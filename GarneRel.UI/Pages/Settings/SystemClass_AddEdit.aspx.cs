/*
 * Dialog for creating or editing one system class: its name, alias and three integer permission
 * values. The id in the query string picks the record, and a missing or zero id means a new one.
 * On the first load the permission boxes are set to "0" and then overwritten from the record if
 * one is found. Submit validates the input, rejects an alias used by another record, creates the
 * record through AddNew if needed, copies every field, saves and closes the window. The flag
 * buttons open a PermissionFlag dialog and register a script naming the textbox that should
 * receive the value it returns.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core.DAL;
using DAL = GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
    public partial class SystemClass_AddEdit : Core.UI.BaseDialog
    {
        /// <summary>
        /// Parsed from the query string on every request, so it also holds the record on postbacks;
        /// 0 means create mode.
        /// </summary>
        private int itemId = 0;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Set on every request before LoadData can switch it to the edit title.
            this.HeaderTitle = "Create System Class";
            // QueryString lookups ignore case, so the list pages' "?ID=5" matches "id". A missing
            // or non-numeric value such as "abc" leaves itemId at 0.
            int.TryParse(Request.QueryString["id"], out itemId);

            if (!Page.IsPostBack)
            {
                // Defaults are written first so that LoadData can overwrite them with the stored
                // values.
                LoadControls();
                LoadData();
            }
        }

        private void LoadControls()
        {
            TextBoxClassPermissions.Text = "0";
            TextBoxInstancePermissions.Text = "0";
            TextBoxPagePermissions.Text = "0";
        }

        private void LoadData()
        {
            if (itemId == 0)
                return;

            SystemClassItem current = DAL.SystemClass.GetItem(this.itemId);
            // If no record has this id, the form keeps its defaults and the create title.
            if (current != null)
            {
                this.HeaderTitle = "Edit System Class";
                LabelID.Text = current.Id.ToString();
                TextBoxName.Text = current.Name;
                TextBoxAlias.Text = current.Alias;
                TextBoxClassPermissions.Text = current.ClassPermissions.ToString();
                TextBoxInstancePermissions.Text = current.InstancePermissions.ToString();
                TextBoxPagePermissions.Text = current.PagePermissions.ToString();
            }
        }

        protected void ButtonSubmit_Click(object sender, EventArgs e)
        {
            string errMessage = "";
            string name = TextBoxName.Text;
            string alias = TextBoxAlias.Text;
            int classPermissions = 0;
            int instancePermissions = 0;
            int pagePermissions = 0;
            // A box that is empty or holds text such as "abc" is saved as 0.
            int.TryParse(TextBoxClassPermissions.Text, out classPermissions);
            int.TryParse(TextBoxInstancePermissions.Text, out instancePermissions);
            int.TryParse(TextBoxPagePermissions.Text, out pagePermissions);

            // first validate
            if (name == "")
            {
                // Only an exactly empty string counts as missing; a name made of spaces passes.
                errMessage += "- Name is missing!\n";
            }
            if (alias == "")
            {
                errMessage += "- Alias is missing!\n";
            }
            else
            {
                // GetItemID returns 0 when no record has the alias. Editing record 5 with its own
                // alias returns 5 and passes; an alias owned by record 7 adds the message.
                int existingId = DAL.SystemClass.GetItemID(alias);
                if (existingId != 0 && existingId != itemId)
                {
                    errMessage += "- System Class with same name already exists!\n";
                }
            }

            // notify user if the required fields are missing
            if (errMessage != "")
            {
                // All collected messages are shown together, one per line, and nothing is saved.
                gui.ShowNotification(errMessage, Core.GUI.RadAlertIconType.Warning, this.Page);
                return;
            }
            
            // add new or modify existing
            SystemClassItem item = DAL.SystemClass.GetItem(this.itemId);
            // When GetItem finds no record, as for a new class, AddNew creates one from name and
            // alias. The assignments below then run for both a new and an existing record.
            if (item == null)
            {
                item = DAL.SystemClass.AddNew(name, alias);
            }

            item.Name = name;
            item.Alias = alias;
            item.ClassPermissions = classPermissions;
            item.InstancePermissions = instancePermissions;
            item.PagePermissions = pagePermissions;
            item.Save();

            // The window closes only after Save, so a client-side OnClientClose handler sees the
            // stored data.
            Core.GUI.CloseRadWindow(Page);
        }

        protected void ImageButtonPermissionFlag_Command(object sender, System.Web.UI.WebControls.CommandEventArgs e)
        {
            string Label = "";
            string Value = "";
            string strScript = "";

            switch (e.CommandName.ToLower())
            {
                case "class":
                    Label = "Class Permission Flag";
                    Value = TextBoxClassPermissions.Text;
                    // Turning the UniqueID's "$" into "_" gives the client-side id, which the
                    // script stores in HiddenJsRetVal.
                    strScript = "HiddenJsRetVal='" + TextBoxClassPermissions.UniqueID.Replace("$", "_") + "'";
                    break;
                case "instance":
                    Label = "Instance Permission Flag";
                    Value = TextBoxInstancePermissions.Text;
                    strScript = "HiddenJsRetVal='" + TextBoxInstancePermissions.UniqueID.Replace("$", "_") + "'";
                    break;
                case "page":
                    Label = "Page Permission Flag";
                    Value = TextBoxPagePermissions.Text;
                    strScript = "HiddenJsRetVal='" + TextBoxPagePermissions.UniqueID.Replace("$", "_") + "'";
                    break;
            }

            // register js for return value.
            string jsDef = String.Format("<script language='javascript'>{0}</script>", strScript);
            // The startup script runs when the page reloads on the client. Registering under the
            // fixed key "HiddenJs" allows one such script per request.
            Page.ClientScript.RegisterStartupScript(typeof(string), "HiddenJs", jsDef);
            this.VisibleDuringInit = true;
            // An unrecognised command name leaves Value, Label and the script empty, so the dialog
            // opens with empty parameters.
            gui.OpenDialogWithRetVal("/dialogs/PermissionFlag.aspx?value=" + Value + "&label=" + Label, 500, 330, "window", false, false);
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            // Closes without saving anything entered.
            Core.GUI.CloseRadWindow(Page);
        }
    }
}
