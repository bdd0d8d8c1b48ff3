/*
 * Declares dashboard query operations: lookups by Id or name and a full listing, each yielding a
 * sequence, plus create, update and delete, which report success as a bool.
 */
using GarneRel.Services.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarneRel.Services.Interfaces
{
    public interface IDashboardQueryService
    {
        Task<IEnumerable<DashboardQuery>> GetDashboardQueryByIdAsync(Guid id);
        Task<IEnumerable<DashboardQuery>> GetDashboardQueryByNameAsync(string name);
        Task<IEnumerable<DashboardQuery>> GetDashboardQueriesAsync();
        Task<bool> CreateDashboardQueryAsync(DashboardQuery dq);
        Task<bool> UpdateDashboardQueryAsync(DashboardQuery dq);
        Task<bool> DeleteDashboardQueryAsync(Guid id);
    }
}
