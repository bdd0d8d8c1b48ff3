/*
 * Dialog that creates or renames one operating system record and sets whether it belongs to the
 * DefaultImportOSTypes list. The record ID is read from the "id" query string on every request,
 * and 0 means a new record. LoadData fills the form only on the first request, so posted values
 * survive the submit. ButtonSubmit_Click validates the name, inserts or updates the record,
 * updates the default-import list and closes the window.
 */
namespace GarneRel.UI.Pages.Settings
{
    using GarneRel.Core;
    using GarneRel.Core.DAL;
    using GarneRel.Core.UI;
    using System;
    using System.Collections.Generic;
    using System.Web.UI.WebControls;
    using Telerik.Web.UI;
    using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

    public partial class OperatingSystem_AddEdit : BaseDialog
    {
        /// <summary>
        /// Stays 0 when the query string is missing or not numeric, because int.TryParse writes 0
        /// on failure.
        /// </summary>
        int itemId = 0;

        #region Event handling methods
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set again on each request; LoadData replaces it only when an existing record is
            // found.
            this.HeaderTitle = "Create Operating System";
            int.TryParse(Request.QueryString["id"], out this.itemId);

            // Loading only on the first request keeps the user's edits from being overwritten by
            // stored values on the submit postback.
            if (!Page.IsPostBack)
            {
                this.LoadData();
            }
        }

        /// <summary>
        /// Has no body and is not called here.
        /// </summary>
        private void LoadControls()
        {
        }

        private void LoadData()
        {
            if (itemId == 0) return;

            OperatingSystemItem item = Core.DAL.OperatingSystem.GetItem(this.itemId);

            if (item != null)
            {
                this.HeaderTitle = "Edit Operating System";

                this.LabelID.Text = item.Id.ToString();
                this.TextBoxName.Text = item.Name;
                this.CheckBoxImportDefault.Checked = Settings.DefaultImportOSTypes.Contains(item.Id);
            }
        }

        protected void ButtonSubmit_Click(object sender, EventArgs e)
        {
            string errorMessage = "";

            string name = this.TextBoxName.Text;

            // Only an exactly empty name is rejected; a name made of spaces passes this check.
            if (name == "")
            {
                errorMessage += "- Name is missing!\n";
            }
            else
            {
                int existingItemId = Core.DAL.OperatingSystem.GetItemID(name);
                // The current record's own name is allowed. For example, editing ID 4 whose name
                // maps back to ID 4 passes, but a name owned by ID 7 is reported as a duplicate.
                if (existingItemId != 0 && existingItemId != this.itemId) { errorMessage += "- Operating System with same name already exists!\n"; }
            }

            if (errorMessage != "")
            {
                this.gui.ShowNotification(errorMessage, RadAlertIconType.Warning, Page);
                return;
            }

            // Insert or update OS
            OperatingSystemItem item = Core.DAL.OperatingSystem.GetItem(this.itemId);
            // When GetItem yields no record, a new one is added under the entered name, and its Id
            // is used below.
            if (item == null)
            {
                item = Core.DAL.OperatingSystem.AddNew(name);
            }
            else
            {
                item.Name = name;
                item.Save();
            }

            // Update import default
            List<int> defaultImportOSTypes = Settings.DefaultImportOSTypes;
            // Each change runs only when list membership differs from the checkbox, so this code
            // never adds an ID twice or removes an absent one.
            if (!defaultImportOSTypes.Contains(item.Id) && this.CheckBoxImportDefault.Checked) defaultImportOSTypes.Add(item.Id);
            if (defaultImportOSTypes.Contains(item.Id) && !this.CheckBoxImportDefault.Checked) defaultImportOSTypes.Remove(item.Id);
            // The changed list is assigned back to the setting so it is stored.
            Settings.DefaultImportOSTypes = defaultImportOSTypes;

            GUI.CloseRadWindow(Page);
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
        #endregion
    }
}
