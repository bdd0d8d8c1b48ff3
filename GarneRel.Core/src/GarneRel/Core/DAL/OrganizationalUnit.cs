/*
 * Reads and writes rows of the OrganizationalUnit table as SQL text run through a SQLHelper built
 * from GlobalSettings.DBConnString. The static OrganizationalUnits class does the reading: GetItem
 * by id or by name and GetItemID build a WHERE condition and pass it to GetAll(where, orderBy),
 * which maps each row into an OrganizationalUnit. OrganizationalUnit holds one row with a name, an
 * LDAP path and an owner. Its Save rejects a Name used by another row through
 * OrganizationalUnits.GetItemID, issues an UPDATE or INSERT depending on whether Id is 0, and
 * after an insert looks the row up by name again to learn its ID.
 */
using System;
using System.Collections.Generic;
using CodeEngine.Framework.QueryBuilder;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Represents items in OrganizationalUnit table
    /// </summary>
    public class OrganizationalUnits
    {
        #region Member variables
        /// <summary>
        /// Created once when the class is first used and shared by every static query in
        /// OrganizationalUnits.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        #endregion

        /// <summary>
        /// Constructor for class
        /// </summary>
        public OrganizationalUnits()
        {
        }

        #region GetAll()
        /// <summary>
        /// Gets all items matching specified SQL where statement.
        /// </summary>
        /// <param name="sqlWhereStatement">SQL specified where statement</param>
        /// <param name="sqlOrderByStatement">SQL specified order by statement</param>
        /// <returns>List</returns>
        public static IList<OrganizationalUnit> GetAll(string sqlWhereStatement, string sqlOrderByStatement)
        {
            // Only SqlException is caught and rethrown as a plain Exception with its message;
            // parse errors from the row mapping pass out unchanged.
            try
            {
                string strQuery = @"SELECT * FROM OrganizationalUnit WITH (NOLOCK)";
                // The condition is appended verbatim, so callers pass complete SQL with values
                // already quoted; an empty string means no filter.
                if (sqlWhereStatement != "")
                    strQuery += " WHERE " + sqlWhereStatement;

                // With no order given the rows come back sorted by Name ascending, so the query
                // always ends with an ORDER BY.
                if (sqlOrderByStatement == "")
                    sqlOrderByStatement = "Name ASC";

                strQuery += " ORDER BY " + sqlOrderByStatement;

                System.Data.DataTable dtb = SqlHelper.ExecuteDataTable(strQuery.Trim());
                List<OrganizationalUnit> objDocuments = new List<OrganizationalUnit>();
                foreach (System.Data.DataRow rowOrganizationalUnit in dtb.Rows)
                {
                    // ID and date go through ToString and then a parse, so a null in either column
                    // becomes "" and throws.
                    int itmID = int.Parse(rowOrganizationalUnit["ID"].ToString());
                    // This table's creation column is DateCreated, not CreatedDate as in the other
                    // tables; the text is parsed with the current culture's date rules.
                    DateTime itmCreatedDate = DateTime.Parse(rowOrganizationalUnit["DateCreated"].ToString());

                    // Id and creation date go through the constructor because their properties
                    // have no setters; null text columns become "".
                    OrganizationalUnit itmOrganizationalUnits = new OrganizationalUnit(itmID, itmCreatedDate);
                    itmOrganizationalUnits.Name = rowOrganizationalUnit["Name"].ToString();
                    itmOrganizationalUnits.LDAPPath = rowOrganizationalUnit["LDAPPath"].ToString();
                    itmOrganizationalUnits.Owner = rowOrganizationalUnit["Owner"].ToString();

                    objDocuments.Add(itmOrganizationalUnits);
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
        public static IList<OrganizationalUnit> GetAll()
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
        /// <returns>OrganizationalUnit</returns>
        public static OrganizationalUnit GetItem(int id)
        {
            // The int is written straight into the condition, e.g. id 12 gives "ID = 12".
            string strWhere = "ID = " + id.ToString();
            IList<OrganizationalUnit> objOrganizationalUnits = GetAll(strWhere, "");
            // Both no match and more than one match return null, so callers cannot tell them
            // apart.
            if (objOrganizationalUnits.Count == 1)
            {
                return objOrganizationalUnits[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Gets specified item
        /// </summary>
        /// <param name="name">The name of the requested item.</param>
        /// <returns>OrganizationalUnit</returns>
        public static OrganizationalUnit GetItem(string name)
        {
            string strWhere = "Name = '{0}'";
            // Single quotes are doubled before the value is quoted, e.g. R'D becomes Name =
            // 'R''D'; a null name throws at Replace.
            strWhere = String.Format(strWhere, name.Replace("'", "''"));
            IList<OrganizationalUnit> objOrganizationalUnits = GetAll(strWhere, "");
            if (objOrganizationalUnits.Count == 1)
            {
                return objOrganizationalUnits[0];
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
            // Returns 0 when no single row has this name; Save reads 0 as "no conflict", relying
            // on stored IDs never being 0.
            OrganizationalUnit OrganizationalUnits = GetItem(name);
            if (OrganizationalUnits == null)
                return 0;
            else
                return OrganizationalUnits.Id;
        }

        #endregion
    }

    /// <summary>
    /// Represents a single item in OrganizationalUnit table
    /// </summary>
    public class OrganizationalUnit
    {
        /// <summary>
        /// 0 marks an instance not yet stored: Save inserts while it is 0 and updates once it holds
        /// a row's ID.
        /// </summary>
        private int _Id = 0;
        private string _Name = "";
        private string _LDAPPath = "";
        private DateTime _CreatedDate = DateTime.MinValue;
        private string _Owner = "";
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        #region Properties

        /// <summary>
        /// The Id of this OrganizationalUnit.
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

        public string LDAPPath
        {
            get { return _LDAPPath; }
            set { _LDAPPath = value; }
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
        /// Constructor for class OrganizationalUnit
        /// </summary>
        /// <param name="id">The ID of this instance.</param>
        /// <param name="createdDate">The created date of this instance.</param>
        public OrganizationalUnit(int id, DateTime createdDate)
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
            // an update keeping its own name finds its own ID and passes. This lookup is outside
            // the try below.
            int ExistingId = OrganizationalUnits.GetItemID(Name);
            if (ExistingId != _Id && ExistingId != 0)
                throw new System.Data.DuplicateNameException(String.Format("Duplicate name already exists!"));

            try
            {
                string strQuery = "";
                // Both templates share one argument list: {0} is Id, used only by the UPDATE, and
                // {1} to {3} are Name, LDAPPath and Owner.
                if (_Id != 0)
                {
                    // Update existing
                    strQuery = "UPDATE OrganizationalUnit SET Name = '{1}', LDAPPath = '{2}', Owner = '{3}' WHERE ID = {0}";
                }
                else
                {
                    // Add new
                    strQuery = "INSERT INTO OrganizationalUnit (Name, LDAPPath, Owner) VALUES('{1}', '{2}', '{3}')";
                }

                // Each text value has single quotes doubled and null turned into "" before being
                // placed inside quotes.
                strQuery = String.Format(strQuery, Id, Name.Replace("'", "''"), (LDAPPath ?? "").Replace("'", "''"), (Owner ?? "").Replace("'", "''"));
                SqlHelper.ExecuteNonQuery(strQuery);
                // The new ID is fetched by name, which depends on the uniqueness check above; if
                // no single row matches, _Id stays 0 and a later Save inserts again.
                if (_Id == 0)
                    _Id = OrganizationalUnits.GetItemID(Name);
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
                string strQuery = "DELETE FROM OrganizationalUnit WHERE ID = {0}";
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
