/*
 * Registers AutoMapper maps that turn site data-layer records into site info objects, and site
 * info objects into grid, tree, preview and loading-state view models. The profile holds no state:
 * all maps are declared once in the constructor and are used through whatever mapper configuration
 * loads this profile. Data flows in two stages, first from ConnectedSiteCollection to SiteInfo or
 * SiteInfoLite, then from SiteInfo or SiteInfoBase to the UI models. Members without an explicit
 * rule are matched by AutoMapper's name convention.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Analytics;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Cleanup;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.LoadingStateService;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.AutomatedWorkflows;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    /// <summary>
    /// Profile subclass, so AutoMapper can pick up these map definitions when the mapper
    /// configuration is built.
    /// </summary>
    public class SiteProfile : Profile
    {
        /// <summary>
        /// Each CreateMap call registers one source-to-destination pair, and every ForMember
        /// overrides the name-based matching for one destination member.
        /// </summary>
        public SiteProfile()
        {
            // Maps a stored site collection to the full site model, renaming database columns to
            // model properties; a missing SiteGuid becomes the type's default value rather than
            // null.
            CreateMap<DataLayer.ConnectedSiteCollection, SiteInfo>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(source => source.ID))
                .ForMember(dest => dest.Guid, opt => opt.MapFrom(source => source.SiteGuid.GetValueOrDefault()))
                .ForMember(dest => dest.SiteName, opt => opt.MapFrom(source => source.Name))
                .ForMember(dest => dest.TenantId, opt => opt.MapFrom(source => source.TenantID))
                .ForMember(dest => dest.TimeCreated, opt => opt.MapFrom(source => source.CreatedOn))
                .ForMember(dest => dest.TimeDeleted, opt => opt.MapFrom(source => source.DeletedOn))
                .ForMember(dest => dest.SharePointObjectID, opt => opt.MapFrom(source => source.RootWebSPObjectID))
                .ForMember(dest => dest.LastRefreshTime, opt => opt.MapFrom(source => source.LastSyncExecutedOn))
                .ForMember(dest => dest.ExternalSharingCapability, opt => opt.MapFrom(source => (ExternalSharingCapabilityEnum?)source.ExternalSharingCapability))
                .ForMember(dest => dest.GroupDatabaseId, opt => opt.MapFrom(source => source.ConnectedUnifiedGroups.FirstOrDefault().ID))
                .ForMember(dest => dest.SiteType, opt => opt.MapFrom(source => source.Type))
                .ForMember(dest => dest.KeptById, opt => opt.MapFrom(source => source.KeptByPrincipalID))
                .ForMember(dest => dest.ArchivedById, opt => opt.MapFrom(source => source.ArchivedByPrincipalID))
                .ForMember(dest => dest.DeletedById, opt => opt.MapFrom(source => source.DeletedByPrincipalID))
                .ForMember(dest => dest.ExternalUsersCount, opt => opt.MapFrom(source => source.ConnectedSiteCollectionMetrics != null ? (int?)source.ConnectedSiteCollectionMetrics.NumberOfExteranalUsers : null));

            // Copies the SiteInfo rules member by member except ExternalUsersCount, so a change to
            // one of the two maps usually needs the same change here.
            CreateMap<DataLayer.ConnectedSiteCollection, SiteInfoLite>()
              .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(source => source.ID))
              .ForMember(dest => dest.Guid, opt => opt.MapFrom(source => source.SiteGuid.GetValueOrDefault()))
              .ForMember(dest => dest.SiteName, opt => opt.MapFrom(source => source.Name))
              .ForMember(dest => dest.TenantId, opt => opt.MapFrom(source => source.TenantID))
              .ForMember(dest => dest.TimeCreated, opt => opt.MapFrom(source => source.CreatedOn))
              .ForMember(dest => dest.TimeDeleted, opt => opt.MapFrom(source => source.DeletedOn))
              .ForMember(dest => dest.SharePointObjectID, opt => opt.MapFrom(source => source.RootWebSPObjectID))
              .ForMember(dest => dest.LastRefreshTime, opt => opt.MapFrom(source => source.LastSyncExecutedOn))
              .ForMember(dest => dest.ExternalSharingCapability, opt => opt.MapFrom(source => (ExternalSharingCapabilityEnum?)source.ExternalSharingCapability))
              .ForMember(dest => dest.GroupDatabaseId, opt => opt.MapFrom(source => source.ConnectedUnifiedGroups.FirstOrDefault().ID))
              .ForMember(dest => dest.SiteType, opt => opt.MapFrom(source => source.Type))
              .ForMember(dest => dest.KeptById, opt => opt.MapFrom(source => source.KeptByPrincipalID))
              .ForMember(dest => dest.ArchivedById, opt => opt.MapFrom(source => source.ArchivedByPrincipalID))
              .ForMember(dest => dest.DeletedById, opt => opt.MapFrom(source => source.DeletedByPrincipalID));

            // Works purely by name convention; members of SiteInfo that SiteInfoLite lacks are
            // dropped.
            CreateMap<SiteInfo, SiteInfoLite>();

            CreateMap<AllSitesAnalytics, AllSitesAnalyticsGridViewModel>();

            CreateMap<BaseSpObjectTreeNode, SiteContentTreeViewModel>();

            // Presents a whole site as its root web node in a tree: IsRootWeb is forced true,
            // HasUniqueRoleAssignments false, and the type is fixed to Web, whatever the source
            // holds.
            CreateMap<SiteInfoBase, SharePointObjectNode>()
                .ForMember(dest => dest.IsRootWeb, opt => opt.MapFrom(src => true))
                .ForMember(dest => dest.HasUniqueRoleAssignments, opt => opt.MapFrom(src => false))
                .ForMember(dest => dest.ID, opt => opt.MapFrom(src => src.SharePointObjectID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.SiteName))
                .ForMember(dest => dest.SiteID, opt => opt.MapFrom(src => src.DatabaseId))
                .ForMember(dest => dest.TenantID, opt => opt.MapFrom(src => src.TenantId))
                .ForMember(dest => dest.SharePointObjectTypeID, opt => opt.MapFrom(src => SharePointObjectTypeEnum.Web));


            CreateMap<SiteInfo, SiteOverviewGridViewModel>()
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SiteCollection))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.SiteName))
                .ForMember(dest => dest.IsGroupConnected, opt => opt.MapFrom(src => src.SiteType.IsUnifiedGroup()))
                .ForMember(dest => dest.RelativeUrl, opt => opt.MapFrom(src => UrlUtilities.GetRelativeUrl(src.Url)))
                .ForMember(dest => dest.StorageUsed, opt => opt.MapFrom(src => src.StorageUsedMB* Math.Pow(1024, 2)))
                .ForMember(dest => dest.DeletedOn, opt => opt.MapFrom(src => src.TimeDeleted))
                .ForMember(dest => dest.CreatedOn, opt => opt.MapFrom(src => src.TimeCreated))
                .ForMember(dest => dest.LastModified, opt => opt.MapFrom(src => src.ModifiedOn))
                .ForMember(dest => dest.ExternalSharingState, opt => opt.MapFrom(src => src.ExternalSharingCapability == null ? "" : src.ExternalSharingCapability.GetDescription()))
                .ForMember(dest => dest.ExchangeLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.ExchangeLastActivity, src.SiteType != SiteTypeEnum.RootOrSubSite)))
                .ForMember(dest => dest.SharePointLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.SharePointLastActivity)))
                .ForMember(dest => dest.YammerLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.YammerLastActivity, src.SiteType.IsYammer())))
                .ForMember(dest => dest.TeamsLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.TeamsLastActivity, src.SiteType.IsTeam())))
                .ForMember(dest => dest.ArchivedBy, opt => opt.MapFrom(src => src.ArchivedByDisplayName))
                .ForMember(dest => dest.DeletedBy, opt => opt.MapFrom(src => src.DeletedByDisplayName))
                .ForMember(dest => dest.DeletedByPrincipalId, opt => opt.MapFrom(src => src.DeletedById))
                .ForMember(dest => dest.ArchivedByPrincipalId, opt => opt.MapFrom(src => src.ArchivedById))
                .ForMember(dest => dest.StorageWarningLevel, opt => opt.MapFrom(src => src.StorageWarningThresholdMB * Math.Pow(1024, 2)))
                .ForMember(dest => dest.StorageLimit, opt => opt.MapFrom(src => src.StorageMaxThresholdMB * Math.Pow(1024, 2)))
                .ForMember(dest => dest.ExternalUsers, opt => opt.MapFrom(src => src.ExternalUsersCount));

            // IncludeBase reuses every rule of the SiteInfo-to-SiteOverviewGridViewModel map, so
            // edits to that map also change this grid.
            CreateMap<SiteInfo, ApplyPolicyOnSiteGridViewModel>()
               .IncludeBase<SiteInfo, SiteOverviewGridViewModel>();

            CreateMap<InactiveContentDto, InactiveContentReportGridViewModel>();

            CreateMap<SiteInfo, SiteInfoBase>();

            // DatabaseId fills both DatabaseId and SiteId. The
            // InactiveContentTargetingPreviewViewModel map below has the same rules, so the two
            // are usually kept in step.
            CreateMap<SiteInfo, PermissionsReviewPreviewViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.DatabaseId))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.SiteName))
                .ForMember(dest => dest.SiteId, opt => opt.MapFrom(src => src.DatabaseId))
                .ForMember(dest => dest.SiteUrl, opt => opt.MapFrom(src => src.Url))
                .ForMember(dest => dest.RelativeUrl, opt => opt.MapFrom(src => UrlUtilities.GetRelativeUrl(src.Url)))
                .ForMember(dest => dest.ExternalSharingState, opt => opt.MapFrom(src => src.ExternalSharingCapability == null ? "" : src.ExternalSharingCapability.GetDescription()))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SiteCollection))
                .ForMember(dest => dest.SiteType, opt => opt.MapFrom(src => src.SiteType));

            // Flattens nullable values for the loading-state service: a missing SharePointObjectID
            // becomes 0.
            CreateMap<SiteInfo, SiteLoadingStateInfo>()
                    .ForMember(dest => dest.SharePointObjectId, opt => opt.MapFrom(src => src.SharePointObjectID.HasValue ? src.SharePointObjectID.Value : 0))
                    .ForMember(dest => dest.SiteUrl, opt => opt.MapFrom(src => src.Url))
                    .ForMember(dest => dest.LastCrawlStatus, opt => opt.MapFrom(src => src.LastCrawlStatus.HasValue
                        ? (LastCrawlStatusEnum)src.LastCrawlStatus.Value
                        : LastCrawlStatusEnum.NotStarted));

            // Same member rules as the permissions-review preview: the site URL goes to both
            // SiteUrl and, shortened by UrlUtilities.GetRelativeUrl, RelativeUrl.
            CreateMap<SiteInfo, InactiveContentTargetingPreviewViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.DatabaseId))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.SiteName))
                .ForMember(dest => dest.SiteId, opt => opt.MapFrom(src => src.DatabaseId))
                .ForMember(dest => dest.SiteUrl, opt => opt.MapFrom(src => src.Url))
                .ForMember(dest => dest.RelativeUrl, opt => opt.MapFrom(src => UrlUtilities.GetRelativeUrl(src.Url)))
                .ForMember(dest => dest.ExternalSharingState, opt => opt.MapFrom(src => src.ExternalSharingCapability == null ? "" : src.ExternalSharingCapability.GetDescription()))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SiteCollection))
                .ForMember(dest => dest.SiteType, opt => opt.MapFrom(src => src.SiteType));

            // Orphaned-site rows rename SiteId and SiteUrl and mark every row as a site collection
            // entity.
            CreateMap<OrphanedSiteData, OrphanedResourcesGridViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.SiteId))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.SiteName))
                .ForMember(dest => dest.SiteType, opt => opt.MapFrom(src => src.SiteType))
                .ForMember(dest => dest.Url, opt => opt.MapFrom(src => src.SiteUrl))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SiteCollection))
                .ForMember(dest => dest.BlockedAdmins, opt => opt.MapFrom(src => new List<UserBasicViewModel>()));

            // Accepts any SiteInfoBase, so SiteInfo instances map too. The site URL becomes
            // SiteCollectionUrl, and the entity type is fixed to SiteCollection.
            CreateMap<SiteInfoBase, SharePointGroupsViewModel>()
                      .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SiteCollection))
                      .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.SiteName))
                      .ForMember(dest => dest.SiteCollectionUrl, opt => opt.MapFrom(src => src.Url));
        }
    }
}
