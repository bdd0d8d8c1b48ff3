/*
 * Lists organizational units in a grid and routes grid commands and context-menu actions to
 * dialogs or a delete. On the first request, the add button is shown only to system admins or
 * users with create permission, the OU cache is cleared, and an AD browser window is registered
 * with the master page's window manager. On postbacks whose event target starts with
 * "$$RadMenuOU_", the text after the first underscore is dispatched as the menu value; for
 * example, "$$RadMenuOU_edit" becomes "edit". Grid rows come from NeedDataSource, and the grid's
 * insert command opens the add/edit dialog instead of an inline form.
 */
using System;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.Security;
using GarneRel.Core.UI;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
    public class OU : BaseDialog
    {
        protected RadCodeBlock CodeBlock;
        protected HiddenField HiddenFieldSelectedRowIndex;
        protected HiddenField HiddenFieldSelectedID;
        protected RadGrid RadGridDefault;
        protected RadContextMenu RadMenuOU;
        protected Label LabelID;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                RadGridDefault.MasterTableView.CommandItemSettings.ShowAddNewRecordButton = (IsSystemAdmin || HasClassPermission(PermissionType.create));                
                // Clearing the OU cache on the first request makes the grid load current data.
                Caching.RemoveAll(Caching.OBJECT_TYPE.OrganizationalUnit);
              
                Session["Category"] = "Settings";
                SetRadwindowAdbrowser();
            }
            else
            {
                string eventTarget = Request["__EVENTTARGET"];
                string eventArgument = Request["__EVENTARGUMENT"];
                if (!string.IsNullOrEmpty(eventTarget) && eventTarget.StartsWith("$$RadMenuOU_"))
                {
                    // The argument "true" maps to true, and anything else, including a missing
                    // argument, maps to false.
                    RadMenuOU_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1), eventArgument == "true" ? true : false);
                }
            }
        }

        public void RadGridDefault_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            RadGridDefault.DataSource = OrganizationalUnits.GetAll();
        }

        /// <summary>
        /// The row is found by the ID in HiddenFieldSelectedID. If that value is not a number, or
        /// no row in the grid has that key, no action runs.
        /// </summary>
        protected void RadMenuOU_Action(string menuValue, bool allowed)
        {
            int gridIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            GridDataItem gridItem = null;

            int id = 0;
            if (int.TryParse(HiddenFieldSelectedID.Value, out id))
            {
                gridItem = RadGridDefault.MasterTableView.FindItemByKeyValue("ID", id);
            }

            // The class id is passed as the permissions dialog's id, with the OU's own id passed
            // as key.
            int classID = Library.GetSystemClassID("settings/ou");
            if (gridItem != null)
            {
                switch (menuValue)
                {
                    case "edit":
                        gui.OpenRadWindow("/pages/settings/OU_AddEdit.aspx?ID=" + id, 560, 460, "Edit Organizational Unit", true, "OnClientClose", this.Page);
                        break;
                    case "permissions":                        
                        string url = string.Format("/Dialogs/Permissions.aspx?type={0}&id={1}&key={2}", "I", classID.ToString(), id.ToString());
                        gui.OpenRadWindow(url, 600, 410, "Permissions", true, this.Page);
                        break;
                    case "delete":
                        OrganizationalUnit item = OrganizationalUnits.GetItem(id);
                        if (item == null) return;
                        // Deletion needs a system admin, class delete permission, or a 1 at index
                        // 3 of the user's OU entry for this id. Otherwise the method returns
                        // without a message.
                        if (!(IsSystemAdmin || HasClassPermission(PermissionType.delete)
                            || (GlobalSettings.UserOU().ContainsKey(id) && GlobalSettings.UserOU()[id][3] == 1))) return;
                        item.Delete();

                        gui.ShowNotification("The Organizational Unit has been deleted.", GUI.RadAlertIconType.OK, this.Page);
                        // Rebinding reloads the grid through NeedDataSource so the deleted row
                        // disappears.
                        RadGridDefault.Rebind();
                        break;
                }
            }
        }

        protected void DataGrid_Command(object sender, GridCommandEventArgs e)
        {
            int id = 0;
            GridDataItem item = e.Item as GridDataItem;
            // The row's ID cell is read when the command comes from a data row, and id stays 0
            // otherwise.
            if (item != null) int.TryParse(item["ID"].Text, out id);

            switch (e.CommandName.ToLower())
            {
                case "initinsert":                    
                    // Cancelling stops the grid's built-in insert form; the add dialog opens in
                    // its place.
                    e.Canceled = true;
                    gui.OpenRadWindow("/pages/settings/OU_AddEdit.aspx", 560, 460, "Add Organizational Unit", true, "OnClientClose", this.Page);
                    break;
            }
        }

        private void SetRadwindowAdbrowser()
        {
            //set up the adbrowser windows
            string id = "RadwindowAdbrowser";

            //define a radwindow manager object that contains reference's to the master pages manage
            RadWindowManager winMan = (RadWindowManager)Page.Master.FindControl("RadWindowManager_Global");
            // The window is added only when the master page has a control named
            // RadWindowManager_Global. It starts hidden and modal, 450 by 660, with close, move
            // and reload behaviours.
            if (winMan != null)
            {
                RadWindow win = new RadWindow();
                win.ID = id;
                int w = 450;
                int h = 660;

                win.Width = new Unit(w);
                win.Height = new Unit(h);
                win.Title = "AD browser";
                win.Modal = true;
                win.Behaviors = WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Reload;
                win.EnableShadow = true;
                win.EnableTheming = true;
                win.ShowContentDuringLoad = false;
                win.VisibleOnPageLoad = false;
                win.VisibleStatusbar = false;

                winMan.Windows.Add(win);
            }
        }
    }
}
