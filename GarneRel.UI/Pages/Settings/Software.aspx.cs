/*
 * Settings page for the package source folder and package settings filename, each picked from a
 * drop-down list. On first load LoadData selects the items whose values equal the stored settings.
 * The save button writes both selected values back. Load and save failures appear as
 * notifications.
 */
namespace GarneRel.UI.Pages.Settings
{
    using GarneRel.Core;
    using GarneRel.Core.UI;
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Telerik.Web.UI;
    using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

    public partial class Software : BasePage
    {
        #region Event handling methods
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.LoadData();
                this.Session["Category"] = "Settings";
            }
        }

        /// <summary>
        /// Has no body and is not called here.
        /// </summary>
        private void LoadControlData()
        {
        }

        private void LoadData()
        {
            try
            {
                // FindByValue returns null when the stored value is not one of the list's item
                // values; the list then keeps its default selection.
                ListItem item = DropDownListPackageSourceFolder.Items.FindByValue(Settings.PackageSourceFolder);
                if (item != null) item.Selected = true;

                // The same ListItem variable is reused for the second list.
                item = DropDownListPackageSettingsFilename.Items.FindByValue(Settings.PackageSettingsFilename);
                if (item != null) item.Selected = true;
            }
            catch (Exception ex)
            {
                string txt = "Error loading settings:\n" + ex.Message;
                this.gui.ShowNotification(txt, RadAlertIconType.Error, Page);
            }
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            try
            {
                // A drop-down list with items always has a selection, so if the stored value was
                // not found earlier, the first item's value is saved.
                Settings.PackageSourceFolder = this.DropDownListPackageSourceFolder.SelectedValue;
                Settings.PackageSettingsFilename = this.DropDownListPackageSettingsFilename.SelectedValue;

                this.gui.ShowNotification("Settings saved!", RadAlertIconType.OK, Page);
            }
            catch (Exception ex)
            {
                string txt = "Error saving settings:\n" + ex.Message;
                this.gui.ShowNotification(txt, RadAlertIconType.Error, Page);
            }
        }
        #endregion
    }
}
