/*
 * Lists system classes in a RadGrid and routes the grid's commands to add, edit, permission and
 * delete actions. NeedDataSource leaves out classes whose ClassPermissions is not above zero.
 * LoadData rebinds the grid, which pulls data through NeedDataSource, and then walks the bound
 * rows: it disables Delete for IDs containing "-" and shows Edit only to system admins.
 * ItemDataBound applies the same Delete rule while each row binds. Page_Load calls LoadData on the
 * first load and for the "refresh" and "RebindGrid" arguments, and a delete calls it again.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

using GarneRel.Core.DAL;
using DAL = GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
    public partial class SystemClass : Core.UI.BaseDialog
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string eventArg = Request["__EVENTARGUMENT"];

            // Reloads on first load and on the client "refresh" or "RebindGrid" arguments. On a
            // postback without an event argument, eventArg is null and no reload happens.
            if (!Page.IsPostBack || eventArg == "refresh" || (eventArg != null && eventArg.Contains("RebindGrid")))
            {
                LoadData();
                // The category is set together with the reload, so a plain postback leaves the
                // session value as it is.
                Session["Category"] = "Settings";
            }
        }

        protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            // Dont show system class records with no class permission, since it cant be used by objects.
            List<SystemClassItem> items = new List<SystemClassItem>();
            foreach(SystemClassItem item in DAL.SystemClass.GetAll(SystemClassItem.Field.Name))
            {
                // Because the test is "> 0", classes with zero or negative ClassPermissions are
                // both left out.
                if (item.ClassPermissions > 0)
                    items.Add(item);
            }

            RadGridDefault.DataSource = items;
        }

        private void LoadData()
        {
            RadGridDefault.Rebind();

            // Allow delete of all user-created SystemClass.
            foreach (GridDataItem item in RadGridDefault.Items)
            {
                // An ID whose text contains "-", such as "-2", keeps Delete disabled; every other
                // row stays deletable.
                if (item["ID"].Text.Contains("-"))
                {
                    item["Delete"].Enabled = false;
                }
                // Edit stays visible only when the base dialog reports IsSystemAdmin.
                item["Edit"].Visible = IsSystemAdmin;
            }
        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            int systemClassId = 0;
            // Header and command rows have RowIndex -1, so commands such as initinsert keep
            // systemClassId at 0. TryParse also leaves 0 when the cell is not numeric.
            if (e.Item.RowIndex > -1)
            {
                GridDataItem dataItem = e.Item as GridDataItem;
                int.TryParse(dataItem["ID"].Text, out systemClassId);
            }

            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    // Cancelling stops the grid from opening its own insert form; the add/edit
                    // window replaces it.
                    e.Canceled = true;
                    gui.OpenRadWindow("/Pages/Settings/SystemClass_AddEdit.aspx", 500, 420, "", true, "OnClientClose", Page);
                    break;

                case "permissions":
                    e.Canceled = true;
                    this.VisibleDuringInit = true;
                    // Type=C tells the permissions dialog that the ID is a class ID; the
                    // SystemPage list sends Type=P for pages.
                    gui.OpenRadWindow("/Dialogs/Permissions.aspx?Type=C&ID=" + systemClassId, 600, 550, "", true, Page);
                    break;

                case "edit":
                    e.Canceled = true;
                    this.VisibleDuringInit = true;
                    gui.OpenRadWindow("/Pages/Settings/SystemClass_AddEdit.aspx?ID=" + systemClassId, 500, 420, "", true, "OnClientClose", Page);
                    break;

                case "delete":
                    // Delete is not cancelled; LoadData then rebinds the grid and applies the
                    // Delete and Edit rules to the rows again.
                    DAL.SystemClass.GetItem(systemClassId).Delete();
                    gui.ShowNotification("The System Class has been deleted!", Core.GUI.RadAlertIconType.Information, Page);
                    LoadData();
                    break;
            }
        }

        /// <summary>
        /// Repeats the "-" rule for every bind, including rebinds that do not go through LoadData.
        /// </summary>
        protected void RadGridDefault_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                if (item["ID"].Text.Contains("-"))
                {
                    item["Delete"].Enabled = false;
                }
            }
        }
    }
}
