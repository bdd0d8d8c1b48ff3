/*
 * Reads and creates rows of the DistributionScope table and turns each result row into a
 * DistributionScopeItem. Every lookup builds a SelectQueryBuilder with WHERE or ORDER BY clauses
 * and passes it to GetAll(SelectQueryBuilder), which sets the table, runs the query through the
 * shared SQLHelper and converts the rows. AddNew first checks that no row has the same name and
 * resource type, then inserts, logs and reads the new row back through GetItem. Updates and
 * deletes are done by DistributionScopeItem itself.
 */
using System;
using System.Collections.Generic;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Class has methods for manipulating DistributionScope.
    /// </summary>
    public class DistributionScope
    {
        /// <summary>
        /// One helper per class, built from the global connection string when the type is first
        /// used; every statement in this class goes through it.
        /// </summary>
        static private SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        /// <summary>
        /// Taken from DistributionScopeItem so that both classes address the same table.
        /// </summary>
        static private string TableName = GarneRel.Core.DAL.DistributionScopeItem.TableName;

        /// <summary>
        /// Central read path: every overload and lookup below ends here, so column-mapping changes
        /// belong in this method only. A null builder selects every row.
        /// </summary>
        public static IList<DistributionScopeItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            // Replaces any table the caller set with the bracketed name.
            selectStatement.SelectFromTable("[" + TableName + "]");

            List<DistributionScopeItem> returnValue = new List<DistributionScopeItem>();
            System.Data.DataTable data;
            
            // Create statement
            data = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            // Process each row in the results
            foreach (System.Data.DataRow dr in data.Rows)
            {
                // Get each Item for this row
                int id = int.Parse(dr[DistributionScopeItem.Field.ID.ToString()].ToString());

                // ID and ResourceType go through int.Parse, so a NULL or non-numeric value in
                // either column throws a FormatException and aborts the whole read.
                DistributionScopeItem newItem = new DistributionScopeItem(id);
                newItem.Name = dr[DistributionScopeItem.Field.Name.ToString()].ToString();
                newItem.CollectionID = dr[DistributionScopeItem.Field.CollectionID.ToString()].ToString();
                newItem.Type = dr[DistributionScopeItem.Field.Type.ToString()].ToString();
                newItem.ResourceType = int.Parse(dr[DistributionScopeItem.Field.ResourceType.ToString()].ToString());
                newItem.Filter = dr[DistributionScopeItem.Field.Filter.ToString()].ToString();
                if (dr[DistributionScopeItem.Field.Version.ToString()] != null)
                {
                    // Int32.TryParse writes 0 to tryParse whenever the text fails to parse. An
                    // empty or non-numeric Version therefore reads as 0 and, like a stored 0, is
                    // reported as Version 2, while a stored 3 stays 3.
                    Int32 tryParse = 3;
                    Int32.TryParse(dr[DistributionScopeItem.Field.Version.ToString()].ToString(), out tryParse);
                    if (tryParse == 0)
                        newItem.Version = 2;
                    else
                        newItem.Version = tryParse;
                }
                else
                {
                    newItem.Version = 2;
                }
                // Empty or non-numeric text leaves MemberCount at 0.
                Int32 MemberCount = 0;
                Int32.TryParse(dr[DistributionScopeItem.Field.MemberCount.ToString()].ToString(), out MemberCount);
                newItem.MemberCount = MemberCount;

                // DateTime.TryParse sets the out value to DateTime.MinValue when parsing fails, so
                // an empty LastSummarized reads as MinValue and not as the starting date.
                DateTime LastSummarized = new DateTime(2010,1,1);
                DateTime.TryParse(dr[DistributionScopeItem.Field.LastSummarized.ToString()].ToString(), out LastSummarized);
                newItem.LastSummarized = LastSummarized;

                // Add to the list
                returnValue.Add(newItem);
            }

            // The items hold copied strings and numbers only, so the table can be released once
            // every row is mapped.
            data.Dispose();

            // Callers get a read-only list and cannot add or remove entries, though the items
            // themselves stay mutable.
            return returnValue.AsReadOnly();
        }

        /// <summary>
        /// Sorts ascending on the given column. The table set here is replaced by GetAll with the
        /// bracketed name.
        /// </summary>
        public static IList<DistributionScopeItem> GetAll(DistributionScopeItem.Field orderByField)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.SelectFromTable(TableName);
            qry.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

            return DistributionScope.GetAll(qry);
        }

        public static IList<DistributionScopeItem> GetAll()
        {
            return DistributionScope.GetAll((SelectQueryBuilder)null);
        }

        /// <summary>
        /// Returns the first matching row, or null when none matches.
        /// </summary>
        public static DistributionScopeItem GetItem(int id)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.AddWhere(DistributionScopeItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<DistributionScopeItem> collection = GetAll(qry);

            if (collection.Count > 0)
            {
                return collection[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Uniqueness is checked per name and resource type, so a name alone can match several
        /// rows; the first one returned by the database wins, and with no ORDER BY that order is up
        /// to the database.
        /// </summary>
        public static DistributionScopeItem GetItem(string name)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.AddWhere(DistributionScopeItem.Field.Name.ToString(), Comparison.Equals, name);

            IList<DistributionScopeItem> collection = GetAll(qry);

            if (collection.Count > 0)
            {
                return collection[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Matches on the same name and resource type pair that AddNew and Save treat as unique.
        /// </summary>
        public static DistributionScopeItem GetItem(string name, int resourceType)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.AddWhere(DistributionScopeItem.Field.Name.ToString(), Comparison.Equals, name);
            qry.AddWhere(DistributionScopeItem.Field.ResourceType.ToString(), Comparison.Equals, resourceType);

            IList<DistributionScopeItem> collection = GetAll(qry);

            if (collection.Count > 0)
            {
                return collection[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns 0 for "not found". AddNew treats only a result above 0 as an existing row.
        /// </summary>
        public static int GetItemID(string name, int resourceType)
        {
            var scope = DistributionScope.GetItem(name, resourceType);
            if (scope == null)
                return 0;
            else
                return scope.Id;
        }

        /// <summary>
        /// Adds one WHERE clause with any comparison; the value goes to the builder as given.
        /// </summary>
        public static IList<DistributionScopeItem> GetByField(DistributionScopeItem.Field field, Comparison @operator, Object compareValue)
        {
            SelectQueryBuilder qry = new SelectQueryBuilder();
            qry.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(qry);
        }

        /// <summary>
        /// An empty filter makes the new row a "Collection" scope.
        /// </summary>
        public static DistributionScopeItem AddNew(string name, string collectionId, int resourceType)
        {
            return AddNew(name, collectionId, string.Empty, resourceType);
        }

        /// <summary>
        /// Type is derived from the filter: string.Empty gives "Collection" and any other value
        /// gives "Filter". Only the empty string is rejected for name and collectionId; null
        /// compares unequal to "" and passes, and a null filter yields "Filter".
        /// </summary>
        public static DistributionScopeItem AddNew(string name, string collectionId, string filterExpression, int resourceType)
        {
            string type = "Collection";

            if (name == "")
                throw new ArgumentException("Missing value for parameter!", "Name");
            if (collectionId == "")
                throw new ArgumentException("Missing value for parameter!", "CollectionID");

            if (filterExpression != string.Empty)
                type = "Filter";

            // Check if already exists
            if (DistributionScope.GetItemID(name, resourceType) > 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name));

            InsertQueryBuilder qry = new InsertQueryBuilder();
            qry.Table = string.Format("[{0}]", TableName);

            qry.SetField(DistributionScopeItem.Field.Name.ToString(), name);
            qry.SetField(DistributionScopeItem.Field.CollectionID.ToString(), collectionId);
            qry.SetField(DistributionScopeItem.Field.Type.ToString(), type);
            qry.SetField(DistributionScopeItem.Field.Filter.ToString(), filterExpression);
            qry.SetField(DistributionScopeItem.Field.ResourceType.ToString(), resourceType);
            // New rows are written with Version 3. GetAll reports rows whose Version is 0 or
            // unparsable as 2.
            qry.SetField(DistributionScopeItem.Field.Version.ToString(), 3);


            SqlHelper.ExecuteNonQuery(qry.BuildQuery());

            Logging.AddNew(LogType.System, String.Format("{0} created! (Name: {1} / CollectionID: {2})", TableName, name, collectionId));


            // The insert does not return the new ID, so the row is read back by name and resource
            // type to pick up the ID assigned by the database.
            return DistributionScope.GetItem(name, resourceType);
        }
    }
}
