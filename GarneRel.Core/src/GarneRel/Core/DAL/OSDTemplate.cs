/*
 * Reads and writes rows of the OSDTemplate table. The static OSDTemplate class builds its SELECT
 * statements with the CodeEngine SelectQueryBuilder: GetItem by id or by name adds one WHERE
 * condition, and GetAll adds the table and a Name ordering, runs the built text through the shared
 * SQLHelper and maps each row into an OSDTemplateItem. MDTRoles is stored as delimited text and is
 * turned into a list of ints by ConvertToList when read. OSDTemplateItem holds one row; its Save
 * checks the name through OSDTemplate.GetItemID, writes an UPDATE or INSERT built by string
 * formatting with the role IDs joined by commas, and reads the new ID back by name after an
 * insert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Represents items in OSDTemplate table
    /// </summary>
    public class OSDTemplate
    {
        #region Member variables
        /// <summary>
        /// Created once when the class is first used and shared by every static query here.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Used only for the SELECT; Save and Delete in OSDTemplateItem name the table literally.
        /// </summary>
        private static string TableName = "OSDTemplate";
        #endregion

        /// <summary>
        /// Constructor for class
        /// </summary>
        public OSDTemplate()
        {
        }

        #region GetAll()
        /// <summary>
        /// Gets all items matching specified SQL where statement.
        /// </summary>
        /// <param name="selectstatement">SQLSelectbuilser</param>
        /// <returns>List</returns>
        public static IList<OSDTemplateItem> GetAll(CodeEngine.Framework.QueryBuilder.SelectQueryBuilder selectstatement)
        {
            // Only SqlException is caught and rewrapped; a FormatException from the row parsing
            // below is not.
            try
            {
                // A null builder means no filter at all, which is how GetAll() and GetCount read
                // every row.
                if (selectstatement == null)
                    selectstatement = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();

                // The ordering and the source table are added here for every caller, so GetItem
                // only has to supply its WHERE condition.
                selectstatement.AddOrderBy("Name", Sorting.Ascending);
                // The name is bracketed as a delimited identifier before the builder turns it into
                // SQL.
                selectstatement.SelectFromTable("[" + TableName + "]");

                // BuildQuery produces the SQL text that the helper runs; the result is read into a
                // DataTable.
                System.Data.DataTable dtb = SqlHelper.ExecuteDataTable(selectstatement.BuildQuery());
                List<OSDTemplateItem> items = new List<OSDTemplateItem>();
                foreach (System.Data.DataRow rowDocument in dtb.Rows)
                {
                    // ID and CreatedDate go through ToString and then a parse, so a null in either
                    // column becomes "" and throws; CreatedDate is parsed with the current
                    // culture's date rules.
                    int itmID = int.Parse(rowDocument["ID"].ToString());
                    DateTime itmCreatedDate = DateTime.Parse(rowDocument["CreatedDate"].ToString());

                    // ID and creation date go through the constructor because those properties
                    // have no setters.
                    OSDTemplateItem itmOSDTemplate = new OSDTemplateItem(itmID, itmCreatedDate);
                    // Parsed with int.Parse like the ID, so a null or empty FK_NumberSerieID makes
                    // the whole read throw.
                    itmOSDTemplate.NumberSerieID = int.Parse(rowDocument["FK_NumberSerieID"].ToString());
                    itmOSDTemplate.Name = rowDocument["Name"].ToString();
                    itmOSDTemplate.SiteServerName = rowDocument["SiteServerName"].ToString();
                    itmOSDTemplate.OUPath = rowDocument["OUPath"].ToString();
                    itmOSDTemplate.CollectionID = rowDocument["CollectionID"].ToString();
                    // The stored text is split into ints here; Save joins the list back with
                    // commas, so the two form a round trip.
                    itmOSDTemplate.MDTRoles = ConvertToList(rowDocument["MDTRoles"].ToString());
                    itmOSDTemplate.NamingTemplate = rowDocument["NamingTemplate"].ToString();
                    itmOSDTemplate.SecurityGroupLocked = rowDocument["SecurityGroupLocked"].ToString();
                    itmOSDTemplate.SecurityGroupVisible = rowDocument["SecurityGroupVisible"].ToString();
                    itmOSDTemplate.Owner = rowDocument["Owner"].ToString();

                    items.Add(itmOSDTemplate);
                }

                // Callers get a read-only wrapper, so Add or Remove on the result throws
                // NotSupportedException.
                return items.AsReadOnly();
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
        public static IList<OSDTemplateItem> GetAll()
        {
            return GetAll(null);
        }
        #endregion

        #region GetItem()
        /// <summary>
        /// Gets specified item
        /// </summary>
        /// <param name="id">The ID of the requested item.</param>
        /// <returns>OSDTemplate</returns>
        public static OSDTemplateItem GetItem(int id)
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder statement = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            // The ID is passed to the builder as a value in an equality condition rather than
            // written into SQL text here.
            statement.AddWhere("ID", Comparison.Equals, id);
            IList<OSDTemplateItem> objOSDTemplate = GetAll(statement);
            // Both no match and several matches yield null, so callers cannot tell the two cases
            // apart.
            if (objOSDTemplate.Count == 1)
            {
                return objOSDTemplate[0];
            }
            else
                return null;
        }

        /// <summary>
        /// Gets specified item
        /// </summary>
        /// <param name="name">The name of the requested item.</param>
        /// <returns>OSDTemplate</returns>
        public static OSDTemplateItem GetItem(string name)
        {
            CodeEngine.Framework.QueryBuilder.SelectQueryBuilder statement = new CodeEngine.Framework.QueryBuilder.SelectQueryBuilder();
            // The name is handed to the builder unchanged; no quote doubling happens in this
            // method.
            statement.AddWhere("Name", Comparison.Equals, name);
            IList<OSDTemplateItem> objOSDTemplate = GetAll(statement);
            if (objOSDTemplate.Count == 1)
            {
                return objOSDTemplate[0];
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
            OSDTemplateItem OSDTemplate = GetItem(name);
            if (OSDTemplate == null)
                return 0;
            else
                return OSDTemplate.Id;
        }

        /// <summary>
        /// Gets item count
        /// </summary>
        /// <returns>int</returns>
        public static int GetCount()
        {
            // Loads and maps every row just to count them.
            IList<OSDTemplateItem> items = GetAll();
            return items.Count;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Splits on commas and semicolons and keeps only the parts int.TryParse accepts, dropping
        /// the rest without error. For example "3, 5;x;;7" gives 3, 5 and 7, since TryParse allows
        /// surrounding spaces and rejects "x" and the empty part; an empty string gives an empty
        /// list.
        /// </summary>
        private static List<int> ConvertToList(string input)
        {
            List<int> retVal = new List<int>();

            string[] parts = input.Split(new char[] { ',', ';' });
            foreach (string part in parts)
            {
                int id = 0;
                if (int.TryParse(part, out id))
                {
                    retVal.Add(id);
                }
            }

            return retVal;
        }

        #endregion
    }

    /// <summary>
    /// Represents a single item in OSDTemplate table
    /// </summary>
    public class OSDTemplateItem
    {
        /// <summary>
        /// 0 marks an instance not yet stored: Save inserts while it is 0 and updates once it holds
        /// a row's ID.
        /// </summary>
        private int _Id = 0;
        private int _NumberSerieID = 0;
        private string _Name = "";
        private string _SiteServerName = "";
        private string _OUPath = "";
        private string _CollectionID = "";
        /// <summary>
        /// Starts as an empty list, so a new item with no roles saves an empty MDTRoles value.
        /// </summary>
        private List<int> _MDTRoles = new List<int>();
        private string _NamingTemplate = "";
        private string _SecurityGroupVisible = "";
        private string _SecurityGroupLocked = "";
        private DateTime _CreatedDate = DateTime.MinValue;
        private string _Owner = "";
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        #region Properties

        /// <summary>
        /// The Id of this OSDTemplate.
        /// </summary>
        public int Id
        {
            // No setter, so only the constructor and Save after an insert change it.
            get { return _Id; }
        }

        public int NumberSerieID
        {
            get { return _NumberSerieID; }
            set { _NumberSerieID = value; }
        }

        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        public string SiteServerName
        {
            get { return _SiteServerName; }
            set { _SiteServerName = value; }
        }

        public string OUPath
        {
            get { return _OUPath; }
            set { _OUPath = value; }
        }

        public string CollectionID
        {
            get { return _CollectionID; }
            set { _CollectionID = value; }
        }

        public List<int> MDTRoles
        {
            get { return _MDTRoles; }
            set { _MDTRoles = value; }
        }

        public string NamingTemplate
        {
            get { return _NamingTemplate; }
            set { _NamingTemplate = value; }
        }

        public string SecurityGroupLocked
        {
            get { return _SecurityGroupLocked; }
            set { _SecurityGroupLocked = value; }
        }
        public string SecurityGroupVisible
        {
            get { return _SecurityGroupVisible; }
            set { _SecurityGroupVisible = value; }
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
        /// Constructor for class OSDTemplateItem
        /// </summary>
        public OSDTemplateItem()
        {
        }

        /// <summary>
        /// Constructor for class OSDTemplateItem
        /// </summary>
        /// <param name="id">The ID of this instance.</param>
        /// <param name="createdDate">The created date of this instance.</param>
        public OSDTemplateItem(int id, DateTime createdDate)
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
            int ExistingId = OSDTemplate.GetItemID(Name);
            if (ExistingId != _Id && ExistingId != 0)
                throw new System.Data.DuplicateNameException(String.Format("Duplicate name already exists!"));

            try
            {
                string strQuery = "";
                // Both templates share one argument list: {0} is Id, used only by the UPDATE, and
                // {1} to {10} are the columns in the same order.
                if (_Id != 0)
                {
                    // Update existing
                    strQuery = "UPDATE OSDTemplate SET FK_NumberSerieID = {1}, Name = '{2}', SiteServerName = '{3}', OUPath = '{4}', CollectionID = '{5}', MDTRoles = '{6}', NamingTemplate = '{7}', SecurityGroupLocked = '{8}', SecurityGroupVisible = '{9}', Owner = '{10}' WHERE ID = {0}";
                }
                else
                {
                    // Add new
                    strQuery = "INSERT INTO OSDTemplate (FK_NumberSerieID, Name, SiteServerName, OUPath, CollectionID, MDTRoles, NamingTemplate, SecurityGroupLocked, SecurityGroupVisible, Owner) VALUES({1}, '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', '{8}', '{9}', '{10}')";
                }

                // Joins the role IDs with commas and no spaces, e.g. 3, 5 and 7 become "3,5,7"; no
                // list gives an empty string. The values are ints, so no quote doubling is needed.
                string rolesString = "";
                foreach (int roleID in this.MDTRoles.ToArray())
                {
                    if (rolesString != "")
                        rolesString += ",";
                    rolesString += roleID.ToString();
                }
                // NumberSerieID fills {1} without quotes because it is an int; every text value
                // has quotes doubled and null turned into "" before being placed inside quotes.
                strQuery = String.Format(strQuery, Id, NumberSerieID, Name.Replace("'", "''"), (SiteServerName ?? "").Replace("'", "''"), (OUPath ?? "").Replace("'", "''"), (CollectionID ?? "").Replace("'", "''"), rolesString, (NamingTemplate ?? "").Replace("'", "''"), (SecurityGroupLocked ?? "").Replace("'", "''"), (SecurityGroupVisible ?? "").Replace("'", "''"), (Owner ?? "").Replace("'", "''"));
                SqlHelper.ExecuteNonQuery(strQuery);
                // The new ID is fetched by name, which depends on the uniqueness check above; if
                // no single row matches, _Id stays 0 and a later Save inserts again.
                if (_Id == 0)
                    _Id = OSDTemplate.GetItemID(Name);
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
                string strQuery = "DELETE FROM OSDTemplate WHERE ID = {0}";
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
