/*
 * Works out which principals should resolve a policy violation by combining up to three sources,
 * each selected by a flag in the policy options: the direct managers of the affected users, a
 * fixed list of resolver ids from the options, and the tenant's point administrators. The ids from
 * all selected sources are merged and returned without duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Policies;
using MivaVex.SecurityManager.Business.Policies.Interfaces;

namespace MivaVex.SecurityManager.Business.Policies
{
    public class PolicyResolversService : IPolicyResolversService
    {
        /// <summary>
        /// Role id whose members are treated as point administrators by GetPointAdmins.
        /// </summary>
        private const int FullControlRoleId = 1;

        private readonly IPrincipalRepository _principalRepository;
        private readonly IPointRolesService _pointRolesService;

        public PolicyResolversService(IPrincipalRepository principalRepository,
                                      IPointRolesService pointRolesService)
        {
            _principalRepository = principalRepository;
            _pointRolesService = pointRolesService;
        }

        /// <summary>
        /// Each flag set in ResolversTypes adds its ids in turn. For example, users 5 and 6 with
        /// managers 10 and none, plus specific resolvers 10 and 12, yield 10 and 12 after Distinct.
        /// </summary>
        public async Task<IEnumerable<int>> GetPolicyViolationResolversIdsFromOptions(int tenantId, PolicyOptions policyOptions, IEnumerable<int> userIds)
        {
            var resolversIds = new List<int>();

            if (policyOptions.ResolversTypes.HasFlag(ResolversTypeEnum.DirectManager))
            {
                var managers = await _principalRepository.GetManagerIdsForPrincipalIds(userIds);
                resolversIds.AddRange(managers.Values
                    .Where(managerId => managerId != null)
                    .Select(id => id.Value));

                // The list can only be empty here when none of the users has a manager, so the
                // fallback ids apply just to that case.
                if (resolversIds.IsNullOrEmpty())
                {
                    resolversIds.AddRange(policyOptions.FallbackResolversIds);
                }
            }

            if (policyOptions.ResolversTypes.HasFlag(ResolversTypeEnum.SolutionAdmin))
            {
                resolversIds.AddRange(policyOptions.SpecificResolversIds);
            }

            if (policyOptions.ResolversTypes.HasFlag(ResolversTypeEnum.PointAdmin))
            {
                resolversIds.AddRange(await GetPointAdmins(tenantId));
            }

            return resolversIds.Distinct().ToList();
        }

        public async Task<IEnumerable<int>> GetPointAdmins(int tenantId)
        {
            var rolesDict = await _pointRolesService.GetRoleMembers(new List<int> {FullControlRoleId}, tenantId);
            var members = rolesDict[FullControlRoleId];
            return members.Select(x => x.PrincipalID).ToList();
        }
    }
}
