/*
 * Holds one approver row in memory and writes changes back to it. Values come in through the
 * constructor, as Approver.GetAll passes them. Save updates Username, FullName and Domain of the
 * row whose Id matches, Delete removes that row, and each writes a log entry afterwards.
 */
using System;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL.SoftwareOrder
{
    public class ApproverItem
    {

		#region Interface

		[Flags]
		public enum Field
        {
            Id,
            Username,
			FullName,
			Domain
		}

		/// <summary>
		/// Approver also reads this as its table name, so both classes address the same table.
		/// </summary>
		public static readonly string TableName = "Approver";

		private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
		/// <summary>
		/// Id has no setter; the constructor sets it once, and it chooses the row that Save and
		/// Delete change.
		/// </summary>
		private int _Id = 0;
		private string _Username = "";
		private string _FullName = "";
		private string _Domain = "";
		public int Id
        {
            get { return _Id; }
        }

        public string Username
        {
            get { return _Username; }
            set
            {
                _Username = value;
            }
        }

		public string FullName
		{
			get { return _FullName; }
			set
			{
				_FullName = value;
			}
		}

		public string Domain
		{
			get { return _Domain; }
			set { _Domain = value; }
		}
		#endregion

		#region Constructor

		public ApproverItem(int newId, string newUsername, string newFullname, string newDomain)
        {
            _Id = newId;
            _Username = newUsername;
			_FullName = newFullname;
			_Domain = newDomain;
		}

		#endregion

		#region Methods

		public void Save()
        {
            // Both Username and FullName must be non-empty before the update is built; Domain is
            // not checked, and null values pass these checks.
            if (Username == "")
                throw new ArgumentException("Missing value for property!", "Username");

			if (FullName == "")
				throw new ArgumentException("Missing value for property!", "FullName");

			UpdateQueryBuilder Query = new UpdateQueryBuilder();
            Query.Table = string.Format("[{0}]", TableName);

			Query.SetField(ApproverItem.Field.Username.ToString(), Username);
			Query.SetField(ApproverItem.Field.FullName.ToString(), FullName);
			Query.SetField(ApproverItem.Field.Domain.ToString(), Domain);

			Query.AddWhere(new WhereClause(ApproverItem.Field.Id.ToString(), Comparison.Equals, Id));

			// The log entry is written only if the update returns without throwing. If no row has
			// this Id, the update changes nothing and the entry is still written.
			SqlHelper.ExecuteNonQuery(Query.BuildQuery());
			Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} {1} updated! (Username: {2} / Domain: {3})", TableName, _Id.ToString(), Username.ToString(), Domain.ToString()));
        }


        public void Delete()
        {
            DeleteQueryBuilder Query = new DeleteQueryBuilder();
            Query.Table = TableName;

            Query.AddWhere(new WhereClause(SoftwareApproverItem.Field.Id.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(Query.BuildQuery());
			Logging.AddNew(LogType.SoftwareOrder, string.Format("{0} {1} deleted! (Username: {2} / FullName: {3})", TableName, this.Id.ToString(), Username.ToString(), FullName.ToString()));
        }

		#endregion

	}
}
