/*
 * Holds one Domain row and writes changes back. Domain builds instances from query results and
 * copies the password as read into _StoredPwd. Save compares UserPwd against that copy to decide
 * whether to encrypt it with DPAPICrypt before the UPDATE by ID. Save and Delete pick the "DEV_"
 * table in development mode, log, and clear both domain caches so that Domain.GetAll reloads.
 */
using System;
using System.Collections.Generic;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
namespace GarneRel.Core.DAL
{
    public class DomainItem
    {
        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        /// <summary>
        /// Kept without the "DEV_" prefix; each statement adds the prefix itself in development
        /// mode.
        /// </summary>
        public static readonly string TableName = "Domain";

        /// <summary>
        /// Each member's ToString() is used as the column name.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID,
            Name,
            NetBiosName,
            UserName,
            UserPwd,
            CreatedDate
        };

        // We must pre-initialize our values so that
        // we don't get a null when we add stuff to our DomainItem
        int _Id = 0;
        string _Name = "";
        string _NetBiosName = "";
        string _UserName = "";
        /// <summary>
        /// Holds the stored text as read by Domain until a caller assigns a new plain value.
        /// </summary>
        string _UserPwd = "";
        // The encrypted password as GetAll read it from the database.
        internal string _StoredPwd = "";
        /// <summary>
        /// DateTime.MinValue only until the constructor assigns the real date.
        /// </summary>
        DateTime _CreatedDate = DateTime.MinValue;

        /// <summary>
        /// Builds a fresh list each call; UserPwd is not searchable.
        /// </summary>
        public static List<DomainItem.Field> SearchFields()
        {
            List<DomainItem.Field> oList = new List<DomainItem.Field>();
            oList.Add(DomainItem.Field.Name);
            oList.Add(DomainItem.Field.NetBiosName);
            oList.Add(DomainItem.Field.UserName);

            return oList;
        }

        /// <summary>
        /// Same as SearchFields plus CreatedDate.
        /// </summary>
        public static List<DomainItem.Field> SortFields()
        {
            List<DomainItem.Field> oList = new List<DomainItem.Field>();
            oList.Add(DomainItem.Field.Name);
            oList.Add(DomainItem.Field.NetBiosName);
            oList.Add(DomainItem.Field.UserName);
            oList.Add(DomainItem.Field.CreatedDate);

            return oList;
        }

        /// <summary>
        /// ID and creation date are fixed here and have no setters; Save does not write
        /// CreatedDate.
        /// </summary>
        public DomainItem(int id, DateTime createdDate)
        {
            _Id = id;
            _CreatedDate = createdDate;
        }

        public int Id
        {
            get { return _Id; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string NetBiosName
        {
            get { return _NetBiosName; }
            set { _NetBiosName = value; }
        }

        public string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        /// <summary>
        /// Assigning text equal to the loaded value counts as "unchanged", and Save writes it back
        /// without encrypting it.
        /// </summary>
        public string UserPwd
        {
            get { return _UserPwd; }
            set { _UserPwd = value; }
        }

        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
        }

        /// <summary>
        /// Writes the fields back under this ID and encrypts a newly set password on the way in. Name and
        /// NetBIOS name must each be unused by any other row.
        /// </summary>
        public void Save()
        {
            // Validate
            if (Name == "")
                throw new ArgumentException("Missing value for property!", "Name");
            // As with Name, only the empty string is rejected here; null passes.
            if (NetBiosName == "")
                throw new ArgumentException("Missing value for property!", "NetBiosName");
            // Check if already exists
            int existingID = GarneRel.Core.DAL.Domain.GetItemID(this.Name);
            // Example: this item has Id 3 and another row, Id 7, has the same name. GetItemID
            // returns 7 and Save throws. A result of 3 or 0 passes.
            if (existingID != _Id && existingID != 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, this.Name));

            // Compares IDs directly, so this row keeping its own NetBIOS name is allowed.
            DomainItem existingDI = GarneRel.Core.DAL.Domain.GetItemByNetBiosName(this.NetBiosName);
            if (existingDI != null)
                if (existingDI.Id != _Id)
                    throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (NetBiosName: {1})", TableName, this.NetBiosName));


            // Save
            UpdateQueryBuilder qry = new UpdateQueryBuilder();
            // Same "DEV_" rule as in Domain.GetAll.
            if (Settings.DevelopmentMode)
                qry.Table = string.Format("[{0}]", TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName);
            else
                qry.Table = string.Format("[{0}]", TableName);

            // Add Values
            qry.SetField(DomainItem.Field.Name.ToString(), Name);
            qry.SetField(DomainItem.Field.NetBiosName.ToString(), NetBiosName);
            qry.SetField(DomainItem.Field.UserName.ToString(), UserName);
            // A password set since loading is encrypted; the stored encrypted text from GetAll is
            // written back as it is.
            qry.SetField(DomainItem.Field.UserPwd.ToString(), UserPwd == _StoredPwd ? UserPwd : DPAPICrypt.Encrypt(UserPwd));

            // Add where statement
            qry.AddWhere(new WhereClause(DomainItem.Field.ID.ToString(), Comparison.Equals, Id));

            // If no row has this Id, nothing is updated, and logging and cache clearing still
            // follow.
            SqlHelper.ExecuteNonQuery(qry.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), this.Name));

            //Clear cache
            Caching.Remove(Caching.OBJECT_TYPE.CMPDomains, "SYSTEM");
            // Also drops the raw-table entry, so the next GetAll rebuilds both caches from the
            // database.
            Caching.RemoveCustom("Domains", "SYSTEM");
        }

        /// <summary>
        /// Deletes by Id with no existence check, then logs and clears both caches the same way
        /// Save does.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder qry = new DeleteQueryBuilder();
            if (Settings.DevelopmentMode)
                qry.Table = string.Format("[{0}]", TableName.StartsWith("DEV_") ? TableName : "DEV_" + TableName);
            else
                qry.Table = string.Format("[{0}]", TableName);
            qry.AddWhere(new WhereClause(DomainItem.Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(qry.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} {1} completely deleted! (Name: {2})", TableName, this.Id.ToString(), this.Name));


            //Clear cache
            Caching.Remove(Caching.OBJECT_TYPE.CMPDomains, "SYSTEM");
            Caching.RemoveCustom("Domains", "SYSTEM");
        }
    }
}
