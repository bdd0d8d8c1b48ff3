/*
 * Lists the remote tools in a grid and carries out the actions chosen from a row's context menu. A
 * menu postback arrives with an event target starting with "$$RadMenuExt_". Page_Load turns that
 * target into a menu value and hands it to RadMenuExt_Action. That method finds the selected row
 * through the ID held in HiddenFieldSelectedID, then opens the permissions dialog, deletes the
 * tool or opens the edit dialog. The grid's own commands either rebind it or open the same
 * add/edit dialog empty.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Microsoft.ConfigurationManagement.ManagementProvider;

using Telerik.Web.UI;

using GarneRel.Core;
using GarneRel.Core.Auxiliary;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
    public partial class RemoteTools : Core.UI.BaseDialog
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
               
            }
            else
            {
                string eventTarget = this.Request["__EVENTTARGET"];
                string eventArgument = this.Request["__EVENTARGUMENT"];

                // check for context menu postback
                if (!string.IsNullOrEmpty(eventTarget) && eventTarget.StartsWith("$$RadMenuExt_"))
                {
                    // Only the first underscore splits the target, so "$$RadMenuExt_delete" gives
                    // "delete", and any later underscores stay in the menu value; the flag is true
                    // only for the exact argument "true".
                    this.RadMenuExt_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1), eventArgument == "true");
                }
            }
        }

        protected void RadGridRemoteTools_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RadGridRemoteTools.DataSource = Core.DAL.RemoteTool.GetAll();
        }

        protected void RadMenuExt_Action(string menuValue, bool allowed)
        {
            int rowIndex = System.Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            GridDataItem item = null;

            int itemId = 0;

            // If the hidden field is empty or not an integer, or no row bound in the grid has that
            // "Id" key, item stays null and the menu action is dropped without any message.
            if (int.TryParse(HiddenFieldSelectedID.Value, out itemId)) { 
                item = RadGridRemoteTools.MasterTableView.FindItemByKeyValue("Id", itemId);
            }

            if (item != null)
            {
                // Only the permissions case uses this class ID.
                int systemClassId = Library.GetSystemClassID("remotetools");

                switch (menuValue)
                {
                    case "permissions":

                        // This is required for access to the GUI and must only be enabled for this one dialog
                        base.VisibleDuringInit = true;

                        // For tool 7 this builds "/Dialogs/Permissions.aspx?type=I&id=<class
                        // id>&key=7".
                        string permissionsUrl = String.Format("/Dialogs/Permissions.aspx?type={0}&id={1}&key={2}", "I", systemClassId.ToString(), itemId.ToString());
                        gui.OpenRadWindow(permissionsUrl, 500, 400, "Permissions", true, this.Page);
                        break;

                    case "delete":
                        Core.DAL.RemoteToolItem remoteTool = Core.DAL.RemoteTool.GetItem(itemId);
                        // A tool already gone from storage ends the action here, with no
                        // notification and no rebind.
                        if (remoteTool == null)
                            return;

                        remoteTool.Delete();
                        gui.ShowNotification("External Tool has been deleted!", GUI.RadAlertIconType.Information, this.Page);
                        // Rebind raises NeedDataSource, which reloads GetAll so the deleted row
                        // disappears.
                        RadGridRemoteTools.Rebind();
                        break;

                    case "edit":
                        // For tool 7 this gives the resolved ".../RemoteTools_AddEdit.aspx?ID=7";
                        // that page reads "id", which matches because query-string keys are
                        // case-insensitive.
                        string url = String.Format("{0}{1}", ResolveUrl("~/Pages/Settings/RemoteTools_AddEdit.aspx?ID=") , itemId);
                        gui.OpenRadWindow(url, 620, 400, "Edit External Tool", true, "OnClientClose", this.Page);
                        break;

                }

            }
        }

        protected void RadGridRemoteTools_ItemCommand(object source, GridCommandEventArgs e)
        {
            int remoteToolId = 0;
            
            // Commands raised outside data rows, such as initinsert from the command item, have
            // RowIndex -1, so remoteToolId stays 0.
            if (e.Item.RowIndex > -1)
            {
                GridDataItem item = e.Item as GridDataItem;

                int.TryParse(item["ID"].Text, out remoteToolId);

            }

            // Lower-casing lets "RebindGrid" and "InitInsert" match whatever casing the markup
            // uses.
            switch (e.CommandName.ToLower())
            {
                case "rebindgrid":
                    e.Canceled = true;
                    RadGridRemoteTools.Rebind();
                    break;

                case "initinsert":
                    // Cancelling stops RadGrid's built-in insert form, so the pop-up dialog is
                    // used instead.
                    e.Canceled = true;
                    gui.OpenRadWindow(ResolveUrl("~/Pages/Settings/RemoteTools_AddEdit.aspx"), 620, 400, "New External Tool", true, "OnClientClose", this.Page);
                    break;
            }
        }
    }
}
