/*
 * Reads and writes rows of the Department table through the CodeEngine query builders and a shared
 * SQLHelper. Every lookup in the static Department class builds a SelectQueryBuilder with one
 * condition and passes it to the private GetAll, which names the table, runs the query and maps
 * each row to a DepartmentItem. Departments form a tree through the Parent column, where 0 marks a
 * root. DepartmentItem writes itself back with Save, which enforces unique names. Delete removes
 * the department's filter and link rows first, then the department row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Data access layer object which contains wrappers for methods related to managing department items
    /// </summary>
    public class Department
    {
        /// <summary>
        /// One helper and one table name are shared by every static method; the table name comes
        /// from DepartmentItem so both classes address the same table.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static string TableName = DepartmentItem.TableName;

        /// <summary>
        /// Returns all department item records
        /// </summary>
        /// <param name="selectStatement">Selection criteria</param>
        /// <returns>Returns a collection of group item records</returns>
        private static IList<DepartmentItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // The caller's builder is changed in place: its table is set here, so callers only add
            // WHERE conditions.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(string.Format("[{0}]", TableName));

            List<DepartmentItem> returnList = new List<DepartmentItem>();

            DataTable returnTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow returnRow in returnTable.Rows)
            {
                int id = int.Parse(returnRow[DepartmentItem.Field.ID.ToString()].ToString());

                DepartmentItem returnItem = new DepartmentItem(id);
                returnItem.Name = returnRow[DepartmentItem.Field.Name.ToString()].ToString();

                // The stored Type is parsed with int.Parse, so a non-numeric value throws; 1
                // becomes Collection and also loads CollectionID, while 0 and any other number,
                // e.g. 2, become Filter and leave CollectionID null.
                switch ((int.Parse(returnRow[DepartmentItem.Field.Type.ToString()].ToString())))
                {
                    case 0: returnItem.Type = DepartmentItem.QueryType.Filter; break;
                    case 1:
                        returnItem.Type = DepartmentItem.QueryType.Collection;
                        returnItem.CollectionID = returnRow[DepartmentItem.Field.CollectionID.ToString()].ToString();
                        break;
                    default: returnItem.Type = DepartmentItem.QueryType.Filter; break;
                }

                // A NULL Parent column gives an empty string, TryParse fails and leaves 0, so such
                // rows read back as root departments.
                int departmentParent = 0;
                int.TryParse(returnRow[DepartmentItem.Field.Parent.ToString()].ToString(), out departmentParent);
                returnItem.Parent = departmentParent;

                returnItem.Description = returnRow[DepartmentItem.Field.Description.ToString()].ToString();

                // FK_FilterID is only assigned when the column parses; otherwise the item keeps 0,
                // which Delete reads as "no filter".
                int FK_FilterID = 0;
                if (int.TryParse(returnRow[DepartmentItem.Field.FK_FilterID.ToString()].ToString(), out FK_FilterID))
                    returnItem.FK_FilterID = FK_FilterID;

                returnList.Add(returnItem);
            }

            // The table is disposed once all rows are copied into items; the list is then wrapped
            // read-only, so callers cannot add or remove entries.
            returnTable.Dispose();

            return returnList.AsReadOnly();
        }

        /// <summary>
        /// Returns all department item records.
        /// </summary>
        /// <returns>Returns a collection of group item records</returns>
        public static IList<DepartmentItem> GetAll()
        {
            return GetAll(null);
        }
        /// <summary>
        /// Returns all non-root department items.
        /// </summary>
        /// <returns>Returns a collection of department items</returns>
        public static IList<DepartmentItem> GetAllNonRoot()
        {
            // Filters with Parent <> 0, leaving out every root department.
            SelectQueryBuilder stmt = new SelectQueryBuilder();
            // The condition compares Parent against 0, the value stored for root groups.
            stmt.AddWhere(DepartmentItem.Field.Parent.ToString(), Comparison.DoesNotEqual, 0);
            return GetAll(stmt);
        }

        /// <summary>
        /// Returns children of the specified parent.
        /// </summary>
        /// <returns>Returns a collection of group item records</returns>
        public static IList<DepartmentItem> GetChildren(DepartmentItem item)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // Matches rows whose Parent equals this item's Id, so only direct children are
            // returned, not deeper descendants.
            int thisID = item.Id;

            selectStatement.AddWhere(DepartmentItem.Field.Parent.ToString(), Comparison.Equals, thisID);

            IList<DepartmentItem> returnList = GetAll(selectStatement);

            return returnList;
        }

        #region GetItem
        /// <summary>
        /// Gets group item with the identifier given.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <returns>Group item</returns>
        public static DepartmentItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(DepartmentItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<DepartmentItem> returnList = GetAll(selectStatement);

            // Exactly one match is required; no match or several matches both yield null.
            if (returnList.Count == 1)
            {
                return returnList[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets group item with the parent identifier given.
        /// </summary>
        /// <param name="id">Identifier</param>
        /// <returns>Group item</returns>
        public static DepartmentItem GetParentItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // Selects by the Parent column, so this returns the single department whose parent is
            // the given id, or null when it has no child or more than one.
            selectStatement.AddWhere(DepartmentItem.Field.Parent.ToString(), Comparison.Equals, id);

            IList<DepartmentItem> returnList = GetAll(selectStatement);

            if (returnList.Count == 1)
            {
                return returnList[0];
            }
            else
            {
                return null;
            }
        }
        public static DepartmentItem GetItem(string Name)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(DepartmentItem.Field.Name.ToString(), Comparison.Equals, Name);

            IList<DepartmentItem> returnList = GetAll(selectStatement);

            // Name lookups also need exactly one row; AddNew and Save keep names unique so a
            // second match should not arise through them.
            if (returnList.Count == 1)
            {
                return returnList[0];
            }
            else
            {
                return null;
            }
        }

        public static IList<DepartmentItem> GetComputerDepartments(ComputerItem computer)
        {
            // Builds a sub-select of DepartmentId values from the ComputerToDepartment link table
            // for this computer's Id.
            SelectQueryBuilder subSelect = new SelectQueryBuilder();
            subSelect.SelectFromTable("ComputerToDepartment");
            subSelect.SelectColumn("DepartmentId");
            subSelect.AddWhere("ComputerId", Comparison.Equals, computer.Id);

            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(TableName);
            // The sub-query text is wrapped in SqlLiteral so it is placed into the IN condition as
            // SQL rather than as a quoted value.
            selectStatement.AddWhere(DepartmentItem.Field.ID.ToString(), Comparison.IN , new SqlLiteral(subSelect.BuildQuery()));

            return GetAll(selectStatement);
        }

        public static IList<DepartmentItem> GetSoftwareDepartments(SoftwareItem software)
        {
            // Same pattern as GetComputerDepartments, using the SoftwareToDepartment link table
            // and the software's Id.
            SelectQueryBuilder subSelect = new SelectQueryBuilder();
            subSelect.SelectFromTable("SoftwareToDepartment");
            subSelect.SelectColumn("DepartmentId");
            subSelect.AddWhere("SoftwareId", Comparison.Equals, software.Id);

            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(TableName);
            selectStatement.AddWhere(DepartmentItem.Field.ID.ToString(), Comparison.IN, new SqlLiteral(subSelect.BuildQuery()));

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Returns the unique identifier related to the group item with the name given.
        /// </summary>
        /// <param name="Name">Name of group item</param>
        /// <returns>Unique identifier</returns>
        public static int GetItemID(string Name)
        {
            // Returns 0 when no single department has this name; AddNew and Save treat 0 as "name
            // is free".
            DepartmentItem ngi = GetItem(Name);

            if (ngi == null)
                return 0;
            else
                return ngi.Id;
        }
        #endregion

        #region AddNew
        /// <summary>
        /// Adds a new group record with the given name, type, parent and optionally a description.
        /// </summary>
        /// <param name="Name"></param>
        /// <param name="Type"></param>
        /// <param name="Parent"></param>
        /// <param name="Description"></param>
        /// <returns>Newly created group item</returns>
        public static DepartmentItem AddNew(string Name, int Type, int Parent, string Description)
        {
            // Only the empty string is rejected at this point.
            if (Name == "") throw new ArgumentException("Missing value for parameter!", "Name");
            // The name is looked up before inserting, so an existing department with this name
            // makes the call throw without writing anything.
            if (GetItemID(Name) > 0) throw new System.Data.DuplicateNameException(string.Format("Group already exists! (Name: {0})", Name));

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = string.Format("[{0}]", TableName);
            insertStatement.SetField(DepartmentItem.Field.Name.ToString(), Name);
            // Type is stored as the raw integer; GetAll later reads 1 as Collection and any other
            // value as Filter.
            insertStatement.SetField(DepartmentItem.Field.Type.ToString(), Type);
            insertStatement.SetField(DepartmentItem.Field.Parent.ToString(), Parent);
            insertStatement.SetField(DepartmentItem.Field.Description.ToString(), Description);

            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("Group created! (Name: {0})", Name));

            // The row is read back by name so the returned item carries the Id assigned by the
            // database; FK_FilterID and CollectionID are not set on insert.
            return GetItem(Name);
        }
        #endregion
    }

    /// <summary>
    /// Class which describes a single department record
    /// </summary>
	public class DepartmentItem
	{
        /// <summary>
        /// SQL fields
        /// </summary>
        [Flags]
        public enum Field
        {
            /// <summary>
            /// Member names double as column names through ToString; every value from 0 to 6 is a
            /// defined member, so each converts to its own name.
            /// </summary>
            ID, Name, Type, Parent, Description, FK_FilterID, CollectionID
        }

        /// <summary>
        /// Filter is 0 and Collection is 1, the same integers Save writes and GetAll switches on.
        /// </summary>
        public enum QueryType { Filter, Collection };

        public static readonly string TableName = "Department";

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        private int _Id = 0;
        private string _Name = string.Empty;
        private QueryType _Type;
        private int _Parent;
        private string _Description = string.Empty;
        private int _FK_FilterID;
        /// <summary>
        /// Stays null unless the row was loaded as a Collection or the property is set.
        /// </summary>
        private string _CollectionID;
        #region Properties
        /// <summary>
        /// Gets the primary key
        /// </summary>
        public int Id
		{
			get
			{
				return _Id;
			}
		}

        /// <summary>
        /// Gets or sets the group name
        /// </summary>
        public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}
        
        /// <summary>
        /// Gets or sets the group type
        /// </summary>
        public QueryType Type
        {
            get
            {
                return _Type;
            }
            set
            {
                _Type = value;
            }
        }

        /// <summary>
        /// Gets or sets the group parent
        /// </summary>
        public int Parent
        {
            get
            {
                return _Parent;
            }
            set
            {
                _Parent = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the item description
        /// </summary>
		public string Description
		{
			get
			{
				return _Description;
			}
			set
			{
				_Description = value;
			}
        }

        public int FK_FilterID
        {
            get
            {
                return _FK_FilterID;
            }
            set
            {
                _FK_FilterID = value;
            }
        }

        public string CollectionID
        {
            get
            {
                return _CollectionID;
            }
            set
            {
                _CollectionID = value;
            }
        }
        #endregion

        /// <summary>
        /// Constructor, sets the unique identifier
        /// </summary>
        /// <param name="id">Unique identifier</param>
        public DepartmentItem(int id)
        {
            _Id = id;
        }

        #region Methods

        /// <summary>
        /// Saves changes made to this department record.
        /// </summary>
        public void Save()
        {
            // An empty name throws before any query runs.
            if (Name == "") throw new ArgumentException("Missing value for property!", "Name");
            // If the name maps to this item's own Id or to nothing, the update proceeds; e.g. item
            // 5 renamed to a name held by item 8 gets itemID 8 and throws.
            int itemID = Department.GetItemID(Name);
            
            if (itemID != _Id && itemID != 0)
                throw new System.Data.DuplicateNameException(string.Format("Group with that name already exists! (Name: {0})", Name));

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();
            updateStatement.Table = string.Format("[{0}]", TableName);
            updateStatement.SetField(DepartmentItem.Field.Name.ToString(), Name);
            // The enum is cast so the column gets 0 or 1, matching the switch in GetAll.
            updateStatement.SetField(DepartmentItem.Field.Type.ToString(), (int)Type);
            updateStatement.SetField(DepartmentItem.Field.Parent.ToString(), Parent);
            updateStatement.SetField(DepartmentItem.Field.Description.ToString(), Description);
            // CollectionID is written for both types, so a Filter department loaded through GetAll
            // writes back null here.
            updateStatement.SetField(DepartmentItem.Field.CollectionID.ToString(), CollectionID);

            //Device collections can't have filters
            if (Type == QueryType.Collection)
                updateStatement.SetField(DepartmentItem.Field.FK_FilterID.ToString(), null);
            else
                updateStatement.SetField(DepartmentItem.Field.FK_FilterID.ToString(), FK_FilterID);

            // Only the row with this item's Id is updated.
            updateStatement.AddWhere(new WhereClause(DepartmentItem.Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("Group with ID {0} updated! (Name: {1})", _Id.ToString(), Name));
        }

        /// <summary>
        /// Deletes this group record.
        /// </summary>
        public void Delete()
        {

            // Cleanup runs before the department row is removed: first the linked filter, then
            // software links, then computer links. Child departments whose Parent is this Id are
            // not changed.
            if (_FK_FilterID != 0)
            {
                // The fetched filter is used directly, so Filter.GetItem must find the referenced
                // filter for Delete to proceed.
                FilterItem softwareViewFilter = Filter.GetItem(_FK_FilterID);
                softwareViewFilter.Delete();
            }

            // Each SoftwareToDepartment link with this DepartmentID is loaded and deleted one by
            // one through its own Delete.
            IList<SoftwareToDepartmentItem> softDepts = SoftwareToDepartment.GetByField(SoftwareToDepartmentItem.Field.DepartmentID, Comparison.Equals, Id);
            foreach (SoftwareToDepartmentItem dept in softDepts)
            {
                dept.Delete();
            }
            // Computer links are removed in one call keyed by this department's Id.
            ComputerToDepartment.ClearDepartmentLinks(Id);            

            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(DepartmentItem.Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            // The log entry uses the in-memory Name and Id, which remain readable after the row is
            // gone.
            Logging.AddNew(LogType.System, string.Format("Group with ID {0} deleted! (Name: {1})", Id.ToString(), Name));
        }
        #endregion
    }
}
