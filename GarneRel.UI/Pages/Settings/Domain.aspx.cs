/*
 * Drives a settings dialog that lists domain entries in a Telerik RadGrid and lets the user
 * register, edit or delete them. The grid fills itself from DAL.Domain.GetAll whenever it asks for
 * data, so every Rebind reloads from the data layer. Grid commands either open the add/edit window
 * or clear two domain caches and rebind. Context-menu choices come back as a plain postback whose
 * __EVENTTARGET starts with "$$RadMenuDomain_". Page_Load routes these to RadMenuDomain_Action,
 * which finds the row through the ID kept in HiddenFieldSelectedRoleID and then edits or deletes
 * it.
 */
using System;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

using GarneRel.Core.DAL;
using DAL = GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
    public partial class Domain : Core.UI.BaseDialog
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // The menu category is set only on the first request; postbacks keep whatever the
                // session already holds.
                Session["Category"] = "Settings";
            }
            else
            {
                // Manual handling of callbacks since 2010 MP1
                // ** Normal radGrid callbacks are unaffected !
                // when a context_menu is found on the page, the 
                // request eventtarget is set to the menu.
                string eventTarget = Request["__EVENTTARGET"];
                string eventArgument = Request["__EVENTARGUMENT"];
                if (!String.IsNullOrEmpty(eventTarget) && eventTarget.StartsWith("$$RadMenuDomain_"))
                {
                    // The menu value is the text after the first underscore, so
                    // "$$RadMenuDomain_delete" becomes "delete". Only the exact argument "true"
                    // gives true; any other argument, including a missing one, gives false.
                    RadMenuDomain_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1), (eventArgument == "true" ? true : false));
                }
            }
        }

        protected void RadMenuDomain_Action(string menuValue, bool allowed)
        {
            int index = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            GridDataItem selectedRow = null;

            int roleId = 0;
            // The row is found by its ID key from the hidden field, not by the clicked index. If
            // the field does not parse, or no row has that key, selectedRow stays null and nothing
            // happens.
            if (int.TryParse(HiddenFieldSelectedRoleID.Value, out roleId))
            {
                selectedRow = RadGridDefault.MasterTableView.FindItemByKeyValue("ID", roleId);
            }

            if (selectedRow != null)
            {
                switch (menuValue)
                {
                    case "edit":
                        gui.OpenRadWindow("/pages/settings/Domain_AddEdit.aspx?ID=" + selectedRow["ID"].Text, 570, 360, "Edit Domain", true, "OnClientClose", this.Page);
                        break;
                    case "delete":
                        // Deleting and then rebinding makes NeedDataSource reload the list, so the
                        // removed entry disappears from the grid.
                        DAL.Domain.GetItem(int.Parse(selectedRow["ID"].Text)).Delete();
                        gui.ShowNotification("The domain entry has been deleted !", Core.GUI.RadAlertIconType.Information, Page);
                        RadGridDefault.Rebind();
                        break;
                }
            }
        }

        protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RadGridDefault.DataSource = DAL.Domain.GetAll();            
        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            // Every command is cancelled, so the grid's built-in insert and edit forms never open
            // and only the cases below act.
            e.Canceled = true;
            int itemId = 0;
            if (e.Item is GridDataItem)
            {
                GridDataItem dataItem = e.Item as GridDataItem;
                // int.Parse throws if the ID cell does not hold a number.
                itemId = int.Parse(dataItem["ID"].Text);
            }

            switch (e.CommandName.ToLower())
            {
                case "rebindgrid":
                    // Both cached domain lists under "SYSTEM" are dropped before the rebind, so
                    // the grid and later readers get fresh data.
                    Core.Caching.Remove(Core.Caching.OBJECT_TYPE.CMPDomains, "SYSTEM"); // reset object cache
                    Core.Caching.RemoveCustom("Domains", "SYSTEM"); // reset domains cache
                    RadGridDefault.Rebind();
                    break;

                case "initinsert":
                    gui.OpenRadWindow("/pages/settings/Domain_AddEdit.aspx", 570, 360, "Register New Domain", true, "OnClientClose", this.Page);
                    break;
            }
        }
    }
}
