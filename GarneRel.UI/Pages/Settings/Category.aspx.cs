/*
 * Lists categories in a grid and handles the grid's add, edit and delete commands. The grid is
 * rebound on first load and whenever the postback argument is "refresh" or contains "RebindGrid".
 * A rebind makes the grid raise NeedDataSource, which reloads it from Category.GetAll(0). Add and
 * edit are cancelled in the grid and open a Category_AddEdit window instead, with the client
 * callback name "OnClientClose". Delete removes the row's category and rebinds.
 */
using System;
using System.Linq;
using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;
using Telerik.Web.UI;
using Microsoft.ConfigurationManagement.ManagementProvider;
using GarneRel.Core.DAL;

namespace GarneRel.UI.Pages.Settings
{
	public partial class Category : GarneRel.Core.UI.BasePage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			string eventArgument = Request["__EVENTARGUMENT"];

			// eventArgument is null on a postback without that field, so it is checked before
			// Contains; "RebindGrid" is matched anywhere within the argument.
			if (!Page.IsPostBack || (eventArgument == "refresh" || (eventArgument != null && eventArgument.Contains("RebindGrid"))))
			{
				RadGridDefault.Rebind();

                Session["Category"] = "Settings";
			}
		}

		protected void RadGridDefault_NeedDataSource(object source, GridNeedDataSourceEventArgs e)
        {
            RadGridDefault.DataSource = GarneRel.Core.DAL.Category.GetAll(0);
        }

		protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
		{
            // item is null for rows that are not data rows, such as the command row that raises
            // InitInsert; only the edit and delete branches read from it.
            GridDataItem item = e.Item as GridDataItem;

            // Command names are lower-cased, so "InitInsert", "Edit" and "Delete" from the grid
            // match these cases.
            switch (e.CommandName.ToLower())
            {
                case ("initinsert"):
                    // Cancelling keeps the grid from opening its built-in insert form, so the
                    // window is used instead.
                    e.Canceled = true;
                    gui.OpenRadWindow("/pages/settings/Category_AddEdit.aspx", 500, 270, "Add Category", true, "OnClientClose", this.Page);
                    break;

                case ("edit"):
                    e.Canceled = true;
					VisibleDuringInit = true;
                    gui.OpenRadWindow("/pages/settings/Category_AddEdit.aspx?ID=" + item["ID"].Text, 500, 270, "Edit Category", true, "OnClientClose", this.Page);
                    break;
                case ("delete"):
                    // The ID cell text is parsed, so a non-numeric cell throws a FormatException.
                    int catId = int.Parse(item["ID"].Text);
                    GarneRel.Core.DAL.Category.GetItem(catId).Delete();
                    gui.ShowNotification("The Category has been deleted!", RadAlertIconType.Information, this.Page);
                    // Rebinding reloads the grid through NeedDataSource, so the deleted row
                    // disappears.
                    RadGridDefault.Rebind();
                    break;
            }
        }

		protected void RadGridDefault_ItemDataBound(object sender, GridItemEventArgs e)
		{
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                int itemID = int.Parse(item["ID"].Text);
				// The cell's first control must be a CheckBox, or the cast throws; the box is
				// ticked when the row's ID is in Settings.DefaultImportCategories.
				System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox)item["ImportDefault"].Controls[0];
				if (chk != null) chk.Checked = GarneRel.Core.Settings.DefaultImportCategories.Contains(itemID);
            }
		}
	}
}
