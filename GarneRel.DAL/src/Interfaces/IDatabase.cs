/*
 * Declares callback-based queries and stored procedure calls in which each row reaches the caller
 * through ISqlDataReaderWrapper, so callers never handle a SqlDataReader directly.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarneRel.DAL.Interfaces
{
  /// <summary>
  /// The data access operations that services take by constructor injection; Database implements it.
  /// </summary>
  public interface IDatabase
  {
    Task<bool> QueryAsync(string connectionStringKey, string sql, Action<ISqlDataReaderWrapper> action);

    Task<bool> QueryAsyncCustomDataSource(string connectionString, string sql, Action<ISqlDataReaderWrapper> action);

    Task<int> ExecuteStoredProcedureNonQueryAsync(string procedureName, Dictionary<string, object> parameters);

    /// <summary>
    /// The two overloads differ only in the parameters dictionary passed to the procedure.
    /// </summary>
    IEnumerable<T> ReadFromStoredProcedure<T>(string procedureName, Func<ISqlDataReaderWrapper, T> action);

    IEnumerable<T> ReadFromStoredProcedure<T>(string procedureName, Dictionary<string, object> parameters, Func<ISqlDataReaderWrapper, T> action);
  }
}
