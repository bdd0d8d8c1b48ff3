/*
 * Shows the platform list stored in Core.Settings.Platforms as a grid and ticks the Default
 * checkbox on the row whose value equals Core.Settings.DefaultPlatform. Add and edit open
 * Platforms_AddEdit in a pop-up window; for edit, the page passes the row's position in the
 * settings table rather than a stored key. Delete removes that row from the table and writes the
 * table back to settings.
 */
using System;
using System.Data;
using Telerik.Web.UI;
using GarneRel.Core.UI;
using GarneRel.Core;
using System.Web.UI.WebControls;

namespace GarneRel.UI.Pages.Settings
{
    public partial class Platforms : BaseDialog
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                LoadData();
                Session["Category"] = "Settings";
            }
        }

        private void LoadData()
        {
            try
            {
                // The first load binds directly; later rebinds go through NeedDataSource.
                RadDataGrid.DataSource = Core.Settings.Platforms;
                RadDataGrid.DataBind();
            }
            catch (Exception ex)
            {
                string errorMessage = "Error loading settings:\n" + ex.Message;
                gui.ShowNotification(errorMessage, GUI.RadAlertIconType.Error, Page);
            }
        }

        protected void RadDataGrid_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RadDataGrid.DataSource = Core.Settings.Platforms;
        }

        protected void RadDataGrid_ItemCommand(object source, GridCommandEventArgs e)
        {
            // Every command is cancelled, so the grid never enters its built-in insert or edit
            // mode, and delete is done by hand below.
            e.Canceled = true;
            int index = 0;
            GridDataItem gridItem = null;
            // Items with RowIndex -1 skip the lookup, which leaves index at 0.
            if (e.Item.RowIndex > -1)
            {
                gridItem = e.Item as GridDataItem;

                DataTable platforms = Core.Settings.Platforms;
                // Finds the settings row whose first column equals the grid's Value cell. If
                // several rows match, the last one wins; if none match, index stays 0. For
                // example, Value "x64" found in rows 0 and 2 gives index 2.
                for (int i = 0; i < platforms.Rows.Count; i++)
                {
                    if (platforms.Rows[i][0].ToString().Equals(gridItem["Value"].Text))
                        index = i;
                }
            }

            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    gui.OpenRadWindow("/pages/settings/Platforms_AddEdit.aspx", 550, 330, "Add platform", true, "OnClientClose", this.Page);
                    break;
                case "edit":
                    gui.OpenRadWindow("/pages/settings/Platforms_AddEdit.aspx?ID=" + index.ToString(), 550, 330, "Edit platform", true, "OnClientClose", this.Page);
                    break;
                case "delete":
                    DataTable platformsDelete = Core.Settings.Platforms;
                    platformsDelete.Rows[index].Delete();
                    // AcceptChanges removes the deleted row from the table before the table is
                    // written back to settings.
                    platformsDelete.AcceptChanges();
                    Core.Settings.Platforms = platformsDelete;
                    RadDataGrid.Rebind();
                    break;
            }
        }

        public void RadDataGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item.ItemType == GridItemType.AlternatingItem || e.Item.ItemType == GridItemType.Item)
            {
                GridDataItem item = (GridDataItem)e.Item;
                if (item["Value"].Text == Core.Settings.DefaultPlatform)
                {
                    // The cast expects the first control in the Default cell to be a CheckBox and
                    // throws InvalidCastException otherwise.
                    CheckBox checkBox = (CheckBox)item["Default"].Controls[0];
                    checkBox.Checked = true;
                }
            }
        }
    }
}
