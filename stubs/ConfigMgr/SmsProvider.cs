// Stand-in for the SMS Provider (WMI namespace root\sms\site_XXX) behind the ConfigMgr SDK:
// instances of SMS_* classes kept in the site database (CM_<site code>) on the SQL Server the
// connection names, one table per class, found by key path or by WQL; provider methods act on those rows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.ConfigurationManagement.ApplicationManagement;
using Microsoft.ConfigurationManagement.ApplicationManagement.Serialization;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    internal sealed class SmsProvider
    {
        // Key properties per class: '*' marks a site-prefixed ID the provider assigns, '#' a number it assigns.
        private static readonly Dictionary<string, string[]> KeyProperties = new[]
        {
            "SMS_Package:PackageID*", "SMS_TaskSequencePackage:PackageID*", "SMS_ContentPackage:PackageID*",
            "SMS_ImagePackage:PackageID*", "SMS_BootImagePackage:PackageID*", "SMS_Query:QueryID*",
            "SMS_Collection:CollectionID*", "SMS_Advertisement:AdvertisementID*",
            "SMS_ApplicationAssignment:AssignmentID#", "SMS_ObjectContainerNode:ContainerNodeID#",
            "SMS_ObjectContainerItem:MemberID#", "SMS_Alert:ID#", "SMS_StatusMessage:RecordID#",
            "SMS_R_System:ResourceID#", "SMS_R_User:ResourceID#", "SMS_R_UserGroup:ResourceID#",
            "SMS_Application:CI_ID#", "SMS_DeploymentType:CI_ID#", "SMS_GlobalCondition:CI_ID#",
            "SMS_UserMachineRelationship:RelationshipResourceID#", "SMS_Program:PackageID,ProgramName",
            "SMS_DistributionPoint:PackageID,ServerNALPath,SiteCode", "SMS_CollectToSubCollect:parentCollectionID,subCollectionID",
            "SMS_MachineSettings:ResourceID,SourceSite", "SMS_CollectionSettings:CollectionID", "SMS_Site:SiteCode",
            "SMS_DistributionPointGroup:GroupID", "SMS_VirtualApp:PackageID,GUID", "SMS_SystemAuxInfo:NetbiosName"
        }.Select(s => s.Split(':')).ToDictionary(p => p[0], p => p[1].Split(','), StringComparer.OrdinalIgnoreCase);

        private static readonly string[] PackageTables = { "SMS_Package", "SMS_TaskSequencePackage", "SMS_ImagePackage", "SMS_BootImagePackage", "SMS_ContentPackage" };
        private static readonly string[] RuleTables = { "SMS_CollectionRuleDirect", "SMS_CollectionRuleQuery" };
        private static readonly string[] TokenClasses = { null, "SMS_ST_NonRecurring", "SMS_ST_RecurInterval", "SMS_ST_RecurWeekly", "SMS_ST_RecurMonthlyByWeekday", "SMS_ST_RecurMonthlyByDate" };
        // The providers opened per user; locking it also makes their calls take turns, as on the one provider of a site.
        private static readonly Dictionary<string, SmsProvider> Sites = new Dictionary<string, SmsProvider>(StringComparer.OrdinalIgnoreCase);

        private readonly string connectionString;
        // Table (or view) -> column -> SQL data type, as the site database lists them.
        private readonly Dictionary<string, Dictionary<string, string>> columns = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> views = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        // The open transaction that Exec writes in, while rows are replaced in one transaction (InTransaction).
        private SqlTransaction transaction;

        internal string SiteCode { get; private set; }

        private SmsProvider(string server, string userName, string password)
        {
            SqlConnectionStringBuilder b = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = "master", UserID = userName ?? "sa", Password = password ?? string.Empty };
            connectionString = b.ConnectionString;
            foreach (string db in Read("SELECT name FROM sys.databases").Select(r => r["name"] as string).Where(n => n != null && n.StartsWith("CM_", StringComparison.OrdinalIgnoreCase)))
            {
                b.InitialCatalog = db;
                connectionString = b.ConnectionString;
                SiteCode = Read("SELECT SiteCode FROM SMS_Site WHERE SiteCode = @p0", db.Substring(3)).Select(r => r["SiteCode"] as string).FirstOrDefault();
                if (SiteCode != null) break;
            }
            if (SiteCode == null) throw new SmsException("No ConfigMgr site database was found on " + server + ".");
            foreach (Dictionary<string, object> r in Read("SELECT TABLE_NAME, COLUMN_NAME, DATA_TYPE FROM INFORMATION_SCHEMA.COLUMNS"))
            {
                Dictionary<string, string> t;
                string table = (string)r["TABLE_NAME"];
                if (!columns.TryGetValue(table, out t)) columns[table] = t = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                t[(string)r["COLUMN_NAME"]] = ((r["DATA_TYPE"] as string) ?? string.Empty).ToLowerInvariant();
            }
            foreach (Dictionary<string, object> r in Read("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'VIEW'")) views.Add((string)r["TABLE_NAME"]);
        }

        internal static SmsProvider Open(string server, string userName, string password)
        {
            lock (Sites)
            {
                SmsProvider p;
                string key = server + "\n" + userName;
                if (!Sites.TryGetValue(key, out p))
                {
                    try
                    {
                        p = new SmsProvider(server, userName, password);
                    }
                    catch (SqlException e)
                    {
                        throw new SmsException("The SMS Provider on " + server + " cannot be reached.", e);
                    }
                    Sites[key] = p;
                }
                return p;
            }
        }

        internal string CheckClass(string className)
        {
            if (string.IsNullOrWhiteSpace(className)) throw new SmsQueryException("Invalid class");
            return className.Trim();
        }

        #region SQL

        private SqlCommand Command(SqlConnection c, string sql, object[] args)
        {
            SqlCommand cmd = new SqlCommand(sql, c);
            for (int i = 0; i < args.Length; i++) cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        private List<Dictionary<string, object>> Read(string sql, params object[] args)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            using (SqlConnection c = new SqlConnection(connectionString))
            {
                c.Open();
                using (SqlDataReader r = Command(c, sql, args).ExecuteReader())
                    while (r.Read())
                    {
                        Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                        for (int i = 0; i < r.FieldCount; i++) row[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
                        rows.Add(row);
                    }
            }
            return rows;
        }

        private int Exec(string sql, params object[] args)
        {
            SqlCommand pending = transaction == null ? null : Command(transaction.Connection, sql, args);
            if (pending != null) { pending.Transaction = transaction; return pending.ExecuteNonQuery(); }
            using (SqlConnection c = new SqlConnection(connectionString))
            {
                c.Open();
                return Command(c, sql, args).ExecuteNonQuery();
            }
        }

        /// <summary>The table of a class, in the database's spelling; null when the site has none.</summary>
        private string Table(string className)
        {
            return columns.Keys.FirstOrDefault(t => string.Equals(t, (className ?? string.Empty).Trim(), StringComparison.OrdinalIgnoreCase));
        }

        private string TableOf(string className)
        {
            string t = Table(className);
            if (t == null) throw new SmsQueryException("Invalid class " + className);
            return t;
        }

        private IEnumerable<string> ArrayTables(string table)
        {
            return views.Contains(table) ? Enumerable.Empty<string>() : columns.Keys.Where(t => t.Length > table.Length + 1 && t.StartsWith(table + "_", StringComparison.OrdinalIgnoreCase));
        }

        private static string[] Keys(string className)
        {
            string[] keys;
            return KeyProperties.TryGetValue(className, out keys) ? keys.Select(k => k.TrimEnd('*', '#')).ToArray() : new string[0];
        }

        private string KeyWhere(string[] keys, int first)
        {
            return string.Join(" AND ", keys.Select((k, i) => "[" + k + "] = @p" + (first + i)));
        }

        /// <summary>A property value as the column of the given type stores it.</summary>
        private object ToColumn(string table, string column, object v)
        {
            string type;
            columns[table].TryGetValue(column, out type);
            if (v is IResultObject || v is IList<IResultObject>) return WriteSchedule(v is IResultObject ? new[] { (IResultObject)v } : (IList<IResultObject>)v);
            if (v == null || (v is string && ((string)v).Length == 0 && type != null && !type.Contains("char"))) return DBNull.Value;
            switch (type)
            {
                case "datetime": case "datetime2": case "date": case "smalldatetime":
                    return v is DateTime ? v : ResultObjectBase.ParseDate(ResultObjectBase.ToText(v));
                case "bit":
                    return ResultObjectBase.ToBool(v);
                case "int": case "bigint": case "smallint": case "tinyint":
                    return v is bool ? ((bool)v ? 1L : 0L) : Convert.ToInt64(v, CultureInfo.InvariantCulture);
                case "varbinary": case "binary": case "image":
                    return v as byte[] ?? Convert.FromBase64String(ResultObjectBase.ToText(v));
            }
            return ResultObjectBase.ToText(v);
        }

        private static object Value(WqlResultObject o, string name)
        {
            object v;
            o.Values.TryGetValue(name, out v);
            return v;
        }

        /// <summary>The items of a method parameter or array value; a single object or string is one item.</summary>
        private static IEnumerable<object> Items(object v)
        {
            if (v == null) return new object[0];
            return v is IResultObject || v is string || !(v is IEnumerable) ? new[] { v } : ((IEnumerable)v).Cast<object>();
        }

        private static bool IsEmpty(object v)
        {
            return v == null || (v is string && ((string)v).Length == 0) || ((v is int || v is long || v is uint) && Convert.ToInt64(v, CultureInfo.InvariantCulture) == 0);
        }

        #endregion

        #region Instances

        /// <summary>The instances of a class, with their array and embedded-list properties.</summary>
        private List<WqlResultObject> Load(WqlConnectionManager connection, string className, string where = null, params object[] args)
        {
            string table = TableOf(className);
            List<WqlResultObject> result = new List<WqlResultObject>();
            foreach (Dictionary<string, object> row in Read("SELECT * FROM [" + table + "]" + (where == null ? string.Empty : " WHERE " + where), args))
            {
                WqlResultObject o = new WqlResultObject(connection, table, false);
                foreach (KeyValuePair<string, object> c in row.Where(c => c.Value != null))
                    o.Values[c.Key] = c.Value;
                foreach (string s in new[] { "AssignedSchedule", "RefreshSchedule" }.Where(s => row.ContainsKey(s)))
                    o.Values[s] = ReadSchedule(connection, row[s] as string);
                result.Add(o);
            }
            string[] keys = Keys(table);
            if (result.Count == 0 || keys.Length == 0) return result;
            foreach (string arrayTable in ArrayTables(table))
            {
                string prop = arrayTable.Substring(table.Length + 1);
                List<string> rest = columns[arrayTable].Keys.Where(c => !keys.Contains(c, StringComparer.OrdinalIgnoreCase)).ToList();
                List<Dictionary<string, object>> rows = Read("SELECT * FROM [" + arrayTable + "]");
                foreach (WqlResultObject o in result)
                {
                    List<Dictionary<string, object>> mine = rows.Where(r => keys.All(k => Wql.Equal(r[k], Value(o, k)))).ToList();
                    if (rest.Count == 1 && string.Equals(rest[0], prop, StringComparison.OrdinalIgnoreCase)) o.Values[prop] = TypedArray(mine.Select(r => r[prop]).Where(v => v != null).ToList());
                    else o.Values[prop] = mine.Select(r => (IResultObject)Embedded(connection, "SMS_" + prop.TrimEnd('s'), rest, r)).ToList();
                }
            }
            if (string.Equals(table, "SMS_Collection", StringComparison.OrdinalIgnoreCase))
            {
                List<KeyValuePair<string, Dictionary<string, object>>> rules = RuleTables.SelectMany(t => Read("SELECT * FROM [" + t + "]").Select(r => new KeyValuePair<string, Dictionary<string, object>>(t, r))).ToList();
                foreach (WqlResultObject o in result)
                    o.Values["CollectionRules"] = rules.Where(r => Wql.Equal(r.Value["CollectionID"], Value(o, "CollectionID")))
                        .Select(r => (IResultObject)Embedded(connection, r.Key, r.Value.Keys.Where(k => !k.Equals("CollectionID", StringComparison.OrdinalIgnoreCase)).ToList(), r.Value)).ToList();
            }
            return result;
        }

        private static WqlResultObject Embedded(WqlConnectionManager connection, string className, IEnumerable<string> names, Dictionary<string, object> row)
        {
            WqlResultObject e = new WqlResultObject(connection, className, true);
            foreach (string n in names.Where(n => row[n] != null)) e.Values[n] = row[n];
            return e;
        }

        private static object TypedArray(List<object> items)
        {
            if (items.All(i => i is string)) return items.Cast<string>().ToArray();
            if (items.All(i => i is int || i is long || i is short || i is byte)) return items.Select(i => Convert.ToInt32(i, CultureInfo.InvariantCulture)).ToArray();
            return items.ToArray();
        }

        private WqlResultObject Find(WqlResultObject o)
        {
            string table = TableOf(o.ClassName);
            string[] keys = Keys(table);
            if (keys.Length == 0 || keys.Any(k => IsEmpty(Value(o, k)))) return null;
            return Load(o.Connection, table, KeyWhere(keys, 0), keys.Select(k => ToColumn(table, k, Value(o, k))).ToArray()).FirstOrDefault();
        }

        internal void Put(WqlResultObject o)
        {
            lock (Sites)
            {
                string table = TableOf(o.ClassName);
                if (views.Contains(table)) throw new SmsException("Instances of " + table + " cannot be saved.");
                WqlResultObject stored = Find(o);
                bool isNew = stored == null;
                if (Is(table, "SMS_Application")) DeriveApplication(o, stored);
                if (isNew) Create(table, o);
                // An SMS_Package instance is always of type 0 (regular software package).
                if (isNew && Is(table, "SMS_Package") && Value(o, "PackageType") == null) o.Values["PackageType"] = 0;
                if (Is(table, "SMS_R_System")) o.Values["rowversion"] = NextNumber(table, "rowversion", 0);
                string[] keys = Keys(table);
                List<string> set = columns[table].Keys.Where(c => o.Values.ContainsKey(c) && !keys.Contains(c, StringComparer.OrdinalIgnoreCase)).ToList();
                if (isNew)
                {
                    List<string> all = keys.Concat(set).Where(o.Values.ContainsKey).ToList();
                    Exec("INSERT INTO [" + table + "] (" + string.Join(", ", all.Select(c => "[" + c + "]")) + ") VALUES (" + string.Join(", ", all.Select((c, i) => "@p" + i)) + ")",
                        all.Select(c => ToColumn(table, c, o.Values[c])).ToArray());
                }
                else if (set.Count > 0)
                {
                    Exec("UPDATE [" + table + "] SET " + string.Join(", ", set.Select((c, i) => "[" + c + "] = @p" + i)) + " WHERE " + KeyWhere(keys, set.Count),
                        set.Select(c => ToColumn(table, c, o.Values[c])).Concat(keys.Select(k => ToColumn(table, k, Value(o, k)))).ToArray());
                }
                WriteArrays(table, o);
                if (Is(table, "SMS_Collection")) Saved(o, isNew);
                if (Is(table, "SMS_Application")) SaveDeploymentTypes(o);
                if (Is(table, "SMS_Advertisement") || Is(table, "SMS_ApplicationAssignment")) Summarize(table, Value(o, keys[0]), true);
            }
        }

        private static bool Is(string table, string className) { return string.Equals(table, className, StringComparison.OrdinalIgnoreCase); }

        private void WriteArrays(string table, WqlResultObject o)
        {
            string[] keys = Keys(table);
            object[] keyValues = keys.Select(k => Value(o, k)).ToArray();
            foreach (string arrayTable in ArrayTables(table))
            {
                string prop = arrayTable.Substring(table.Length + 1);
                object v;
                if (!o.Values.TryGetValue(prop, out v)) continue;
                Exec("DELETE FROM [" + arrayTable + "] WHERE " + KeyWhere(keys, 0), keyValues.Select((x, i) => ToColumn(arrayTable, keys[i], x)).ToArray());
                foreach (object item in Items(v))
                {
                    Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < keys.Length; i++) row[keys[i]] = keyValues[i];
                    WqlResultObject e = item as WqlResultObject;
                    if (e == null) row[prop] = item;
                    else foreach (string c in columns[arrayTable].Keys.Where(c => !row.ContainsKey(c)))
                            row[c] = e.Values.ContainsKey(c) || !c.EndsWith("ID", StringComparison.OrdinalIgnoreCase) ? Value(e, c) : e.Values[c] = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
                    // SMS_MachineVariable has Name for its key: a later item of the same name replaces the earlier one.
                    if (Is(arrayTable, "SMS_MachineSettings_MachineVariables")) Exec("DELETE FROM [" + arrayTable + "] WHERE " + KeyWhere(keys, 1) + " AND [Name] = @p0", new[] { row["Name"] }.Concat(keyValues.Select((x, i) => ToColumn(arrayTable, keys[i], x))).ToArray());
                    Insert(arrayTable, row);
                }
            }
            object rules;
            if (!Is(table, "SMS_Collection") || !o.Values.TryGetValue("CollectionRules", out rules)) return;
            foreach (string t in RuleTables) Exec("DELETE FROM [" + t + "] WHERE CollectionID = @p0", Value(o, "CollectionID"));
            foreach (IResultObject rule in Items(rules)) AddRule(Value(o, "CollectionID") as string, (WqlResultObject)rule);
        }

        private void Insert(string table, Dictionary<string, object> row)
        {
            List<string> names = row.Keys.Where(c => columns[table].ContainsKey(c)).ToList();
            Exec("INSERT INTO [" + table + "] (" + string.Join(", ", names.Select(c => "[" + c + "]")) + ") VALUES (" + string.Join(", ", names.Select((c, i) => "@p" + i)) + ")",
                names.Select(c => ToColumn(table, c, row[c])).ToArray());
        }

        /// <summary>Fills the values the provider sets on a new instance: its assigned keys and defaults.</summary>
        private void Create(string table, WqlResultObject o)
        {
            string[] keys;
            if (KeyProperties.TryGetValue(table, out keys))
                foreach (string k in keys.Where(k => k.EndsWith("*") || k.EndsWith("#")))
                {
                    string name = k.TrimEnd('*', '#');
                    if (!IsEmpty(Value(o, name))) continue;
                    if (k.EndsWith("#")) o.Values[name] = (int)NextNumber(table, name, 16777216);
                    else
                    {
                        // Packages of every kind and collections take their IDs from one site series.
                        bool siteSeries = PackageTables.Contains(table, StringComparer.OrdinalIgnoreCase) || Is(table, "SMS_Collection");
                        IEnumerable<string> used = (siteSeries ? Read("SELECT PackageID FROM v_Package UNION ALL SELECT CollectionID FROM SMS_Collection") : Read("SELECT [" + name + "] FROM [" + table + "]"))
                            .Select(r => r.Values.First() as string).Where(s => s != null && s.StartsWith(SiteCode, StringComparison.OrdinalIgnoreCase));
                        long next = Issue(siteSeries ? "SMS_Package.PackageID" : table + "." + name, used.Select(s => { int n; return int.TryParse(s.Substring(SiteCode.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out n) ? n : 0; }).DefaultIfEmpty(0).Max());
                        o.Values[name] = SiteCode + next.ToString("X5", CultureInfo.InvariantCulture);
                    }
                }
            if (columns[table].ContainsKey("SourceSite") && Value(o, "SourceSite") == null) o.Values["SourceSite"] = SiteCode;
            // A package's manufacturer, version and language are empty strings until they are set.
            foreach (string c in new[] { "Manufacturer", "Version", "Language" }.Where(c => PackageTables.Contains(table, StringComparer.OrdinalIgnoreCase) && Value(o, c) == null)) o.Values[c] = string.Empty;
            if (Is(table, "SMS_Advertisement") && Value(o, "CreationTime") == null) o.Values["CreationTime"] = DateTime.Now;
            if (Is(table, "SMS_ApplicationAssignment") && IsEmpty(Value(o, "AssignmentUniqueID"))) o.Values["AssignmentUniqueID"] = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
            // A package put on a distribution point gets the status the site gives one distributed by AddDistributionPoints: installed.
            if (Is(table, "SMS_DistributionPoint")) { o.Values["Status"] = 0; o.Values["LastRefreshTime"] = DateTime.Now; }
            // The site database numbers each new program (vSMS_Program.ProgramID).
            if (Is(table, "SMS_Program")) o.Values["ProgramID"] = (int)NextNumber(table, "ProgramID", 0);
            if (!Is(table, "SMS_Collection")) return;
            string id = (string)o.Values["CollectionID"];
            string limit = Value(o, "LimitToCollectionID") as string;
            o.Values["CollID"] = (int)NextNumber(table, "CollID", 16777216);
            o.Values["MemberClassName"] = "SMS_CM_RES_COLL_" + id;
            o.Values["MemberCount"] = 0;
            o.Values["IsBuiltIn"] = false;
            o.Values["LastChangeTime"] = DateTime.Now;
            o.Values["LimitToCollectionName"] = string.IsNullOrEmpty(limit) ? string.Empty : Read("SELECT Name FROM SMS_Collection WHERE CollectionID = @p0", limit).Select(r => r["Name"]).FirstOrDefault();
        }

        private long NextNumber(string table, string column, long floor)
        {
            // Configuration items of every kind share one CI_ID sequence.
            string[] tables = column.Equals("CI_ID", StringComparison.OrdinalIgnoreCase) ? new[] { "SMS_Application", "SMS_DeploymentType", "SMS_GlobalCondition" } : new[] { table };
            return Issue(tables[0] + "." + column, tables.Select(t => Read("SELECT MAX([" + column + "]) AS m FROM [" + t + "]")[0]["m"]).Where(m => m != null)
                .Select(m => Convert.ToInt64(m, CultureInfo.InvariantCulture)).Concat(new[] { floor }).Max());
        }

        /// <summary>
        /// The next number of an ID series, past the highest one in use and past the last one the series gave, which the
        /// site database keeps (IDSeries), so that the ID of a deleted object is not given again.
        /// </summary>
        private long Issue(string series, long highest)
        {
            long next = Read("SELECT LastNumber FROM IDSeries WHERE Name = @p0", series).Select(r => Convert.ToInt64(r["LastNumber"], CultureInfo.InvariantCulture)).Concat(new[] { highest }).Max() + 1;
            if (Exec("UPDATE IDSeries SET LastNumber = @p1 WHERE Name = @p0", series, next) == 0) Exec("INSERT INTO IDSeries (Name, LastNumber) VALUES (@p0, @p1)", series, next);
            return next;
        }

        // The site server's summarizer: one SMS_DeploymentSummary row per deployment, named from the deployed software and
        // the target collection, its members counted as targeted; members that have sent no status yet count as unknown.
        private void Summarize(string table, object id, bool changed)
        {
            bool app = Is(table, "SMS_ApplicationAssignment");
            WqlResultObject d = Load(null, table, "[" + Keys(table)[0] + "] = @p0", id).FirstOrDefault();
            if (d == null) return;
            Func<string, object> v = n => Value(d, n);
            Func<string, object, Dictionary<string, object>> one = (sql, arg) => Read(sql, arg).FirstOrDefault() ?? new Dictionary<string, object>();
            string collectionId = (string)v(app ? "TargetCollectionID" : "CollectionID");
            Dictionary<string, object> collection = one("SELECT Name, MemberCount FROM SMS_Collection WHERE CollectionID = @p0", collectionId);
            DateTime now = DateTime.Now;
            Dictionary<string, object> before = one("SELECT * FROM SMS_DeploymentSummary WHERE DeploymentID = @p0", app ? v("AssignmentUniqueID") : id);
            Dictionary<string, object> row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                { "CollectionID", collectionId }, { "CollectionName", Value(collection, "Name") }, { "SummaryType", 1 }, { "CreationTime", v("CreationTime") ?? Value(before, "CreationTime") ?? now }, { "SummarizationTime", now },
                { "DeploymentIntent", Convert.ToInt32(v(app ? "OfferTypeID" : "OfferType") ?? 0, CultureInfo.InvariantCulture) == 2 ? 2 : 1 }
            };
            if (app)
            {
                int ci = ((v("AssignedCIs") as int[]) ?? new int[0]).FirstOrDefault();
                Dictionary<string, object> application = one("SELECT ModelName, LocalizedDisplayName, PackageID FROM SMS_Application WHERE CI_ID = @p0", ci);
                row["DeploymentID"] = v("AssignmentUniqueID");
                row["AssignmentID"] = id;
                row["SoftwareName"] = row["ApplicationName"] = Value(application, "LocalizedDisplayName") ?? v("ApplicationName");
                row["PackageID"] = Value(application, "PackageID");
                row["CI_ID"] = ci;
                row["ModelName"] = Value(application, "ModelName");
                row["FeatureType"] = 1;
                row["DeploymentTime"] = v("StartTime") ?? row["CreationTime"];
                row["ModificationTime"] = v("LastModificationTime") ?? now;
                row["EnforcementDeadline"] = v("EnforcementDeadline");
            }
            else
            {
                Dictionary<string, object> package = one("SELECT Name, PackageType FROM v_Package WHERE PackageID = @p0", v("PackageID"));
                List<IResultObject> schedule = (v("AssignedSchedule") as List<IResultObject>) ?? new List<IResultObject>();
                row["DeploymentID"] = id;
                row["AssignmentID"] = 0;
                row["PackageID"] = v("PackageID");
                row["ProgramName"] = v("ProgramName");
                row["SoftwareName"] = Value(package, "Name");
                row["FeatureType"] = Convert.ToInt32(Value(package, "PackageType") ?? 0, CultureInfo.InvariantCulture) == 4 ? 7 : 2;
                row["DeploymentTime"] = ResultObjectBase.ToBool(v("PresentTimeEnabled")) && v("PresentTime") != null ? v("PresentTime") : row["CreationTime"];
                row["EnforcementDeadline"] = ResultObjectBase.ToBool(v("AssignedScheduleEnabled")) && schedule.Count > 0 ? (object)schedule.Min(t => t["StartTime"].DateTimeValue) : null;
            }
            if (!app) row["ModificationTime"] = changed ? now : Value(before, "ModificationTime") ?? now;
            int reported = 0, targeted = Convert.ToInt32(Value(collection, "MemberCount") ?? 0, CultureInfo.InvariantCulture);
            foreach (string count in new[] { "NumberSuccess", "NumberInProgress", "NumberErrors", "NumberOther" })
                reported += (int)(row[count] = Convert.ToInt32(Value(before, count) ?? 0, CultureInfo.InvariantCulture));
            row["NumberTargeted"] = targeted;
            row["NumberUnknown"] = Math.Max(targeted - reported, 0);
            Replace("SMS_DeploymentSummary", "DeploymentID", row["DeploymentID"], new List<Dictionary<string, object>> { row });
        }

        private static object Value(Dictionary<string, object> row, string name)
        {
            object v;
            row.TryGetValue(name, out v);
            return v;
        }

        private void Saved(WqlResultObject collection, bool isNew)
        {
            string id = (string)collection.Values["CollectionID"];
            if (isNew && id.All(char.IsLetterOrDigit))
                Exec("CREATE VIEW [v_CM_RES_COLL_" + id + "] AS SELECT ResourceID, ResourceType, Name, SMSID AS SMSUniqueIdentifier, Domain, SiteCode, IsClient, IsObsolete, IsActive, IsDirect, IsAssigned, ClientType FROM SMS_FullCollectionMembership WHERE CollectionID = '" + id + "'");
            Refresh(id, false);
        }

        internal void Get(WqlResultObject o)
        {
            lock (Sites)
            {
                WqlResultObject row = Find(o);
                if (row == null) throw new SmsQueryException("Not found: " + o.ClassName);
                o.Values = row.Values;
            }
        }

        internal void Delete(WqlResultObject o)
        {
            lock (Sites)
            {
                string table = TableOf(o.ClassName);
                string[] keys = Keys(table);
                if (Find(o) == null) throw new SmsQueryException("Not found: " + o.ClassName);
                foreach (string t in new[] { table }.Concat(ArrayTables(table)))
                    Exec("DELETE FROM [" + t + "] WHERE " + KeyWhere(keys, 0), keys.Select(k => ToColumn(t, k, Value(o, k))).ToArray());
                object id = Value(o, keys[0]);
                // A deleted package leaves the console folder it was in (folder object types of the package classes).
                if (PackageTables.Contains(table, StringComparer.OrdinalIgnoreCase)) Exec("DELETE FROM SMS_ObjectContainerItem WHERE InstanceKey = @p0 AND ObjectType IN (2, 14, 18, 19, 20, 23)", id);
                if (Is(table, "SMS_Advertisement") || Is(table, "SMS_ApplicationAssignment"))
                    Exec("DELETE FROM SMS_DeploymentSummary WHERE " + (Is(table, "SMS_Advertisement") ? "DeploymentID" : "AssignmentID") + " = @p0", ToColumn(table, keys[0], id));
                else if (Is(table, "SMS_Collection"))
                {
                    foreach (string t in RuleTables.Concat(new[] { "SMS_FullCollectionMembership", "SMS_CollectionSettings" })) Exec("DELETE FROM [" + t + "] WHERE CollectionID = @p0", id);
                    Exec("DELETE FROM SMS_CollectToSubCollect WHERE parentCollectionID = @p0 OR subCollectionID = @p0", id);
                    if (((string)id).All(char.IsLetterOrDigit)) Exec("DROP VIEW IF EXISTS [v_CM_RES_COLL_" + id + "]");
                }
                else if (Is(table, "SMS_R_System") || Is(table, "SMS_R_User") || Is(table, "SMS_R_UserGroup"))
                {
                    List<string> affected = Read("SELECT CollectionID FROM SMS_FullCollectionMembership WHERE ResourceID = @p0", id).Select(r => (string)r["CollectionID"]).ToList();
                    Exec("DELETE FROM SMS_CollectionRuleDirect WHERE ResourceID = @p0", id);
                    Exec("DELETE FROM SMS_FullCollectionMembership WHERE ResourceID = @p0", id);
                    foreach (string c in affected) Refresh(c, false);
                }
            }
        }

        /// <summary>Reads a relative object path: Class.Key='value'[,Key2=value2].</summary>
        internal IResultObject GetInstance(WqlConnectionManager connection, string objectPath)
        {
            if (string.IsNullOrWhiteSpace(objectPath)) throw new ArgumentNullException("objectPath");
            string path = objectPath.Trim();
            int colon = path.LastIndexOf(':');
            if (colon >= 0 && path.IndexOf('=') > colon) path = path.Substring(colon + 1);
            int dot = path.IndexOf('.');
            if (dot < 0) throw new SmsQueryException("Invalid object path: " + objectPath);
            string table = TableOf(path.Substring(0, dot));
            List<KeyValuePair<string, object>> keys = Wql.ParseKeys(path.Substring(dot + 1)).ToList();
            if (keys.Any(k => !columns[table].ContainsKey(k.Key))) throw new SmsQueryException("Invalid object path: " + objectPath);
            lock (Sites)
            {
                WqlResultObject row = Load(connection, table, KeyWhere(keys.Select(k => k.Key).ToArray(), 0), keys.Select(k => ToColumn(table, k.Key, k.Value)).ToArray()).FirstOrDefault();
                if (row == null) throw new SmsQueryException("Not found: " + objectPath);
                return row;
            }
        }

        internal List<IResultObject> Query(WqlConnectionManager connection, string wql)
        {
            Wql.Select q = Wql.Parse(wql);
            lock (Sites)
            {
                return q.Run(Loader(connection), connection);
            }
        }

        /// <summary>Loads each class once per query.</summary>
        private Func<string, List<WqlResultObject>> Loader(WqlConnectionManager connection)
        {
            Dictionary<string, List<WqlResultObject>> loaded = new Dictionary<string, List<WqlResultObject>>(StringComparer.OrdinalIgnoreCase);
            return c =>
            {
                List<WqlResultObject> rows;
                if (!loaded.TryGetValue(c, out rows)) loaded[c] = rows = Load(connection, c);
                return rows;
            };
        }

        // What the provider reads out of an application's definition when it is saved; each save is a new revision.
        private void DeriveApplication(WqlResultObject o, WqlResultObject stored)
        {
            string xml = Value(o, "SDMPackageXML") as string;
            Application app = xml == null ? null : SccmSerializer.DeserializeFromString(xml) as Application;
            if (app == null) return;
            int revision = stored == null ? 1 : Convert.ToInt32(Value(stored, "CIVersion") ?? 0, CultureInfo.InvariantCulture) + 1;
            o.Values["ModelName"] = app.Scope + "/" + app.Name;
            o.Values["CIVersion"] = revision;
            // The stored definition carries the revision as the version of the application and of its deployment types.
            app.Version = revision;
            foreach (DeploymentType dt in app.DeploymentTypes) dt.Version = revision;
            o.Values["SDMPackageXML"] = SccmSerializer.SerializeToString(app);
            o.Values["CI_UniqueID"] = app.Scope + "/" + app.Name + "/" + revision;
            o.Values["LocalizedDisplayName"] = app.Title;
            o.Values["LocalizedDescription"] = app.Description;
            o.Values["Manufacturer"] = app.Publisher;
            o.Values["SoftwareVersion"] = app.SoftwareVersion;
            o.Values["NumberOfDeploymentTypes"] = app.DeploymentTypes.Count;
            o.Values["IsLatest"] = true;
            o.Values["IsEnabled"] = true;
            o.Values["DateLastModified"] = DateTime.Now;
            if (stored == null) o.Values["DateCreated"] = DateTime.Now;
            if (Value(o, "IsExpired") == null) o.Values["IsExpired"] = false;
            Content content = app.DeploymentTypes.SelectMany(d => d.Installer.Contents).FirstOrDefault();
            o.Values["HasContent"] = content != null;
            if (content == null || !IsEmpty(Value(o, "PackageID"))) return;
            WqlResultObject package = new WqlResultObject(o.Connection, "SMS_ContentPackage", false);
            package.Values["Name"] = app.Title;
            package.Values["PackageType"] = 8;
            package.Values["PkgSourcePath"] = content.Location;
            package.Values["SourceVersion"] = 1;
            package.Values["SourceDate"] = DateTime.Now;
            Put(package);
            o.Values["PackageID"] = package.Values["PackageID"];
        }

        // The latest revision of each deployment type of a saved application, as SMS_DeploymentType instances.
        private void SaveDeploymentTypes(WqlResultObject o)
        {
            string xml = Value(o, "SDMPackageXML") as string;
            Application app = xml == null ? null : SccmSerializer.DeserializeFromString(xml) as Application;
            if (app == null) return;
            string model = (string)o.Values["ModelName"];
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            int priority = 0;
            foreach (DeploymentType dt in app.DeploymentTypes)
            {
                rows.Add(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                {
                    { "CI_ID", NextNumber("SMS_DeploymentType", "CI_ID", 16777216) }, { "CI_UniqueID", dt.Scope + "/" + dt.Name + "/" + o.Values["CIVersion"] },
                    { "CIType_ID", 21 }, { "ModelName", dt.Scope + "/" + dt.Name }, { "AppModelName", model }, { "LocalizedDisplayName", dt.Title },
                    { "LocalizedDescription", dt.Description }, { "Technology", dt.Technology }, { "CIVersion", o.Values["CIVersion"] }, { "IsLatest", true },
                    { "IsExpired", false }, { "IsSuperseded", false }, { "PriorityInLatestApp", ++priority }, { "DateCreated", DateTime.Now },
                    { "ContentId", dt.Installer.Contents.Select(c => c.Id).FirstOrDefault() }, { "SDMPackageXML", SccmSerializer.SerializeToString(dt) }
                });
            }
            // The earlier revision stops being the latest in the transaction that adds this one, so a reader always finds one.
            InTransaction(() =>
            {
                Exec("UPDATE SMS_DeploymentType SET IsLatest = 0 WHERE AppModelName = @p0", model);
                foreach (Dictionary<string, object> row in rows) Insert("SMS_DeploymentType", row);
            });
        }

        #endregion

        #region Collection membership

        private void AddRule(string collectionId, WqlResultObject rule)
        {
            string table = RuleTables.FirstOrDefault(t => Is(t, rule.ClassName));
            if (table == null) throw new SmsException("Not a collection rule: " + rule.ClassName);
            Dictionary<string, object> row = new Dictionary<string, object>(rule.Values, StringComparer.OrdinalIgnoreCase);
            row["CollectionID"] = collectionId;
            if (table == RuleTables[0])
            {
                if (Value(rule, "ResourceClassName") == null) row["ResourceClassName"] = "SMS_R_System";
                Exec("DELETE FROM SMS_CollectionRuleDirect WHERE CollectionID = @p0 AND ResourceID = @p1", collectionId, ToColumn(table, "ResourceID", Value(rule, "ResourceID")));
            }
            else
            {
                Wql.Parse(Value(rule, "QueryExpression") as string);
                if (IsEmpty(Value(rule, "QueryID")))
                    row["QueryID"] = rule.Values["QueryID"] = (int)Convert.ToInt64(Read("SELECT MAX(QueryID) AS m FROM SMS_CollectionRuleQuery WHERE CollectionID = @p0", collectionId)[0]["m"] ?? 0L, CultureInfo.InvariantCulture) + 1;
            }
            Insert(table, row);
        }

        private void DeleteRule(string collectionId, WqlResultObject rule)
        {
            bool direct = Is(rule.ClassName, RuleTables[0]);
            string table = direct ? RuleTables[0] : RuleTables[1];
            string key = direct ? "ResourceID" : "QueryID";
            if (!IsEmpty(Value(rule, key))) Exec("DELETE FROM [" + table + "] WHERE CollectionID = @p0 AND [" + key + "] = @p1", collectionId, ToColumn(table, key, Value(rule, key)));
            else Exec("DELETE FROM [" + table + "] WHERE CollectionID = @p0 AND RuleName = @p1", collectionId, Value(rule, "RuleName"));
        }

        /// <summary>Evaluates a collection's rules into SMS_FullCollectionMembership and its member count.</summary>
        private void Refresh(string collectionId, bool includeSubCollections)
        {
            Dictionary<string, object> collection = Read("SELECT * FROM SMS_Collection WHERE CollectionID = @p0", collectionId).FirstOrDefault();
            if (collection == null) throw new SmsQueryException("Not found: SMS_Collection.CollectionID='" + collectionId + "'");
            Func<string, List<WqlResultObject>> rows = Loader(null);
            Dictionary<long, KeyValuePair<WqlResultObject, bool>> members = new Dictionary<long, KeyValuePair<WqlResultObject, bool>>();
            foreach (Dictionary<string, object> rule in Read("SELECT * FROM SMS_CollectionRuleDirect WHERE CollectionID = @p0", collectionId))
            {
                long id = Convert.ToInt64(rule["ResourceID"], CultureInfo.InvariantCulture);
                WqlResultObject resource = rows(Table((rule["ResourceClassName"] as string) ?? "SMS_R_System") ?? "SMS_R_System").FirstOrDefault(r => Wql.Equal(Value(r, "ResourceID"), id));
                if (resource != null) members[id] = new KeyValuePair<WqlResultObject, bool>(resource, true);
            }
            foreach (Dictionary<string, object> rule in Read("SELECT * FROM SMS_CollectionRuleQuery WHERE CollectionID = @p0", collectionId))
            {
                try
                {
                    Wql.Select q = Wql.Parse(rule["QueryExpression"] as string);
                    foreach (WqlResultObject r in q.Run(rows, null))
                    {
                        long id = Convert.ToInt64(Value(r, "ResourceID"), CultureInfo.InvariantCulture);
                        WqlResultObject resource = rows(q.Sources[0].Class).FirstOrDefault(x => Wql.Equal(Value(x, "ResourceID"), id));
                        if (resource != null && !members.ContainsKey(id)) members[id] = new KeyValuePair<WqlResultObject, bool>(resource, false);
                    }
                }
                catch (SmsException)
                {
                    // A rule whose query the provider cannot run adds no members, as on a real site.
                }
            }
            string limit = collection["LimitToCollectionID"] as string;
            if (!string.IsNullOrEmpty(limit))
            {
                HashSet<long> allowed = new HashSet<long>(Read("SELECT ResourceID FROM SMS_FullCollectionMembership WHERE CollectionID = @p0", limit).Select(r => Convert.ToInt64(r["ResourceID"], CultureInfo.InvariantCulture)));
                foreach (long id in members.Keys.Where(k => !allowed.Contains(k)).ToList()) members.Remove(id);
            }
            HashSet<long> before = new HashSet<long>(Read("SELECT ResourceID FROM SMS_FullCollectionMembership WHERE CollectionID = @p0", collectionId).Select(r => Convert.ToInt64(r["ResourceID"], CultureInfo.InvariantCulture)));
            List<Dictionary<string, object>> memberRows = new List<Dictionary<string, object>>();
            foreach (KeyValuePair<long, KeyValuePair<WqlResultObject, bool>> m in members)
            {
                WqlResultObject r = m.Value.Key;
                bool system = Is(r.ClassName, "SMS_R_System");
                Func<string, object> v = n => Value(r, n);
                memberRows.Add(new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
                {
                    { "CollectionID", collectionId }, { "ResourceID", m.Key }, { "ResourceType", v("ResourceType") ?? (system ? 5 : Is(r.ClassName, "SMS_R_User") ? 4 : 3) },
                    { "Name", v("Name") }, { "Domain", system ? v("ResourceDomainORWorkgroup") : v("WindowsNTDomain") },
                    { "SiteCode", system ? ((v("SMSAssignedSites") as string[]) ?? new string[0]).FirstOrDefault() : null },
                    { "SMSID", system ? v("SMSUniqueIdentifier") : v("UniqueUserName") ?? v("UniqueUsergroupName") },
                    { "IsClient", system && ResultObjectBase.ToBool(v("Client")) }, { "IsObsolete", ResultObjectBase.ToBool(v("Obsolete")) },
                    { "IsActive", system ? ResultObjectBase.ToBool(v("Active")) : true }, { "IsDirect", m.Value.Value }, { "IsAssigned", true }, { "ClientType", v("ClientType") }
                });
            }
            Replace("SMS_FullCollectionMembership", "CollectionID", collectionId, memberRows);
            DateTime now = DateTime.Now;
            bool changed = !before.SetEquals(members.Keys);
            Exec("UPDATE SMS_Collection SET MemberCount = @p0, LastRefreshTime = @p1" + (changed ? ", LastMemberChangeTime = @p1" : string.Empty) + " WHERE CollectionID = @p2", members.Count, now, collectionId);
            foreach (string[] t in new[] { new[] { "SMS_Advertisement", "AdvertisementID", "CollectionID" }, new[] { "SMS_ApplicationAssignment", "AssignmentID", "TargetCollectionID" } })
                foreach (Dictionary<string, object> deployment in Read("SELECT [" + t[1] + "] FROM [" + t[0] + "] WHERE [" + t[2] + "] = @p0", collectionId)) Summarize(t[0], deployment[t[1]], false);
            if (includeSubCollections)
                foreach (Dictionary<string, object> sub in Read("SELECT CollectionID FROM SMS_Collection WHERE LimitToCollectionID = @p0", collectionId)) Refresh((string)sub["CollectionID"], true);
        }

        // The rows of a collection's members or of a deployment's summary are replaced in one transaction: a refresh
        // elsewhere waits for it, and readers see the rows before or after it.
        private void Replace(string table, string keyColumn, object key, List<Dictionary<string, object>> rows)
        {
            InTransaction(() =>
            {
                Exec("DELETE FROM [" + table + "] WHERE [" + keyColumn + "] = @p0", key);
                foreach (Dictionary<string, object> row in rows) Insert(table, row);
            });
        }

        private void InTransaction(Action work)
        {
            using (SqlConnection c = new SqlConnection(connectionString))
            {
                c.Open();
                transaction = c.BeginTransaction();
                try
                {
                    work();
                    transaction.Commit();
                }
                finally
                {
                    transaction = null;
                }
            }
        }

        #endregion

        #region Methods

        internal IResultObject InvokeMethod(WqlConnectionManager connection, string className, string methodName, WqlResultObject target, Dictionary<string, object> parameters)
        {
            string method = (methodName ?? string.Empty).Trim();
            Dictionary<string, object> p = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>(), StringComparer.OrdinalIgnoreCase);
            WqlResultObject result = new WqlResultObject(connection, "__PARAMETERS", true);
            result.Values["ReturnValue"] = 0;
            Func<string, object> arg = n => { object v; p.TryGetValue(n, out v); return v; };
            Func<string, List<object>> list = n => Items(arg(n)).ToList();
            Func<string, string> text = n => ResultObjectBase.ToText(arg(n));
            string id = target == null ? null : ResultObjectBase.ToText(Value(target, Keys(target.ClassName).FirstOrDefault() ?? string.Empty));
            DateTime now = DateTime.Now;
            lock (Sites)
            {
                switch (method.ToLowerInvariant())
                {
                    case "addmembershiprule":
                    case "addmembershiprules":
                        foreach (object rule in list(method.EndsWith("s", StringComparison.OrdinalIgnoreCase) ? "collectionRules" : "collectionRule")) AddRule(Instance(target, "SMS_Collection").Values["CollectionID"] as string, (WqlResultObject)rule);
                        Refresh(id, false);
                        if (p.ContainsKey("collectionRule")) result.Values["QueryID"] = Value((WqlResultObject)arg("collectionRule"), "QueryID") ?? 0;
                        break;
                    case "deletemembershiprule":
                        DeleteRule(Instance(target, "SMS_Collection").Values["CollectionID"] as string, (WqlResultObject)arg("collectionRule"));
                        Refresh(id, false);
                        break;
                    case "requestrefresh":
                        Refresh(Instance(target, "SMS_Collection").Values["CollectionID"] as string, ResultObjectBase.ToBool(arg("IncludeSubCollections")));
                        break;
                    case "validatequery":
                        try { Wql.Parse(text("WQLQuery")); result.Values["ReturnValue"] = true; }
                        catch (SmsException) { result.Values["ReturnValue"] = false; }
                        break;
                    case "clearlastnbsadvformachines":
                        foreach (object r in list("ResourceIDs"))
                            Exec("UPDATE SMS_SystemAuxInfo SET AdvertisementID = NULL, LastPXEAdvertisementTime = NULL WHERE NetbiosName IN (SELECT NetbiosName FROM SMS_R_System WHERE ResourceID = @p0)", Convert.ToInt64(r, CultureInfo.InvariantCulture));
                        result.Values["StatusCode"] = 0;
                        break;
                    case "importmachineentry":
                        result.Values["ResourceID"] = ImportMachine(connection, text("NetbiosName"), text("MACAddress"), text("SMBIOSGUID"), ResultObjectBase.ToBool(arg("OverwriteExistingRecord")));
                        break;
                    case "getsiteid":
                        result.Values["SiteID"] = Read("SELECT SiteID FROM SMS_Site WHERE SiteCode = @p0", SiteCode)[0]["SiteID"];
                        break;
                    case "getadvertisements":
                        result.Values["AdvertisementIDs"] = Read("SELECT AdvertisementID FROM SMS_Advertisement WHERE CollectionID IN (SELECT CollectionID FROM SMS_FullCollectionMembership WHERE ResourceID = @p0)", Convert.ToInt64(arg("ResourceID"), CultureInfo.InvariantCulture))
                            .Select(r => (string)r["AdvertisementID"]).ToArray();
                        break;
                    case "writetostring":
                        result.Values["StringData"] = WriteSchedule(list("TokenData").Cast<IResultObject>().ToList());
                        break;
                    case "readfromstring":
                        result.Values["TokenData"] = ReadSchedule(connection, text("StringData"));
                        break;
                    case "getsequence":
                        WqlResultObject package = Instance((WqlResultObject)arg("TaskSequencePackage"), "SMS_TaskSequencePackage");
                        string xml = Value(package, "Sequence") as string;
                        result.Values["TaskSequence"] = string.IsNullOrEmpty(xml) ? new WqlResultObject(connection, "SMS_TaskSequence", true) { Values = { { "Steps", new List<IResultObject>() } } } : ReadStep(connection, XElement.Parse(xml));
                        break;
                    case "setsequence":
                        result.Values["SavedTaskSequencePackagePath"] = SetSequence((WqlResultObject)arg("TaskSequence"), (WqlResultObject)arg("TaskSequencePackage"));
                        break;
                    case "refreshpkgsource":
                        Exec("UPDATE [" + TableOf(target.ClassName) + "] SET SourceVersion = COALESCE(SourceVersion, 0) + 1, SourceDate = @p0, LastRefreshTime = @p0 WHERE PackageID = @p1", now, id);
                        Exec("UPDATE SMS_DistributionPoint SET Status = 0, LastRefreshTime = @p0 WHERE PackageID = @p1", now, id);
                        break;
                    case "adddistributionpoints":
                        List<object> sites = list("SiteCode"), paths = list("NALPath");
                        for (int i = 0; i < paths.Count; i++) Distribute(id, (string)paths[i], (string)sites[Math.Min(i, sites.Count - 1)], now);
                        break;
                    case "addpackages":
                    case "redistributepackage":
                    case "removetargetedpackages":
                        List<object> packages = method.Equals("ReDistributePackage", StringComparison.OrdinalIgnoreCase) ? new List<object> { arg("PackageID") } : list("PackageIDs");
                        List<Dictionary<string, object>> dps = Read("SELECT m.DPNALPath, i.SiteCode FROM SMS_DPGroupMembers m LEFT JOIN SMS_DistributionPointInfo i ON i.NALPath = m.DPNALPath WHERE m.GroupID = @p0", id);
                        foreach (string pkg in packages.Cast<string>())
                        {
                            bool remove = method.StartsWith("Remove", StringComparison.OrdinalIgnoreCase);
                            Exec("DELETE FROM SMS_DPGroupContentInfo WHERE GroupID = @p0 AND PackageID = @p1", id, pkg);
                            if (!remove) Insert("SMS_DPGroupContentInfo", new Dictionary<string, object> { { "GroupID", id }, { "PackageID", pkg } });
                            foreach (Dictionary<string, object> dp in dps)
                                if (remove) Exec("DELETE FROM SMS_DistributionPoint WHERE PackageID = @p0 AND ServerNALPath = @p1", pkg, dp["DPNALPath"]);
                                else Distribute(pkg, (string)dp["DPNALPath"], (dp["SiteCode"] as string) ?? SiteCode, now);
                        }
                        break;
                    case "setisexpired":
                        Exec("UPDATE SMS_Application SET IsExpired = @p0 WHERE CI_ID = @p1", ResultObjectBase.ToBool(arg("Expired")), Convert.ToInt64(id, CultureInfo.InvariantCulture));
                        break;
                    case "createrelationship":
                        CreateRelationship(connection, Convert.ToInt64(arg("MachineResourceId"), CultureInfo.InvariantCulture), text("UserAccountName"), Convert.ToInt32(arg("TypeId"), CultureInfo.InvariantCulture), Convert.ToInt32(arg("SourceId"), CultureInfo.InvariantCulture));
                        break;
                    case "addmemberships":
                        List<object> objects = list("ObjectIDs"), types = list("ObjectTypeIDs"), categories = list("CategoryIDs");
                        for (int i = 0; i < objects.Count; i++)
                        {
                            object[] row = { categories[Math.Min(i, categories.Count - 1)], ResultObjectBase.ToText(objects[i]), Convert.ToInt32(types[Math.Min(i, types.Count - 1)], CultureInfo.InvariantCulture) };
                            Exec("DELETE FROM SMS_SecuredCategoryMembership WHERE CategoryID = @p0 AND ObjectKey = @p1 AND ObjectTypeID = @p2", row);
                            Exec("INSERT INTO SMS_SecuredCategoryMembership (CategoryID, ObjectKey, ObjectTypeID) VALUES (@p0, @p1, @p2)", row);
                        }
                        break;
                    case "movemembers":
                        long source = Convert.ToInt64(arg("ContainerNodeID") ?? 0, CultureInfo.InvariantCulture), targetNode = Convert.ToInt64(arg("TargetContainerNodeID") ?? 0, CultureInfo.InvariantCulture);
                        int objectType = Convert.ToInt32(arg("ObjectType"), CultureInfo.InvariantCulture);
                        foreach (string key in list("InstanceKeys").Select(ResultObjectBase.ToText))
                        {
                            Exec("DELETE FROM SMS_ObjectContainerItem WHERE InstanceKey = @p0 AND ObjectType = @p1" + (source != 0 ? " AND ContainerNodeID = @p2" : string.Empty), key, objectType, source);
                            if (targetNode != 0)
                                Insert("SMS_ObjectContainerItem", new Dictionary<string, object> { { "MemberID", NextNumber("SMS_ObjectContainerItem", "MemberID", 16777216) }, { "ContainerNodeID", targetNode }, { "InstanceKey", key }, { "ObjectType", objectType }, { "SourceSite", SiteCode }, { "MemberGuid", Guid.NewGuid().ToString().ToUpperInvariant() } });
                        }
                        break;
                    case "movefolders":
                        foreach (object node in list("ContainerNodeIDs"))
                            Exec("UPDATE SMS_ObjectContainerNode SET ParentContainerNodeID = @p0 WHERE ContainerNodeID = @p1", Convert.ToInt64(arg("TargetContainerNodeID"), CultureInfo.InvariantCulture), Convert.ToInt64(node, CultureInfo.InvariantCulture));
                        break;
                    case "initiateclientoperation":
                        // Only asks the clients to act; nothing is stored on the site.
                        break;
                    default:
                        throw new SmsException("Method " + className + "::" + method + " does not exist.");
                }
            }
            return result;
        }

        /// <summary>The stored instance behind a method's target or object parameter.</summary>
        private WqlResultObject Instance(WqlResultObject o, string className)
        {
            if (o == null) throw new SmsException("The method needs an instance of " + className + ".");
            return Find(o) ?? o;
        }

        private void Distribute(string packageId, string nalPath, string siteCode, DateTime now)
        {
            Exec("DELETE FROM SMS_DistributionPoint WHERE PackageID = @p0 AND ServerNALPath = @p1 AND SiteCode = @p2", packageId, nalPath, siteCode);
            Insert("SMS_DistributionPoint", new Dictionary<string, object>
            {
                { "PackageID", packageId }, { "ServerNALPath", nalPath }, { "SiteCode", siteCode }, { "SourceSite", SiteCode }, { "Status", 0 }, { "RefreshNow", false }, { "LastRefreshTime", now },
                { "SiteName", Read("SELECT SiteName FROM SMS_Site WHERE SiteCode = @p0", siteCode).Select(r => r["SiteName"]).FirstOrDefault() }
            });
        }

        private long ImportMachine(WqlConnectionManager connection, string name, string mac, string smbiosGuid, bool overwrite)
        {
            WqlResultObject system = overwrite ? Load(connection, "SMS_R_System", "Name = @p0", name).FirstOrDefault() : null;
            if (system == null)
            {
                system = new WqlResultObject(connection, "SMS_R_System", false);
                system.Values["CreationDate"] = DateTime.Now;
            }
            system.Values["Name"] = system.Values["NetbiosName"] = name;
            system.Values["ResourceType"] = 5;
            system.Values["Client"] = system.Values["Obsolete"] = system.Values["Decommissioned"] = 0;
            system.Values["SMBIOSGUID"] = string.IsNullOrEmpty(smbiosGuid) ? null : smbiosGuid;
            system.Values["MACAddresses"] = string.IsNullOrEmpty(mac) ? new string[0] : new[] { mac };
            system.Values["SMSAssignedSites"] = new[] { SiteCode };
            Put(system);
            Refresh("SMS00001", true);
            return Convert.ToInt64(system.Values["ResourceID"], CultureInfo.InvariantCulture);
        }

        private void CreateRelationship(WqlConnectionManager connection, long machine, string user, int type, int source)
        {
            WqlResultObject computer = Load(connection, "SMS_R_System", "ResourceID = @p0", machine).FirstOrDefault();
            if (computer == null) throw new SmsException("Resource " + machine + " does not exist.");
            object existing = Read("SELECT RelationshipResourceID FROM SMS_UserMachineRelationship WHERE ResourceID = @p0 AND UniqueUserName = @p1", machine, user).Select(r => r["RelationshipResourceID"]).FirstOrDefault();
            if (existing == null)
            {
                existing = NextNumber("SMS_UserMachineRelationship", "RelationshipResourceID", 25165824);
                Insert("SMS_UserMachineRelationship", new Dictionary<string, object>
                {
                    { "RelationshipResourceID", existing }, { "ResourceID", machine }, { "ResourceName", Value(computer, "Name") }, { "ResourceClientType", Value(computer, "ClientType") ?? 1 },
                    { "UniqueUserName", user }, { "IsActive", true }, { "CreationTime", DateTime.Now }
                });
            }
            Exec("DELETE FROM SMS_UserMachineRelationship_Types WHERE RelationshipResourceID = @p0 AND Types = @p1", existing, type);
            Exec("INSERT INTO SMS_UserMachineRelationship_Types (RelationshipResourceID, Types) VALUES (@p0, @p1)", existing, type);
            Exec("DELETE FROM SMS_UserMachineRelationship_Sources WHERE RelationshipResourceID = @p0 AND Sources = @p1", existing, source);
            Exec("INSERT INTO SMS_UserMachineRelationship_Sources (RelationshipResourceID, Sources) VALUES (@p0, @p1)", existing, source);
        }

        #endregion

        #region Task sequences

        private string SetSequence(WqlResultObject sequence, WqlResultObject package)
        {
            package.Values["Sequence"] = WriteStep(sequence ?? new WqlResultObject(null, "SMS_TaskSequence", true), "sequence").ToString(SaveOptions.DisableFormatting);
            if (Value(package, "PackageType") == null) package.Values["PackageType"] = 4;
            // The provider sets the sequence type: 2 when it deploys an operating system, otherwise 1 (generic).
            package.Values["Type"] = Flatten(sequence).Any(o => o.ClassName.StartsWith("SMS_TaskSequence_ApplyOperatingSystem", StringComparison.OrdinalIgnoreCase)) ? 2 : 1;
            Put(package);
            string id = (string)package.Values["PackageID"];
            Exec("DELETE FROM SMS_TaskSequencePackageReference WHERE PackageID = @p0", id);
            IEnumerable<WqlResultObject> all = new[] { package }.Concat(Flatten(sequence));
            foreach (var r in all.SelectMany(o => o.Values.Where(v => v.Key.EndsWith("PackageID", StringComparison.OrdinalIgnoreCase) || v.Key.Equals("BootImageID", StringComparison.OrdinalIgnoreCase))
                .Where(v => v.Value is string && ((string)v.Value).Length > 0 && !string.Equals((string)v.Value, id, StringComparison.OrdinalIgnoreCase)).Select(v => new { Ref = (string)v.Value, Program = v.Key.Equals("PackageID", StringComparison.OrdinalIgnoreCase) ? Value(o, "ProgramName") as string : null }))
                .GroupBy(r => r.Ref, StringComparer.OrdinalIgnoreCase))
                Insert("SMS_TaskSequencePackageReference", new Dictionary<string, object> { { "PackageID", id }, { "RefPackageID", r.Key }, { "ProgramName", r.Select(x => x.Program).FirstOrDefault(x => x != null) ?? string.Empty } });
            return "SMS_TaskSequencePackage.PackageID=\"" + id + "\"";
        }

        private static IEnumerable<WqlResultObject> Flatten(WqlResultObject o)
        {
            if (o == null) return Enumerable.Empty<WqlResultObject>();
            return new[] { o }.Concat(o.Values.Values.SelectMany(v => v is WqlResultObject ? Flatten((WqlResultObject)v) : v is IList<IResultObject> ? ((IList<IResultObject>)v).OfType<WqlResultObject>().SelectMany(Flatten) : Enumerable.Empty<WqlResultObject>()));
        }

        // A step tree as sequence XML: <group>/<step type=class name description>, child steps as elements,
        // plain properties as <defaultVarList><variable property=...>, embedded objects as <object property=...>.
        private static XElement WriteStep(WqlResultObject o, string element)
        {
            XElement e = new XElement(element, new XAttribute("type", o.ClassName));
            XElement vars = new XElement("defaultVarList");
            foreach (KeyValuePair<string, object> p in o.Values.Where(p => p.Value != null))
            {
                IList<IResultObject> items = p.Value as IList<IResultObject>;
                if (p.Key.Equals("Steps", StringComparison.OrdinalIgnoreCase) && items != null)
                    foreach (WqlResultObject s in items.OfType<WqlResultObject>()) e.Add(WriteStep(s, Is(s.ClassName, "SMS_TaskSequence_Group") ? "group" : "step"));
                else if (p.Key.Equals("Name", StringComparison.OrdinalIgnoreCase) || p.Key.Equals("Description", StringComparison.OrdinalIgnoreCase))
                    e.Add(new XAttribute(p.Key.ToLowerInvariant(), ResultObjectBase.ToText(p.Value)));
                else if (p.Value is WqlResultObject)
                {
                    XElement child = WriteStep((WqlResultObject)p.Value, "object");
                    child.SetAttributeValue("property", p.Key);
                    e.Add(child);
                }
                else if (items != null)
                    e.Add(new XElement("list", new XAttribute("property", p.Key), items.OfType<WqlResultObject>().Select(i => WriteStep(i, "object"))));
                else if (!(p.Value is string) && !(p.Value is byte[]) && p.Value is IEnumerable)
                    vars.Add(new XElement("variable", new XAttribute("property", p.Key), new XAttribute("array", "1"), ((IEnumerable)p.Value).Cast<object>().Select(i => new XElement("item", ResultObjectBase.ToText(i)))));
                else
                    vars.Add(new XElement("variable", new XAttribute("property", p.Key), ResultObjectBase.ToText(p.Value)));
            }
            if (vars.HasElements) e.AddFirst(vars);
            return e;
        }

        private static WqlResultObject ReadStep(WqlConnectionManager connection, XElement e)
        {
            string type = (string)e.Attribute("type") ?? (e.Name == "sequence" ? "SMS_TaskSequence" : e.Name == "group" ? "SMS_TaskSequence_Group" : "SMS_TaskSequence_Step");
            WqlResultObject o = new WqlResultObject(connection, type, true);
            if (e.Name == "sequence" || e.Name == "group") o.Values["Steps"] = new List<IResultObject>();
            foreach (XAttribute a in e.Attributes().Where(a => a.Name == "name" || a.Name == "description")) o.Values[a.Name == "name" ? "Name" : "Description"] = a.Value;
            foreach (XElement c in e.Elements())
            {
                string property = (string)c.Attribute("property");
                if (c.Name == "step" || c.Name == "group") ((List<IResultObject>)o.Values["Steps"]).Add(ReadStep(connection, c));
                else if (c.Name == "object") o.Values[property] = ReadStep(connection, c);
                else if (c.Name == "list") o.Values[property] = c.Elements().Select(i => (IResultObject)ReadStep(connection, i)).ToList();
                else if (c.Name == "defaultVarList")
                    foreach (XElement v in c.Elements("variable"))
                        o.Values[(string)v.Attribute("property") ?? (string)v.Attribute("name")] = (string)v.Attribute("array") == "1" ? (object)v.Elements("item").Select(i => i.Value).ToArray() : v.Value;
            }
            return o;
        }

        #endregion

        #region Schedules

        private static readonly string[][] TokenFields =
        {
            null, new string[0], new[] { "MinuteSpan:13:6", "HourSpan:8:5", "DaySpan:3:5" }, new[] { "Day:16:3", "ForNumberOfWeeks:13:3" },
            new[] { "Day:16:3", "ForNumberOfMonths:12:4", "WeekOrder:8:3" }, new[] { "MonthDay:14:5", "ForNumberOfMonths:10:4" }
        };

        // A schedule token list as interval strings: 16 hex digits per token, start time and durations in the
        // high word, the recurrence type and its fields in the low word.
        private static string WriteSchedule(IList<IResultObject> tokens)
        {
            return string.Concat(tokens.Select(t =>
            {
                int type = Array.FindIndex(TokenClasses, c => string.Equals(c, t.ObjectClass, StringComparison.OrdinalIgnoreCase));
                if (type < 1) throw new SmsException(t.ObjectClass + " is not a schedule token.");
                DateTime s = t["StartTime"].StringValue == null ? new DateTime(1970, 1, 1) : t["StartTime"].DateTimeValue;
                uint high = (uint)(s.Minute << 26 | s.Hour << 21 | s.Day << 16 | s.Month << 12 | (Math.Max(s.Year - 1970, 0) & 63) << 6 | (t["MinuteDuration"].IntegerValue & 63));
                uint low = (uint)((t["HourDuration"].IntegerValue & 31) << 27 | (t["DayDuration"].IntegerValue & 31) << 22 | type << 19 | (t["IsGMT"].BooleanValue ? 1 : 0));
                foreach (string[] f in TokenFields[type].Select(f => f.Split(':')))
                    low |= (uint)((t[f[0]].IntegerValue & ((1 << int.Parse(f[2])) - 1)) << int.Parse(f[1]));
                return high.ToString("X8", CultureInfo.InvariantCulture) + low.ToString("X8", CultureInfo.InvariantCulture);
            }));
        }

        private static List<IResultObject> ReadSchedule(WqlConnectionManager connection, string text)
        {
            List<IResultObject> tokens = new List<IResultObject>();
            for (int i = 0; text != null && i + 16 <= text.Length; i += 16)
            {
                uint high = uint.Parse(text.Substring(i, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture), low = uint.Parse(text.Substring(i + 8, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                int type = (int)(low >> 19 & 7);
                if (type < 1 || type > 5) throw new SmsException("Invalid schedule string: " + text);
                WqlResultObject t = new WqlResultObject(connection, TokenClasses[type], true);
                t.Values["StartTime"] = new DateTime((int)(high >> 6 & 63) + 1970, Math.Max((int)(high >> 12 & 15), 1), Math.Max((int)(high >> 16 & 31), 1), (int)(high >> 21 & 31), (int)(high >> 26 & 63), 0);
                t.Values["MinuteDuration"] = (int)(high & 63);
                t.Values["HourDuration"] = (int)(low >> 27 & 31);
                t.Values["DayDuration"] = (int)(low >> 22 & 31);
                t.Values["IsGMT"] = (low & 1) == 1;
                foreach (string[] f in TokenFields[type].Select(f => f.Split(':')))
                    t.Values[f[0]] = (int)(low >> int.Parse(f[1]) & ((1u << int.Parse(f[2])) - 1));
                tokens.Add(t);
            }
            return tokens;
        }

        #endregion
    }
}
