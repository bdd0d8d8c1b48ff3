/*
 * Reads and inserts rows of the exception service table as ExceptionServiceItem objects. Every
 * lookup goes through GetAll(SelectQueryBuilder), which sets the bracketed table, runs the query
 * and maps each row by the Field member names. Services are found either by ID or by ServiceName.
 * GetItemID turns a name lookup into an id, with 0 for no single match, and AddNew uses it to
 * refuse a duplicate name before inserting.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL.SoftwareOrder
{
	public class ExceptionService
	{
		private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
		private static string TableName = ExceptionServiceItem.TableName;

		public static IList<ExceptionServiceItem> GetAll(SelectQueryBuilder selectStatement)
		{
			if (selectStatement == null)
				selectStatement = new SelectQueryBuilder();

			selectStatement.SelectFromTable("[" + TableName + "]");

			List<ExceptionServiceItem> Items = new List<ExceptionServiceItem>();

			DataTable Data = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

			foreach (DataRow record in Data.Rows)
			{
				int Id = int.Parse(record[ExceptionServiceItem.Field.ID.ToString()].ToString());
				ExceptionServiceItem Item = new ExceptionServiceItem(Id);
				Item.ServiceName = record[ExceptionServiceItem.Field.ServiceName.ToString()].ToString();
				Item.DisplayName = record[ExceptionServiceItem.Field.DisplayName.ToString()].ToString();
				Item.Description = record[ExceptionServiceItem.Field.Description.ToString()].ToString();
				// bool.Parse accepts the "True" or "False" text that a boolean column gives
				// through ToString, and throws on anything else, including the empty string from
				// DBNull.
				Item.Enabled = bool.Parse(record[ExceptionServiceItem.Field.Enabled.ToString()].ToString());

				Items.Add(Item);
			}
			Data.Dispose();
			return Items.AsReadOnly();
		}


		public static IList<ExceptionServiceItem> GetAll()
		{
			return GetAll(null);
		}


		public static ExceptionServiceItem GetItem(int id)
		{
			SelectQueryBuilder Query = new SelectQueryBuilder();

			Query.AddWhere(ExceptionServiceItem.Field.ID.ToString(), Comparison.Equals, id);

			IList<ExceptionServiceItem> services = GetAll(Query);
			if (services.Count == 1)
			{
				return services[0];
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// As with the id lookup, null comes back both for zero matches and when the name appears
		/// on more than one row.
		/// </summary>
		public static ExceptionServiceItem GetItem(string ServiceName)
		{
			SelectQueryBuilder Query = new SelectQueryBuilder();

			Query.AddWhere(ExceptionServiceItem.Field.ServiceName.ToString(), Comparison.Equals, ServiceName);

			IList<ExceptionServiceItem> services = GetAll(Query);
			if (services.Count == 1)
			{
				return services[0];
			}
			else
			{
				return null;
			}
		}


		/// <summary>
		/// 0 stands for no single row with this name, since GetItem returns null both when the name
		/// is missing and when it is duplicated.
		/// </summary>
		public static int GetItemID(string ServiceName)
		{
			ExceptionServiceItem item = GetItem(ServiceName);
			if (item == null)
				return 0;
			else
				return item.Id;
		}


		public static ExceptionServiceItem AddNew(string ServiceName, string DisplayName, string Description)
		{
			if (ServiceName == "")
				throw new ArgumentException("Missing value for parameter!", "ServiceName");

			// Example: if the name already sits on row 4, GetItemID returns 4, and the insert is
			// refused with DuplicateNameException.
			if (GetItemID(ServiceName) > 0)
				throw new DuplicateNameException(string.Format("{0} already exists! (ServiceName: {1})", TableName, ServiceName));

			InsertQueryBuilder Query = new InsertQueryBuilder();
			Query.Table = string.Format("[{0}]", TableName);

			Query.SetField(ExceptionServiceItem.Field.ServiceName.ToString(), ServiceName);
			Query.SetField(ExceptionServiceItem.Field.DisplayName.ToString(), DisplayName);
			Query.SetField(ExceptionServiceItem.Field.Description.ToString(), Description);

			// New services always start enabled.
			Query.SetField(ExceptionServiceItem.Field.Enabled.ToString(), true);

			SqlHelper.ExecuteNonQuery(Query.BuildQuery());
			Logging.AddNew(LogType.System, string.Format("{0} created! (ServiceName: {1})", TableName, ServiceName));

			// The insert returns no id, so the row is read back by the name that was just checked
			// as unused.
			return GetItem(ServiceName);
		}
	}
}
