/*
 * Loads and saves navigation nodes through stored procedures on the injected IDatabase. Reads run
 * the synchronous ReadFromStoredProcedure inside Task.Run and map rows with
 * Readers.PopulateNavigationNode. Writes await ExecuteStoredProcedureNonQueryAsync and report
 * success as a positive returned count.
 */
using GarneRel.DAL.Interfaces;
using GarneRel.Services.Interfaces;
using GarneRel.Services.Models;
using GarneRel.Services.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Prirolio.ServiceManager.Services.Implementations
{
    public class NavigationNodeService : INavigationNodeService
    {
        private readonly IDatabase _database;

        public NavigationNodeService(IDatabase database)
        {
            _database = database;
        }

        public async Task<IEnumerable<NavigationNode>> GetContainerNavigationNodesAsync(string localeId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "@LocaleId", localeId }
            };

            // The parameter dictionary is built before Task.Run and captured by the lambda, which
            // runs the blocking read on a thread-pool thread.
            var navigationNodes = await Task.Run(() =>
            {
                return _database.ReadFromStoredProcedure("spGet_ContainerNavigationNodes", parameters, Readers.PopulateNavigationNode);
            });

            return navigationNodes;
        }

        public async Task<NavigationNode> GetNavigationNodeByIdAsync(Guid Id, string localeId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "@Id", Id }
            };

            var navigationNode = await Task.Run(() =>
            {
                // FirstOrDefault gives null when the procedure returns no row for the Id, and the
                // first row when it returns several.
                return _database.ReadFromStoredProcedure("spGet_NavigationNodeById", parameters, Readers.PopulateNavigationNode).FirstOrDefault();
            });

            return navigationNode;
        }

        public async Task ChangeDefinitionAsync(Guid id, string definition)
        {
            var parameters = new Dictionary<string, object>
            {
                { "@Id", id },
                { "@Definition", definition }
            };

            // The returned count is ignored, so callers can't tell from this method whether any
            // node was changed.
            await _database.ExecuteStoredProcedureNonQueryAsync("spUpdate_NavigationNodeDefinition", parameters);
        }

        public async Task<bool> AddNavigationNodeAsync(NavigationNode node, int userId, string languageCode)
        {
            var parameters = new Dictionary<string, object>
            {
                { "@ID", node.Id},
                { "@ParentId", node.ParentId },
                { "@DisplayName", node.DisplayString },
                { "@Ordinal", node.Ordinal },
                { "@Sealed",node.Sealed },
                { "@IsPublic", node.IsPublic },
                { "@Definition", node.Definition },
                { "@CreatedBy", userId},
                { "@IsVisible", node.IsVisible },
                { "@IconClass", node.IconClass },
                { "@LicenseRequired", node.LicenseRequired}
            };
            var result = await _database.ExecuteStoredProcedureNonQueryAsync("spAdd_NavigationNode", parameters);
            // True only when the call reports at least one affected row; a count of 0 or -1, for
            // example, yields false.
            return (result > 0);
        }

        public async Task<bool> UpdateNavigationNodeAsync(NavigationNode node, Guid userId, byte[] icon)
        {
            // Update sends a smaller set of parameters than add: no display name, icon class or
            // required license. It adds the icon bytes, and takes a Guid modifier in place of the
            // int creator that add uses.
            var parameters = new Dictionary<string, object>
            {
                { "@ID", node.Id},
                { "@ParentId", node.ParentId },
                { "@Ordinal", node.Ordinal },
                { "@Sealed",node.Sealed },
                { "@IsPublic", node.IsPublic },
                { "@Definition", node.Definition },
                { "@Icon", icon },
                { "@LastModifiedBy", userId},
                { "@IsVisible", node.IsVisible }
            };
            var result = await _database.ExecuteStoredProcedureNonQueryAsync("spUpdate_NavigationNode", parameters);
            return (result > 0);
        }
    }
}
