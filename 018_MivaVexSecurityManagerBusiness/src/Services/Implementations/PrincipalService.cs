/*
 * Sits on the principal and tenant repositories to resolve users and groups within one tenant.
 * People-picker entries are mapped to table-type rows and ensured in a single repository call.
 * Login names resolve to ids or principal records in case-insensitive dictionaries. External users
 * are found by rewriting each address into a guest login under the tenant's initial domain, then
 * keying the matches back by the caller's original strings. Group members come back as top-level
 * users, each carrying its direct children.
 */
namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using AutoMapper;
    using Base.DataTypes;
    using Base.DTO.Principal;
    using Base.Interfaces.Repositories;
    using Base.RepositoryDataTypes.Principal;
    using Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
    using Base.SaaSComponents;
    using Business.Models.GridViewModels.UserViewModels;
    using Services.Contracts;
    using Services.Models;

    public class PrincipalService : IPrincipalService
    {
        private readonly ITenantRepository _tenantRepository;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IMapper _mapper;

        public PrincipalService(ITenantRepository tenantRepository, IPrincipalRepository principalRepository, IMapper mapper)
        {
            _tenantRepository = tenantRepository;
            _principalRepository = principalRepository;
            _mapper = mapper;
        }

        public async Task<EnsuredPrincipalsResult> EnsurePeoplePickerPrincipals(int tenantId,
            List<PeoplePickerPrincipalDTO> principals)
        {
            await new SynchronizationContextRemover();

            // The projection is lazy: each entry is mapped only when the repository enumerates it,
            // and mapped again on every further enumeration.
            var ensurePrincipals = principals.Select(p => _mapper.Map<PeoplePickerPrincipalDTO, EnsurePrincipalTableTypeDTO>(p));

            var ensuredPrincipals = await _principalRepository.EnsurePrincipals(tenantId, ensurePrincipals);

            // Both the caller's original list and the repository's ensured rows go into the
            // result.
            return new EnsuredPrincipalsResult(principals, ensuredPrincipals);
        }

        public Task<List<PrincipalInfo>> GetAllPrincipals(int tenantId, List<int> principalIds)
        {
            // Passing CancellationToken.None means this lookup cannot be cancelled.
            return _principalRepository.GetAllPrincipals(tenantId, principalIds, CancellationToken.None);
        }

        public async Task<IEnumerable<UserBasicViewModel>> GetGroupMembers(int tenantId, int groupId, CancellationToken cancellationToken)
        {
            // Users come back as a flat list in which ParentID points at another entry of the same
            // list.
            var groupUsers = await _principalRepository.GetUsersInGroupDeepRecursive(tenantId, groupId, cancellationToken);
            var viewModels = new List<UserBasicViewModel>();

            // Entries without a ParentID form the top level, sorted by name.
            viewModels.AddRange(groupUsers.Where(x => !x.ParentID.HasValue)
                                            .OrderBy(x => x.Name)
                                            .Select(_mapper.Map<UserBasicViewModel>));

            var groupedUsers = groupUsers.Where(x => x.ParentID.HasValue).GroupBy(x => x.ParentID.Value);

            foreach (var group in groupedUsers)
            {
                // Only top-level entries are searched, matched on the mapped DatabaseId, so
                // nesting is one level deep. With A having no parent, B under A and C under B, A
                // gets B as an inner user and C appears nowhere.
                var parent = viewModels.FirstOrDefault(x => x.DatabaseId == group.Key);
                if (parent != null)
                {
                    // Assigned per parent group, so a parent's inner users are exactly its
                    // children, sorted by name.
                    parent.InnerUsers = group.OrderBy(x => x.Name).Select(_mapper.Map<UserBasicViewModel>).ToList();
                }
            }

            return viewModels;
        }

        public async Task<Dictionary<string, int>> GetPrincipalIdsForUsernames(int tenantId, List<string> usernamesList)
        {
            // An empty list returns early without a query; a null list throws inside Any.
            if (!usernamesList.Any())
                return new Dictionary<string, int>();

            var principals = await _principalRepository.GetPrincipalsByLoginNames(tenantId, usernamesList);
            // Keys compare ignoring case, and the first principal returned for a name wins. If
            // "Alice" and "ALICE" both come back, only the first is kept.
            var result = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in principals)
                if (!result.ContainsKey(p.Name))
                    result.Add(p.Name, p.PrincipalID);

            return result;
        }

        public async Task<Dictionary<string, PrincipalInfo>> GetPrincipalsForUsernames(int tenantId, List<string> usernamesList)
        {
            if (!usernamesList.Any())
                return new Dictionary<string, PrincipalInfo>();

            var principals = await _principalRepository.GetPrincipalsByLoginNames(tenantId, usernamesList);
            // The same ignore-case, first-wins rule as the id lookup, but the whole principal
            // record is kept.
            var result = new Dictionary<string, PrincipalInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var p in principals)
                if (!result.ContainsKey(p.Name))
                    result.Add(p.Name, p);

            return result;
        }

        public async Task<Dictionary<string, PrincipalInfo>> GetPrincipalsForExternalUsernames(int tenantId, List<string> externalUsernameList)
        {
            if (!externalUsernameList.Any())
                return new Dictionary<string, PrincipalInfo>();

            // The tenant is fetched synchronously; only its InitialDomain is used, as the suffix
            // of each guest login.
            var tenant = _tenantRepository.GetTenantById(tenantId);
            // This map uses the default case-sensitive comparer, so duplicate inputs collapse to
            // one entry but inputs differing only in case stay separate.
            var externalUsernameReverseMap = new Dictionary<string, string>();
            foreach (var eu in externalUsernameList)
            {
                externalUsernameReverseMap[eu.Replace('@', '_') + "#EXT#@" + tenant.InitialDomain] = eu;
            }

            // One lookup covers every built login, reusing the ignore-case, first-wins rules of
            // GetPrincipalsForUsernames.
            var result = await GetPrincipalsForUsernames(tenantId, externalUsernameReverseMap.Keys.ToList());

            // Keyed by the caller's original strings, so results line up with the input list.
            var pList = new Dictionary<string, PrincipalInfo>();
            foreach (var kvp in externalUsernameReverseMap)
            {
                // The lookup result is case-insensitive, so a principal whose stored name differs
                // from the built login only in case is still found here.
                if (result.ContainsKey(kvp.Key))
                {
                    // Inputs with no matching principal are left out of the result rather than
                    // mapped to null.
                    pList[kvp.Value] = result[kvp.Key];
                }
            }
 
            return pList;
        }

        public Task<IEnumerable<GroupInfo>> GetSpecialSecurityGroups(int tenantId, CancellationToken cancellationToken)
        {
            return _principalRepository.GetSpecialSecurityGroups(tenantId, cancellationToken);
        }

        public Task<IEnumerable<SecurityGroupUserInfo>> GetSecurityGroupsPrincipalsByPrincipalId(int tenantId, List<int> securityGroupIds)
        {
            return _principalRepository.GetSecurityGroupsPrincipalsByPrincipalId(tenantId, securityGroupIds);
        }

        public Task<IEnumerable<SecurityGroupUserInfo>> GetSecurityGroupsPrincipals(int tenantId, IEnumerable<Guid> secGroupIds)
        {
            return _principalRepository.GetSecurityGroupsPrincipals(tenantId, secGroupIds);
        }
    }
}
