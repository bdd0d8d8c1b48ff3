/*
 * Forwards row reading and typed column access to one SqlDataReader. Values come back exactly as
 * the reader gives them, so nulls show up as DBNull through the indexers.
 */
using System;
using System.Data.SqlClient;
using GarneRel.DAL.Interfaces;

namespace GarneRel.DAL.Wrappers
{
  public class SqlDataReaderWrapper : ISqlDataReaderWrapper
  {
    private readonly SqlDataReader _reader;

    public SqlDataReaderWrapper(SqlDataReader reader)
    {
      this._reader = reader;
    }

    public int FieldCount
    {
      get { return this._reader.FieldCount; }
    }

    public object this[string name]
    {
      get { return this._reader[name]; }
    }

    public object this[int ordinal]
    {
      get { return this._reader[ordinal]; }
    }

    public bool Read()
    {
      // Returns false once the rows run out; the getters are valid only after it has returned
      // true.
      return this._reader.Read();
    }

    public bool IsDBNull(int ordinal)
    {
      return this._reader.IsDBNull(ordinal);
    }

    public string GetName(int ordinal)
    {
      return this._reader.GetName(ordinal);
    }

    public string GetString(int ordinal)
    {
      // The typed getters do not convert nulls, and SqlDataReader throws on a null column, so
      // check IsDBNull first.
      return this._reader.GetString(ordinal);
    }

    public Guid GetGuid(int ordinal)
    {
      return this._reader.GetGuid(ordinal);
    }

    public bool GetBoolean(int ordinal)
    {
      return this._reader.GetBoolean(ordinal);
    }

    public DateTime GetDateTime(int ordinal)
    {
      return this._reader.GetDateTime(ordinal);
    }

    public int GetInt32(int ordinal)
    {
      return this._reader.GetInt32(ordinal);
    }

    public void Dispose()
    {
      // Disposing the wrapper disposes the underlying reader.
      this._reader.Dispose();
    }
  }
}
