/*
 * Builds a one-row details report for the group picked by the tenant and group filters.
 * loadDataInternal reads the group and maps it to the grid model. When the group is not active, it
 * adds archive and deletion details from the group's connected site. It then sets the current-user
 * owner flag and attaches permissions-review actions for that site. The group's state is kept in a
 * field so that column generation can add the archived or deleted columns that match it, which
 * depends on loadDataInternal having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.HelperModels;
using MivaVex.SecurityManager.Business.Tasks;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.GroupsAndTeamsReports
{
    [ReportDescriptor(
          ReportTypeEnum.GroupsDetailsInfoReport
        , "Group Details Info")]
    public class GroupsDetailsInfoReport : ReportBase<GroupDetailsGridViewModel, IEnumerable<GroupDetailsGridViewModel>>
    {
        private readonly IUnifiedGroupsRepository _groupsRepository;
        private readonly IMapper _mapper;
        private readonly ISitesRepository _sitesRepository;
        private readonly IPrincipalRepository _principalRepository;
        /// <summary>
        /// Written by loadDataInternal and read by appendStateBasedColumns; while it is still
        /// NotDefined (before any load, or when the group was not found) no state-based columns are
        /// added.
        /// </summary>
        private SecurityManager.Base.Enums.SiteStateEnum _siteState = SecurityManager.Base.Enums.SiteStateEnum.NotDefined;


        public GroupsDetailsInfoReport(ITenantRepository tenantRepository, IUnifiedGroupsRepository unifiedGroupsRepository, ISitesRepository sitesRepository, IPrincipalRepository principalRepository, IMapper mapper) : base(tenantRepository)
        {
            _groupsRepository = unifiedGroupsRepository;
            _mapper = mapper;
            _sitesRepository = sitesRepository;
            _principalRepository = principalRepository;
            registerFilter(BuiltinFilters.TenantsFilter);
            ReportSettings.ControlType = ReportControlTypeEnum.GridDetails;

        }

        protected override async Task<IEnumerable<GroupDetailsGridViewModel>> loadDataInternal()
        {
            // FirstOrDefault takes the first selected value, or 0 when the filter holds none, so
            // only one tenant and one group are used even if more are selected.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();
            var groupId = _currentFilters.GetFilterValue<int>(BuiltinFilters.GroupsFilter).FirstOrDefault();

            var group = await _groupsRepository.GetUnifiedGroupByIdAsync(groupId, _cancellationToken);
            if (group == null)
            {
                // A missing group yields null rather than an empty list, so no row is produced.
                return null;
            }

            _siteState = group.State;
            var result = _mapper.Map<GroupDetailsGridViewModel>(group);

            // Any state other than Active, such as Archived, Suspended or Recycled, fetches extra
            // details, but only when there is a connected site id to look them up by.
            if (group.State != SecurityManager.Base.Enums.SiteStateEnum.Active)
            {
                if (group.ConnectedSiteCollectionID != null)
                {
                    result = await addArchivedAndDeletedData(result, tenantId, group.ConnectedSiteCollectionID.Value);
                }
            }

            #region Get Review Task Owners

            // Users with global write access on the tenant count as owners without any membership
            // query; anyone else counts as an owner only if an owner membership of this group
            // carries their principal id.
            if (_securityContext.GetBasePermissions(tenantId).HasGlobalWriteAccess)
            {
                result.IsCurrentUserOwner = true;
            }
            else
            {
                var user = _securityContext.GetUser(tenantId);
                var groupsPermissions = _securityContext.GetGroupPermissions(tenantId).IntersectWith(new[] { groupId });
                var memberships = await _groupsRepository.GetUnifiedGroupMembershipsAsync(tenantId, groupsPermissions, _cancellationToken);
                // Only this group's memberships are read, when the user may see it.
                if (memberships.Where(x=>x.IsOwner).Any(x => x.PrincipalId == user.Id))
                {
                    result.IsCurrentUserOwner = true;
                }
            }


            #endregion

            #region Get allowed actions

            var permissionReviewHelper = new PermissionsReviewActionHelper(_securityContext);
            // Actions are built for this single group and then picked out by its connected site
            // id; without a site id the model gets no review actions.
            var permissionReviewAllowedActions = permissionReviewHelper.GetRowActions(tenantId, new[] { group });

            if (result.ConnectedSiteDatabaseId != null)
            {
                result.PermissionsReviewActions = permissionReviewAllowedActions.GetActionsBySiteId(result.ConnectedSiteDatabaseId.Value);
            }

            #endregion
            // Wrapped in a one-item list to fit the report's enumerable data type.
            return new List<GroupDetailsGridViewModel>() { result };
        }

        /// <summary>
        /// Looks up the connected site by database id and fills both the deleted and the archived
        /// fields, whatever the group's state. The archiver and deleter ids are gathered first so
        /// that both principals come from one repository call, and no call is made when neither id
        /// is set. For example, ArchivedById 5 and DeletedById null give the list [5]: ArchivedBy
        /// is mapped from principal 5 and DeletedBy stays null.
        /// </summary>
        private async Task<GroupDetailsGridViewModel> addArchivedAndDeletedData(GroupDetailsGridViewModel model, int tenantId, int siteId)
        {
            var connectedSite = await _sitesRepository.GetConnectedSiteCollectionByDbId(siteId, _cancellationToken);
            var principalIds = new List<int>();
            if (connectedSite.ArchivedById != null)
            {
                principalIds.Add(connectedSite.ArchivedById.Value);
            }

            if (connectedSite.DeletedById != null)
            {
                principalIds.Add(connectedSite.DeletedById.Value);
            }

            var principals = new List<SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalInfo>();
            if (principalIds.Any())
            {
                principals = await _principalRepository.GetAllPrincipals(tenantId, principalIds, _cancellationToken);
            }

            model.DeletedOn = connectedSite.TimeDeleted;
            // If no loaded principal has the matching id, FirstOrDefault passes null to the
            // mapper.
            model.DeletedBy = connectedSite.DeletedById != null ? _mapper.Map<UserBasicViewModel>(principals.FirstOrDefault(x => x.PrincipalID == connectedSite.DeletedById.Value)) : null;
            model.ArchivedOn = connectedSite.ArchivedOn;
            model.ArchivedBy = connectedSite.ArchivedById != null ? _mapper.Map<UserBasicViewModel>(principals.FirstOrDefault(x => x.PrincipalID == connectedSite.ArchivedById.Value)) : null;

            return model;
        }

        protected override List<SecurityManager.Base.Reports.ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            // Builds the default columns first, then adds the columns for the state recorded by
            // the last load.
            var defaultReportColumns = base.generateReportColumnDefinitions();
            return appendStateBasedColumns(defaultReportColumns);
        }

        private List<SecurityManager.Base.Reports.ColumnDefinition> appendStateBasedColumns(List<SecurityManager.Base.Reports.ColumnDefinition> columnDefinitions)
        {
            // Archived adds the archived-site columns, while Suspended and Recycled share the
            // deleted-site columns; any other state, including Active, adds nothing.
            switch (_siteState)
            {
                case SecurityManager.Base.Enums.SiteStateEnum.Archived:
                    columnDefinitions.AddRange(base.generateReportColumnDefinitions(typeof(SiteGeneralInfoArchivedSiteAdditionalModel)));
                    break;
                case SecurityManager.Base.Enums.SiteStateEnum.Suspended:
                case SecurityManager.Base.Enums.SiteStateEnum.Recycled:
                    columnDefinitions.AddRange(base.generateReportColumnDefinitions(typeof(SiteGeneralInfoDeletedSiteAdditionalModel)));
                    break;
            }

            return columnDefinitions;
        }

    }
}
