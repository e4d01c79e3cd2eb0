/*
 * Declares principal lookups for a tenant. It ensures people-picker entries exist, fetches
 * principals by ids or usernames, reads group members and special security groups, and resolves
 * security group members either by integer principal id or by Guid. Every member is asynchronous
 * and takes a tenant id.
 */
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Services.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IPrincipalService
    {
        Task<EnsuredPrincipalsResult> EnsurePeoplePickerPrincipals(int tenantId, List<Base.DTO.Principal.PeoplePickerPrincipalDTO> principals);
        Task<List<PrincipalInfo>> GetAllPrincipals(int tenantId, List<int> principalIds);
        Task<IEnumerable<UserBasicViewModel>> GetGroupMembers(int tenantId, int groupId, CancellationToken cancellationToken);
        /// <summary>
        /// Maps each username string to an integer id, whereas GetPrincipalsForUsernames maps the
        /// same kind of key to a full PrincipalInfo.
        /// </summary>
        Task<Dictionary<string, int>> GetPrincipalIdsForUsernames(int tenantId, List<string> usernamesList);
        Task<Dictionary<string, PrincipalInfo>> GetPrincipalsForUsernames(int tenantId, List<string> usernamesList);
        Task<Dictionary<string, PrincipalInfo>> GetPrincipalsForExternalUsernames(int tenantId, List<string> externalUsernameList);
        Task<IEnumerable<GroupInfo>> GetSpecialSecurityGroups(int tenantId, CancellationToken cancellationToken);
        Task<IEnumerable<SecurityGroupUserInfo>> GetSecurityGroupsPrincipalsByPrincipalId(int tenantId, List<int> securityGroupIds);
        Task<IEnumerable<SecurityGroupUserInfo>> GetSecurityGroupsPrincipals(int tenantId, IEnumerable<Guid> secGroupIds);
    }
}
