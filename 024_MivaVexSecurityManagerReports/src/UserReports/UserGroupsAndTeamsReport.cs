/*
 * Builds a grid of the groups and teams one principal owns or belongs to, for the tenant and
 * principal chosen in the current filters. loadDataInternal reads the first value of each filter
 * and passes both to getUnifiedGroupTabData. That method returns an empty list when the principal
 * is not found. Otherwise it adds owned groups first, then memberships whose group GUID is not
 * among the owned ones, so a group the user both owns and joins is not listed twice. The combined
 * rows are sorted by group name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using MivaVex.Standard.Extensions;

namespace MivaVex.SecurityManager.Reports.UserReports
{
    [ReportDescriptor(ReportTypeEnum.UserGroupsAndTeamsReport, "Microsoft Teams & Group Memberships", "")]
    public class UserGroupsAndTeamsReport : ReportBase<UserUnifiedGroupsGridViewModel, IEnumerable<UserUnifiedGroupsGridViewModel>>
    {
        /// <summary>
        /// Supplies the principal lookup, the group memberships and the group ownerships used to
        /// build the rows.
        /// </summary>
        private readonly IPrincipalRepository _principalRepository;

        public UserGroupsAndTeamsReport(ITenantRepository tenantRepository, IPrincipalRepository principalRepository) : base(tenantRepository)
        {
            _principalRepository = principalRepository;
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;

            registerFilter(BuiltinFilters.SiteCollectionsFilter);
            registerFilter(BuiltinFilters.PrincipalsFilter);
        }

        protected override async Task<IEnumerable<UserUnifiedGroupsGridViewModel>> loadDataInternal()
        {
            // FirstOrDefault gives 0 when a filter has no value, and only the first selected value
            // is used.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var principalId = _currentFilters.GetFilterValue<int>(BuiltinFilters.PrincipalsFilter).FirstOrDefault();

            return await getUnifiedGroupTabData(tenantId, principalId);
        }

        private async Task<IEnumerable<UserUnifiedGroupsGridViewModel>> getUnifiedGroupTabData(int tenantId, int principalId)
        {
            var gridData = new List<UserUnifiedGroupsGridViewModel>();

            // Looks up just the selected principal; its DisplayName and Name are copied onto every
            // row, so a missing principal ends the report with no rows.
            var principals = await _principalRepository.GetAllPrincipals(tenantId, new List<int> { principalId }, _cancellationToken);
            var principal = principals.FirstOrDefault();

            if (principal == null)
            {
                return gridData;
            }

            var groupMemberships = await _principalRepository.GetPrincipalGroupMemberships(principalId, _cancellationToken);
            var ownedGroupsWithTeams = await _principalRepository.GetPrincipalGroupOwnerships(principalId, _cancellationToken);
            // GUIDs of owned groups, so the member pass below can drop already-listed groups with
            // a set lookup.
            var ownerGuids = new HashSet<Guid>(ownedGroupsWithTeams.Select(m => m.GroupGuid));

            // Owned groups
            gridData.AddRange(ownedGroupsWithTeams.Select(x =>
            {
                // A SiteType value marks the group as team-backed: such rows use UnifiedGroupID as
                // DatabaseId and the Teams entity type, others use PrincipalID and SecurityGroup.
                var hasTeam = x.SiteType.HasValue;

                // Example: if group X appears in both ownerships and memberships, its single row
                // keeps the Owner description in Role but gets OwnerAndMember in RoleTypeEnum.
                var result = new UserUnifiedGroupsGridViewModel
                {
                    Name = x.GroupName,
                    Role = UnifiedGroupMemberTypeEnum.Owner.GetDescription(),
                    UnifiedGroupId = x.UnifiedGroupID,
                    PrincipalId = x.PrincipalID,
                    DatabaseId = hasTeam ? x.UnifiedGroupID.Value : x.PrincipalID,
                    EntityType = hasTeam ? EntityTypeEnum.Teams : EntityTypeEnum.SecurityGroup,
                    SiteType = x.SiteType,
                    UserDisplayName = principal.DisplayName,
                    UserEmail = principal.Name,
                    ConnectedSiteCollectionID = x.ConnectedSiteCollectionID,
                    GroupGuid = x.GroupGuid.ToString(),
                    RoleTypeEnum = groupMemberships.Any(m => m.GroupGuid == x.GroupGuid) ? UnifiedGroupMemberTypeEnum.OwnerAndMember : UnifiedGroupMemberTypeEnum.Owner,
                    GroupType = x.GroupType ?? SecurityGroupTypeEnum.StandardSecurityGroup,
                    Email = x.GroupEmail
                };

                // Actions are computed only after the row is fully filled, because GetActions
                // receives the finished row together with the report type.
                result.Actions = ActionsHelper.GetActions(result, ReportType);

                return result;
            }));

            // Member-only memberships
            gridData.AddRange(groupMemberships.Where(m => !ownerGuids.Contains(m.GroupGuid)).Select(x =>
            {
                // Same team test as for owned groups; these rows always get the Member role.
                var hasTeam = x.SiteType.HasValue;

                var result = new UserUnifiedGroupsGridViewModel
                {
                    Name = x.GroupName,
                    Role = UnifiedGroupMemberTypeEnum.Member.GetDescription(),
                    UnifiedGroupId = x.UnifiedGroupID,
                    PrincipalId = x.PrincipalID,
                    DatabaseId = hasTeam ? x.UnifiedGroupID.Value : x.PrincipalID,
                    EntityType = hasTeam ? EntityTypeEnum.Teams : EntityTypeEnum.SecurityGroup,
                    SiteType = x.SiteType,
                    UserDisplayName = principal.DisplayName,
                    UserEmail = principal.Name,
                    ConnectedSiteCollectionID = x.ConnectedSiteCollectionID,
                    GroupGuid = x.GroupGuid.ToString(),
                    RoleTypeEnum = UnifiedGroupMemberTypeEnum.Member,
                    GroupType = x.GroupType ?? SecurityGroupTypeEnum.StandardSecurityGroup,
                    Email = x.GroupEmail
                };

                result.Actions = ActionsHelper.GetActions(result, ReportType);

                return result;
            }));

            // Owned and member rows are interleaved by name in the result, not kept in separate
            // blocks.
            return gridData.OrderBy(x => x.Name);
        }
    }
}
