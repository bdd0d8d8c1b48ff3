/*
 * Reads and creates rows of the OrderLine table, each linking an order to one approver at a given
 * rank. Every read goes through the builder overload of GetAll, which maps rows to OrderlineItem
 * objects and loads each line's approver with a separate Approver.GetItem call. GetFromOrderId
 * returns an order's lines sorted by rank, the order that OrderItem.GetNextOrderLineIdFromOrderId
 * walks. AddNew inserts a pending line and reloads it by its new identity.
 */
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System;
using System.Collections.Generic;
using System.Web;
using GarneRel.Core.Data;
using System.Data;

namespace GarneRel.Core.DAL.SoftwareOrder
{
    public class OrderLine
    {
        /// <summary>
        /// Shared by all OrderLine calls and created once from the GlobalSettings connection
        /// string.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = OrderlineItem.TableName;

        #region Methods

        /// <summary>
        /// Sets the bracketed table, runs the query and maps each row to an OrderlineItem; a null
        /// builder reads every line. Each row costs one more query to fetch its approver.
        /// </summary>
        public static IList<OrderlineItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + OrderLine.TableName + "]");

            List<OrderlineItem> orderLines = new List<OrderlineItem>();

            DataTable dataTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // The id columns go through int.Parse, so each must hold a whole number.
                int id = int.Parse(dataRow[OrderlineItem.Field.Id.ToString()].ToString());
                int orderId = int.Parse(dataRow[OrderlineItem.Field.OrderId.ToString()].ToString());
                int approverId = int.Parse(dataRow[OrderlineItem.Field.ApproverId.ToString()].ToString());
                OrderlineItem orderLine = new OrderlineItem(id, orderId, approverId);
                orderLine.Status = OrderlineItem.GetEnumStatus(dataRow[OrderlineItem.Field.Status.ToString()].ToString());
                // Unlike the order dates, this uses DateTime.Parse, so an empty or unparseable
                // StatusDate throws instead of becoming MinValue.
                orderLine.StatusDate = DateTime.Parse(dataRow[OrderlineItem.Field.StatusDate.ToString()].ToString());
                orderLine.Reason = dataRow[OrderlineItem.Field.Reason.ToString()].ToString();
                orderLine.Rank = int.Parse(dataRow[OrderlineItem.Field.Rank.ToString()].ToString());

                orderLine.Approver = Approver.GetItem(approverId);

                orderLines.Add(orderLine);
            }
            dataTable.Dispose();

            return orderLines.AsReadOnly();
        }

        /// <summary>
        /// Returns a collection with all the OrderlineItem objects.
        /// </summary>
        public static IList<OrderlineItem> GetAll(OrderlineItem.Field orderByField)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(TableName);
            selectStatement.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Returns a collection with all the OrderlineItem objects.
        /// </summary>
        public static IList<OrderlineItem> GetAll()
        {
            // Binds to the builder overload, where null means no filter.
            return GetAll(null);
        }

        /// <summary>
        /// Returns a single OrderlineItem object based on the item's ID.
        /// </summary>
        public static OrderlineItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(OrderlineItem.Field.Id.ToString(), Comparison.Equals, id);

            IList<OrderlineItem> orderLine = GetAll(selectStatement);

            // Null unless exactly one row matches.
            if (orderLine.Count == 1)
                return orderLine[0];
            return null;
        }

        public static IList<OrderlineItem> GetFromOrderId(int newOrderId)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(OrderlineItem.Field.OrderId.ToString(), Comparison.Equals, newOrderId);
            // Ascending rank gives the approval sequence that GetNextOrderLineIdFromOrderId walks.
            selectStatement.AddOrderBy(OrderlineItem.Field.Rank.ToString(), Sorting.Ascending);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Returns the OrderlineItem objects matching a field/value.
        /// </summary>
        public static IList<OrderlineItem> GetItemsByField(OrderlineItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Adds a new OrderlineItem object.
        /// </summary>
        public static OrderlineItem AddNew(int newApproverId, int newOrdreId, int newRank)
        {
            #region Input validation
            // A zero approver id or order id is rejected; rank is not checked, so 0 or a negative
            // rank is accepted.
            if (newApproverId == 0)
                throw new ArgumentException("Missing value for parameter!", "ApproverId");
            if (newOrdreId == 0)
                throw new ArgumentException("Missing value for parameter!", "Rank");
            #endregion

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = String.Format("[{0}]", TableName);
            insertStatement.SetField(OrderlineItem.Field.ApproverId.ToString(), newApproverId);
            insertStatement.SetField(OrderlineItem.Field.OrderId.ToString(), newOrdreId);
            // New lines start as Pending, written as the name text from OrderItem.EnumStatus, with
            // an empty reason and the current time.
            insertStatement.SetField(OrderlineItem.Field.Status.ToString(), OrderItem.EnumStatus.Pending.ToString());
            insertStatement.SetField(OrderlineItem.Field.StatusDate.ToString(), DateTime.Now);
            insertStatement.SetField(OrderlineItem.Field.Reason.ToString(), "");
            insertStatement.SetField(OrderlineItem.Field.Rank.ToString(), newRank);

            // Same identity read-back batch as Order.AddNew: with the row count suppressed, the
            // scalar result is the new identity.
            string query = "SET NOCOUNT ON\n";
            query += insertStatement.BuildQuery() + "\n";
            query += "SELECT @@IDENTITY\n";
            query += "SET NOCOUNT OFF\n";
            
            int newID = SqlHelper.ExecuteScalar<int>(query);
            Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} created! (SoftwareApproverId: {1} / Order ID: {2} / Rank: {3})", TableName, newApproverId.ToString(), newOrdreId.ToString(), newRank.ToString()));

            // Reloads the stored line, with its approver attached.
            return GetItem(newID);
        }

        #endregion
    }
}
