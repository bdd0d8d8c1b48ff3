using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarneRel.Services.Interfaces
{
    /// <summary>
    /// Runs a dashboard query (read-only SQL) and returns each row as column name to value.
    /// </summary>
    public interface ISearchService
    {
        Task<List<Dictionary<string, object>>> GetDashboardQueryDataAsync(string query, string connectionStringKey = "");
        Task<List<Dictionary<string, object>>> GetDashboardQueryDataAsyncFromDataSource(string query, string connectionString);
    }
}
