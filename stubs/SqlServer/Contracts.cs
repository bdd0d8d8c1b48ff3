// Stand-in for Microsoft SQL Server (part of the SQL Server stand-in): the types that join the TDS protocol
// layer (TdsServer) to the T-SQL engine that runs each database as a SQLite file (Engine).
using System;
using System.Collections.Generic;

namespace SqlServer
{
    /// <summary>SQL Server column and parameter types the portal's code sends and reads.</summary>
    public enum SqlType { Int, BigInt, SmallInt, TinyInt, Bit, Float, Real, Decimal, Money, NVarChar, VarChar, NChar, Char, NText, Text, DateTime, Date, UniqueIdentifier, VarBinary, Image }

    /// <summary>A result set column. Size is in characters/bytes, -1 for MAX.</summary>
    public sealed class Column
    {
        public string Name;
        public SqlType Type;
        public int Size = -1;
        public byte Precision = 18, Scale;
        public bool Nullable = true;
    }

    /// <summary>An RPC parameter (Name with its '@'); Value is DBNull.Value or the CLR value of Type.</summary>
    public sealed class Parameter
    {
        public string Name;
        public SqlType Type;
        public object Value = DBNull.Value;
        public bool IsOutput;
        public int Size = -1;
        public byte Precision = 18, Scale;
    }

    public abstract class Result { }

    /// <summary>A result set; each row holds CLR values matching the column types, DBNull.Value for NULL.</summary>
    public sealed class RowSet : Result
    {
        public List<Column> Columns = new List<Column>();
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>Rows affected by an INSERT, UPDATE, DELETE or MERGE statement.</summary>
    public sealed class RowCount : Result { public long Count; }

    /// <summary>A stored procedure's return status (RPC calls only).</summary>
    public sealed class ReturnStatus : Result { public int Value; }

    /// <summary>Output parameter values of an RPC call, in the order they were sent.</summary>
    public sealed class OutputParameters : Result { public List<Parameter> Parameters = new List<Parameter>(); }

    /// <summary>An error as SQL Server reports it (e.g. 208 "Invalid object name 'EventLog'."); it ends the batch.</summary>
    public sealed class SqlError : Exception
    {
        public readonly int Number;
        public readonly byte Class, State;
        public readonly int LineNumber;
        public SqlError(int number, string message, byte @class = 16, byte state = 1, int lineNumber = 1) : base(message)
        {
            Number = number; Class = @class; State = state; LineNumber = lineNumber;
        }
    }

    /// <summary>The T-SQL engine: one SQLite file a database in a data folder.</summary>
    public interface IEngine
    {
        /// <summary>Opens a session on a database; SqlError 4060 when it does not exist.</summary>
        ISession Open(string database, string user);
    }

    /// <summary>One login's connection state (current database, @@IDENTITY, SET options, temp tables).</summary>
    public interface ISession : IDisposable
    {
        /// <summary>The current database; the protocol layer sends ENVCHANGE when USE changes it.</summary>
        string Database { get; }

        /// <summary>Runs a SQL batch. Results come lazily in order; a SqlError thrown while enumerating ends the batch.</summary>
        IEnumerable<Result> ExecuteBatch(string sql);

        /// <summary>Runs an RPC call: sp_executesql (@stmt, @params, values...) or a stored procedure by name.
        /// Ends with OutputParameters (when any are output) and ReturnStatus.</summary>
        IEnumerable<Result> ExecuteRpc(string procedure, IList<Parameter> parameters);
    }
}
