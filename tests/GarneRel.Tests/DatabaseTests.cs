/*
 * Runs GarneRel.DAL's Database against the test SQL Server. One test makes a stored-procedure
 * insert, read and scalar round trip on a data source configuration. The other checks that SQL
 * Server errors come back to the caller as SqlException with their server error numbers.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using GarneRel.DAL;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>GarneRel.DAL's stored-procedure and ad-hoc SQL access against the SQL Server stand-in.</summary>
    public class DatabaseTests
    {
        /// <summary>
        /// xUnit calls the constructor before every test, so a missing connection string fails each
        /// test at this point, before any query runs.
        /// </summary>
        public DatabaseTests()
        {
            Assert.NotEmpty(PortalDatabase.ConnectionString);
        }

        [Fact]
        public async Task StoredProcedureWritesReadsAndScalarsRoundTrip()
        {
            var database = new Database();
            var name = "ds-" + Guid.NewGuid();
            var rows = await database.ExecuteStoredProcedureNonQueryAsync("spAdd_DataSourceConfiguration", new Dictionary<string, object>
            {
                { "@Name", name }, { "@ProviderName", "System.Data.SqlClient" }, { "@ConnectionString", "Data Source=127.0.0.1" }, { "@Enabled", true }, { "@Sealed", false }
            });
            // A non-query returns the affected row count, so one inserted row gives 1.
            Assert.Equal(1, rows);

            var byName = new Dictionary<string, object> { { "@dsName", name } };
            // Reads columns by position: 0 is Id, 1 is Name and 4 is Enabled.
            var read = database.ReadFromStoredProcedure("spGet_DataSourceConfiguration", byName, r => new { Id = r.GetInt32(0), Name = r.GetString(1), Enabled = r.GetBoolean(4) }).ToList();
            Assert.Single(read);
            Assert.Equal(name, read[0].Name);
            Assert.True(read[0].Enabled);
            // A scalar call returns the first column of the first row, which is the Id read above.
            Assert.Equal(read[0].Id, await database.ExecuteStoredProcedureScalarAsync("spGet_DataSourceConfiguration", byName));

            var names = new List<string>();
            Assert.True(await database.QueryAsync(null, "SELECT Name FROM DataSourceConfiguration WITH (NOLOCK) WHERE Name = '" + name + "'", r => names.Add((string)r["Name"])));
            Assert.Equal(new[] { name }, names);
        }

        [Fact]
        public async Task MissingObjectAndFailedLoginSurfaceSqlServerErrors()
        {
            var database = new Database();
            var missing = await Assert.ThrowsAsync<SqlException>(() => database.QueryAsync(null, "SELECT * FROM NoSuchTable", r => { }));
            // SQL Server error 208 means an invalid object name.
            Assert.Equal(208, missing.Number);
            Assert.Contains("Invalid object name 'NoSuchTable'.", missing.Message);

            // Only the catalog changes, so the server and credentials stay valid and the failure
            // comes from opening the database (error 4060).
            var builder = new SqlConnectionStringBuilder(PortalDatabase.ConnectionString) { InitialCatalog = "NoSuchDatabase" };
            var login = await Assert.ThrowsAsync<SqlException>(() => database.QueryAsyncCustomDataSource(builder.ConnectionString, "SELECT 1", r => { }));
            Assert.Equal(4060, login.Number);
        }
    }
}
