/*
 * Lists pending software orders in a paged grid, oldest first, with an optional text search over
 * package name and user name. LoadData builds the SQL text, fetches the orders and rebinds the
 * grid. It runs on the first load, when a postback carries the "refresh" event argument, and after
 * searching, toggling the checkbox or paging sets the page index. A row's "view" command opens
 * that order in an edit dialog.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL.SoftwareOrder;

namespace GarneRel.UI.Pages.Software_Order
{
    public partial class Approver : Core.UI.BasePage
    {
        protected void Page_Init(object sender, EventArgs e)
        {

        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // A postback whose event argument is "refresh" reloads the grid too; other postbacks
            // keep the grid from its saved state.
            string arg = Request["__EVENTARGUMENT"];
            // // Force input field to have focus
            TextBoxSearchString.Focus();

            // // Make enter in textbox click
            Page.Form.DefaultButton = ButtonSearch.UniqueID;

            if (!Page.IsPostBack || arg == "refresh")
            {
                LoadData();
            }
        }

        //----------------------------------------------------------------------------
        private void LoadData()
        {
            string cmd = "SELECT * FROM [" + OrderItem.TableName + "] WITH (NOLOCK) WHERE ";
            cmd += OrderItem.Field.Status.ToString() + " = '" + OrderItem.EnumStatus.Pending + "'";

            // // Search
            if (TextBoxSearchString.Text != "")
            {
                // Quotes are doubled and the LIKE wildcards [, % and _ are wrapped in brackets, so
                // the typed text is matched literally: "50%_a" becomes "50[%][_]a".
                string search = TextBoxSearchString.Text.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("_", "[_]");
                cmd += " AND (";
                cmd += OrderItem.Field.PackageName.ToString() + " LIKE '%" + search + "%'";
                cmd += " OR ";
                cmd += OrderItem.Field.UserName.ToString() + " LIKE '%" + search + "%'";
                cmd += ")";
            }

            cmd += " ORDER BY " + OrderItem.Field.CreatedDate.ToString() + " ASC";
            
            IList<OrderItem> items = Order.GetAll(cmd, true);

            // // bind data

                DataGridOrders.DataSource = items;
            
            DataGridOrders.DataBind();
        }

        protected void ButtonSearch_Click(object sender, EventArgs e)
        {
            // Returning to the first page keeps the index in range when the filtered result has
            // fewer pages.
            DataGridOrders.CurrentPageIndex = 0;
            LoadData();
        }

        protected void ButtonClearSearchField_Click(object sender, EventArgs e)
        {
            // Only the box is cleared; the grid keeps its current rows until the next search or
            // reload.
            TextBoxSearchString.Text = "";
            TextBoxSearchString.Focus();
        }

        protected void CheckBoxViewAll_CheckedChanged(object sender, EventArgs e)
        {
            DataGridOrders.CurrentPageIndex = 0;
            LoadData();
        }

        protected void DataGridOrders_ItemCommand(object sender, DataGridCommandEventArgs e)
        {
            int ID = 0;

            // The first cell holds the order ID; a non-numeric cell leaves ID at 0.
            int.TryParse(e.Item.Cells[0].Text, out ID);

            string command = e.CommandName.ToLower();
            switch (command)
            {
                case "view":
                    VisibleDuringInit = true;
                    gui.OpenDialog("Order_Edit.aspx?ID=" + ID, 750, 450, string.Empty);
                    break;

            }
        }

        protected void DataGridOrders_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
        }

        protected void DataGridOrders_Page(Object sender, DataGridPageChangedEventArgs e)
        {
            // The DataGrid shows the new page only after the data is bound again with the changed
            // index.
            DataGridOrders.CurrentPageIndex = e.NewPageIndex;
            LoadData();
        }
    }
}
