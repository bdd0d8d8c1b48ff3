/*
 * Settings dialog page that lists registered DNS servers in a grid, opens an add/edit window for
 * them, unregisters them from a context menu and stores four DNS checkbox flags in
 * GarneRel.Core.Settings. The first request sets the session category and copies the flags into
 * CheckBoxListDNS, and ButtonSave_Click writes them back the same way. Menu clicks arrive as
 * postbacks whose __EVENTTARGET carries the action name, and they act on the row whose ID key
 * matches HiddenFieldSelectedRoleID. Grid data always comes from DNS.GetAll through
 * NeedDataSource, so each Rebind reloads from the data layer.
 */
using System;
using GarneRel.Core;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using Telerik.Web.UI;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

namespace GarneRel.UI.Pages.Settings
{
    public partial class DNS : BaseDialog
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Set category
                Session["Category"] = "Settings";

                LoadSettings();
            }
            else
            {
                String eventTarget = Request["__EVENTTARGET"];
                String eventArgument = Request["__EVENTARGUMENT"];

                // Menu clicks are recognised only by this target prefix. Other postbacks, such as
                // grid commands or the save button, fall through to their own handlers.
                if (!String.IsNullOrEmpty(eventTarget) && eventTarget.StartsWith("$$RadMenuDNS_"))
                {
                    // Passes the text after the first underscore as the action, so
                    // "$$RadMenuDNS_delete" becomes "delete". The flag is true only when the
                    // argument is exactly "true".
                    RadMenuDNS_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1), eventArgument == "true" ? true : false);
                    return;
                }
            }
            
        }

        private void LoadSettings()
        {
            System.Web.UI.WebControls.ListItem item = null;
            // FindByValue returns null when no checkbox has that value, so a missing checkbox is
            // skipped rather than throwing.
            item = CheckBoxListDNS.Items.FindByValue("onDelete");
            if (item != null) item.Selected = GarneRel.Core.Settings.DNS_DeleteOnComputerDelete;

            item = CheckBoxListDNS.Items.FindByValue("onInstall");
            if (item != null) item.Selected = GarneRel.Core.Settings.DNS_DeleteOnInstall;

            item = CheckBoxListDNS.Items.FindByValue("onReinstall");
            if (item != null) item.Selected = GarneRel.Core.Settings.DNS_DeleteOnReinstall;

            item = CheckBoxListDNS.Items.FindByValue("onDemand");
            if (item != null) item.Selected = GarneRel.Core.Settings.DNS_DeleteOnDemand;
        }

        protected void RadMenuDNS_Action(String menuValue, bool allowed)
        {
            int clickedRowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            GridDataItem item = null;

            int selectedRowID = 0;
            // An empty or non-numeric hidden value leaves item null, so the menu action does
            // nothing.
            if (Int32.TryParse(HiddenFieldSelectedRoleID.Value, out selectedRowID))
            {
                // Finds the grid row whose "ID" data key equals the selected value.
                item = RadGridDefault.MasterTableView.FindItemByKeyValue("ID", selectedRowID);
            }

            if (item != null)
            {
                switch (menuValue)
                {
                    case "edit":
                        // DNS_AddEdit reads this ID from its "id" query parameter. The lookup
                        // ignores case, so the dialog opens in edit mode.
                        gui.OpenRadWindow("/pages/settings/DNS_AddEdit.aspx?ID=" + item["ID"].Text, 570, 360, "Edit DNS Server", true, "OnClientClose", Page);
                        break;
                    case "delete":
                        // Looks up the record by the row's ServerName cell, not by its ID.
                        DNSItem dns = GarneRel.Core.DAL.DNS.GetItem(item["ServerName"].Text);
                        if (dns != null)
                        {
                            dns.Delete();
                            gui.ShowNotification("The DNS Server entry has been unregistered.", RadAlertIconType.Information, Page);
                            // Rebind raises NeedDataSource again, so the removed entry drops out
                            // of the grid.
                            RadGridDefault.Rebind();
                        }
                        else
                        {
                            gui.ShowNotification("The DNS Server entry cannot be unregistered.  Unable to retrieve item from database.", RadAlertIconType.Warning, Page);
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RadGridDefault.DataSource = GarneRel.Core.DAL.DNS.GetAll();
        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            // Cancelling stops the grid's built-in command handling, so these commands only do
            // what the switch below does.
            e.Canceled = true;
            int itemID = 0;

            if (e.Item is GridDataItem)
            {
                GridDataItem dataItem = e.Item as GridDataItem;
                // Only data items carry an ID cell. Header and command items leave itemID at 0.
                itemID = int.Parse(dataItem["ID"].Text);
            }

            // The command name is lower-cased, so "InitInsert" and "RebindGrid" match.
            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    gui.OpenRadWindow("/pages/settings/DNS_AddEdit.aspx", 570, 360, "Register New DNS Server", true, "OnClientClose", Page);
                    break;
                case "rebindgrid":
                    RadGridDefault.Rebind();
                    break;
            }
        }

        protected void ButtonSave_Click(object sender, EventArgs e)
        {
            System.Web.UI.WebControls.ListItem item = null;
            item = CheckBoxListDNS.Items.FindByValue("onDelete");
            // Each flag is written only when its checkbox exists, the reverse of LoadSettings.
            if (item != null) GarneRel.Core.Settings.DNS_DeleteOnComputerDelete = item.Selected;

            item = CheckBoxListDNS.Items.FindByValue("onInstall");
            if (item != null) GarneRel.Core.Settings.DNS_DeleteOnInstall = item.Selected;

            item = CheckBoxListDNS.Items.FindByValue("onReinstall");
            if (item != null) GarneRel.Core.Settings.DNS_DeleteOnReinstall = item.Selected;

            item = CheckBoxListDNS.Items.FindByValue("onDemand");
            if (item != null) GarneRel.Core.Settings.DNS_DeleteOnDemand = item.Selected;

            gui.ShowNotification("Settings saved", RadAlertIconType.OK, Page);
        }
    }
}
