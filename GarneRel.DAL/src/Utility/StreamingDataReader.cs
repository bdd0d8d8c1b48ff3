/*
 * Streams a typed collection into SqlBulkCopy without building a DataTable. The constructor
 * reflects once over the properties of T that carry DataColumnAttribute and fixes their order as
 * the field ordinals. Read advances the enumerator, and GetValue reads the property at an ordinal
 * from the current item, turning null into DBNull. PropertyNames and GetColumnName let a caller
 * pair each field with its table column. GetSchemaTable, GetBytes, GetChars and GetData throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using GarneRel.DAL.Attributes;

namespace GarneRel.DAL.Utility
{
  /// <summary>
  /// Hands a collection to SqlBulkCopy one item at a time: each property with a DataColumnAttribute
  /// is a field, named by the property.
  /// </summary>
  public class StreamingDataReader<T> : IDataReader
  {
    private readonly IEnumerator<T> _enumerator;
    private readonly PropertyInfo[] _properties;
    private readonly Dictionary<string, string> _columnNames;
    private bool _closed;

    public StreamingDataReader(IEnumerable<T> collection)
    {
      // Only Read advances the enumerator, so the collection is consumed one item at a time as the
      // reader is pulled.
      this._enumerator = collection.GetEnumerator();
      // Field ordinals follow the order GetProperties returns; properties without the attribute
      // are not fields.
      this._properties = typeof (T).GetProperties().Where<PropertyInfo>((Func<PropertyInfo, bool>) (p => p.GetCustomAttributes(typeof (DataColumnAttribute), true).Length != 0)).ToArray<PropertyInfo>();
      // Keyed by property name. For example, a property Name marked [DataColumn("DisplayName")]
      // makes GetColumnName("Name") return "DisplayName".
      this._columnNames = ((IEnumerable<PropertyInfo>) this._properties).ToDictionary<PropertyInfo, string, string>((Func<PropertyInfo, string>) (p => p.Name), (Func<PropertyInfo, string>) (p => ((DataColumnAttribute) p.GetCustomAttributes(typeof (DataColumnAttribute), true)[0]).ColumnName));
    }

    public IEnumerable<string> PropertyNames
    {
      get { return ((IEnumerable<PropertyInfo>) this._properties).Select<PropertyInfo, string>((Func<PropertyInfo, string>) (p => p.Name)); }
    }

    public string GetColumnName(string propertyName)
    {
      return this._columnNames[propertyName];
    }

    public int FieldCount
    {
      get { return this._properties.Length; }
    }

    public bool Read()
    {
      return this._enumerator.MoveNext();
    }

    public object GetValue(int i)
    {
      // Valid only after Read has returned true; a null property value comes back as DBNull so
      // that bulk copy writes NULL.
      return this._properties[i].GetValue((object) this._enumerator.Current, (object[]) null) ?? (object) DBNull.Value;
    }

    public string GetName(int i)
    {
      return this._properties[i].Name;
    }

    public int GetOrdinal(string name)
    {
      // Returns -1 for an unknown name, and the string indexer then fails inside GetValue.
      return Array.FindIndex<PropertyInfo>(this._properties, (Predicate<PropertyInfo>) (p => p.Name == name));
    }

    public Type GetFieldType(int i)
    {
      // A nullable property reports its underlying type, so int? gives int.
      return Nullable.GetUnderlyingType(this._properties[i].PropertyType) ?? this._properties[i].PropertyType;
    }

    public bool IsDBNull(int i)
    {
      // Reads the property again through GetValue instead of using a cached value.
      return this.GetValue(i) == DBNull.Value;
    }

    public int GetValues(object[] values)
    {
      // Fills only as many slots as both the array and the field list have, and returns that
      // count.
      int count = Math.Min(values.Length, this._properties.Length);
      for (int i = 0; i < count; ++i)
        values[i] = this.GetValue(i);
      return count;
    }

    public object this[int i]
    {
      get { return this.GetValue(i); }
    }

    public object this[string name]
    {
      get { return this.GetValue(this.GetOrdinal(name)); }
    }

    public int Depth
    {
      get { return 0; }
    }

    public bool IsClosed
    {
      get { return this._closed; }
    }

    public int RecordsAffected
    {
      get { return -1; }
    }

    public bool NextResult()
    {
      return false;
    }

    public void Close()
    {
      this._closed = true;
    }

    public void Dispose()
    {
      this._enumerator.Dispose();
      this.Close();
    }

    public DataTable GetSchemaTable()
    {
      throw new NotSupportedException();
    }

    public bool GetBoolean(int i) { return (bool) this.GetValue(i); }

    public byte GetByte(int i) { return (byte) this.GetValue(i); }

    public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }

    public char GetChar(int i) { return (char) this.GetValue(i); }

    public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) { throw new NotSupportedException(); }

    public IDataReader GetData(int i) { throw new NotSupportedException(); }

    public string GetDataTypeName(int i) { return this.GetFieldType(i).Name; }

    public DateTime GetDateTime(int i) { return (DateTime) this.GetValue(i); }

    public decimal GetDecimal(int i) { return (decimal) this.GetValue(i); }

    public double GetDouble(int i) { return (double) this.GetValue(i); }

    public float GetFloat(int i) { return (float) this.GetValue(i); }

    public Guid GetGuid(int i) { return (Guid) this.GetValue(i); }

    public short GetInt16(int i) { return (short) this.GetValue(i); }

    /// <summary>
    /// The typed getters unbox directly, so the property type must match exactly; a null value,
    /// returned as DBNull, makes the cast throw.
    /// </summary>
    public int GetInt32(int i) { return (int) this.GetValue(i); }

    public long GetInt64(int i) { return (long) this.GetValue(i); }

    public string GetString(int i) { return (string) this.GetValue(i); }
  }
}
