/*
 * Wraps one SqlConnection and forwards state, open, close and dispose to it; commands created here
 * are tied back to this wrapper.
 */
using System.Data;
using System.Data.SqlClient;
using GarneRel.DAL.Interfaces;

namespace GarneRel.DAL.Wrappers
{
  public class SqlConnectionWrapper : ISqlConnectionWrapper
  {
    public SqlConnectionWrapper(SqlConnection connection)
    {
      this.SqlConnection = connection;
    }

    public SqlConnection SqlConnection { get; private set; }

    public ConnectionState State
    {
      get { return this.SqlConnection.State; }
    }

    public void Open()
    {
      this.SqlConnection.Open();
    }

    public void Close()
    {
      this.SqlConnection.Close();
    }

    public ISqlCommandWrapper CreateCommand()
    {
      // Passes this wrapper so the new command's Connection refers to it rather than to a second
      // wrapper.
      return new SqlCommandWrapper(this.SqlConnection.CreateCommand(), this);
    }

    public void Dispose()
    {
      this.SqlConnection.Dispose();
    }
  }
}
