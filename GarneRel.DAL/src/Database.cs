/*
 * Provides SQL Server data access through SqlClient, using a connection string fixed at type load
 * unless a caller supplies or names another. Reads run ad hoc SQL or stored procedures and either
 * pass each row to a callback or yield mapped values lazily while the connection stays open. Bulk
 * writes read attributes on T for the table name, join columns and insert/update columns, then run
 * on one connection in order: create a session temp table shaped like the target, bulk copy the
 * collection into it, optionally remove duplicates and add a unique index on the join columns,
 * MERGE into the target, and drop the temp table. All of these steps must share one connection,
 * because a "#" temp table exists only in the session that created it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using GarneRel.DAL.Attributes;
using GarneRel.DAL.Extensions;
using GarneRel.DAL.Interfaces;
using GarneRel.DAL.Utility;
using GarneRel.DAL.Wrappers;

namespace GarneRel.DAL
{
  public class Database : IDatabase, IDisposable
  {
    /// <summary>
    /// Assigned once by the static constructor; every method that takes no connection string, or
    /// gets a null or empty one, connects with this value.
    /// </summary>
    private static readonly string ConnectionString;
    /// <summary>
    /// Error numbers that make Retry try again when any of them appears in a SqlException's error
    /// list.
    /// </summary>
    private static readonly int[] RetriableAogErrorCodes;
    /// <summary>
    /// Per-instance sequence number placed in temp table names by GetTempTableName; it only ever
    /// increases.
    /// </summary>
    private long _tempTableCounter;

    /// <summary>
    /// Runs once, before any member of Database is first used, so both static fields are set before
    /// any connection is opened.
    /// </summary>
    static Database()
    {
      Database.ConnectionString = ConnectionStringHelper.Portal_ConnectionString;
      Database.RetriableAogErrorCodes = new int[9]
      {
        956,
        976,
        983,
        988,
        1404,
        3948,
        41163,
        41164,
        41165
      };
    }

    /// <summary>
    /// Opens a new connection with the default string and returns it wrapped; the caller owns the
    /// wrapper and must dispose it. Every catch block rethrows, so open failures reach the caller
    /// unchanged.
    /// </summary>
    private async Task<ISqlConnectionWrapper> OpenConnectionAsync(
      [CallerMemberName] string context = "")
    {
      try
      {
        SqlConnection connection = new SqlConnection(Database.ConnectionString);
        try
        {
          await connection.OpenAsync();
        }
        catch (Exception ex)
        {
          throw;
        }
        try
        {
          return new SqlConnectionWrapper(connection);
        }
        catch (Exception ex)
        {
          throw;
        }
      }
      catch (SqlException ex1)
      {
        foreach (SqlError sqlError in (SqlErrorCollection) ex1.Errors)
          ;
        throw;
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Same as the overload above, but it lets the caller choose the server or database.
    /// </summary>
    private async Task<ISqlConnectionWrapper> OpenConnectionAsync(
      string connectionString,
      [CallerMemberName] string context = "")
    {
      try
      {
        // A null or empty argument falls back to the default connection string, so callers can
        // pass an optional value straight through.
        string connectionStringToUse = !string.IsNullOrEmpty(connectionString) ? connectionString : Database.ConnectionString;
        SqlConnection connection = new SqlConnection(connectionStringToUse);
        try
        {
          await connection.OpenAsync();
        }
        catch (Exception ex)
        {
          throw;
        }
        try
        {
          return new SqlConnectionWrapper(connection);
        }
        catch (Exception ex)
        {
          throw;
        }
      }
      catch (SqlException ex1)
      {
        foreach (SqlError sqlError in (SqlErrorCollection) ex1.Errors)
          ;
        throw;
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Synchronous twin of OpenConnectionAsync; the returned wrapper is owned and disposed by the
    /// caller.
    /// </summary>
    private ISqlConnectionWrapper OpenConnection([CallerMemberName] string context = "")
    {
      try
      {
        SqlConnection connection = new SqlConnection(Database.ConnectionString);
        try
        {
          connection.Open();
        }
        catch (Exception ex)
        {
          throw;
        }
        try
        {
          return new SqlConnectionWrapper(connection);
        }
        catch (Exception ex)
        {
          throw;
        }
      }
      catch (SqlException ex1)
      {
        foreach (SqlError sqlError in (SqlErrorCollection) ex1.Errors)
          ;
        throw;
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Runs action on a connection that lives only for this call and reports the result as a bool
    /// rather than an exception. Returns true only when both the open and the action succeed.
    /// </summary>
    private bool OpenConnection(Action<ISqlConnectionWrapper> action, string context)
    {
      try
      {
        // The action's exception is held here so the connection can be closed inside the using
        // block before the exception is thrown again.
        Exception exception = null;
        using (SqlConnection connection = new SqlConnection(Database.ConnectionString))
        {
          try
          {
            connection.Open();
          }
          catch (Exception ex)
          {
            throw;
          }

          try
          {
            action(new SqlConnectionWrapper(connection));
          }
          catch (Exception ex)
          {
            exception = ex;
          }

          if (connection.State == ConnectionState.Open)
            connection.Close();
        }

        // Rethrowing here hands the action's failure to the outer catch blocks below, which turn
        // it into a false result.
        if (exception != null)
          throw exception;
      }
      catch (SqlException ex)
      {
        foreach (SqlError sqlError in (SqlErrorCollection) ex.Errors)
          ;
        return false;
      }
      catch (Exception ex)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Calls action up to retries times and returns true on its first success. Only a SqlException
    /// that carries a listed error number leads to another attempt, after a blocking sleep of
    /// intervalInSeconds. Any other failure ends the loop and returns false. A retries value of 0
    /// or less returns false without calling action. Example: retries 3 with a retriable error
    /// every time gives three calls and three sleeps, the last one after the final failure, then
    /// false.
    /// </summary>
    public async Task<bool> Retry(int retries, int intervalInSeconds, Func<Task> action)
    {
      for (int index = 0; index < retries; ++index)
      {
        bool shouldRetry = false;
        try
        {
          await action();
          return true;
        }
        catch (SqlException ex)
        {
          // Either check is enough on its own; the error list is tested against the static list
          // and then against three more numbers.
          if (this.HasErrorCodes(ex.Errors, Database.RetriableAogErrorCodes))
            shouldRetry = true;

          if (this.HasErrorCodes(ex.Errors, 10053, 10054, 10060))
            shouldRetry = true;
        }
        catch (Exception ex)
        {
        }
        catch
        {
        }

        // shouldRetry stays false for a non-SqlException or an unlisted error number, so those
        // cases end the loop at once.
        if (shouldRetry)
          System.Threading.Thread.Sleep(TimeSpan.FromSeconds((double) intervalInSeconds));
        else
          break;
      }

      return false;
    }

    /// <summary>
    /// Runs sql on a new default connection with no command time limit and calls action once per
    /// row while the reader is open. Returns true whenever no exception is thrown; zero rows still
    /// gives true.
    /// </summary>
    public async Task<bool> ReadAsync(
      string sql,
      Action<ISqlDataReaderWrapper> action,
      string context = "SQL Statement")
    {
      using (ISqlConnectionWrapper connection = await this.OpenConnectionAsync())
      {
        ISqlCommandWrapper command = connection.CreateCommand();
        command.CommandText = sql;
        command.CommandTimeout = 0;
        ISqlDataReaderWrapper reader = command.ExecuteReader();
        while (reader.Read())
          action(reader);
      }

      return true;
    }

    /// <summary>
    /// Like the overload above, but runs on connectionString, or on the default connection when
    /// that string is null or empty.
    /// </summary>
    public async Task<bool> ReadAsync(
      string connectionString,
      string sql,
      Action<ISqlDataReaderWrapper> action,
      string context = "SQL Statement")
    {
      using (ISqlConnectionWrapper connection = await this.OpenConnectionAsync(connectionString, context))
      {
        ISqlCommandWrapper command = connection.CreateCommand();
        command.CommandText = sql;
        command.CommandTimeout = 0;
        ISqlDataReaderWrapper reader = command.ExecuteReader();
        while (reader.Read())
          action(reader);
      }

      return true;
    }

    public async Task<bool> QueryAsync(
      string connectionStringKey,
      string sql,
      Action<ISqlDataReaderWrapper> action)
    {
      // A non-empty key is looked up by name in the application's configured connection strings; a
      // null or empty key selects the default string.
      string connectionString = !string.IsNullOrEmpty(connectionStringKey) ? ConfigurationManager.ConnectionStrings[connectionStringKey].ToString() : Database.ConnectionString;
      using (ISqlConnectionWrapper connection = await this.OpenConnectionAsync(connectionString, "SQL Statement"))
      {
        ISqlCommandWrapper command = connection.CreateCommand();
        command.CommandText = sql;
        command.CommandTimeout = 0;
        ISqlDataReaderWrapper reader = command.ExecuteReader();
        while (reader.Read())
          action(reader);
      }
      return true;
    }

    /// <summary>
    /// The connection string is used as given. An empty value still falls back to the default
    /// inside OpenConnectionAsync.
    /// </summary>
    public async Task<bool> QueryAsyncCustomDataSource(
      string connectionString,
      string sql,
      Action<ISqlDataReaderWrapper> action)
    {
      using (ISqlConnectionWrapper connection = await this.OpenConnectionAsync(connectionString, "SQL Statement"))
      {
        ISqlCommandWrapper command = connection.CreateCommand();
        command.CommandText = sql;
        command.CommandTimeout = 0;
        ISqlDataReaderWrapper reader = command.ExecuteReader();
        while (reader.Read())
          action(reader);
      }

      return true;
    }

    /// <summary>
    /// Empties the type's table and reloads it from collection, keeping duplicate rows; see the
    /// private ClearAndLoadAsync for the sequence.
    /// </summary>
    public async Task<bool> ClearAndLoadAsync<T>(IEnumerable<T> collection, int batchSize = 5000)
    {
      return await this.ClearAndLoadAsync<T>(collection, batchSize, false);
    }

    /// <summary>
    /// Same reload, but rows that repeat the type's join columns are then reduced to one each.
    /// </summary>
    public async Task<bool> ClearAndLoadAndRemoveDuplicatesAsync<T>(
      IEnumerable<T> collection,
      int batchSize = 5000)
    {
      return await this.ClearAndLoadAsync<T>(collection, batchSize, true);
    }

    /// <summary>
    /// Stages every mapped column, and passes an empty insert set so the merge never inserts;
    /// rows without a match in the target are ignored. The join columns must be among the mapped
    /// columns, because they have to exist in the staging table for the ON clause.
    /// </summary>
    public async Task<bool> UpdateAsync<T>(IEnumerable<T> collection, int batchSize = 5000)
    {
      HashSet<string> joinColumns = this.GetJoinColumns<T>();
      HashSet<string> updateColumns = this.GetUpdateColumns<T>();
      string tableName = this.GetTableName<T>();
      string tempTableName = this.GetTempTableName(tableName);
      using (ISqlConnectionWrapper connection = this.OpenConnection())
      {
        // Passing the mapped column names limits the temp table to those columns, so the
        // copy-defaults procedure is skipped for it.
        await this.CreateTempTableAsync(connection, tempTableName, tableName, this.GetColumnNames<T>());
        await this.BulkCopyAsync<T>(connection, tempTableName, batchSize, collection);
        // Duplicates are removed first because a unique index cannot be built over repeated join
        // keys. Without join columns, neither step runs.
        if (joinColumns.Any<string>())
        {
          await this.DeleteDuplicatesAsync(connection, tempTableName, joinColumns);
          await this.CreateUniqueIndexOnTempTableAsync(connection, tempTableName, joinColumns);
        }

        await this.MergeTempTableAsync(connection, tempTableName, tableName, joinColumns, new HashSet<string>(), updateColumns, false, null);
        await this.DropTempTableAsync(connection, tempTableName);
      }

      return true;
    }

    /// <summary>
    /// Inserts rows whose join key is missing from the target and updates the update-flagged
    /// columns of rows that match. The temp table copies every column of the target and then its
    /// defaults, so it can accept rows that do not set every column. Rows sharing a join key are
    /// cut to one, and which copy survives is not defined.
    /// </summary>
    public async Task<bool> UpsertAsync<T>(
      IEnumerable<T> collection,
      int batchSize = 5000)
    {
      HashSet<string> joinColumns = this.GetJoinColumns<T>();
      HashSet<string> insertColumns = this.GetInsertColumns<T>();
      HashSet<string> updateColumns = this.GetUpdateColumns<T>();
      string tableName = this.GetTableName<T>();
      string tempTableName = this.GetTempTableName(tableName);
      using (ISqlConnectionWrapper connection = this.OpenConnection())
      {
        this.CreateTempTable(connection, tempTableName, tableName);
        await this.BulkCopyAsync<T>(connection, tempTableName, batchSize, collection);
        if (joinColumns.Any<string>())
        {
          await this.DeleteDuplicatesAsync(connection, tempTableName, joinColumns);
          await this.CreateUniqueIndexOnTempTableAsync(connection, tempTableName, joinColumns);
        }

        await this.MergeTempTableAsync(connection, tempTableName, tableName, joinColumns, insertColumns, updateColumns, false, null);
        await this.DropTempTableAsync(connection, tempTableName);
      }

      return true;
    }

    /// <summary>
    /// Synchronous upsert that runs inside the bool-returning OpenConnection, so any failure comes
    /// back as false instead of an exception. No duplicate removal runs here, so duplicate join
    /// keys in collection make the unique index step fail and the method returns false.
    /// </summary>
    public bool Upsert<T>(IEnumerable<T> collection, int batchSize = 5000)
    {
      return this.OpenConnection((Action<ISqlConnectionWrapper>)(connection =>
              {
                HashSet<string> joinColumns = this.GetJoinColumns<T>();
                HashSet<string> insertColumns = this.GetInsertColumns<T>();
                HashSet<string> updateColumns = this.GetUpdateColumns<T>();
                string tableName = this.GetTableName<T>();
                string tempTableName = this.GetTempTableName(tableName);
                this.CreateTempTable(connection, tempTableName, tableName);
                this.BulkCopy<T>(connection, tempTableName, batchSize, collection);
                if (joinColumns.Any<string>())
                  this.CreateUniqueIndexOnTempTable(connection, tempTableName, joinColumns);
                this.MergeTempTable(connection, tempTableName, tableName, joinColumns, insertColumns, updateColumns, false, null);
                this.DropTempTable(connection, tempTableName);
              }), "SqlBulkCopy");
    }

    /// <summary>
    /// Upsert that also deletes target rows missing from the collection. When deleteCondition is
    /// not empty, it is inserted verbatim into the MERGE's NOT MATCHED BY SOURCE clause, so only
    /// target rows meeting it are deleted. As in Upsert, duplicate join keys are not removed before
    /// the unique index is built.
    /// </summary>
    public async Task<bool> MergeAsync<T>(
      IEnumerable<T> collection,
      string deleteCondition,
      int batchSize = 5000)
    {
      using (ISqlConnectionWrapper connection = await this.OpenConnectionAsync())
      {
        HashSet<string> joinColumns = this.GetJoinColumns<T>();
        HashSet<string> insertColumns = this.GetInsertColumns<T>();
        HashSet<string> updateColumns = this.GetUpdateColumns<T>();
        string tableName = this.GetTableName<T>();
        string tempTableName = this.GetTempTableName(tableName);
        await this.CreateTempTableAsync(connection, tempTableName, tableName);
        await this.BulkCopyAsync<T>(connection, tempTableName, batchSize, collection);
        if (joinColumns.Any<string>())
          await this.CreateUniqueIndexOnTempTableAsync(connection, tempTableName, joinColumns);
        await this.MergeTempTableAsync(connection, tempTableName, tableName, joinColumns, insertColumns, updateColumns, true, deleteCondition);
        await this.DropTempTableAsync(connection, tempTableName);
      }
      return true;
    }

    /// <summary>
    /// The second using disposes the connection opened by OpenStoredProcedureCommandAsync, which
    /// the command wrapper exposes, once the scalar has been read.
    /// </summary>
    public async Task<object> ExecuteStoredProcedureScalarAsync(string procedureName)
    {
      using (SqlCommandWrapper command = await this.OpenStoredProcedureCommandAsync(procedureName))
      using (command.Connection)
      {
        return await command.ExecuteScalarAsync();
      }
    }

    /// <summary>
    /// Sends each dictionary entry as a named parameter and returns the first column of the first
    /// row, as ExecuteScalar does.
    /// </summary>
    public async Task<object> ExecuteStoredProcedureScalarAsync(
      string procedureName,
      Dictionary<string, object> parameters)
    {
      // An empty dictionary goes to the parameterless overload; a null dictionary throws here when
      // Count is read.
      if (parameters.Count == 0)
        return await this.ExecuteStoredProcedureScalarAsync(procedureName);
      using (SqlCommandWrapper command = await this.OpenStoredProcedureCommandAsync(procedureName))
      using (command.Connection)
      {
        foreach (KeyValuePair<string, object> parameter in parameters)
        {
          // A zero-length byte array is sent as an Image-typed parameter holding DBNull. Any other
          // value goes through GetSQLParameterValue, and a null result from it becomes DBNull.
          if (parameter.Value != null && parameter.Value.GetType() == typeof (byte[]) && ((byte[]) parameter.Value).Length == 0)
            command.Parameters.Add(parameter.Key, SqlDbType.Image).Value = DBNull.Value;
          else
            command.Parameters.Add(new SqlParameter(parameter.Key, parameter.Value.GetSQLParameterValue() ?? DBNull.Value));
        }
        return await command.ExecuteScalarAsync();
      }
    }

    /// <summary>
    /// Returns the affected row count as reported by ExecuteNonQuery.
    /// </summary>
    public async Task<int> ExecuteStoredProcedureNonQueryAsync(string procedureName)
    {
      using (SqlCommandWrapper command = await this.OpenStoredProcedureCommandAsync(procedureName))
      using (command.Connection)
      {
        return await command.ExecuteNonQueryAsync();
      }
    }

    /// <summary>
    /// Same value handling as the scalar overload above: empty byte arrays become typed DBNull, and
    /// null converted values become DBNull.
    /// </summary>
    public async Task<int> ExecuteStoredProcedureNonQueryAsync(
      string procedureName,
      Dictionary<string, object> parameters)
    {
      if (parameters.Count == 0)
        return await this.ExecuteStoredProcedureNonQueryAsync(procedureName);
      using (SqlCommandWrapper command = await this.OpenStoredProcedureCommandAsync(procedureName))
      using (command.Connection)
      {
        foreach (KeyValuePair<string, object> parameter in parameters)
        {
          if (parameter.Value != null && parameter.Value.GetType() == typeof (byte[]) && ((byte[]) parameter.Value).Length == 0)
            command.Parameters.Add(parameter.Key, SqlDbType.Image).Value = DBNull.Value;
          else
            command.Parameters.Add(new SqlParameter(parameter.Key, parameter.Value.GetSQLParameterValue() ?? DBNull.Value));
        }
        return await command.ExecuteNonQueryAsync();
      }
    }

    /// <summary>
    /// The caller's SqlParameter objects are added as they are, with no value conversion or DBNull
    /// replacement.
    /// </summary>
    public async Task<int> ExecuteStoredProcedureNonQueryAsync(
      string procedureName,
      List<SqlParameter> parameters)
    {
      if (parameters.Count == 0)
        return await this.ExecuteStoredProcedureNonQueryAsync(procedureName);
      using (SqlCommandWrapper command = await this.OpenStoredProcedureCommandAsync(procedureName))
      using (command.Connection)
      {
        command.Parameters.AddRange((Array) parameters.ToArray<SqlParameter>());
        return await command.ExecuteNonQueryAsync();
      }
    }

    /// <summary>
    /// Private synchronous overload used when the parameter dictionary is empty.
    /// </summary>
    private int ExecuteStoredProcedureNonQuery(string procedureName)
    {
      using (SqlCommandWrapper wrapper = this.OpenStoredProcedureCommand(procedureName))
      using (wrapper.Connection)
      {
        return wrapper.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Synchronous version of the dictionary overload, with the same rules for empty byte arrays
    /// and null values.
    /// </summary>
    public int ExecuteStoredProcedureNonQuery(
      string procedureName,
      Dictionary<string, object> parameters)
    {
      if (parameters.Count == 0)
        return this.ExecuteStoredProcedureNonQuery(procedureName);
      using (SqlCommandWrapper wrapper = this.OpenStoredProcedureCommand(procedureName))
      using (wrapper.Connection)
      {
        foreach (KeyValuePair<string, object> parameter in parameters)
        {
          if (parameter.Value != null && parameter.Value.GetType() == typeof (byte[]) && ((byte[]) parameter.Value).Length == 0)
            wrapper.Parameters.Add(parameter.Key, SqlDbType.Image).Value = DBNull.Value;
          else
            wrapper.Parameters.Add(new SqlParameter(parameter.Key, parameter.Value.GetSQLParameterValue() ?? DBNull.Value));
        }
        return wrapper.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Lazy read: because the method is an iterator, no connection is opened until the caller
    /// starts to enumerate.
    /// </summary>
    public IEnumerable<T> ReadFromStoredProcedure<T>(
      string procedureName,
      Func<ISqlDataReaderWrapper, T> action)
    {
      return this.ReadFromStoredProcedure<T>(procedureName, (Dictionary<string, object>) null, action);
    }

    /// <summary>
    /// Opens the connection on first MoveNext and yields action(reader) for each row, while the
    /// connection and reader stay open until the loop ends or the enumerator is disposed. Stopping
    /// early still runs the using blocks. Parameter values are converted without the DBNull
    /// fallback used by the non-query overloads.
    /// </summary>
    public IEnumerable<T> ReadFromStoredProcedure<T>(
      string procedureName,
      Dictionary<string, object> parameters,
      Func<ISqlDataReaderWrapper, T> action)
    {
      using (SqlConnectionWrapper connection = new SqlConnectionWrapper(new SqlConnection(Database.ConnectionString)))
      {
        try
        {
          connection.Open();
        }
        catch (Exception ex)
        {
          throw;
        }

        using (SqlCommandWrapper command = new SqlCommandWrapper(new SqlCommand(procedureName, connection.SqlConnection)
        {
          CommandType = CommandType.StoredProcedure,
          CommandTimeout = 0
        }))
        {
          if (parameters != null)
          {
            SqlParameter[] sqlParameters = parameters.Select<KeyValuePair<string, object>, SqlParameter>((Func<KeyValuePair<string, object>, SqlParameter>) (p => new SqlParameter(p.Key, p.Value.GetSQLParameterValue()))).ToArray<SqlParameter>();
            command.Parameters.AddRange((Array) sqlParameters);
          }
          using (ISqlDataReaderWrapper reader = command.ExecuteReader())
          {
            while (reader.Read())
              yield return action(reader);
          }
        }
        // Reached only when enumeration runs to the end; the surrounding using still disposes the
        // connection when a caller stops early.
        if (connection.State == ConnectionState.Open)
          connection.Close();
      }
    }

    /// <summary>
    /// Same lazy read, but the connection string comes from the application's configuration under
    /// connectionStringKey, and the key must be present there.
    /// </summary>
    public IEnumerable<T> ReadFromStoredProcedure<T>(string procedureName, string connectionStringKey, Dictionary<string, object> parameters, Func<ISqlDataReaderWrapper, T> action)
    {
      using (SqlConnectionWrapper connection = new SqlConnectionWrapper(new SqlConnection(ConfigurationManager.ConnectionStrings[connectionStringKey].ToString())))
      {
        try
        {
          connection.Open();
        }
        catch (Exception ex)
        {
          throw;
        }

        using (SqlCommandWrapper command = new SqlCommandWrapper(new SqlCommand(procedureName, connection.SqlConnection)
        {
          CommandType = CommandType.StoredProcedure,
          CommandTimeout = 0
        }))
        {
          if (parameters != null)
          {
            SqlParameter[] sqlParameters = parameters.Select((Func<KeyValuePair<string, object>, SqlParameter>) (p => new SqlParameter(p.Key, p.Value.GetSQLParameterValue()))).ToArray<SqlParameter>();
            command.Parameters.AddRange((Array) sqlParameters);
          }
          using (ISqlDataReaderWrapper reader = command.ExecuteReader())
          {
            while (reader.Read())
              yield return action(reader);
          }
        }
        if (connection.State == ConnectionState.Open)
          connection.Close();
      }
    }

    /// <summary>
    /// Overload where action maps the whole reader to a sequence instead of mapping one row at a
    /// time.
    /// </summary>
    public IEnumerable<T> ReadFromStoredProcedure<T>(
      string procedureName,
      Func<ISqlDataReaderWrapper, IEnumerable<T>> action)
    {
      return this.ReadFromStoredProcedure<T>(procedureName, (Dictionary<string, object>) null, action);
    }

    /// <summary>
    /// action gets the reader before any Read call, so it must advance the reader itself. Its items
    /// are passed on one at a time while the reader is still open, so action's sequence may itself
    /// be lazy.
    /// </summary>
    public IEnumerable<T> ReadFromStoredProcedure<T>(
      string procedureName,
      Dictionary<string, object> parameters,
      Func<ISqlDataReaderWrapper, IEnumerable<T>> action)
    {
      using (SqlConnectionWrapper sqlConnectionWrapper = new SqlConnectionWrapper(new SqlConnection(Database.ConnectionString)))
      {
        try
        {
          sqlConnectionWrapper.Open();
        }
        catch (Exception ex)
        {
          throw;
        }
        using (SqlCommandWrapper sqlCommandWrapper = new SqlCommandWrapper(new SqlCommand(procedureName, sqlConnectionWrapper.SqlConnection)
        {
          CommandType = CommandType.StoredProcedure,
          CommandTimeout = 0
        }))
        {
          if (parameters != null)
          {
            SqlParameter[] sqlParameterArray = parameters.Select<KeyValuePair<string, object>, SqlParameter>((Func<KeyValuePair<string, object>, SqlParameter>) (p => new SqlParameter(p.Key, p.Value.GetSQLParameterValue()))).ToArray<SqlParameter>();
            sqlCommandWrapper.Parameters.AddRange((Array) sqlParameterArray);
          }
          using (ISqlDataReaderWrapper reader = sqlCommandWrapper.ExecuteReader())
          {
            foreach (T item in action(reader))
              yield return item;
          }
        }
        if (sqlConnectionWrapper.State == ConnectionState.Open)
          sqlConnectionWrapper.Close();
      }
    }

    /// <summary>
    /// Runs a caller-built SqlCommand lazily on the default connection.
    /// </summary>
    public IEnumerable<T> ReadFromParameterizedSql<T>(
      SqlCommand sqlCommand,
      Func<ISqlDataReaderWrapper, T> action)
    {
      return this.ReadFromParameterizedSql<T>(sqlCommand, (Dictionary<string, object>) null, action);
    }

    /// <summary>
    /// Changes the caller's SqlCommand: any parameters are appended to it, its Connection is
    /// replaced, and its timeout is set to unlimited. A command reused across calls therefore
    /// collects the parameters of every call. An empty or null dictionary adds nothing.
    /// </summary>
    public IEnumerable<T> ReadFromParameterizedSql<T>(
      SqlCommand sqlCommand,
      Dictionary<string, object> parameters,
      Func<ISqlDataReaderWrapper, T> action)
    {
      using (SqlConnectionWrapper connection = new SqlConnectionWrapper(new SqlConnection(Database.ConnectionString)))
      {
        if (parameters != null && parameters.Any<KeyValuePair<string, object>>())
        {
          SqlParameter[] sqlParameters = parameters.Select<KeyValuePair<string, object>, SqlParameter>((Func<KeyValuePair<string, object>, SqlParameter>) (p => new SqlParameter(p.Key, p.Value.GetSQLParameterValue()))).ToArray<SqlParameter>();
          sqlCommand.Parameters.AddRange((Array) sqlParameters);
        }

        try
        {
          connection.Open();
        }
        catch (Exception ex)
        {
          throw;
        }

        sqlCommand.Connection = connection.SqlConnection;
        SqlCommandWrapper command = new SqlCommandWrapper(sqlCommand)
        {
          CommandTimeout = 0
        };
        ISqlDataReaderWrapper reader = command.ExecuteReader();
        while (reader.Read())
          yield return action(reader);
        if (connection.State == ConnectionState.Open)
          connection.Close();
      }
    }

    /// <summary>
    /// Runs a parameterless procedure and calls action for each row. It returns true unless an
    /// exception is thrown.
    /// </summary>
    public async Task<bool> ExecuteStoredProcedureAsync(
      string procedureName,
      Action<ISqlDataReaderWrapper> action)
    {
      using (SqlCommandWrapper command = await this.OpenStoredProcedureCommandAsync(procedureName))
      using (command.Connection)
      {
        ISqlDataReaderWrapper reader = command.ExecuteReader();
        while (reader.Read())
          action(reader);
      }
      return true;
    }

    /// <summary>
    /// Parameter values go through GetSQLParameterValue with no DBNull fallback; an empty
    /// dictionary delegates to the overload above.
    /// </summary>
    public async Task<bool> ExecuteStoredProcedureAsync(
      string procedureName,
      Dictionary<string, object> parameters,
      Action<ISqlDataReaderWrapper> action)
    {
      if (parameters.Count == 0)
        return await this.ExecuteStoredProcedureAsync(procedureName, action);
      using (SqlCommandWrapper command = await this.OpenStoredProcedureCommandAsync(procedureName))
      using (command.Connection)
      {
        SqlParameter[] sqlParameters = parameters.Select<KeyValuePair<string, object>, SqlParameter>((Func<KeyValuePair<string, object>, SqlParameter>) (p => new SqlParameter(p.Key, p.Value.GetSQLParameterValue()))).ToArray<SqlParameter>();
        command.Parameters.AddRange((Array) sqlParameters);
        using (ISqlDataReaderWrapper reader = command.ExecuteReader())
        {
          while (reader.Read())
            action(reader);
        }
      }
      return true;
    }

    /// <summary>
    /// Synchronous twin of ExecuteStoredProcedureAsync; the connection is disposed through
    /// command.Connection.
    /// </summary>
    public bool ExecuteStoredProcedure(string procedureName, Action<ISqlDataReaderWrapper> action)
    {
      using (SqlCommandWrapper command = this.OpenStoredProcedureCommand(procedureName))
      using (command.Connection)
      {
        ISqlDataReaderWrapper reader = command.ExecuteReader();
        while (reader.Read())
          action(reader);
      }

      return true;
    }

    /// <summary>
    /// Synchronous parameterised version, with the same conversion rules as its async counterpart.
    /// </summary>
    public bool ExecuteStoredProcedure(
      string procedureName,
      Dictionary<string, object> parameters,
      Action<ISqlDataReaderWrapper> action)
    {
      if (parameters.Count == 0)
        return this.ExecuteStoredProcedure(procedureName, action);
      using (SqlCommandWrapper command = this.OpenStoredProcedureCommand(procedureName))
      using (command.Connection)
      {
        SqlParameter[] sqlParameters = parameters.Select<KeyValuePair<string, object>, SqlParameter>((Func<KeyValuePair<string, object>, SqlParameter>) (p => new SqlParameter(p.Key, p.Value.GetSQLParameterValue()))).ToArray<SqlParameter>();
        command.Parameters.AddRange((Array) sqlParameters);
        using (ISqlDataReaderWrapper reader = command.ExecuteReader())
        {
          while (reader.Read())
            action(reader);
        }
      }

      return true;
    }

    /// <summary>
    /// Builds a one-column DataTable typed T and adds one row per element of values; a null values
    /// argument yields the column with no rows.
    /// </summary>
    public DataTable CreateDataTable<T>(string columnName, IEnumerable values)
    {
      DataTable dt = new DataTable();
      dt.Columns.Add(columnName, typeof (T));
      // The local function is declared below the return but may be called here; it captures dt.
      fillData(values ?? (IEnumerable) new T[0]);
      return dt;

      void fillData(IEnumerable collection)
      {
        foreach (object value in collection)
          dt.Rows.Add(value);
      }
    }

    /// <summary>
    /// Builds a DataTable whose columns are built in the order of columns, adding each object array
    /// as one row. Each array must match the columns in count and order, and its values must suit
    /// the column types.
    /// </summary>
    public DataTable CreateDataTable(
      IEnumerable<Tuple<string, Type>> columns,
      IEnumerable<object[]> values)
    {
      DataTable dataTable = new DataTable();
      // DataColumn does not accept Nullable<T>, so the underlying type is used instead; for
      // example ("Id", typeof(int?)) becomes an Int32 column, which still accepts DBNull.
      DataColumn[] dataColumns = columns.Select<Tuple<string, Type>, DataColumn>((Func<Tuple<string, Type>, DataColumn>) (column => new DataColumn(column.Item1, Nullable.GetUnderlyingType(column.Item2) ?? column.Item2))).ToArray<DataColumn>();
      dataTable.Columns.AddRange(dataColumns);
      foreach (object[] rowValues in values)
        dataTable.Rows.Add(rowValues);
      return dataTable;
    }

    /// <summary>
    /// Opens a connection and returns a stored-procedure command on it with no time limit. The
    /// connection is reachable only through the command, so callers must dispose command.Connection
    /// as well as the command.
    /// </summary>
    private async Task<SqlCommandWrapper> OpenStoredProcedureCommandAsync(string procedureName)
    {
      ISqlConnectionWrapper connection = await this.OpenConnectionAsync();
      return new SqlCommandWrapper(new SqlCommand(procedureName, connection.SqlConnection)
      {
        CommandType = CommandType.StoredProcedure,
        CommandTimeout = 0
      });
    }

    /// <summary>
    /// Synchronous twin; callers dispose the command and its Connection together.
    /// </summary>
    private SqlCommandWrapper OpenStoredProcedureCommand(string procedureName)
    {
      ISqlConnectionWrapper connection = this.OpenConnection();
      return new SqlCommandWrapper(new SqlCommand(procedureName, connection.SqlConnection)
      {
        CommandType = CommandType.StoredProcedure,
        CommandTimeout = 0
      });
    }

    /// <summary>
    /// Removes every row from tableName with TRUNCATE; the name goes into the SQL text unquoted.
    /// </summary>
    private async Task ClearDestinationTableAsync(
      ISqlConnectionWrapper connection,
      string tableName)
    {
      using (ISqlCommandWrapper command = connection.CreateCommand())
      {
        command.CommandText = string.Format("TRUNCATE TABLE {0}", tableName);
        command.CommandTimeout = 0;
        await command.ExecuteNonQueryAsync();
      }
    }

    private async Task ToggleIndicesConstraintsAsync(
      ISqlConnectionWrapper connection,
      string procedureName,
      bool drop)
    {
      using (SqlCommand command = new SqlCommand(procedureName, connection.SqlConnection))
      {
        command.CommandType = CommandType.StoredProcedure;
        command.Parameters.AddWithValue("@Drop", drop);
        command.CommandTimeout = 0;
        await command.ExecuteNonQueryAsync();
      }
    }

    /// <summary>
    /// Streams collection into tableName through StreamingDataReader, so the rows are not first
    /// gathered into a DataTable. Each property the reader exposes is mapped to the column name the
    /// reader returns for it. batchSize sets how many rows go to the server per batch, and a
    /// timeout of 0 removes the time limit.
    /// </summary>
    private async Task BulkCopyAsync<T>(
      ISqlConnectionWrapper connection,
      string tableName,
      int batchSize,
      IEnumerable<T> collection)
    {
      using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(connection.SqlConnection))
      {
        sqlBulkCopy.EnableStreaming = true;
        sqlBulkCopy.BatchSize = batchSize;
        sqlBulkCopy.NotifyAfter = batchSize;
        sqlBulkCopy.BulkCopyTimeout = 0;
        // The reader wraps the collection, so its PropertyNames and column names must exist in the
        // destination table, or WriteToServer fails on the mapping.
        StreamingDataReader<T> reader = new StreamingDataReader<T>(collection);
        sqlBulkCopy.DestinationTableName = tableName;
        foreach (string propertyName in reader.PropertyNames)
        {
          string columnName = reader.GetColumnName(propertyName);
          sqlBulkCopy.ColumnMappings.Add(propertyName, columnName);
        }
        await sqlBulkCopy.WriteToServerAsync(reader);
        sqlBulkCopy.Close();
      }
    }

    /// <summary>
    /// Synchronous twin of BulkCopyAsync, with the same streaming and column mapping.
    /// </summary>
    private void BulkCopy<T>(
      ISqlConnectionWrapper connection,
      string tableName,
      int batchSize,
      IEnumerable<T> collection)
    {
      using (SqlBulkCopy sqlBulkCopy = new SqlBulkCopy(connection.SqlConnection))
      {
        sqlBulkCopy.EnableStreaming = true;
        sqlBulkCopy.BatchSize = batchSize;
        sqlBulkCopy.NotifyAfter = batchSize;
        sqlBulkCopy.BulkCopyTimeout = 0;
        StreamingDataReader<T> reader = new StreamingDataReader<T>(collection);
        sqlBulkCopy.DestinationTableName = tableName;
        foreach (string propertyName in reader.PropertyNames)
        {
          string columnName = reader.GetColumnName(propertyName);
          sqlBulkCopy.ColumnMappings.Add(propertyName, columnName);
        }
        sqlBulkCopy.WriteToServer(reader);
        sqlBulkCopy.Close();
      }
    }

    private async Task<bool> ClearAndLoadAsync<T>(
      IEnumerable<T> collection,
      int batchSize,
      bool removeDuplicates)
    {
      using (ISqlConnectionWrapper connection = await this.OpenConnectionAsync())
      {
        string procedureName = this.GetProcedureName<T>();
        string tableName = this.GetTableName<T>();
        await this.ClearDestinationTableAsync(connection, tableName);
        await this.ToggleIndicesConstraintsAsync(connection, procedureName, true);
        await this.BulkCopyAsync<T>(connection, tableName, batchSize, collection);
        if (removeDuplicates)
        {
          // Duplicates are removed from the target table itself, grouped by the type's join
          // columns.
          HashSet<string> joinColumns = this.GetJoinColumns<T>();
          await this.DeleteDuplicatesAsync(connection, tableName, joinColumns);
        }
        await this.ToggleIndicesConstraintsAsync(connection, procedureName, false);
      }
      return true;
    }

    /// <summary>
    /// Numbers the rows in each group of equal join-column values and deletes every row after the
    /// first. Ordering by a constant makes no row preferred, so the surviving copy is arbitrary.
    /// Example: three rows with Id 7 get RN 1, 2 and 3, and two are deleted.
    /// </summary>
    private async Task DeleteDuplicatesAsync(
      ISqlConnectionWrapper connection,
      string tableName,
      IEnumerable<string> joinColumns)
    {
      using (ISqlCommandWrapper command = connection.CreateCommand())
      {
        string partitionColumns = string.Join(", ", joinColumns);
        command.CommandText = string.Format("\r\n                        WITH cte \r\n                            AS (SELECT ROW_NUMBER() OVER (PARTITION BY {0} \r\n                                                              ORDER BY ( SELECT 0)) RN \r\n                                FROM {1})\r\n                        DELETE FROM cte \r\n                        WHERE RN > 1", partitionColumns, tableName);
        command.CommandTimeout = 0;
        await command.ExecuteNonQueryAsync();
      }
    }

    /// <summary>
    /// Creates the temp table with every column of the target, then copies defaults.
    /// </summary>
    private void CreateTempTable(
      ISqlConnectionWrapper connection,
      string tempTableName,
      string tableName)
    {
      this.CreateTempTable(connection, tempTableName, tableName, new HashSet<string>());
    }

    /// <summary>
    /// Creates an empty copy of tableName's column definitions, using SELECT TOP 0 ... INTO so no
    /// rows are moved. When columnNames is empty, every column is copied and then
    /// spSchema_CopyDefaults is called with the source and target names; a column-restricted copy
    /// skips that call.
    /// </summary>
    private void CreateTempTable(
      ISqlConnectionWrapper connection,
      string tempTableName,
      string tableName,
      HashSet<string> columnNames)
    {
      bool restrictColumns = columnNames.Any<string>();
      using (ISqlCommandWrapper command = connection.CreateCommand())
      {
        string columns = restrictColumns ? string.Join(", ", columnNames) : "*";
        command.CommandText = string.Format("SELECT TOP 0 {0} INTO {1} FROM {2}", columns, tempTableName, tableName);
        command.CommandTimeout = 0;
        command.ExecuteNonQuery();
      }
      if (restrictColumns) return;
      using (SqlCommand sqlCommand = new SqlCommand("spSchema_CopyDefaults", connection.SqlConnection))
      {
        sqlCommand.CommandType = CommandType.StoredProcedure;
        sqlCommand.Parameters.AddWithValue("@SourceTable", tableName);
        sqlCommand.Parameters.AddWithValue("@TargetTable", tempTableName);
        sqlCommand.CommandTimeout = 0;
        sqlCommand.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Async twin that copies every column and then the defaults.
    /// </summary>
    private async Task CreateTempTableAsync(
      ISqlConnectionWrapper connection,
      string tempTableName,
      string tableName)
    {
      await this.CreateTempTableAsync(connection, tempTableName, tableName, new HashSet<string>());
    }

    /// <summary>
    /// Async version of the column-restricted creation, following the same rule for when
    /// spSchema_CopyDefaults runs.
    /// </summary>
    private async Task CreateTempTableAsync(
      ISqlConnectionWrapper connection,
      string tempTableName,
      string tableName,
      HashSet<string> columnNames)
    {
      bool restrictColumns = columnNames.Any<string>();
      using (ISqlCommandWrapper command = connection.CreateCommand())
      {
        string columns = restrictColumns ? string.Join(", ", columnNames) : "*";
        command.CommandText = string.Format("SELECT TOP 0 {0} INTO {1} FROM {2}", columns, tempTableName, tableName);
        command.CommandTimeout = 0;
        await command.ExecuteNonQueryAsync();
      }
      if (restrictColumns) return;
      using (SqlCommand command = new SqlCommand("spSchema_CopyDefaults", connection.SqlConnection))
      {
        command.CommandType = CommandType.StoredProcedure;
        command.Parameters.AddWithValue("@SourceTable", tableName);
        command.Parameters.AddWithValue("@TargetTable", tempTableName);
        command.CommandTimeout = 0;
        await command.ExecuteNonQueryAsync();
      }
    }

    /// <summary>
    /// Refuses any name that does not start with "#", so this formatted DROP can only reach a temp
    /// table. Names from GetTempTableName always pass.
    /// </summary>
    private async Task DropTempTableAsync(ISqlConnectionWrapper connection, string tempTableName)
    {
      if (!tempTableName.StartsWith("#"))
        throw new Exception(string.Format("Cannot drop non-temporary table: {0}", tempTableName));
      using (ISqlCommandWrapper command = connection.CreateCommand())
      {
        command.CommandText = string.Format("DROP TABLE {0}", tempTableName);
        command.CommandTimeout = 0;
        await command.ExecuteNonQueryAsync();
      }
    }

    /// <summary>
    /// Synchronous twin with the same "#" check.
    /// </summary>
    private void DropTempTable(ISqlConnectionWrapper connection, string tempTableName)
    {
      if (!tempTableName.StartsWith("#"))
        throw new Exception(string.Format("Cannot drop non-temporary table: {0}", tempTableName));
      using (ISqlCommandWrapper command = connection.CreateCommand())
      {
        command.CommandText = string.Format("DROP TABLE {0}", tempTableName);
        command.CommandTimeout = 0;
        command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Builds and runs one MERGE from the temp table S into the target T, with the target held
    /// under XLOCK. The ON clause joins the join columns with AND. INSERT appears only when
    /// insertColumns is non-empty, UPDATE only when some update column is not a join column, and
    /// DELETE only when useDeleteClause is set. Example: join {Id}, insert and update {Id, Name}
    /// gives ON (T.Id = S.Id), INSERT (Id,Name) VALUES (S.Id,S.Name), and UPDATE SET T.Name =
    /// S.Name.
    /// </summary>
    private async Task MergeTempTableAsync(
      ISqlConnectionWrapper connection,
      string tempTableName,
      string tableName,
      HashSet<string> joinColumns,
      HashSet<string> insertColumns,
      HashSet<string> updateColumns,
      bool useDeleteClause,
      string deleteCondition)
    {
      using (ISqlCommandWrapper command = connection.CreateCommand())
      {
        string joinCondition = string.Join(" AND ", joinColumns.Select<string, string>((Func<string, string>) (n => string.Format("T.{0} = S.{0}", n))));
        // The column list and the VALUES list are built from the same set, so their order always
        // matches even though HashSet order is not defined.
        string insertClause = insertColumns.Any<string>() ? string.Format("WHEN NOT MATCHED BY TARGET THEN INSERT ({0}) VALUES ({1})", string.Join(",", insertColumns), string.Join(",", insertColumns.Select<string, string>((Func<string, string>) (n => string.Format("S.{0}", n))))) : string.Empty;
        // Join columns are left out of SET because they are the match key. If every update column
        // is a join column, the UPDATE clause is omitted.
        string updateClause = updateColumns.Any<string>((Func<string, bool>) (n => !joinColumns.Contains(n))) ? string.Format("WHEN MATCHED THEN UPDATE SET {0}", string.Join(",", updateColumns.Where<string>((Func<string, bool>) (n => !joinColumns.Contains(n))).Select<string, string>((Func<string, string>) (n => string.Format("T.{0} = S.{0}", n))))) : string.Empty;
        string deleteClause = string.Empty;
        // A null or empty deleteCondition deletes every target row with no source match; any other
        // value is added as extra SQL text after AND.
        if (useDeleteClause)
          deleteClause = string.IsNullOrEmpty(deleteCondition) ? "WHEN NOT MATCHED BY SOURCE THEN DELETE" : string.Format("WHEN NOT MATCHED BY SOURCE AND {0} THEN DELETE", deleteCondition);
        command.CommandText = string.Format("\r\n                        MERGE {0} WITH (XLOCK) AS T\r\n                        USING {1} AS S\r\n                        ON ({2}) \r\n                                {3}\r\n                                {4}\r\n                        {5};", tableName, tempTableName, joinCondition, insertClause, updateClause, deleteClause);
        command.CommandTimeout = 0;
        await command.ExecuteNonQueryAsync();
      }
    }

    /// <summary>
    /// Synchronous twin of MergeTempTableAsync; it builds exactly the same MERGE text.
    /// </summary>
    private void MergeTempTable(
      ISqlConnectionWrapper connection,
      string tempTableName,
      string tableName,
      HashSet<string> joinColumns,
      HashSet<string> insertColumns,
      HashSet<string> updateColumns,
      bool useDeleteClause,
      string deleteCondition)
    {
      using (ISqlCommandWrapper command = connection.CreateCommand())
      {
        string joinCondition = string.Join(" AND ", joinColumns.Select<string, string>((Func<string, string>) (n => string.Format("T.{0} = S.{0}", n))));
        string insertClause = insertColumns.Any<string>() ? string.Format("WHEN NOT MATCHED BY TARGET THEN INSERT ({0}) VALUES ({1})", string.Join(",", insertColumns), string.Join(",", insertColumns.Select<string, string>((Func<string, string>) (n => string.Format("S.{0}", n))))) : string.Empty;
        string updateClause = updateColumns.Any<string>((Func<string, bool>) (n => !joinColumns.Contains(n))) ? string.Format("WHEN MATCHED THEN UPDATE SET {0}", string.Join(",", updateColumns.Where<string>((Func<string, bool>) (n => !joinColumns.Contains(n))).Select<string, string>((Func<string, string>) (n => string.Format("T.{0} = S.{0}", n))))) : string.Empty;
        string deleteClause = string.Empty;
        if (useDeleteClause)
          deleteClause = string.IsNullOrEmpty(deleteCondition) ? "WHEN NOT MATCHED BY SOURCE THEN DELETE" : string.Format("WHEN NOT MATCHED BY SOURCE AND {0} THEN DELETE", deleteCondition);
        command.CommandText = string.Format("\r\n                        MERGE {0} WITH (XLOCK) AS T\r\n                        USING {1} AS S\r\n                        ON ({2}) \r\n                                {3}\r\n                                {4}\r\n                        {5};", tableName, tempTableName, joinCondition, insertClause, updateClause, deleteClause);
        command.CommandTimeout = 0;
        command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// The fixed index name does not clash across calls, because SQL Server index names only need
    /// to be unique within one table. The statement fails if the join columns still hold duplicate
    /// values.
    /// </summary>
    private async Task CreateUniqueIndexOnTempTableAsync(
      ISqlConnectionWrapper connection,
      string tempTableName,
      IEnumerable<string> joinColumns)
    {
      using (ISqlCommandWrapper command = connection.CreateCommand())
      {
        command.CommandText = string.Format("CREATE UNIQUE INDEX idx_Id ON {0} ({1})", tempTableName, string.Join(",", joinColumns));
        command.CommandTimeout = 0;
        await command.ExecuteNonQueryAsync();
      }
    }

    /// <summary>
    /// Synchronous twin of the unique index creation; it is used by Upsert without removing
    /// duplicates first.
    /// </summary>
    private void CreateUniqueIndexOnTempTable(
      ISqlConnectionWrapper connection,
      string tempTableName,
      IEnumerable<string> joinColumns)
    {
      using (ISqlCommandWrapper command = connection.CreateCommand())
      {
        command.CommandText = string.Format("CREATE UNIQUE INDEX idx_Id ON {0} ({1})", tempTableName, string.Join(",", joinColumns));
        command.CommandTimeout = 0;
        command.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Reads the first DataProcedureNameAttribute on T, including inherited ones; a type without it
    /// throws IndexOutOfRangeException at [0].
    /// </summary>
    private string GetProcedureName<T>()
    {
      return ((DataProcedureNameAttribute) typeof (T).GetCustomAttributes(typeof (DataProcedureNameAttribute), true)[0]).ProcedureName;
    }

    /// <summary>
    /// Target table name from T's DataTableAttribute; the name is placed into SQL text as it is.
    /// </summary>
    private string GetTableName<T>()
    {
      return ((DataTableAttribute) typeof (T).GetCustomAttributes(typeof (DataTableAttribute), true)[0]).TableName;
    }

    /// <summary>
    /// Join key columns from T's DataJoinOnAttribute; this returns the attribute's own set object
    /// rather than a copy.
    /// </summary>
    private HashSet<string> GetJoinColumns<T>()
    {
      return ((DataJoinOnAttribute) typeof (T).GetCustomAttributes(typeof (DataJoinOnAttribute), true)[0]).FieldNames;
    }

    /// <summary>
    /// ColumnName of every public property that has a DataColumnAttribute; properties without one
    /// are skipped, and repeated names collapse into one.
    /// </summary>
    public HashSet<string> GetColumnNames<T>()
    {
      return new HashSet<string>(typeof (T).GetProperties().Select<PropertyInfo, object[]>((Func<PropertyInfo, object[]>) (p => p.GetCustomAttributes(typeof (DataColumnAttribute), true))).Where<object[]>((Func<object[], bool>) (a => a.Length != 0)).Select<object[], string>((Func<object[], string>) (a => ((DataColumnAttribute) a[0]).ColumnName)));
    }

    /// <summary>
    /// Subset of the mapped columns whose attribute has Update set; MERGE then removes any join
    /// columns from it.
    /// </summary>
    public HashSet<string> GetUpdateColumns<T>()
    {
      return new HashSet<string>(typeof (T).GetProperties().Select<PropertyInfo, object[]>((Func<PropertyInfo, object[]>) (p => p.GetCustomAttributes(typeof (DataColumnAttribute), true))).Where<object[]>((Func<object[], bool>) (a => a.Length != 0)).Select<object[], DataColumnAttribute>((Func<object[], DataColumnAttribute>) (a => (DataColumnAttribute) a[0])).Where<DataColumnAttribute>((Func<DataColumnAttribute, bool>) (c => c.Update)).Select<DataColumnAttribute, string>((Func<DataColumnAttribute, string>) (c => c.ColumnName)));
    }

    /// <summary>
    /// Subset of the mapped columns whose attribute has Insert set; an empty result means MERGE
    /// never inserts.
    /// </summary>
    public HashSet<string> GetInsertColumns<T>()
    {
      return new HashSet<string>(typeof (T).GetProperties().Select<PropertyInfo, object[]>((Func<PropertyInfo, object[]>) (p => p.GetCustomAttributes(typeof (DataColumnAttribute), true))).Where<object[]>((Func<object[], bool>) (a => a.Length != 0)).Select<object[], DataColumnAttribute>((Func<object[], DataColumnAttribute>) (a => (DataColumnAttribute) a[0])).Where<DataColumnAttribute>((Func<DataColumnAttribute, bool>) (c => c.Insert)).Select<DataColumnAttribute, string>((Func<DataColumnAttribute, string>) (c => c.ColumnName)));
    }

    /// <summary>
    /// True when any error in the collection has a Number found in errorCodes.
    /// </summary>
    private bool HasErrorCodes(SqlErrorCollection errors, params int[] errorCodes)
    {
      return errors.Cast<SqlError>().Any<SqlError>((Func<SqlError, bool>) (error => ((IEnumerable<int>) errorCodes).Contains<int>(error.Number)));
    }

    /// <summary>
    /// Returns "#zSTG_" followed by the counter, an underscore and the table name, then increments
    /// the counter. Example: counter 0 and table "Orders" give "#zSTG_0_Orders", and the next call
    /// uses 1. The "#" prefix makes it a session temp table, which DropTempTable requires.
    /// </summary>
    private string GetTempTableName(string tableName)
    {
      string nameFormat = "#zSTG_{0}_{1}";
      long tableNumber = _tempTableCounter;
      _tempTableCounter = tableNumber + 1L;
      return string.Format(nameFormat, tableNumber, tableName);
    }

    /// <summary>
    /// Does nothing, because every method opens and disposes its own connection and the instance
    /// holds no other resource.
    /// </summary>
    public void Dispose()
    {
    }
  }
}
