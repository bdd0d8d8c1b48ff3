/*
 * Forwards command text, timeout, parameters and execution to one SqlCommand, and wraps each
 * reader it opens in SqlDataReaderWrapper.
 */
using System.Data.SqlClient;
using System.Threading.Tasks;
using GarneRel.DAL.Interfaces;

namespace GarneRel.DAL.Wrappers
{
  public class SqlCommandWrapper : ISqlCommandWrapper
  {
    private readonly SqlCommand _command;

    /// <summary>
    /// Wraps the command's own connection in a new SqlConnectionWrapper, so Connection is a
    /// different wrapper from any the caller already holds.
    /// </summary>
    public SqlCommandWrapper(SqlCommand command)
      : this(command, new SqlConnectionWrapper(command.Connection))
    {
    }

    /// <summary>
    /// SqlConnectionWrapper.CreateCommand uses this constructor to pass itself, so Connection is
    /// the wrapper the command was created from.
    /// </summary>
    internal SqlCommandWrapper(SqlCommand command, ISqlConnectionWrapper connection)
    {
      this._command = command;
      this.Connection = connection;
    }

    public string CommandText
    {
      get { return this._command.CommandText; }
      set { this._command.CommandText = value; }
    }

    public int CommandTimeout
    {
      get { return this._command.CommandTimeout; }
      set { this._command.CommandTimeout = value; }
    }

    public SqlParameterCollection Parameters
    {
      get { return this._command.Parameters; }
    }

    /// <summary>
    /// The connection the command runs on; disposing it closes the underlying SqlConnection.
    /// </summary>
    public ISqlConnectionWrapper Connection { get; private set; }

    public ISqlDataReaderWrapper ExecuteReader()
    {
      // The connection must already be open, or SqlCommand.ExecuteReader throws.
      return new SqlDataReaderWrapper(this._command.ExecuteReader());
    }

    public int ExecuteNonQuery()
    {
      return this._command.ExecuteNonQuery();
    }

    public Task<int> ExecuteNonQueryAsync()
    {
      return this._command.ExecuteNonQueryAsync();
    }

    public Task<object> ExecuteScalarAsync()
    {
      return this._command.ExecuteScalarAsync();
    }

    public void Dispose()
    {
      // Disposes only the command; the connection stays as it is until Connection or its owner is
      // disposed.
      this._command.Dispose();
    }
  }
}
