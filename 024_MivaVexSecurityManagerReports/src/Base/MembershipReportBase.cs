/*
 * Base for grid reports over unified group memberships. It reads the tenant and the selected
 * groups from the current filters and fetches membership rows from the unified groups repository
 * for the permitted groups. It then hands those rows to the subclass's mapping method to build the
 * report data.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.Filters;

namespace MivaVex.SecurityManager.Reports.Base
{
    public abstract class MembershipReportBase<TViewModel, TReportData> : ReportBase<TViewModel, TReportData>
        where TViewModel : GridRowData, new()
    {
        protected readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        protected readonly IMapper _mapper;

        protected MembershipReportBase(ITenantRepository tenantRepository, IUnifiedGroupsRepository unifiedGroupsRepository, IMapper mapper) : base(tenantRepository)
        {
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _mapper = mapper;
        }

        /// <summary>
        /// Subclasses turn the raw membership rows into the report's data shape. It is called once
        /// per load with whatever the repository returned.
        /// </summary>
        protected abstract TReportData mapRepositoryDataToViewModel(IEnumerable<UnifiedGroupMembershipInfo> repositoryData);

        protected override async Task<TReportData> loadDataInternal()
        {
            // FirstOrDefault yields 0 when no tenant is selected, so the queries below then run
            // for tenant id 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var selectedGroupIds = _currentFilters.GetFilterValue<int>(BuiltinFilters.GroupsFilter);
            var groupPermissions = _securityContext.GetGroupPermissions(tenantId).IntersectWith(selectedGroupIds);

            var repositoryData = await _unifiedGroupsRepository.GetUnifiedGroupMembershipsAsync(tenantId, groupPermissions, _cancellationToken);

            return mapRepositoryDataToViewModel(repositoryData);
        }
    }
}
