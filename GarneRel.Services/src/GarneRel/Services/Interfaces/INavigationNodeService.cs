/*
 * Declares navigation node operations: listing container nodes and fetching one by Id for a
 * locale, adding a node with a user and language code, changing a definition, and updating with an
 * icon.
 */
using GarneRel.Services.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GarneRel.Services.Interfaces
{
    public interface INavigationNodeService
    {
        Task<IEnumerable<NavigationNode>> GetContainerNavigationNodesAsync(string localeId);
        Task<NavigationNode> GetNavigationNodeByIdAsync(Guid Id, string localeId);
        Task<bool> AddNavigationNodeAsync(NavigationNode node, int userId, string languageCode);
        Task ChangeDefinitionAsync(Guid id, string definition);
        Task<bool> UpdateNavigationNodeAsync(NavigationNode node, Guid userId, byte[] icon);
    }
}
