using CodeEngine.Framework.QueryBuilder.Enums;
using CodeEngine.Framework.QueryBuilder;
using System.Collections.Generic;
using System.Data;
using System;

namespace GarneRel.Core.DAL
{
    public class Repository
    {
        /// <summary>
        /// It is possibly to create different SQL queries using the "SQLbuilder" feature to retrive the data
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// This must stay equal to RepositoryItem.TableName, because Save and Delete there write to
        /// that table.
        /// </summary>
        private static string TableName = "Repository";

        public static List<RepositoryItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            //Select fields from table Repository
            selectStatement.SelectFromTable("[" + TableName + "]");

            //Declare the return list
            List<RepositoryItem> returnList = new List<RepositoryItem>();

            // This concatenation logs the builder object itself, not the built SQL text.
            Logging.Trace(LogLevel.Debug, "Repository.cs -> SelectStatement: " + selectStatement);

            //Get a DataTable with the results
            DataTable resultTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow row in resultTable.Rows)
            {
                // Columns here are read by literal name rather than through Field, so renaming one
                // needs a change here too.
                int id = int.Parse(row["ID"].ToString());
                string name = row["Name"].ToString();
                string path = row["RepPath"].ToString();
                RepositoryItem item = new RepositoryItem(id, name, path);

                returnList.Add(item);
            }
            resultTable.Dispose();
            Logging.Trace(LogLevel.Debug, "Repository.cs -> Number of items found: " + returnList.Count);
            // Unlike the other accessors, this returns a mutable List.
            return returnList;
        }

        /// <summary>
        /// Creates a new Repository item.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="path"></param>
        /// <exception cref="System.Data.DuplicateNameException">Item already exists!</exception>
        public static RepositoryItem NewRepository(String name, String path)
        {
            //Dupe checking
            if (GetByField(RepositoryItem.Field.RepPath, Comparison.Equals, path) != null) throw new DuplicateNameException(string.Format("{0} already exists! (Name: {1}/Path: {2})", TableName, name, path));

            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            insertStatement.Table = string.Format("[{0}]", TableName);
            insertStatement.SetField("Name", name);
            insertStatement.SetField("RepPath", path);
            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());

            //Log
            Logging.AddNew(LogType.Settings, string.Format("{0} created! (Name: {1}/Path: {2})", TableName, name, path));

            // The row is read back by path to get its generated ID.
            return GetByField(RepositoryItem.Field.RepPath, Comparison.Equals, path);
        }

        /// <summary>
        /// Retrieves a single Repository item matching the given criteria.
        /// </summary>
        /// <param name="field"></param>
        /// <param name="operator"></param>
        /// <param name="compareValue"></param>
        /// <returns></returns>
        public static RepositoryItem GetByField(RepositoryItem.Field @field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(@field.ToString(), @operator, compareValue);

            List<RepositoryItem> result = GetAll(selectStatement);
            // Zero or several matches both give null, so duplicate rows in the database make the
            // lookup fail.
            if (result.Count == 1) return result[0];
            else return null;
        }

        /// <summary>
        /// Gets the Repository marked as the default when creating a task.
        /// Only one repository can be marked as the CREATE default.
        /// </summary>
        /// <returns></returns>
        public static RepositoryItem GetDefaultCreate()
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // The flag is compared as the text "True", which matches how SetDefaultCreate writes
            // it with bool.ToString().
            selectStatement.AddWhere("DefaultCreate", Comparison.Equals, "True");

            List<RepositoryItem> result = GetAll(selectStatement);
            if (result.Count == 1) return result[0];
            else return null;
        }

        /// <summary>
        /// Gets the Repository marked as the default when importing a task from tasks.xml.
        /// Only one repository can be marked as the IMPORT default.
        /// </summary>
        /// <returns></returns>
        public static RepositoryItem GetDefaultImport()
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere("DefaultImport", Comparison.Equals, "True");

            List<RepositoryItem> result = GetAll(selectStatement);
            if (result.Count == 1) return result[0];
            else return null;
        }

        /// <summary>
        /// Sets a Repository item to the default when creating a task.
        /// Only one Repository item can be marked as the CREATE default.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool SetDefaultCreate(int id, bool defaultOrNot)
        {
            // Any failure, including one in the clearing step, gives false rather than an
            // exception. The clear and the set are not done in one transaction, so the old default
            // can end up cleared while the new one is not set.
            try
            {
                // Need to clear existing record
                if (defaultOrNot)
                {
                    // The current default is cleared first so that only one row carries the flag.
                    // Setting false skips this step and only clears the given row.
                    RepositoryItem curDefault = GetDefaultCreate();
                    if (curDefault != null)
                    {
                        UpdateQueryBuilder clearQuery = new UpdateQueryBuilder();
                        clearQuery.Table = string.Format("[{0}]", TableName);
                        // The flag is written as "False" or "True" text, which is what
                        // GetDefaultCreate compares against.
                        clearQuery.SetField("DefaultCreate", false.ToString());
                        clearQuery.AddWhere(new WhereClause(RepositoryItem.Field.ID.ToString(), Comparison.Equals, curDefault.ID));
                        SqlHelper.ExecuteNonQuery(clearQuery.BuildQuery());
                    }
                }

                UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();
                updateStatement.Table = string.Format("[{0}]", TableName);
                updateStatement.SetField("DefaultCreate", defaultOrNot.ToString());
                updateStatement.AddWhere(new WhereClause(RepositoryItem.Field.ID.ToString(), Comparison.Equals, id));
                SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets a Repository item to the default when importing a task from tasks.xml.
        /// Only one Repository item can be marked as the IMPORT default.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool SetDefaultImport(int id, bool defaultOrNot)
        {
            // This mirrors SetDefaultCreate for the DefaultImport column, with the same rules:
            // failure gives false, and the two updates are not atomic.
            try
            {
                // Need to clear existing record
                if (defaultOrNot)
                {
                    // The existing import default is cleared first to keep at most one row
                    // flagged.
                    RepositoryItem curDefault = GetDefaultImport();
                    if (curDefault != null)
                    {
                        UpdateQueryBuilder clearQuery = new UpdateQueryBuilder();
                        clearQuery.Table = string.Format("[{0}]", TableName);
                        clearQuery.SetField("DefaultImport", false.ToString());
                        clearQuery.AddWhere(new WhereClause(RepositoryItem.Field.ID.ToString(), Comparison.Equals, curDefault.ID));
                        SqlHelper.ExecuteNonQuery(clearQuery.BuildQuery());
                    }
                }

                UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();
                updateStatement.Table = string.Format("[{0}]", TableName);
                updateStatement.SetField("DefaultImport", defaultOrNot.ToString());
                updateStatement.AddWhere(new WhereClause(RepositoryItem.Field.ID.ToString(), Comparison.Equals, id));
                SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Holds one Repository row. Its ID is settable, unlike the Id of the other items.
    /// </summary>
    public class RepositoryItem
    {

        [Flags]
        public enum Field
        {
            ID = 0,
            Name,
            RepPath
        }

        /// <summary>
        /// This table name matches Repository's private TableName; both must refer to the same
        /// table.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "Repository";

        #region Attributes
        private int _ID = 0;
        private string _Name = "";
        private string _RepPath = "";
        #endregion

        /// <summary>
        /// Property definition
        /// </summary>
        #region public properties
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string RepPath
        {
            get { return _RepPath; }
            set { _RepPath = value; }
        }
        #endregion

        public RepositoryItem(int ID, string name, string path)
        {
            this._ID = ID;
            this._Name = name;
            this._RepPath = path;
        }

        /// <summary>
        /// Saves a Repository item into the DB.
        /// </summary>
        /// <exception cref="System.Data.DuplicateNameException">Item already exists!</exception>
        public void Save()
        {
            // Duplication test
            RepositoryItem existing = Repository.GetByField(Field.RepPath, Comparison.Equals, RepPath);
            // Saving under the item's own path is allowed; a clash is only with another row's
            // path.
            if (existing != null && existing.ID != ID)
            {
                throw new DuplicateNameException(string.Format("{0} already exists! (Name: {1}/Path: {2})", TableName, Name, RepPath));
            }

            UpdateQueryBuilder updateStatement = new UpdateQueryBuilder();

            updateStatement.Table = string.Format("[{0}]", TableName);

            // The Default flags are not written here; they change only through SetDefaultCreate
            // and SetDefaultImport.
            updateStatement.SetField(Field.Name.ToString(), Name);
            updateStatement.SetField(Field.RepPath.ToString(), RepPath);

            updateStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, ID));

            //Execute the update
            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());

            //Log
            Logging.AddNew(LogType.Settings, string.Format("{0} updated! (Name: {1}/Path: {2})", TableName, Name, RepPath), LogLevel.Information);
        }

        /// <summary>
        /// Deletes a Repository item from the DB.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, ID));

            //Execute the delete statement
            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());

            //Log
            Logging.AddNew(LogType.Settings, string.Format("{0} deleted! (Name: {1}/Path: {2})", TableName, Name, RepPath), LogLevel.Information);
        }
    }
}
