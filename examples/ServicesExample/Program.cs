/*
 * Checks whether the database named in GlobalSettings.ConnectionString exists, and if not creates
 * it and runs dbTables.sql batch by batch. It then registers a data source under a fresh name and
 * reads it back, because the dashboard query is stored pointing at that stored source. Each
 * create, read, update and delete result is printed in order, ending with a read after the delete.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GarneRel.Core;
using GarneRel.DAL;
using GarneRel.Services.Implementations;
using GarneRel.Services.Models;
using Prirolio.ServiceManager.Services.Implementations;

namespace ServicesExample
{
    /// <summary>
    /// The README example: creates the portal schema on an empty server through GarneRel.DAL, then
    /// creates, reads, updates and deletes a dashboard query through GarneRel.Services.
    /// </summary>
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            var database = new Database();
            var builder = new SqlConnectionStringBuilder(GlobalSettings.ConnectionString);
            var name = builder.InitialCatalog;
            // The target database may not exist yet, so the existence check and CREATE DATABASE
            // connect to master on the same server with the same credentials.
            builder.InitialCatalog = "master";
            var exists = false;
            // exists becomes true only through the row callback, so when no row comes back the
            // database counts as missing.
            await database.QueryAsyncCustomDataSource(builder.ConnectionString, "SELECT name FROM sys.databases WHERE name = '" + name + "'", r => exists = true);
            if (!exists)
            {
                await database.QueryAsyncCustomDataSource(builder.ConnectionString, "CREATE DATABASE [" + name + "]", r => { });
                var script = File.ReadAllText(Path.Combine(args.Length > 0 ? args[0] : ".", "GarneRel.UI", "_Setup", "Database", "dbTables.sql"));
                // GO is a batch separator of the SQL Server tools, not T-SQL, so the script is cut
                // at lines holding only GO in any case, and blank pieces are dropped; two CREATE
                // TABLE statements each followed by a GO line give two batches.
                var batches = Regex.Split(script, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase).Where(b => b.Trim().Length > 0).ToList();
                foreach (var batch in batches)
                    await database.QueryAsync(null, batch, r => { });
                Console.WriteLine("Created database {0}: {1} batches of dbTables.sql", name, batches.Count);
            }

            var sources = new DataSourceConfigurationService(database);
            // Eight hex digits of a new GUID keep the name different on each run, so Single below
            // can expect exactly one match.
            var sourceName = "Portal " + Guid.NewGuid().ToString("N").Substring(0, 8);
            await sources.CreateDataSource(new DataSourceConfiguration { Name = sourceName, ProviderName = "System.Data.SqlClient", ConnectionString = GlobalSettings.ConnectionString, Enabled = true });
            var source = (await sources.GetDataSourceByName(sourceName)).Single();
            Console.WriteLine("Data source {0}: {1}", source.Id, source.Name);

            var queries = new DashboardQueryService(database);
            var query = new DashboardQuery { Id = Guid.NewGuid(), Name = "Computers per site", Query = "SELECT SiteCode, COUNT(*) AS Computers FROM Computer GROUP BY SiteCode", DataSource = source };
            Console.WriteLine("Create: {0}", await queries.CreateDashboardQueryAsync(query));
            var read = (await queries.GetDashboardQueryByIdAsync(query.Id)).Single();
            Console.WriteLine("Read:   {0} | {1} | {2}", read.Name, read.Query, read.DataSource.Name);
            query.Query += " ORDER BY SiteCode";
            Console.WriteLine("Update: {0}", await queries.UpdateDashboardQueryAsync(query));
            // The query's name is the same on every run, so the Id filter picks this run's query
            // from whatever the name lookup returns.
            Console.WriteLine("Read:   {0}", (await queries.GetDashboardQueryByNameAsync(query.Name)).First(q => q.Id == query.Id).Query);
            Console.WriteLine("Delete: {0}", await queries.DeleteDashboardQueryAsync(query.Id));
            Console.WriteLine("Read:   {0} rows", (await queries.GetDashboardQueryByIdAsync(query.Id)).Count());
        }
    }
}
