/*
 * Lists the return codes in a grid and handles its commands. On the first request the page binds
 * the grid and stores "Settings" in Session["Category"]. Insert and edit open ReturnCode_AddEdit
 * in a pop-up window, and edit passes the row's ID. Delete removes the row's return code straight
 * away and rebinds the grid.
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

namespace GarneRel.UI.Pages.Settings
{
    public partial class ReturnCodes : GarneRel.Core.UI.BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // Rebind raises NeedDataSource, which loads every return code through GetAll.
                RadGridDefault.Rebind();

                Session["Category"] = "Settings";
            }
        }

        protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RadGridDefault.DataSource = Core.DAL.ReturnCode.GetAll();
        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            // Commands from outside data rows, such as initinsert, leave item null; only edit and
            // delete read it.
            GridDataItem item = e.Item as GridDataItem;

            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    // Cancelling stops RadGrid's built-in insert form, so the pop-up dialog is
                    // used instead.
                    e.Canceled = true;
                    gui.OpenRadWindow("/pages/settings/ReturnCode_AddEdit.aspx", 650, 400, "Add ReturnCode", true, "OnClientClose", this.Page);
                    break;
                case "edit":
                    e.Canceled = true;
                    base.VisibleDuringInit = true;
                    // Row ID "12" gives "/pages/settings/ReturnCode_AddEdit.aspx?ID=12", a
                    // root-relative path not passed through ResolveUrl.
                    gui.OpenRadWindow("/pages/settings/ReturnCode_AddEdit.aspx?ID=" + item["ID"].Text, 650, 400, "Edit ReturnCode", true, "OnClientClose", this.Page);
                    break;
                case "delete":
                    // int.Parse throws if the ID cell is not an integer.
                    int scriptId = int.Parse(item["ID"].Text);

                    Core.DAL.ReturnCodeItem script = Core.DAL.ReturnCode.GetItem(scriptId);
                    script.Delete();
                    gui.ShowNotification("The Returncode has been deleted!", GUI.RadAlertIconType.Information, this.Page);

                    // Rebinding reloads the data, so the deleted return code drops out of the
                    // grid.
                    RadGridDefault.Rebind();
                    break;
            }
        }
    }
}
