/*
 * Reads, creates, updates and deletes dashboard query records through named stored procedures on
 * the injected IDatabase. The three read methods wrap the synchronous ReadFromStoredProcedure in
 * Task.Run and map every returned row with PopulateDataSource into a DashboardQuery carrying a
 * nested DataSourceConfiguration. Create and update send the same four parameters, while delete
 * first runs an in-use check and deletes only when that check returns false.
 */
using GarneRel.DAL.Interfaces;
using GarneRel.Services.Interfaces;
using GarneRel.Services.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GarneRel.Services.Implementations
{
    public class DashboardQueryService : IDashboardQueryService
    {

        private readonly IDatabase _database;

        public DashboardQueryService(IDatabase database)
        {
            _database = database;
        }

        public async Task<IEnumerable<DashboardQuery>> GetDashboardQueryByIdAsync(Guid id)
        {
            // ReadFromStoredProcedure is synchronous, so Task.Run moves it onto a pool thread;
            // callers get a sequence even for a single Id.
            return await Task.Run(() =>
            {
                var para = new Dictionary<string, object>
                {
                    {"@Id", id }
                };

                return _database.ReadFromStoredProcedure("spGet_DashboardQueryById", para, PopulateDataSource);
            });
        }

        public async Task<IEnumerable<DashboardQuery>> GetDashboardQueryByNameAsync(string name)
        {
            return await Task.Run(() =>
            {
                var para = new Dictionary<string, object>
                {
                    {"@Name", name }
                };

                return _database.ReadFromStoredProcedure("spGet_DashboardQueryByName", para, PopulateDataSource);
            });
        }

        public async Task<IEnumerable<DashboardQuery>> GetDashboardQueriesAsync()
        {
            return await Task.Run(() =>
            {
                return _database.ReadFromStoredProcedure("spGet_DashboardQueryAll", PopulateDataSource);
            });
        }

        public async Task<bool> CreateDashboardQueryAsync(DashboardQuery dq)
        {
            // Task.Yield hands an incomplete task back to the caller before any parameter building
            // or database work runs.
            await Task.Yield();

            // dq.DataSource must not be null, because its Id is read here before any procedure is
            // called.
            var parameters = new Dictionary<string, object>
            {
                { "@Id", dq.Id },
                { "@Name", dq.Name },
                { "@Query", dq.Query},
                { "@DatasourceId", dq.DataSource.Id }
            };

            await _database.ExecuteStoredProcedureNonQueryAsync("spAdd_DashboardQuery", parameters);

            // True is returned whenever the call completes without throwing; unlike delete, the
            // affected-row result is not checked.
            return true;
        }

        public async Task<bool> UpdateDashboardQueryAsync(DashboardQuery dq)
        {
            await Task.Yield();

            var parameters = new Dictionary<string, object>
            {
                { "@Id", dq.Id },
                { "@Name", dq.Name },
                { "@Query", dq.Query},
                { "@DatasourceId", dq.DataSource.Id }
            };


            // The call's result is discarded, so the method reports true as long as nothing
            // throws.
            await _database.ExecuteStoredProcedureNonQueryAsync("spUpdate_DashboardQuery", parameters);

            return true;
        }

        public async Task<bool> DeleteDashboardQueryAsync(Guid id)
        {
            await Task.Yield();

            var parameters = new Dictionary<string, object>
            {
                { "@Id", id }
            };

            // The in-use check takes the Id as a string under @queryId, while the delete takes the
            // Guid itself as @Id.
            var param = new Dictionary<string, object>
            {
                { "@queryId", id.ToString()}
            };

            var result = await Task.Run(() =>
            {
                // Reads the first column of the first row as a bool; First throws
                // InvalidOperationException if the check returns no rows.
                return _database.ReadFromStoredProcedure("spCheck_DashboardQueryInUse", param, r => { return r.GetBoolean(0); }).First();
            });

            // Success needs at least one affected row: 1 gives true, 0 gives false.
            if (!result)
            {
                var rowsAffected = await _database.ExecuteStoredProcedureNonQueryAsync("spDelete_DashboardQuery", parameters);

                return rowsAffected > 0;
            }

            // A query reported as in use is left in place and gives false, the same result as a
            // delete that matched nothing.
            return false;

        }

        /// <summary>
        /// Builds a whole DashboardQuery, not just its data source, from one row; Id and
        /// DataSourceId are parsed from their text, so a value that is not a valid Guid or integer
        /// throws FormatException.
        /// </summary>
        private DashboardQuery PopulateDataSource(ISqlDataReaderWrapper reader)
        {
            var query = new DashboardQuery
            {
                Id = new Guid(reader["Id"].ToString()),
                Name = reader["Name"].ToString(),
                Query = reader["Query"].ToString(),
                DataSource = new DataSourceConfiguration
                 {
                    Id = Convert.ToInt32(reader["DataSourceId"].ToString()),
                    Name = reader["DataSourceName"].ToString(),
                    ConnectionString = reader["ConnectionString"].ToString()
                 }
            };
            return query;
        }
    }
}
