/*
 * Builds the flat list of one tenant's security groups for a grid. It reads the selected tenant
 * and the caller's AAD group permission flag, then asks the repository for overview rows. It
 * clears the deleted flag on a fixed set of special groups before filtering, so those groups are
 * kept. Rows still marked deleted are dropped, and the rest are sorted by display name and mapped
 * to grid rows.
 */
using AutoMapper;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SecurityGroup;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(ReportTypeEnum.Groups_OverviewSecurityGroups_v2, "All Security Groups")]
    public class SecurityGroupOverviewReport : ReportBase<SecurityGroupGridViewModel, IEnumerable<SecurityGroupGridViewModel>>
    {
        private readonly ISecurityGroupsRepository _securityGroupsRepository;
        /// <summary>
        /// Exact names of groups that must be listed even when the repository marks them deleted.
        /// </summary>
        private readonly HashSet<string> specialSecurityGroupsExactName = new HashSet<string>(){"c:0(.s|true", "NT AUTHORITY\\authenticated users", "Everyone", "c:0!.s|windows"};
        /// <summary>
        /// Any group whose name starts with this prefix is treated like the exact-name special
        /// groups.
        /// </summary>
        private readonly string specialSecurityGroupStartsWithName = "c:0-.f|rolemanager|spo-grid-all-users";

        public SecurityGroupOverviewReport(ITenantRepository tenantRepository,
            ISecurityGroupsRepository securityGroupsRepository,
            IMapper mapper
        ) : base(tenantRepository)
        {
            _securityGroupsRepository = securityGroupsRepository;
            registerFilter(BuiltinFilters.TenantsFilter);
            ReportSettings.ControlType = ReportControlTypeEnum.Tenant;
        }

        protected override async Task<IEnumerable<SecurityGroupGridViewModel>> loadDataInternal()
        {
            // Only the first selected tenant is used; if no tenant is selected, FirstOrDefault
            // yields 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter, false).FirstOrDefault();
            var isPointAzureAppUserGroupPermission = _securityContext.GetAadGroupPermissions(tenantId);

            var securityOverview = await _securityGroupsRepository.GetSecurityGroupsOverviewData(tenantId, isPointAzureAppUserGroupPermission, _cancellationToken);
            // This has to run before the filter below, because it changes IsDeleted on the same
            // row objects the filter then reads.
            updateDeletedStateSpecialSecurityGroups(securityOverview);
            // A null IsDeleted counts as not deleted, so only rows explicitly set to true are
            // removed. The query is deferred and runs when the caller enumerates the result.
            return securityOverview.Where(x => x.IsDeleted != true)
                .OrderBy(x => x.DisplayName)
                .Select((x,index) => new SecurityGroupGridViewModel {DatabaseId = x.PrincipalID, DisplayName = x.DisplayName, Name = x.Name, GroupType = x.Type ?? SecurityGroupTypeEnum.Unknown, PrincipalID = x.PrincipalID});
        }

        private void updateDeletedStateSpecialSecurityGroups(IEnumerable<SecurityGroupOverviewData> securityOverview)
        {
            // A row matches if its name is in the exact-name set or starts with the special
            // prefix.
            foreach (var searchResult in securityOverview.Where(x=> specialSecurityGroupsExactName.Contains(x.Name) || x.Name.StartsWith(specialSecurityGroupStartsWithName)))
            {
                searchResult.IsDeleted = false;
            }
        }
    }

}
