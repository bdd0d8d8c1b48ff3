/*
 * Code-behind for a dialog page that lists distribution scopes in a Telerik grid and carries out
 * actions chosen from its context menu. On first load the grid is rebound, which raises
 * RadGridDefault_NeedDataSource to fetch the rows. On postbacks, Page_Load looks for a
 * "$$RadMenuDS_" event target and passes the text after its first underscore to RadMenuDS_Action,
 * along with an allowed flag taken from the event argument. That action finds the row whose ID is
 * in HiddenFieldSelectedID, then opens the permissions or edit window or deletes the scope.
 * Toolbar buttons and the grid's insert command open the add pages, and ItemDataBound turns
 * resource type codes into readable labels.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core.UI;
using Telerik.Web.UI;
using GarneRel.Core.DAL;
using GarneRel.Core;

namespace GarneRel.UI.Pages.Settings
{
    public partial class DistributionScope : BaseDialog
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack) {
                RadGridDefault.Rebind();
                Session["Category"] = "Settings";
            } else {
                
                string eventTarget = Request["__EVENTTARGET"];
                string eventArgument = Request["__EVENTARGUMENT"];
                // Trace: target "$$RadMenuDS_delete" gives IndexOf("_") = 11, so Substring(12) is
                // "delete". Only the first underscore splits, so a menu value that contains
                // underscores stays whole.
                if ((!(string.IsNullOrEmpty(eventTarget))) && eventTarget.StartsWith("$$RadMenuDS_")) {
                    // The comparison is exact and case-sensitive, so only the string "true" sets
                    // allowed, while "True", an empty argument or a missing one all give false.
                    this.RadMenuDS_Action(eventTarget.Substring(eventTarget.IndexOf("_") + 1), (eventArgument == "true" ? true : false));
                }
            }
        }

        protected void RadMenuDS_Action(string menuValue, bool allowed)
        {
            
            int intRowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            Telerik.Web.UI.GridDataItem dataItem = null;

            int id = 0;
            // If the hidden field is not an integer, or no row in the grid's current items has
            // that ID, dataItem stays null and the whole action is skipped.
            if (int.TryParse(HiddenFieldSelectedID.Value, out id)) {
                dataItem = this.RadGridDefault.MasterTableView.FindItemByKeyValue("ID", id);
            }

            // The distribution class ID is used in two ways: it is the id parameter of the
            // permissions URL and the class in the delete permission checks.
            int siteGroupSystemClassId = Library.GetSystemClassID("distribution");

            if (dataItem != null) {
                string permissionsUrl = null;
                
                switch (menuValue)
                {
                    case "permissions":
                        // The scope's own ID goes in as key, and the class ID goes in as id.
                        permissionsUrl = string.Format("/Dialogs/Permissions.aspx?type={0}&id={1}&key={2}", "I", siteGroupSystemClassId.ToString(), id.ToString());
                        this.gui.OpenRadWindow(permissionsUrl, 500, 400, "Permissions", true, Page);
                    break;
                    
                    case "edit":
                        string editPage = string.Empty;
                        // Code "4" opens the user scope editor, while "5" and any other code open
                        // the computer scope editor. ItemDataBound labels the same codes "Users"
                        // and "Computers".
                        switch (dataItem["ResourceType"].Text)
                        {
                            case "5":
                                editPage = "/pages/Settings/DistributionScope_AddEdit.aspx";
                                break;
                            case "4":
                                editPage = "/pages/Settings/DistributionScopeUser_AddEdit.aspx";
                                break;
                            default:
                                editPage = "/pages/Settings/DistributionScope_AddEdit.aspx";
                                break;
                        }
                        this.gui.OpenRadWindow(editPage + "?ID=" + dataItem["ID"].Text + "&action=edit", 1090, 600, "Edit Deployment Scope", true, WindowBehaviors.Resize | WindowBehaviors.Move | WindowBehaviors.Close, false, "OnClientClose", Page);
                        
                        break;
                        
                    case "delete":
                        // Deletion happens right away, with no confirmation on the server side, for a
                        // user with the delete right on the distribution class or on this scope.
                        // The grid is rebound afterwards so the removed row disappears.
                        if (!allowed || !(IsSystemAdmin || HasClassPermission(siteGroupSystemClassId, GarneRel.Core.Security.PermissionType.delete)
                            || HasInstancePermission(siteGroupSystemClassId, id.ToString(), GarneRel.Core.Security.PermissionType.delete)))
                            break;
                        // The scope is loaded by ID and then deleted through the returned item.
                        GarneRel.Core.DAL.DistributionScope.GetItem(id).Delete();
                        this.gui.ShowNotification("The Deployment Scope has been deleted!", GUI.RadAlertIconType.OK, Page);
                        // Rebind raises NeedDataSource again, so the grid is reloaded from the
                        // data layer.
                        this.RadGridDefault.Rebind();
                        break;
                    
                }
            }
        }

        
        protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            // Runs whenever the grid needs data, including after each Rebind call in this class.
            // Every scope is loaded, with the Type field passed to GetAll.
            RadGridDefault.DataSource = GarneRel.Core.DAL.DistributionScope.GetAll(DistributionScopeItem.Field.Type);
        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem dataItem = e.Item as GridDataItem;
            string command = e.CommandName.ToLower();

            switch (command)
            {
                case "initinsert":
                    // Cancelling stops the grid's own insert form from opening. The add page opens
                    // in a window instead.
                    e.Canceled = true;
                    this.gui.OpenRadWindow("/pages/Settings/DistributionScope_AddEdit.aspx?action=add", 1090, 600, "Add Deployment Scope", true, WindowBehaviors.Resize | WindowBehaviors.Move | WindowBehaviors.Close, false, "OnClientClose", Page);
                    break;
            }
        }

        protected void RadGridDefault_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // Only data rows have ResourceType cells, so header, footer and other items are
            // skipped.
            if (e.Item is Telerik.Web.UI.GridDataItem)
            {
                Telerik.Web.UI.GridDataItem dataItem = e.Item as Telerik.Web.UI.GridDataItem;
                // Codes other than "5" and "4" leave ResourceTypeFormatted as it was bound.
                switch (dataItem["ResourceType"].Text)
                {
                    case "5":
                        dataItem["ResourceTypeFormatted"].Text = "Computers";
                        break;
                    case "4":
                        dataItem["ResourceTypeFormatted"].Text = "Users";
                        break;
                }
            }
        }

        protected void RadToolBarDistScope_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            RadToolBarButton button = (RadToolBarButton)e.Item;

            // The button values pick the computer or the user add page. Any other value does
            // nothing.
            switch (button.Value)
            {
                case "AddComputerDS":
                    this.gui.OpenRadWindow("/pages/Settings/DistributionScope_AddEdit.aspx?action=add", 1090, 600, "Add Computer Deployment Scope", true, WindowBehaviors.Resize | WindowBehaviors.Move | WindowBehaviors.Close, false, "OnClientClose", Page);
                    break;
                case "AddUserDS":
                    this.gui.OpenRadWindow("/pages/Settings/DistributionScopeUser_AddEdit.aspx?action=add", 1090, 600, "Add User Deployment Scope", true, WindowBehaviors.Resize | WindowBehaviors.Move | WindowBehaviors.Close, false, "OnClientClose", Page);
                    break;
            }
        }
    }
}
