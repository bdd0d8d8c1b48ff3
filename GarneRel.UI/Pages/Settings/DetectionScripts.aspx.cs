/*
 * Lists every detection script in a grid and handles the grid's commands. Add and edit open
 * DetectionScript_AddEdit.aspx in a RadWindow, while delete removes the script and rebinds the
 * grid. Each row's stored type code is replaced with a readable name as the row binds.
 */
#region

using System;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using Telerik.Web.UI;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

#endregion

namespace GarneRel.UI.Pages.Settings
{
    public class DetectionScripts : BasePage
    {
        protected RadCodeBlock RadCodeBlock1;
        protected RadGrid RadGridDefault;

        #region Page_Load

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                RadGridDefault.Rebind();
                Session["Category"] = "Settings";
            }
        }

        #endregion

        #region RadGrid events


        protected void RadGridDefault_NeedDataSource(object source,
            GridNeedDataSourceEventArgs e)
        {
            RadGridDefault.DataSource = DetectionScript.GetAll();
        }

        protected void RadGridDefault_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;

                // These are the codes the add/edit dialog stores; for example 'ps' is shown as
                // 'PowerShell', and any other value is left as it is.
                switch (item["Type"].Text)
                {
                    case "vbs":
                        item["Type"].Text = "VB Script";
                        break;
                    case "ps":
                        item["Type"].Text = "PowerShell";
                        break;
                    case "js":
                        item["Type"].Text = "JScript";
                        break;
                }
            }
        }
        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem item = e.Item as GridDataItem;

            // Lowercasing the command name lets 'InitInsert', 'Edit' and 'Delete' match whatever
            // their case.
            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    // Cancelling the command stops the grid's built-in insert form so the dialog
                    // opens instead. 'OnClientClose' names the client function that runs when the
                    // window closes.
                    e.Canceled = true;
                    gui.OpenRadWindow("/pages/settings/DetectionScript_AddEdit.aspx", 750, 630, "Add Detection Script", true, "OnClientClose", Page);
                    break;
                case "edit":
                    e.Canceled = true;
                    VisibleDuringInit = true;
                    // The id is passed as 'ID' while the dialog reads 'id'; they match because
                    // ASP.NET query string lookups ignore case.
                    gui.OpenRadWindow("/pages/settings/DetectionScript_AddEdit.aspx?ID=" + item["ID"].Text, 750, 630, "Edit Detection Script", true, "OnClientClose", Page);
                    break;
                case "delete":
                    // The row's ID cell text is parsed and that script is fetched and deleted, and
                    // the grid then reloads so the row disappears.
                    int itemid = int.Parse(item["ID"].Text);
                    DetectionScript.GetItem(itemid).Delete();
                    gui.ShowNotification("The Detection Script has been deleted!", RadAlertIconType.Information, Page);
                    RadGridDefault.Rebind();
                    break;
            }            
        }

        #endregion
    } //Class
}
