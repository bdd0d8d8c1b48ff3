/*
 * Lists language-and-country entries in a grid and lets the user add, edit or delete them. Rows
 * come from LanguageAndCountry.GetAll: they are bound directly on first load and through
 * NeedDataSource on rebinds. ItemDataBound ticks the Default checkbox on the row whose Value
 * matches the default entry. Add and edit open Folder_AddEdit.aspx in a RadWindow. Delete runs on
 * the server from a context-menu postback whose event target starts with "$$RadMenuLang_".
 */
using System;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.Core;
using GarneRel.Core.DAL;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using GarneRel.Core.DataObjects;
using static GarneRel.Core.Security;

namespace GarneRel.UI.Pages.Settings
{
    public partial class Folder : GarneRel.Core.UI.BaseDialog
    {
        #region Page-Events
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                LoadData();

                // Mark where we came from for the side navigation
                Session["Category"] = "Settings";
            }
            else
            {
                //check for an postback event something like:  __EVENTTARGET=$$RadMenuLang_Action&__EVENTARGUMENT=delete

                string etarget = Request["__EVENTTARGET"];
                string earguments = Request["__EVENTARGUMENT"];

                // The text after the first underscore is the menu value; "$$RadMenuLang_edit"
                // gives "edit". The argument is true only for the literal "true".
                if (!string.IsNullOrEmpty(etarget) && etarget.StartsWith("$$RadMenuLang_"))
                    RadMenuLang_Action(etarget.Substring(etarget.IndexOf("_") + 1), (earguments == "true" ? true : false));
            }
        }

        #endregion

        #region RadContextMenu-Events
        /// <summary>  
        /// Run when the user clicks a menu item in the context menu
        /// </summary>  
        protected void RadMenuLang_Action(string menuValue, bool allowed)
        {
            // Get the row-index of what was clicked
            int rowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            GridDataItem item = null;

            // Get the item
            int id = 0;
            // The selected row's LACID comes from HiddenFieldSelectedID. If that value is not an
            // integer, item stays null and the action does nothing.
            if (int.TryParse(HiddenFieldSelectedID.Value, out id))
            {
                item = RadDataGrid.MasterTableView.FindItemByKeyValue("LACID", id);
            }

            if (item != null)
            {
                switch (menuValue)
                {
                    case "edit":
                        {
                            // The edit window gets the LACID in its query string. "OnClientClose"
                            // names the client function that runs when the window closes.
                            gui.OpenRadWindow("/pages/settings/Folder_AddEdit.aspx?ID=" + id.ToString(), 550, 360, "Edit Language", true, "OnClientClose", Page);
                            break;
                        }
                    case "delete":
                        {
                            // The record is reloaded by LACID so that its Value can still be
                            // quoted in the notification after Delete removes it.
                            LanguageAndCountryItem lang = GarneRel.Core.DAL.LanguageAndCountry.GetByField(LanguageAndCountryItem.Field.LACID, Comparison.Equals, id);
                            string name = lang.Value;
                            lang.Delete();

                            gui.ShowNotification("The '" + name + "' language entry has been deleted !", Core.GUI.RadAlertIconType.Information, Page);
                            // Rebind re-runs NeedDataSource so the deleted row disappears from the
                            // grid.
                            RadDataGrid.Rebind();
                            break;
                        }
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Binds explicitly with DataBind on first load. A failure is shown as a notification
        /// rather than thrown.
        /// </summary>
        private void LoadData()
        {
            try
            {
                RadDataGrid.DataSource = GarneRel.Core.DAL.LanguageAndCountry.GetAll(null);
                RadDataGrid.DataBind();
            }
            catch (Exception E)
            {
                string MSG = "Error loading settings:\n" + E.Message;
                gui.ShowNotification(MSG, Core.GUI.RadAlertIconType.Error, Page);
            }
        }
        #endregion

        #region RadGrid-Events

        #region NeedDataSource
        protected void RadDataGrid_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RadDataGrid.DataSource = GarneRel.Core.DAL.LanguageAndCountry.GetAll(null);
        }
        #endregion

        #region ItemCommand
        /// <summary>
        /// The command is cancelled before anything else, so the grid's built-in insert and edit
        /// handling never runs; only the cases below have an effect.
        /// </summary>
        protected void RadDataGrid_ItemCommand(object source, GridCommandEventArgs e)
        {
            // Default cancel
            e.Canceled = true;

            int itemID = 0;

            // Only data rows carry an LACID cell; header and command rows leave itemID at 0.
            if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                itemID = int.Parse(item["LACID"].Text);
            }
            switch (e.CommandName.ToLower())
            {
                // Opens the add dialog with no ID in the query string, in a window the same size
                // as the edit window.
                case "initinsert":
                    {
                        // This is called when Add New action is selected - open the corresponding RadWindow
                        gui.OpenRadWindow("/pages/settings/Folder_AddEdit.aspx", 550, 360, "Add Language", true, "OnClientClose", Page);
                        break;
                    }

                // "rebindgrid" refreshes the list through NeedDataSource.
                case "rebindgrid":
                    RadDataGrid.Rebind();
                    break;

            }
        }
        #endregion
        #region ItemDataBound
        /// <summary>
        /// The default entry is read once per page instance, so each row bound during a request is
        /// compared against the same default entry.
        /// </summary>
        private LanguageAndCountryItem defaultLac = GarneRel.Core.DAL.LanguageAndCountry.GetDefault();
        public void RadDataGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
            {
                GridDataItem di = (GridDataItem)e.Item;
                if (defaultLac != null)
                {
                    // Rows are matched on the Value cell text, so two entries sharing a Value
                    // would both be ticked. The first control in the Default cell is cast to
                    // CheckBox, and the cast throws if it is anything else.
                    if (di["Value"].Text == defaultLac.Value)
                    {
                        CheckBox cb = (CheckBox)di["Default"].Controls[0];
                        cb.Checked = true;
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
