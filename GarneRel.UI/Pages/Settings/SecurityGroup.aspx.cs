/*
 * Lists security groups in a grid and handles its context menu and insert command. The grid binds
 * through NeedDataSource, ordered by name. A postback whose __EVENTTARGET starts with
 * '$$RadMenuSG_' is a menu action: the text after the first underscore names the action, and the
 * group id comes from a hidden field. 'edit' and the insert command open SecurityGroup_AddEdit in
 * a window with OnClientClose as its close handler; 'delete' removes the group and rebinds.
 */
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
    public class SecurityGroup : BaseDialog
    {
        protected HiddenField HiddenFieldSelectedRowIndex;
        protected HiddenField HiddenFieldSelectedID;
        protected RadGrid RadGridDefault;
        protected RadContextMenu RadMenuSG;

        protected void Page_Load(object sender, EventArgs e)
        {
            string eventArg = Request["__EVENTARGUMENT"];

            // The event argument 'refresh' is treated like a first load and rebinds the grid.
            if (!Page.IsPostBack || eventArg == "refresh")
            {
                RadGridDefault.Rebind();
                Session["Category"] = "Settings";
            }
            else
            {
                string eventTarget = Request["__EVENTTARGET"];

                // For '$$RadMenuSG_delete' the text after the first '_' is 'delete'. The second
                // argument is true only when the event argument is exactly 'true'.
                if (!string.IsNullOrEmpty(eventTarget) && eventTarget.StartsWith("$$RadMenuSG_"))
                    RadMenuSG_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1), eventArg == "true");
            }
        }

        protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RadGridDefault.DataSource = GarneRel.Core.DAL.SecurityGroup.GetAll(SecurityGroupItem.Field.Name);
        }

        protected void RadMenuSG_Action(string menuValue, bool allowed)
        {
            // Get row index from the Request.Form collection
            int rowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);

            GridDataItem item = null;
            int groupId = 0;

            // The group is acted on only when the hidden field holds an integer that matches a row
            // key in the grid; otherwise the menu value is ignored.
            if (int.TryParse(HiddenFieldSelectedID.Value, out groupId))
            {
                item = RadGridDefault.MasterTableView.FindItemByKeyValue("ID", groupId);
            }

            if (item != null)
            {
                // Menu values other than 'edit' and 'delete' fall through without any action.
                switch (menuValue)
                {
                    case "edit":
                        gui.OpenRadWindow("/pages/Settings/SecurityGroup_AddEdit.aspx?ID=" + groupId.ToString(), 500, 400, "Edit Security Group", true, "OnClientClose", Page);
                        break;

                    case "delete":
                        GarneRel.Core.DAL.SecurityGroup.GetItem(groupId).Delete();
                        gui.ShowNotification("The Security Group has been deleted!", GUI.RadAlertIconType.OK, Page);
                        RadGridDefault.Rebind();
                        break;
                }
            }
        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            string cmdName = e.CommandName.ToLower();

            // Only initinsert, compared in lower case, is handled; it is cancelled so the grid's
            // own insert form does not open, and the add dialog opens instead.
            if (cmdName != "initinsert")
                return;

            e.Canceled = true;
            gui.OpenRadWindow("/pages/Settings/SecurityGroup_AddEdit.aspx", 500, 400, "Add Security Group", true, "OnClientClose", Page);
        }
    }
}
