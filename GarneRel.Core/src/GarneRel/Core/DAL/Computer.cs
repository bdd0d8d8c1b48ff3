/*
 * Reads computer records from one database table into ComputerItem objects and, when ConfigMgr
 * RBAC is switched on, limits them to what the current web user may see. It offers lookups by id,
 * name, resource id, field or department, and it can insert a new named computer. Every lookup
 * goes through GetAll(SelectQueryBuilder), which adds the table name, runs the SQL, drops rows the
 * user may not see and maps each column, so all queries share the same visibility rules. The
 * filter methods build a Telerik RadFilter, load a saved expression and fire it. The attached
 * handler runs that expression as a Dynamic LINQ predicate over a per-thread computer list and
 * stores the matches in a second per-thread field, which the caller reads right after firing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using CodeEngine.Framework.QueryBuilder;
using CodeEngine.Framework.QueryBuilder.Enums;
using GarneRel.ConfigMgr;

namespace GarneRel.Core.DAL
{
    /// <summary>
    /// Static data-access class for the computer table; it holds no instance state, and its shared
    /// fields are either set once at type load or kept per thread.
    /// </summary>
    public class Computer
    {
        /// <summary>
        /// Created once when the type is first used, from the global connection string; every query
        /// and insert in this class runs through this one helper.
        /// </summary>
        private static SQLHelper SqlHelper = new SQLHelper(GlobalSettings.DBConnString);
        /// <summary>
        /// Copied once from ComputerItem so that the SELECT, the INSERT and the duplicate-name
        /// message all use the same table name.
        /// </summary>
        private static string TableName = GarneRel.Core.DAL.ComputerItem.TableName;
        /// <summary>
        /// Output of testFilter_ApplyExpressions2. It is kept per thread, so callers on other threads
        /// do not see it, and it is only meaningful right after FireApplyCommand returns in the same call.
        /// </summary>
        [ThreadStatic]
        private static IList<ComputerItem> portalComputersFiltered = null;
        /// <summary>
        /// Input list for testFilter_ApplyExpressions2, which filters it. Because it is
        /// ThreadStatic, each thread has its own copy, so concurrent filter calls on other threads
        /// do not replace the list this thread is filtering. It must be set on the same thread
        /// before the filter is fired.
        /// </summary>
        [ThreadStatic]
        private static IList<ComputerItem> portalComputers = null;

        private static Telerik.Web.UI.RadGrid testGrid;
        /// <summary>
        /// Simple holder of a name, a resource id and a number; nothing else in this class uses it.
        /// </summary>
        public class ComputerEntry
        {
            private string _Name;
            private int _ResourceID;
            /// <summary>
            /// Set only by the constructor, since Number has no setter; Name and ResourceID can be
            /// changed later.
            /// </summary>
            private long _Number;

            public long Number { get { return _Number; } }
            public string Name { get { return _Name; } set { _Name = value; } }
            public int ResourceID { get { return _ResourceID; } set { _ResourceID = value; } }
            public ComputerEntry(string Name, int ResourceID, long Number)
            {
                _Name = Name;
                _ResourceID = ResourceID;
                _Number = Number;
            }
        }

        /// <summary>
        /// Central query method. It takes an optional builder that may already carry WHERE, JOIN or
        /// ORDER BY parts, adds the bracketed table name, runs the query, applies RBAC visibility
        /// row by row and maps each remaining row to a ComputerItem. A null builder means a plain
        /// SELECT over the whole table.
        /// </summary>
        public static IList<ComputerItem> GetAll(SelectQueryBuilder selectStatement)
        {
            // Initialize the query object
            if (selectStatement == null)
                selectStatement = new SelectQueryBuilder();

            // Add the from table name
            selectStatement.SelectFromTable("[" + TableName + "]");

            // Only rows that pass the RBAC check are added, so the result can be shorter than
            // result.Rows.
            List<ComputerItem> computers = new List<ComputerItem>();

            // Execute the query and get the list of computers
            Logging.Trace(LogLevel.Debug, "DAL.Computers", "Getting all computers from database.");
            // The whole result set is loaded into memory before any RBAC filtering, so filtering
            // costs nothing on the database side but every row is transferred.
            System.Data.DataTable result = SqlHelper.ExecuteDataTable(selectStatement.BuildQuery());

            Logging.Trace(LogLevel.Debug, "DAL.Computers", "Returned " + result.Rows.Count + " computers from database.");
            // Loop through the resulting records
            Logging.Trace(LogLevel.Debug, "DAL.Computers", "Casting all computer entries to GarneRel.DAL.ComputerItem items and adding those to list.");
            
            // Holds allowed ConfigMgr resource ids as strings, so each row's ResourceID text can
            // be tested directly with Contains, without parsing.
            HashSet<string> allowedComputersRBAC = new HashSet<string>();
            // Read once per call, so the visibility check and the row loop below use the same
            // setting even if it changes during the call.
            bool useConfigMgrRBAC = Settings.ConfigMgr_UseRBAC;
            // Allowed ids are loaded only inside a web request with a user. With RBAC on and no
            // such context, the set stays empty, and the row loop below then drops every row, so
            // GetAll returns an empty list.
            if (useConfigMgrRBAC && System.Web.HttpContext.Current != null && System.Web.HttpContext.Current.User != null)
            {
                // we need to limit up the collections user has permissions to from ConfigMgr depending if the permissions are for the current logged on user
                // or for a custom service account we've created (because at some point CM will be updated with permissions based on domain
                // account groups, which would be just great)
                IList<int> rbacAdminIDs = Admin.GetAllAdminIDs(System.Web.HttpContext.Current.User, Settings.ConfigMgr_CustomAccount);

                // With no admin ids the set stays empty, which, with RBAC on, again hides every
                // computer.
                if (rbacAdminIDs.Count > 0)
                {
                    // Get scopes the user has full administrative permissions to from ConfigMgr
                    System.Data.DataTable administrativeUserScopes = GarneRel.ConfigMgr.Query.GetAllAllowedComputers(rbacAdminIDs);

                    // Logged with the signed-in identity name so the count of visible computers
                    // can be traced back to the user it was computed for.
                    Logging.AddNew(LogType.Computer, "Found " + administrativeUserScopes.Rows.Count + " computers allowed for the user '" + System.Web.HttpContext.Current.User.Identity.Name + "' based on ConfigMgr RBAC.", LogLevel.Debug, "System");

                    foreach (System.Data.DataRow dr in administrativeUserScopes.Rows)
                    {
                        // Duplicate resource ids from the query collapse, because a HashSet keeps
                        // one copy of each value.
                        allowedComputersRBAC.Add(dr["ResourceID"].ToString());
                    }
                }
            }

            // Each row is checked for visibility first and mapped only if it passes; the loop
            // variable shadows the class name inside this block.
            foreach (System.Data.DataRow Computer in result.Rows)
            {
                // Rows are kept by default; the two branches below are the only ways a row is
                // dropped.
                bool addToList = true;
                // With RBAC on and a non-empty allowed set, a row is dropped only if it has a
                // ResourceID that is not in the set. Example: allowed {"16777220"}; a row with
                // "16777221" is dropped, a row with "16777220" is kept, and a row with an empty
                // ResourceID is also kept because it skips the test.
                if (useConfigMgrRBAC && allowedComputersRBAC.Count > 0)
                {
                    string resourceIDstring = string.Empty;
                    // A DBNull column gives an empty string from ToString, so computers that have
                    // no ConfigMgr resource id skip the membership test.
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.ResourceID.ToString()].ToString()))
                    {
                        resourceIDstring = Computer[ComputerItem.Field.ResourceID.ToString()].ToString();
                        if (!allowedComputersRBAC.Contains(resourceIDstring))
                        {
                            addToList = false;
                        }
                    }
                }
                else if (useConfigMgrRBAC)
                {
                    // RBAC is on but nothing was found to allow, so every row is hidden, including
                    // rows with no ResourceID.
                    addToList = false;
                }

                // The ID column is read with int.Parse, so a non-numeric or null ID throws here
                // and ends the whole call, unlike the other numeric columns, which use TryParse
                // and fall back to zero.
                if (addToList)
                {
                    // Initialize the computer object from the retrieved DataRow items
                    int id = int.Parse(Computer[ComputerItem.Field.ID.ToString()].ToString());
                    ComputerItem entry = new ComputerItem(id);
                    entry.Name = Computer[ComputerItem.Field.Name.ToString()].ToString();
                    long number = 0;
                    // If TryParse fails it sets the out value to 0, so a null or non-numeric
                    // Number becomes 0.
                    long.TryParse(Computer[ComputerItem.Field.Number.ToString()].ToString(), out number);
                    entry.Number = number;
                    string domain = string.Empty;
                    // The DBNull-to-empty check keeps Domain as an empty string, never null; the
                    // same pattern is used for the other string columns below.
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.Domain.ToString()].ToString()))
                        domain = Computer[ComputerItem.Field.Domain.ToString()].ToString();
                    entry.Domain = domain;
                    int wdsId = 0;
                    // InMDT is set only when MdtID parses as an integer, so a null MdtID leaves
                    // InMDT false and MdtID 0. A real MdtID of 0 would still set InMDT true.
                    if (Int32.TryParse(Computer[ComputerItem.Field.MdtID.ToString()].ToString(), out wdsId))
                        entry.InMDT = true;
                    entry.MdtID = wdsId;
                    string resourceIDstring = string.Empty;
                    // InConfigMgr is true exactly when the ResourceID text is non-empty;
                    // ResourceID is stored as a string and stays empty otherwise.
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.ResourceID.ToString()].ToString()))
                    {
                        resourceIDstring = Computer[ComputerItem.Field.ResourceID.ToString()].ToString();
                        entry.InConfigMgr = true;
                    }

                    entry.ResourceID = resourceIDstring;
                    string macaddress = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.MACAddress.ToString()].ToString()))
                    {
                        macaddress = Computer[ComputerItem.Field.MACAddress.ToString()].ToString();
                    }
                    entry.MACAddress = macaddress;
                    string OperatingSystem = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.OperatingSystem.ToString()].ToString()))
                    {
                        OperatingSystem = Computer[ComputerItem.Field.OperatingSystem.ToString()].ToString();
                    }
                    entry.OperatingSystem = OperatingSystem;
                    string Username = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.UserName.ToString()].ToString()))
                        Username = Computer[ComputerItem.Field.UserName.ToString()].ToString();
                    entry.UserName = Username;
                    int ClientType = 0;
                    int.TryParse(Computer[ComputerItem.Field.ClientType.ToString()].ToString(), out ClientType);
                    entry.ClientType = ClientType;
                    string CMUniqueIdentifier = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.CMUniqueIdentifier.ToString()].ToString()))
                        CMUniqueIdentifier = Computer[ComputerItem.Field.CMUniqueIdentifier.ToString()].ToString();
                    entry.CMUniqueIdentifier = CMUniqueIdentifier;
                    // If TryParse fails it sets the out value to DateTime.MinValue, so a missing
                    // creation date becomes MinValue before the local-time conversion below.
                    DateTime CMCreationDate = DateTime.MinValue;
                    DateTime.TryParse(Computer[ComputerItem.Field.CMCreationDate.ToString()].ToString(), out CMCreationDate);
                    // Parsed values are treated as stored in UTC or unspecified time and shifted
                    // to server local time; the same is done for LastLogonTime, LastPolicyUpdate
                    // and LastDiscoveryUpdate.
                    entry.CMCreationDate = CMCreationDate.ToLocalTime();
                    string SMBIOSGUID = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.SMBIOSGUID.ToString()].ToString()))
                        SMBIOSGUID = Computer[ComputerItem.Field.SMBIOSGUID.ToString()].ToString();
                    entry.SMBIOSGUID = SMBIOSGUID;
                    int CMDecommissioned = 0;
                    int.TryParse(Computer[ComputerItem.Field.CMDecommissioned.ToString()].ToString(), out CMDecommissioned);
                    entry.CMDecommissioned = CMDecommissioned;
                    DateTime LastLogonTime = DateTime.MinValue;
                    DateTime.TryParse(Computer[ComputerItem.Field.LastLogonTime.ToString()].ToString(), out LastLogonTime);
                    entry.LastLogonTime = LastLogonTime.ToLocalTime();
                    // Boolean columns go through bool.TryParse on the ToString text, so anything
                    // other than "True" or "False" (ignoring case), including DBNull, becomes
                    // false.
                    bool IsVirtualMachine = false;
                    bool.TryParse(Computer[ComputerItem.Field.IsVirtualMachine.ToString()].ToString(), out IsVirtualMachine);
                    entry.IsVirtualMachine = IsVirtualMachine;
                    string VirtualMachineHostName = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.VirtualMachineHostName.ToString()].ToString()))
                        VirtualMachineHostName = Computer[ComputerItem.Field.VirtualMachineHostName.ToString()].ToString();
                    entry.VirtualMachineHostName = VirtualMachineHostName;
                    string WTGUniqueKey = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.WTGUniqueKey.ToString()].ToString()))
                        WTGUniqueKey = Computer[ComputerItem.Field.WTGUniqueKey.ToString()].ToString();
                    entry.WTGUniqueKey = WTGUniqueKey;
                    string siteCode = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.SiteCode.ToString()].ToString()))
                        siteCode = Computer[ComputerItem.Field.SiteCode.ToString()].ToString();
                    entry.SiteCode = siteCode;
                    bool Obsolete = false;
                    bool.TryParse(Computer[ComputerItem.Field.Obsolete.ToString()].ToString(), out Obsolete);
                    entry.Obsolete = Obsolete;
                    long RowVersion = 0;
                    long.TryParse(Computer[ComputerItem.Field.RowVersion.ToString()].ToString(), out RowVersion);
                    entry.RowVersion = RowVersion;
                    string MDTOU = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.MDTOU.ToString()].ToString()))
                        MDTOU = Computer[ComputerItem.Field.MDTOU.ToString()].ToString();
                    entry.MDTOU = MDTOU;
                    string MDTmacaddress = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.MDTMacAddress.ToString()].ToString()))
                    {
                        MDTmacaddress = Computer[ComputerItem.Field.MDTMacAddress.ToString()].ToString();
                    }
                    entry.MDTMacaddress = MDTmacaddress;
                    string MDTsmbiosGuid = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.MDTSMBIOSGUID.ToString()].ToString()))
                    {
                        MDTsmbiosGuid = Computer[ComputerItem.Field.MDTSMBIOSGUID.ToString()].ToString();
                    }
                    entry.MDTSMBIOSGUID = MDTsmbiosGuid;
                    bool CMPresent = false;
                    bool.TryParse(Computer[ComputerItem.Field.CMPresent.ToString()].ToString(), out CMPresent);
                    entry.CMPresent = CMPresent;
                    bool Active = false;
                    bool.TryParse(Computer[ComputerItem.Field.Active.ToString()].ToString(), out Active);
                    entry.Active = Active;
                    // PrimaryUser and State are copied without the empty check; since
                    // DBNull.ToString gives an empty string, the result is the same as for the
                    // guarded columns.
                    entry.PrimaryUser = Computer[ComputerItem.Field.PrimaryUser.ToString()].ToString();
                    entry.State = Computer[ComputerItem.Field.State.ToString()].ToString();
                    bool Client = false;
                    bool.TryParse(Computer[ComputerItem.Field.Client.ToString()].ToString(), out Client);
                    entry.Client = Client;
                    // Kept as a three-way value: null when the column is empty or is not a valid
                    // boolean, otherwise the parsed true or false. This lets callers tell
                    // "unknown" apart from "unhealthy".
                    bool? ClientHealthy = null;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.ClientHealthy.ToString()].ToString()))
                    {
                        bool clientHealthyResult = false;
                        if (Boolean.TryParse(Computer[ComputerItem.Field.ClientHealthy.ToString()].ToString(), out clientHealthyResult))
                        {
                            ClientHealthy = clientHealthyResult;
                        }
                    }
                    entry.ClientHealthy = ClientHealthy;
                    // Not initialised here, because TryParse always assigns the out value, with
                    // DateTime.MinValue on failure.
                    DateTime LastPolicyUpdate;
                    DateTime.TryParse(Computer[ComputerItem.Field.LastPolicyUpdate.ToString()].ToString(), out LastPolicyUpdate);
                    entry.LastPolicyUpdate = LastPolicyUpdate.ToLocalTime();
                    DateTime LastDiscoveryUpdate;
                    DateTime.TryParse(Computer[ComputerItem.Field.LastDiscoveryUpdate.ToString()].ToString(), out LastDiscoveryUpdate);
                    entry.LastDiscoveryUpdate = LastDiscoveryUpdate.ToLocalTime();
                    string dnString = string.Empty;
                    if (!String.IsNullOrEmpty(Computer[ComputerItem.Field.DistinguishedName.ToString()].ToString()))
                        dnString = Computer[ComputerItem.Field.DistinguishedName.ToString()].ToString();
                    entry.DistinguishedName = dnString;

                    // Add the computer entry object to the result list
                    computers.Add(entry);
                }
            }
            // The DataTable is no longer needed once all rows are mapped into ComputerItem
            // objects.
            result.Dispose();

            // Wrapped as read-only, so callers cannot add to or remove from the list; the
            // ComputerItem objects inside can still be changed.
            return computers.AsReadOnly();
        }

        /// <summary>
        /// Sorts ascending by the given field. The builder passes through
        /// GetAll(SelectQueryBuilder), which sets the bracketed table name itself.
        /// </summary>
        public static IList<ComputerItem> GetAll(ComputerItem.Field orderByField)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(TableName);
            selectStatement.AddOrderBy(orderByField.ToString(), Sorting.Ascending);
            return GetAll(selectStatement);
        }

        /// <summary>
        /// Passes null so the central GetAll builds a fresh, unfiltered SELECT; RBAC visibility
        /// still applies.
        /// </summary>
        public static IList<ComputerItem> GetAll()
        {
            return GetAll(null);
        }

        /// <summary>
        /// Builds only the WHERE clause from the field name, operator and value; the table is added
        /// by GetAll.
        /// </summary>
        public static IList<ComputerItem> GetByField(ComputerItem.Field field, Comparison @operator, object compareValue)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.AddWhere(field.ToString(), @operator, compareValue);
            return GetAll(selectStatement);
        }

        /// <summary>
        /// Inner-joins ComputerToDepartment on ComputerId = Computer.Id and keeps rows whose
        /// DepartmentId equals the argument; results then go through the same RBAC filtering and
        /// column mapping.
        /// </summary>
        public static IList<ComputerItem> GetFromDepartmentId(int DepartmentId)
        {
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            selectStatement.SelectFromTable(TableName);
            selectStatement.AddJoin(CodeEngine.Framework.QueryBuilder.Enums.JoinType.InnerJoin, "ComputerToDepartment", "ComputerId", Comparison.Equals, "Computer", "Id");
            selectStatement.AddWhere("DepartmentId", Comparison.Equals, DepartmentId);

            return GetAll(selectStatement);
        }

        /// <summary>
        /// Returns the single visible computer with this id, or null when there is none. Because
        /// the lookup goes through GetAll, a computer hidden by RBAC also gives null.
        /// </summary>
        public static GarneRel.Core.DAL.ComputerItem GetItem(int id)
        {
            // Initialize the query string
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // Add the where statement for Id
            selectStatement.AddWhere(ComputerItem.Field.ID.ToString(), Comparison.Equals, id);
            // Execute the query
            IList<ComputerItem> computers = GetAll(selectStatement);
            // Check if query results only 1
            if (computers.Count == 1)
            {
                // Return the item
                return computers[0];
            }
            else
            {
                // ... otherwise return empty item.
                return null;
            }
        }
        /// <summary>
        /// Compares the ResourceID column with an integer. It returns null when no visible row
        /// matches, or when more than one does.
        /// </summary>
        public static GarneRel.Core.DAL.ComputerItem GetFromResourceId(int resourceId)
        {
            // Initialize the query string
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // Add the where statement for ResourceID
            selectStatement.AddWhere(ComputerItem.Field.ResourceID.ToString(), Comparison.Equals, resourceId);
            // Execute the query
            IList<ComputerItem> computers = GetAll(selectStatement);
            // Check if query results only 1
            if (computers.Count == 1)
            {
                // Return the item
                return computers[0];
            }
            else
            {
                // ... otherwise return empty item.
                return null;
            }
        }

        /// <summary>
        /// Exact name match; null is returned both for no match and for several visible computers
        /// that share the name.
        /// </summary>
        public static GarneRel.Core.DAL.ComputerItem GetItem(string name)
        {
            // Initialize the query string
            SelectQueryBuilder selectStatement = new SelectQueryBuilder();
            // Add the where statement for Name
            selectStatement.AddWhere(ComputerItem.Field.Name.ToString(), Comparison.Equals, name);
            // Execute the query
            IList<ComputerItem> computers = GetAll(selectStatement);
            // Check if query results only 1
            if (computers.Count == 1)
            {
                // Return the item
                return computers[0];
            }
            else
            {
                // ... otherwise return empty item.
                return null;
            }
        }

        /// <summary>
        /// Turns GetItem's null into 0, so callers can treat any id above zero as "exists and is
        /// visible".
        /// </summary>
        public static int GetItemID(string name)
        {
            ComputerItem computer = GetItem(name);
            if (computer == null)
                return 0;
            else
                return computer.Id;
        }

        /// <summary>
        /// Inserts a computer with the given name and default values, then reads it back. It throws
        /// for an empty name or for a name that GetItemID already finds.
        /// </summary>
        public static ComputerItem AddNew(string name)
        {
            // Only the empty string is rejected here; other values pass on to the duplicate check.
            if (name == "")
                throw new ArgumentException("Missing value for parameter!", "Name");
            // The duplicate check uses the same RBAC-filtered lookup as every other read in this
            // class.
            if (GetItemID(name) > 0)
                throw new System.Data.DuplicateNameException(string.Format("{0} already exists! (Name: {1})", TableName, name));

            // Initialize the query string
            InsertQueryBuilder insertStatement = new InsertQueryBuilder();
            // Set the table name
            insertStatement.Table = String.Format("[{0}]", TableName);
            insertStatement.SetField(ComputerItem.Field.Name.ToString(), name);
            // New rows start active; the two date columns below are given a fixed placeholder so
            // they are not left empty, converted by DateTimeConverter into the format the database
            // expects.
            insertStatement.SetField(ComputerItem.Field.Active.ToString(), true);
            // Set the standard 
            insertStatement.SetField(ComputerItem.Field.CMCreationDate.ToString(), Core.Utilities.DateTimeConverter.DatetimeValueToDatabaseString(new DateTime(2000, 1, 1), false));
            insertStatement.SetField(ComputerItem.Field.LastLogonTime.ToString(), Core.Utilities.DateTimeConverter.DatetimeValueToDatabaseString(new DateTime(2000, 1, 1), false));
            // Execute the query
            SqlHelper.ExecuteNonQuery(insertStatement.BuildQuery());
            // Logged only after ExecuteNonQuery returns; an insert that fails throws before this
            // line.
            Logging.AddNew(LogType.Computer, String.Format("{0} created! (Name: {1})", TableName, name));
            // The returned item is re-read by name, so it carries the database-assigned Id. It is
            // null if RBAC hides it or if the name now matches more than one visible row.
            return GetItem(name);
        }

        /// <summary>
        /// Runs a saved RadFilter expression over either the given list or a fresh GetAll result.
        /// The return type depends on returnType: ResourceID or PortalID gives a
        /// Dictionary&lt;int,string&gt; of id to name, PortalObject gives the filtered list, and
        /// any exception gives null. Callers must cast according to the returnType they passed.
        /// </summary>
        public static object GetFilteredResources2(string expression, IList<ComputerItem> allComputers, FilterReturnType returnType)
        {
            try
            {
                // Both per-thread fields are cleared first, so results from an earlier call on
                // this thread cannot leak into this one.
                portalComputersFiltered = null;
                portalComputers = null;
                // Used only for the trace message; an enum value with no case here leaves it empty
                // and falls through to the list-returning branch.
                string returnTypeString = string.Empty;
                switch (returnType)
                {
                    case FilterReturnType.ResourceID:
                        returnTypeString = "" + FilterReturnType.ResourceID.ToString();
                        break;
                    case FilterReturnType.PortalID:
                        returnTypeString = "" + FilterReturnType.PortalID.ToString();
                        break;
                    case FilterReturnType.PortalObject:
                        returnTypeString = "" + FilterReturnType.PortalObject.ToString();
                        break;
                }

                Logging.Trace(LogLevel.Debug, "Initializing filter (GetFilteredResources2). ReturnType is " + returnTypeString);
                System.Diagnostics.Stopwatch stop = new System.Diagnostics.Stopwatch();
                // Times the whole filter run, including a possible GetAll, for the trace messages
                // logged on return.
                stop.Start();
                // Initialize new filter
                Telerik.Web.UI.RadFilter testFilter = new Telerik.Web.UI.RadFilter();
                // Attach the ApplyExpressions event handler
                testFilter.ApplyExpressions += new EventHandler<Telerik.Web.UI.RadFilterApplyExpressionsEventArgs>(testFilter_ApplyExpressions2);
                #region FilterRows
                Telerik.Web.UI.RadFilterTextFieldEditor fe1 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                // Each editor declares a field name and type that the loaded expression may refer
                // to; this method registers eight fields.
                testFilter.FieldEditors.Add(fe1);
                fe1.FieldName = "Name";
                fe1.DataType = typeof(String);

                Telerik.Web.UI.RadFilterNumericFieldEditor fe2 = new Telerik.Web.UI.RadFilterNumericFieldEditor();
                testFilter.FieldEditors.Add(fe2);
                fe2.FieldName = "Number";
                fe2.DataType = typeof(long);

                Telerik.Web.UI.RadFilterTextFieldEditor fe3 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe3);
                fe3.FieldName = "Domain";
                fe3.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe4 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe4);
                fe4.FieldName = "ResourceID";
                fe4.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe5 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe5);
                fe5.FieldName = "SiteCode";
                fe5.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe6 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe6);
                fe6.FieldName = "OU";
                fe6.DataType = typeof(String);

                Telerik.Web.UI.RadFilterBooleanFieldEditor be1 = new Telerik.Web.UI.RadFilterBooleanFieldEditor();
                testFilter.FieldEditors.Add(be1);
                be1.FieldName = "InConfigMgr";
                be1.DataType = typeof(bool);

                Telerik.Web.UI.RadFilterBooleanFieldEditor be2 = new Telerik.Web.UI.RadFilterBooleanFieldEditor();
                testFilter.FieldEditors.Add(be2);
                be2.FieldName = "InMDT";
                be2.DataType = typeof(bool);
                #endregion
                // Get the current computer collections
                if (allComputers == null)
                {
                    Logging.Trace(LogLevel.Debug, "Getting computer list from database (GetFilteredResources)");
                    // With no list passed in, the filter runs over every computer the current user
                    // may see, fetched through GetAll with its RBAC rules.
                    portalComputers = GetAll();
                }
                else
                {
                    Logging.Trace(LogLevel.Debug, "Computer list being passed as parameter (GetFilteredResources)");
                    // The caller's list is filtered as given, without any further RBAC check here.
                    portalComputers = allComputers;
                }
                // for some reason the adding of rows through loadsettings doesn't clear the initial rows when the filter object is
                // initialized creating a single field filter row object thingy, so lets clear the entire collection and then
                // reinstate the rows from the databse setting
                testFilter.RootGroup.Expressions.Clear();
                // generate the filter settings (this is an override that I'd created amd loads the expression into the filterrows directly
                testFilter.LoadSettings(expression);
                // execute the filtering using the applyexpression method (written below, radgrid aspx.cs code behind)//
                Logging.Trace(LogLevel.Debug, "Firing filter (GetFilteredResources2)");
                // The handler attached above runs on this call and fills portalComputersFiltered
                // from portalComputers, which is why the input list has to be set before this
                // point.
                testFilter.FireApplyCommand();

                // Read right after the handler has assigned the filtered result, on the same
                // thread, because the field is ThreadStatic.
                int portalCollectionCount = portalComputersFiltered.Count;
                Logging.Trace(LogLevel.Debug, "Filter applied. " + portalCollectionCount + " computers returned.");
                // Add the filtered resources in the rows collection of the grid settings (see the PortalApplications.aspx code-behind) for code that does this
                // there is no exception handling here so bear in mind that if it fails to return anything you won't see the computers
                // this way we return a subset of all resources in the filtered rows
                if ((returnType == FilterReturnType.ResourceID) | (returnType == FilterReturnType.PortalID))
                {
                    // Builds an id-to-name map. Example: the filtered list holds {Id 5, ResourceID
                    // "16777220", Name "PC01"} and {Id 6, ResourceID "", Name "PC02"}. ResourceID
                    // mode gives {16777220: "PC01"}; PortalID mode gives {5: "PC01", 6: "PC02"}.
                    Logging.Trace(LogLevel.Debug, "Looping through " + portalCollectionCount + " items (GetFilteredResources2)");
                    // Keyed by integer id, so each id appears once however many filtered computers
                    // share it.
                    Dictionary<int, string> returnDictionary = new Dictionary<int, string>();
                    foreach (ComputerItem pc in portalComputersFiltered)
                    {
                        string itemMatched = string.Empty; ;
                        if (returnType == FilterReturnType.ResourceID)
                        {
                            itemMatched = pc.ResourceID;
                        }
                        else
                        {
                            itemMatched = pc.Id.ToString();
                        }
                        string itemName = pc.Name;
                        int itemID = 0;

                        // Ids that are not integers, such as the empty ResourceID of a computer
                        // not in ConfigMgr, are skipped silently.
                        if (Int32.TryParse(itemMatched, out itemID))
                        {
                            // check if the dictionary already contains the key
                            if (!returnDictionary.ContainsKey(itemID))
                                returnDictionary.Add(itemID, itemName);
                        }
                    }
                    stop.Stop();
                    Logging.Trace(LogLevel.Debug, "Returning filtered list (GetFilteredResources2). Filtering took " + stop.ElapsedMilliseconds + " msecs.");
                    // Returned as object, so callers must cast it to Dictionary<int,string>.
                    return returnDictionary;
                }
                else
                {
                    stop.Stop();
                    Logging.Trace(LogLevel.Debug, "Returning filtered list (GetFilteredResources2). Filtering took " + stop.ElapsedMilliseconds + " msecs.");
                    // In PortalObject mode the filtered list is returned directly. When the
                    // expression had no conditions, this is the same list instance that was
                    // filtered.
                    return portalComputersFiltered;
                }
            }
            catch (Exception ex)
            {
                // Any failure, from loading the expression, fetching computers or evaluating the
                // query, is logged and turned into a null return instead of being thrown.
                Logging.AddNew(LogType.Computer, "Error filtering resources (GetFilteredResources2) " + ex.Message, LogLevel.Error);
                Logging.Trace(LogLevel.Debug, "Error filtering resources (GetFilteredResources2) " + ex.Message);
                // Callers cannot tell a failed filter from any other null; an empty match still
                // returns an empty collection.
                return null;
            }

        }
        #region unusedFilter
        /// <summary>
        /// Chooses what the GetFilteredResources2 result holds: ResourceID and PortalID give an
        /// integer-to-name dictionary, PortalObject gives the list of ComputerItem objects.
        /// </summary>
        public enum FilterReturnType
        {
            ResourceID = 1,
            PortalID = 2,
            PortalObject = 3
        }

        /// <summary>
        /// Same flow as GetFilteredResources2, but it registers a wider set of filterable fields
        /// and always returns the filtered list, or null on an exception.
        /// </summary>
        public static object GetFilteredResources3(string expression, IList<ComputerItem> allComputers)
        {
            try
            {
                // Reset for the same reason as in GetFilteredResources2: the handler and the read
                // after FireApplyCommand share these per-thread fields.
                portalComputersFiltered = null;
                portalComputers = null;
                System.Diagnostics.Stopwatch stop = new System.Diagnostics.Stopwatch();
                stop.Start();
                // Initialize new filter
                Telerik.Web.UI.RadFilter testFilter = new Telerik.Web.UI.RadFilter();
                // Attach the ApplyExpressions event handler
                testFilter.ApplyExpressions += new EventHandler<Telerik.Web.UI.RadFilterApplyExpressionsEventArgs>(testFilter_ApplyExpressions2);
                #region FilterRows
                // Twenty-six editors are registered here, covering text, numeric, boolean and date
                // fields, so saved expressions can test more columns than GetFilteredResources2
                // accepts.
                Telerik.Web.UI.RadFilterTextFieldEditor fe1 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe1);
                fe1.FieldName = "Name";
                fe1.DataType = typeof(String);

                Telerik.Web.UI.RadFilterNumericFieldEditor fe2 = new Telerik.Web.UI.RadFilterNumericFieldEditor();
                testFilter.FieldEditors.Add(fe2);
                fe2.FieldName = "Number";
                fe2.DataType = typeof(long);

                Telerik.Web.UI.RadFilterTextFieldEditor fe3 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe3);
                fe3.FieldName = "Domain";
                fe3.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe4 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe4);
                fe4.FieldName = "ResourceID";
                fe4.DataType = typeof(String);

                Telerik.Web.UI.RadFilterNumericFieldEditor fe5 = new Telerik.Web.UI.RadFilterNumericFieldEditor();
                testFilter.FieldEditors.Add(fe5);
                fe5.FieldName = "MdtID";
                fe5.DataType = typeof(long);

                Telerik.Web.UI.RadFilterTextFieldEditor fe6 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe6);
                fe6.FieldName = "State";
                fe6.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe7 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe7);
                fe7.FieldName = "CMUniqueIdentifier";
                fe7.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe8 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe8);
                fe8.FieldName = "WTGUniqueKey";
                fe8.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe9 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe9);
                fe9.FieldName = "SiteCode";
                fe9.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe10 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe10);
                fe10.FieldName = "MDTOU";
                fe10.DataType = typeof(String);

                Telerik.Web.UI.RadFilterBooleanFieldEditor fe11 = new Telerik.Web.UI.RadFilterBooleanFieldEditor();
                testFilter.FieldEditors.Add(fe11);
                fe11.FieldName = "CMPresent";
                fe11.DataType = typeof(bool);

                Telerik.Web.UI.RadFilterNumericFieldEditor fe12 = new Telerik.Web.UI.RadFilterNumericFieldEditor();
                testFilter.FieldEditors.Add(fe12);
                fe12.FieldName = "CMDecommissioned";
                fe12.DataType = typeof(Int32);

                Telerik.Web.UI.RadFilterTextFieldEditor fe13 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe13);
                fe13.FieldName = "OperatingSystem";
                fe13.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe14 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe14);
                fe14.FieldName = "PrimaryUser";
                fe14.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe15 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe15);
                fe15.FieldName = "MACAddress";
                fe15.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe16 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe16);
                fe16.FieldName = "MDTMACAddress";
                fe16.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe17 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe17);
                fe17.FieldName = "SMBIOSGUID";
                fe17.DataType = typeof(String);

                Telerik.Web.UI.RadFilterTextFieldEditor fe18 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe18);
                fe18.FieldName = "MDTSMBIOSGUID";
                fe18.DataType = typeof(String);

                Telerik.Web.UI.RadFilterDateFieldEditor fe19 = new Telerik.Web.UI.RadFilterDateFieldEditor();
                testFilter.FieldEditors.Add(fe19);
                fe19.FieldName = "CMCreationDate";
                fe19.DataType = typeof(DateTime);

                Telerik.Web.UI.RadFilterBooleanFieldEditor fe20 = new Telerik.Web.UI.RadFilterBooleanFieldEditor();
                testFilter.FieldEditors.Add(fe20);
                fe20.FieldName = "Obsolete";
                fe20.DataType = typeof(bool);

                Telerik.Web.UI.RadFilterBooleanFieldEditor fe21 = new Telerik.Web.UI.RadFilterBooleanFieldEditor();
                testFilter.FieldEditors.Add(fe21);
                fe21.FieldName = "Active";
                fe21.DataType = typeof(bool);

                Telerik.Web.UI.RadFilterBooleanFieldEditor fe22 = new Telerik.Web.UI.RadFilterBooleanFieldEditor();
                testFilter.FieldEditors.Add(fe22);
                fe22.FieldName = "IsVirtual";
                fe22.DataType = typeof(bool);

                Telerik.Web.UI.RadFilterTextFieldEditor fe23 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe23);
                fe23.FieldName = "VirtualMachineHostName";
                fe23.DataType = typeof(String);

                Telerik.Web.UI.RadFilterDateFieldEditor fe24 = new Telerik.Web.UI.RadFilterDateFieldEditor();
                testFilter.FieldEditors.Add(fe24);
                fe24.FieldName = "LastLogonTime";
                fe24.DataType = typeof(DateTime);

                Telerik.Web.UI.RadFilterBooleanFieldEditor fe25 = new Telerik.Web.UI.RadFilterBooleanFieldEditor();
                testFilter.FieldEditors.Add(fe25);
                fe25.FieldName = "Client";
                fe25.DataType = typeof(bool);

                Telerik.Web.UI.RadFilterTextFieldEditor fe26 = new Telerik.Web.UI.RadFilterTextFieldEditor();
                testFilter.FieldEditors.Add(fe26);
                fe26.FieldName = "DistinguishedName";
                fe26.DataType = typeof(String);

                #endregion
                // Get the current computer collections
                if (allComputers == null)
                {
                    // Defaults to all computers visible under the RBAC rules applied in GetAll.
                    portalComputers = GetAll();
                }
                else
                {
                    portalComputers = allComputers;
                }
                // for some reason the adding of rows through loadsettings doesn't clear the initial rows when the filter object is
                // initialized creating a single field filter row object thingy, so lets clear the entire collection and then
                // reinstate the rows from the databse setting
                testFilter.RootGroup.Expressions.Clear();
                // generate the filter settings (this is an override that I'd created amd loads the expression into the filterrows directly
                testFilter.LoadSettings(expression);
                // execute the filtering using the applyexpression method (written below, radgrid aspx.cs code behind)//
                testFilter.FireApplyCommand();

                // This read throws if the handler left the field null; the catch below then logs
                // the error and returns null.
                int portalCollectionCount = portalComputersFiltered.Count;
                stop.Stop();
                // Returned as object even though it is always the filtered list.
                return portalComputersFiltered;
            }
            catch (Exception ex)
            {
                // Logged as an error only; unlike GetFilteredResources2, no debug trace is
                // written.
                Logging.AddNew(LogType.Computer, "Error filtering resources (GetFilteredResources3) " + ex.Message, LogLevel.Error);
                return null;
            }

        }

        #endregion
        #region filterfunctions
        #region Filtering
        /// <summary>
        /// Shared ApplyExpressions handler for both filter methods. It turns the filter's
        /// expression tree into a Dynamic LINQ string and applies it to this thread's
        /// portalComputers, storing the result in portalComputersFiltered. portalComputers must be
        /// set on the same thread before the filter fires.
        /// </summary>
        public static void testFilter_ApplyExpressions2(object sender, Telerik.Web.UI.RadFilterApplyExpressionsEventArgs e)
        {
            Telerik.Web.UI.RadFilterDynamicLinqQueryProvider queryProvider = new Telerik.Web.UI.RadFilterDynamicLinqQueryProvider();
            // ProcessGroup walks the root group of the loaded expression and fills Result with a
            // Dynamic LINQ predicate string.
            queryProvider.ProcessGroup(e.ExpressionRoot);

            // process the conditions that are generated
            if (queryProvider.Result != string.Empty)
            {
                string query = queryProvider.Result;
                // Every "<>" in the query is changed to "!=", so the query keeps its not-equal
                // tests in the form "!=" when it is passed to the Dynamic LINQ Where below.
                query = query.Replace("<>", "!=");
                // execute the condition directives on the datatable. Detailed explanation of the Where method is available at http://msdn.microsoft.com/en-us/library/bb882637.aspx
                //   (if your data resides in code, you can execute the condition on the object directly)
                List<GarneRel.Core.DAL.ComputerItem> results = portalComputers.AsQueryable().Where(query).ToList();
                // A new list holding only the matching computers; the input list is left
                // unchanged.
                portalComputersFiltered = results;
            }
            else
            {
                // An empty predicate means there are no conditions, so the whole input list is the
                // result, passed on as the same instance.
                portalComputersFiltered = portalComputers;
            }
        }
        #endregion
        #endregion
    }
}
