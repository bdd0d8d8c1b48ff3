/*
 * Edits localized Software Order strings in two grids: mail template strings and order page
 * strings, both filtered by one language code. The chosen language's LCID is kept in the session
 * under "currentLCID". The toolbar combo box sets it, and each NeedDataSource and update handler
 * reads it, falling back to 1033. Choosing a language that is not yet installed first calls
 * MailTemplateString.Clone from 1033 to that LCID. Edited rows are copied from the grid's edit
 * form into the stored record, stamped with the current LCID and saved.
 */
namespace GarneRel.UI.Pages.Settings
{
    using GarneRel.Core.DAL;
    using GarneRel.Core.SoftwareOrder;
    using GarneRel.Core.UI;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Telerik.Web.UI;

    public partial class SoftwareOrder_StringEditor : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The combo box sits in a toolbar item's template, so it is found through the item
                // with text "RadComboBoxEditLanguageButton" instead of as a page field.
                RadComboBox rdDropDown = (RadComboBox)this.RadToolBarSWOrder.FindItemByText("RadComboBoxEditLanguageButton").FindControl("RadComboBoxEditLanguage");

                rdDropDown.DataSource = MailTemplateString.GetInstalledLanguages();
                // The items are CultureInfo objects, so the display text and value come from their
                // DisplayName and LCID properties.
                rdDropDown.DataTextField = "DisplayName";
                rdDropDown.DataValueField = "LCID";
                rdDropDown.DataBind();
                // The selected LCID after binding is stored so both grids load that language from
                // the start.
                if (rdDropDown.SelectedValue != null) Session["currentLCID"] = rdDropDown.SelectedValue;
            }
        }

        protected void RadToolBarSWOrder_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            // Only the "Add" button is handled; it opens the add-language dialog, which is closed
            // through the "OnClientClose" client handler.
            if (e.Item.Value == "Add")
            {
                gui.OpenRadWindow("/pages/settings/softwareorder_addlanguage.aspx", 470, 430, "Add Software Order localization language", true, "OnClientClose", Page);
            }
        }

        protected void RadComboBoxEditLanguage_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            List<CultureInfo> installedLanguages = MailTemplateString.GetInstalledLanguages();

            // For example, selecting LCID 1053 when only 1033 is installed clones the 1033 strings
            // to 1053 before the grids load. The selected value must be numeric, or int.Parse
            // throws.
            if (!installedLanguages.Any(x => x.LCID == int.Parse(((RadComboBox)sender).SelectedValue)))
            {
                // Needed if a new localization has been added.
                MailTemplateString.Clone(1033, int.Parse(((RadComboBox)sender).SelectedValue));
            }

            if (((RadComboBox)sender).SelectedValue != null) Session["currentLCID"] = ((RadComboBox)sender).SelectedValue;
            // Rebinding makes both grids run NeedDataSource again with the new session LCID.
            this.RadGridSWOrderPageStrings.Rebind();
            this.RadGridSWOrderStrings.Rebind();
        }

        public void RadGridSWOrderPageStrings_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            int intCurrentLCID = 1033; // Default to 1033 (EN-US) if session has been lost
            // If the stored value is not numeric, TryParse overwrites the 1033 default with 0, and
            // the filter then matches LCID 0.
            if (Session["currentLCID"] != null) int.TryParse(Session["currentLCID"].ToString(), out intCurrentLCID);

            SelectQueryBuilder query = new SelectQueryBuilder();
            // The filter keeps only the rows whose LCID field equals the current language.
            query.AddWhere(MailTemplateStringItem.Field.LCID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, intCurrentLCID);
            RadGridSWOrderPageStrings.DataSource = SoftwareOrderStrings.GetAll(query);
        }

        protected void RadGridSWOrderStrings_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            int intCurrentLCID = 1033; // Default to 1033 (EN-US) if session has been lost
            if (Session["currentLCID"] != null) int.TryParse(Session["currentLCID"].ToString(), out intCurrentLCID);

            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(MailTemplateStringItem.Field.LCID.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, intCurrentLCID);
            RadGridSWOrderStrings.DataSource = MailTemplateString.GetAll(query);
        }

        public void RadGridSWOrderPageStrings_UpdateCommand(object sender, GridCommandEventArgs e)
        {
            GridEditableItem editedItem = e.Item as GridEditableItem;
            // The row key comes from the grid's "ID" data key, and the record is reloaded from the
            // store by it before the edit is applied.
            int rowId = int.Parse(editedItem.GetDataKeyValue("ID").ToString());

            SoftwareOrderStringsItem row = SoftwareOrderStrings.GetItem(rowId);

            if (row != null)
            {
                int intCurrentLCID = 1033; // Default to 1033 (EN-US) if session has been lost
                if (Session["currentLCID"] != null) int.TryParse(Session["currentLCID"].ToString(), out intCurrentLCID);
                // Here the LCID is set before UpdateValues, so an LCID value in the edit form, if
                // present, would override the session language.
                row.LCID = intCurrentLCID;

                editedItem.UpdateValues(row);
                row.Save();
            }

            // Clearing the edit items closes the edit form; if no record was found for the key,
            // nothing is saved.
            RadGridSWOrderPageStrings.MasterTableView.ClearEditItems();
        }

        protected void RadGridSWOrderStrings_UpdateCommand(object sender, GridCommandEventArgs e)
        {
            GridEditableItem editedItem = e.Item as GridEditableItem;
            int rowId = int.Parse(editedItem.GetDataKeyValue("ID").ToString());

            MailTemplateStringItem row = MailTemplateString.GetItem(rowId);

            if (row != null)
            {
                // Unlike the page-strings handler, UpdateValues runs first here, so the session
                // LCID set below always wins over any edited value.
                editedItem.UpdateValues(row);

                int intCurrentLCID = 1033; // Default to 1033 (EN-US) if session has been lost
                if (Session["currentLCID"] != null) int.TryParse(Session["currentLCID"].ToString(), out intCurrentLCID);
                row.LCID = intCurrentLCID;

                row.Save();
            }

            // Closes the mail grid's edit form whether or not a record was saved.
            RadGridSWOrderStrings.MasterTableView.ClearEditItems();
        }
    }
}
