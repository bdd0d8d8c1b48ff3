/*
 * Loads portal software records from the database table, merges each with package and
 * distribution-point data from ConfigMgr, and offers lookup, insert and in-memory filtering
 * helpers on top. Every read path builds a SelectQueryBuilder and funnels into
 * GetAll(SelectQueryBuilder), which sets the table, runs the query, parses each row into a
 * SoftwareItem and keeps only rows whose package ID appears in the ConfigMgr package list. AddNew
 * checks for duplicates through those same lookups, inserts, then reads the new row back.
 * GetFilteredSoftware builds a RadFilter, loads a saved expression and fires it. Its
 * ApplyExpressions handler hands the result back through two per-thread static lists, so the
 * handler must run on the calling thread during FireApplyCommand.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using System.Diagnostics;
using GarneRel.Core.ExtensionMethods;
using System.Linq;
using System.Linq.Dynamic;
using Telerik.Web.UI;
using System.Web.UI.WebControls;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Data Access Layer for Portal software<br/>
    /// </summary>
    public class Software
    {
        #region Fields

        /// <summary>
        /// One helper is shared by all callers and threads; the connection string is read once,
        /// when the class is first initialized.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        private static String TableName = SoftwareItem.TableName;
        //Added for Telerik Filter
        [ThreadStatic]
        private static IList<SoftwareItem> portalSoftwareFiltered = null;
        /// <summary>
        /// Per-thread input list for the filter handler: GetFilteredSoftware stores the full list
        /// here before firing the filter, and testFilter_ApplyExpressions reads it and writes its
        /// result to the field above. ThreadStatic gives each thread its own copy, so requests on
        /// different threads don't overwrite each other's lists.
        /// </summary>
        [ThreadStatic]
        private static IList<SoftwareItem> portalSoftware = null;
        /// <summary>
        /// Values mirror the PackageTypeID column. GetAll(SoftwareType) uses AppV (7) as an upper
        /// bound and Applications (6000) as a lower bound, so the numbers also serve as range
        /// limits, not only as single codes.
        /// </summary>
        public enum SoftwareType
        {
            Packages = 1,
            TaskSequence = 2,
            AppV = 7,
            Applications = 6000
        }



        #endregion

        #region Methods

        /// <summary>
        /// Returns a list of all software entries
        /// </summary>
        /// <returns>A list of software</returns>
        public static IList<SoftwareItem> GetAll(SelectQueryBuilder selectStatement)
        {
            try
            {
                // A null builder means no conditions, so every row of the table is read.
                if (selectStatement == null) selectStatement = new SelectQueryBuilder();

                // The table is set here, so callers such as GetItem and GetItemsByField can pass a
                // builder that holds only WHERE conditions.
                selectStatement.SelectFromTable("[" + TableName + "]");

                List<SoftwareItem> returnList = new List<SoftwareItem>();

                int distinDistPoints = ConfigMgr.Query.GetDistributionPoints().Rows.Count;

                DataTable results = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

                // Both ConfigMgr result sets are fetched once per call and then searched in memory
                // for each row, instead of querying ConfigMgr per software item; the cost is a
                // scan of each table per row.
                var packagesAndDistPointCount = ConfigMgr.Query.GetPackagesAndDistributionPointCount();
                var packagesAndDistPointSummary = ConfigMgr.Query.GetPackageDistributionSummary();

                //Create some objects to contain summary data from ConfigMgr, so we don't need to query view a million times

                foreach (DataRow sw in results.Rows)
                {
                    // ID, CreatedDate, Price, SoftwareOrder, ApprovalMethod and PackageTypeID are
                    // parsed strictly. A DBNull cell becomes an empty string, which fails to
                    // parse, and the exception ends the whole call rather than skipping the row.
                    var id = int.Parse(sw[SoftwareItem.Field.ID.ToString()].ToString());
                    // A date parsed without an offset has unspecified kind, and ToLocalTime treats
                    // such a value as UTC when converting it.
                    var createdDate = DateTime.Parse(sw[SoftwareItem.Field.CreatedDate.ToString()].ToString()).ToLocalTime();
                    var softwareItem = new SoftwareItem(id, createdDate);

                    int CI_ID;

                    // CI_ID is optional: an empty or non-numeric cell leaves the property at its
                    // default instead of failing.
                    if (int.TryParse(sw[SoftwareItem.Field.CI_ID.ToString()].ToString(), out CI_ID))
                    {
                        softwareItem.CI_ID = CI_ID;
                    }

                    softwareItem.Name = sw[SoftwareItem.Field.Name.ToString()].ToString();

                    softwareItem.Description = sw[SoftwareItem.Field.Description.ToString()].ToString();
                    softwareItem.Price = int.Parse(sw[SoftwareItem.Field.Price.ToString()].ToString());
                    softwareItem.Owner = sw[SoftwareItem.Field.Owner.ToString()].ToString();
                    softwareItem.SoftwareOrder = bool.Parse(sw[SoftwareItem.Field.SoftwareOrder.ToString()].ToString());
                    softwareItem.ApprovalMethod = byte.Parse(sw[SoftwareItem.Field.ApprovalMethod.ToString()].ToString());
                    softwareItem.PackageTypeId = int.Parse(sw[SoftwareItem.Field.PackageTypeID.ToString()].ToString());

                    //For task sequences, get the additional boot image from database
                    if (softwareItem.PackageTypeId == (int)SoftwareType.TaskSequence)
                    {
                        // Boot image and task sequence fields are read only for type 2 rows; other
                        // types keep their defaults.
                        softwareItem.BootImage = sw[SoftwareItem.Field.BootImage.ToString()].ToString();
                        int taskSequenceType = 0;
                        if (int.TryParse(sw[SoftwareItem.Field.TaskSequenceType.ToString()].ToString(), out taskSequenceType))
                        {
                            softwareItem.TaskSequenceType = taskSequenceType;
                            // The OSD flag is set when a boot image exists or the type is 2, but
                            // only if TaskSequenceType parsed. For example, a row with a boot
                            // image and an empty TaskSequenceType cell keeps the flag unset.
                            if (!string.IsNullOrEmpty(softwareItem.BootImage) || softwareItem.TaskSequenceType == 2)
                                softwareItem.IsOSDTaskSequence = true;
                        }

                        softwareItem.TaskSequenceCategory = sw[SoftwareItem.Field.TaskSequenceCategory.ToString()].ToString();

                    }
                    // Field<bool?> maps a DBNull cell to null, so LogonRequirement keeps a
                    // three-state value.
                    softwareItem.LogonRequirement = sw.Field<Boolean?>("LogonRequirement");


                    softwareItem.PackageId = sw[SoftwareItem.Field.PackageID.ToString()].ToString();
                    softwareItem.UpdatedDate = DateTime.Parse(sw[SoftwareItem.Field.UpdatedDate.ToString()].ToString()).ToLocalTime();
                    softwareItem.ShortName = sw[SoftwareItem.Field.ShortName.ToString()].ToString();
                    softwareItem.Version = sw[SoftwareItem.Field.Version.ToString()].ToString();
                    softwareItem.Manufacturer = sw[SoftwareItem.Field.Manufacturer.ToString()].ToString();
                    softwareItem.Language = sw[SoftwareItem.Field.Language.ToString()].ToString();
                    // DBNull turns into an empty string through ToString, so a missing cell gives
                    // false. Any other value goes through Convert.ToBoolean, which throws on text
                    // it can't read as a boolean.
                    softwareItem.IsExpired = (sw[SoftwareItem.Field.IsExpired.ToString()] == null || string.IsNullOrEmpty(sw[SoftwareItem.Field.IsExpired.ToString()].ToString())) ? false : Convert.ToBoolean(sw[SoftwareItem.Field.IsExpired.ToString()]);
                    softwareItem.IsSuperseded = (sw[SoftwareItem.Field.IsSuperseded.ToString()] == null || string.IsNullOrEmpty(sw[SoftwareItem.Field.IsSuperseded.ToString()].ToString())) ? false : Convert.ToBoolean(sw[SoftwareItem.Field.IsSuperseded.ToString()]);
                    softwareItem.IsSuperseding = (sw[SoftwareItem.Field.IsSuperseding.ToString()] == null || string.IsNullOrEmpty(sw[SoftwareItem.Field.IsSuperseding.ToString()].ToString())) ? false : Convert.ToBoolean(sw[SoftwareItem.Field.IsSuperseding.ToString()]);
                    // Example: with a price of 10 and currency text EUR, the prefixed setting
                    // gives "EUR10" with no space; otherwise the result is "10 EUR".
                    if (Settings.SoftwareOrderCurrencyIsPrefixed)
                        softwareItem.PriceFormatted = Settings.SoftwareOrderCurrency + softwareItem.Price.ToString(); else
                        softwareItem.PriceFormatted = softwareItem.Price.ToString() + " " + Settings.SoftwareOrderCurrency;

                    //Get the summary information from ConfigMgr of Distro count for this package
                    var distributionPoints = (from pkgdp in packagesAndDistPointSummary.AsEnumerable() where pkgdp.Field<string>("PkgID") == softwareItem.PackageId select pkgdp);
                    // Only the first summary row for the package is used if ConfigMgr returns
                    // several; with no row, DPCountFormatted stays unset.
                    if (distributionPoints.Any())
                    {
                        int numDps = distributionPoints.First().Field<int>("TargeteddDPCount");
                        int numInstalled = distributionPoints.First().Field<int>("NumberInstalled");

                        // The text is the targeted count, a slash and the installed count, so 5
                        // targeted and 3 installed points give "5/3".
                        softwareItem.DPCountFormatted = numDps + "/" + numInstalled;

                    }

                    //Get the top availavle Manufacturer, Name, Version, Language etc from ConfigMgr, in case the DB didn't exist when the software item was added first time.
                    var packages = (from pkgdp in packagesAndDistPointCount.AsEnumerable() where pkgdp.Field<string>("PackageID") == softwareItem.PackageId select pkgdp);

                    // This match decides whether the item is returned at all. A package ID not
                    // found in the ConfigMgr package list is logged and dropped.
                    if (packages.Any())
                    {
                        softwareItem.DPCount = packages.First().Field<int>("DPCount");

                        // Database values take precedence; ConfigMgr values only fill fields that
                        // are null or empty.
                        if (string.IsNullOrEmpty(softwareItem.ShortName)) softwareItem.ShortName = packages.First().Field<string>("Name");
                        if (string.IsNullOrEmpty(softwareItem.Version)) softwareItem.Version = packages.First().Field<string>("Version");
                        if (string.IsNullOrEmpty(softwareItem.Manufacturer)) softwareItem.Manufacturer = packages.First().Field<string>("Manufacturer");
                        if (string.IsNullOrEmpty(softwareItem.Language)) softwareItem.Language = packages.First().Field<string>("Language");

                        // A type outside the four enum values leaves PackageTypeIdFormatted unset.
                        switch (softwareItem.PackageTypeId)
                        {
                            case (int)SoftwareType.Packages:
                                softwareItem.PackageTypeIdFormatted = "Package";
                                break;
                            case (int)SoftwareType.TaskSequence:
                                softwareItem.PackageTypeIdFormatted = "Task Sequence";
                                break;
                            case (int)SoftwareType.AppV:
                                softwareItem.PackageTypeIdFormatted = "AppV";
                                break;
                            case (int)SoftwareType.Applications:
                                softwareItem.PackageTypeIdFormatted = "Application";
                                break;
                            default:
                                break;
                        }


                        returnList.Add(softwareItem);

                    }
                    else
                    {
                        //For now it's more important that it doesn't stop the page from loading than knowing about it.
                        Logging.AddNew(LogType.Packages, "Package with ID " + id + " (" + softwareItem.Name + ") has some invalid properties and cannot be loaded.", LogLevel.Error);
                    }



                }

                results.Dispose();
                // The read-only wrapper makes add or remove calls on the returned list throw
                // NotSupportedException.
                return returnList.AsReadOnly();


            }
            catch (Exception)
            {
                // Exceptions pass to the caller unchanged, with their original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Returns a list of all software entries
        /// </summary>
        /// <returns>A list of software</returns>
        public static IList<SoftwareItem> GetAll(SoftwareType softwareType)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();

            qb.SelectFromTable(TableName);

            // Example: Packages adds PackageTypeID <= 7, so rows of type 1, 2 and 7 all match.
            // TaskSequence and AppV each match one value, and Applications matches 6000 and above.
            // A value outside the enum adds no condition, so every row is returned.
            switch (softwareType)
            {
                case SoftwareType.Packages:
                    qb.AddWhere(SoftwareItem.Field.PackageTypeID.ToString(), Comparison.LessOrEquals, (int)SoftwareType.AppV);
                    break;
                case SoftwareType.TaskSequence:
                    qb.AddWhere(SoftwareItem.Field.PackageTypeID.ToString(), Comparison.Equals, (int)SoftwareType.TaskSequence);
                    break;
                case SoftwareType.AppV:
                    qb.AddWhere(SoftwareItem.Field.PackageTypeID.ToString(), Comparison.Equals, (int)SoftwareType.AppV);
                    break;
                case SoftwareType.Applications:
                    qb.AddWhere(SoftwareItem.Field.PackageTypeID.ToString(), Comparison.GreaterOrEquals, (int)SoftwareType.Applications);
                    break;
                default:
                    break;

            }

            return GetAll(qb);

        }

        //HELPER fields to sort both Packages and TS on the My Computer Software page
        /// <summary>
        /// Returns a list of all software entries
        /// </summary>
        /// <returns>A list of software</returns>
        public static IList<SoftwareItem> GetAll(SoftwareItem.Field orderByField)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.SelectFromTable(TableName);
            // Rows come back ascending on the given column, and GetAll keeps that order because it
            // appends items in row order.
            qb.AddOrderBy(orderByField.ToString(), Sorting.Ascending);
            return GetAll(qb);
        }

        /// <summary>
        /// Returns a list of all software entries
        /// </summary>
        /// <returns>A list of software</returns>
        public static IList<SoftwareItem> GetAllTaskSequenceSoftwareItems(SoftwareItem.Field orderByField)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.SelectFromTable(TableName);
            qb.AddOrderBy(orderByField.ToString(), Sorting.Ascending);
            // Keeps rows whose LogonRequirement column equals 0. No package-type condition is
            // added, and a NULL in that column doesn't satisfy an SQL equality test.
            qb.AddWhere(SoftwareItem.Field.LogonRequirement.ToString(), Comparison.Equals, 0);
            return GetAll(qb);
        }

        /// <summary>
        /// Returns a list of all software entries
        /// </summary>
        /// <returns>A list of software</returns>
        public static IList<SoftwareItem> GetAll()
        {
            // Passes no builder, so the full table is read.
            return GetAll(null);
        }

        /// <summary>
        /// Returns a list of SoftwareID:PakcageID pairs of all software entries.
        /// </summary>
        /// <returns>A list of software IDs</returns>
        public static IDictionary<int, String> GetIDs()
        {
            // Unlike GetAll, this reads the table directly and does not consult ConfigMgr, so it
            // also returns IDs whose packages ConfigMgr doesn't know.
            Dictionary<int, String> returnList = new Dictionary<int, String>();

            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.SelectFromTable(SoftwareItem.TableName);
            qb.SelectColumns(SoftwareItem.Field.ID.ToString(), SoftwareItem.Field.PackageID.ToString());
            DataTable result = SqlHelper.ExecuteDataTable(qb.BuildQuery());

            foreach (DataRow i in result.Rows)
            {
                int id = 0;
                // Rows with an unparseable ID are skipped silently.
                if (Int32.TryParse(i["ID"].ToString(), out id))
                {
                    // A DBNull PackageID is not null, so such a row passes this check and is
                    // stored as an empty string. Dictionary.Add throws if the same ID appears
                    // twice.
                    if (i["PackageID"] != null)
                    {
                        returnList.Add(id, i["PackageID"].ToString());
                    }
                }
            }

            return returnList;
        }

        public static IList<SoftwareItem> GetSoftwareFromDepartment(int departmentID)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            // The inner query selects the SoftwareId values linked to the department.
            qb.SelectFromTable("SoftwareToDepartment");
            qb.SelectColumn("SoftwareId");
            qb.AddWhere("DepartmentId", Comparison.Equals, departmentID);

            SelectQueryBuilder sw = new SelectQueryBuilder();
            sw.SelectFromTable(SoftwareItem.TableName);
            // The inner query's SQL text is embedded as a literal, so the database resolves
            // department membership inside the outer query in one round trip. A department with no
            // links yields an empty list.
            sw.AddWhere(SoftwareItem.Field.ID.ToString(), Comparison.Include, new SqlLiteral(qb.BuildQuery()));
            return GetAll(sw);
        }

        /// <summary>
        /// Returns a software with specific ID
        /// </summary>
        /// <param name="id"></param>
        /// <returns>A software</returns>
        public static SoftwareItem GetItem(int id)
        {
            // No table is set here; GetAll adds it.
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(SoftwareItem.Field.ID.ToString(), Comparison.Equals, id);
            IList<SoftwareItem> swList = GetAll(qb);
            // Null is returned for no match and for more than one match. It is also returned when
            // the row exists but GetAll dropped it because its package is missing from ConfigMgr.
            if (swList.Count == 1)
            {
                return swList[0];
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// Returns a software with specific name
        /// </summary>
        /// <param name="name"></param>
        /// <returns>A software</returns>
        public static SoftwareItem GetItem(String name)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            qb.AddWhere(SoftwareItem.Field.Name.ToString(), Comparison.Equals, name);
            IList<SoftwareItem> swList = GetAll(qb);
            // The same rule as the ID lookup applies: an unknown name and a name shared by two
            // rows both give null.
            if (swList.Count == 1)
            {
                return swList[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a software's id with specific name
        /// </summary>
        /// <param name="name"></param>
        /// <returns>A software</returns>
        public static int GetItemID(String name)
        {
            SoftwareItem package = GetItem(name);
            // Zero is returned whenever GetItem finds no single match.
            if (package == null) return 0;
            else return package.Id;
        }

        /// <summary>
        /// Returns a list of software with specific field & value
        /// </summary>
        /// <param name="field"></param>
        /// <param name="operator"></param>
        /// <param name="compareValue"></param>
        /// <returns>A list software</returns>
        public static IList<SoftwareItem> GetItemsByField(SoftwareItem.Field field, CodeEngine.Framework.QueryBuilder.Enums.Comparison @operator, object compareValue)
        {
            SelectQueryBuilder qb = new SelectQueryBuilder();
            // Any column and comparison from the query builder can be used; GetAll fills in the
            // table.
            qb.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(qb);
        }

        /// <summary>
        /// Returns a software with specific Package ID
        /// </summary>
        /// <param name="pkgId"></param>
        /// <returns>A software</returns>
        public static SoftwareItem GetItemByPackageID(String pkgId)
        {
            IList<SoftwareItem> pkgList = GetItemsByField(SoftwareItem.Field.PackageID, Comparison.Equals, pkgId);
            // Null for none or for several items with this package ID.
            if (pkgList.Count == 1)
            {
                return pkgList[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Adds a software to DB
        /// </summary>
        /// <param name="pkgTypeId"></param>
        /// <param name="pkgId"></param>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="price"></param>
        /// <returns>New software</returns>
        public static SoftwareItem AddNew(int pkgTypeId, String pkgId, String name, String description, int price)
        {
            // Only empty strings are rejected; a null pkgId or name passes these checks.
            if (pkgTypeId == 0) throw new ArgumentException("Missing value for parameter!", "PackageTypeID");
            if (pkgId == "") throw new ArgumentException("Missing value for parameter!", "PackageID");
            if (name == "") throw new ArgumentException("Missing value for parameter!", "Name");
            // Both duplicate checks go through GetAll, so they only see existing rows whose
            // package is known to ConfigMgr. Name is checked before package ID, so when both clash
            // the name error is thrown.
            if (GetItem(name) != null) throw new DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name));
            if (GetItemByPackageID(pkgId) != null) throw new DuplicateNameException(string.Format("{0} already exists! (Package ID: {1})", TableName, pkgId));

            InsertQueryBuilder qb = new InsertQueryBuilder();
            qb.Table = String.Format("[{0}]", TableName);
            qb.SetField(SoftwareItem.Field.Name.ToString(), name);
            qb.SetField(SoftwareItem.Field.Description.ToString(), description);
            qb.SetField(SoftwareItem.Field.Price.ToString(), price);
            qb.SetField(SoftwareItem.Field.PackageTypeID.ToString(), pkgTypeId);
            qb.SetField(SoftwareItem.Field.PackageID.ToString(), pkgId);

            // The full insert statement is logged at debug level before it runs.
            Logging.AddNew(LogType.System, qb.BuildQuery(), LogLevel.Debug);
            SqlHelper.ExecuteNonQuery(qb.BuildQuery());

            Logging.AddNew(LogType.Packages, String.Format("{0} created! (Name: {1})", TableName, name));

            // The new row is read back by package ID to get its database ID and dates. If
            // ConfigMgr doesn't know the package, or the ID now matches more than one row, this
            // lookup returns null and the method throws even though the insert has already run.
            SoftwareItem returnSoftware = Software.GetItemByPackageID(pkgId);
            if (returnSoftware == null) throw new Exception("Software object could not be found based on PackageID = " + pkgId);
            return returnSoftware;
        }

        #endregion

        #region GetSoftware with Telerik Filter
        /// <summary>
        /// Applies a saved RadFilter expression to a software list and returns the matching items,
        /// or null if any step throws. A null allSoftware loads the full list through GetAll().
        /// </summary>
        public static object GetFilteredSoftware(string expression, IList<SoftwareItem> allSoftware)
        {
            try
            {

                // Both lists are static and kept per thread. They are reset here and filled
                // in again below: portalSoftware before the filter fires, portalSoftwareFiltered
                // by testFilter_ApplyExpressions during FireApplyCommand.
                portalSoftwareFiltered = null;
                portalSoftware = null;

                Logging.Trace(LogLevel.Debug, "Initializing filter (GetFilteredSoftware).");

                // The stopwatch spans editor setup, list loading and filtering, so the logged time
                // covers the whole call.
                Stopwatch stopwatch = new Stopwatch();
                // Begin timing.
                stopwatch.Start();

                RadFilter softwareFilter = new RadFilter();
                // The handler is attached before the command is fired, because it does the actual
                // filtering.
                softwareFilter.ApplyExpressions += new EventHandler<RadFilterApplyExpressionsEventArgs>(testFilter_ApplyExpressions);
                // Each editor registers a field name the saved expression may refer to. These
                // names end up in the generated Dynamic LINQ string, which is evaluated against
                // SoftwareItem properties.
                RadFilterTextFieldEditor manufacturerFilter = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(manufacturerFilter);
                manufacturerFilter.FieldName = "Manufacturer";
                manufacturerFilter.DataType = typeof(string);
                RadFilterTextFieldEditor nameFilter = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(nameFilter);
                nameFilter.FieldName = "Name";
                nameFilter.DataType = typeof(string);
                RadFilterTextFieldEditor ciidfilter = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(ciidfilter);
                ciidfilter.FieldName = "CI_ID";
                ciidfilter.DataType = typeof(string);
                RadFilterTextFieldEditor shortFilter = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(shortFilter);
                shortFilter.FieldName = "ShortName";
                shortFilter.DataType = typeof(string);
                RadFilterNumericFieldEditor packageidFilter = new RadFilterNumericFieldEditor();
                softwareFilter.FieldEditors.Add(packageidFilter);
                packageidFilter.FieldName = "PackageID";
                packageidFilter.DataType = typeof(string);
                RadFilterTextFieldEditor filter = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(filter);
                filter.FieldName = "Version";
                filter.DataType = typeof(string);
                RadFilterTextFieldEditor lang = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(lang);
                lang.FieldName = "Language";
                lang.DataType = typeof(string);
                RadFilterTextFieldEditor pkgtypeFilter = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(pkgtypeFilter);
                pkgtypeFilter.FieldName = "PackageType";
                pkgtypeFilter.DataType = typeof(string);
                RadFilterTextFieldEditor priceFilter = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(priceFilter);
                priceFilter.FieldName = "Price";
                priceFilter.DataType = typeof(string);
                RadFilterTextFieldEditor ownerFilter = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(ownerFilter);
                ownerFilter.FieldName = "Owner";
                ownerFilter.DataType = typeof(string);
                RadFilterTextFieldEditor supersededFilter = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(supersededFilter);
                supersededFilter.FieldName = "IsSuperseded";
                supersededFilter.DataType = typeof(bool);
                RadFilterTextFieldEditor supersedingFilter = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(supersedingFilter);
                supersedingFilter.FieldName = "IsSuperseding";
                supersedingFilter.DataType = typeof(bool);
                RadFilterTextFieldEditor expFilter = new RadFilterTextFieldEditor();
                softwareFilter.FieldEditors.Add(expFilter);
                expFilter.FieldName = "IsExpired";
                expFilter.DataType = typeof(bool);

                // A caller-supplied list is filtered as is, without reloading from the database.
                if (allSoftware == null)
                {
                    Logging.Trace(LogLevel.Debug, "Getting software list from database (GetFilteredSoftware)");
                    portalSoftware = GetAll();
                }
                else
                {
                    Logging.Trace(LogLevel.Debug, "Software list being passed as parameter (GetFilteredSoftware)");
                    portalSoftware = allSoftware;
                }

                //Clear out any existing expressions
                softwareFilter.RootGroup.Expressions.Clear();

                //Load filter settings from session
                softwareFilter.LoadSettings(expression);

                //FireApplyCommand to apply the expression
                Logging.Trace(LogLevel.Debug, "Firing filter (GetFilteredSoftware)");

                // This raises ApplyExpressions, whose handler writes portalSoftwareFiltered on
                // this thread; the next line depends on that.
                softwareFilter.FireApplyCommand();

                // If the handler didn't set the list, this dereference throws and the catch below
                // returns null.
                int filterCount = portalSoftwareFiltered.Count;

                Logging.Trace(LogLevel.Debug, "Filter applied. " + filterCount + " software items returned.");

                stopwatch.Stop();

                Logging.Trace(LogLevel.Debug, "Returning filtered list (GetFilteredSoftware). Filtering took " + stopwatch.ElapsedMilliseconds + " msecs.");
                // When the expression is empty, the handler passes the input list through, so the
                // caller may get back the same list object it passed in.
                return portalSoftwareFiltered;

            }
            catch (Exception ex)
            {

                Logging.Trace(LogLevel.Debug, "Error filtering resources (GetFilteredSoftware) " + ex.Message);
                // Callers get null for any failure, and only the message is written to the debug
                // trace.
                return null;
            }
        }


        /// <summary>
        /// Turns the filter's expression tree into a Dynamic LINQ string and applies it to this
        /// thread's portalSoftware, storing the outcome in portalSoftwareFiltered.
        /// </summary>
        public static void testFilter_ApplyExpressions(object sender, RadFilterApplyExpressionsEventArgs e)
        {
            RadFilterDynamicLinqQueryProvider provider = new RadFilterDynamicLinqQueryProvider();
            provider.ProcessGroup(e.ExpressionRoot);
            // An empty string means no conditions, so the unfiltered list is passed through.
            if (provider.Result != String.Empty)
            {
                // System.Linq.Dynamic parses the string at run time, so a field name that isn't a
                // SoftwareItem property makes this call throw.
                List<SoftwareItem> filteredSoftware = portalSoftware.AsQueryable().Where(provider.Result).ToList();
                portalSoftwareFiltered = filteredSoftware;
            }
            else
            {
                portalSoftwareFiltered = portalSoftware;
            }
        }

        #endregion

    }
}
