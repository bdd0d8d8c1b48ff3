/*
 * Reads and inserts rows of the approver table, turning each row into an ApproverItem. Every read
 * overload builds or receives a SelectQueryBuilder and ends in GetAll(SelectQueryBuilder). That
 * method points the query at the bracketed table name, runs it through the shared SqlHelper and
 * maps the columns by the names of ApproverItem.Field. AddNew inserts a row, reads back the new
 * identity and then loads the row again through GetItem, so the returned object holds what the
 * database stored.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL.SoftwareOrder
{

   public class Approver
    {

		/// <summary>
		/// Created once for the class from GlobalSettings.DBConnString and shared by every call
		/// below.
		/// </summary>
		private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
		private static string TableName = ApproverItem.TableName;

		#region Methods

		public static IList<ApproverItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            selectStatement.SelectFromTable("[" + TableName + "]");

            List<ApproverItem> Items = new List<ApproverItem>();

            DataTable Data = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

			foreach (DataRow record in Data.Rows)
            {
                // int.Parse throws if the Id column holds no integer text, for example a DBNull,
                // which ToString turns into an empty string.
                int Id = int.Parse(record[ApproverItem.Field.Id.ToString()].ToString());
                string Username = record[ApproverItem.Field.Username.ToString()].ToString();
                string Fullname = record[ApproverItem.Field.FullName.ToString()].ToString();
                string Domain = record[ApproverItem.Field.Domain.ToString()].ToString();

				ApproverItem Item = new ApproverItem(Id, Username, Fullname, Domain);

                Items.Add(Item);
            }
            Data.Dispose();
            // Callers get a read-only wrapper and cannot add or remove items.
            return Items.AsReadOnly();
        }


        public static IList<ApproverItem> GetAll(ApproverItem.Field orderByField)
        {
            SelectQueryBuilder Query = new SelectQueryBuilder();

            Query.SelectFromTable(TableName);

            Query.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

            return Approver.GetAll(Query);
        }


        public static IList<ApproverItem> GetAll()
        {
            return GetAll(null);
        }


        /// <summary>
        /// Returns null unless exactly one row matches: zero rows and two rows with the same Id
        /// both give null.
        /// </summary>
        public static ApproverItem GetItem(int id)
        {
            SelectQueryBuilder Query = new SelectQueryBuilder();

            Query.AddWhere(ApproverItem.Field.Id.ToString(), Comparison.Equals, id);

            IList<ApproverItem> approvers = GetAll(Query);
            if (approvers.Count == 1)
            {
                return approvers[0];
            }
            else
            {
                return null;
            }
        }


		public static IList<ApproverItem> GetItemsByField(ApproverItem.Field field, Comparison @operator, object compareValue)
		{
			SelectQueryBuilder Query = new SelectQueryBuilder();

			Query.AddWhere(field.ToString(), @operator, compareValue);

			return GetAll(Query);
		}


		public static ApproverItem AddNew(string newUsername, string newFullname, string newDomain)
        {
            // Only the empty string is rejected; a null username passes this check.
            if (newUsername == "")
                throw new ArgumentException("Missing value for parameter!", "Username");

            InsertQueryBuilder Query = new InsertQueryBuilder();
            Query.Table = string.Format("[{0}]", TableName);

			Query.SetField(ApproverItem.Field.Username.ToString(), newUsername);
			Query.SetField(ApproverItem.Field.FullName.ToString(), newFullname);
			Query.SetField(ApproverItem.Field.Domain.ToString(), newDomain);

			// SET NOCOUNT ON stops the insert's row count from coming back, so ExecuteScalar reads
			// the value of SELECT @@IDENTITY, the last identity value made on the connection.
			string sql = "SET NOCOUNT ON" + "\n";
            sql += Query.BuildQuery() + "\n";
            sql += "SELECT @@IDENTITY" + "\n";
            sql += "SET NOCOUNT OFF" + "\n";

            int newId = SqlHelper.ExecuteScalar<int>(sql);
			Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} created! (Username: {1} / Domain: {2})", TableName, newUsername.ToString(), newDomain.ToString()));

            // The row is read back by its new Id; if that read does not find exactly one row, null
            // is returned.
            return GetItem(newId);
        }

        #endregion
    }
}
