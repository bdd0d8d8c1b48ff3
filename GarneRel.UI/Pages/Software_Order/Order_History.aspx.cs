/*
 * Shows past software orders, meaning those whose status is not "pending", in a grid. Each row
 * gets a count of its order lines and a status icon taken from its Validated and Deleted columns.
 * The view command opens Order_Edit for that order in a dialog. The grid gets its data through
 * NeedDataSource, which queries the orders again on each call.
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
    public partial class History : Core.UI.BasePage
    {
        /// <summary>
        /// Static, so one reference is shared by all instances of this page; GetApplications sets
        /// it and the package toolbar clears it.
        /// </summary>
        private static IList<GarneRel.Core.DAL.SoftwareOrder.OrderItem> SoftwareOrderHistoryItems = null;

        //----------------------------------------------------------------------------------------
        protected void Page_Load(object sender, EventArgs e)
        {
            string EvntArgs = Request["__EVENTARGUMENT"];

            // Runs on the first request, or on a postback whose __EVENTARGUMENT is "refresh".
            if (!this.Page.IsPostBack || EvntArgs == "refresh")
            {
                this.Session["Category"] = "SoftwareOrder";
            }
        }
        //----------------------------------------------------------------------------------------
        protected void RadGridDefault_NeedDataSource(object sender, GridNeedDataSourceEventArgs e)
        {
            RadGridDefault.DataSource = GetApplications();
        }
        //----------------------------------------------------------------------------------------
        protected void RadToolBarPackage_ButtonClick(object sender, RadToolBarEventArgs e)
        {
            SoftwareOrderHistoryItems = null;
        }

        //----------------------------------------------------------------------------------------
        protected void RadGridDefault_ItemCommand(object sender, GridCommandEventArgs e)
        {
            if (e.Item is GridDataItem)
            {
                GridDataItem item = e.Item as GridDataItem;
                switch (e.CommandName.ToLower())
                {
                    case "view":
                        this.VisibleDuringInit = true;
                        // Opens Order_Edit for the row's order id at 750 by 450; Order_Edit reads
                        // the id back without regard to case.
                        gui.OpenDialog("Order_Edit.aspx?ID=" + item["ID"].Text, 750, 450, "");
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
                    // Runs one order line query for each bound row and shows the count in the
                    // Packages column.
                    int packages = GarneRel.Core.DAL.SoftwareOrder.OrderLine.GetItemsByField(GarneRel.Core.DAL.SoftwareOrder.OrderlineItem.Field.OrderId, Comparison.Equals, softwareOrderItem.Id).Count();
                    GridDataItem dataItem = e.Item as GridDataItem;
                    dataItem["Packages"].Text = packages.ToString();

                    // Compared in lower case so "True" also matches; Deleted is checked second, so
                    // an order that is both validated and deleted shows the delete icon.
                    if (dataItem["Validated"].Text.ToLower() == "true") dataItem["Status"].Text = "<img src=\"/gfx/icons/success.gif\" alt=\"Closed\" title=\"Closed\" />";
                    if (dataItem["Deleted"].Text.ToLower() == "true") dataItem["Status"].Text = "<img src=\"/gfx/icons/delete.gif\" alt=\"Deleted\" title=\"Deleted\" />";
                }
            }
        }

        //----------------------------------------------------------------------------------------
        private IList<GarneRel.Core.DAL.SoftwareOrder.OrderItem> GetApplications()
        {
            // Fetched anew on every NeedDataSource call, with no caching between rebinds.
            SoftwareOrderHistoryItems = GarneRel.Core.DAL.SoftwareOrder.Order.GetItemsByField(GarneRel.Core.DAL.SoftwareOrder.OrderItem.Field.Status, Comparison.NotEquals, "pending");
            return SoftwareOrderHistoryItems;
        }
    }
}
