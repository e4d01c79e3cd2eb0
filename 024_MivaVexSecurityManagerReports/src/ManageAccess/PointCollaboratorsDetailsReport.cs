/*
 * Builds the grid rows showing each site one chosen user can reach in one tenant, and the role
 * through which they reach it. The user's site permissions come from a security context. Site
 * details, admin membership and Full Control role ids are then fetched in parallel. Sites where
 * the user is an administrator get their labels from populateAdminPermissions. Other sites appear
 * only when the AllowFullControl option is on and the user has a Full Control assignment on the
 * site's SharePoint object; getFullControlGivenThroughPermissions labels these. Rows are then
 * sorted by site kind and name.
 */
using AutoMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.Reports.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.ManageAccess;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.ManageAccess;
using MivaVex.SecurityManager.Business.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.ManageAccess
{
    [ReportSecurity(PointRBSBasePermissionsEnum.ManageAccess)]
    [ReportDescriptor(ReportTypeEnum.MivaVexPointCollaboratorDetails, "MivaVex Point Collaborator Details", SelectionType = GridSelectionTypeEnum.None)]
    public class PointCollaboratorsDetailsReport : ReportBase<PointCollaboratorsDetailsGridViewModel, IEnumerable<PointCollaboratorsDetailsGridViewModel>>
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly IPrincipalRepository _principalRepository;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly IGlobalOptionsService _globalOptionsService;

        public PointCollaboratorsDetailsReport(ITenantRepository tenantRepository, ISitesRepository sitesRepository, IPrincipalRepository principalRepository, IPointSecurityContextFactory pointSecurityContextFactory,IGlobalOptionsService globalOptionsService) : base(tenantRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
            _sitesRepository = sitesRepository;
            _principalRepository = principalRepository;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _globalOptionsService = globalOptionsService;
        }

        protected override async Task<IEnumerable<PointCollaboratorsDetailsGridViewModel>> loadDataInternal()
        {
            // Each filter may hold several values, but only the first is used, and an empty filter
            // gives 0.
            int principalId = _currentFilters.GetFilterValue<int>(BuiltinFilters.PrincipalsFilter).FirstOrDefault();
            int tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            // get the selected user's permissions
            var user = await _principalRepository.GetUser(principalId);
            // Permissions are resolved for the selected user rather than the caller, by building a
            // security context from that user's Guid and name.
            var userPermissions = _pointSecurityContextFactory.CreateSecurityContext(new PointUser(user.Guid) { UserName = user.Name }).GetSitePermissions(tenantId);

            // A null id list becomes an empty list, so the later queries and the mapping loop
            // always get a collection.
            List<int> selectedSiteIds = userPermissions.DatabaseIdsWithPermissions?.ToList() ?? new List<int>();

            // if the user has no site access, return an empty list
            if (!userPermissions.HasPerSiteAccess || !userPermissions.HasAnyPermission)
            {
                return new List<PointCollaboratorsDetailsGridViewModel>();
            }

            var principalsIds = new List<int>() { principalId };

            // The three repository queries start together and are awaited as one below, so reading
            // Result afterwards does not block.
            var siteInfosTask = _sitesRepository.GetAllSiteInfosAsync(tenantId, userPermissions, _cancellationToken);
            var siteAdminsMapTask = _sitesRepository.CheckIfUsersAreAdministrators(tenantId, selectedSiteIds, principalsIds, _cancellationToken);
            // Full Control role ids are looked up for the first accessible site only, and that set
            // filters the assignments for every site; with no site ids the id passed is 0.
            var fullControlSPIDTask = _sitesRepository.GetFullControlSharePointSiteRolesBySiteId(selectedSiteIds.FirstOrDefault(), _cancellationToken);

            await Task.WhenAll(siteAdminsMapTask, siteInfosTask, fullControlSPIDTask);

            var siteAdminsResult = siteAdminsMapTask.Result;            

            // Keyed by DatabaseId for lookups in the mapper; a repeated DatabaseId would make
            // ToDictionary throw.
            var siteInfosMap = siteInfosTask.Result.ToDictionary(s => s.DatabaseId, s => s);

            // Stays null when AllowFullControl is off, and then only sites where the user is an
            // administrator produce rows.
            List<UserPermissionAssignment> fullControlAssignements = null;
            var rootOptionEnabled = await _globalOptionsService.GetOption_Bool(OptionIDEnum.AllowFullControl);
            if (rootOptionEnabled)
            {
                var fullControlSiteRoleIds = fullControlSPIDTask.Result.Select(role => role.SpId).ToList();

                // Sites where the user is an administrator are left out of this query, because
                // those rows are labelled from the admin result instead.
                var scopeIds = selectedSiteIds.Where(id => !siteAdminsResult.IsUserAdmin(id, principalId));

                fullControlAssignements =
                    (await _principalRepository.GetUserPermissionAssignments(tenantId, new FilterValue<int>(scopeIds.ToArray()),
                        principalId, _cancellationToken, fullControlSiteRoleIds)).ToList();
            }
            

            // Ordering by a bool puts false before true: ordinary sites come first, then group
            // sites, then personal sites, each group by name. For example, a personal site A, a
            // group B and a root C come out as C, B, A.
            var result = mapToPointCollaboratorNodes(principalId, selectedSiteIds, siteInfosMap, siteAdminsResult, fullControlAssignements)
                .OrderBy(x => x.SiteType == SiteTypeEnum.Personal)
                .ThenBy(x => x.SiteType.IsGroup())                
                .ThenBy(x => x.Name);

            return result;
        }

        /// <summary>
        /// Runs lazily through yield return, so the work happens when the result is enumerated. A
        /// site id with no entry in siteMap is skipped. A non-admin site with no SharePoint object
        /// id, or with no assignments list, yields no row.
        /// </summary>
        private IEnumerable<PointCollaboratorsDetailsGridViewModel> mapToPointCollaboratorNodes(int principalId, IEnumerable<int> siteIdsWhereUserHasAccess, Dictionary<int, SiteInfo> siteMap,
            CheckUsersAreAdministratorsResult administratorsResult, List<UserPermissionAssignment> fullControlAssignements)
        {
            foreach (var siteId in siteIdsWhereUserHasAccess)
            {
                SiteInfo? siteInfo = null;

                if (!siteMap.ContainsKey(siteId))
                {
                    continue;
                }
                else
                {
                    siteInfo = siteMap[siteId];
                }

                var node = new PointCollaboratorsDetailsGridViewModel()
                {
                    Name = siteInfo.SiteName,
                    DatabaseId = siteId,
                    SiteType = siteInfo.SiteType
                };

                // If user is a Site Administrator populate the correct permission Owner/Member/Admin 
                if (administratorsResult.IsUserAdmin(siteId, principalId))
                {
                    populateAdminPermissions(node, administratorsResult);

                    yield return node;
                }
                else if (siteInfo.SharePointObjectID.HasValue && fullControlAssignements != null)
                {
                    // Keeps only the assignments whose scope is this site's SharePoint object. If
                    // none remain, the helper returns null and the site gets no row.
                    var assignesOnRootWeb = fullControlAssignements
                      .Where(ass => ass.ScopeID == siteInfo.SharePointObjectID)
                      .ToList();

                    var fullControlGivenThroughLabel = getFullControlGivenThroughPermissions(principalId, assignesOnRootWeb);

                    if (fullControlGivenThroughLabel == null)
                    {
                        continue;
                    }

                    node.PermissionRoles = "Full Control";
                    node.GivenThrough = fullControlGivenThroughLabel;

                    yield return node;
                }

            }
        }

        /// <summary>
        /// Returns null for an empty list, so the caller can drop the site; otherwise it joins the
        /// distinct labels. For example, one direct assignment and two through a group named
        /// Members give "Given Directly, Members".
        /// </summary>
        private string? getFullControlGivenThroughPermissions(int principalId, List<UserPermissionAssignment> fullControlPermissionsOnRootWeb)
        {
            string mergeListDistinct(List<string> inputValues)
            {
                if (inputValues.Count == 0) return "";
                return string.Join(", ", inputValues.Distinct().ToArray());
            }

            if (fullControlPermissionsOnRootWeb.Any())
            {
                List<string> givenThroughValuesCollection = new();

                foreach (var permission in fullControlPermissionsOnRootWeb)
                {
                    // An assignment counts as direct when it names the user, or when its negated
                    // sharing link kind id equals the user id. A kind id of -7 matches principal
                    // 7; a null kind id becomes 0.
                    var givenDirectly = permission.PrincipalID == principalId || -(permission.GroupSharingLinkKindID ?? 0) == principalId;
                    givenThroughValuesCollection.Add(givenDirectly ? "Given Directly" : permission.DisplayName);
                }

                return mergeListDistinct(givenThroughValuesCollection);
            }

            return null;
        }

        /// <summary>
        /// Sets the role and source labels for a site where the user is an administrator; for
        /// non-personal sites, whether the user is the site's only admin picks between two roles.
        /// </summary>
        private void populateAdminPermissions(PointCollaboratorsDetailsGridViewModel node,
            CheckUsersAreAdministratorsResult adminsMap)
        {
            // If it's a personal site ignore the adminsMap (some owner of the SharePoint might belong to this personal site)
            if (node.SiteType == SiteTypeEnum.Personal)
            {
                node.IsOnlySiteAdmin = false;
                node.PermissionRoles = UserRoleTypeEnum.Owner.GetDescription();
                // The site type is Personal in this branch, so GivenThrough resolves to Owners.
                node.GivenThrough = SiteTypeEnum.Root == node.SiteType ? "Site Admins" : "Owners";
                return;
            }

            // this is a root web or Group
            bool isOnlySiteAdmin = adminsMap.HasSiteOnlyOneAdmin(node.DatabaseId);
            node.IsOnlySiteAdmin = isOnlySiteAdmin;
            // On unified group sites a sole admin is shown as GroupOwner and otherwise as Member;
            // on other sites a sole admin is SiteCollAdmin and otherwise Owner.
            node.PermissionRoles = node.SiteType.IsUnifiedGroup() ? (isOnlySiteAdmin ? UserRoleTypeEnum.GroupOwner.GetDescription() : UserRoleTypeEnum.Member.GetDescription()) :
                isOnlySiteAdmin ? UserRoleTypeEnum.SiteCollAdmin.GetDescription() : UserRoleTypeEnum.Owner.GetDescription();
            // Root sites are labelled Site Admins, and every other site type Owners.
            node.GivenThrough = SiteTypeEnum.Root == node.SiteType ? "Site Admins" : "Owners";
        }
    }
}
