/*
 * Lists software sources in a grid and handles a context menu on its rows. The grid loads all
 * repository items on demand, ticks the default-create check box on the row whose name matches the
 * default-create item, and opens an add dialog on its insert command. Menu choices arrive as a
 * postback whose event target starts with $$RadMenuPS_. Page_Load strips that prefix and passes
 * the rest to RadMenuPS_Action, which finds the selected row through the ID in a hidden field and
 * then opens a permissions or edit dialog or deletes the item.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using GarneRel.Core;
using GarneRel.Core.DAL;

using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
    public class PackageShares : GarneRel.Core.UI.BaseDialog
    {
        protected RadCodeBlock RadCodeBlock1;
        protected System.Web.UI.WebControls.HiddenField HiddenFieldSelectedRowIndex;
        protected System.Web.UI.WebControls.HiddenField HiddenFieldSelectedID;
        protected RadGrid RadDataGrid;
        protected RadContextMenu RadMenuPS;

        /// <summary>
        /// Fetched when the page object is created, so each request reads the default once;
        /// RadDataGrid_ItemDataBound compares row names against it.
        /// </summary>
        private RepositoryItem defaultCreate = Core.DAL.Repository.GetDefaultCreate();
        private RepositoryItem defaultImport = Core.DAL.Repository.GetDefaultImport();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Page.IsPostBack == false)
            {
                Session["Category"] = "Settings";
            } else
            {
                // Raw postback target and argument from the form, used to recognise context menu
                // postbacks.
                string eventTarget = Request["__EVENTTARGET"];
                string eventArgument = Request["__EVENTARGUMENT"];
                if ((!string.IsNullOrEmpty(eventTarget)) && (eventTarget.StartsWith("$$RadMenuPS_")))
                {
                    // Takes the text after the first underscore, so "$$RadMenuPS_edit" gives
                    // "edit"; only the exact argument "true" sets allowed.
                    RadMenuPS_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1), ((eventArgument == "true") ? true : false));
                }
            }
        }

        /// <summary>
        /// Acts on the grid row whose ID key matches HiddenFieldSelectedID. If that value is not a
        /// number or no row has that ID, dataItem stays null and nothing happens, and a menu value
        /// not in the switch is ignored too.
        /// </summary>
        protected void RadMenuPS_Action(string menuValue, bool allowed)
        {
            int ClickedRowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            Telerik.Web.UI.GridDataItem dataItem = null;
            int id = 0;
            if (Int32.TryParse(HiddenFieldSelectedID.Value, out id))
            {
                dataItem = RadDataGrid.MasterTableView.FindItemByKeyValue("ID", id);
            }

            bool mdtEnabled = Core.Settings.MDT_Enabled;
            int windowLength = mdtEnabled ? 560 : 360;

            int MEMSystemClassID_SoftwareSources = Core.Library.GetSystemClassID("softwaresources");

            if ((dataItem != null))
            {

                switch (menuValue)
                {
                    case "permissions":
                        // The permissions dialog receives type I, the system class ID looked up
                        // for softwaresources, and the item ID as the key.
                        string url = string.Format("/Dialogs/Permissions.aspx?type={0}&id={1}&key={2}", "I", MEMSystemClassID_SoftwareSources.ToString(), id.ToString()); 
                        gui.OpenRadWindow(url, 500, 400, "Permissions", true, Page);
                        break;

                    case "edit":
                        // Opens the add/edit page with the selected ID and passes OnClientClose
                        // along with it.
                        gui.OpenRadWindow("/pages/settings/PackageShares_AddEdit.aspx?ID=" + id.ToString(), 500, 400, "Edit Software Source", true, "OnClientClose", Page);
                        break;

                    case "delete":
                        // Looks the item up again by ID and deletes it, then rebinds the grid so
                        // the row disappears.
                        var repositoryItem = Core.DAL.Repository.GetByField(RepositoryItem.Field.ID, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, id);
                        repositoryItem.Delete();
                        
                        gui.ShowNotification("Software Source has been deleted !", GarneRel.Core.GUI.RadAlertIconType.OK, Page);
                        RadDataGrid.Rebind();
                        break;
                }


            }
        }

        /// <summary>
        /// Supplies every repository item (GetAll with null) whenever the grid asks for data,
        /// including after Rebind.
        /// </summary>
        protected void RadDataGrid_NeedDataSource(object source, Telerik.Web.UI.GridNeedDataSourceEventArgs e)
        {
            RadDataGrid.DataSource = Core.DAL.Repository.GetAll(null) ;
        }

        #region Telerik RadGrid events

        /// <summary>
        /// Methods and sets for DataGrid
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        protected void RadDataGrid_ItemCommand(object source, Telerik.Web.UI.GridCommandEventArgs e)
        {
            // Cancels the grid's built-in handling of every command, so a command does only what
            // the switch below does.
            e.Canceled = true;
            int ID = 0;

            if ((e.Item.ItemType == Telerik.Web.UI.GridItemType.AlternatingItem) || (e.Item.ItemType == Telerik.Web.UI.GridItemType.Item))
            {
                Telerik.Web.UI.GridDataItem gDataItem = e.Item as Telerik.Web.UI.GridDataItem;
                // For data rows the ID is parsed from the ID cell text; int.Parse throws if that
                // text is not a number.
                ID = int.Parse(gDataItem["ID"].Text);
            }

            // Lower-casing makes the match case-insensitive, so InitInsert and initinsert both
            // open the add dialog.
            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    gui.OpenRadWindow("/pages/settings/PackageShares_AddEdit.aspx", 500, 400, "Add Software Source", true, "OnClientClose", Page);
                    break;

                case "rebindgrid":
                    RadDataGrid.Rebind();
                    break;
            }
        }

        /// <summary>
        /// For data rows whose Name cell text equals defaultCreate.Name, casts the first control in
        /// the DefaultCreatePackageShare_CB cell to CheckBox and checks it. When no default-create
        /// item exists, no row is checked.
        /// </summary>
        public void RadDataGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if ((e.Item.ItemType == Telerik.Web.UI.GridItemType.AlternatingItem) || (e.Item.ItemType == Telerik.Web.UI.GridItemType.Item))
            {
                GridDataItem item = (GridDataItem)e.Item;
                if (defaultCreate != null)
                {
                    if (item["Name"].Text == defaultCreate.Name)
                    {
                        System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox)item["DefaultCreatePackageShare_CB"].Controls[0];
                        chk.Checked = true;
                    }
                }
            }
        }
        #endregion

    }
}
