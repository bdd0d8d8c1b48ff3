using System;
using System.Collections.Generic;
using System.Data;

using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// A collection of ADGroupNameItem objects.
    /// </summary>
    public class ADGroupName
    {
        /// <summary>
        /// SQLHelper instance to provide access to the database          
        /// </summary>
        static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        /// <summary>
        /// The underlying database table name used to store ADGroupName records.             
        /// </summary>
        static string TableName = "ADGroupName";

        // ----------------------------------------------------
        // -- GetAll methods
        // ----------------------------------------------------

        /// <summary>
        /// Get all ADGroupName records.
        /// </summary>
        public static List<ADGroupNameItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // generate the SQL
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();
            // The table name is wrapped in brackets so it is always used as an identifier.
            selectStatement.SelectFromTable("[" + TableName + "]");

            // declare the ADGroupName collection object
            List<ADGroupNameItem> bc = new List<ADGroupNameItem>();

            // execute query
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            // populate the ADGroupName collection
            foreach (DataRow dr in dt.Rows)
            {
                // int.Parse throws on a null or non-numeric ID, and one bad row fails the whole
                // list.
                int ADGroupID = int.Parse(dr[ADGroupNameItem.Field.ID.ToString()].ToString());
                string ADGroupName = dr[ADGroupNameItem.Field.ADGroupName.ToString()].ToString();

                // create a new object
                ADGroupNameItem b = new ADGroupNameItem(ADGroupID, ADGroupName);

                // add it to the collection
                bc.Add(b);
            }
            dt.Dispose();

            // return collection
            return bc;
        }

        /// <summary>
        /// Get all ADGroupName records that match a particular field value.
        /// </summary>
        public static List<ADGroupNameItem> GetByField(ADGroupNameItem.Field field, Comparison @operator, object compareValue)
        {
            // generate the SQL
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // The column name comes from the enum name, so the Field members must match the
            // table's column names exactly.
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            // get all ADGroupName records
            return ADGroupName.GetAll(selectStatement);
        }

        // ----------------------------------------------------
        // -- GetItem methods
        // ----------------------------------------------------

        /// <summary>
        /// Get a single ADGroupName object.
        /// </summary>
        public static ADGroupNameItem GetItem(int adGroupID)
        {
            // generate the SQL
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // Any count other than exactly one, including duplicates, gives null.
            selectStatement.AddWhere(ADGroupNameItem.Field.ID.ToString(), Comparison.Equals, adGroupID);

            // get the ADGroupName record
            List<ADGroupNameItem> col = ADGroupName.GetAll(selectStatement);

            // return ADGroupName
            if (col.Count == 1)
            {
                return col[0]; // return single record                
            }
            else
            {
                // otherwise return null
                return null;
            }
        }
    }

    // ----------------------------------------------------
    // -- ADGroupName item(table) class
    // ----------------------------------------------------

    /// <summary>
    /// Represents a single ADGroupName record.
    /// </summary>
    public class ADGroupNameItem
    {
        /// <summary>
        /// SQLHelper instance to provide access to the database          
        /// </summary>
        static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        /// <summary>
        /// An enum that identifies each database table field.                        
        /// </summary>
        [Flags]
        public enum Field
        {
            /// <summary>
            /// The enum names double as SQL column names. Despite [Flags], ID is 0 and the values
            /// are plain ordinals, not bit flags.
            /// </summary>
            ID = 0,
            ADGroupName
        }

        /// <summary>
        /// The underlying database table name used to store ADGroupName records.             
        /// </summary>
        public static readonly string TableName = "ADGroupName";

        private int _ID = 0;
        private string _Name = "";

        public int ID
        {
            get
            {
                return _ID;
            }

            set
            {
                _ID = value;
            }
        }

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
        /// Creates a new ADGroupName
        /// </summary>
        public ADGroupNameItem(int adgroupID, string name)
        {
            _ID = adgroupID;
            _Name = name;
        }

        /// <summary>
        /// Save any changes made to the ADGroupName.
        /// </summary>
        public void Save()
        {
            //first check if name already exist and has another ID
            IList<ADGroupNameItem> b = ADGroupName.GetByField(ADGroupNameItem.Field.ADGroupName, Comparison.Equals, Name);
            // Uniqueness of the name is checked first: a row with the same name and a different ID
            // rejects the save. The check and the update run separately, so two concurrent saves
            // can both pass it.
            foreach (ADGroupNameItem existing in b)
                if (existing.ID != ID)
                    throw new DuplicateNameException(string.Format("{0} already exists! (ADGroupID: {1} / Name: {2})", TableName, ID.ToString(), Name));

            // generate the SQL
            UpdateQueryBuilder update = new UpdateQueryBuilder();
            // Only an UPDATE is issued, so Save never inserts. With no row for this ID it changes
            // nothing, yet the log still says "updated".
            update.Table = string.Format("[{0}]", TableName);

            // set values
            update.SetField(ADGroupNameItem.Field.ID.ToString(), ID);
            // ID is also written back into the SET list with its current value, because the WHERE
            // clause matches on that same ID.
            update.SetField(ADGroupNameItem.Field.ADGroupName.ToString(), Name);

            update.AddWhere(new WhereClause(ADGroupNameItem.Field.ID.ToString(), Comparison.Equals, ID));

            // execute the query
            SqlHelper.ExecuteNonQuery(update.BuildQuery());

            // log
            Logging.AddNew(LogType.System, string.Format("{0} updated! (ADGroupID: {1} / Name: {2})", TableName, ID.ToString(), Name));
        }

        /// <summary>
        /// Delete ADGroupName
        /// </summary>
        public void Delete()
        {
            // generate the SQL
            DeleteQueryBuilder delete = new DeleteQueryBuilder();
            delete.Table = string.Format("[{0}]", TableName);
            // Deletes by ID only, so the Name on this object plays no part in which row is
            // removed.
            delete.AddWhere(new WhereClause(ADGroupNameItem.Field.ID.ToString(), Comparison.Equals, ID));

            // execute the query
            SqlHelper.ExecuteNonQuery(delete.BuildQuery());

            // log
            Logging.AddNew(LogType.System, string.Format("{0} deleted! (ADGroupID: {1} / Name: {2})", TableName, ID.ToString(), Name));
        }
    }
}
