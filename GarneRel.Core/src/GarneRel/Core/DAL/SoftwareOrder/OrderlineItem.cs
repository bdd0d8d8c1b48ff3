using CodeEngine.Framework.QueryBuilder;
using System;
namespace GarneRel.Core.DAL.SoftwareOrder
{
    /// <summary>
    /// Class OrderlineItem.
    /// </summary>
    public class OrderlineItem
    {
        /// <summary>
        /// The SQL helper
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// The table name
        /// </summary>
        public static readonly string TableName = "Orderline";
        /// <summary>
        /// Enum EnumStatus
        /// </summary>
        public enum EnumStatus
        {
            /// <summary>
            /// The pending
            /// </summary>
            Pending,
            /// <summary>
            /// The approved
            /// </summary>
            Approved,
            /// <summary>
            /// The declined
            /// </summary>
            Declined
        }
        /// <summary>
        /// Maps a stored status string back to the enum, ignoring case. Any value that matches no
        /// member, including a misspelling, falls back to Pending rather than throwing. A null
        /// argument throws on ToLower. A new EnumStatus member needs its own branch here, or it
        /// will read back as Pending.
        /// </summary>
        public static EnumStatus GetEnumStatus(string newEnum)
        {
            //Must change this if more == added!
            if (newEnum.ToLower() == EnumStatus.Approved.ToString().ToLower())
            {
                return EnumStatus.Approved;
            }
            else if (newEnum.ToLower() == EnumStatus.Declined.ToString().ToLower())
            {
                return EnumStatus.Declined;
            }
            else if (newEnum.ToLower() == EnumStatus.Pending.ToString().ToLower())
            {
                return EnumStatus.Pending;
            }

            //fallback
            return EnumStatus.Pending;
        }

        /// <summary>
        /// Enum Field
        /// </summary>
        [Flags()]
        public enum Field
        {/// <summary>
        /// The identifier
        /// </summary>
            Id,
            /// <summary>
            /// The approver identifier
            /// </summary>
            ApproverId,
            /// <summary>
            /// The order identifier
            /// </summary>
            OrderId,
            /// <summary>
            /// The status
            /// </summary>
            Status,
            /// <summary>
            /// The status date
            /// </summary>
            StatusDate,
            /// <summary>
            /// The reason
            /// </summary>
            Reason,
            /// <summary>
            /// The rank
            /// </summary>
            Rank,
        }
        #region Attributes
        /// <summary>
        /// The _ identifier
        /// </summary>
        private int _Id = 0;
        /// <summary>
        /// The _ approver identifier
        /// </summary>
        private int _ApproverId = 0;
        /// <summary>
        /// The _ identifier
        /// </summary>
        private int _OrdreId = 0;
        /// <summary>
        /// The _ status
        /// </summary>
        private EnumStatus _Status = EnumStatus.Pending;
        /// <summary>
        /// The _ status date
        /// </summary>
        private DateTime _StatusDate = System.DateTime.MinValue;
        /// <summary>
        /// The _ reason
        /// </summary>
        private String _Reason = "";
        /// <summary>
        /// The _ rank
        /// </summary>
        private int _Rank = 0;
        #endregion
        #region Properties
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        public int Id
        {
            get
            {
                return _Id;
            }
        }
        /// <summary>
        /// Gets the approver identifier.
        /// </summary>
        /// <value>The approver identifier.</value>
        public int ApproverId
        {
            get
            {
                return _ApproverId;
            }
        }
        /// <summary>
        /// Gets or sets the order identifier.
        /// </summary>
        /// <value>The order identifier.</value>
        public int OrdreId
        {
            get
            {
                return _OrdreId;
            }
            set
            {
                _OrdreId = value;
            }
        }
        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>The status.</value>
        public EnumStatus Status
        {
            get
            {
                return _Status;
            }
            set
            {
                _Status = value;
            }
        }
        /// <summary>
        /// Gets or sets the status date.
        /// </summary>
        /// <value>The status date.</value>
        public DateTime StatusDate
        {
            get
            {
                return _StatusDate;
            }
            set
            {
                _StatusDate = value;
            }
        }
        /// <summary>
        /// Gets or sets the reason.
        /// </summary>
        /// <value>The reason.</value>
        public String Reason
        {
            get
            {
                return _Reason;
            }
            set
            {
                _Reason = value;
            }
        }
        /// <summary>
        /// Gets or sets the rank.
        /// </summary>
        /// <value>The rank.</value>
        public int Rank
        {
            get
            {
                return _Rank;
            }
            set
            {
                _Rank = value;
            }
        }
        /// <summary>
        /// Loaded separately from ApproverId. Save never reads it, and setting it does not change
        /// the stored approver.
        /// </summary>
        private ApproverItem _Approver;
        public ApproverItem Approver
        {
            get
            {
                return _Approver;
            }
            set
            {
                _Approver = value;
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Initializes a new instance of the <see cref="OrderlineItem"/> class.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <param name="orderId">The order identifier.</param>
        /// <param name="ApproverId">The approver identifier.</param>
        public OrderlineItem(int id, int orderId, int ApproverId)
        {
            // Id and ApproverId have no setters, so this constructor is the only place they are
            // assigned.
            _Id = id;
            _OrdreId = orderId;
            _ApproverId = ApproverId;
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <exception cref="System.ArgumentException">
        /// Missing value for property! - OrderID
        /// or
        /// Missing value for property! - ApproverId
        /// </exception>
        public void Save()
        {
            // Save only updates an existing row by Id and never inserts. A line built with a zero
            // order or approver id is refused before any SQL is sent.
            if (OrdreId == 0)
                throw new ArgumentException("Missing value for property!", "OrderID");

            if (ApproverId == 0)
                throw new ArgumentException("Missing value for property!", "ApproverId");

            // StatusDate is round-tripped through its string form. A value that fails to parse
            // back is replaced by the current time, so the row always gets a date.
            DateTime date = System.DateTime.Now;
            if (!DateTime.TryParse(StatusDate.ToString(), out date))
                date = System.DateTime.Now;
            UpdateQueryBuilder updateItem = new UpdateQueryBuilder();
            // The table name is bracketed because it is used as a quoted SQL identifier in the
            // built statement.
            updateItem.Table = string.Format("[{0}]", TableName);
            // Column names come from Field member names, so renaming a Field member changes the
            // column the update targets.
            updateItem.SetField(Field.ApproverId.ToString(), ApproverId);
            updateItem.SetField(Field.OrderId.ToString(), OrdreId);
            updateItem.SetField(Field.Status.ToString(), Status.ToString());
            updateItem.SetField(Field.StatusDate.ToString(), date);
            updateItem.SetField(Field.Reason.ToString(), Reason);
            updateItem.SetField(Field.Rank.ToString(), Rank);
            // With Id left at zero, the WHERE clause matches only a row whose Id is zero. The
            // update then changes nothing and still logs success.
            updateItem.AddWhere(new WhereClause(Field.Id.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(updateItem.BuildQuery());

            // The log entry is written after the statement runs. It is skipped if ExecuteNonQuery
            // throws, so a logged update always means the query was sent.
            Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} {1} updated! (SoftwareApproverId: {2} / Order ID: {3})", new String[] { TableName, _Id.ToString(), ApproverId.ToString(), OrdreId.ToString() }));
        }
        /// <summary>
        /// Deletes this instance.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder deleteItem = new DeleteQueryBuilder();
            deleteItem.Table = "[" + TableName + "]";
            // Deletes by Id alone, with no check that the order or approver ids are set.
            deleteItem.AddWhere(new WhereClause(Field.Id.ToString(), CodeEngine.Framework.QueryBuilder.Enums.Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(deleteItem.BuildQuery());

            Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} {1} deleted! (SoftwareApproverId: {2} / Order ID: {3})", new String[] { TableName, Id.ToString(), ApproverId.ToString(), OrdreId.ToString() }));
        }
        #endregion
    }
}
