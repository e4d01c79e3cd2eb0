/*
 * Base for reports that show the principals holding one point role as a tree. loadRbsRolesData
 * reads the tenant from the filters and creates a fresh SecurityGroupMembersCache for it. It then
 * fetches the role's direct members, fills the cache with the members of each non-user principal,
 * and maps the principals to sorted tree nodes that carry actions and last-login times. Derived
 * reports then pass those nodes to resolveGroupMembers, which reads the cache to nest each group's
 * members beneath it recursively. It must run after loadRbsRolesData, because that call creates
 * the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Helpers.Union;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Business.Models.CustomModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.ManageAccess;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.ViewModels.ViewModels.ManageAccess;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.ManageAccess
{
    /// <summary>
    /// Base report generator meant for users that have direct role assignments on-point level. Note that this doesn't deal with user role backup reports.
    /// If implementing role backup reports please make a new base report class.
    /// </summary>
    public abstract class PointUsersBaseReport<TViewModel, TReportData> : ReportBase<TViewModel, TReportData> where TViewModel : class
    {
        #region Fields and Constructor
        /// <summary>
        /// Protected so derived reports can call it themselves, as they do to load last login times
        /// before building the tree.
        /// </summary>
        protected readonly IPrincipalRepository _principalRepository;
        private readonly IPointRolesService _pointRolesService;
        private readonly IMapper _mapper;

        /// <summary>
        /// Replaced on every loadRbsRolesData call and null before the first one, so
        /// resolveGroupMembers depends on that call having run.
        /// </summary>
        private SecurityGroupMembersCache _securityGroupMembersCache;

        // helper readonly strings
        private readonly string GIVEN_DIRECTLY_LABEL = "Given Directly";

        /// <summary>
        /// Only the tenant repository goes to ReportBase; the other dependencies are kept for
        /// building and resolving the tree.
        /// </summary>
        protected PointUsersBaseReport(IPointRolesService pointRolesService, ITenantRepository tenantRepository, IPrincipalRepository principalRepository, IMapper mapper) : base(tenantRepository)
        {
            _principalRepository = principalRepository;
            _pointRolesService = pointRolesService;
            _mapper = mapper;
        }

        #endregion

        #region Generation Methods

        /// <summary>
        /// Retrieve users and resolve group members. Please note that for non service-account users we are only grabbing the roles
        /// generated directly on-point, any role or permission backup is managed separately.
        /// </summary>
        protected virtual async Task<List<PointUsersTreeViewModel>> loadRbsRolesData(PointRBSDefaultRolesEnum rbsRole, Dictionary<int, System.DateTime> loginTimes)
        {
            // get user and groups that have access to point
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            _securityGroupMembersCache = new SecurityGroupMembersCache(tenantId, _principalRepository);
            var roleMembers = await _pointRolesService.GetRootPointRoleMembers(new List<int> { (int)rbsRole }, tenantId);
            // A role with no entry in the returned dictionary gives an empty tree rather than an
            // error.
            if (!roleMembers.ContainsKey((int)rbsRole) || !roleMembers.TryGetValue((int)rbsRole, out var directUsersAndGroups))
                return new List<PointUsersTreeViewModel>();

            // Users have no members, so only the remaining principals get their members resolved
            var idsToResolveMembers = directUsersAndGroups.Where(u => u.PrincipalType != PrincipalTypeEnum.User).Select(u => u.PrincipalID);

            //cache group members so we can resolve when necessary
            await _securityGroupMembersCache.PopulateCache(idsToResolveMembers);

            // The AfterMap step runs once on the whole mapped sequence and fills each node's
            // actions and last login before sorting. Sort keys are User 1, ServiceAccount 2, AAD
            // groups with a connected site 3, anything else 4, then Name, so a user "Zoe" still
            // precedes a group "Admins".
            var nodesList = _mapper.Map<IEnumerable<PrincipalInfo>, IEnumerable<PointUsersTreeViewModel>>(directUsersAndGroups, opt =>
            {
                opt.AfterMap((src, dest) =>
                {
                    dest.ForEach(pointUser =>
                    {
                        pointUser.Actions = ActionsHelper.GetActions(pointUser, ReportType);

                        // Login times are keyed by DatabaseId; a principal with no entry gets null
                        // rather than a default date.
                        pointUser.LastLoginToPoint = loginTimes.TryGetValue(pointUser.DatabaseId, out var loginTime)
                            ? (System.DateTime?)loginTime
                            : null;
                    });
                });
            })
            .OrderBy(x =>
                x.PrincipalType == PrincipalTypeEnum.User ? 1 :
                x.PrincipalType == PrincipalTypeEnum.ServiceAccount ? 2 :
                x.PrincipalType.IsAadGroupWithConnectedSiteType() ? 3 : 4) // SA and users on top
                .ThenBy(x => x.Name)
                .ToList();

            return nodesList;
        }

        /// <summary>
        /// Walks the nodes depth-first and attaches each non-user's cached members as sorted
        /// children. depth starts at 32 and drops by one per level, so group nesting that loops
        /// back on itself stops after 32 levels instead of recursing without end.
        /// </summary>
        protected void resolveGroupMembers(List<PointUsersTreeViewModel> nodes, Dictionary<int, System.DateTime> loginTimes, int depth = 32)
        {
            if (depth == 0) return;

            foreach (var node in nodes)
            {
                // Do not attempt to resolve user accounts
                if (node.PrincipalType == PrincipalTypeEnum.User)
                {
                    continue;
                }

                // Every non-user node reaches this lookup, service accounts included, and the call
                // blocks until the cached members are returned.
                var resolvedMembers = _securityGroupMembersCache.GetSecurityGroupMembers(node.DatabaseId).GetAwaiter().GetResult();

                if (resolvedMembers.Any())
                {
                    var resolvedMemberTreeModels = _mapper.Map<IEnumerable<PrincipalInfo>, IEnumerable<PointUsersTreeViewModel>>(resolvedMembers, opt =>
                    {
                        opt.AfterMap((src, dest) =>
                        {
                            dest.ForEach(member => {
                                // A member of a group granted directly is credited to that group's
                                // name, and deeper members inherit the same value; for example,
                                // members of directly granted "Admins" get "Admins", and so do
                                // members of their own subgroups.
                                member.GivenThrough = node.GivenThrough == GIVEN_DIRECTLY_LABEL ? node.Name : node.GivenThrough;

                                member.LastLoginToPoint = loginTimes.TryGetValue(member.DatabaseId, out var loginTime) 
                                    ? (System.DateTime?)loginTime 
                                    : null;
                            });
                        });
                    })
                        .OrderBy(x => x.Name)
                        .ToList();
                    // Members are resolved before they are attached, and with one less level of
                    // depth, so each subtree is complete when it is added under its node.
                    resolveGroupMembers(resolvedMemberTreeModels, loginTimes, depth - 1);
                    node.Children.AddRange(resolvedMemberTreeModels);
                }
            }
        }
        #endregion
    }
}
