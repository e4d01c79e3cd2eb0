/*
 * Changes Graph groups: members and owners one user at a time, bulk delete and restore by ID list,
 * property updates, and Teams archiving. Archive calls take an optional authentication context,
 * null by default.
 */
using Microsoft.Graph;
using MivaVex.SecurityManager.SPO.Authentication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Graph
{

    public interface IGraphGroupManager
    {
        Task AddMember(string groupId, Guid? userId);
        Task RemoveMember(string groupGuid, Guid? userId);
        Task AddOwner(string groupId, Guid? userId);
        Task RemoveOwner(string groupId, Guid? userId);
        Task DeleteGroups(List<string> ids);
        Task RestoreGroups(List<string> ids);
        Task UpdateGroup(string groupId, Group newGroupProperties);
        Task ArchiveTeam(string teamId, IPointAuthenticationContext pointAuthenticationContext = null);
        Task UnarchiveTeam(string teamId, IPointAuthenticationContext pointAuthenticationContext = null);
    }
}
