/*
 * Reads and writes rows of the OSDNumberSerie table as SQL text run through a SQLHelper built from
 * GlobalSettings.DBConnString. The static OSDNumberSeries class does the reading: GetItem by id or
 * by name and GetItemID all build a WHERE condition and pass it to GetAll(where, orderBy), which
 * maps each DataRow into an OSDNumberSerie. OSDNumberSerie holds one row. Its Save first calls
 * OSDNumberSeries.GetItemID to reject a Name already used by another row, then issues an UPDATE or
 * INSERT depending on whether Id is 0, and after an insert looks the row up by name again to learn
 * its new Id.
 */
using System;
using System.Collections.Generic;
using CodeEngine.Framework.QueryBuilder;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Represents items in OSDNumberSerie table
    /// </summary>
    public class OSDNumberSeries
    {
        #region Member variables
        /// <summary>
        /// Created once, when the class is first used, and shared by every static query in
        /// OSDNumberSeries.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        #endregion

        /// <summary>
        /// Constructor for class
        /// </summary>
        public OSDNumberSeries()
        {
        }

        #region GetAll()
        /// <summary>
        /// Gets all items matching specified SQL where statement.
        /// </summary>
        /// <param name="sqlWhereStatement">SQL specified where statement</param>
        /// <param name="sqlOrderByStatement">SQL specified order by statement</param>
        /// <returns>List</returns>
        public static IList<OSDNumberSerie> GetAll(string sqlWhereStatement, string sqlOrderByStatement)
        {
            // Only SqlException is caught and rethrown as a plain Exception carrying its message;
            // a FormatException from parsing a column below passes out unchanged.
            try
            {
                string strQuery = @"SELECT * FROM OSDNumberSerie WITH (NOLOCK)";
                // The condition is appended verbatim, so callers pass complete SQL with values
                // already quoted, as GetItem does; an empty string means no filter.
                if (sqlWhereStatement != "")
                    strQuery += " WHERE " + sqlWhereStatement;

                // With no order given the rows come back sorted by Name ascending, so the query
                // always ends with an ORDER BY.
                if (sqlOrderByStatement == "")
                    sqlOrderByStatement = "Name ASC";

                strQuery += " ORDER BY " + sqlOrderByStatement;

                System.Data.DataTable dtb = SqlHelper.ExecuteDataTable(strQuery.Trim());
                List<OSDNumberSerie> objDocuments = new List<OSDNumberSerie>();
                foreach (System.Data.DataRow rowDocument in dtb.Rows)
                {
                    // Every column goes through ToString and then a parse, so a null ID,
                    // CreatedDate, StartNumber or EndNumber becomes "" and makes int.Parse or
                    // DateTime.Parse throw; CreatedDate text is read with the current culture's
                    // date rules.
                    int itmID = int.Parse(rowDocument["ID"].ToString());
                    DateTime itmCreatedDate = DateTime.Parse(rowDocument["CreatedDate"].ToString());

                    // Id and CreatedDate go through the constructor because their properties have
                    // no setters; null text columns become "" because DBNull.ToString returns an
                    // empty string.
                    OSDNumberSerie itmOSDNumberSerie = new OSDNumberSerie(itmID, itmCreatedDate);
                    itmOSDNumberSerie.Name = rowDocument["Name"].ToString();
                    itmOSDNumberSerie.Description = rowDocument["Description"].ToString();
                    itmOSDNumberSerie.StartNumber = int.Parse(rowDocument["StartNumber"].ToString());
                    itmOSDNumberSerie.EndNumber = int.Parse(rowDocument["EndNumber"].ToString());
                    itmOSDNumberSerie.Owner = rowDocument["Owner"].ToString();

                    objDocuments.Add(itmOSDNumberSerie);
                }

                // Callers get a read-only wrapper, so Add or Remove on the result throws
                // NotSupportedException.
                return objDocuments.AsReadOnly();
            }
            catch (System.Data.SqlClient.SqlException objSqlEx)
            {
                throw new Exception("Failed to execute query. Error: " + objSqlEx.Message);
            }
        }

        /// <summary>
        /// Gets all items
        /// </summary>
        /// <returns>List</returns>
        public static IList<OSDNumberSerie> GetAll()
        {
            // Empty strings select every row, ordered by Name.
            return GetAll("", "");
        }
        #endregion

        #region GetItem()
        /// <summary>
        /// Gets specified item
        /// </summary>
        /// <param name="id">The ID of the requested item.</param>
        /// <returns>OSDNumberSerie</returns>
        public static OSDNumberSerie GetItem(int id)
        {
            // The int is written straight into the condition, e.g. id 7 gives "ID = 7".
            string strWhere = "ID = " + id.ToString();
            IList<OSDNumberSerie> objOSDNumberSeries = GetAll(strWhere, "");
            // Both no match and more than one match return null, so a caller cannot tell them
            // apart.
            if (objOSDNumberSeries.Count == 1)
            {
                return objOSDNumberSeries[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Gets specified item
        /// </summary>
        /// <param name="name">The name of the requested item.</param>
        /// <returns>OSDNumberSerie</returns>
        public static OSDNumberSerie GetItem(string name)
        {
            string strWhere = "Name = '{0}'";
            // Single quotes are doubled before the value is wrapped in quotes, e.g. O'Neil becomes
            // Name = 'O''Neil'; a null name throws at Replace.
            strWhere = String.Format(strWhere, name.Replace("'", "''"));
            IList<OSDNumberSerie> objOSDNumberSeries = GetAll(strWhere, "");
            if (objOSDNumberSeries.Count == 1)
            {
                return objOSDNumberSeries[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Gets specified item ID
        /// </summary>
        /// <param name="name">The name of the requested item.</param>
        /// <returns>int</returns>
        public static int GetItemID(string name)
        {
            // Returns 0 when no single row has this name; Save reads 0 as "no conflict", so this
            // relies on stored IDs never being 0.
            OSDNumberSerie OSDNumberSeries = GetItem(name);
            if (OSDNumberSeries == null)
                return 0;
            else
                return OSDNumberSeries.Id;
        }

        #endregion
    }

    /// <summary>
    /// Represents a single item in OSDNumberSerie table
    /// </summary>
    public class OSDNumberSerie
    {
        /// <summary>
        /// 0 marks an instance not yet stored: Save inserts while it is 0 and updates once it holds
        /// a row's ID.
        /// </summary>
        private int _Id = 0;
        private string _Name = "";
        private string _Description = "";
        private int _StartNumber = 0;
        private int _EndNumber = 0;
        private DateTime _CreatedDate = DateTime.MinValue;
        private string _Owner = "";
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        #region Properties

        /// <summary>
        /// The Id of this OSDNumberSerie.
        /// </summary>
        public int Id
        {
            // No setter, so only the constructor and Save after an insert change it.
            get { return _Id; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public int StartNumber
        {
            get { return _StartNumber; }
            set { _StartNumber = value; }
        }

        public int EndNumber
        {
            get { return _EndNumber; }
            set { _EndNumber = value; }
        }

        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
        }

        public string Owner
        {
            get { return _Owner; }
            set { _Owner = value; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// Constructor for class OSDNumberSerie
        /// </summary>
        /// <param name="id">The ID of this instance.</param>
        /// <param name="createdDate">The created date of this instance.</param>
        public OSDNumberSerie(int id, DateTime createdDate)
        {
            // Pass 0 to create a new row on Save, or a stored ID to make Save update that row.
            _Id = id;
            _CreatedDate = createdDate;
        }
        #endregion

        /// <summary>
        /// Saves the current instance. Updates value if ID = something but 0 and 
        /// inserts a new row if ID = 0
        /// </summary>
        public void Save()
        {
            // Checked before any database call, so an empty Name never reaches the duplicate
            // lookup.
            if (Name == "")
                throw new ArgumentException("Missing value for property!", "Name");

            // A row with the same Name and a different nonzero ID raises DuplicateNameException;
            // an update that keeps its own name finds its own ID, e.g. 5 equals _Id 5, and passes.
            // This lookup sits outside the try, so its errors arrive already wrapped by GetAll.
            int ExistingId = OSDNumberSeries.GetItemID(Name);
            if (ExistingId != _Id && ExistingId != 0)
                throw new System.Data.DuplicateNameException(String.Format("Duplicate name already exists!"));

            try
            {
                string strQuery = "";
                // Both templates share one argument list: {0} is Id, used only by the UPDATE, and
                // {1} to {5} are the columns in the same order.
                if (_Id != 0)
                {
                    // Update existing
                    strQuery = "UPDATE OSDNumberSerie SET Name = '{1}', Description = '{2}', StartNumber = '{3}', EndNumber = '{4}', Owner = '{5}' WHERE ID = {0}";
                }
                else
                {
                    // Add new
                    strQuery = "INSERT INTO OSDNumberSerie (Name, Description, StartNumber, EndNumber, Owner) VALUES('{1}', '{2}', '{3}', '{4}', '{5}')";
                }

                // Text values have quotes doubled and null turned into ""; the int ranges are
                // written inside quotes too, e.g. Name "A'B" and StartNumber 100 give Name =
                // 'A''B', StartNumber = '100'.
                strQuery = String.Format(strQuery, Id, Name.Replace("'", "''"), (Description ?? "").Replace("'", "''"), StartNumber, EndNumber, (Owner ?? "").Replace("'", "''"));
                SqlHelper.ExecuteNonQuery(strQuery);
                // The new ID is fetched by name, which depends on the uniqueness check above; if
                // that lookup finds no single row, _Id stays 0 and a later Save inserts again.
                if (_Id == 0)
                    _Id = OSDNumberSeries.GetItemID(Name);
            }
            catch (System.Data.SqlClient.SqlException objSqlEx)
            {
                throw new Exception("Failed to execute query. Error: " + objSqlEx.Message);
            }
        }

        /// <summary>
        /// Deletes the current instance.
        /// </summary>
        public void Delete()
        {
            try
            {
                string strQuery = "DELETE FROM OSDNumberSerie WHERE ID = {0}";
                // Removes only the database row; this instance keeps its Id and values afterwards.
                strQuery = String.Format(strQuery, Id.ToString());
                SqlHelper.ExecuteNonQuery(strQuery);
            }
            catch (System.Data.SqlClient.SqlException objSqlEx)
            {
                throw new Exception("Failed to execute query. Error: " + objSqlEx.Message);
            }
        }


    }
}
