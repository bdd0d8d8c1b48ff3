/*
 * Lists OSD naming templates and offers edit, permissions and delete actions. Page_Load clears
 * cached NamingTemplate objects and sets the add button on every request. It then routes
 * context-menu postbacks whose event target starts with "$$RadMenuOSTemplate_" to
 * RadMenuOSTemplate_Action. The grid is filled from OSDTemplate.GetAll, and ItemDataBound replaces
 * each row's NumberSerie cell with the linked sequence's name and range. Add and edit open
 * OSDTemplate_AddEdit.aspx in a window that is taller when MDT is enabled.
 */
using System;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using GarneRel.Core;
using GarneRel.Core.DAL;

using System.Data.SqlClient;
using GarneRel.Core.DataObjects;




using static GarneRel.Core.Security;

namespace GarneRel.UI.Pages.Settings
{
    public partial class OSDTemplate : GarneRel.Core.UI.BaseDialog
    {
        #region Page-Events

        protected void Page_Load(object sender, EventArgs e)
        {
            // The add-button rule and the cache clearing run on postbacks too, before any menu
            // action is handled. The button is shown only to system admins or users with create
            // permission.
            RadTemplatesGrid.MasterTableView.CommandItemSettings.ShowAddNewRecordButton = IsSystemAdmin || HasClassPermission(GarneRel.Core.Security.PermissionType.create);


            Caching.RemoveAll(Caching.OBJECT_TYPE.NamingTemplate);

            if (!Page.IsPostBack)
            {
                Session["Category"] = "Settings";
            }
            else
            {
                //check for an postback event something like:  __EVENTTARGET=$$RadMenuOSTemplate_Action&__EVENTARGUMENT=delete

                
                string etarget = Request["__EVENTTARGET"];
                string earguments = Request["__EVENTARGUMENT"];

                // "$$RadMenuOSTemplate_edit" gives "edit". The argument is true only for the
                // literal "true".
                if (!string.IsNullOrEmpty(etarget) && etarget.StartsWith("$$RadMenuOSTemplate_"))
                    RadMenuOSTemplate_Action(etarget.Substring(etarget.IndexOf("_") + 1), (earguments == "true" ? true : false));
            }
        }

        #endregion

        #region RadContextMenu-Events

        /// <summary>  
        /// Run when the user clicks a menu item in the context menu
        /// </summary>  
        protected void RadMenuOSTemplate_Action(string menuValue, bool allowed)
        {
            // Get the row-index of what was clicked
            int rowIndex = Convert.ToInt32(Request.Form["radGridClickedRowIndex"]);
            GridDataItem item = null;

            // Get the item
            int id = 0;
            // A non-numeric HiddenFieldSelectedID leaves item null, and no action runs.
            if (int.TryParse(HiddenFieldSelectedID.Value, out id))
            {
                item = RadTemplatesGrid.MasterTableView.FindItemByKeyValue("ID", id);
            }

            
            // The window is 360 high, or 520 when MDT is enabled. RadDataGrid_ItemCommand repeats
            // this rule, so the add and edit windows match.
            int windowHeight = 360;
            if (Core.Settings.MDT_Enabled)
                windowHeight = 520;


            // Class ID of this page, sent to the permissions dialog with the template ID as its
            // key.
            int objectId = GarneRel.Core.Library.GetSystemClassID("settings/namingtemplates");

            if (item != null)
            {
                switch (menuValue)
                {
                    case "edit":
                        {
                            gui.OpenRadWindow("/pages/settings/OSDTemplate_AddEdit.aspx?ID=" + id, 680, windowHeight, "Edit Template", true, WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Resize, false, false, "OnClientClose", Page);
                            break;
                        }
                    case "permissions":
                        {
                            string url = string.Format("/Dialogs/Permissions.aspx?type={0}&id={1}&key={2}", "I", objectId.ToString(), id.ToString());

                            // Open Permissions
                            gui.OpenRadWindow(url, 500, 400, "Permissions",true, Page);
                            break;
                        }
                    case "delete":
                        {
                            // Same gate as for deleting a number sequence: admin status, class
                            // delete permission, or 1 at index 3 of the user's GlobalSettings list
                            // for this template. Otherwise break leaves the action without a
                            // message.
                            if (!(IsSystemAdmin || HasClassPermission(GarneRel.Core.Security.PermissionType.delete)
                                || (GlobalSettings.UserOSDTemplate().ContainsKey(id) && GlobalSettings.UserOSDTemplate()[id][3] == 1)))
                                break;
                            Core.DAL.OSDTemplate.GetItem(id).Delete();


                            gui.ShowNotification( "The OSD Template has been deleted !", Core.GUI.RadAlertIconType.Information, Page);
                            // Rebind re-reads GetAll so the deleted row disappears from the grid.
                            RadTemplatesGrid.Rebind();
                            break;
                        }
                }
            }
        }
        #endregion

        #region RadGrid-Events

        #region NeedDataSource
        public void RadDataGrid_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            RadTemplatesGrid.DataSource = GarneRel.Core.DAL.OSDTemplate.GetAll();
        }
        #endregion
        #region ItemDataBound
        /// <summary>
        /// For data rows, the NumberSerie cell is overwritten as "Name (Start-End)"; a sequence
        /// named "Series" running from 1 to 500 shows "Series (1-500)". When the linked sequence is
        /// not found, the cell keeps its bound text.
        /// </summary>
        public void RadDataGrid_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item.ItemType == GridItemType.Item || e.Item.ItemType == GridItemType.AlternatingItem)
            {
                GridDataItem di = (GridDataItem)e.Item;

                System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> userOSD = GlobalSettings.UserOSDTemplate();

                // DataItem is cast to OSDTemplateItem, which matches what NeedDataSource binds
                // from OSDTemplate.GetAll. The linked sequence is then looked up once per row.
                OSDTemplateItem dataItem = (OSDTemplateItem)e.Item.DataItem;



                GarneRel.Core.DAL.OSDNumberSerie numberseries = GarneRel.Core.DAL.OSDNumberSeries.GetItem(dataItem.NumberSerieID);
                if (numberseries != null)
                {
                    di["NumberSerie"].Text = numberseries.Name + " (" + numberseries.StartNumber.ToString() + "-" + numberseries.EndNumber.ToString() + ")";
                }
            }
        }
        #endregion

        #region ItemCommand
        /// <summary>
        /// Only "initinsert" is acted on. It cancels the built-in insert form and opens the add
        /// window. TryParse on the ID cell leaves itemID at 0 for non-data rows or non-numeric
        /// text.
        /// </summary>
        public void RadDataGrid_ItemCommand(object sender, GridCommandEventArgs e)
        {
            int itemID = 0;
            GridDataItem item = e.Item as GridDataItem;
            if (item != null)
                int.TryParse(item["ID"].Text, out itemID);


            int windowHeight = 360;
            if (Core.Settings.MDT_Enabled)
                windowHeight = 520;

            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    {
                        // This is called when Add New action is selected - open the corresponding RadWindow
                        e.Canceled = true;
                        gui.OpenRadWindow("/pages/settings/OSDTemplate_AddEdit.aspx", 680, windowHeight, "Add Template", true, WindowBehaviors.Close | WindowBehaviors.Move | WindowBehaviors.Resize, false, false, "OnClientClose", Page);
                        break;
                    }
            }
        }
        #endregion
        #endregion
    }
}
