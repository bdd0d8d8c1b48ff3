/*
 * Reads software records from the vSoftware view into immutable items; nothing here writes. Every
 * overload ends in GetAll(SelectQueryBuilder), which sets DISTINCT, a fixed column list and the
 * view, then parses each row into a vSoftwareItem through its constructor. The search overloads
 * only add WHERE and ORDER BY clauses. Some filter on category and operating system columns that
 * the query can test but the items do not keep. A failure while querying or parsing is written to
 * the event log and rethrown as a plain Exception.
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
    public class vSoftware
    {

        private static string TableName = vSoftwareItem.TableName;

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        #region GetAll() methods
        /// <summary>
        /// gets all core software items from database
        /// </summary>
        /// <returns>list of software items</returns>
        public static IList<vSoftwareItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            // Only these columns are fetched and read back below; the category and operating
            // system fields can still be used in WHERE clauses without being selected.
            string[] arrFields ={vSoftwareItem.Field.ID.ToString(),
                                vSoftwareItem.Field.Name.ToString(),
                                vSoftwareItem.Field.Description.ToString(),
                                vSoftwareItem.Field.Price.ToString(),
                                vSoftwareItem.Field.Owner.ToString(),
                                vSoftwareItem.Field.SoftwareOrder.ToString(),
                                vSoftwareItem.Field.ApprovalMethod.ToString(),
                                vSoftwareItem.Field.PackageTypeID.ToString(),
                                vSoftwareItem.Field.PackageID.ToString(),
                                vSoftwareItem.Field.UpdatedDate.ToString(),
                                vSoftwareItem.Field.CreatedDate.ToString(),
                                vSoftwareItem.Field.ID.ToString()};

            // DISTINCT drops rows that are identical across all the selected columns.
            selectStatement.Distinct = true;
            selectStatement.SelectColumns(arrFields);
            selectStatement.SelectFromTable("[" + vSoftware.TableName + "]");

            List<vSoftwareItem> list = new List<vSoftwareItem>();

            try
            {
                using (DataTable dataTable = vSoftware.SqlHelper.ExecuteDataTable(selectStatement.BuildQuery()))
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {

                        // Each column is parsed from its string form, so a DBNull in any parsed
                        // column becomes an empty string and the parse throws FormatException,
                        // which the catch below turns into the general error.
                        int id = int.Parse(dataRow[vSoftwareItem.Field.ID.ToString()].ToString());
                        string name = dataRow[vSoftwareItem.Field.Name.ToString()].ToString();
                        string description = dataRow[vSoftwareItem.Field.Description.ToString()].ToString();
                        int price = int.Parse(dataRow[vSoftwareItem.Field.Price.ToString()].ToString());
                        string owner = dataRow[vSoftwareItem.Field.Owner.ToString()].ToString();
                        // bool.Parse accepts the "True" or "False" text a bit column gives; the
                        // approval method must fit in a byte (0 to 255), or byte.Parse throws
                        // OverflowException.
                        bool softwareOrder = bool.Parse(dataRow[vSoftwareItem.Field.SoftwareOrder.ToString()].ToString());
                        byte approvalMethod = byte.Parse(dataRow[vSoftwareItem.Field.ApprovalMethod.ToString()].ToString());
                        int packageTypeId = int.Parse(dataRow[vSoftwareItem.Field.PackageTypeID.ToString()].ToString());
                        string packageId = dataRow[vSoftwareItem.Field.PackageID.ToString()].ToString();
                        // DateTime.Parse reads the text with the current culture's formats.
                        DateTime updatedDate = DateTime.Parse(dataRow[vSoftwareItem.Field.UpdatedDate.ToString()].ToString());
                        DateTime createdDate = DateTime.Parse(dataRow[vSoftwareItem.Field.CreatedDate.ToString()].ToString());

vSoftwareItem newItem = new vSoftwareItem(id, packageTypeId, packageId, name, price, description, owner, softwareOrder, approvalMethod, updatedDate, createdDate);

                        list.Add(newItem);
                    }
                    dataTable.Dispose();
                }
            }
            catch (Exception ex)
            {
                string errorMsg = "An exception occurred while getting the software list";
                Logging.WriteToEventLog(System.Diagnostics.EventLogEntryType.Error, errorMsg, ex);
                // The thrown Exception's message is the fixed text, a newline and the original
                // message; the original exception object goes only to the event log.
                throw new Exception(errorMsg + "\n" + ex.Message);
            }

            // Read-only wrapper; callers cannot change the result.
            return list.AsReadOnly();
        }

        /// <summary>
        /// gets all core software items from database
        /// </summary>
        /// <returns>list of software items</returns>
        public static IList<vSoftwareItem> GetAll(vSoftwareItem.Field orderByField)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(vSoftware.TableName);
            // Ordering is always ascending, with the enum member name as the column.
            selectStatement.AddOrderBy(orderByField.ToString(), Sorting.Ascending);

            return vSoftware.GetAll(selectStatement);
        }

        /// <summary>
        /// gets all core software items from database
        /// </summary>
        /// <returns>list of software items</returns>
        public static IList<vSoftwareItem> GetAll()
        {
            return vSoftware.GetAll(null);
        }

        /// <summary>
        /// advanced all software search
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns>list of software items</returns>
        public static IList<vSoftwareItem> GetAll(string keyword, int categoryId, int operatingSystemId)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // Each supplied criterion adds another WHERE condition; an ID of 0 or less adds none,
            // so 0 means "any".
            if (categoryId > 0)
                selectStatement.AddWhere(vSoftwareItem.Field.FK_CategoryID.ToString(), Comparison.Equals, categoryId);

            if (operatingSystemId > 0)
                selectStatement.AddWhere(vSoftwareItem.Field.FK_OperatingSystemID.ToString(), Comparison.Equals, operatingSystemId);

            // An empty keyword adds no name filter; a null keyword passes this test and then
            // throws NullReferenceException at ToLower.
            if (keyword != "")
                if (keyword.ToLower().Contains("ts:"))
                {
                    // A keyword containing "ts:" restricts results to package type 2 and matches
                    // names containing the lowercased text after the first "ts:". For example,
                    // "TS:Office" becomes "ts:office", splits into "" and "office", and gives Name
                    // LIKE '%office%'. Any text after a second "ts:" is dropped.
                    selectStatement.AddWhere(vSoftwareItem.Field.Name.ToString(), Comparison.Like, "%" + keyword.ToLower().Split(new string[] { "ts:" }, StringSplitOptions.None)[1] + "%");
                    selectStatement.AddWhere(vSoftwareItem.Field.PackageTypeID.ToString(), Comparison.Equals, 2);
                }
                else
                    selectStatement.AddWhere(vSoftwareItem.Field.Name.ToString(), Comparison.Like, "%" + keyword + "%");
            // Results of this overload are always sorted by name, ascending.
            selectStatement.AddOrderBy(vSoftwareItem.Field.Name.ToString(), Sorting.Ascending);
            return vSoftware.GetAll(selectStatement);
        }

        /// <summary>
        /// advanced all software search
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns>list of software items</returns>
        public static IList<vSoftwareItem> GetAll(string keyword, string category, string operatingSystem)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // Category and operating system are matched as substrings of their name columns, and
            // an empty string skips that filter; unlike the ID overload, this one adds no ordering
            // and gives "ts:" no special meaning.
            if (category != "")
                selectStatement.AddWhere(vSoftwareItem.Field.Category.ToString(), Comparison.Like, "%" + category + "%");

            if (operatingSystem != "")
                selectStatement.AddWhere(vSoftwareItem.Field.OperatingSystem.ToString(), Comparison.Like, "%" + operatingSystem + "%");

            if (keyword != "")
                selectStatement.AddWhere(vSoftwareItem.Field.Name.ToString(), Comparison.Like, "%" + keyword + "%");

            return vSoftware.GetAll(selectStatement);
        }

        #endregion

        public vSoftware()
        {
        }
    }

    /// <summary>
    /// Immutable: every value is set once in the constructor and exposed only through read-only
    /// properties.
    /// </summary>
    public class vSoftwareItem
    {
        public static readonly string TableName = "vSoftware";

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        #region properties
        /// <summary>
        /// The enum names double as column names; the last four members are used only for filtering
        /// and are not read into items.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID,
            Name,
            Description,
            Price,
            Owner,
            SoftwareOrder,
            ApprovalMethod,
            PackageTypeID,
            PackageID,
            UpdatedDate,
            CreatedDate,
            FK_OperatingSystemID,
            OperatingSystem,
            FK_CategoryID,
            Category
        }
    
        public int Id
        {
            get { return _Id; }
        }
        public string Name
        {
            get { return _Name; }
        }
        public int Price
        {
            get { return _Price; }
        }
        public string Description
        {
            get { return _Description; }
        }
        public string Owner
        {
            get { return _Owner; }
        }
        public bool SoftwareOrder
        {
            get { return _SoftwareOrder; }
        }
        public byte ApprovalMethod
        {
            get { return _ApprovalMethod; }
        }
        public int PackageTypeId
        {
            get { return _PackageTypeId; }
        }
        public string PackageId
        {
            get { return _PackageId; }
        }
        public DateTime UpdatedDate
        {
            get { return _UpdatedDate; }
        }
        public DateTime CreatedDate
        {
            get { return _CreatedDate; }
        }

        private int _Id = 0;
        private string _Name = "";
        private int _Price = 0;
        private string _Description = "";
        private string _Owner = "";
        private bool _SoftwareOrder = false;
        private byte _ApprovalMethod = 0;
        private int _PackageTypeId = 0;
        private string _PackageId = "";
        private DateTime _UpdatedDate = DateTime.MinValue;
        private DateTime _CreatedDate = DateTime.MinValue;
        #endregion

        /// <summary>
        /// The parameter order differs from the property order: package type and package ID come
        /// before name, and GetAll passes its values in this order.
        /// </summary>
        public vSoftwareItem(int id, int packageTypeId, string packageId, string name, int price, string description, string owner, bool softwareOrder, byte approvalMethod, DateTime updatedDate, DateTime createdDate)
        {
            _Id = id;
            _Name = name;
            _Price = price;
            _Description = description;
            _Owner = owner;
            _SoftwareOrder = softwareOrder;
            _ApprovalMethod = approvalMethod;
            _PackageTypeId = packageTypeId;
            _PackageId = packageId;
            _UpdatedDate = updatedDate;
            _CreatedDate = createdDate;
        }
    }
}
