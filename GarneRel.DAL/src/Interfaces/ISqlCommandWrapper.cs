/*
 * Declares the command members that data access code uses, so a SqlCommand can be replaced by
 * another implementation; readers come back as ISqlDataReaderWrapper.
 */
using System;
using System.Data.SqlClient;
using System.Threading.Tasks;

namespace GarneRel.DAL.Interfaces
{
  public interface ISqlCommandWrapper : IDisposable
  {
    string CommandText { get; set; }

    int CommandTimeout { get; set; }

    SqlParameterCollection Parameters { get; }

    ISqlConnectionWrapper Connection { get; }

    ISqlDataReaderWrapper ExecuteReader();

    int ExecuteNonQuery();

    Task<int> ExecuteNonQueryAsync();

    Task<object> ExecuteScalarAsync();
  }
}
