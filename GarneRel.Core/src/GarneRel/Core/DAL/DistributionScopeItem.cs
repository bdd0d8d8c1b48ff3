/*
 * Holds one DistributionScope row in memory and writes it back. DistributionScope fills instances
 * from query results. Save and Delete issue UPDATE or DELETE statements keyed on the row's ID
 * through this class's own SQLHelper, then write a system log entry. Save reuses
 * DistributionScope.GetItemID so that name and resource type pairs stay unique.
 */
using System;
using System.Collections.Generic;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class DistributionScopeItem
    {
        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        /// <summary>
        /// Stored without brackets; each statement builder here and in DistributionScope adds them.
        /// </summary>
        public static readonly string TableName = "DistributionScope";

        /// <summary>
        /// Each member's ToString() is used as the column name in queries, so renaming a member
        /// changes the column that is read or written.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID,
            Name,
            ResourceType,
            Type,
            Filter,
            CollectionID,
            Version,
            MemberCount,
            LastSummarized
        };

        // We must pre-initialize our values so that
        // we don't get a null when we add stuff to our item
        int _Id = 0;
        string _Name = "";
        string _CollectionID = "";
        string _Type = "";
        string _Filter = "";
        int _ResourceType = 0;
        int _Version = 0;
        int _MemberCount = 0;
        /// <summary>
        /// Holds default(DateTime) until GetAll assigns it. Save writes neither this field nor
        /// MemberCount, so both stay as the database has them.
        /// </summary>
        DateTime _LastSummarized;

        /// <summary>
        /// Builds a new list on each call, so callers may change it freely.
        /// </summary>
        public static List<DistributionScopeItem.Field> SearchFields()
        {
            List<DistributionScopeItem.Field> oList = new List<DistributionScopeItem.Field>();
            oList.Add(DistributionScopeItem.Field.Name);
            oList.Add(DistributionScopeItem.Field.Filter);
            oList.Add(DistributionScopeItem.Field.CollectionID);

            return oList;
        }

        /// <summary>
        /// Lists the same three columns as SearchFields, again as a fresh list.
        /// </summary>
        public static List<DistributionScopeItem.Field> SortFields()
        {
            List<DistributionScopeItem.Field> oList = new List<DistributionScopeItem.Field>();
            oList.Add(DistributionScopeItem.Field.Name);
            oList.Add(DistributionScopeItem.Field.Filter);
            oList.Add(DistributionScopeItem.Field.CollectionID);

            return oList;
        }

        /// <summary>
        /// The constructor is the only place Id is set; the property has no setter.
        /// </summary>
        public DistributionScopeItem(int id)
        {
            _Id = id;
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

        public string CollectionID
        {
            get { return _CollectionID; }
            set { _CollectionID = value; }
        }

        public string Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public int ResourceType
        {
            get { return _ResourceType; }
            set { _ResourceType = value; }
        }
        public string Filter
        {
            get { return _Filter; }
            set { _Filter = value; }
        }

        public int Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public int MemberCount
        {
            get { return _MemberCount; }
            set { _MemberCount = value; }
        }

        public DateTime LastSummarized
        {
            get { return _LastSummarized; }
            set { _LastSummarized = value; }
        }

        /// <summary>
        /// Writes Name, CollectionID, Type, ResourceType, Filter and Version to the row with this
        /// Id. An empty Name is rejected before any query runs.
        /// </summary>
        public void Save()
        {
            // Validate
            if (Name == "")
                throw new ArgumentException("Missing value for property!", "Name");
            // Check if already exists
            int existingID = DistributionScope.GetItemID(this.Name, this.ResourceType);

            // Example: this item has Id 5 and another row, Id 8, has the same name and resource
            // type. GetItemID returns 8, so Save throws. A result of 5 (this row) or 0 (no match)
            // lets the update proceed.
            if (existingID != _Id && existingID != 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, this.Name));

            // Save
            UpdateQueryBuilder qry = new UpdateQueryBuilder();
            qry.Table = string.Format("[{0}]", TableName);

            // Add Values
            qry.SetField(DistributionScopeItem.Field.Name.ToString(), Name);
            qry.SetField(DistributionScopeItem.Field.CollectionID.ToString(), CollectionID);
            qry.SetField(DistributionScopeItem.Field.Type.ToString(), Type);
            qry.SetField(DistributionScopeItem.Field.ResourceType.ToString(), ResourceType);
            qry.SetField(DistributionScopeItem.Field.Filter.ToString(), this.Filter);
            qry.SetField(DistributionScopeItem.Field.Version.ToString(), this.Version);
            // Add where statement
            qry.AddWhere(new WhereClause(DistributionScopeItem.Field.ID.ToString(), Comparison.Equals, Id));

            // If no row has this Id, the UPDATE changes nothing, and the log entry below is still
            // written.
            SqlHelper.ExecuteNonQuery(qry.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} {1} updated! (Name: {2})", TableName, _Id.ToString(), this.Name));
        }

        /// <summary>
        /// Deletes by Id with no existence check. The log message uses the name held in memory.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder qry = new DeleteQueryBuilder();
            qry.Table = string.Format("[{0}]", TableName);
            qry.AddWhere(new WhereClause(DistributionScopeItem.Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(qry.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} {1} completely deleted! (Name: {2})", TableName, this.Id.ToString(), this.Name));
        }
    }
}
