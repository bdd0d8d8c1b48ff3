/*
 * Shows one software order, chosen by the "id" query string, in a dialog: labels for the order and
 * a grid of its order lines, which are approved one at a time in sequence. A grid row is enabled
 * only when it is the order's next line and the user is its approver, a system admin, or has
 * manage permission. CanChangeOrderLine repeats these checks before any approve or decline is
 * applied. Approving the last open line marks the whole order approved and sends it to the
 * software order web service with "Install", while approving an earlier line mails the next
 * approver. Declining any line declines the whole order, and both actions close the window.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Core = GarneRel.Core;
using DbCfg = GarneRel.Core.Database;
using SoftwareOrder = GarneRel.Core.DAL.SoftwareOrder;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Software_Order
{
    public partial class Order_Edit : Core.UI.BaseDialog
    {
        /// <summary>
        /// Stays 0 when the query string value is missing or not an integer, because int.TryParse
        /// writes 0 on failure; 0 is then treated as "no order".
        /// </summary>
        private int orderID = 0;
        /// <summary>
        /// Set to true when the order is deleted or no longer pending.
        /// </summary>
        bool ReadOnly = false;
        /// <summary>
        /// Read from settings on every load.
        /// </summary>
        string currency = "";

        //----------------------------------------------------------------------------------------
        protected void Page_Load(object sender, EventArgs e)
        {
            // Set window size
            HtmlGenericControl dialogBody = ((HtmlGenericControl)Page.Master.FindControl("dialogBody"));
            // Asks the browser to resize the dialog window to 750 by 470 once its body loads.
            dialogBody.Attributes.Add("onload", "window.resizeTo(750, 470);");
            // Parsed on every request, postbacks included, because the field is not kept between
            // requests and the grid and command handlers need it.
            int.TryParse(Request.QueryString["id"], out orderID);

            currency = Core.Settings.SoftwareOrderCurrency;

            // Labels keep their text in view state, so they are filled only on the first request.
            if (!Page.IsPostBack)
            {
                LoadData();
            }
        }
        //----------------------------------------------------------------------------------------
        private void LoadData()
        {
            // With no order id, the labels stay empty.
            if (orderID == 0) return;

            SoftwareOrder.OrderItem item = SoftwareOrder.Order.GetItem(orderID);
            if (item != null)
            {
                // Set fields
                this.LabelID.Text = item.Id.ToString();
                this.LabelComputerName.Text = item.ComputerName;
                this.LabelUserName.Text = item.UserName;
                // The label named LabelApprover receives the package name.
                this.LabelApprover.Text = item.Packagename;
                // Day-month-year with a 24-hour clock.
                this.LabelOrderDate.Text = item.CreatedDate.ToString("dd-MM-yyyy HH:mm");
                this.LabelStatus.Text = item.Status.ToString();
                // A result of 0 means no line is waiting, and the label shows "None".
                int nextOrderLineId = SoftwareOrder.OrderItem.GetNextOrderLineIdFromOrderId(orderID);
                if (nextOrderLineId != 0)
                {
                    SoftwareOrder.OrderlineItem nextOrderLine = SoftwareOrder.OrderLine.GetItem(nextOrderLineId);
                    this.LabelNextApprover.Text = nextOrderLine.Approver.FullName;
                }
                else
                {
                    this.LabelNextApprover.Text = "None";
                }

                this.ReadOnly = item.Deleted == true || item.Status != SoftwareOrder.OrderItem.EnumStatus.Pending;

                // Both checks run in order, so an order that is deleted and also not pending shows
                // "Closed", the later assignment.
                if (item.Deleted) this.LabelStatus.Text = "Deleted";
                if (item.Status != SoftwareOrder.OrderItem.EnumStatus.Pending) this.LabelStatus.Text = "Closed";

                IList<SoftwareOrder.OrderlineItem> orderLines = SoftwareOrder.OrderLine.GetItemsByField(SoftwareOrder.OrderlineItem.Field.OrderId, CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, this.orderID);
            }
        }
        //----------------------------------------------------------------------------------------
        protected void RadGridDefault_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
        // The grid raises this on first render and on each Rebind, so the lines are read again
        // through GetOrderLines every time.
        RadGridDefault.DataSource = GetOrderLines();

        }
        //----------------------------------------------------------------------------------------
        private IList<SoftwareOrder.OrderlineItem> GetOrderLines()
        {
            // Without an order id an empty list is bound, so the grid renders with no rows.
            if (this.orderID != 0)
            {
                return SoftwareOrder.OrderLine.GetFromOrderId(this.orderID);
            }
            else
            {
                return new List<SoftwareOrder.OrderlineItem>();
            }
        }
        //----------------------------------------------------------------------------------------
        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                // The row's ID cell holds the order line id, and it is parsed for every command
                // before the switch.
                int id = int.Parse(item["ID"].Text);

                switch (e.CommandName.ToLower())
                {
                    case "view":
                        break;
                    case "rebindgrid":
                        this.RadGridDefault.Rebind();
                        break;
                    case "approve":
                        // State can change between render and click, so permission and sequence
                        // are checked again here; a failed check drops the command without any
                        // message.
                        if (!CanChangeOrderLine(id)) break;
                        ApproveOrder(id);
                        this.RadGridDefault.Rebind();
                        break;
                    case "decline":
                        if (!CanChangeOrderLine(id)) break;
                        DeclineOrder(id);
                        break;
                }
            }
        }
        //----------------------------------------------------------------------------------------
        protected void RadGridDefault_ItemDataBound(object sender, GridItemEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                SoftwareOrder.OrderlineItem orderLine = (SoftwareOrder.OrderlineItem)e.Item.DataItem;
                if (orderLine != null)
                {
                    GridDataItem dataItem = e.Item as GridDataItem;
                    // Replaces the Approver cell text with the approver's full name.
                    dataItem["Approver"].Text = orderLine.Approver.FullName;

                    string approverUsername = orderLine.Approver.Username;
                    // System admins and users with manage permission keep every row enabled at
                    // this step; other users keep only the rows where they are the approver.
                    bool hasApprovePermission = this.IsSystemAdmin || this.HasClassPermission(Core.Security.PermissionType.manage);

                    if (hasApprovePermission)
                    {
                        dataItem.Enabled = true;
                    }
                    else
                    {
                        if (orderLine.Approver.Username != this.GetCurrentUsername())
                        {
                            dataItem.Enabled = false;
                        }
                    }

                    int nextOrderLineId = SoftwareOrder.OrderItem.GetNextOrderLineIdFromOrderId(orderID);
                    if (orderLine.Id != nextOrderLineId)
                    {
                        dataItem.Enabled = false;
                    }
                }
            }
        }
        //----------------------------------------------------------------------------------------
        private string GetCurrentUsername()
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
        private bool CanChangeOrderLine(int orderlineId)
        {
            SoftwareOrder.OrderItem order = SoftwareOrder.Order.GetItem(orderID);
            // A missing, deleted or non-pending order allows no change.
            if (order == null || order.Deleted || order.Status != SoftwareOrder.OrderItem.EnumStatus.Pending) return false;
            // Only the order's next line can be changed, which keeps approvals in sequence.
            if (orderlineId != SoftwareOrder.OrderItem.GetNextOrderLineIdFromOrderId(orderID)) return false;
            SoftwareOrder.OrderlineItem orderLine = SoftwareOrder.OrderLine.GetItem(orderlineId);
            if (orderLine == null) return false;
            // The same rule used to enable rows in RadGridDefault_ItemDataBound: admin, manage
            // permission, or being the line's approver.
            return this.IsSystemAdmin || this.HasClassPermission(Core.Security.PermissionType.manage) || orderLine.Approver.Username == this.GetCurrentUsername();
        }
        //----------------------------------------------------------------------------------------
        private void ApproveOrder(int orderlineId)
        {
            SoftwareOrder.OrderItem order = SoftwareOrder.Order.GetItem(orderID);
            SoftwareOrder.OrderlineItem orderLine = SoftwareOrder.OrderLine.GetItem(orderlineId);

            // The line is saved before the next-line lookup, so that lookup runs against the
            // line's approved state.
            orderLine.Status = SoftwareOrder.OrderlineItem.EnumStatus.Approved;
            orderLine.StatusDate = DateTime.Now;
            orderLine.Save();

            int nextOrderlineId = SoftwareOrder.OrderItem.GetNextOrderLineIdFromOrderId(orderID);
            // 0 means no line remains open, so the order itself becomes Approved and is passed to
            // the web service with its computer, user, package and the action "Install".
            if (nextOrderlineId == 0)
            {
                order.Status = SoftwareOrder.OrderItem.EnumStatus.Approved;
                order.StatusDate = DateTime.Now;
                order.Save();

                // Send order to WS
                GarneRel.UI.Webservice.SoftwareOrder webService = new GarneRel.UI.Webservice.SoftwareOrder();
                webService.OrderWithoutApproval(order.ComputerName, order.UserName, order.Packagename, "Install");
            }
            else
            {
                // Send approved mail to next approver
                SoftwareOrder.OrderlineItem nextOrderLine = SoftwareOrder.OrderLine.GetItem(nextOrderlineId);
                Core.SoftwareOrder.Mails mail = new Core.SoftwareOrder.Mails();
                // Sends the mail for this order, with the order's user and the next line's
                // approver username.
                mail.SendSoftwareStatusMail(orderID, order.UserName, nextOrderLine.Approver.Username);
            }

            // Close popup
            Core.GUI.CloseRadWindow(this.Page);
        }
        //----------------------------------------------------------------------------------------
        private void DeclineOrder(int orderlineId)
        {
            SoftwareOrder.OrderItem order = SoftwareOrder.Order.GetItem(orderID);
            SoftwareOrder.OrderlineItem orderLine = SoftwareOrder.OrderLine.GetItem(orderlineId);

            // One declined line ends the whole order, and the remaining lines keep their current
            // status.
            orderLine.Status = SoftwareOrder.OrderlineItem.EnumStatus.Declined;
            orderLine.StatusDate = DateTime.Now;
            orderLine.Save();

            order.Status = SoftwareOrder.OrderItem.EnumStatus.Declined;
            order.StatusDate = DateTime.Now;
            order.Save();

            // Close popup
            Core.GUI.CloseRadWindow(this.Page);
        }
    }
}
