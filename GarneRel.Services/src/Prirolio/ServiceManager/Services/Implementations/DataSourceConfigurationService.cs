/*
 * Reads and writes data source configuration rows through stored procedures on the injected
 * IDatabase. Reads run the synchronous ReadFromStoredProcedure inside Task.Run and map each row
 * with PopulateDataSource. Writes build a parameter dictionary and await
 * ExecuteStoredProcedureNonQueryAsync. The database handle is the only shared state, so the calls
 * need no particular order.
 */
using GarneRel.DAL.Interfaces;
using GarneRel.Services.Interfaces;
using GarneRel.Services.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Prirolio.ServiceManager.Services.Implementations
{
    public class DataSourceConfigurationService : IDataSourceConfigurationService
    {
        private readonly IDatabase _database;

        public DataSourceConfigurationService(IDatabase database)
        {
            _database = database;
        }

        public async Task<IEnumerable<DataSourceConfiguration>> GetDataSourceByName(string name)
        {
            // Task.Run moves the blocking read onto a thread-pool thread; the name lookup still
            // returns a sequence, which may hold zero, one or more rows.
            return await Task.Run(() =>
            {
                var dataSource = new Dictionary<string, object>
                 {
                     { "@dsName", name }
                 };

                return _database.ReadFromStoredProcedure("spGet_DataSourceConfiguration", dataSource, PopulateDataSource);
            });
        }

        public async Task<IEnumerable<DataSourceConfiguration>> GetDataSources(bool onlyEnabled, bool includeSealed)
        {
            return await Task.Run(() =>
            {
                // Both flags go straight to the procedure, which decides which rows they include.
                var dataSource = new Dictionary<string, object>
                 {
                     {"@includeSealed", includeSealed},
                     {"@onlyEnabled", onlyEnabled}
                 };
                return _database.ReadFromStoredProcedure("spGet_DataSourceConfigurationAll", dataSource, PopulateDataSource);
            });
        }

        public async Task<bool> CreateDataSource(DataSourceConfiguration ds)
        {
            // Task.Yield hands control back to the caller before the parameter dictionary is
            // built, so the rest of the method runs as a continuation.
            await Task.Yield();
            var parameters = new Dictionary<string, object>
            {
                { "@Name", ds.Name },
                { "@ProviderName", ds.ProviderName },
                { "@ConnectionString", ds.ConnectionString },
                { "@Enabled", ds.Enabled },
                { "@Sealed", ds.Sealed }
            };

            // The returned count is discarded: the method returns true whenever the call
            // completes, and a failing call surfaces as the exception from the await rather than
            // as false.
            await _database.ExecuteStoredProcedureNonQueryAsync("spAdd_DataSourceConfiguration", parameters);

            return true;
        }

        public async Task<bool> UpdateDataSource(DataSourceConfiguration ds)
        {
            await Task.Yield();
            // Unlike create, update passes Id, and a null Id goes into the dictionary as null.
            var parameters = new Dictionary<string, object>
            {
                { "@Id", ds.Id },
                { "@Name", ds.Name },
                { "@ProviderName", ds.ProviderName },
                { "@ConnectionString", ds.ConnectionString },
                { "@Enabled", ds.Enabled },
                { "@Sealed", ds.Sealed }
            };

            await _database.ExecuteStoredProcedureNonQueryAsync("spUpdate_DataSourceConfiguration", parameters);
            return true;
        }

        public async Task<bool> DeleteDataSource(string name)
        {
            await Task.Yield();
            var parameters = new Dictionary<string, object>
            {
                { "@dsName", name }
            };

            await _database.ExecuteStoredProcedureNonQueryAsync("spDelete_DataSourceConfiguration", parameters);
            return true;
        }

        private DataSourceConfiguration PopulateDataSource(ISqlDataReaderWrapper reader)
        {
            // Columns are read by position, 0 to 9. Nullable columns fall back to 0, an empty
            // string or default(DateTime), so a null Id comes back as 0 rather than null. Enabled
            // and Sealed, at positions 4 and 5, are read without a null check.
            return new DataSourceConfiguration
            {
                Id = (reader.IsDBNull(0) ? 0 : reader.GetInt32(0)),
                Name = (reader.IsDBNull(1) ? string.Empty : reader.GetString(1)),
                ProviderName = (reader.IsDBNull(2) ? string.Empty : reader.GetString(2)),
                ConnectionString = (reader.IsDBNull(3) ? string.Empty : reader.GetString(3)),
                Enabled = reader.GetBoolean(4),
                Sealed = reader.GetBoolean(5),
                CreatedBy = (reader.IsDBNull(6) ? 0 : reader.GetInt32(6)),
                CreatedDate = (reader.IsDBNull(7) ? default(DateTime) : reader.GetDateTime(7)),
                LastModifiedBy = (reader.IsDBNull(8) ? 0 : reader.GetInt32(8)),
                LastModifiedDate = (reader.IsDBNull(9) ? default(DateTime) : reader.GetDateTime(9))
            };
        }
    }
}
