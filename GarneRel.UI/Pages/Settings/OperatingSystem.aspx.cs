/*
 * Lists operating system records in a Telerik grid and handles the grid's add, edit and delete
 * commands. The grid gets its rows in NeedDataSource whenever Rebind runs. Page_Load calls Rebind
 * on the first load, and on postbacks whose event argument is "refresh" or contains "RebindGrid".
 * Add and edit open the shared add/edit dialog in a RadWindow with "OnClientClose" as its client
 * close handler. Delete removes the record at once and rebinds. Each bound row's ImportDefault
 * checkbox shows whether its ID is in the DefaultImportOSTypes setting.
 */
namespace GarneRel.UI.Pages.Settings
{
    using GarneRel.Core;
    using GarneRel.Core.DAL;
    using GarneRel.Core.UI;
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Telerik.Web.UI;
    using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;

    public partial class OperatingSystem : BasePage
    {
        #region Event handling methods
        protected void Page_Load(object sender, EventArgs e)
        {
            // __EVENTARGUMENT carries the argument of a client-side __doPostBack call, so client
            // script can force a rebind by posting "refresh" or any text containing "RebindGrid".
            string posteventvalue = Request["__EVENTARGUMENT"];
            // On a postback without an event argument this is null.
            if (!Page.IsPostBack || posteventvalue == "refresh" || (posteventvalue != null && posteventvalue.Contains("RebindGrid")))
            {
                this.RadGridDefault.Rebind();

                // The session "Category" value is set on the same requests that rebind the grid.
                this.Session["Category"] = "Settings";
            }
        }

        protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            // The whole list is fetched on each bind; the ID field is passed to GetAll as its
            // argument.
            this.RadGridDefault.DataSource = Core.DAL.OperatingSystem.GetAll(OperatingSystemItem.Field.ID);
        }

        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            GridDataItem item = e.Item as GridDataItem;

            // The command name is lower-cased before the match, so "InitInsert" and "Edit" hit
            // these cases.
            switch (e.CommandName.ToLower())
            {
                case "initinsert":
                    {
                        // Cancelling stops the grid from opening its own inline insert form,
                        // because the separate dialog page is used instead.
                        e.Canceled = true;
                        this.VisibleDuringInit = true;
                        this.gui.OpenRadWindow("/pages/settings/OperatingSystem_AddEdit.aspx", 500, 340, "", true, "OnClientClose", this.Page);
                    }
                    break;

                case "edit":
                    {
                        e.Canceled = true;
                        this.VisibleDuringInit = true;
                        // The row's ID cell text goes into the query string; the dialog reads it
                        // back as "id", which matches because ASP.NET query string keys are
                        // case-insensitive.
                        this.gui.OpenRadWindow("/pages/settings/OperatingSystem_AddEdit.aspx?ID=" + item["ID"].Text, 500, 340, "", true, "OnClientClose", this.Page);
                    }
                    break;

                case "delete":
                    {
                        // The ID is parsed from the row's ID cell text, so that column must show
                        // the plain numeric ID.
                        int id = int.Parse(item["ID"].Text);
                        Core.DAL.OperatingSystem.GetItem(id).Delete();

                        this.gui.ShowNotification("The Operating System Type has been deleted!", RadAlertIconType.Information, Page);
                        // Rebinding refreshes the rows so the deleted record no longer shows.
                        this.RadGridDefault.Rebind();
                    }
                    break;
            }
        }

        protected void RadGridDefault_ItemDataBound(object sender, GridItemEventArgs e)
        {
            // ItemDataBound also fires for header, footer and other non-data items, which have no
            // ID cell, so only data rows are handled.
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                int itemId = int.Parse(item["ID"].Text);

                CheckBox CheckBoxImportDefault = (CheckBox)item["ImportDefault"].Controls[0];

                // For example, with DefaultImportOSTypes holding 2 and 5, only the rows with IDs 2
                // and 5 show a ticked box.
                if (CheckBoxImportDefault != null) CheckBoxImportDefault.Checked = Settings.DefaultImportOSTypes.Contains(itemId);
            }
        }
        #endregion
    }
}
