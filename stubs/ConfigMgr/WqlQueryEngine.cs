// Stand-in for the ConfigMgr SDK's Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine:
// the WQL connection to an SMS Provider and the objects it hands out.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    public class WqlConnectionManager : ConnectionManagerBase
    {
        private SmsProvider provider;
        private WqlQueryProcessor queryProcessor;

        public WqlConnectionManager() : this(new SmsNamedValuesDictionary()) { }

        public WqlConnectionManager(SmsNamedValuesDictionary namedValueDictionary)
        {
            NamedValueDictionary = namedValueDictionary ?? new SmsNamedValuesDictionary();
        }

        internal SmsProvider Provider
        {
            get
            {
                if (provider == null) throw new SmsException("The connection to the SMS Provider is not open.");
                return provider;
            }
        }

        public override QueryProcessorBase QueryProcessor { get { return queryProcessor ?? (queryProcessor = new WqlQueryProcessor(this)); } }

        public override bool Connect(string configMgrServerPath)
        {
            return Connect(configMgrServerPath, null, null);
        }

        public override bool Connect(string configMgrServerPath, string userName, string password)
        {
            if (string.IsNullOrWhiteSpace(configMgrServerPath)) throw new ArgumentNullException("configMgrServerPath");
            provider = SmsProvider.Open(configMgrServerPath.Trim().TrimStart('\\'), userName, password);
            return true;
        }

        public override IResultObject GetInstance(string objectPath) { return Provider.GetInstance(this, objectPath); }

        public override IResultObject CreateInstance(string objectClass) { return new WqlResultObject(this, Provider.CheckClass(objectClass), false); }

        public override IResultObject CreateEmbeddedObjectInstance(string objectClass) { return new WqlResultObject(this, Provider.CheckClass(objectClass), true); }

        public override IResultObject ExecuteMethod(string methodClass, string methodName, Dictionary<string, object> methodParameters)
        {
            return Provider.InvokeMethod(this, Provider.CheckClass(methodClass), methodName, null, methodParameters);
        }

        public override void Close() { provider = null; }
    }

    public class WqlQueryProcessor : QueryProcessorBase
    {
        private readonly WqlConnectionManager connection;

        public WqlQueryProcessor(WqlConnectionManager connection) { this.connection = connection; }

        public override IResultObject ExecuteQuery(string query)
        {
            return new WqlQueryResultsObject(connection.Provider.Query(connection, query));
        }
    }

    /// <summary>A WMI instance (stored or embedded): a class name and a case-insensitive property bag.</summary>
    public class WqlResultObject : ResultObjectBase
    {
        internal readonly WqlConnectionManager Connection;
        internal readonly string ClassName;
        internal readonly bool Embedded;
        internal Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal WqlResultObject(WqlConnectionManager connection, string className, bool embedded)
        {
            Connection = connection;
            ClassName = className;
            Embedded = embedded;
        }

        public override string ObjectClass { get { return ClassName; } }

        public override IResultObject this[string propertyName] { get { return new WqlPropertyValue(this, propertyName.Trim()); } }

        public override SmsPropertyList PropertyList { get { return new SmsPropertyList(this, Values.Keys.ToList()); } }

        public override List<IResultObject> GetArrayItems(string propertyName)
        {
            object v;
            Values.TryGetValue(propertyName.Trim(), out v);
            IEnumerable e = v as IEnumerable;
            return e == null ? new List<IResultObject>() : e.OfType<IResultObject>().ToList();
        }

        public override void SetArrayItems(string propertyName, List<IResultObject> items)
        {
            Values[propertyName.Trim()] = items == null ? null : new List<IResultObject>(items);
        }

        public override IResultObject GetSingleItem(string propertyName)
        {
            object v;
            Values.TryGetValue(propertyName.Trim(), out v);
            return v as IResultObject;
        }

        public override void SetSingleItem(string propertyName, IResultObject item) { Values[propertyName.Trim()] = item; }

        public override IResultObject ExecuteMethod(string methodName, Dictionary<string, object> methodParameters)
        {
            return Connection.Provider.InvokeMethod(Connection, ClassName, methodName, this, methodParameters);
        }

        public override void Put()
        {
            if (Embedded) throw new SmsException("An embedded object of class " + ClassName + " cannot be saved on its own.");
            Connection.Provider.Put(this);
        }

        public override void Get() { Connection.Provider.Get(this); }

        public override void Delete() { Connection.Provider.Delete(this); }

        /// <summary>An instance enumerates as itself: callers loop over what GetInstance returns to delete it.</summary>
        public override IEnumerator<IResultObject> GetEnumerator() { yield return this; }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("instance of " + ClassName + " {");
            foreach (KeyValuePair<string, object> p in Values) sb.Append(' ').Append(p.Key).Append(" = ").Append(ToText(p.Value)).Append(';');
            return sb.Append(" }").ToString();
        }
    }

    /// <summary>One property of an instance, read and written through the typed accessors.</summary>
    internal sealed class WqlPropertyValue : ResultObjectBase
    {
        private readonly WqlResultObject owner;
        private readonly string name;

        internal WqlPropertyValue(WqlResultObject owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        protected override object RawValue
        {
            get { object v; owner.Values.TryGetValue(name, out v); return v; }
            set { owner.Values[name] = value; }
        }

        public override string ObjectClass { get { return owner.ClassName + "." + name; } }

        public override string ToString() { return ToText(RawValue) ?? string.Empty; }
    }

    /// <summary>The objects a WQL query returned, enumerated with foreach.</summary>
    public class WqlQueryResultsObject : ResultObjectBase
    {
        private readonly List<IResultObject> results;

        internal WqlQueryResultsObject(List<IResultObject> results) { this.results = results; }

        public override string ObjectClass { get { return "WqlQueryResults"; } }

        public override IEnumerator<IResultObject> GetEnumerator() { return results.GetEnumerator(); }
    }
}
