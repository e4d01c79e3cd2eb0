/*
 * Builds the External Users grid report for one SharePoint object selected in the filters.
 * loadDataInternal looks up the object and its connected site collection and stores the site in
 * _siteInfo, which every mapped row later reads. For a root web, the repository's site-collection
 * external-user list is mapped directly. For any other object, the role assignments on every
 * permission scope in the object's structure are gathered. External users come both from direct
 * user assignments and from expanding the non-user principals into their members.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Filters;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Global;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.ExternallySharedReports
{
    [ReportDescriptor(ReportTypeEnum.ExternalUsers, "External Users", "")]
    public class ExternalUsersReport : ReportBase<ExternalUsersViewModel, IEnumerable<ExternalUsersViewModel>>
    {
        private readonly IPrincipalRepository _principalRepository;
        private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
        private readonly ISitesRepository _sitesRepository;
        private readonly IMapper _mapper;
        /// <summary>
        /// Set by loadDataInternal before either calculation runs, and read by updateViewModel and
        /// the AfterMap callbacks, so those callbacks depend on it already being loaded.
        /// </summary>
        private SiteInfoLite _siteInfo;

        public ExternalUsersReport(ITenantRepository tenantRepository,
            IPrincipalRepository principalRepository,
            ISharePointObjectsRepository sharePointObjectsRepository,
            ISitesRepository sitesRepository,
            IMapper mapper)
            : base(tenantRepository)
        {
            _principalRepository = principalRepository;
            _sharePointObjectsRepository = sharePointObjectsRepository;
            _sitesRepository = sitesRepository;
            _mapper = mapper;
            ReportSettings.ControlType = ReportControlTypeEnum.Grid;
        }

        protected override async Task<IEnumerable<ExternalUsersViewModel>> loadDataInternal()
        {
            // Only the first selected object ID is used; with no selection, FirstOrDefault gives
            // 0.
            var id = _currentFilters.GetFilterValue<int>(BuiltinFilters.SharePointObjectsFilter).FirstOrDefault();
            var sharePointObject = await _sharePointObjectsRepository.GetSharePointObjectByIdAsync(id, _cancellationToken);
            // A missing object gives a null result rather than an empty list.
            if (sharePointObject == null)
                return null;
            _siteInfo = await _sitesRepository.GetConnectedSiteCollectionByDbId(sharePointObject.ConnectedSiteID, _cancellationToken);

            // Root webs take the site-wide query with GetActions(true, ...), while other objects
            // take the scoped path with GetActions(false, ...).
            if (sharePointObject.IsRootWeb)
            {
                return await calculateStatsForEntireSite(sharePointObject);
            }

            return await calculateStatsForObjectWithChildren(sharePointObject);
        }

        private async Task<IEnumerable<ExternalUsersViewModel>> calculateStatsForEntireSite(SharePointObjectInfo sharePointObject)
        {
            // The Select is deferred, so mapping and the AfterMap callbacks run only when the
            // caller enumerates the result, still reading _siteInfo at that point.
            return (await _principalRepository.GetSiteCollectionExternalUsersAsync(sharePointObject.TenantID, sharePointObject.ConnectedSiteID, _cancellationToken))
                .Select(r =>
                    _mapper.Map<UserInfo, ExternalUsersViewModel>(r, opt => opt.AfterMap((src, dest) =>
                    {
                        // Every row records the site collection's Guid in AuditItem and gets the
                        // site fields filled in by updateViewModel.
                        dest.Actions = ActionsHelper.GetActions(true, ReportType);
                        dest.AuditItem.Add(_siteInfo.Guid.ToString());
                        updateViewModel(dest);
                    })));
        }

        private async Task<IEnumerable<ExternalUsersViewModel>> calculateStatsForObjectWithChildren(SharePointObjectInfo sharePointObject)
        {
            List<int> selectedIds = new List<int> { sharePointObject.ID };
            var allContents = await _sharePointObjectsRepository
                .GetMappedStructureAsync(sharePointObject.TenantID, selectedIds, ContentLevelDisplayEnum.AllObjects, _cancellationToken);
            // The entry under key -1 is used only as an existence check; if it is empty, the
            // report returns null.
            var spObjects = allContents[-1];

            if (spObjects.Count == 0)
                return null; //IF NOT FOUND

            // Permission scopes are collected from every entry in the mapped structure, and the
            // HashSet keeps each scope ID only once even when objects share a scope.
            var permScopeIds = new HashSet<int>();
            foreach (var all in allContents)
            {
                foreach (var r in all.Value)
                {
                    permScopeIds.Add(r.PermissionScopeID);
                }
            }

            List<SpObjectPermission> spObjsPerms = new List<SpObjectPermission>();
            var allSelectedFilter = new FilterValue<int> { IsAllSelected = true };
            // With no scopes, no role assignments are requested and spObjsPerms stays empty. Every
            // criteria filter is passed as all-selected.
            if (permScopeIds.Any())
            {
                spObjsPerms = (await _sharePointObjectsRepository
                         .GetRoleAssignmentsForScopeIdsAsync(sharePointObject.TenantID, permScopeIds.ToArray(), allSelectedFilter, allSelectedFilter, allSelectedFilter,
                             allSelectedFilter, _cancellationToken)).ToList();
            }

            // The set drops an entry only when the view model's equality treats it as equal to one
            // already added.
            var externalUsers = new HashSet<ExternalUsersViewModel>();
            //Fill users
            var directUserIds = new HashSet<int>();
            foreach (var r in spObjsPerms)
            {
                // Directly assigned users are added only when ExternalUser is true; a null flag
                // counts as not external.
                if (r.PrincipalTypeID == (int)PrincipalTypeEnum.User)
                {
                    if (r.ExternalUser == true)
                        externalUsers.Add(_mapper.Map<SpObjectPermission, ExternalUsersViewModel>(r, opt => opt.AfterMap((src, dest) =>
                        {
                            dest.Actions = ActionsHelper.GetActions(false, ReportType);
                            dest.AuditItem.Add(_siteInfo.Guid.ToString());
                            updateViewModel(dest);
                        })));
                }
                else //ADS, AD Groups, SP Groups
                {
                    // Every non-user principal ID is collected so its members can be loaded in one
                    // call below.
                    directUserIds.Add(r.PrincipalID);
                }
            }

            var groupMembers = await _principalRepository
                .GetGroupMembers(sharePointObject.TenantID, directUserIds.ToArray(), allSelectedFilter, allSelectedFilter, _cancellationToken);

            foreach (var member in groupMembers)
            {
                // Only user members with a ParentID are considered, and of those only ones flagged
                // external are added.
                if (member.ParentID != null && member.PrincipalType == PrincipalTypeEnum.User)
                {
                    if (member.ExternalUser == true)
                        externalUsers.Add(_mapper.Map<PrincipalInfo, ExternalUsersViewModel>(member, opt => opt.AfterMap((src, dest) =>
                        {
                            dest.Actions = ActionsHelper.GetActions(false, ReportType);
                            dest.AuditItem.Add(_siteInfo.Guid.ToString());
                            updateViewModel(dest);
                        })));
                }
            }

            return externalUsers;
        }

        /// <summary>
        /// Copies the site name, database ID and type from _siteInfo onto a row, so _siteInfo must
        /// be non-null whenever rows are mapped.
        /// </summary>
        private void updateViewModel(ExternalUsersViewModel dest)
        {
            dest.SiteName = _siteInfo.SiteName;
            dest.SiteID = _siteInfo.DatabaseId;
            dest.SiteType = _siteInfo.SiteType;
        }
    }
}
