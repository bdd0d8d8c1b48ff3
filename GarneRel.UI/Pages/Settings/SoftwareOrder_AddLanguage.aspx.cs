/*
 * Dialog that lists the Windows-installed cultures not yet returned by
 * MailTemplateString.GetInstalledLanguages, and returns the chosen one to its opener. LoadData
 * fills the combo box on first load. Submit closes the window with the selection, and Cancel
 * closes it without one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using GarneRel.Core;
using System.Globalization;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
    public partial class SoftwareOrder_AddLanguage : Core.UI.BaseDialog
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                LoadData();
            }
        }

        /// <summary>
        /// Except compares cultures by CultureInfo equality and also removes duplicates, so each
        /// remaining culture is listed once, sorted by display name.
        /// </summary>
        private void LoadData()
        {
            //Get alreay installed languages
            IEnumerable<CultureInfo> cultures = Core.SoftwareOrder.MailTemplateString.GetInstalledLanguages();

            //Get all windows installed languages
            List<CultureInfo> cultureList = CultureInfo.GetCultures(CultureTypes.InstalledWin32Cultures).ToList();

            //Find languages that is not already added
            List<CultureInfo> languageToAdd = cultureList.Except(cultures).ToList();
            
            //Bind data to combobox
            RadComboBoxLanguages.DataSource = languageToAdd.OrderBy(x => x.DisplayName);
            RadComboBoxLanguages.DataTextField = "DisplayName";
            // The item value is the numeric LCID, not the culture name.
            RadComboBoxLanguages.DataValueField = "LCID";
            RadComboBoxLanguages.DataBind();
        }

        protected void ButtonSubmit_Click(object sender, EventArgs e)
        {
            // Text and value are joined with $$, for example "English (United States)$$1033" for
            // the en-US culture.
            GUI.CloseRadWindow(Page, RadComboBoxLanguages.Text + "$$" + RadComboBoxLanguages.SelectedValue);
        }
        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            // No argument is passed here, unlike on submit.
            GUI.CloseRadWindow(Page);
        }
    }
}
