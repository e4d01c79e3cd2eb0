/*
 * Graph operations used in provisioning: creating groups, creating a team from a group, whose
 * returned operation id goes to ResolveAsyncTeamOperation, and checking nickname use.
 */
using System;
using System.Threading.Tasks;

namespace MivaVex.Point.Provisioning.Infrastructure.Clients
{
    internal interface IMicrosoftGraphClient
    {
        Task<Guid> CreateGroup(CreateO365GroupRequest groupRequest);
        Task<(Guid GroupId, Guid OperationId)> CreateTeamFromGroup(CreateTeamFromGroupRequest teamFromGroupRequest);
        Task ResolveAsyncTeamOperation(Guid teamId, Guid operationId);
        Task<bool> GroupWithMailNicknameExists(string mailNickname);
    }
}
