// Stand-in for the ConfigMgr SDK's Microsoft.ConfigurationManagement.ManagementProvider
// (the client side of the SMS Provider): result objects, connection base, errors.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    /// <summary>An SMS Provider object: an instance, one of its properties, or a query result set.</summary>
    public interface IResultObject : IEnumerable<IResultObject>, IDisposable
    {
        IResultObject this[string propertyName] { get; }
        IResultObject Properties { get; }
        SmsPropertyList PropertyList { get; }
        string ObjectClass { get; }
        Guid UniqueIdentifier { get; }
        string StringValue { get; set; }
        int IntegerValue { get; set; }
        long LongValue { get; set; }
        bool BooleanValue { get; set; }
        DateTime DateTimeValue { get; set; }
        string[] StringArrayValue { get; set; }
        int[] IntegerArrayValue { get; set; }
        byte[] ByteArrayValue { get; set; }
        IResultObject[] ObjectArrayValue { get; set; }
        bool IsArray { get; }
        List<IResultObject> GetArrayItems(string propertyName);
        void SetArrayItems(string propertyName, List<IResultObject> items);
        IResultObject GetSingleItem(string propertyName);
        void SetSingleItem(string propertyName, IResultObject item);
        IResultObject ExecuteMethod(string methodName, Dictionary<string, object> methodParameters);
        void Put();
        void Get();
        void Delete();
    }

    /// <summary>The properties of an object as strings; writing a key writes the object's property.</summary>
    public class SmsPropertyList : Dictionary<string, string>
    {
        private readonly IResultObject owner;

        public SmsPropertyList(IResultObject owner, IEnumerable<string> names) : base(StringComparer.OrdinalIgnoreCase)
        {
            this.owner = owner;
            foreach (string n in names) base[n] = owner[n].StringValue;
        }

        public new string this[string key]
        {
            get { return owner[key].StringValue; }
            set { base[key] = value; owner[key].StringValue = value; }
        }
    }

    public class SmsNamedValuesDictionary : Dictionary<string, object>
    {
        public SmsNamedValuesDictionary() : base(StringComparer.OrdinalIgnoreCase) { }
    }

    [Serializable]
    public class SmsException : Exception
    {
        public SmsException() { }
        public SmsException(string message) : base(message) { }
        public SmsException(string message, Exception innerException) : base(message, innerException) { }
        public virtual string Details { get { return InnerException != null ? InnerException.Message : Message; } }
    }

    [Serializable]
    public class SmsQueryException : SmsException
    {
        public SmsQueryException(string message) : base(message) { }
        public SmsQueryException(string message, Exception innerException) : base(message, innerException) { }
    }

    public abstract class QueryProcessorBase
    {
        public abstract IResultObject ExecuteQuery(string query);
    }

    public abstract class ConnectionManagerBase : IDisposable
    {
        public SmsNamedValuesDictionary NamedValueDictionary { get; protected set; }
        public SmsNamedValuesDictionary Context { get { return NamedValueDictionary; } }
        public abstract QueryProcessorBase QueryProcessor { get; }
        public abstract bool Connect(string configMgrServerPath);
        public abstract bool Connect(string configMgrServerPath, string userName, string password);
        public abstract IResultObject GetInstance(string objectPath);
        public abstract IResultObject CreateInstance(string objectClass);
        public abstract IResultObject CreateEmbeddedObjectInstance(string objectClass);
        public abstract IResultObject ExecuteMethod(string methodClass, string methodName, Dictionary<string, object> methodParameters);
        public abstract void Close();
        public virtual void Dispose() { Close(); }
    }

    /// <summary>
    /// Shared behaviour of all result objects. A value object (a property) reads and writes
    /// RawValue; object operations are overridden where they mean something.
    /// </summary>
    public abstract class ResultObjectBase : IResultObject
    {
        internal const string DmtfFormat = "yyyyMMddHHmmss.ffffff";

        protected virtual object RawValue
        {
            get { throw new InvalidOperationException("'" + ObjectClass + "' is not a property value."); }
            set { throw new InvalidOperationException("'" + ObjectClass + "' is not a property value."); }
        }

        public virtual IResultObject this[string propertyName] { get { throw NotAnInstance(); } }
        public IResultObject Properties { get { return this; } }
        public virtual SmsPropertyList PropertyList { get { throw NotAnInstance(); } }
        public virtual string ObjectClass { get { return string.Empty; } }

        /// <summary>Identifies this object in memory; every object handed out gets its own.</summary>
        public Guid UniqueIdentifier { get; } = Guid.NewGuid();

        public string StringValue
        {
            get { return ToText(RawValue); }
            set { RawValue = value; }
        }

        public int IntegerValue
        {
            get { object v = RawValue; return v == null ? 0 : v is bool ? ((bool)v ? 1 : 0) : Convert.ToInt32(v, CultureInfo.InvariantCulture); }
            set { RawValue = value; }
        }

        public long LongValue
        {
            get { object v = RawValue; return v == null ? 0 : v is bool ? ((bool)v ? 1 : 0) : Convert.ToInt64(v, CultureInfo.InvariantCulture); }
            set { RawValue = value; }
        }

        public bool BooleanValue
        {
            get { return ToBool(RawValue); }
            set { RawValue = value; }
        }

        public DateTime DateTimeValue
        {
            get { object v = RawValue; return v == null ? DateTime.MinValue : v is DateTime ? (DateTime)v : ParseDate(v.ToString()); }
            set { RawValue = value; }
        }

        public string[] StringArrayValue
        {
            get { IEnumerable e = AsList(RawValue); return e == null ? null : e.Cast<object>().Select(ToText).ToArray(); }
            set { RawValue = value; }
        }

        public int[] IntegerArrayValue
        {
            get { IEnumerable e = AsList(RawValue); return e == null ? null : e.Cast<object>().Select(o => Convert.ToInt32(o, CultureInfo.InvariantCulture)).ToArray(); }
            set { RawValue = value; }
        }

        public byte[] ByteArrayValue
        {
            get { object v = RawValue; return v as byte[] ?? (v is string ? Convert.FromBase64String((string)v) : null); }
            set { RawValue = value; }
        }

        public IResultObject[] ObjectArrayValue
        {
            get { IEnumerable e = AsList(RawValue); return e == null ? null : e.OfType<IResultObject>().ToArray(); }
            set { RawValue = value == null ? null : new List<IResultObject>(value); }
        }

        public bool IsArray { get { object v = RawValue; return v is Array || v is IList; } }

        public virtual List<IResultObject> GetArrayItems(string propertyName) { throw NotAnInstance(); }
        public virtual void SetArrayItems(string propertyName, List<IResultObject> items) { throw NotAnInstance(); }
        public virtual IResultObject GetSingleItem(string propertyName) { throw NotAnInstance(); }
        public virtual void SetSingleItem(string propertyName, IResultObject item) { throw NotAnInstance(); }
        public virtual IResultObject ExecuteMethod(string methodName, Dictionary<string, object> methodParameters) { throw NotAnInstance(); }
        public virtual void Put() { throw NotAnInstance(); }
        public virtual void Get() { throw NotAnInstance(); }
        public virtual void Delete() { throw NotAnInstance(); }

        public virtual IEnumerator<IResultObject> GetEnumerator() { return Enumerable.Empty<IResultObject>().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        public virtual void Dispose() { }

        public override string ToString() { return ObjectClass; }

        private Exception NotAnInstance() { return new InvalidOperationException("'" + ObjectClass + "' is not an object instance."); }

        internal static IEnumerable AsList(object v)
        {
            if (v == null || v is string) return v == null ? null : new[] { v };
            return v as IEnumerable;
        }

        internal static string ToText(object v)
        {
            if (v == null) return null;
            if (v is DateTime) return ((DateTime)v).ToString(DmtfFormat, CultureInfo.InvariantCulture) + "+***";
            if (v is bool) return (bool)v ? "True" : "False";
            if (v is byte[]) return Convert.ToBase64String((byte[])v);
            if (v is IResultObject) return v.ToString();
            if (!(v is string) && v is IEnumerable) return string.Join(",", ((IEnumerable)v).Cast<object>().Select(ToText));
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        internal static bool ToBool(object v)
        {
            if (v == null) return false;
            if (v is bool) return (bool)v;
            if (v is string)
            {
                string s = ((string)v).Trim();
                bool b;
                if (bool.TryParse(s, out b)) return b;
                long n;
                return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) && n != 0;
            }
            return Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0;
        }

        /// <summary>Reads a DMTF datetime (yyyyMMddHHmmss.ffffff+UUU, '*' for unknown parts) or any invariant date text.</summary>
        internal static DateTime ParseDate(string s)
        {
            s = s.Trim();
            DateTime d;
            if (s.Length >= 14 && char.IsDigit(s[0]) && s.Substring(0, 14).All(char.IsDigit)
                && DateTime.TryParseExact(s.Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
            {
                int dot = s.IndexOf('.');
                int us;
                if (dot == 14 && s.Length >= 21 && int.TryParse(s.Substring(15, 6), NumberStyles.None, CultureInfo.InvariantCulture, out us)) d = d.AddTicks(us * 10L);
                return d;
            }
            if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
            return DateTime.Parse(s, CultureInfo.CurrentCulture);
        }
    }
}
