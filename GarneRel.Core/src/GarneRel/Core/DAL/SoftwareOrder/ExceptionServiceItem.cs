/*
 * Holds one exception service row and writes it back. Objects are created with only an id and then
 * filled through the properties, as ExceptionService.GetAll does. Save checks the name against
 * other rows through ExceptionService.GetItemID, then updates every column of the row with this
 * id. Delete removes that row, and both write a log entry after the statement runs.
 */
using System;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL.SoftwareOrder
{
	public class ExceptionServiceItem
	{
		#region Interface

		[Flags]
		public enum Field
		{
			ID,
			ServiceName,
			DisplayName,
			Description,
			Enabled
		}

		public static readonly string TableName = "SO_ExceptionService";

		private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
		/// <summary>
		/// Only the constructor sets this, and it picks the row that Save and Delete affect.
		/// </summary>
		private int _Id = 0;
		private string _ServiceName = string.Empty;
		private string _DisplayName = string.Empty;
		private string _Description = string.Empty;
		private bool _Enabled = false;

		public int Id
		{
			get { return _Id; }
		}

		public string ServiceName
		{
			get { return _ServiceName; }
			set
			{
				_ServiceName = value;
			}
		}

		public string DisplayName
		{
			get { return _DisplayName; }
			set
			{
				_DisplayName = value;
			}
		}

		public string Description
		{
			get { return _Description; }
			set
			{
				_Description = value;
			}
		}

		public bool Enabled
		{
			get { return _Enabled; }
			set
			{
				_Enabled = value;
			}
		}

		#endregion

		#region Constructor

		public ExceptionServiceItem(int id)
		{
			_Id = id;
		}

		#endregion


		#region Methods

		public void Save()
		{
			if (ServiceName == "")
				throw new ArgumentException("Missing value for property!", "ServiceName");

			int itemId = ExceptionService.GetItemID(this.ServiceName);
			// Example: this item has id 5. If the name is free, GetItemID gives 0, and if only
			// this row holds it, 5; both pass. If row 7 holds it, 7 is neither 5 nor 0, so the
			// save throws.
			if (itemId != _Id && itemId != 0)
				throw new DuplicateNameException(string.Format("{0} already exists! (ServiceName: {1})", TableName, ServiceName));

			UpdateQueryBuilder Query = new UpdateQueryBuilder();
			Query.Table = string.Format("[{0}]", TableName);

			Query.SetField(ExceptionServiceItem.Field.ServiceName.ToString(), ServiceName);
			Query.SetField(ExceptionServiceItem.Field.DisplayName.ToString(), DisplayName);

			Query.SetField(ExceptionServiceItem.Field.Description.ToString(), Description);

			// Enabled is written on each save, so a loaded item saved unchanged keeps its state.
			Query.SetField(ExceptionServiceItem.Field.Enabled.ToString(), Enabled);


			Query.AddWhere(new WhereClause(ExceptionServiceItem.Field.ID.ToString(), Comparison.Equals, Id));

			SqlHelper.ExecuteNonQuery(Query.BuildQuery());
			Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (ServiceName: {2})", TableName, _Id.ToString(), ServiceName));
		}


		public void Delete()
		{
			DeleteQueryBuilder Query = new DeleteQueryBuilder();
			Query.Table = string.Format("[{0}]", TableName);

			Query.AddWhere(new WhereClause(ExceptionServiceItem.Field.ID.ToString(), Comparison.Equals, Id));

			SqlHelper.ExecuteNonQuery(Query.BuildQuery());
			Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (ServiceName: {2})", TableName, this.Id.ToString(), ServiceName));
		}


		#endregion

	}
}
