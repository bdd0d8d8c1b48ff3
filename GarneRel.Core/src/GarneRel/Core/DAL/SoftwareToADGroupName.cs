/*
 * Manages the link table that pairs AD group IDs with software IDs, and creates the AD group name
 * row a link needs when it is missing. All reads go through GetAll(SelectQueryBuilder), which sets
 * the table and maps each row to an item holding the two IDs; the finders only add WHERE clauses.
 * Adding a link first asks GetSpecificRelation whether the pair exists and throws
 * DuplicateNameException if it does. AddNewRelationWithADGroupName resolves a group name to its ID
 * through ADGroupName.GetByField, inserting the name and polling until it can be read back. The
 * item class updates or deletes the row matching its own pair.
 */
using System;
using System.Collections.Generic;

using System.Data.SqlClient;
using System.Data;
using System.Data.OleDb;

using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums; //for Comparions class
using CodeEngine.Framework.QueryBuilder.Interfaces; //for WhereClause classes

namespace GarneRel.Core.DAL
{
    public class SoftwareToADGroupName
    {
        /// <summary>
        /// The item class declares the same table name separately, so the two values must change
        /// together.
        /// </summary>
        private static string TableName = "SoftwareToADGroup";

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        #region GetAll() methods

        public static List<SoftwareToADGroupNameItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            // The brackets quote the identifier; the builder passed in usually holds only WHERE
            // clauses.
            selectStatement.SelectFromTable("[" + SoftwareToADGroupName.TableName + "]");

            List<SoftwareToADGroupNameItem> list = new List<SoftwareToADGroupNameItem>();
            using (DataTable dataTable = SoftwareToADGroupName.SqlHelper.ExecuteDataTable(selectStatement.BuildQuery()))
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // Column names are literal strings here and match the Field enum names the
                    // item class uses; a DBNull in either column becomes an empty string and
                    // int.Parse throws FormatException.
                    int adgroupId = int.Parse(dataRow["ADGroupID"].ToString());
                    int softwareID = int.Parse(dataRow["SoftwareID"].ToString());
                    SoftwareToADGroupNameItem newItem = new SoftwareToADGroupNameItem(adgroupId, softwareID);
                    list.Add(newItem);
                }
                dataTable.Dispose();
            }
            // Returns a mutable List, unlike the read-only lists returned by the OperatingSystem
            // and SoftwareToDepartment finders.
            return list;
        }
        #endregion

        public static void AddNewRelation(int adID, int collID)
        {
            // The pair check comes before the insert, so an existing link throws
            // DuplicateNameException and nothing is written.
            if (SoftwareToADGroupName.GetSpecificRelation(adID, collID) != null) throw new DuplicateNameException(String.Format("{0} already exists! (ADGroupID: {1} / SoftwareID: {2})", SoftwareToADGroupName.TableName, adID.ToString(), collID.ToString()));
            
            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = String.Format("[{0}]", SoftwareToADGroupName.TableName);
            insertStatement.SetField("ADGroupID", adID);
            insertStatement.SetField("SoftwareID", collID);
            SoftwareToADGroupName.SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            // Logged under the System type at debug level.
            Logging.AddNew(LogType.System, String.Format("{0} created! (ADGroupID: {1} / SoftwareID: {2})", SoftwareToADGroupName.TableName, adID.ToString(), collID.ToString()), LogLevel.Debug);
        }

        public static void AddNewRelationWithADGroupName(string adGroupName, int collID)
        {

            // This first lookup uses the name exactly as given, with an equality comparison.
            IList<ADGroupNameItem> dgResults = ADGroupName.GetByField(ADGroupNameItem.Field.ADGroupName, Comparison.Equals, adGroupName);
            int dgItemID = 0;

            // Exactly one match reuses that group's ID; zero matches or several matches both fall
            // to the insert branch.
            if (dgResults.Count == 1)
            {
                dgItemID = dgResults[0].ID;
                //check if collection id relation (for the specific dg name) already exists
                if (SoftwareToADGroupName.GetSpecificRelation(dgItemID, collID) != null) throw new DuplicateNameException(String.Format("{0} already exists! (ADGroupID: {1} / SoftwareID: {2})", SoftwareToADGroupName.TableName,dgItemID.ToString() , collID.ToString()));
                // AddNewRelation runs the same pair check again before inserting, so the earlier
                // check changes only which call throws.
                AddNewRelation(dgItemID, collID);
            }
            else
            {
                //add the new name to the group list
                InsertQueryBuilder insertADGroup = new InsertQueryBuilder();
                insertADGroup.Table = String.Format("[{0}]", "ADGroupName");
                // New names are stored lowercase, so the read-back below searches for the
                // lowercased name.
                insertADGroup.SetField("ADGroupName", adGroupName.ToLower());
                SoftwareToADGroupName.SqlHelper.ExecuteNonQuery(insertADGroup.BuildQuery());
                //wait for the new insert to have happened
                for (int i = 0; dgResults.Count < 1 && i < 25; dgResults = ADGroupName.GetByField(ADGroupNameItem.Field.ADGroupName, Comparison.Equals, adGroupName.ToLower())) { ++i; System.Threading.Thread.Sleep(100); }

                // The loop above polls. With no rows it sleeps 100 ms, re-queries by the
                // lowercased name and repeats, for at most 25 attempts or about 2.5 seconds. If
                // the first lookup returned several rows, the loop never runs and the first of
                // them is used. If the name is still missing after the last attempt, indexing [0]
                // throws ArgumentOutOfRangeException.
                dgItemID = dgResults[0].ID;
                AddNewRelation(dgItemID, collID);
            }

            // This second entry goes under the Packages log type, in addition to the System entry
            // that AddNewRelation writes.
            Logging.AddNew(LogType.Packages, String.Format("{0} created! (ADGroupID: {1} / SoftwareID: {2})", SoftwareToADGroupName.TableName, dgItemID.ToString(), collID.ToString()), LogLevel.Debug);


        }


        /// <summary>
        /// /// returns a specific relation of a given pair ADGroupID to SoftwareID
        /// </summary>
        /// <param name="adID">ADGroupID</param>
        /// <param name="collID">SoftwareID</param>
        /// <returns>SoftwareToADGroupNameItem</returns>
        public static SoftwareToADGroupNameItem GetSpecificRelation(int adID, int collID)
        {
            // Both conditions go on one builder, so only rows matching both IDs come back.
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere("ADGroupID", Comparison.Equals, adID);
            selectStatement.AddWhere("SoftwareID", Comparison.Equals, collID);
            IList<SoftwareToADGroupNameItem> adGroup = SoftwareToADGroupName.GetAll(selectStatement);
            // Unlike GetItem in the other DAL classes, duplicates do not give null: one or more
            // matching rows return the first.
            if (adGroup.Count == 1 || adGroup.Count > 1)
                return adGroup[0];
            else
                return null;
        }

        /// <summary>
        /// returns a list of SoftwareToADGroupNameItems with the given collection id 
        /// </summary>
        /// <param name="softwareID"></param>
        /// <returns></returns>
        public static IList<SoftwareToADGroupNameItem> GetGroupRelations(int softwareID)
        {
            // Returns every link for one software ID, or an empty list when there is none.
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere("SoftwareID", Comparison.Equals, softwareID);
            return SoftwareToADGroupName.GetAll(selectStatement);
        }
        /// <summary>
        /// checks if the given AD Group Name and a collection id already have a relation
        /// </summary>
        /// <param name="adGroupName"></param>
        /// <param name="collID"></param>
        /// <returns>true if the relation exists</returns>
        public static bool ExistsRelation(string adGroupName, int collID)
        {
            try
            {
                // Same name lookup as in AddNewRelationWithADGroupName, without lowercasing.
                IList<ADGroupNameItem> dgResults = ADGroupName.GetByField(ADGroupNameItem.Field.ADGroupName, Comparison.Equals, adGroupName);
                int dgItemID = 0;

                // When the name does not match exactly one group, dgItemID stays 0 and the query
                // below looks for links with ADGroupID 0.
                if (dgResults.Count == 1)
                {
                    dgItemID = dgResults[0].ID;
                   
                }
                SelectQueryBuilder selectStatement = new SelectQueryBuilder();
                selectStatement.AddWhere("ADGroupID", Comparison.Equals, dgItemID);
                selectStatement.AddWhere("SoftwareID", Comparison.Equals, collID);
                IList<SoftwareToADGroupNameItem> adGroup = SoftwareToADGroupName.GetAll(selectStatement);
                // Any matching row counts, so a duplicated link still gives true.
                if (adGroup.Count > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {

                // Rethrows the same exception unchanged, keeping its stack trace.
                throw;
            }
        }


        /// <summary>
        /// Single-condition filter; the enum member name is used as the column.
        /// </summary>
        public static List<SoftwareToADGroupNameItem> GetByField(SoftwareToADGroupNameItem.Field field, CodeEngine.Framework.QueryBuilder.Enums.Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            return SoftwareToADGroupName.GetAll(selectStatement);
        }

        /// <summary>
        /// Loads the whole group name table into a lookup from name to ID.
        /// </summary>
        private static Dictionary<string, int> GetADGroupNameItems()
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable("[" + "ADGroupName" + "]");

            // Keys compare case-insensitively, so names that differ only in case collide, and Add
            // throws ArgumentException on the second one.
            Dictionary<string, int> dgResults = new Dictionary<string, int>(StringComparer.InvariantCultureIgnoreCase);
            using (DataTable dataTable = SoftwareToADGroupName.SqlHelper.ExecuteDataTable(selectStatement.BuildQuery())) //not being dynamic but returns a dictionary instead
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    int itemId = int.Parse(dataRow["ID"].ToString());
                    string itemValue = dataRow["ADGroupName"].ToString();
                    dgResults.Add(itemValue, itemId);
                }
                dataTable.Dispose();
            }
            return dgResults;
        }
    }

    /// <summary>
    /// One link row identified by its two IDs; both are settable, so Save and Delete act on
    /// whatever pair the properties hold at call time.
    /// </summary>
    public class SoftwareToADGroupNameItem
    {
        public static readonly string TableName = "SoftwareToADGroup";

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        [Flags]
        public enum Field
        {
            ADGroupID,
            SoftwareID,
        }

        private int FK_ADGroupID = 0;
        public int ADGroupID
        {
            get { return FK_ADGroupID; }
            set { FK_ADGroupID = value; }
        }
        private int FK_SoftwareID = 0;
        public int SoftwareID
        {
            get { return FK_SoftwareID; }
            set { FK_SoftwareID = value; }
        }

        public SoftwareToADGroupNameItem(int adgroupID, int softwareID)
        {
            this.FK_ADGroupID = adgroupID;
            this.FK_SoftwareID = softwareID;
        }

        /// <summary>
        /// saves an existing item to the database
        /// </summary>
        public void Save()
        {

            // Throws DuplicateNameException whenever the pair held by the properties already
            // exists in the table.
            SoftwareToADGroupNameItem testItem = SoftwareToADGroupName.GetSpecificRelation(this.ADGroupID, this.SoftwareID);
            if (testItem != null) throw new DuplicateNameException(String.Format("{0} already exists! (ADGroupID: {1} / SoftwareID: {2})", SoftwareToADGroupNameItem.TableName, ADGroupID.ToString(), SoftwareID.ToString()));

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();
            updateStatement.Table = String.Format("[{0}]", SoftwareToADGroupNameItem.TableName);
            updateStatement.SetField(SoftwareToADGroupNameItem.Field.ADGroupID.ToString(), this.ADGroupID);
            updateStatement.SetField(SoftwareToADGroupNameItem.Field.SoftwareID.ToString(), this.SoftwareID);
            // Both WHERE clauses, like both SET values above, come from the current properties.
            updateStatement.AddWhere(new WhereClause(SoftwareToADGroupNameItem.Field.ADGroupID.ToString(), Comparison.Equals, this.ADGroupID));
            updateStatement.AddWhere(new WhereClause(SoftwareToADGroupNameItem.Field.SoftwareID.ToString(), Comparison.Equals, this.SoftwareID));
            SoftwareToADGroupNameItem.SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.System, String.Format("{0} relation updated! (ADGroupID: {1} / SoftwareID: {2})", SoftwareToADGroupNameItem.TableName, this.ADGroupID.ToString(), this.SoftwareID.ToString()), LogLevel.Debug);
        }

        /// <summary>
        /// deletes this relation from database
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = String.Format("[{0}]", SoftwareToADGroupNameItem.TableName);
            // Deletes every row matching both IDs, including any duplicates.
            deleteStatement.AddWhere(new WhereClause(SoftwareToADGroupNameItem.Field.ADGroupID.ToString(), Comparison.Equals, this.ADGroupID));
            deleteStatement.AddWhere(new WhereClause(SoftwareToADGroupNameItem.Field.SoftwareID.ToString(), Comparison.Equals, this.SoftwareID));
            SoftwareToADGroupNameItem.SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.System, String.Format("{0} relation deleted! (ADGroupID: {1} / SoftwareID: {2})", SoftwareToADGroupNameItem.TableName, this.ADGroupID.ToString(), this.SoftwareID.ToString()), LogLevel.Debug);
        }
    }
}
