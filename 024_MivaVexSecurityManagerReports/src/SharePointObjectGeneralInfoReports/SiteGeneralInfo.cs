/*
 * Builds the general-info row for one SharePoint site and picks the report columns that fit that
 * site. getSharePointObjectInfo blocks on an async path that reads the tenant from the current
 * filters and narrows the user's site permissions to the object's connected site. It then loads
 * that site and resolves who archived or deleted it, and hands off by site type to one of four
 * builders. Each builder fills the shared fields through populateBaseSiteInfo, then adds its own
 * owner or admin data and the IsCurrentUserOwner flag. The load stores the site's type and state
 * in fields, and generateReportColumnDefinitions reads them, so the columns only match the site
 * once that load has run.
 */
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Providers.Logging;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels.SiteGeneralInfoViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.HelperModels;
using MivaVex.SecurityManager.Business.Tasks;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Reports.SharePointObjectGeneralInfoReports
{
    /// <summary>
    /// Registers this report under the SiteGeneralInfo report type with the display name "Site
    /// General Info".
    /// </summary>
    [ReportDescriptor(ReportTypeEnum.SiteGeneralInfo, "Site General Info", "")]
    public class SiteGeneralInfo : SharePointObjectGeneralInfoBase<SiteGeneralInfoViewModel>
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly IUnifiedGroupsRepository _unifiedGroupsRepository;
        private readonly AutoMapper.IMapper _mapper;

        /// <summary>
        /// Set by getSharePointObjectInfoAsync and read by generateReportColumnDefinitions. Until a
        /// site has been loaded it holds the enum's default value.
        /// </summary>
        private SiteTypeEnum SiteType;
        /// <summary>
        /// Set alongside SiteType. appendStateBasedColumns reads it to decide whether archived or
        /// deleted columns are added.
        /// </summary>
        private SiteStateEnum SiteState;
        /// <summary>
        /// Assigned at the start of every load from the first tenant filter value, which is 0 when
        /// the filter has no values. The builders and populateBaseSiteInfo read it, so they depend
        /// on that assignment running first.
        /// </summary>
        int _tenantId;

        #region Constructor

        /// <summary>
        /// The tenant, SharePoint object and principal repositories go to the base class. The sites
        /// and unified group repositories and the mapper are kept here for the site-specific
        /// lookups.
        /// </summary>
        public SiteGeneralInfo(ITenantRepository tenantRepository, ISitesRepository sitesRepository,
            IUnifiedGroupsRepository unifiedGroupsRepository, ISharePointObjectsRepository sharePointObjectsRepository,
            IPrincipalRepository principalRepository, AutoMapper.IMapper mapper)
            : base(tenantRepository, sharePointObjectsRepository, principalRepository)
        {
            _sitesRepository = sitesRepository;
            _unifiedGroupsRepository = unifiedGroupsRepository;
            _mapper = mapper;
        }

        #endregion


        #region Base Override Methods

        protected override SiteGeneralInfoViewModel getSharePointObjectInfo(SharePointObjectInfo sharePointObject)
        {
            // Runs the async load synchronously because this override returns a plain view model.
            // GetAwaiter().GetResult() rethrows the task's original exception rather than wrapping
            // it in an AggregateException.
            return getSharePointObjectInfoAsync(sharePointObject).GetAwaiter().GetResult();
        }

        private async Task<SiteGeneralInfoViewModel> getSharePointObjectInfoAsync(SharePointObjectInfo sharePointObject)
        {
            // Only the first selected tenant is used, even if the filter holds several.
            _tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            // Narrows the user's site permissions to the single connected site ID, so the site
            // query below is asked only about this object's site.
            PointUserSitePermissions scopedSiteRole = _securityContext.GetSitePermissions(_tenantId).
                    IntersectWith(new List<int> { sharePointObject.ConnectedSiteID });

            var connectedSites =
                await _sitesRepository.GetAllSiteInfosAsync(_tenantId, scopedSiteRole, _cancellationToken);

            // Takes the first returned site. When nothing comes back, because the site is missing
            // or outside the user's scope, an empty view model is returned with no fields filled.
            SiteInfo connectedSite = connectedSites.FirstOrDefault();

            if (connectedSite == null)
                return new SiteGeneralInfoViewModel();

            // Gathers the archiver and deleter IDs so both principals are fetched in one
            // repository call. If the same principal did both, its ID is listed twice.
            List<int> principalIds = new List<int>();

            if (connectedSite.ArchivedById.HasValue)
                principalIds.Add(connectedSite.ArchivedById.Value);

            if (connectedSite.DeletedById.HasValue)
                principalIds.Add(connectedSite.DeletedById.Value);

            List<PrincipalInfo> principalsData = new List<PrincipalInfo>();

            // The principal query is skipped when neither ID is set, leaving principalsData empty.
            if (principalIds.Any())
                principalsData = await _principalRepository.GetAllPrincipals(_tenantId, principalIds, _cancellationToken);

            // Stays null when the site has no archiver ID or the repository returned no principal
            // with that ID. The deleter lookup below follows the same rule.
            PrincipalInfo archivedByPrincipalData = connectedSite.ArchivedById.HasValue ? 
                principalsData.FirstOrDefault(x => x.PrincipalID == connectedSite.ArchivedById.Value) : null;

            PrincipalInfo deletedByPrincipalData = connectedSite.DeletedById.HasValue ? 
                principalsData.FirstOrDefault(x => x.PrincipalID == connectedSite.DeletedById.Value) : null;

            // Saved for column generation, which runs separately from this load.
            SiteType = connectedSite.SiteType;
            SiteState = connectedSite.State;

            // Group, TeamSite and SharedChannel sites share the modern builder. Unknown and any
            // type not listed get an empty base view model, so none of the base fields are filled
            // for them.
            switch (SiteType)
            {
                case SiteTypeEnum.Classic:
                    return await getClassicSiteObjectInfo(sharePointObject, connectedSite, archivedByPrincipalData, deletedByPrincipalData);

                case SiteTypeEnum.Group:
                case SiteTypeEnum.TeamSite:
                case SiteTypeEnum.SharedChannel:
                    return await getModernSiteObjectInfo(sharePointObject, connectedSite, archivedByPrincipalData, deletedByPrincipalData);

                case SiteTypeEnum.OneDrive:
                    return await getOneDriveSiteObjectInfo(sharePointObject, connectedSite, archivedByPrincipalData, deletedByPrincipalData);

                case SiteTypeEnum.PrivateChannel:
                    return await getPrivateChannelSiteObjectInfo(sharePointObject, connectedSite, archivedByPrincipalData, deletedByPrincipalData);

                case SiteTypeEnum.Unknown:
                default:
                    return new SiteGeneralInfoViewModel();
            }

        }

        /// <summary>
        /// Builds a classic site's info: the common fields, the site collection admins split into
        /// the primary owner and the rest, and whether the current user counts as an owner.
        /// </summary>
        private async Task<ClassicSiteGeneralInfoViewModel> getClassicSiteObjectInfo(SharePointObjectInfo sharePointObject, SiteInfo connectedSite,
            PrincipalInfo archivedByPrincipalData, PrincipalInfo deletedByPrincipalData)
        {
            ClassicSiteGeneralInfoViewModel classicSiteInfo = new ClassicSiteGeneralInfoViewModel();

            populateBaseSiteInfo(classicSiteInfo, sharePointObject, connectedSite, archivedByPrincipalData, deletedByPrincipalData);

            // Asks for the admins of just this site by passing a filter that holds only its
            // connected site ID.
            var siteCollectionAdministrators = (await _sitesRepository.GetAdministrators(_tenantId,
                    new FilterValue<int> { sharePointObject.ConnectedSiteID }, cancellationToken: _cancellationToken)).ToList();


            // Null when no admin is marked Primary.
            SiteCollectionAdministratorInfo primaryAdmin = siteCollectionAdministrators.FirstOrDefault(x => x.AdminType == AdminTypeEnum.Primary);

            // Leaves out the primary admin by principal ID. When primaryAdmin is null, every ID
            // differs from null, so all admins are kept. Example: A (Primary), B and C give Admins
            // [B, C].
            classicSiteInfo.Admins = siteCollectionAdministrators.Where(admin => admin.PrincipalID != primaryAdmin?.PrincipalID).Select(admin => _mapper.Map<UserBasicViewModel>(admin)).ToList();

            // OwnerEmail is left unset when there is no primary admin.
            if (primaryAdmin != null)
                classicSiteInfo.OwnerEmail = primaryAdmin.Email;

            // Counts admins whose type is not Primary. For A (Primary), B and C this gives 2,
            // matching the Admins list above.
            classicSiteInfo.AdminCount = siteCollectionAdministrators.Count(x => x.AdminType != AdminTypeEnum.Primary);

            // A user with global write access is marked as owner without checking the admin list.
            // Otherwise the user's ID is compared against every admin, the primary one included.
            if (_securityContext.GetBasePermissions(_tenantId).HasGlobalWriteAccess)
            {
                classicSiteInfo.IsCurrentUserOwner = true;
            }
            else
            {
                UserDto user = _securityContext.GetUser(_tenantId);
                if (siteCollectionAdministrators.Any(x => x.PrincipalID == user.Id))
                {
                    classicSiteInfo.IsCurrentUserOwner = true;
                }
            }

            return classicSiteInfo;
        }

        /// <summary>
        /// Builds a group-connected site's info. The method stops early and returns only the common
        /// fields when no unified group is linked, and stops before owners when the group has no
        /// owners principal.
        /// </summary>
        private async Task<ModernSiteGeneralInfoViewModel> getModernSiteObjectInfo(SharePointObjectInfo sharePointObject, SiteInfo connectedSite, 
            PrincipalInfo archivedByPrincipalData, PrincipalInfo deletedByPrincipalData)
        {
            ModernSiteGeneralInfoViewModel modernSiteInfo = new ModernSiteGeneralInfoViewModel();

            populateBaseSiteInfo(modernSiteInfo, sharePointObject, connectedSite, archivedByPrincipalData, deletedByPrincipalData);

            //Retrieve Group
            int? unifiedGroupId = _unifiedGroupsRepository.GetUnifiedGroupIdByConnectedSiteId(sharePointObject.ConnectedSiteID);

            // No linked group means the view model keeps only the fields filled by
            // populateBaseSiteInfo.
            if (!unifiedGroupId.HasValue)
                return modernSiteInfo;

            // Copies the group's title, database ID and email onto the view model before the
            // owners check, so they are present even when owners are skipped.
            UnifiedGroupData unifiedGroupInfo = await _unifiedGroupsRepository.GetUnifiedGroupByIdAsync(unifiedGroupId.Value, _cancellationToken);
            modernSiteInfo.ConnectedGroup = unifiedGroupInfo.Title;
            modernSiteInfo.DatabaseId = unifiedGroupInfo.ID;
            modernSiteInfo.Email = unifiedGroupInfo.Email;

            // Without an owners principal, GroupOwners and IsCurrentUserOwner are left untouched.
            if (!unifiedGroupInfo.OwnersPrincipalID.HasValue)
                return modernSiteInfo;

            // Narrows the user's group permissions to this one group, then keeps only the
            // memberships flagged as owners.
            PointUserGroupPermissions scopedGroupRole = _securityContext.GetGroupPermissions(_tenantId).
                IntersectWith(new List<int> { unifiedGroupInfo.ID });

            List<UnifiedGroupMembershipInfo> unifiedGroupMemberships = (await _unifiedGroupsRepository.GetUnifiedGroupMembershipsAsync(_tenantId,
                    scopedGroupRole, _cancellationToken)).Where(x => x.IsOwner).ToList();

            //Populate Owners
            modernSiteInfo.GroupOwners = unifiedGroupMemberships.Select(owner => new UserBasicViewModel
            {
                Name = owner.DisplayName,
                DatabaseId = owner.PrincipalId,
                PrincipalType = PrincipalTypeEnum.User
            }).ToList();

            // Same owner rule as the classic builder, but checked against the group owners instead
            // of the site admins.
            if (_securityContext.GetBasePermissions(_tenantId).HasGlobalWriteAccess)
            {
                modernSiteInfo.IsCurrentUserOwner = true;
            }
            else
            {
                UserDto user = _securityContext.GetUser(_tenantId);
                if (unifiedGroupMemberships.Any(x => x.PrincipalId == user.Id))
                {
                    modernSiteInfo.IsCurrentUserOwner = true;
                }
            }

            return modernSiteInfo;
        }
        /// <summary>
        /// Builds a OneDrive site's info, where the primary site admin is shown as the owner along
        /// with that admin's email.
        /// </summary>
        private async Task<OneDriveGeneralInfoViewModel> getOneDriveSiteObjectInfo(SharePointObjectInfo sharePointObject, SiteInfo connectedSite,
            PrincipalInfo archivedByPrincipalData, PrincipalInfo deletedByPrincipalData)
        {
            OneDriveGeneralInfoViewModel oneDriveInfo = new OneDriveGeneralInfoViewModel();

            populateBaseSiteInfo(oneDriveInfo, sharePointObject, connectedSite, archivedByPrincipalData, deletedByPrincipalData);

            //Retrieve Owner (Site Admin)
            var siteCollectionAdministrators = (await _sitesRepository.GetAdministrators(_tenantId,
                new FilterValue<int> { sharePointObject.ConnectedSiteID }, cancellationToken: _cancellationToken)).ToList();

            // Null when no admin is marked Primary, and the null-conditional below then leaves
            // Email null.
            var primaryAdmin = siteCollectionAdministrators.FirstOrDefault(x => x.AdminType == AdminTypeEnum.Primary);

            oneDriveInfo.Owner = _mapper.Map<UserBasicViewModel>(primaryAdmin);
            oneDriveInfo.Email = primaryAdmin?.Email;

            // Global write access makes the user an owner. Otherwise any admin entry with the
            // user's ID counts, not only the primary one.
            if (_securityContext.GetBasePermissions(_tenantId).HasGlobalWriteAccess)
            {
                oneDriveInfo.IsCurrentUserOwner = true;
            }
            else
            {
                UserDto user = _securityContext.GetUser(_tenantId);
                if (siteCollectionAdministrators.Any(x => x.PrincipalID == user.Id))
                {
                    oneDriveInfo.IsCurrentUserOwner = true;
                }
            }

            return oneDriveInfo;
        }

        /// <summary>
        /// Builds a private channel site's info: the common fields, the owner flag, the primary
        /// admin and the related Teams channel.
        /// </summary>
        private async Task<PrivateChannelSiteGeneralInfoViewModel> getPrivateChannelSiteObjectInfo(SharePointObjectInfo sharePointObject, SiteInfo connectedSite, 
            PrincipalInfo archivedByPrincipalData, PrincipalInfo deletedByPrincipalData)
        {
            PrivateChannelSiteGeneralInfoViewModel privateChannelInfo = new PrivateChannelSiteGeneralInfoViewModel();

            populateBaseSiteInfo(privateChannelInfo, sharePointObject, connectedSite, archivedByPrincipalData, deletedByPrincipalData);

            var siteCollectionAdministrators = (await _sitesRepository.GetAdministrators(_tenantId,
                new FilterValue<int> { sharePointObject.ConnectedSiteID }, cancellationToken: _cancellationToken)).ToList();

            var primaryAdmin = siteCollectionAdministrators.FirstOrDefault(x => x.AdminType == AdminTypeEnum.Primary);

            // Same owner rule as the other admin-based builders, using every site admin.
            if (_securityContext.GetBasePermissions(_tenantId).HasGlobalWriteAccess)
            {
                privateChannelInfo.IsCurrentUserOwner = true;
            }
            else
            {
                UserDto user = _securityContext.GetUser(_tenantId);
                if (siteCollectionAdministrators.Any(x => x.PrincipalID == user.Id))
                {
                    privateChannelInfo.IsCurrentUserOwner = true;
                }
            }

            // PrimaryAdmin is mapped only when a Primary admin exists, and is left unset
            // otherwise.
            if(primaryAdmin != null)
                privateChannelInfo.PrimaryAdmin = _mapper.Map<SiteCollectionAdministratorInfo, UserBasicViewModel>(primaryAdmin);

            // The channel is looked up by the site's DatabaseId, not by the connected site ID that
            // the admin query uses.
            TeamChannelData teamPrivateChannelData = await _unifiedGroupsRepository.GetTeamPrivateChannelDataBySiteCollectionIdAsync(
                connectedSite.DatabaseId, _cancellationToken);

            privateChannelInfo.RelatedChannel = _mapper.Map<TeamChannelData, PrivateChannelGeneralInfoViewModel>(teamPrivateChannelData);

            return privateChannelInfo;
        }

        /// <summary>
        /// Fills the fields every site variant shares. It is called first in each builder so the
        /// builder can add its own fields afterwards.
        /// </summary>
        private void populateBaseSiteInfo(SiteGeneralInfoViewModel siteInfo,
            SharePointObjectInfo sharePointObject, SiteInfo connectedSite, PrincipalInfo archivedByPrincipalData, PrincipalInfo deletedByPrincipalData)
        {
            // Fills the generic SharePoint object fields before the site-specific ones.
            populateBaseSharePointObjectInfo(siteInfo, sharePointObject);

            siteInfo.Template = connectedSite.Template;
            siteInfo.State = connectedSite.State;
            siteInfo.ExternalSharingCapability = connectedSite.ExternalSharingCapability;
            siteInfo.SharePointLastActivity = connectedSite.SharePointLastActivity;
            siteInfo.ExchangeLastActivity = connectedSite.ExchangeLastActivity;
            siteInfo.TeamsLastActivity = connectedSite.TeamsLastActivity;
            siteInfo.YammerLastActivity = connectedSite.YammerLastActivity;
            siteInfo.KeepUntilDate = connectedSite.KeepUntilDate;
            siteInfo.ArchivedOn = connectedSite.ArchivedOn;
            // ArchivedBy and DeletedBy stay null when the principal was not resolved during the
            // load.
            siteInfo.ArchivedBy = archivedByPrincipalData != null ? _mapper.Map<PrincipalInfo, UserBasicViewModel>(archivedByPrincipalData) : null;
            siteInfo.DeletedBy = deletedByPrincipalData != null ? _mapper.Map<PrincipalInfo, UserBasicViewModel>(deletedByPrincipalData) : null;
            siteInfo.DeletedOn = connectedSite.TimeDeleted;

            // Works out the permissions-review actions for a one-site list, then takes the actions
            // for this site by its DatabaseId.
            PermissionsReviewActionsResult permissionsReviewActionsResult =
                new PermissionsReviewActionHelper(_securityContext).GetRowActions(_tenantId, new List<SiteInfo> { connectedSite });

            siteInfo.PermissionsReviewActions = permissionsReviewActionsResult.GetActionsBySiteId(connectedSite.DatabaseId);
        }

        /// <summary>
        /// Picks the view model type whose columns fit the site type from the most recent load.
        /// Types not listed fall back to the base site model.
        /// </summary>
        protected override List<ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            List<ColumnDefinition> columnDefinitions;
            switch (SiteType)
            {
                case SiteTypeEnum.Classic:
                    columnDefinitions =  base.generateReportColumnDefinitions(typeof(ClassicSiteGeneralInfoViewModel));
                    break;
                case SiteTypeEnum.Group:
                case SiteTypeEnum.TeamSite:
                case SiteTypeEnum.SharedChannel:
                    columnDefinitions = base.generateReportColumnDefinitions(typeof(ModernSiteGeneralInfoViewModel));
                    break;
                case SiteTypeEnum.OneDrive:
                    columnDefinitions = base.generateReportColumnDefinitions(typeof(OneDriveGeneralInfoViewModel));
                    break;
                case SiteTypeEnum.PrivateChannel:
                    columnDefinitions = base.generateReportColumnDefinitions(typeof(PrivateChannelSiteGeneralInfoViewModel));
                    break;
                default:
                    columnDefinitions =  base.generateReportColumnDefinitions(typeof(SiteGeneralInfoViewModel));
                    break;
            }

            // Adds extra columns that depend on the site state after the type-based columns.
            return appendStateBasedColumns(columnDefinitions);
        }

        /// <summary>
        /// Adds the archived-site columns for Archived and the deleted-site columns for both
        /// deleted states. Other states add nothing. The list passed in is changed in place and
        /// returned.
        /// </summary>
        private List<ColumnDefinition> appendStateBasedColumns(List<ColumnDefinition> columnDefinitions)
        {
            switch (SiteState)
            {
                case SiteStateEnum.Archived:
                    columnDefinitions.AddRange(base.generateReportColumnDefinitions(typeof(SiteGeneralInfoArchivedSiteAdditionalModel)));
                    break;
                case SiteStateEnum.DeletedPreArchive:
                case SiteStateEnum.DeletedPostArchive:
                    columnDefinitions.AddRange(base.generateReportColumnDefinitions(typeof(SiteGeneralInfoDeletedSiteAdditionalModel)));
                    break;
            }

            return columnDefinitions;
        }

        #endregion
    }
}
