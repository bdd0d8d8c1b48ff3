/*
 * Maps the MetaData and PublishingProfile tables to item objects and back, building SQL through
 * query builder objects and running it through a static SQLHelper held by each class. Every read
 * goes through a GetAll(SelectQueryBuilder) overload, which adds the table, runs the query and
 * turns each row into an item. GetItem, GetItemID and GetByField only add WHERE conditions before
 * calling it. Create methods check the name with GetItemID, insert a row and then read it back by
 * name. MetaDataItem objects save, delete and link themselves to software through the
 * SoftwareToMetaData table, and the nested ListEntry and ComputerPackageMetadata classes carry
 * metadata per package and per computer.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    public class MetaData
    {
        
        #region "datamethods & helper methods"

        /// <summary>
        /// Shared by all static methods of this class and built once from
        /// GlobalSettings.DBConnString, when the class is first used.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        /// <summary>
        /// Copied from MetaDataItem.TableName so both classes name the same table; it is wrapped in
        /// brackets where it is placed in the queries below.
        /// </summary>
        private static string TableName = MetaDataItem.TableName;

        #region Get

        /// <summary>
        /// Return a collection of items using a query statement
        /// </summary>
        public static IList<MetaDataItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null statement means no filter, so GetAll() returns every row. The table is added
            // here, which is why GetItem and GetByField only build WHERE clauses.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable("[" + TableName + "]");

            var results = new List<MetaDataItem>();
            // The whole result is loaded into memory before any row is converted. A row that fails
            // to parse stops the loop with an exception, and then no items are returned.
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow dr in dt.Rows)
            {
                // Columns are looked up by the names of the Field enum members, so each name must
                // match a column in MetaData. ID is read with Int32.Parse, which throws on an
                // empty cell.
                int id = Int32.Parse(dr[MetaDataItem.Field.ID.ToString()].ToString());
                var item = new MetaDataItem(id);
                item.Variable = dr[MetaDataItem.Field.Variable.ToString()].ToString();
                item.ValueType = dr[MetaDataItem.Field.ValueType.ToString()].ToString();
                item.DefaultValue = dr[MetaDataItem.Field.DefaultValue.ToString()].ToString();
                // A NULL cell becomes an empty string through ToString(), and the checks below
                // treat that as "not set". Boolean.Parse accepts "True" or "False" in any case and
                // throws on any other text.
                string recs = dr[MetaDataItem.Field.Required.ToString()].ToString();
                if (recs != string.Empty)
                    item.Required = Boolean.Parse(recs);
                else
                    item.Required = false;
                // Unset lengths fall back to the same defaults the MetaDataItem fields start with.
                // Example: MinLenght NULL and MaxLenght "40" give MinLenght 0 and MaxLenght 40.
                // MaxLenght NULL gives int.MaxValue, which means no upper limit.
                string lenMin = dr[MetaDataItem.Field.MinLenght.ToString()].ToString();
                if (lenMin != string.Empty)
                    item.MinLenght = Int32.Parse(lenMin);
                else
                    item.MinLenght = 0;
                string lenMax = dr[MetaDataItem.Field.MaxLenght.ToString()].ToString();
                if (lenMax != string.Empty)
                    item.MaxLenght = Int32.Parse(lenMax);
                else
                    item.MaxLenght = int.MaxValue;
                item.ValidationExpression = dr[MetaDataItem.Field.ValidationExpression.ToString()].ToString();
                item.Description = dr[MetaDataItem.Field.Description.ToString()].ToString();

                results.Add(item);
            }
            // All rows have been copied into items at this point, so the table can be released
            // before returning.
            dt.Dispose();
            // Callers get a read-only wrapper, so Add or Remove on the result throws
            // NotSupportedException.
            return results.AsReadOnly();
        }

        /// <summary>
        /// Return a collection of all items, sorted by a specified field
        /// </summary>
        public static IList<MetaDataItem> GetAll(MetaDataItem.Field orderByField)
        {
            // Sorts ascending on the column named by the enum member; for example, Field.Variable
            // sorts by the Variable column.
            var query = new SelectQueryBuilder();
            query.SelectFromTable(TableName);
            query.AddOrderBy(orderByField.ToString(),Sorting.Acending);
            return GetAll(query);

        }

        /// <summary>
        /// Return a collection of all items 
        /// </summary>
        public static IList<MetaDataItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Returns the metadata linked to one software ID. The inner query selects the
        /// FK_MetaDataID values of that software's link rows. It is embedded as literal SQL text in
        /// an ID IN (...) condition. A software with no links yields an empty list.
        /// </summary>
        public static IList<MetaDataItem> GetAll(int softwareID)
        {
            var subquery = new SelectQueryBuilder();
            subquery.SelectFromTable("SoftwareToMetaData");
            subquery.SelectColumn("FK_MetaDataID");
            subquery.AddWhere("FK_SoftwareID", Comparison.Equals, softwareID);
            
            var query = new SelectQueryBuilder();
            query.SelectFromTable("MetaData");
            query.AddWhere("ID", Comparison.In, new SqlLiteral(subquery.BuildQuery()));

            return GetAll(query);
        }

        /// <summary>
        /// Runs the same linked-metadata query as GetAll(int) and reports whether at least one row
        /// came back. Every matching row is still loaded and converted before counting.
        /// </summary>
        public static bool ExistMetadata(int softwareID)
        {
            var subquery = new SelectQueryBuilder();
            subquery.SelectFromTable("SoftwareToMetaData");
            subquery.SelectColumn("FK_MetaDataID");
            subquery.AddWhere("FK_SoftwareID", Comparison.Equals, softwareID);

            var query = new SelectQueryBuilder();
            query.SelectFromTable("MetaData");
            query.AddWhere("ID", Comparison.In, new SqlLiteral(subquery.BuildQuery()));

            return ((GetAll(query).Count>0)?true:false);
        }

        /// <summary>
        /// Works in the opposite direction to GetAll(int): it finds software rows whose ID appears
        /// in this item's link rows. When several packages share the item, only the first row
        /// returned is used. Null means there is no link, or Software.GetAll returned null.
        /// </summary>
        public static SoftwareItem GetLinkedSoftware(MetaDataItem item)
        {
            var subquery = new SelectQueryBuilder();
            subquery.SelectFromTable("SoftwareToMetaData");
            subquery.SelectColumn("FK_SoftwareID");
            subquery.AddWhere("FK_MetaDataID", Comparison.Equals, item.Id);

            var query = new SelectQueryBuilder();
            query.SelectFromTable(SoftwareItem.TableName);
            query.AddWhere("ID", Comparison.In, new SqlLiteral(subquery.BuildQuery()));

            var results = Software.GetAll(query);
            if (results!=null && results.Count > 0)
                return results[0];
            return null;
        }

        /// <summary>
        /// Gets an item by its primary key
        /// </summary>
        public static MetaDataItem GetItem(int id)
        {
            // Returns null both when no row has this ID and when more than one does, so callers
            // cannot tell these cases apart.
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(MetaDataItem.Field.ID.ToString(), Comparison.Equals, id);
            IList<MetaDataItem> items = GetAll(query);
            if (items.Count == 1)
            {
                return items[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets an item by its name
        /// </summary>
        public static MetaDataItem GetItem(string Variable)
        {
            // Matches the Variable column exactly. The name checks in AddNew and Save rely on this
            // lookup. With zero matches or several matches it returns null.
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(MetaDataItem.Field.Variable.ToString(), Comparison.Equals, Variable);
            IList<MetaDataItem> items = GetAll(query);
            if (items.Count == 1)
            {
                return items[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unique id of an item by its name
        /// </summary>
        public static int GetItemID(string Variable)
        {
            // 0 stands for "no item with this Variable", and AddNew and MetaDataItem.Save treat it
            // as a free name. These checks therefore work only while real IDs are above 0.
            MetaDataItem item = GetItem(Variable);
            if (item == null) return 0;
            return item.Id;
        }

        /// <summary>
        /// Returns a filtered collection of items
        /// Example: GetByField(MetaDataItem.Field.Variable,Comparison.Like,"San%")
        /// </summary>
        public static IList<MetaDataItem> GetByField(MetaDataItem.Field field, Comparison @operator, object compareValue)
        {
            // The enum member name becomes the column, and the operator and value go to the
            // builder unchanged. The table itself is added later by GetAll.
            var query = new SelectQueryBuilder();
            query.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(query);
        }
        #endregion

        #region Create

        /// <summary>
        /// Rejects an empty Variable and an existing one before writing. The insert sets only
        /// Variable, ValueType and DefaultValue, so the other columns get whatever the table
        /// supplies. The item is then read back through GetItem, so its ID and stored defaults come
        /// from the database.
        /// </summary>
        public static MetaDataItem AddNew(string Variable, MetaData.ValueType valueType, string DefaultValue)
        {
            if (Variable == "") throw new ArgumentException("Missing value for parameter!", "Variable");
            // Example: if "Language" already has ID 12, GetItemID returns 12 and
            // DuplicateNameException is thrown before any insert.
            if (GetItemID(Variable) > 0) throw new DuplicateNameException(string.Format("{0} already exists! (Variable: {1})", TableName, Variable));
            
            InsertQueryBuilder query = new InsertQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            
            query.SetField(MetaDataItem.Field.Variable.ToString(), Variable);
            // The enum name is stored as text; for example, ValueType.Numeric is saved as
            // "Numeric". Renaming an enum member therefore changes what new rows contain.
            query.SetField(MetaDataItem.Field.ValueType.ToString(), valueType.ToString());
            query.SetField(MetaDataItem.Field.DefaultValue.ToString(), DefaultValue);


            SqlHelper.ExecuteNonQuery(query.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created! (Variable: {1})", TableName, Variable));
            // Reading back by name depends on the uniqueness check above. If GetItem finds zero
            // rows or several, null is returned.
            return GetItem(Variable);
        }

        /// <summary>
        /// Follows the same flow as AddNew, but the value type is fixed and a non-empty validation
        /// expression is required.
        /// </summary>
        public static MetaDataItem AddNewRegExpression(string Variable,  string DefaultValue, string ValidationExpression)
        {
            if (Variable == "") throw new ArgumentException("Missing value for parameter!", "Variable");
            if (ValidationExpression == "") throw new ArgumentException("Missing value for parameter!", "ValidationExpression");
            if (GetItemID(Variable) > 0) throw new DuplicateNameException(string.Format("{0} already exists! (Variable: {1})", TableName, Variable));

            InsertQueryBuilder query = new InsertQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);

            query.SetField(MetaDataItem.Field.Variable.ToString(), Variable);
            // This text equals ValueType.Regular_Expressions.ToString(), so these rows read the
            // same as rows created through AddNew with that enum value.
            query.SetField(MetaDataItem.Field.ValueType.ToString(), "Regular_Expressions");
            query.SetField(MetaDataItem.Field.DefaultValue.ToString(), DefaultValue);
            query.SetField(MetaDataItem.Field.ValidationExpression.ToString(), ValidationExpression);


            SqlHelper.ExecuteNonQuery(query.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created! (Variable: {1})", TableName, Variable));
            return GetItem(Variable);
        }
        #endregion

        #region "delete metadata for software"

        /// <summary>
        /// The first statement removes every link to metadataId. Other variables linked to that
        /// package keep their links.
        /// </summary>
        public static void DeleteMetadata(int softwareId,int metadataId)
        {
            // Link rows are deleted first, so no SoftwareToMetaData row is left pointing at a
            // deleted MetaData ID. softwareId appears only in the log text; the MetaData row
            // itself is chosen by ID alone.
            string sqlcmd = "delete from SoftwareToMetaData where FK_MetaDataID=" + metadataId;
            SqlHelper.ExecuteNonQuery(sqlcmd);

            sqlcmd = "delete from MetaData where ID=" + metadataId;
            SqlHelper.ExecuteNonQuery(sqlcmd);
            Logging.AddNew(LogType.System, ("deleting metadata for software with id:" + softwareId));
        }
        #endregion

        #endregion

        #region "computer metadata for packages"
        /// <summary>
        /// A serializable holder for per-computer results. Each instance keeps a computer ID, a
        /// site code and server, and the metadata entries chosen for each package on that computer.
        /// </summary>
        [Serializable]
        public  class ComputerPackageMetadata
        {
            public int computerId;
            public string siteServer;
            public string siteCode;
            public List<Package> packageList;

            public ComputerPackageMetadata(int newComputerId,string siteCode,string siteServer)
            {
                computerId = newComputerId;
                this.siteCode = siteCode;
                this.siteServer = siteServer;
                packageList = new List<Package>();
            }

            /// <summary>
            /// Records one package for this computer. The entry list is stored by reference, so
            /// later changes to that list show up here too.
            /// </summary>
            public void AddPackages(SoftwareItem software,List<ListEntry> medadatalist)
            {
                packageList.Add(new Package(software.Id, software.PackageId, medadatalist));
            }

            /// <summary>
            /// Walks the computers and their packages in list order and returns the first package
            /// with a matching PackageId. A computerId of 0 matches every computer, so the first
            /// package with that ID anywhere is returned. Returns null when nothing matches or the
            /// list is empty. The list returned is the stored one, not a copy.
            /// </summary>
            public static List<ListEntry> GetMedatadaList(List<ComputerPackageMetadata> computerList,int computerId,int packageId)
            {
                foreach (var computer in computerList)
                {
                    if (computer.computerId == computerId || computerId==0)
                    {
                        foreach (var package in computer.packageList)
                        {
                            if (package.PackageId == packageId)
                            {
                                return package.medadatalist;
                            }
                        }
                    }
                }
                return null;
            }


            /// <summary>
            /// One package entry. PackageId holds the software row ID passed in from AddPackages,
            /// and PackagePackageId holds the software's PackageId text.
            /// </summary>
            public class Package
            {
                public int PackageId;
                public string PackagePackageId;
                public List<ListEntry> medadatalist;

                public Package(int newPackageId,string newPackagePackageId,List<ListEntry> newMedadata)
                {
                    PackageId = newPackageId;
                    medadatalist = newMedadata;
                    PackagePackageId = newPackagePackageId;
                }
            }
        }
        #endregion

        #region "list medatada for portal and console"
        /// <summary>
        /// A serializable row for one metadata variable of one package. Id is the MetaData ID as a
        /// string, and Value holds the value that was entered.
        /// </summary>
        [Serializable]
        public class ListEntry
        {

            public string Id { get; set; }

            public int PackageId { get; set; }

            public string PackagePackageId { get; set; }

            public string PackageName { get; set; }

            public string Variable { get; set; }

            public string Value { get; set; }

            public string DefaultValue { get; set; }

            public string PlatformType { get; set; }

            public string ValueType { get; set; }

            public bool Required { get; set; }

            public int MinLenght { get; set; }

            public int MaxLenght { get; set; }

            public string ValidationExpression { get; set; }

            public string Description { get; set; }

            /// <summary>
            /// Copies the definition fields from a MetaDataItem, clears Value to an empty string
            /// and sets PlatformType to "Web Portal". PackageName comes from GetLinkedSoftware,
            /// which runs a database query on each call. PackageName stays unchanged when no linked
            /// software is found.
            /// </summary>
            public static void SetMedataitem(ref ListEntry listItem, MetaDataItem itm,int packageId,string packagePackageId)
            {
                listItem.Id = itm.Id.ToString();
                listItem.Variable = itm.Variable;
                listItem.PlatformType = "Web Portal";
                listItem.ValueType = itm.ValueType;
                listItem.Required = itm.Required;
                listItem.DefaultValue = itm.DefaultValue;
                listItem.Description = itm.Description;
                listItem.ValidationExpression = itm.ValidationExpression;
                listItem.MinLenght = itm.MinLenght;
                listItem.MaxLenght = itm.MaxLenght;
                listItem.Value = "";
                listItem.PackagePackageId = packagePackageId;
                listItem.PackageId = packageId;
                var software = GetLinkedSoftware(itm);
                if (software != null)
                    listItem.PackageName = software.Name;

            }

            /// <summary>
            /// Builds one entry per item, in input order, and all entries share the given package
            /// IDs. An empty input gives an empty list. Each item costs one linked-software query
            /// through SetMedataitem.
            /// </summary>
            public static List<ListEntry> GetListEntries(IList<MetaDataItem> metaDataItems,int packageId,string packagePackageId)
            {
                var list = new List<ListEntry>();
                foreach (var itm in metaDataItems)
	            {
                    var listItem = new ListEntry();
                    SetMedataitem(ref listItem,itm,packageId,packagePackageId);
                    list.Add(listItem);
                }
                return list;
            }

            /// <summary>
            /// Searches the list from the start for an entry whose Id string equals the given
            /// entry's Id. Returns the first match, or null if there is none.
            /// </summary>
            public static ListEntry GetFromItem(List<ListEntry> newMedadataList,ListEntry newMedadata)
            {
                foreach (var metadata in newMedadataList)
                {
                    if (metadata.Id == newMedadata.Id)
                    {
                        return metadata;
                    }
                }
                return null;
            }
        }

        #endregion

        /// <summary>
        /// Names the supported value kinds. AddNew stores the member name as text in the ValueType
        /// column, so the numeric values are never stored.
        /// </summary>
        public enum ValueType
	    {
		    String,
            Numeric,
            Boolean,
            Date,
            Regular_Expressions
	    };
    }

    ///<summary>
    /// An object representation of the 'MetaData' table.
    ///</summary>
    public class MetaDataItem
    {
        #region Constructors

        /// <summary>
        /// Leaves Id at 0, the value GetItemID uses to mean "not found". Save and Delete on such an
        /// item then target ID 0.
        /// </summary>
        public MetaDataItem()
        {

        }

        /// <summary>
        /// The only way to set Id; GetAll uses it to carry the database key into the item.
        /// </summary>
        public MetaDataItem(int id)
        {
            _id = id;
        }

        #endregion

        #region properties and fields
        /// <summary>
        /// A separate helper, built from the same connection string as the one in MetaData.
        /// </summary>
        static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// MetaData.TableName also reads this, so this is the single place that names the table.
        /// </summary>
        public static readonly string TableName = "MetaData";

        /// <summary>
        /// Specifies what fields are should be included in a search
        /// </summary>
        public static List<Field> SearchFields()
        {
            // Returns a new list on each call, so callers can change it without affecting other
            // callers.
            var list = new List<Field>();
            list.Add(Field.ID);
            list.Add(Field.Variable);

            return list;
        }

        /// <summary>
        /// Specifies what fields values to return when paging results
        /// </summary>
        public static List<Field> SortFields()
        {
            var list = new List<Field>();
            list.Add(Field.Variable);
            list.Add(Field.ValueType);
            list.Add(Field.Required);

            return list;
        }

        /// <summary>
        /// Member names double as column names through ToString() throughout this file. Renaming a
        /// member changes which column is read or written.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID,
            Variable,
            Value,
            ValueType,
            DefaultValue,
            Required,
            MinLenght,
            MaxLenght,
            ValidationExpression,
            Description
        }

        private int _id = 0;

        public int Id
        {
            get { return _id; }
        }

        private string _variable = "";

        public string Variable
        {
            get { return _variable; }
            set { _variable = value; }
        }

        private string _valueType = "";

        public string ValueType
        {
            get { return _valueType; }
            set { _valueType = value; }
        }
        private string _defaultValue = "";

        public string DefaultValue
        {
            get { return _defaultValue; }
            set { _defaultValue = value; }
        }
        private bool _required = false;

        public bool Required
        {
            get { return _required; }
            set { _required = value; }
        }
        private int _minLenght = 0;

        public int MinLenght
        {
            get { return _minLenght; }
            set { _minLenght = value; }
        }
        /// <summary>
        /// Starts at int.MaxValue, so an item with no maximum accepts any length. This matches what
        /// GetAll assigns for a NULL MaxLenght cell.
        /// </summary>
        private int _maxlenght = int.MaxValue;

        public int MaxLenght
        {
            get { return _maxlenght; }
            set { _maxlenght = value; }
        }
        /// <summary>
        /// Unlike the other strings, this starts as null for an item built in code. Items loaded by
        /// GetAll get an empty string when the cell is NULL.
        /// </summary>
        private string _validationExpression;
        public string ValidationExpression
        {
            get { return _validationExpression; }
            set { _validationExpression = value; }
        }

        private string _description = "";

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public string _tmpValue;
        #endregion
        #region "software to MetaData"
        /// <summary>
        /// Links this item to a software package. A nested query looks for software rows that
        /// already have a link row with both keys, and if any exist the method throws. That
        /// exception, like any failure of the insert, is caught below and only logged, so the
        /// caller is not told whether the link was made.
        /// </summary>
        public void AddToPackage(SoftwareItem package)
        {

            try
            {
                var subquery = new SelectQueryBuilder();
                subquery.SelectFromTable("SoftwareToMetaData");
                subquery.SelectColumn("FK_SoftwareID");
                subquery.AddWhere("FK_SoftwareID", Comparison.Equals, package.Id);
                subquery.AddWhere("FK_MetaDataID", Comparison.Equals,_id);

                var query = new SelectQueryBuilder();
                query.SelectFromTable(SoftwareItem.TableName);
                query.AddWhere("ID", Comparison.In, new SqlLiteral(subquery.BuildQuery()));
                // Software.GetAll runs the check query; only whether any row comes back matters
                // here.
                if (Software.GetAll(query).Count > 0)
                    throw new Exception("MetaDataItem is already linked to this package");

            InsertQueryBuilder insertQuery = new InsertQueryBuilder();
            insertQuery.Table = "SoftwareToMetaData";
            insertQuery.SetField("FK_SoftwareID", package.Id);
            insertQuery.SetField("FK_MetaDataID",_id);
            SqlHelper.ExecuteNonQuery(insertQuery.BuildQuery());

            Logging.AddNew(LogType.System, (string.Format("MetaDataItem '{0}' Linked to Package '{1}'", _variable, _id)));
                }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, (string.Format("Unable to link MetaDataItem '{0}' to Package '{1}'. " + ex.Message, _variable, _id)));
            }
        }
        /// <summary>
        /// Deletes only the link row that holds both this item's ID and the package ID; the
        /// MetaData row stays. Errors are logged and not rethrown.
        /// </summary>
        public void RemoveFromPackage(SoftwareItem package)
        {
            try
            {
                var deletequery = new DeleteQueryBuilder();
            deletequery.Table = string.Format("[{0}]", "SoftwareToMetaData");
            deletequery.AddWhere(new WhereClause("FK_SoftwareID", Comparison.Equals, package.Id));
            deletequery.AddWhere(new WhereClause("FK_MetaDataID", Comparison.Equals, this._id));

            SqlHelper.ExecuteNonQuery(deletequery.BuildQuery());

            Logging.AddNew(LogType.System, ("MetaData '" + _variable + "' unlinked for package '" + package.Name + "'"));
            }
            catch (Exception ex)
            {
                Logging.AddNew(LogType.System, (string.Format("Unable to unlink MetaDataItem '{0}' from Package '{1}'. " + ex.Message, _variable, _id)));
            }
        }
        #endregion
        #region Public Methods

        /// <summary>
        /// Writes every editable field back to the row with this Id. The name check allows the
        /// item's own row. Example: item 5 keeping Variable "Language" gets 5 back and passes.
        /// Renaming it to a Variable owned by item 7 gets 7, which is neither 5 nor 0, so
        /// DuplicateNameException is thrown.
        /// </summary>
        public void Save()
        {
            if (Variable == "") throw new ArgumentException("Missing value for property!", "Variable");
            int uniqueNameCheck = MetaData.GetItemID(Variable);
            if (uniqueNameCheck != _id && uniqueNameCheck != 0)
            {
                throw new DuplicateNameException(string.Format("{0} already exists! (Variable: {1})", TableName, Variable));
            }

            UpdateQueryBuilder query = new UpdateQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            query.SetField(MetaDataItem.Field.Variable.ToString(), Variable);
            query.SetField(MetaDataItem.Field.ValueType.ToString(), ValueType);
            query.SetField(MetaDataItem.Field.DefaultValue.ToString(), DefaultValue);
            query.SetField(MetaDataItem.Field.MinLenght.ToString(), MinLenght);
            query.SetField(MetaDataItem.Field.MaxLenght.ToString(), MaxLenght);
            query.SetField(MetaDataItem.Field.Required.ToString(), Required);
            query.SetField(MetaDataItem.Field.ValidationExpression.ToString(), ValidationExpression);
            query.SetField(MetaDataItem.Field.Description.ToString(), Description);

            
            // The row is found by Id, so an item made with the parameterless constructor (Id 0)
            // updates a row only if one has ID 0.
            query.AddWhere(new WhereClause(MetaDataItem.Field.ID.ToString(), Comparison.Equals, this.Id));

            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, (string.Format("{0} {1} updated! (Variable: {2})", TableName, _id, Variable)));
        }

        /// <summary>
        /// Removes only the MetaData row for this Id and leaves link rows in SoftwareToMetaData in
        /// place. MetaData.DeleteMetadata, by contrast, removes the links first.
        /// </summary>
        public void Delete()
        {
            DeleteQueryBuilder query = new DeleteQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);
            query.AddWhere(new WhereClause(MetaDataItem.Field.ID.ToString(), Comparison.Equals, this.Id));
            SqlHelper.ExecuteNonQuery(query.BuildQuery());

            Logging.AddNew(LogType.System, (string.Format("{0} {1} deleted! (Variable: {2})", TableName, Id, Variable)));
        }
        #endregion
    }







    /// <summary>
    /// Static data access for publishing profiles. It follows the same read, lookup and create
    /// pattern as MetaData.
    /// </summary>
    public class PublishingProfile
    {
        #region "datamethods & helper methods"

        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        private static string TableName = PublishingProfileItem.TableName;

        #region Get

        /// <summary>
        /// Return a collection of items using a query statement
        /// </summary>
        public static IList<PublishingProfileItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // Works as in MetaData.GetAll: null means every row, and the table is added here for
            // all lookups.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable("[" + TableName + "]");

            var results = new List<PublishingProfileItem>();
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());
            foreach (DataRow dr in dt.Rows)
            {
                int id = Int32.Parse(dr[PublishingProfileItem.Field.ID.ToString()].ToString());
                var item = new PublishingProfileItem(id);
                item.Name = dr[PublishingProfileItem.Field.Name.ToString()].ToString();
                item.Description = dr[PublishingProfileItem.Field.Description.ToString()].ToString();

                // Optional columns are read with TryParse, so a NULL or malformed cell never
                // throws here. bool.TryParse leaves false for any text that is not a boolean. Only
                // ID uses a throwing Parse, unlike MetaData.GetAll, where Required and the lengths
                // can throw as well.
                bool deflt = false;
                bool.TryParse(dr[PublishingProfileItem.Field.Default.ToString()].ToString(), out deflt);
                item.Default = deflt;

                int priorty = 1;
                int.TryParse(dr[PublishingProfileItem.Field.Priority.ToString()].ToString(), out priorty);
                item.Priority = priorty;

                int contentDwonload = 0;
                int.TryParse(dr[PublishingProfileItem.Field.ContentDownload.ToString()].ToString(), out contentDwonload);
                item.ContentDownload = contentDwonload;

                // Copied as text, so a NULL cell becomes an empty string.
                item.MSILoggingOptions = dr[PublishingProfileItem.Field.MSILoggingOptions.ToString()].ToString();
                
                
                bool forcex86 = false;
                bool.TryParse(dr[PublishingProfileItem.Field.Forcex86.ToString()].ToString(), out forcex86);
                item.Forcex86 = forcex86;

                int installBehaviour = 0;
                int.TryParse(dr[PublishingProfileItem.Field.InstallBehaviour.ToString()].ToString(), out installBehaviour);
                item.InstallBehaviour = installBehaviour;

                int logonBehaviour = 0;
                int.TryParse(dr[PublishingProfileItem.Field.LogonBehaviour.ToString()].ToString(), out logonBehaviour);
                item.LogonBehaviour = logonBehaviour;

                bool deploy = false;
                bool.TryParse(dr[PublishingProfileItem.Field.PreDeloy.ToString()].ToString(), out deploy);
                item.PreDeploy = deploy;

                bool sendWol = false;
                bool.TryParse(dr[PublishingProfileItem.Field.SendWOL.ToString()].ToString(), out sendWol);
                item.SendWOL = sendWol;

                bool allowMeteredClientDownload = false;
                bool.TryParse(dr[PublishingProfileItem.Field.AllowMeteredClientDownload.ToString()].ToString(), out allowMeteredClientDownload);
                item.AllowMeteredClientDownload = allowMeteredClientDownload;

                bool utc = false;
                bool.TryParse(dr[PublishingProfileItem.Field.UseUTC.ToString()].ToString(), out utc);
                item.UseUTC = utc;

                bool allowUninstallAfterDeadline = false;
                bool.TryParse(dr[PublishingProfileItem.Field.AllowUninstallAfterDeadline.ToString()].ToString(), out allowUninstallAfterDeadline);
                item.AllowUninstallAfterDeadline = allowUninstallAfterDeadline;

                bool allowRestartAfterDeadline = false;
                bool.TryParse(dr[PublishingProfileItem.Field.AllowRestartAfterDeadline.ToString()].ToString(), out allowRestartAfterDeadline);
                item.AllowRestartAfterDeadline = allowRestartAfterDeadline;

                results.Add(item);
            }
            dt.Dispose();
            // Returns a read-only wrapper, as in MetaData.GetAll.
            return results.AsReadOnly();
        }

        /// <summary>
        /// Return a collection of all items 
        /// </summary>
        public static IList<PublishingProfileItem> GetAll()
        {
            return GetAll(null);
        }

         

        /// <summary>
        /// Gets an item by its primary key
        /// </summary>
        public static PublishingProfileItem GetItem(int id)
        {
            // Returns null when no row matches and also when several do.
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(PublishingProfileItem.Field.ID.ToString(), Comparison.Equals, id);
            IList<PublishingProfileItem> items = GetAll(query);
            if (items.Count == 1)
            {
                return items[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets an item by its name
        /// </summary>
        public static PublishingProfileItem GetItem(string name)
        {
            SelectQueryBuilder query = new SelectQueryBuilder();
            query.AddWhere(PublishingProfileItem.Field.Name.ToString(), Comparison.Equals, name);
            IList<PublishingProfileItem> items = GetAll(query);
            if (items.Count == 1)
            {
                return items[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the unique id of an item by its name
        /// </summary>
        public static int GetItemID(string name)
        {
            // 0 means there is no profile with this name; AddNew treats any positive ID as a
            // clash.
            PublishingProfileItem item = GetItem(name);
            if (item == null) return 0;
            return item.Id;
        }

        /// <summary>
        /// Returns a filtered collection of items
        /// Example: GetByField(PublishingProfileItem.Field.Name,Comparison.Like,"San%")
        /// </summary>
        public static IList<PublishingProfileItem> GetByField(PublishingProfileItem.Field field, Comparison @operator, object compareValue)
        {
            var query = new SelectQueryBuilder();
            query.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(query);
        }
        #endregion

        #region Create

        /// <summary>
        /// Inserts only Name, so every other column takes its value from the table. The new profile
        /// is then read back by name, so it is returned with its ID.
        /// </summary>
        public static PublishingProfileItem AddNew(string name)
        {
            if (name == string.Empty) throw new ArgumentException("Missing value for parameter!", "Name");
            if (GetItemID(name) > 0) throw new DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name));

            InsertQueryBuilder query = new InsertQueryBuilder();
            query.Table = string.Format("[{0}]", TableName);

            query.SetField(PublishingProfileItem.Field.Name.ToString(), name);


            SqlHelper.ExecuteNonQuery(query.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created! (Name: {1})", TableName, name));
            return GetItem(name);
        }
        #endregion
        #endregion
    }
}
