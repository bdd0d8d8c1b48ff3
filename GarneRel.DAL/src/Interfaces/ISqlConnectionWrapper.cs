/*
 * Puts a SqlConnection's state, opening, closing and command creation behind an interface, while
 * still exposing the raw connection.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace GarneRel.DAL.Interfaces
{
  public interface ISqlConnectionWrapper : IDisposable
  {
    SqlConnection SqlConnection { get; }

    ConnectionState State { get; }

    void Open();

    void Close();

    ISqlCommandWrapper CreateCommand();
  }
}
