/*
 * Tests the dashboard query, navigation node and search services against the portal database, all
 * through the Database the test class holds. Each dashboard query is tied to a data source that
 * NewDataSource first creates and reads back by its unique name. The tests check create, read,
 * update and delete of a query, and that deleting a query fails while a navigation node refers to
 * it. They also check that search returns rows for a SELECT, nothing for a DELETE, and lets SQL
 * errors through.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using GarneRel.DAL;
using GarneRel.Services.Implementations;
using GarneRel.Services.Models;
using Prirolio.ServiceManager.Services.Implementations;
using Xunit;

namespace GarneRel.Tests
{
    /// <summary>GarneRel.Services over GarneRel.DAL and the portal's stored procedures.</summary>
    public class ServicesTests
    {
        private readonly Database _database = new Database();

        public ServicesTests()
        {
            // Every test fails here, at construction, when no portal connection string is
            // configured.
            Assert.NotEmpty(PortalDatabase.ConnectionString);
        }

        private async Task<DataSourceConfiguration> NewDataSource()
        {
            var service = new DataSourceConfigurationService(_database);
            // The Guid suffix keeps the name unique across runs, which matters because the source
            // is fetched back by name with Single.
            var name = "ds-" + Guid.NewGuid();
            Assert.True(await service.CreateDataSource(new DataSourceConfiguration { Name = name, ProviderName = "System.Data.SqlClient", ConnectionString = PortalDatabase.ConnectionString, Enabled = true }));
            // Reading it back supplies the Id the database assigned, which the object passed to
            // CreateDataSource was not given; Single also fails if the name matched more than one
            // row.
            return (await service.GetDataSourceByName(name)).Single();
        }

        [Fact]
        public async Task DashboardQueryIsCreatedReadUpdatedAndDeleted()
        {
            var service = new DashboardQueryService(_database);
            var query = new DashboardQuery { Id = Guid.NewGuid(), Name = "q-" + Guid.NewGuid(), Query = "SELECT 1 AS One", DataSource = await NewDataSource() };
            Assert.True(await service.CreateDashboardQueryAsync(query));

            var read = (await service.GetDashboardQueryByIdAsync(query.Id)).Single();
            Assert.Equal(query.Name, read.Name);
            // The query read back comes with its data source filled in, both Id and Name.
            Assert.Equal(query.DataSource.Id, read.DataSource.Id);
            Assert.Equal(query.DataSource.Name, read.DataSource.Name);

            query.Query = "SELECT 2 AS Two";
            Assert.True(await service.UpdateDashboardQueryAsync(query));
            // The update is read back by name, and the full list must still hold the query.
            Assert.Equal("SELECT 2 AS Two", (await service.GetDashboardQueryByNameAsync(query.Name)).Single().Query);
            Assert.Contains(await service.GetDashboardQueriesAsync(), q => q.Id == query.Id);

            Assert.True(await service.DeleteDashboardQueryAsync(query.Id));
            // After deletion, the read by Id yields an empty sequence rather than null.
            Assert.Empty(await service.GetDashboardQueryByIdAsync(query.Id));
        }

        [Fact]
        public async Task QueryUsedByANavigationNodeIsNotDeleted()
        {
            var queries = new DashboardQueryService(_database);
            var nodes = new NavigationNodeService(_database);
            var query = new DashboardQuery { Id = Guid.NewGuid(), Name = "q-" + Guid.NewGuid(), Query = "SELECT 1", DataSource = await NewDataSource() };
            await queries.CreateDashboardQueryAsync(query);

            // The node's Definition names the query's Id in JSON, and the test expects that
            // reference to block the delete below.
            var node = new NavigationNode { Id = Guid.NewGuid(), DisplayString = "Dashboard", Ordinal = 3, IsVisible = true, Definition = "{\"query\":\"" + query.Id + "\"}" };
            Assert.True(await nodes.AddNavigationNodeAsync(node, 1, "en"));
            var stored = await nodes.GetNavigationNodeByIdAsync(node.Id, "en");
            Assert.Equal("Dashboard", stored.DisplayString);
            Assert.Equal(3, stored.Ordinal);

            // The delete reports false, and the query is still there afterwards.
            Assert.False(await queries.DeleteDashboardQueryAsync(query.Id));
            Assert.Single(await queries.GetDashboardQueryByIdAsync(query.Id));
        }

        [Fact]
        public async Task SearchRunsReadOnlyQueriesAndRefusesWrites()
        {
            var search = new SearchService(_database);
            var source = await NewDataSource();
            // Selecting by the new source's Id gives exactly one row.
            var sql = "SELECT Name, Enabled FROM DataSourceConfiguration WHERE Id = " + source.Id;

            var rows = await search.GetDashboardQueryDataAsync(sql);
            Assert.Equal(source.Name, rows.Single()["Name"]);
            // Equal compares with true as an object, so the bit column must come back as a boxed
            // bool.
            Assert.Equal(true, rows.Single()["Enabled"]);
            Assert.Equal(source.Name, (await search.GetDashboardQueryDataAsyncFromDataSource(sql, PortalDatabase.ConnectionString)).Single()["Name"]);

            // A DELETE returns no rows and, as the next read shows, leaves the row in place.
            Assert.Empty(await search.GetDashboardQueryDataAsync("DELETE FROM DataSourceConfiguration WHERE Id = " + source.Id));
            Assert.Single(await search.GetDashboardQueryDataAsync(sql));
            // Invalid SQL does not turn into an empty result: both entry points throw
            // SqlException.
            await Assert.ThrowsAsync<SqlException>(() => search.GetDashboardQueryDataAsync("SELECT NoSuchColumn FROM DataSourceConfiguration"));
            await Assert.ThrowsAsync<SqlException>(() => search.GetDashboardQueryDataAsyncFromDataSource("SELECT NoSuchColumn FROM DataSourceConfiguration", PortalDatabase.ConnectionString));
        }
    }
}
