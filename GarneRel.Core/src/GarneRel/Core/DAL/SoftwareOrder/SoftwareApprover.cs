/*
 * Manages the SoftwareApprover table, which assigns approvers to a piece of software, each with a
 * rank. SoftwareApprover's static methods build filtered selects that all run through GetAll,
 * which maps rows to SoftwareApproverItem objects and attaches each one's approver through
 * Approver.GetItem. ExistsItem reports whether a given software and approver pair is present, and
 * AddNew inserts a row and reloads it by its identity. A SoftwareApproverItem writes its approver
 * or rank back with Save, or removes its own row with Delete.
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
    public class SoftwareApprover
    {
        /// <summary>
        /// Shared by all SoftwareApprover calls; built once from the GlobalSettings connection
        /// string.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = SoftwareApproverItem.TableName;

        #region Methods

        /// <summary>
        /// Sets the bracketed table, runs the query and builds one SoftwareApproverItem per row,
        /// with its ApproverItem fetched by a separate lookup. A null builder means no filter, and
        /// the returned list is read-only.
        /// </summary>
        public static IList<SoftwareApproverItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + SoftwareApprover.TableName + "]");

            List<SoftwareApproverItem> softwareApprovers = new List<SoftwareApproverItem>();

            DataTable dataTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // All four columns go through int.Parse, so each must hold a whole number.
                int id = int.Parse(dataRow[SoftwareApproverItem.Field.Id.ToString()].ToString());
                int softwareId = int.Parse(dataRow[SoftwareApproverItem.Field.SoftwareId.ToString()].ToString());
                int approverId = int.Parse(dataRow[SoftwareApproverItem.Field.ApproverId.ToString()].ToString());
                int rank = int.Parse(dataRow[SoftwareApproverItem.Field.Rank.ToString()].ToString());
                SoftwareApproverItem softwareApprover = new SoftwareApproverItem(id, softwareId, approverId, rank);
                softwareApprover.Approver = Approver.GetItem(approverId);

                softwareApprovers.Add(softwareApprover);
            }
            dataTable.Dispose();

            return softwareApprovers.AsReadOnly();
        }

        /// <summary>
        /// Returns a collection with all the SoftwareApproverItem objects.
        /// </summary>
        public static IList<SoftwareApproverItem> GetAll(SoftwareApproverItem.Field orderByField)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // The GetAll call below also sets the bracketed table name.
            selectStatement.SelectFromTable(TableName);
            selectStatement.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Returns a collection with all the SoftwareApproverItem objects.
        /// </summary>
        public static IList<SoftwareApproverItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Returns a single SoftwareApproverItem object based on the item's ID.
        /// </summary>
        public static SoftwareApproverItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(SoftwareApproverItem.Field.Id.ToString(), Comparison.Equals, id);

            IList<SoftwareApproverItem> softwareApprover = GetAll(selectStatement);

            // Returns null when no row, or more than one, has this id.
            if (softwareApprover.Count == 1)
                return softwareApprover[0];
            return null;
        }

        /// <summary>
        /// Returns whether a SoftwareApproverItem exists for the given software and approver.
        /// </summary>
        public static bool ExistsItem(int softwareID, int approverId)
        {
            // Both conditions go onto one builder, so only rows for this software and this
            // approver count; any match, even several duplicates, gives true.
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(SoftwareApproverItem.Field.SoftwareId.ToString(), Comparison.Equals, softwareID);
            selectStatement.AddWhere(SoftwareApproverItem.Field.ApproverId.ToString(), Comparison.Equals, approverId);

            IList<SoftwareApproverItem> softwareApprover = GetAll(selectStatement);

            if (softwareApprover.Count > 0)
                return true;
            return false;
        }

        /// <summary>
        /// Returns the SoftwareApproverItem objects matching a field/value.
        /// </summary>
        public static IList<SoftwareApproverItem> GetItemsByField(SoftwareApproverItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Adds a new SoftwareApproverItem object.
        /// </summary>
        public static SoftwareApproverItem AddNew(int newSoftwareId, int newApproverId, int newRank)
        {
            #region Input validation

            // Each of the three values must be nonzero, while negative values pass. Nothing here
            // checks for an existing pair, which ExistsItem can tell beforehand.
            if (newSoftwareId == 0)
                throw new ArgumentException("Missing value for parameter!", "SoftwareId");
            if (newApproverId == 0)
                throw new ArgumentException("Missing value for parameter!", "ApproverId");
            if (newRank == 0)
                throw new ArgumentException("Missing value for parameter!", "Rank");
            #endregion

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = String.Format("[{0}]", TableName);
            insertStatement.SetField(SoftwareApproverItem.Field.SoftwareId.ToString(), newSoftwareId);
            insertStatement.SetField(SoftwareApproverItem.Field.ApproverId.ToString(), newApproverId);
            insertStatement.SetField(SoftwareApproverItem.Field.Rank.ToString(), newRank);

            // NOCOUNT makes the selected identity the batch's only result.
            string query = "SET NOCOUNT ON\n";
            query += insertStatement.BuildQuery() + "\n";
            query += "SELECT @@IDENTITY\n";
            query += "SET NOCOUNT OFF\n";
            
            int newID = SqlHelper.ExecuteScalar<int>(query);
            Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} created! (SoftwareId: {1} / ApproverId: {2})", TableName, newSoftwareId.ToString(), newApproverId.ToString()));

            // Reloads the new row with its approver attached.
            return GetItem(newID);
        }

        #endregion
    }

    /// <summary>
    /// One SoftwareApprover row together with its loaded ApproverItem. Id and SoftwareId are fixed
    /// at construction; ApproverId and Rank can be changed and saved.
    /// </summary>
    public class SoftwareApproverItem
    {
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "SoftwareApprover";

        [System.Flags]
        public enum Field
        {
            /// <summary>
            /// Member names are used directly as column names.
            /// </summary>
            Id = 0, SoftwareId = 1, ApproverId = 2, Rank = 3
        }

        #region Private Fields

        private int _Id = 0;
        private int _SoftwareId = 0;
        private int _ApproverId = 0;
        private int _Rank = 0;
        /// <summary>
        /// Filled by SoftwareApprover.GetAll; Save does not write it, and setting ApproverId does
        /// not reload it.
        /// </summary>
        private ApproverItem _Approver;

        #endregion

        #region Object Properties

        public int Id            { get { return _Id; } }
        public int SoftwareId    { get { return _SoftwareId; } }

        public int ApproverId    { get { return _ApproverId; } set { _ApproverId = value; } }

        public int Rank    { get { return _Rank; } set { _Rank = value; } }

        public ApproverItem Approver { get { return _Approver; } set { _Approver = value; } }

        #endregion
        #region Constructors

        /// <summary>
        /// Leaves Approver null; the GetAll mapping sets it afterwards.
        /// </summary>
        public SoftwareApproverItem(int newId, int newSoftwareId, int newApproverId, int newRank)
        {
            _Id = newId;
            _SoftwareId = newSoftwareId;
            _ApproverId = newApproverId;
            _Rank = newRank;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Updates the current SoftwareApproverItem object.
        /// </summary>
        public void Save()
        {
            #region Input validation

            // Mirrors AddNew's checks, so a row with a zero software id, approver id or rank is
            // never saved.
            if (SoftwareId == 0)
                throw new ArgumentException("Missing value for property!", "SoftwareId");
            if (ApproverId == 0)
                    throw new ArgumentException("Missing value for property!", "ApproverId");
            if (Rank == 0)
                throw new ArgumentException("Missing value for property!", "Rank");
            #endregion

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();
            updateStatement.Table = String.Format("[{0}]", TableName);
            // SoftwareId has no setter, so this writes back the value loaded at construction.
            updateStatement.SetField(SoftwareApproverItem.Field.SoftwareId.ToString(), SoftwareId);
            updateStatement.SetField(SoftwareApproverItem.Field.ApproverId.ToString(), ApproverId);
            updateStatement.SetField(SoftwareApproverItem.Field.Rank.ToString(), Rank);
            // Only the row with this Id is updated.
            updateStatement.AddWhere(new WhereClause(SoftwareApproverItem.Field.Id.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} {1} updated! (SoftwareId: {2} / ApproverId: {3})", TableName, _Id.ToString(), SoftwareId.ToString(), ApproverId.ToString()));
        }

        /// <summary>
        /// Deletes the current SoftwareApproverItem object.
        /// </summary>
        public void Delete()
        {
            // Removes only this row by its Id; the approver and software it pointed to are left in
            // place.
            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = TableName;
            deleteStatement.AddWhere(new WhereClause(SoftwareApproverItem.Field.Id.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} {1} deleted! (SoftwareId: {2} / ApproverId: {3})", TableName, Id.ToString(), SoftwareId.ToString(), ApproverId.ToString()));
        }

        #endregion
    }
}
