/*
 * Lists application templates in a grid and handles its add, edit and delete commands. Add and
 * edit open the template wizard in a pop-up window, while delete removes the record on this page
 * and rebinds. The grid gets its rows from NeedDataSource, which Page_Load triggers on the first
 * visit and on any postback whose event argument is "refresh".
 */
using System;
using GarneRel.Core.DAL;
using Telerik.Web.UI;
using GarneRel.Core.UI;
using GarneRel.Core;

namespace GarneRel.UI.Pages.Settings
{
    public partial class ApplicationTemplates : BaseDialog
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string eventArgument = Request["__EVENTARGUMENT"];
            // A postback that carries the "refresh" event argument reloads the grid the same way
            // as a first visit.
            if (!Page.IsPostBack || eventArgument == "refresh")
            {
                this.RadGridDefault.Rebind();
                Session["Category"] = "Settings";
            }
        }

        protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            this.RadGridDefault.DataSource = ApplicationTemplate.GetAll();
        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem item = e.Item as GridDataItem;

            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    // Cancelling keeps the grid out of its built-in insert mode, since the wizard
                    // window is used instead.
                    e.Canceled = true;
                    gui.OpenRadWindow("/pages/settings/ApplicationTemplateWizard.aspx", 800, 500, "Add Application Template", true, "OnClientClose", this.Page);
                    break;
                case "edit":
                    e.Canceled = true;
                    VisibleDuringInit = true;
                    gui.OpenRadWindow("/pages/settings/ApplicationTemplateWizard.aspx?ID=" + item["ID"].Text, 800, 500, "Edit Application Template", true, "OnClientClose", this.Page);
                    break;
                case "delete":
                    // The ID cell text is parsed as an int, so a non-numeric cell throws
                    // FormatException before anything is deleted.
                    int itemId = int.Parse(item["ID"].Text);
                    ApplicationTemplate.GetItem(itemId).Delete();
                    gui.ShowNotification("The Application Template has been deleted!", GUI.RadAlertIconType.Information, this.Page);
                    this.RadGridDefault.Rebind();
                    break;
            }
        }
    }
}
