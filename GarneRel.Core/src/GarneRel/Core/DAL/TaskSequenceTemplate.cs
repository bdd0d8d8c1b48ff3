/*
 * Loads, creates, updates and deletes task sequence template rows in one SQL table, mapping each
 * row to and from a TaskSequenceTemplateItem. The names of the Field enum members double as the
 * column names. Every read path (GetItem by ID or name, GetItemID and GetByField) builds a
 * SelectQueryBuilder and passes it to GetAll. GetAll turns each DataRow into an item, decrypts the
 * two password columns and resolves the stored application and package ID lists against the
 * Software catalogue. AddNew inserts a row holding only the name and reads it back to get its ID;
 * later changes go through the item's own Save and Delete, both keyed on that ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Static data-access class with no instance state; the SqlHelper and table name are set once
    /// when the type initialises, and every method builds and runs its own query.
    /// </summary>
    public class TaskSequenceTemplate
    {
        /// <summary>
        /// Built once from GlobalSettings.DBConnString on first use of the type, and shared by
        /// every query this class issues.
        /// </summary>
        private static readonly SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Taken from the item class so that both classes bracket and query the same table name.
        /// </summary>
        private static readonly string TableName = TaskSequenceTemplateItem.TableName;

        /// <summary>
        /// Gets all TaskSequenceTemplates that match the supplied select criteria, if any
        /// </summary>
        /// <param name="selectStatement"></param>
        /// <returns></returns>
        public static IList<TaskSequenceTemplateItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // A null builder means no WHERE clause, so every row is returned. A supplied builder
            // gets its FROM table set here, so callers only add conditions.
            if (selectStatement == null) selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(string.Format("[{0}]", TableName));

            var taskSequenceTemplates = new List<TaskSequenceTemplateItem>();
            // The whole result set is read into memory before mapping, and items are added in the
            // order the query returns the rows.
            var dataTable = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            foreach (DataRow dataRow in dataTable.Rows)
            {
                // The ID is parsed with int.Parse rather than TryParse, so an ID cell whose text
                // is not an integer throws and aborts the whole call. The int constructor is the
                // only way to give an item its Id.
                var iid = int.Parse(dataRow[TaskSequenceTemplateItem.Field.ID.ToString()].ToString());
                var item = new TaskSequenceTemplateItem(iid);

                // Get various data fields and load into our properties
                item.TemplateName = dataRow[TaskSequenceTemplateItem.Field.TemplateName.ToString()].ToString();
                item.TemplateDescription = dataRow[TaskSequenceTemplateItem.Field.TemplateDescription.ToString()].ToString();

                // Each cell is looked up by the enum member's name, so renaming a Field member
                // changes the column that is read. A DBNull cell becomes an empty string through
                // ToString.
                item.TaskSequenceName = dataRow[TaskSequenceTemplateItem.Field.TaskSequenceName.ToString()].ToString();
                item.TemplateName = dataRow[TaskSequenceTemplateItem.Field.TemplateName.ToString()].ToString();
                item.TaskSequenceDescription = dataRow[TaskSequenceTemplateItem.Field.TaskSequenceDescription.ToString()].ToString();
                item.BootImageID = dataRow[TaskSequenceTemplateItem.Field.BootImageID.ToString()].ToString();
                item.OSImageID = dataRow[TaskSequenceTemplateItem.Field.OSImageID.ToString()].ToString();
                // Numeric and boolean cells are parsed from their text with TryParse. On failure
                // TryParse sets its out value to 0 or false, so an empty or malformed cell yields
                // 0 or false instead of throwing.
                var osImageIndex = 0;
                int.TryParse(dataRow[TaskSequenceTemplateItem.Field.OSImageIndex.ToString()].ToString(), out osImageIndex);
                item.OSImageIndex = osImageIndex;
                item.Organization = dataRow[TaskSequenceTemplateItem.Field.Organization.ToString()].ToString();
                item.OrganizationUserName = dataRow[TaskSequenceTemplateItem.Field.OrganizationUserName.ToString()].ToString();
                var formatTarget = false;
                // bool.TryParse accepts only the words True or False, ignoring case and
                // surrounding whitespace, so a cell whose text is 1 or 0 reads as false.
                bool.TryParse(dataRow[TaskSequenceTemplateItem.Field.FormatTarget.ToString()].ToString(), out formatTarget);
                item.FormatTarget = formatTarget;
                var useBitLocker = false;
                bool.TryParse(dataRow[TaskSequenceTemplateItem.Field.UseBitLocker.ToString()].ToString(), out useBitLocker);
                item.UseBitLocker = useBitLocker;
                item.WindowsProductKey = dataRow[TaskSequenceTemplateItem.Field.WindowsProductKey.ToString()].ToString();
                var serverLicensingMode = 0;
                int.TryParse(dataRow[TaskSequenceTemplateItem.Field.ServerLicensingMode.ToString()].ToString(), out serverLicensingMode);
                item.ServerLicensingMode = serverLicensingMode;
                var maxServerConnections = 5;
                int.TryParse(dataRow[TaskSequenceTemplateItem.Field.MaxServerConnections.ToString()].ToString(), out maxServerConnections);
                item.MaxServerConnections = maxServerConnections;
                var randomizeLocalAdmin = false;
                bool.TryParse(dataRow[TaskSequenceTemplateItem.Field.RandomizeLocalAdmin.ToString()].ToString(), out randomizeLocalAdmin);
                item.RandomizeLocalAdmin = randomizeLocalAdmin;
                // The stored text goes through DPAPICrypt.Decrypt, so the property holds the
                // decrypted form. Save passes it back through DPAPICrypt.Encrypt, so the two calls
                // must change together.
                item.LocalAdminPassword = DPAPICrypt.Decrypt(dataRow[TaskSequenceTemplateItem.Field.LocalAdminPassword.ToString()].ToString());
                var joinWorkgroup = false;
                bool.TryParse(dataRow[TaskSequenceTemplateItem.Field.JoinWorkgroup.ToString()].ToString(), out joinWorkgroup);
                item.JoinWorkgroup = joinWorkgroup;


                item.WorkgroupName = dataRow[TaskSequenceTemplateItem.Field.WorkgroupName.ToString()].ToString();
                var joinDomain = false;
                bool.TryParse(dataRow[TaskSequenceTemplateItem.Field.JoinDomain.ToString()].ToString(), out joinDomain);
                item.JoinDomain = joinDomain;
                item.DomainName = dataRow[TaskSequenceTemplateItem.Field.DomainName.ToString()].ToString();
                item.DomainOU = dataRow[TaskSequenceTemplateItem.Field.DomainOU.ToString()].ToString();
                item.DomainJoinUserName = dataRow[TaskSequenceTemplateItem.Field.DomainJoinUserName.ToString()].ToString();
                // Uses the same decrypt-on-load pairing as the local admin password; Save encrypts
                // this value again before writing it.
                item.DomainJoinUserPassword = DPAPICrypt.Decrypt(dataRow[TaskSequenceTemplateItem.Field.DomainJoinUserPassword.ToString()].ToString());
                item.ConfigMgrClientPackageID = dataRow[TaskSequenceTemplateItem.Field.ConfigMgrClientPackageID.ToString()].ToString();
                item.ConfigMgrClientPackageProperties = dataRow[TaskSequenceTemplateItem.Field.ConfigMgrClientPackageProperties.ToString()].ToString();
                var captureUSMT = false;
                bool.TryParse(dataRow[TaskSequenceTemplateItem.Field.CaptureUSMT.ToString()].ToString(), out captureUSMT);
                item.CaptureUSMT = captureUSMT;
                item.USMTPackageID = dataRow[TaskSequenceTemplateItem.Field.USMTPackageID.ToString()].ToString();

                var captureLinks = false;
                bool.TryParse(dataRow[TaskSequenceTemplateItem.Field.CaptureLinks.ToString()].ToString(), out captureLinks);
                item.CaptureLinks = captureLinks;

                var captureSavePointType = 0;
                // Any integer that parses is kept as it is, including values outside the 0 to 2
                // range listed on the Field member.
                int.TryParse(dataRow[TaskSequenceTemplateItem.Field.CaptureSavePointType.ToString()].ToString(), out captureSavePointType);
                item.CaptureSavePointType = captureSavePointType;

                var captureNetwork = false;
                bool.TryParse(dataRow[TaskSequenceTemplateItem.Field.CaptureNetwork.ToString()].ToString(), out captureNetwork);
                item.CaptureNetwork = captureNetwork;

                var captureWindowsSettings = false;
                bool.TryParse(dataRow[TaskSequenceTemplateItem.Field.CaptureWindowsSettings.ToString()].ToString(), out captureWindowsSettings);
                item.CaptureWindowsSettings = captureWindowsSettings;

                var UpdateInstallMode = 0;
                int.TryParse(dataRow[TaskSequenceTemplateItem.Field.UpdateInstallMode.ToString()].ToString(), out UpdateInstallMode);
                item.UpdateInstallMode = UpdateInstallMode;

                var UseUpdatesCache = false;
                bool.TryParse(dataRow[TaskSequenceTemplateItem.Field.UseUpdatesCache.ToString()].ToString(), out UseUpdatesCache);
                item.UseUpdatesCache = UseUpdatesCache;

                // The column holds comma-separated package IDs. An empty or DBNull cell skips the
                // lookup below and leaves item.ApplicationList null rather than empty, and Save
                // treats null as nothing to write.
                var appList = dataRow[TaskSequenceTemplateItem.Field.ApplicationList.ToString()].ToString();

                // Lookup corresponding SoftwareItem's from their PackageId's
                if (!string.IsNullOrEmpty(appList))
                {
                    // The full application catalogue is fetched again for each row that has a
                    // non-empty list.
                    var appListSoftware = Software.GetAll(Software.SoftwareType.Applications);
                    var applicationList = new List<SoftwareItem>();

                    // Entries are compared against PackageId exactly, with no trimming or case
                    // folding.
                    var applicationItems = appList.Split(new []{','}).ToList();
                    foreach (var packageID in applicationItems)
                    {
                        // IDs with no matching catalogue entry are dropped without error, and the
                        // stored order is kept. For example, CON000D5,XYZ,CON000D5 with XYZ
                        // unknown yields two entries, both the CON000D5 item.
                        var app = appListSoftware.FirstOrDefault(x => x.PackageId == packageID);
                        if (app != null) applicationList.Add(app);
                    }

                    // Update TaskSequence with app objects
                    item.ApplicationList = applicationList;
                }

                // The column holds comma-separated packageId|programName pairs. An empty cell
                // leaves item.PackageList null.
                var pkgList = dataRow[TaskSequenceTemplateItem.Field.PackageList.ToString()].ToString();

                // Lookup corresponding PackageList to SoftwareItems
                if (!string.IsNullOrEmpty(pkgList))
                {
                    var pkgListSoftware = Software.GetAll(Software.SoftwareType.Packages);
                    var packageList = new Dictionary<SoftwareItem, string>();

                    var packageItems = pkgList.Split(new[] { ',' }).ToList();
                    foreach (var packageProgram in packageItems)
                    {
                        // Each entry is split on the pipe character: MSTC0020|Install becomes
                        // [MSTC0020, Install], giving the MSTC0020 SoftwareItem as key and Install
                        // as value. Index 1 is read only after the package is found, so an entry
                        // without a pipe throws ArgumentOutOfRangeException only when its ID
                        // matches the catalogue.
                        var packageProgramPair = packageProgram.Split(new[] { '|' }).ToList();

                        var pkg = pkgListSoftware.FirstOrDefault(x => x.PackageId == packageProgramPair[0]);
                        // If the same package ID appears twice, both lookups return the same
                        // catalogue instance, so Dictionary.Add throws ArgumentException on the
                        // repeated key.
                        if (pkg != null) packageList.Add(pkg, packageProgramPair[1]);
                    }

                    // Update TaskSequence with pkg objects
                    item.PackageList = packageList;
                }

                taskSequenceTemplates.Add(item);
            }

            dataTable.Dispose();

            // Callers receive a read-only wrapper, so Add or Remove on the returned list throws
            // NotSupportedException.
            return taskSequenceTemplates.AsReadOnly();
        }

        /// <summary>
        /// Gets all TaskSequenceTemplates
        /// </summary>
        /// <returns></returns>
        public static IList<TaskSequenceTemplateItem> GetAll()
        {
            // Passing null makes GetAll select every row with no WHERE clause.
            return GetAll(null);
        }

        /// <summary>
        /// Gets a TaskSequenceTemplate by its id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static TaskSequenceTemplateItem GetItem(int id)
        {
            var selectStatement = new SelectQueryBuilder();
            // Filters on the ID column and goes through GetAll, so the result is fully mapped,
            // including lists and decrypted passwords.
            selectStatement.AddWhere(TaskSequenceTemplateItem.Field.ID.ToString(), Comparison.Equals, id);

            var items = GetAll(selectStatement);
            // Only an exact single match is returned; zero rows, or several rows sharing the ID,
            // both give null.
            if (items.Count == 1)
            {
                return items[0];
            }

            return null;
        }

        /// <summary>
        /// Gets a TaskSequenceTemplate by its name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static TaskSequenceTemplateItem GetItem(string name)
        {
            var selectStatement = new SelectQueryBuilder();
            // Matches the TemplateName column exactly through the builder's equality comparison.
            selectStatement.AddWhere(TaskSequenceTemplateItem.Field.TemplateName.ToString(), Comparison.Equals, name);

            var items = GetAll(selectStatement);
            // Exactly one row is required, so a name held by two rows returns null here, and
            // GetItemID then reports 0.
            if (items.Count == 1)
            {
                return items[0];
            }

            return null;
        }

        /// <summary>
        /// Returns the ID of the TaskSequenceTemplate matching the name specified, if any
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int GetItemID(string name)
        {
            // A result of 0 means no single row has this name. AddNew and Save both treat 0 as no
            // conflict, which holds as long as real row IDs are non-zero.
            var item = GetItem(name);
            if (item == null) return 0;

            return item.Id;
        }
        /// <summary>
        /// Returns TaskSequenceTemplates using search criteria provided
        /// </summary>
        /// <param name="field">Field to use in WHERE clause</param>
        /// <param name="operator">Comparison operator, e.g. LIKE, =</param>
        /// <param name="compareValue">Value to compare against</param>
        /// <returns></returns>
        public static IList<TaskSequenceTemplateItem> GetByField(TaskSequenceTemplateItem.Field field, Comparison @operator, object compareValue)
        {
            var selectStatement = new SelectQueryBuilder();
            // The enum member's name becomes the WHERE column, while the operator and value go to
            // the builder unchanged, e.g. GetByField(Field.JoinDomain, Comparison.Equals, true).
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(selectStatement);
        }

        /// <summary>
        /// Adds a new TaskSequenceTemplate to the database 
        /// </summary>
        /// <param name="name">Name of TaskSequenceTemplate</param>
        /// <returns>Instance of newly created TaskSequenceTemplate</returns>
        public static TaskSequenceTemplateItem AddNew(string name)
        {
            // Only the empty string is rejected. The duplicate check then runs a full name lookup
            // before anything is inserted.
            if (name == string.Empty) throw new ArgumentException("Missing value for parameter!", "Name");
            if (GetItemID(name) > 0) throw new DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name));

            var insertStatement = new InsertQueryBuilder();
            insertStatement.Table = string.Format("[{0}]", TableName);
            insertStatement.SetField(TaskSequenceTemplateItem.Field.TemplateName.ToString(), name);
            // The insert sets only TemplateName. Every other column keeps whatever the table
            // supplies until the item's Save writes it.
            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} created! (Name: {1})", TableName, name));

            // Reading the row back by name is how the new row's ID is obtained. The result is null
            // if the name lookup does not find exactly one row.
            return GetItem(name);
        }
    }

    #region TaskSequenceTemplateItem Class

    /// <summary>
    /// Holds one template row in memory. Its properties are plain get/set with no validation, and
    /// only Save and Delete touch the database, both keyed on Id.
    /// </summary>
    public class TaskSequenceTemplateItem
    {
        #region Database Fields Enum

        /// <summary>
        /// Member names are turned into column names through ToString in every query and row
        /// lookup, so they must match the table's columns exactly.
        /// </summary>
        [Flags]
        public enum Field
        {
            ID,
            TemplateName,
            TemplateDescription,

            TaskSequenceName,
            TaskSequenceDescription,

            BootImageID,            // ImageID of the boot image
            OSImageID,              // ImageID of the OperatingSystemImage
            OSImageIndex,           // Index of image

            Organization,
            OrganizationUserName,

            FormatTarget,           // TRUE/FALSE, Format hard drive
            UseBitLocker,           // TRUE/FALSE, Use BitLocker during installation

            WindowsProductKey,      // OEMProductKey of CPL for OS image
            ServerLicensingMode,    // 0=Not Selected, 1=Per Seat, 2=Per Server (Server OS only)
            MaxServerConnections,   // Number of allowed connections if using Per Server licensing (Server OS only)
            RandomizeLocalAdmin,    // TRUE/FALSE, Generate a random string for local admin password
            LocalAdminPassword,     // If RandomizeLocalAdmin is FALSE, the local administrator password to set

            JoinWorkgroup,          // TRUE/FALSE, Join a workgroup
            WorkgroupName,          // Workgroup to join
            JoinDomain,             // TRUE/FALSE, Join a domain
            DomainName,             // Domain to join
            DomainOU,               // The OU to join (full LDAP name)
            DomainJoinUserName,     // The account with rights to join to the domain
            DomainJoinUserPassword, // The DomainJoinUser password

            ConfigMgrClientPackageID,         // PackageID of configmgr client package
            ConfigMgrClientPackageProperties, // Custom properties to add for the Setup Windows and Configuration Manager Action

            CaptureUSMT,            // TRUE/FALSE, Add USMT capture task to capture state
            USMTPackageID,          // PackageID of USMT package
            CaptureLinks,           // TRUE/FALSE, Links
            CaptureSavePointType,   // 0=Not selected, 1=Shadow Storage, 2=Volume Shadow Storage
            CaptureNetwork,         // TRUE/FALSE, Add Connect to Network action to allow USMT state to be captured over network
            CaptureWindowsSettings, // TRUE/FALSE, Uncheck if you don't want the Windows settings for personal files to be migrated.

            UpdateInstallMode,     // 0=Not Selected, 1=Install all software updates, 2=Install required software updates
            UseUpdatesCache,        // Whether to use the UpdatesCache or not

            ApplicationList,       // Comma-separated list of application package ID's e.g. CON000D5,CON0008C,CON00022
            PackageList,           // Comma-separated list of package IDs and programNames e.g. MSTC0020|Install,MSTC0022|Enable xe
        }

        #endregion

        #region Constructors and Private Members

        /// <summary>
        /// Built once from GlobalSettings.DBConnString and used by Save and Delete.
        /// </summary>
        private static readonly SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        public static readonly string TableName = "TaskSequenceTemplate";
        /// <summary>
        /// Stays 0 unless the int constructor sets it; an item made with the parameterless
        /// constructor makes Save and Delete target ID 0.
        /// </summary>
        private int _Id = 0;

        public TaskSequenceTemplateItem()
        {
        }

        /// <summary>
        /// Used by the loader with the row's ID. Id has no setter, so this constructor is the only
        /// way to bind an item to an existing row.
        /// </summary>
        public TaskSequenceTemplateItem(int id)
        {
            _Id = id;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes the current property values over every scalar column of the row whose ID equals
        /// Id, so a property never set on this object overwrites the stored value with its default.
        /// The two list columns are written only when they contain something.
        /// </summary>
        public void Save()
        {
            // Only the empty string is rejected before the name conflict lookup runs.
            if (TemplateName == string.Empty) throw new ArgumentException("Missing value for property!", "Name");

            var existingItemId = TaskSequenceTemplate.GetItemID(TemplateName);
            // A name counts as a conflict only if another row owns it. With Id 7, a name owned by
            // row 7 or by no row (0) passes, while one owned by row 9 throws.
            if (existingItemId != Id && existingItemId != 0) throw new DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, TemplateName));

            var updateStatement = new UpdateQueryBuilder();
            updateStatement.Table = string.Format("[{0}]", TableName);
            updateStatement.SetField(Field.TemplateName.ToString(), TemplateName);
            updateStatement.SetField(Field.TemplateDescription.ToString(), TemplateDescription);
            updateStatement.SetField(Field.TaskSequenceName.ToString(), TaskSequenceName);
            updateStatement.SetField(Field.TaskSequenceDescription.ToString(), TaskSequenceDescription);
            updateStatement.SetField(Field.BootImageID.ToString(), BootImageID);
            updateStatement.SetField(Field.OSImageID.ToString(), OSImageID);
            updateStatement.SetField(Field.OSImageIndex.ToString(), OSImageIndex);
            updateStatement.SetField(Field.Organization.ToString(), Organization);
            updateStatement.SetField(Field.OrganizationUserName.ToString(), OrganizationUserName);
            updateStatement.SetField(Field.FormatTarget.ToString(), FormatTarget);
            updateStatement.SetField(Field.UseBitLocker.ToString(), UseBitLocker);
            updateStatement.SetField(Field.WindowsProductKey.ToString(), WindowsProductKey);
            updateStatement.SetField(Field.ServerLicensingMode.ToString(), ServerLicensingMode);
            updateStatement.SetField(Field.MaxServerConnections.ToString(), MaxServerConnections);
            updateStatement.SetField(Field.RandomizeLocalAdmin.ToString(), RandomizeLocalAdmin);
            // Passwords are encrypted just before writing, mirroring the decrypt in
            // TaskSequenceTemplate.GetAll.
            updateStatement.SetField(Field.LocalAdminPassword.ToString(), DPAPICrypt.Encrypt(LocalAdminPassword));
            updateStatement.SetField(Field.JoinWorkgroup.ToString(), JoinWorkgroup);
            updateStatement.SetField(Field.WorkgroupName.ToString(), WorkgroupName);
            updateStatement.SetField(Field.JoinDomain.ToString(), JoinDomain);
            updateStatement.SetField(Field.DomainName.ToString(), DomainName);
            updateStatement.SetField(Field.DomainOU.ToString(), DomainOU);
            updateStatement.SetField(Field.DomainJoinUserName.ToString(), DomainJoinUserName);
            updateStatement.SetField(Field.DomainJoinUserPassword.ToString(), DPAPICrypt.Encrypt(DomainJoinUserPassword));
            updateStatement.SetField(Field.ConfigMgrClientPackageID.ToString(), ConfigMgrClientPackageID);
            updateStatement.SetField(Field.ConfigMgrClientPackageProperties.ToString(), ConfigMgrClientPackageProperties);
            updateStatement.SetField(Field.CaptureUSMT.ToString(), CaptureUSMT);
            updateStatement.SetField(Field.USMTPackageID.ToString(), USMTPackageID);
            updateStatement.SetField(Field.CaptureLinks.ToString(), CaptureLinks);
            updateStatement.SetField(Field.CaptureSavePointType.ToString(), CaptureSavePointType);
            updateStatement.SetField(Field.CaptureNetwork.ToString(), CaptureNetwork);
            updateStatement.SetField(Field.CaptureWindowsSettings.ToString(), CaptureWindowsSettings);
            updateStatement.SetField(Field.UpdateInstallMode.ToString(), UpdateInstallMode);
            updateStatement.SetField(Field.UseUpdatesCache.ToString(), UseUpdatesCache);

            // Application list processing
            if (ApplicationList != null)
            {
                var appList = new List<string>();

                foreach (var app in ApplicationList)
                {
                    appList.Add(app.PackageId);
                }

                // The column is set only when at least one ID was collected, so a null or empty
                // ApplicationList leaves the stored list unchanged.
                if (appList.Count > 0) updateStatement.SetField(Field.ApplicationList.ToString(), appList.ToArray());
            }

            // Package processing (packageId|programName)
            if (PackageList != null)
            {
                var pkgList = new List<string>();

                foreach (var item in PackageList)
                {
                    // Each entry is written as packageId|programName, e.g. MSTC0020|Install, which
                    // is the shape GetAll splits on the pipe character.
                    pkgList.Add(item.Key.PackageId + "|" + item.Value);
                }

                // As with applications, a null or empty PackageList leaves the stored column
                // unchanged.
                if (pkgList.Count > 0) updateStatement.SetField(Field.PackageList.ToString(), pkgList.ToArray());
            }

            // Limits the update to the single row with this Id.
            updateStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));
            SqlHelper.ExecuteNonQuery(updateStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} updated. (Name: {2})", TableName, _Id, TemplateName));
        }

        /// <summary>
        /// Deletes the row with this Id and logs the deletion. The in-memory object keeps its
        /// values afterwards.
        /// </summary>
        public void Delete()
        {
            var deleteStatement = new DeleteQueryBuilder();
            deleteStatement.Table = string.Format("[{0}]", TableName);
            deleteStatement.AddWhere(new WhereClause(Field.ID.ToString(), Comparison.Equals, Id));

            SqlHelper.ExecuteNonQuery(deleteStatement.BuildQuery());
            Logging.AddNew(LogType.System, string.Format("{0} {1} deleted. (Name: {2})", TableName, Id, TemplateName));
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Read-only; fixed by the constructor that created the item.
        /// </summary>
        public int Id
        {
            get { return _Id; }
        }

        private string _TemplateName;
        public string TemplateName
        {
            get { return _TemplateName; }
            set { _TemplateName = value; }
        }

        private string _TemplateDescription;
        public string TemplateDescription
        {
            get { return _TemplateDescription; }
            set { _TemplateDescription = value; }
        }

        private string _TaskSequenceName;
        public string TaskSequenceName
        {
            get { return _TaskSequenceName; }
            set { _TaskSequenceName = value; }
        }

        private string _TaskSequenceDescription;
        public string TaskSequenceDescription
        {
            get { return _TaskSequenceDescription; }
            set { _TaskSequenceDescription = value; }
        }

        private string _BootImageID;
        public string BootImageID
        {
            get { return _BootImageID; }
            set { _BootImageID = value; }
        }

        private string _OSImageID;
        public string OSImageID
        {
            get { return _OSImageID; }
            set { _OSImageID = value; }
        }

        private int _OSImageIndex;
        public int OSImageIndex
        {
            get { return _OSImageIndex; }
            set { _OSImageIndex = value; }
        }

        private string _Organization;
        public string Organization
        {
            get { return _Organization; }
            set { _Organization = value; }
        }

        private string _OrganizationUserName;
        public string OrganizationUserName
        {
            get { return _OrganizationUserName; }
            set { _OrganizationUserName = value; }
        }

        private bool _FormatTarget;
        public bool FormatTarget
        {
            get { return _FormatTarget; }
            set { _FormatTarget = value; }
        }

        private bool _UseBitLocker;
        public bool UseBitLocker
        {
            get { return _UseBitLocker; }
            set { _UseBitLocker = value; }
        }

        private string _WindowsProductKey;
        public string WindowsProductKey
        {
            get { return _WindowsProductKey; }
            set { _WindowsProductKey = value; }
        }

        private int _ServerLicensingMode;
        public int ServerLicensingMode
        {
            get { return _ServerLicensingMode; }
            set { _ServerLicensingMode = value; }
        }

        private int _MaxServerConnections;
        public int MaxServerConnections
        {
            get { return _MaxServerConnections; }
            set { _MaxServerConnections = value; }
        }

        private bool _RandomizeLocalAdmin;
        public bool RandomizeLocalAdmin
        {
            get { return _RandomizeLocalAdmin; }
            set { _RandomizeLocalAdmin = value; }
        }

        /// <summary>
        /// Holds the decrypted value, which is encrypted only when Save writes it.
        /// </summary>
        private string _LocalAdminPassword;
        public string LocalAdminPassword
        {
            get { return _LocalAdminPassword; }
            set { _LocalAdminPassword = value; }
        }

        private bool _JoinWorkgroup;
        public bool JoinWorkgroup
        {
            get { return _JoinWorkgroup; }
            set { _JoinWorkgroup = value; }
        }

        private string _WorkgroupName;
        public string WorkgroupName
        {
            get { return _WorkgroupName; }
            set { _WorkgroupName = value; }
        }

        private bool _JoinDomain;
        public bool JoinDomain
        {
            get { return _JoinDomain; }
            set { _JoinDomain = value; }
        }

        private string _DomainName;
        public string DomainName
        {
            get { return _DomainName; }
            set { _DomainName = value; }
        }
        
        private string _DomainOU;
        public string DomainOU
        {
            get { return _DomainOU; }
            set { _DomainOU = value; }
        }

        private string _DomainJoinUserName;
        public string DomainJoinUserName
        {
            get { return _DomainJoinUserName; }
            set { _DomainJoinUserName = value; }
        }

        private string _DomainJoinUserPassword;
        public string DomainJoinUserPassword
        {
            get { return _DomainJoinUserPassword; }
            set { _DomainJoinUserPassword = value; }
        }

        private string _ConfigMgrClientPackageID;
        public string ConfigMgrClientPackageID
        {
            get { return _ConfigMgrClientPackageID; }
            set { _ConfigMgrClientPackageID = value; }
        }
        private string _ConfigMgrClientPackageProperties;
        public string ConfigMgrClientPackageProperties
        {
            get { return _ConfigMgrClientPackageProperties; }
            set { _ConfigMgrClientPackageProperties = value; }
        }

        private bool _CaptureUSMT;
        public bool CaptureUSMT
        {
            get { return _CaptureUSMT; }
            set { _CaptureUSMT = value; }
        }

        private string _USMTPackageID;
        public string USMTPackageID
        {
            get { return _USMTPackageID; }
            set { _USMTPackageID = value; }
        }

        private bool _CaptureLinks;
        public bool CaptureLinks
        {
            get { return _CaptureLinks; }
            set { _CaptureLinks = value; }
        }

        private int _CaptureSavePointType;
        public int CaptureSavePointType
        {
            get { return _CaptureSavePointType; }
            set { _CaptureSavePointType = value; }
        }

        private bool _CaptureNetwork;
        public bool CaptureNetwork
        {
            get { return _CaptureNetwork; }
            set { _CaptureNetwork = value; }
        }

        private bool _CaptureWindowsSettings;
        public bool CaptureWindowsSettings
        {
            get { return _CaptureWindowsSettings; }
            set { _CaptureWindowsSettings = value; }
        }

        private int _UpdateInstallMode;
        public int UpdateInstallMode
        {
            get { return _UpdateInstallMode; }
            set { _UpdateInstallMode = value; }
        }

        private bool _UseUpdatesCache;
        public bool UseUpdatesCache
        {
            get { return _UseUpdatesCache; }
            set { _UseUpdatesCache = value; }
        }

        /// <summary>
        /// Null after loading when the stored list was empty. Unknown IDs are left out, so a loaded
        /// list can be shorter than the stored one.
        /// </summary>
        private IList<SoftwareItem> _ApplicationList;
        public IList<SoftwareItem> ApplicationList
        {
            get { return _ApplicationList; }
            set { _ApplicationList = value; }
        }

        /// <summary>
        /// Keys are catalogue SoftwareItems and values are the program names stored after the pipe.
        /// </summary>
        private IDictionary<SoftwareItem, string> _PackageList;
        public IDictionary<SoftwareItem, string> PackageList
        {
            get { return _PackageList; }
            set { _PackageList = value; }
        }

        #endregion
    }
    #endregion
}
