/*
 * Declares data source configuration operations visible only inside this assembly: lookup by name,
 * a listing shaped by enabled and sealed flags, and create, update and delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GarneRel.Services.Models;

namespace GarneRel.Services.Interfaces
{
    internal interface IDataSourceConfigurationService
    {
        Task<IEnumerable<DataSourceConfiguration>> GetDataSourceByName(string name);
        Task<IEnumerable<DataSourceConfiguration>> GetDataSources(bool onlyEnabled, bool includeSealed);
        Task<bool> CreateDataSource(DataSourceConfiguration ds);
        Task<bool> UpdateDataSource(DataSourceConfiguration ds);
        Task<bool> DeleteDataSource(string name);
    }
}
