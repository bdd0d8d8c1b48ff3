/*
 * Maps rows of the ApplicationTemplate table to ApplicationTemplateItem objects and back.
 * ApplicationTemplate supplies the static reads and the insert, while each item updates and
 * deletes its own row. Column names come from the Field enum's member names via ToString, so each
 * member name must match a column. AddNew inserts just the template name and re-reads the row to
 * learn its generated ID, and the returned item can then be filled in and saved. List properties
 * are stored as comma-joined strings and split back on read, and each template's deployment types
 * are loaded, saved and deleted along with it.
 */
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Serializable template record whose Id is fixed at construction; every other value is a
    /// settable property that Save writes back to the row with that Id.
    /// </summary>
    [Serializable]
    public class ApplicationTemplateItem : Interfaces.ITemplate
    {
        /// <summary>
        /// Each member's name is used verbatim as a column name through ToString in this file's
        /// queries, so a member name must match its column exactly.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID,
            TemplateName,
            TemplateDescription,
            ApplicationName,
            ApplicationVersion,
            ApplicationManufacturer,
            ApplicationLanguages,
            ApplicationDescription,
            ApplicationOptionalReference,
            ApplicationAdministrativeCategories,
            ApplicationOwners,
            ApplicationSupportContact,
            ApplicationSourceFolder,
            ApplicationUpdateDPOnSchedule,
            ApplicationDPSchedule,
            ApplicationBinaryReplication,
            ApplicationAllowAsTS,
            ApplicationPriority,
            ApplicationDistributeToPreferredDPEnabled,
            ApplicationPrestagedContent,
            LimitingCollection,
            DistributionGroups,
            DistributionPoints,
            DeploymentTypes,
            PackageID,
            ProgramID,
            CollectionID
        }

        #region Private
        /// <summary>
        /// Stays 0 for an item built with the parameterless constructor; GetItemID also uses 0 to
        /// mean no matching row.
        /// </summary>
        private int _Id = 0;
        private string _TemplateName;
        private string _TemplateDescription;
        private string _ApplicationName;
        private string _ApplicationVersion;
        private string _ApplicationManufacturer;
        /// <summary>
        /// Held as a list but stored as one comma-joined column, so an entry that itself contains a
        /// comma comes back as two entries after a round trip.
        /// </summary>
        private List<string> _ApplicationLanguages;
        private string _ApplicationDescription;
        private string _ApplicationOptionalReference;
        private List<string> _ApplicationAdministrativeCategories;
        private List<string> _ApplicationOwners;
        private string _ApplicationSupportContact;
        private string _ApplicationSourceFolder;
        private bool _ApplicationUpdateDPOnSchedule;
        private string _ApplicationDPSchedule;
        private bool _ApplicationBinaryReplication;
        private bool _ApplicationAllowAsTS;
        private int _ApplicationPriority;
        private bool _ApplicationDistributeToPreferredDPEnabled;
        private int _ApplicationPrestagedContent;
        private string _LimitingCollection;
        private List<string> _DistributionGroups;
        private List<string> _DistributionPoints;
        /// <summary>
        /// Child records that GetAll loads from the template's ID and that Save and Delete process
        /// together with this template.
        /// </summary>
        private List<ApplicationDeploymentTypeTemplateItem> _DeploymentTypes;
        private string _PackageID;
        private string _ProgramID;
        private string _CollectionID;
        #endregion

        #region Public
        /// <summary>
        /// Read-only: the int constructor is the only way to set it, and GetAll uses it with the ID
        /// read from the row.
        /// </summary>
        public int Id => _Id;

        public string TemplateName
        {
            get { return _TemplateName; }
            set { _TemplateName = value; }
        }
        public string TemplateDescription
        {
            get { return _TemplateDescription; }
            set { _TemplateDescription = value; }
        }
        public string ApplicationName
        {
            get { return _ApplicationName; }
            set { _ApplicationName = value; }
        }
        public string ApplicationVersion
        {
            get { return _ApplicationVersion; }
            set { _ApplicationVersion = value; }
        }
        public string ApplicationManufacturer
        {
            get { return _ApplicationManufacturer; }
            set { _ApplicationManufacturer = value; }
        }
        public List<string> ApplicationLanguages
        {
            get { return _ApplicationLanguages; }
            set { _ApplicationLanguages = value; }
        }
        public string ApplicationDescription
        {
            get { return _ApplicationDescription; }
            set { _ApplicationDescription = value; }
        }
        public string ApplicationOptionalReference
        {
            get { return _ApplicationOptionalReference; }
            set { _ApplicationOptionalReference = value; }
        }
        public List<string> ApplicationAdministrativeCategories
        {
            get { return _ApplicationAdministrativeCategories; }
            set { _ApplicationAdministrativeCategories = value; }
        }
        public List<string> ApplicationOwners
        {
            get { return _ApplicationOwners; }
            set { _ApplicationOwners = value; }
        }
        public string ApplicationSupportContact
        {
            get { return _ApplicationSupportContact; }
            set { _ApplicationSupportContact = value; }
        }
        public string ApplicationSourceFolder
        {
            get { return _ApplicationSourceFolder; }
            set { _ApplicationSourceFolder = value; }
        }
        public bool ApplicationUpdateDPOnSchedule
        {
            get { return _ApplicationUpdateDPOnSchedule; }
            set { _ApplicationUpdateDPOnSchedule = value; }
        }
        public string ApplicationDPSchedule
        {
            get { return _ApplicationDPSchedule; }
            set { _ApplicationDPSchedule = value; }
        }
        public bool ApplicationBinaryReplication
        {
            get { return _ApplicationBinaryReplication; }
            set { _ApplicationBinaryReplication = value; }
        }
        public bool ApplicationAllowAsTS
        {
            get { return _ApplicationAllowAsTS; }
            set { _ApplicationAllowAsTS = value; }
        }
        public int ApplicationPriority
        {
            get { return _ApplicationPriority; }
            set { _ApplicationPriority = value; }
        }
        public bool ApplicationDistributeToPreferredDPEnabled
        {
            get { return _ApplicationDistributeToPreferredDPEnabled; }
            set { _ApplicationDistributeToPreferredDPEnabled = value; }
        }
        public int ApplicationPrestagedContent
        {
            get { return _ApplicationPrestagedContent; }
            set { _ApplicationPrestagedContent = value; }
        }
        public List<ApplicationDeploymentTypeTemplateItem> DeploymentTypes
        {
            get { return  _DeploymentTypes; }
            set { _DeploymentTypes = value; }
        }
        public string LimitingCollection
        {
            get { return _LimitingCollection; }
            set { _LimitingCollection = value; }
        }
        public List<string> DistributionGroups
        {
            get { return _DistributionGroups; }
            set { _DistributionGroups = value; }
        }
        public List<string> DistributionPoints
        {
            get { return _DistributionPoints; }
            set { _DistributionPoints = value; }
        }
        public string PackageID
        {
            get { return _PackageID; }
            set { _PackageID = value; }
        }
        public string ProgramID
        {
            get { return _ProgramID; }
            set { _ProgramID = value; }
        }
        public string CollectionID
        {
            get { return _CollectionID; }
            set { _CollectionID = value; }
        }
        #endregion

        #region Constructor
        public ApplicationTemplateItem()
        {
        }

        /// <summary>
        /// Binds the item to an existing row; Save and Delete target the row whose ID column equals
        /// this value.
        /// </summary>
        public ApplicationTemplateItem(int id)
        {
            _Id = id;
        }
        #endregion

        #region Update / Save / Delete
        /// <summary>
        /// Created when the type is first used, from the connection string in GlobalSettings at
        /// that moment.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Public so ApplicationTemplate can reuse it and both classes address the same table.
        /// </summary>
        public static readonly string TableName = "ApplicationTemplate";

        /// <summary>
        /// Updates the row with this Id from the properties set below, then saves each deployment
        /// type and logs. The name must be non-empty and must not belong to a different row. The
        /// list properties must be non-null, because String.Join throws ArgumentNullException on a
        /// null list.
        /// </summary>
        public void Save()
        {
            // Check for required values
            if(TemplateName == string.Empty)
            {
                ArgumentException ex = new ArgumentException("Missing value for property!", "Name");
                throw ex;
            }
            // Check for name duplicate
            if (ApplicationTemplate.GetItemID(TemplateName) != this._Id && ApplicationTemplate.GetItemID(TemplateName) != 0)
            {
                // Trace: with this _Id at 5, if GetItemID finds another row 7 with the same name,
                // 7 is neither 5 nor 0 and this throws; if it returns 5 (this row) or 0 (no single
                // match), saving continues.
                DuplicateNameException ex = new DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, TemplateName));
                throw ex;
            }

            // Only the columns set below change; PackageID, ProgramID, CollectionID and
            // DeploymentTypes are not among the columns this update writes.
            UpdateQueryBuilder uqb = new UpdateQueryBuilder();
            // Square brackets quote the table name as an identifier in the generated SQL.
            uqb.Table = string.Format("[{0}]", TableName);
            uqb.SetField(Field.TemplateName.ToString(), TemplateName);
            uqb.SetField(Field.TemplateDescription.ToString(), TemplateDescription);
            uqb.SetField(Field.ApplicationName.ToString(), ApplicationName);
            uqb.SetField(Field.ApplicationVersion.ToString(), ApplicationVersion);
            uqb.SetField(Field.ApplicationManufacturer.ToString(), ApplicationManufacturer);
            // Example: languages ["en","de"] are stored as "en,de", and GetAll splits that back
            // into the same two entries.
            uqb.SetField(Field.ApplicationLanguages.ToString(), String.Join(",", ApplicationLanguages));
            uqb.SetField(Field.ApplicationDescription.ToString(), ApplicationDescription);
            uqb.SetField(Field.ApplicationOptionalReference.ToString(), ApplicationOptionalReference);
            uqb.SetField(Field.ApplicationAdministrativeCategories.ToString(), String.Join(",", ApplicationAdministrativeCategories));
            uqb.SetField(Field.ApplicationOwners.ToString(), String.Join(",", ApplicationOwners));
            uqb.SetField(Field.ApplicationSupportContact.ToString(), ApplicationSupportContact);
            uqb.SetField(Field.ApplicationSourceFolder.ToString(), ApplicationSourceFolder);
            // Booleans and ints are passed as typed values here; GetAll later parses them back
            // from their string form.
            uqb.SetField(Field.ApplicationUpdateDPOnSchedule.ToString(), ApplicationUpdateDPOnSchedule);
            uqb.SetField(Field.ApplicationDPSchedule.ToString(), ApplicationDPSchedule);
            uqb.SetField(Field.ApplicationBinaryReplication.ToString(), ApplicationBinaryReplication);
            uqb.SetField(Field.ApplicationAllowAsTS.ToString(), ApplicationAllowAsTS);
            uqb.SetField(Field.ApplicationPriority.ToString(), ApplicationPriority);
            uqb.SetField(Field.ApplicationDistributeToPreferredDPEnabled.ToString(), ApplicationDistributeToPreferredDPEnabled);
            uqb.SetField(Field.ApplicationPrestagedContent.ToString(), ApplicationPrestagedContent);
            uqb.SetField(Field.LimitingCollection.ToString(), LimitingCollection);
            uqb.SetField(Field.DistributionGroups.ToString(), String.Join(",", DistributionGroups));
            uqb.SetField(Field.DistributionPoints.ToString(), String.Join(",", DistributionPoints));
            // Restricts the update to the row with this Id; an item from the parameterless
            // constructor has Id 0 and so targets the row with ID 0.
            uqb.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(uqb.BuildQuery());

            // Children are saved after the parent row is updated. The null-conditional skips this
            // step when no list was assigned, and an empty list saves nothing.
            DeploymentTypes?.ForEach(d => d.Save());
            // Written only after the update and every child save return without throwing.
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated. (Name: {2})", TableName, this._Id.ToString(), TemplateName));
        }

        /// <summary>
        /// Deletes each deployment type first, then this template's row, then logs the deletion;
        /// the in-memory object keeps its values.
        /// </summary>
        public void Delete()
        {
            DeploymentTypes?.ForEach(t => t.Delete());

            DeleteQueryBuilder dqb = new DeleteQueryBuilder();
            dqb.Table = string.Format("[{0}]", TableName);
            dqb.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(dqb.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted. (Name: {2})", TableName, Id.ToString(), TemplateName));
        }
        #endregion
    }

    /// <summary>
    /// Static data-access entry point for application templates: builds SELECT and INSERT queries
    /// and turns result rows into ApplicationTemplateItem objects.
    /// </summary>
    public class ApplicationTemplate
    {
        #region Methods
        /// <summary>
        /// A separate helper from the one in ApplicationTemplateItem, built from the same
        /// connection string.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);

        private static string TableName = ApplicationTemplateItem.TableName;

        /// <summary>
        /// Runs the given select, or an unfiltered one when null, against the template table and
        /// maps each row to an item. Each row needs one further lookup to load that template's
        /// deployment types. The table is set here, so a caller's builder only needs to carry where
        /// clauses. The result is a read-only wrapper, and adding to it throws
        /// NotSupportedException.
        /// </summary>
        public static IList<ApplicationTemplateItem> GetAll(SelectQueryBuilder selectStatement)
        {
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(string.Format("[{0}]", TableName));

            List<ApplicationTemplateItem> list = new List<ApplicationTemplateItem>();
            DataTable dt = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow dr in dt.Rows)
            {
                // int.Parse throws FormatException if the ID column does not hold a number, which
                // aborts the whole read.
                int id = int.Parse(dr[ApplicationTemplateItem.Field.ID.ToString()].ToString());
                var item = new ApplicationTemplateItem(id);
                // String columns go through ToString, so a DBNull value becomes an empty string
                // rather than null.
                item.TemplateName = dr[ApplicationTemplateItem.Field.TemplateName.ToString()].ToString();
                item.TemplateDescription = dr[ApplicationTemplateItem.Field.TemplateDescription.ToString()].ToString();
                item.ApplicationName = dr[ApplicationTemplateItem.Field.ApplicationName.ToString()].ToString();
                item.ApplicationVersion = dr[ApplicationTemplateItem.Field.ApplicationVersion.ToString()].ToString();
                item.ApplicationManufacturer = dr[ApplicationTemplateItem.Field.ApplicationManufacturer.ToString()].ToString();
                // Splitting always yields at least one entry: an empty column becomes a list
                // holding one empty string, and "en,de" becomes ["en","de"].
                item.ApplicationLanguages = dr[ApplicationTemplateItem.Field.ApplicationLanguages.ToString()].ToString().Split(',').ToList();
                item.ApplicationDescription = dr[ApplicationTemplateItem.Field.ApplicationDescription.ToString()].ToString();
                item.ApplicationOptionalReference = dr[ApplicationTemplateItem.Field.ApplicationOptionalReference.ToString()].ToString();
                item.ApplicationAdministrativeCategories = dr[ApplicationTemplateItem.Field.ApplicationAdministrativeCategories.ToString()].ToString().Split(',').ToList();
                item.ApplicationOwners = dr[ApplicationTemplateItem.Field.ApplicationOwners.ToString()].ToString().Split(',').ToList();
                item.ApplicationSupportContact = dr[ApplicationTemplateItem.Field.ApplicationSupportContact.ToString()].ToString();
                item.ApplicationSourceFolder = dr[ApplicationTemplateItem.Field.ApplicationSourceFolder.ToString()].ToString();
                item.ApplicationDPSchedule = dr[ApplicationTemplateItem.Field.ApplicationDPSchedule.ToString()].ToString();
                item.LimitingCollection = dr[ApplicationTemplateItem.Field.LimitingCollection.ToString()].ToString();
                item.DistributionPoints = dr[ApplicationTemplateItem.Field.DistributionPoints.ToString()].ToString().Split(',').ToList();
                item.DistributionGroups = dr[ApplicationTemplateItem.Field.DistributionGroups.ToString()].ToString().Split(',').ToList();

                // TryParse accepts "True" or "False" in any letter case; any other text, including
                // the empty string from a NULL, leaves false.
                bool updateOnSchedule = false;
                bool.TryParse(dr[ApplicationTemplateItem.Field.ApplicationUpdateDPOnSchedule.ToString()].ToString(), out updateOnSchedule);
                item.ApplicationUpdateDPOnSchedule = updateOnSchedule;

                bool binaryReplication = false;
                bool.TryParse(dr[ApplicationTemplateItem.Field.ApplicationBinaryReplication.ToString()].ToString(), out binaryReplication);
                item.ApplicationBinaryReplication = binaryReplication;
                
                bool allowAsTS = false;
                bool.TryParse(dr[ApplicationTemplateItem.Field.ApplicationAllowAsTS.ToString()].ToString(), out allowAsTS);
                item.ApplicationAllowAsTS = allowAsTS;

                // A non-numeric or empty value leaves the priority at 0.
                int applicationPriority = 0;
                int.TryParse(dr[ApplicationTemplateItem.Field.ApplicationPriority.ToString()].ToString(), out applicationPriority);
                item.ApplicationPriority = applicationPriority;

                bool distributeToPreferredDPEnabled = false;
                bool.TryParse(dr[ApplicationTemplateItem.Field.ApplicationDistributeToPreferredDPEnabled.ToString()].ToString(), out distributeToPreferredDPEnabled);
                item.ApplicationDistributeToPreferredDPEnabled = distributeToPreferredDPEnabled;

                // No initial value is needed because TryParse always assigns its out parameter,
                // with 0 on failure.
                int prestagedContent;
                int.TryParse(dr[ApplicationTemplateItem.Field.ApplicationPrestagedContent.ToString()].ToString(), out prestagedContent);
                item.ApplicationPrestagedContent = prestagedContent;

                // Keyed by the template's ID, so every row costs one more lookup; ToList copies
                // the result into a mutable list that Save and Delete iterate.
                item.DeploymentTypes = ApplicationDeploymentTypeTemplate.GetDeploymentTypesForApplication(id).ToList();

                list.Add(item);
            }

            // The table is disposed once all rows have been copied into items.
            dt.Dispose();
            return list.AsReadOnly();
        }

        /// <summary>
        /// Convenience overload that returns every template.
        /// </summary>
        public static IList<ApplicationTemplateItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Returns null both when no row has this ID and when more than one does.
        /// </summary>
        public static ApplicationTemplateItem GetItem(int id)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(ApplicationTemplateItem.Field.ID.ToString(), Comparison.Equals, id);

            IList<ApplicationTemplateItem> list = GetAll(selectStatement);
            if (list.Count == 1)
                return list[0];
            else
                return null;
        }

        /// <summary>
        /// Follows the same rule as the ID overload: the result is null unless exactly one row has
        /// this TemplateName, so a duplicated name reads as missing.
        /// </summary>
        public static ApplicationTemplateItem GetItem(string name)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(ApplicationTemplateItem.Field.TemplateName.ToString(), Comparison.Equals, name);

            IList<ApplicationTemplateItem> list = GetAll(selectStatement);
            if (list.Count == 1)
                return list[0];
            else
                return null;
        }

        /// <summary>
        /// Returns 0 when GetItem yields null, which Save and AddNew treat as the name being free.
        /// </summary>
        public static int GetItemID(string name)
        {
            ApplicationTemplateItem item = GetItem(name);
            if (item == null)
                return 0;
            else
                return item.Id;
        }

        /// <summary>
        /// Filters on any mapped column with the given comparison; the column name comes from the
        /// enum member's name.
        /// </summary>
        public static IList<ApplicationTemplateItem> GetByField(ApplicationTemplateItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Inserts a row holding only the template name, leaving the other columns to the table,
        /// then re-reads the row by name to obtain the generated ID. The result is whatever GetItem
        /// returns, so it is null if the re-read does not find exactly one row with that name.
        /// </summary>
        public static ApplicationTemplateItem AddNew(string name)
        {
            if (name == string.Empty)
            {
                ArgumentException ex = new ArgumentException("Missing value for parameter!", "Name");
                throw ex;
            }
            // Any positive ID means another row already owns the name.
            if (GetItemID(name) > 0)
            {
                DuplicateNameException ex = new DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name));
                throw ex;
            }

            InsertQueryBuilder iqb = new InsertQueryBuilder();
            iqb.Table = string.Format("[{0}]", TableName);
            // Only the name is set; the other properties can be filled on the returned item and
            // written with Save.
            iqb.SetField(ApplicationTemplateItem.Field.TemplateName.ToString(), name);

            SqlHelper.ExecuteNonQuery(iqb.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created! (Name: {1})", TableName, name));

            return GetItem(name);
        }
        #endregion
    }
}
