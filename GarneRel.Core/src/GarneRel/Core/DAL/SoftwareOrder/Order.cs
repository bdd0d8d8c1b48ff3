/*
 * Reads, creates, updates and deletes software orders in the Order table, mapping each row to an
 * OrderItem. The static Order methods build a SelectQueryBuilder, or for the approver lookup a raw
 * SQL string, and send every read through one of two GetAll overloads that copy columns into
 * OrderItem objects by the Field enum member names. AddNew inserts a pending row, reads back its
 * identity and reloads it through GetItem. An OrderItem instance writes itself back with Save, or
 * removes itself and its order lines with Delete. Status travels as its enum name text and is
 * turned back into EnumStatus by GetEnumStatus.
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
    public class Order
    {
        /// <summary>
        /// Shared by every Order call; built once from the connection string in GlobalSettings when
        /// the class is first used.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Unbracketed table name; the methods that send it to SQL wrap it in square brackets,
        /// since ORDER is also a T-SQL keyword.
        /// </summary>
        private static string TableName = OrderItem.TableName;

        /// <summary>
        /// The name of its single member, system, is the text stored in the DistributeTo column for
        /// new orders and is also OrderItem's default.
        /// </summary>
        public enum EnumDistributeTo { system }

        #region Methods

        /// <summary>
        /// Runs the built query against the Order table and maps every returned row to an
        /// OrderItem; a null builder means no filter. Callers need only add conditions or ordering,
        /// because this method sets the bracketed table itself.
        /// </summary>
        public static IList<OrderItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + Order.TableName + "]");

            List<OrderItem> orders = new List<OrderItem>();

            DataTable dataTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // Columns are looked up by Field member names, so renaming a Field member changes
                // which column is read.
                int id = int.Parse(dataRow[OrderItem.Field.Id.ToString()].ToString());
                string userName = dataRow[OrderItem.Field.UserName.ToString()].ToString();
                string computername = dataRow[OrderItem.Field.ComputerName.ToString()].ToString();
                string packageName = dataRow[OrderItem.Field.PackageName.ToString()].ToString();
                DateTime createdDate = DateTime.Now;
                // A NULL column reads as empty text, so TryParse fails and sets the date to
                // DateTime.MinValue, replacing the DateTime.Now seed; Save takes a MinValue
                // deleted date as unset.
                DateTime.TryParse(dataRow[OrderItem.Field.CreatedDate.ToString()].ToString(), out createdDate);
                DateTime statusDate = DateTime.Now;
                DateTime.TryParse(dataRow[OrderItem.Field.StatusDate.ToString()].ToString(), out statusDate);
                DateTime deletedDate = DateTime.Now;
                DateTime.TryParse(dataRow[OrderItem.Field.DeletedDate.ToString()].ToString(), out deletedDate);
                string reason = dataRow[OrderItem.Field.Reason.ToString()].ToString();
                int softwareId = int.Parse(dataRow[OrderItem.Field.SoftwareId.ToString()].ToString());
                // The constructor takes only the identity and request fields; the remaining
                // columns are assigned as properties below.
                OrderItem order = new OrderItem(id, computername, userName, createdDate, reason, softwareId);
                order.Packagename = packageName;
                order.CreatedDate = createdDate;
                order.Status = OrderItem.GetEnumStatus(dataRow[OrderItem.Field.Status.ToString()].ToString());
                order.StatusDate = statusDate;
                // bool.Parse accepts the True or False text that a bit column gives through
                // ToString.
                order.Deleted = bool.Parse(dataRow[OrderItem.Field.Deleted.ToString()].ToString());
                order.DeletedDate = deletedDate;
                order.DistributeTo = dataRow[OrderItem.Field.DistributeTo.ToString()].ToString();
                
                orders.Add(order);
            }
            // The table can be disposed here because every value has already been copied into the
            // OrderItem objects.
            dataTable.Dispose();

            // AsReadOnly stops callers from adding or removing items, though each OrderItem in it
            // stays mutable.
            return orders.AsReadOnly();
        }

        /// <summary>
        /// Same row mapping as the builder overload, but the given SQL text is run as is, so its
        /// result set must carry every column named in Field.
        /// </summary>
        public static IList<OrderItem> GetAll(String rawSQL, Boolean IsRawSQL)
        {
            List<OrderItem> orders = new List<OrderItem>();
            DataTable dataTable = SqlHelper.ExecuteDataTable(rawSQL);
            foreach (DataRow dataRow in dataTable.Rows)
            {
                int id = int.Parse(dataRow[OrderItem.Field.Id.ToString()].ToString());
                string userName = dataRow[OrderItem.Field.UserName.ToString()].ToString();
                string computername = dataRow[OrderItem.Field.ComputerName.ToString()].ToString();
                string packageName = dataRow[OrderItem.Field.PackageName.ToString()].ToString();
                DateTime createdDate = DateTime.Now;
                DateTime.TryParse(dataRow[OrderItem.Field.CreatedDate.ToString()].ToString(), out createdDate);
                DateTime statusDate = DateTime.Now;
                DateTime.TryParse(dataRow[OrderItem.Field.StatusDate.ToString()].ToString(), out statusDate);
                DateTime deletedDate = DateTime.Now;
                DateTime.TryParse(dataRow[OrderItem.Field.DeletedDate.ToString()].ToString(), out deletedDate);
                string reason = dataRow[OrderItem.Field.Reason.ToString()].ToString();
                int softwareId = int.Parse(dataRow[OrderItem.Field.SoftwareId.ToString()].ToString());
                OrderItem order = new OrderItem(id, computername, userName, createdDate, reason, softwareId);
                order.Packagename = packageName;
                order.CreatedDate = createdDate;
                order.Status = OrderItem.GetEnumStatus(dataRow[OrderItem.Field.Status.ToString()].ToString());
                order.StatusDate = statusDate;
                order.Deleted = bool.Parse(dataRow[OrderItem.Field.Deleted.ToString()].ToString());
                order.DeletedDate = deletedDate;
                order.DistributeTo = dataRow[OrderItem.Field.DistributeTo.ToString()].ToString();

                orders.Add(order);
            }
            dataTable.Dispose();

            return orders.AsReadOnly();
        }

        /// <summary>
        /// Returns a collection with all the OrderItem objects.
        /// </summary>
        public static IList<OrderItem> GetAll(OrderItem.Field orderByField)
        {
            // Sorts ascending by the chosen field; the overload called below also sets the
            // bracketed table name.
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(TableName);
            selectStatement.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Returns a collection with all the OrderItem objects.
        /// </summary>
        public static IList<OrderItem> GetAll()
        {
            // Declared with its type so the call binds to the SelectQueryBuilder overload; a bare
            // null would be ambiguous with the String overload.
            SelectQueryBuilder selectStatement = null;

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Returns the pending OrderItem objects waiting for the given approver.
        /// </summary>
        public static IList<OrderItem> GetAll(String userName)
        {
            // Joins each order to its order lines and their approvers, keeping pending orders that
            // have a line for the named approver; an order comes back once for each such line.
            string query = "select * ";
            query += " from [order] join OrderLine on [order].Id=OrderLine.OrderId join Approver on Approver.Id=OrderLine.approverid ";
            // Single quotes are doubled so a name containing an apostrophe stays inside the
            // literal; a null name is searched as an empty string.
            query += "where Approver.Username='" + (userName ?? "").Replace("'", "''") + "' and [Order].Status='pending'";
            
            return GetAll(query, true);
        }

        /// <summary>
        /// Returns a single OrderItem object based on the item's ID.
        /// </summary>
        public static OrderItem GetItem(int id)
        {
            // No table is set here; GetAll adds it.
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(OrderItem.Field.Id.ToString(), Comparison.Equals, id);

            IList<OrderItem> order = GetAll(selectStatement);

            // Zero rows, or more than one, gives null.
            if (order.Count == 1)
                return order[0];
            return null;
        }

        /// <summary>
        /// Returns the OrderItem objects matching a field/value.
        /// </summary>
        public static IList<OrderItem> GetItemsByField(OrderItem.Field field, Comparison @operator, object compareValue)
        {
            // The operator and value go straight into the builder's WHERE, for example
            // Field.UserName with Comparison.Equals and a user name.
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Adds a new OrderItem object.
        /// </summary>
        public static OrderItem AddNew(string computerName, string userName, string newPackageName, string newReason, int newSoftwareId)
        {
            #region Input validation

            // Only empty strings are rejected; a null computer or user name passes these checks.
            if (computerName == "")
                throw new ArgumentException("Missing value for parameter!", "Computer Name");
            if (userName == "")
                throw new ArgumentException("Missing value for parameter!", "User Name");
            // A software id of 0 counts as missing, so every new order has a nonzero SoftwareId.
            if (newSoftwareId == 0)
                throw new ArgumentException("Missing value for parameter!", "SoftwareId");
            #endregion

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = String.Format("[{0}]", TableName);
            insertStatement.SetField(OrderItem.Field.UserName.ToString(), userName);
            insertStatement.SetField(OrderItem.Field.ComputerName.ToString(), computerName);
            insertStatement.SetField(OrderItem.Field.PackageName.ToString(), newPackageName);
            // New orders always start as Pending, stored as the enum name text, with status time
            // and creation time both set to now.
            insertStatement.SetField(OrderItem.Field.Status.ToString(), OrderItem.EnumStatus.Pending.ToString());
            insertStatement.SetField(OrderItem.Field.StatusDate.ToString(), DateTime.Now);
            insertStatement.SetField(OrderItem.Field.CreatedDate.ToString(), DateTime.Now);
            insertStatement.SetField(OrderItem.Field.Deleted.ToString(), false);
            insertStatement.SetField(OrderItem.Field.Reason.ToString(), newReason);
            insertStatement.SetField(OrderItem.Field.DistributeTo.ToString(), EnumDistributeTo.system.ToString());
            if (newSoftwareId != 0)
            {
                insertStatement.SetField(OrderItem.Field.SoftwareId.ToString(), newSoftwareId);
            }

            // NOCOUNT keeps the insert from reporting a row count, so the batch's result is the
            // identity selected after it; @@IDENTITY is the last identity generated in the
            // session.
            string query = "SET NOCOUNT ON\n";
            query += insertStatement.BuildQuery() + "\n";
            query += "SELECT @@IDENTITY\n";
            query += "SET NOCOUNT OFF\n";
            
            int newID = SqlHelper.ExecuteScalar<int>(query);
            // The new id is joined into the format string before the placeholders are filled.
            Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} created with id '" + newID.ToString() + "' (Computer Name: {1} / User Name: {2} /Package Name: {3} / SoftwareID: {4})", TableName, computerName, userName, newPackageName, newSoftwareId, GlobalSettings.ApplicationPoolUserName));

            // Reloads the row so the caller gets the stored values, including the generated Id.
            return GetItem(newID);
        }

        #endregion
    }

    /// <summary>
    /// One row of the Order table. Id, UserName and ComputerName are fixed at construction and have
    /// no setters; every other column is a settable property that Save writes back.
    /// </summary>
    public class OrderItem
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Order reads its table name from here too; it is bracketed wherever it reaches SQL.
        /// </summary>
        public static readonly string TableName = "Order";

        /// <summary>
        /// Stored and compared as the member name text, not as the number.
        /// </summary>
        public enum EnumStatus
        {
            Pending = 0, Approved = 1, Declined = 2
        }

        [System.Flags]
        public enum Field
        {
            /// <summary>
            /// Each member name is used verbatim as a column name, both in queries and in row
            /// lookups.
            /// </summary>
            Id = 0, UserName = 1, ComputerName = 2, PackageName = 3, Status = 4, StatusDate = 5, CreatedDate = 6, Deleted = 7, DeletedDate = 8, DistributeTo = 9, Reason = 10, SoftwareId = 11
        }

        #region Private Fields

        private int _Id = 0;
        private string _UserName = "";
        private string _ComputerName = "";
        private string _Packagename = "";
        private EnumStatus _Status = EnumStatus.Pending;
        /// <summary>
        /// MinValue marks a date that was never set or was read from an empty column.
        /// </summary>
        private DateTime _StatusDate = DateTime.MinValue;
        private DateTime _CreatedDate = DateTime.MinValue;
        private bool _Deleted = false;
        private DateTime _DeletedDate = DateTime.MinValue;
        private string _DistributeTo = Order.EnumDistributeTo.system.ToString();
        private String _Reason = "";
        private int _SoftwareId = 0;

        #endregion
        #region Object Properties

        public int Id            { get { return _Id; } }
        public string UserName { get { return _UserName; } }
        public string ComputerName    { get { return _ComputerName; } }
        public string Packagename { get { return _Packagename; } set { _Packagename = value; } }

        public EnumStatus Status    { get { return _Status; } set { _Status = value; } }
        public DateTime StatusDate    { get { return _StatusDate; } set { _StatusDate = value; } }
        public DateTime CreatedDate    { get { return _CreatedDate; } set { _CreatedDate = value; } }
        public bool Deleted    { get { return _Deleted; } set { _Deleted = value; } }
        public DateTime DeletedDate    { get { return _DeletedDate; } set { _DeletedDate = value; } }
        public string DistributeTo { get { return _DistributeTo; } set { _DistributeTo = value; } }

        public string Reason { get { return _Reason; } set { _Reason = value; } }
        public int SoftwareId   { get { return _SoftwareId; } set { _SoftwareId = value; } }
        #endregion
        #region Constructors

        /// <summary>
        /// Only these six values are set here; status, the other dates and DistributeTo keep their
        /// field defaults until assigned.
        /// </summary>
        public OrderItem(int id, string computerName, string userName, DateTime createdDate, String newReason, int newSoftwareId)
        {
            _Id = id;
            _ComputerName = computerName;
            _UserName = userName;
            _CreatedDate = createdDate;
            _Reason = newReason;
            _SoftwareId = newSoftwareId;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Updates the current OrderItem object.
        /// </summary>
        public void Save()
        {
            #region Input validation

            // Same empty-string checks as Order.AddNew; null values get past them.
            if (UserName == "")
                throw new ArgumentException("Missing value for property!", "User Name");
            if (ComputerName == "")
                throw new ArgumentException("Missing value for property!", "Computer Name");
            #endregion

            DateTime _tempCreatedDate = DateTime.Now;
            DateTime _tempStatusDate = DateTime.Now;
            DateTime _tempDeletedDate = DateTime.Now;

            // Each date falls back to now only if its text fails to parse. The default ToString
            // format shows whole seconds, so fractions of a second are dropped in the round trip.
            if (!DateTime.TryParse(CreatedDate.ToString(), out _tempCreatedDate)) _tempCreatedDate = DateTime.Now;
            if (!DateTime.TryParse(StatusDate.ToString(), out _tempStatusDate)) _tempStatusDate = DateTime.Now;
            if (!DateTime.TryParse(DeletedDate.ToString(), out _tempDeletedDate)) _tempDeletedDate = DateTime.Now;

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();
            updateStatement.Table = "[" + TableName + "]";
            updateStatement.SetField(OrderItem.Field.UserName.ToString(), UserName);
            updateStatement.SetField(OrderItem.Field.ComputerName.ToString(), ComputerName);
            updateStatement.SetField(OrderItem.Field.PackageName.ToString(), Packagename);
            updateStatement.SetField(OrderItem.Field.Status.ToString(), Status.ToString());
            updateStatement.SetField(OrderItem.Field.StatusDate.ToString(), _tempStatusDate);
            updateStatement.SetField(OrderItem.Field.CreatedDate.ToString(), _tempCreatedDate);
            updateStatement.SetField(OrderItem.Field.Deleted.ToString(), Deleted);
            // An unset deleted date, read from a NULL column, is written back as NULL.
            updateStatement.SetField(OrderItem.Field.DeletedDate.ToString(), DeletedDate == DateTime.MinValue ? null : (object)_tempDeletedDate);
            updateStatement.SetField(OrderItem.Field.DistributeTo.ToString(), DistributeTo);
            updateStatement.SetField(OrderItem.Field.Reason.ToString(), Reason);
            // A SoftwareId of -1 is written as NULL; any other value, including 0, is written as
            // it is.
            if (SoftwareId == -1)
            updateStatement.SetField(OrderItem.Field.SoftwareId.ToString(), null);
            else
            {
                updateStatement.SetField(OrderItem.Field.SoftwareId.ToString(), SoftwareId);
            }

            // Updates only the row with this object's Id; Id itself is never written.
            updateStatement.AddWhere(new WhereClause(OrderItem.Field.Id.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} {1} updated! (Computer Name: {2} / User Name: {3})", TableName, _Id.ToString(), ComputerName, UserName));
        }

        /// <summary>
        /// Deletes the current OrderItem object.
        /// </summary>
        public void Delete()
        {
            // Delete all Orderlines related to this order
            foreach (OrderlineItem orderline in OrderLine.GetItemsByField(OrderlineItem.Field.OrderId, Comparison.Equals, this.Id))
            {
                // Each line is removed through its own Delete before the order row, so no order
                // line is left pointing at a removed order id.
                orderline.Delete();
            }

            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = "[" + TableName + "]";
            deleteStatement.AddWhere(new WhereClause(OrderItem.Field.Id.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} {1} deleted (Incl. all related software)! (Computer Name: {2} / User Name: {3})", TableName, Id.ToString(), ComputerName, UserName));
        }

        /// <summary>
        /// Walks the order's lines in ascending rank. It returns 0 at once if any line is Declined;
        /// otherwise it returns the Id of the lowest-ranked Pending line, or 0 if no line is
        /// pending. Example: ranks 1 Approved, 2 Pending with Id 17 and 3 Pending with Id 18 give
        /// 17; if rank 3 were Declined, the result would be 0.
        /// </summary>
        public static int GetNextOrderLineIdFromOrderId(int orderId)
        {
            int result = 0;

            // Get the order lines of the order, sorted by rank
            IList<OrderlineItem> orderLinesAll = OrderLine.GetFromOrderId(orderId);
            foreach (OrderlineItem item in orderLinesAll)
            {
                if (item.Status == OrderlineItem.EnumStatus.Declined)
                {
                    // when one of the item is declined, return 0 as the next orderline id
                    return 0;
                }
                if (item.Status == OrderlineItem.EnumStatus.Pending)
                {
                    // Keeps the first pending id but goes on scanning, so a declined line further
                    // on still turns the result into 0.
                    if (result == 0)
                    {
                        result = item.Id;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Maps stored status text to EnumStatus by a case-insensitive name match: "APPROVED" gives
        /// Approved, and empty or unknown text gives Pending.
        /// </summary>
        public static EnumStatus GetEnumStatus(string newEnum)
        {
            if (newEnum.ToLower() == EnumStatus.Approved.ToString().ToLower()) 
                return EnumStatus.Approved;
            else if (newEnum.ToLower() == EnumStatus.Declined.ToString().ToLower())
                return EnumStatus.Declined;
            else if (newEnum.ToLower() == EnumStatus.Pending.ToString().ToLower())
                return EnumStatus.Pending;

            return EnumStatus.Pending;
        }

        #endregion
    }
}
