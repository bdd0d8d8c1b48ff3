/*
 * Holds one user row in memory, is serializable, and implements Interfaces.IDbObject. An instance
 * is made with only its id and filled through the property setters. Save requires a UPN and checks
 * through User.GetItemID that no other row holds it, then writes every column except ID to the row
 * with this id. Delete removes that row by id, and both write a system log entry once the
 * statement has run without throwing.
 */
using System;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Data.SqlClient;

namespace GarneRel.Core.DAL
{
    [Serializable]
    public class UserItem : Interfaces.IDbObject
    {

        #region Interface

        /// <summary>
        /// Member names double as column names, because each ToString() call below puts the member
        /// name into the SQL. Renaming a member therefore renames the column the code writes.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID,
            Name,
			Domain,
			ResourceID,
			UPN,
			UniqueName,
			SID,
            FullName,
            DistinguishedName,
            Mail,
			CloudUserID,
			PrimaryComputer
		}

		/// <summary>
		/// Save and Delete wrap this name in square brackets when they build their statements.
		/// </summary>
		public static readonly string TableName = "User";

		/// <summary>
		/// Created once for the class from GlobalSettings.DBConnString and shared by every instance
		/// for Save and Delete.
		/// </summary>
		private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
		/// <summary>
		/// Read-only from outside; only the constructor sets it, and it is the key that Save and
		/// Delete filter on.
		/// </summary>
		private int _Id = 0;
        private string _Name = string.Empty;
        private string _Domain = string.Empty;
        private string _ResourceID = string.Empty;
        private string _UPN = string.Empty;
        private string _UniqueName = string.Empty;
        private string _SID = string.Empty;
        private string _FullName = string.Empty;
        private string _DistinguishedName = string.Empty;
        private string _Mail = string.Empty;
        private Guid _CloudUserID = Guid.Empty;
        private string _PrimaryComputer = string.Empty;

        public int Id
        {
            get { return _Id; }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                _Name = value;
            }
        }

		public string Domain
		{
			get { return _Domain; }
			set
			{
				_Domain = value;
			}
		}

		public string ResourceID
		{
			get { return _ResourceID; }
			set
			{
				_ResourceID = value;
			}
		}

		public string UPN
		{
			get { return _UPN; }
			set
			{
				_UPN = value;
			}
		}

		public string UniqueName
		{
			get { return _UniqueName; }
			set
			{
				_UniqueName = value;
			}
		}

		public string SID
		{
			get { return _SID; }
			set
			{
				_SID = value;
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

        public string DistinguishedName
        {
            get { return _DistinguishedName; }
            set
            {
                _DistinguishedName = value;
            }
        }

        public string Mail
        {
            get { return _Mail; }
            set
            {
                _Mail = value;
            }
		}

		public Guid CloudUserID
		{
			get { return _CloudUserID; }
			set
			{
				_CloudUserID = value;
			}
		}

		public string PrimaryComputer
		{
			get { return _PrimaryComputer; }
			set
			{
				_PrimaryComputer = value;
			}
		}
		#endregion

		#region Constructor

		public UserItem(int id)
        {
            _Id = id;
        }

        #endregion


        #region Methods

        public void Save()
        {
			if (UPN == "")
				throw new ArgumentException("Missing value for property!", "UPN");

			// The code treats a result of 0 as no row holding this UPN. Example: saving id 12 with
			// a UPN held by row 30 gives 30, which is neither 12 nor 0, so DuplicateNameException
			// is thrown. A result of 12 or 0 lets the save go on.
			int itemId = User.GetItemID(UPN);
			if (itemId != _Id && itemId != 0)
				throw new DuplicateNameException(string.Format("{0} already exists! (UPN: {1})", TableName, UPN));

			UpdateQueryBuilder Query = new UpdateQueryBuilder();
            Query.Table = string.Format("[{0}]", TableName);

			// Every column is rewritten from the current properties, so a property left at its
			// empty default overwrites what the row held.
			Query.SetField(UserItem.Field.Name.ToString(), Name);
			Query.SetField(UserItem.Field.Domain.ToString(), Domain);
			Query.SetField(UserItem.Field.UPN.ToString(), UPN);
			Query.SetField(UserItem.Field.UniqueName.ToString(), UniqueName);
			Query.SetField(UserItem.Field.SID.ToString(), SID);
			Query.SetField(UserItem.Field.ResourceID.ToString(), ResourceID);
			Query.SetField(UserItem.Field.FullName.ToString(), FullName);
			Query.SetField(UserItem.Field.DistinguishedName.ToString(), DistinguishedName);
			Query.SetField(UserItem.Field.Mail.ToString(), Mail);
			// The Guid is stored as its text from ToString, not as a Guid value.
			Query.SetField(UserItem.Field.CloudUserID.ToString(), CloudUserID.ToString());
			Query.SetField(UserItem.Field.PrimaryComputer.ToString(), PrimaryComputer);

			Query.AddWhere(new WhereClause(UserItem.Field.ID.ToString(), Comparison.Equals, Id));

			SqlHelper.ExecuteNonQuery(Query.BuildQuery());
            // If no row has this Id, the update changes nothing and this entry is still written.
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), this.Name));
        }


        public void Delete()
        {
            DeleteQueryBuilder Query = new DeleteQueryBuilder();
            Query.Table = string.Format("[{0}]", TableName);

            // Deletes by Id alone; the object keeps its values afterwards, and the log line uses
            // its UPN.
            Query.AddWhere(new WhereClause(UserItem.Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(Query.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted! (UPN: {2})", TableName, this.Id.ToString(), UPN));
        }


        #endregion

    }
}
