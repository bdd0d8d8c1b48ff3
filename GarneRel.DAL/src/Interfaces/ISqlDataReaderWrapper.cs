/*
 * Exposes the forward-only row reading and typed getters that data access code needs, without
 * tying callers to SqlDataReader.
 */
using System;

namespace GarneRel.DAL.Interfaces
{
  public interface ISqlDataReaderWrapper : IDisposable
  {
    int FieldCount { get; }

    object this[string name] { get; }

    object this[int ordinal] { get; }

    bool Read();

    bool IsDBNull(int ordinal);

    string GetName(int ordinal);

    string GetString(int ordinal);

    Guid GetGuid(int ordinal);

    bool GetBoolean(int ordinal);

    DateTime GetDateTime(int ordinal);

    int GetInt32(int ordinal);
  }
}
