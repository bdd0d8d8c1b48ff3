// Stand-in for the SMS Provider (WMI namespace root\sms\site_XXX) behind the ConfigMgr SDK:
// instances of SMS_* classes kept per site server, found by key path or by WQL.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
            "SMS_Collection:CollectionID*", "SMS_Advertisement:AdvertisementID*",
            "SMS_ApplicationAssignment:AssignmentID#", "SMS_ObjectContainerNode:ContainerNodeID#",
            "SMS_ObjectContainerItem:MemberID#", "SMS_Alert:ID#", "SMS_StatusMessage:RecordID#",
            "SMS_R_System:ResourceID#", "SMS_R_User:ResourceID#", "SMS_R_UserGroup:ResourceID#",
            "SMS_Application:CI_ID#", "SMS_DeploymentType:CI_ID#", "SMS_GlobalCondition:CI_ID#",
            "SMS_UserMachineRelationship:RelationshipResourceID#", "SMS_Program:PackageID,ProgramName",
            "SMS_DistributionPoint:PackageID,ServerNALPath,SiteCode", "SMS_CollectToSubCollect:parentCollectionID,subCollectionID",
            "SMS_MachineSettings:ResourceID,SourceSite", "SMS_CollectionSettings:CollectionID", "SMS_Site:SiteCode",
            "SMS_DistributionPointGroup:GroupID", "SMS_VirtualApp:PackageID,GUID"
        }.Select(s => s.Split(':')).ToDictionary(p => p[0], p => p[1].Split(','), StringComparer.OrdinalIgnoreCase);

        private static readonly Dictionary<string, SmsProvider> Sites = new Dictionary<string, SmsProvider>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<string, List<WqlResultObject>> instances = new Dictionary<string, List<WqlResultObject>>(StringComparer.OrdinalIgnoreCase);
        private long lastStoreId;

        // The in-memory site has no site control data yet; the site database supplies the code later.
        internal string SiteCode { get { return "PS1"; } }

        internal static SmsProvider Open(string server, string userName, string password)
        {
            lock (Sites)
            {
                SmsProvider p;
                if (!Sites.TryGetValue(server, out p)) Sites[server] = p = new SmsProvider();
                return p;
            }
        }

        internal string CheckClass(string className)
        {
            if (string.IsNullOrWhiteSpace(className)) throw new SmsQueryException("Invalid class");
            return className.Trim();
        }

        internal IResultObject InvokeMethod(WqlConnectionManager connection, string className, string methodName, WqlResultObject target, Dictionary<string, object> parameters)
        {
            throw new NotImplementedException("SMS Provider method " + className + "::" + (methodName ?? string.Empty).Trim() + " is not available yet.");
        }

        private List<WqlResultObject> Rows(string className)
        {
            List<WqlResultObject> rows;
            if (!instances.TryGetValue(className, out rows)) instances[className] = rows = new List<WqlResultObject>();
            return rows;
        }

        private static string[] Keys(string className)
        {
            string[] keys;
            return KeyProperties.TryGetValue(className, out keys) ? keys.Select(k => k.TrimEnd('*', '#')).ToArray() : new string[0];
        }

        private WqlResultObject Find(WqlResultObject o)
        {
            List<WqlResultObject> rows = Rows(o.ClassName);
            if (o.StoreId != 0) return rows.FirstOrDefault(r => r.StoreId == o.StoreId);
            string[] keys = Keys(o.ClassName);
            if (keys.Length == 0 || keys.Any(k => IsEmpty(Value(o, k)))) return null;
            return rows.FirstOrDefault(r => keys.All(k => Wql.Equal(Value(r, k), Value(o, k))));
        }

        private static object Value(WqlResultObject o, string name)
        {
            object v;
            o.Values.TryGetValue(name, out v);
            return v;
        }

        private static bool IsEmpty(object v)
        {
            return v == null || (v is string && ((string)v).Length == 0) || ((v is int || v is long || v is uint) && Convert.ToInt64(v, CultureInfo.InvariantCulture) == 0);
        }

        internal void Put(WqlResultObject o)
        {
            lock (this)
            {
                WqlResultObject row = Find(o);
                if (string.Equals(o.ClassName, "SMS_Application", StringComparison.OrdinalIgnoreCase)) DeriveApplication(o, row);
                if (row == null)
                {
                    AssignKeys(o);
                    row = new WqlResultObject(null, o.ClassName, false) { StoreId = ++lastStoreId };
                    Rows(o.ClassName).Add(row);
                }
                foreach (KeyValuePair<string, object> p in o.Values) row.Values[p.Key] = WqlResultObject.CopyValue(p.Value, null);
                o.StoreId = row.StoreId;
            }
        }

        // What the provider reads out of an application's definition when it is saved; each save is a new revision.
        private static void DeriveApplication(WqlResultObject o, WqlResultObject stored)
        {
            string xml = Value(o, "SDMPackageXML") as string;
            Application app = xml == null ? null : SccmSerializer.DeserializeFromString(xml) as Application;
            if (app == null) return;
            int revision = stored == null ? 1 : Convert.ToInt32(Value(stored, "CIVersion") ?? 0, CultureInfo.InvariantCulture) + 1;
            o.Values["ModelName"] = app.Scope + "/" + app.Name;
            o.Values["CIVersion"] = revision;
            o.Values["CI_UniqueID"] = app.Scope + "/" + app.Name + "/" + revision;
            o.Values["LocalizedDisplayName"] = app.Title;
            o.Values["LocalizedDescription"] = app.Description;
            o.Values["Manufacturer"] = app.Publisher;
            o.Values["SoftwareVersion"] = app.SoftwareVersion;
            o.Values["NumberOfDeploymentTypes"] = app.DeploymentTypes.Count;
            o.Values["IsLatest"] = true;
            if (Value(o, "IsExpired") == null) o.Values["IsExpired"] = false;
        }

        private void AssignKeys(WqlResultObject o)
        {
            string[] keys;
            if (!KeyProperties.TryGetValue(o.ClassName, out keys)) return;
            foreach (string k in keys.Where(k => k.EndsWith("*") || k.EndsWith("#")))
            {
                string name = k.TrimEnd('*', '#');
                if (!IsEmpty(Value(o, name))) continue;
                IEnumerable<object> used = instances.Values.SelectMany(r => r).Select(r => Value(r, name)).Where(v => v != null);
                if (k.EndsWith("#"))
                {
                    o.Values[name] = (int)(used.Select(v => Convert.ToInt64(v, CultureInfo.InvariantCulture)).DefaultIfEmpty(0).Max() + 1);
                }
                else
                {
                    int next = used.Select(v => v.ToString()).Where(s => s.StartsWith(SiteCode, StringComparison.OrdinalIgnoreCase))
                        .Select(s => { int n; return int.TryParse(s.Substring(SiteCode.Length), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out n) ? n : 0; })
                        .DefaultIfEmpty(0).Max() + 1;
                    o.Values[name] = SiteCode + next.ToString("X5", CultureInfo.InvariantCulture);
                }
            }
        }

        internal void Get(WqlResultObject o)
        {
            lock (this)
            {
                WqlResultObject row = Find(o);
                if (row == null) throw new SmsQueryException("Not found: " + o.ClassName);
                o.Values = row.Copy(o.Connection).Values;
                o.StoreId = row.StoreId;
            }
        }

        internal void Delete(WqlResultObject o)
        {
            lock (this)
            {
                WqlResultObject row = Find(o);
                if (row == null) throw new SmsQueryException("Not found: " + o.ClassName);
                Rows(o.ClassName).Remove(row);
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
            WqlResultObject probe = new WqlResultObject(connection, path.Substring(0, dot).Trim(), false);
            foreach (KeyValuePair<string, object> k in Wql.ParseKeys(path.Substring(dot + 1))) probe.Values[k.Key] = k.Value;
            lock (this)
            {
                WqlResultObject row = Rows(probe.ClassName).FirstOrDefault(r => probe.Values.All(k => Wql.Equal(Value(r, k.Key), k.Value)));
                if (row == null) throw new SmsQueryException("Not found: " + objectPath);
                return row.Copy(connection);
            }
        }

        internal List<IResultObject> Query(WqlConnectionManager connection, string wql)
        {
            Wql.Select q = Wql.Parse(wql);
            lock (this)
            {
                return q.Run(c => Rows(c).Select(r => r.Copy(connection)).ToList(), connection);
            }
        }
    }
}
