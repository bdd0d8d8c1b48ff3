/*
 * Lists software orders for one approver in a grid, and lets the user refresh, export to Excel,
 * toggle column filters and open an order in an edit window. Page_Load fills the approver combo
 * only for system admins or users with manage permission, and preselects the signed-in user.
 * Picking another approver stores that username in session and rebinds the grid. Each rebind
 * reaches NeedDataSource, which calls GetApplications to load the orders for the session username,
 * or for the signed-in user if none is stored. A "Toggle Filter" item is added to the header menu
 * just before each render, and clicking it flips filtering on the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.UI;
using Core = GarneRel.Core;
using DbCfg = GarneRel.Core.Database;
using GarneRel.Core.Database;
using GarneRel.Core.Common;
using System.Configuration.Provider;
using CodeEngine.Framework.QueryBuilder.Enums;

using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Software_Order
{
    public partial class List : Core.UI.BasePage
    {
        /// <summary>
        /// Static, so the same reference is seen by every instance of this page; GetApplications
        /// assigns it, and the package toolbar and the "rebindgrid" command set it back to null.
        /// </summary>
        private static IList<GarneRel.Core.DAL.SoftwareOrder.OrderItem> SoftwareOrderItems = null;
        private string searchUser
        {
            // Kept in session so the chosen approver survives postbacks; a missing value reads as
            // an empty string, which GetApplications treats as unset.
            get { return (this.Session["SoftwareOrderSearchUser"] as string) ?? string.Empty; }
            set { this.Session["SoftwareOrderSearchUser"] = value; }
        }
        //----------------------------------------------------------------------------------------
        public void RadToolBarSoftwareOrder_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            string buttonText = e.Item.Text;

            // Matches on the button text, whereas RadToolBar1_ButtonClick matches on the button
            // value.
            switch (buttonText)
            {
                case "Refresh":
                    this.RadGridDefault.Rebind();
                    break;
            }
        }
        //----------------------------------------------------------------------------------------
        protected override void OnPreRenderComplete(EventArgs e)
        {
            // Added on every request just before rendering; HeaderContextMenu_ItemClick recognises
            // the item by its Value "Toggle".
            RadContextMenu griHeaderMenu = RadGridDefault.HeaderContextMenu;
            RadMenuItem toggle = new RadMenuItem();
            toggle.Text = "Toggle Filter";
            toggle.Attributes["ColumnName"] = "Toggle Filter";
            toggle.Attributes["TableID"] = "Toggle Filter";
            toggle.Value = "Toggle";
            griHeaderMenu.Items.Add(toggle);

            base.OnPreRenderComplete(e);
        }
        //----------------------------------------------------------------------------------------
        protected void Page_Load(object sender, EventArgs e)
        {
            string EvntArgs = Request["__EVENTARGUMENT"];

            //Bind header menu click event
            this.RadGridDefault.HeaderContextMenu.ItemClick += new RadMenuEventHandler(this.HeaderContextMenu_ItemClick);

            // Runs on the first request and on any postback whose __EVENTARGUMENT is "refresh";
            // other postbacks keep the toolbar controls as they were.
            if (!this.Page.IsPostBack || EvntArgs == "refresh")
            {
                this.Session["Category"] = "SoftwareOrder";

                // Both lookups expect toolbar items with these texts that hold controls of these
                // types.
                Label toolbarLabelUser = (Label)RadToolBar1.FindItemByText("LabelApproverNameButton").FindControl("LabelApproverName");
                RadComboBox dropdownUser = (RadComboBox)RadToolBar1.FindItemByText("RadComboBoxApproversButton").FindControl("RadComboBoxApprovers");
                // Only system admins or users with manage permission get the approver picker;
                // everyone else has it hidden.
                bool isUserAdmin = this.IsSystemAdmin || this.HasClassPermission(Core.Security.PermissionType.manage);
                if (isUserAdmin)
                {
                    toolbarLabelUser.Visible = true;
                    dropdownUser.Visible = true;

                    dropdownUser.DataSource = GarneRel.Core.DAL.SoftwareOrder.Approver.GetAll();
                    // Shows each approver's full name and carries the username as the value, which
                    // RadComboBoxApprovers_SelectedIndexChanged stores as searchUser.
                    dropdownUser.DataTextField = GarneRel.Core.DAL.SoftwareOrder.ApproverItem.Field.FullName.ToString();
                    dropdownUser.DataValueField = GarneRel.Core.DAL.SoftwareOrder.ApproverItem.Field.Username.ToString();
                    dropdownUser.DataBind();

                    string selectedUser = this.Page.User.Identity.Name;
                    if (selectedUser.Contains("\\")) selectedUser = selectedUser.Substring(selectedUser.LastIndexOf("\\") + 1);

                    // If the signed-in user is not among the approvers, no item is marked and the
                    // combo keeps its default selection.
                    RadComboBoxItem userItem = dropdownUser.Items.FindItemByValue(selectedUser);
                    if (userItem != null) userItem.Selected = true;
                }
                else
                {
                    toolbarLabelUser.Visible = false;
                    dropdownUser.Visible = false;
                }
            }
        }
        //----------------------------------------------------------------------------------------
        protected void HeaderContextMenu_ItemClick(object sender, RadMenuEventArgs e)
        {
            RadMenuItem selectedItem = e.Item;
            string value = selectedItem.Value;

            if (value == "Toggle")
            {
                // Turns the filter row on or off, and Rebind redraws the grid with the new
                // setting.
                this.RadGridDefault.AllowFilteringByColumn = !this.RadGridDefault.AllowFilteringByColumn;
                this.RadGridDefault.Rebind();
            }
        }
        //----------------------------------------------------------------------------------------
        protected void RadGridDefault_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            // The grid raises this whenever it needs data, including after each Rebind call on
            // this page.
            RadGridDefault.DataSource = GetApplications();
        }
        //----------------------------------------------------------------------------------------
        protected void RadToolBarPackage_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            SoftwareOrderItems = null;
        }

        //----------------------------------------------------------------------------------------
        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                // Lower-casing lets "View" and "view" both match.
                switch (e.CommandName.ToLower())
                {
                    case "view":
                        // The text of the row's ID cell becomes the order id in the Order_Edit
                        // URL.
                        this.SetRadWindowSchedule(item["ID"].Text);
                        break;
                    case "rebindgrid":
                        SoftwareOrderItems = null;
                        break;
                }
            }
        }

        //----------------------------------------------------------------------------------------
        protected void RadGridDefault_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GarneRel.Core.DAL.SoftwareOrder.OrderItem softwareOrderItem = (GarneRel.Core.DAL.SoftwareOrder.OrderItem)e.Item.DataItem;
                if (softwareOrderItem != null)
                {
                }
            }
        }
        //=========================================================================
        // * TOOLBAR * //
        //=========================================================================
        protected void RadToolBar1_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            string buttonValue = e.Item.Value;
            switch (buttonValue)
            {
                case "Export":
                    // IgnorePaging exports every row rather than only the current page,
                    // ExportOnlyData leaves out command columns and formatting, and ExcelML writes
                    // an XML spreadsheet.
                    this.RadGridDefault.ExportSettings.IgnorePaging = true;
                    this.RadGridDefault.ExportSettings.ExportOnlyData = true;
                    this.RadGridDefault.ExportSettings.Excel.Format = GridExcelExportFormat.ExcelML;
                    this.RadGridDefault.ExportSettings.FileName = "Software Order Approvals";
                    this.RadGridDefault.MasterTableView.ExportToExcel();
                    break;
                case "Refresh":
                    this.RadGridDefault.Rebind();
                    break;
            }
        }
        //-------------------------------------------------------------------------
        protected void RadComboBoxApprovers_SelectedIndexChanged(object sender, RadComboBoxSelectedIndexChangedEventArgs e)
        {
            RadComboBox dropdownUser = (RadComboBox)RadToolBar1.FindItemByText("RadComboBoxApproversButton").FindControl("RadComboBoxApprovers");
            // Stored in session so GetApplications loads this approver's orders on this request
            // and on later ones, until another approver is picked.
            searchUser = dropdownUser.SelectedItem.Value;
            RadGridDefault.Rebind();
        }
        //----------------------------------------------------------------------------------------
        private IList<GarneRel.Core.DAL.SoftwareOrder.OrderItem> GetApplications()
        {
            // An empty value is replaced by the signed-in user and written back to session, so
            // later loads skip this step.
            if (searchUser == string.Empty) searchUser = GetUsername();
            SoftwareOrderItems = GarneRel.Core.DAL.SoftwareOrder.Order.GetAll(searchUser);
            return SoftwareOrderItems;
        }
        //----------------------------------------------------------------------------------------
        private string GetUsername()
        {
            string username = this.User.Identity.Name;
            int index = username.IndexOf("\\");
            if (index >= 0)
            {
                index++;
                username = username.Substring(index, username.Length - index);
            }
            return username;
        }

        //----------------------------------------------------------------------------------------
        private void SetRadWindowSchedule(string id)
        {
            // Order_Edit reads this value back with Request.QueryString["id"], which matches
            // regardless of case.
            string url = "~/Pages/Software_Order/Order_Edit.aspx?ID=" + id;
            // Passes gui.OpenRadWindow the URL, a size of 785 by 480, the title and the client
            // function name "OnClientClose".
            gui.OpenRadWindow(url, 785, 480, "Edit order", true, "OnClientClose", this);
        }
    }
}
