/*
 * Reads identity data for the approval flow from a principal repository and a roles service. The
 * requester's manager becomes an approver, or null when none is known. Members of role id 1 in a
 * tenant become a list of approvers. A user record becomes an immutable UserDetails, or null when
 * the record or its Guid is missing.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using MivaVex.Point.Approvals.Domain.ApprovalRequests;
using MivaVex.Point.Approvals.Domain.Tenants;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.DTO.Users;

namespace MivaVex.Point.Approvals.Infrastructure.Clients.Identity;

internal class IdentityClient: IIdentityClient
{
    private readonly IPrincipalRepository _principalRepository;
    private readonly IPointRolesService _pointRolesService;
    
    public IdentityClient(IPrincipalRepository principalRepository, IPointRolesService pointRolesService)
    {
        _principalRepository = principalRepository;
        _pointRolesService = pointRolesService;
    }
    
    public async Task<ApproverId> FindRequesterManager(RequesterId requesterId)
    {
        // The repository is queried with a one-item list. The returned map is then read by the
        // requester's id as its key.
        var managerIds = await _principalRepository.GetManagerIdsForPrincipalIds(new List<int> { requesterId.Value });

        // An empty map returns null. A map entry whose manager value is null also returns null.
        if (managerIds.Count > 0)
        {
            int? idValue = managerIds.First(x => x.Key == requesterId.Value).Value;
            return idValue == null ? null : ApproverId.Of((int) idValue);
        }

        return null;
    }

    public async Task<IEnumerable<ApproverId>> GetPointAdminApprovers(TenantId tenantId)
    {
        // Role id 1 is requested, and the same key 1 indexes the returned map of role members.
        var pointAdmins =
            (await _pointRolesService.GetRoleMembers(new List<int> {1},tenantId.Value))[1];
        // ToList materialises the projection once, so callers can enumerate the result again
        // without repeating the select.
        return pointAdmins
            .Select(x => ApproverId.Of(x.PrincipalID))
            .ToList();
    }

    public async Task<UserDetails> GetUserDetails(RequesterId requesterId)
    {
        var userDto = await _principalRepository.GetUser(requesterId.Value);
        // The DTO's Guid is nullable. This check is what makes the cast to System.Guid below
        // succeed.
        if (userDto == null || userDto.Guid == null)
        {
            return null;
        }
        
        return new UserDetails(userDto.Id, (System.Guid)userDto.Guid, userDto.DisplayName, userDto.Email);
    }
}

/// <summary>
/// Values are set only in the constructor and have no setters, so an instance cannot change after
/// creation.
/// </summary>
internal class UserDetails
{
    public int PrincipalId { get; }
    public System.Guid UserAadId { get; }
    public string DisplayName { get; }
    public string Email { get; }

    public UserDetails(int principalId, System.Guid userAadId, string displayName, string email)
    {
        PrincipalId = principalId;
        UserAadId = userAadId;
        DisplayName = displayName;
        Email = email;
    }
}
