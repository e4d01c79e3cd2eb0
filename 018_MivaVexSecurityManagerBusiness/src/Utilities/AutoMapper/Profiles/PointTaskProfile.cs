/*
 * Registers AutoMapper conversions from permission review, task and inactive content records into
 * DTOs, and from policy and site DTOs into grid and tree view models. All maps are declared in the
 * constructor and take effect once a mapper configuration includes this profile. Members with
 * matching names copy by convention. Each ForMember call overrides one destination member with a
 * rename, a computed value, an enum cast or a unit conversion.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.AutomatedWorkflows;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks.Policies;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.DataLayer;
using System;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public class PointTaskProfile : Profile
    {
        public PointTaskProfile()
        {
            CreateMap<PermissionsReviewDetailsEntry, PermissionsReviewTaskDetailsViewModel>();
            CreateMap<PermissionsReviewDetailsEntry, GovernanceTaskDetailsViewModel>();
            
            // The flag is true whenever a display name is present, even an empty one, so a null
            // name is the only way to read the review as not yet completed by someone else.
            CreateMap<CompletedSitePermissionsReviewInfo, CompletedSitePermissionsReviewInfoDTO>()
                .ForMember(dest => dest.IsAlreadyCompletedByAnotherUser, opt => opt.MapFrom(src => src.AlreadyCompletedByUserDisplayName != null))
                .ForMember(dest => dest.UserDisplayName, opt => opt.MapFrom(src => src.AlreadyCompletedByUserDisplayName));
            
            CreateMap<PointTask, TaskEntry>();
            
            CreateMap<PermissionsReviewEntry, PermissionReviewTaskDTO>();

            // The stored UTC reminder time is turned into local time of the machine running the
            // mapping, and a missing time stays null rather than becoming a default DateTime.
            CreateMap<PermissionsReviewEntry, GovernancePermissionsReviewDTO>()
                .ForMember(dest => dest.ManualReminderSentTime, opt => opt.MapFrom(src => src.ManualReminderSentUtcTime.HasValue ? src.ManualReminderSentUtcTime.Value.ToLocalTime() : (DateTime?)null));
            
            // Each completed and total count pair is packed into one progress value, for example 3
            // completed of 10 classic sites becomes TasksProgress(3, 10). The reminder time
            // follows the same UTC-to-local rule as the simpler governance map.
            CreateMap<ExtendedPermissionsReviewEntry, GovernanceActiveScheduledPermissionsReviewDTO>()
                .ForMember(dest => dest.ClassicSites, opt => opt.MapFrom(src => new TasksProgress(src.CompletedClassicSites, src.TotalClassicSites)))
                .ForMember(dest => dest.Groups, opt => opt.MapFrom(src => new TasksProgress(src.CompletedGroups, src.TotalGroups)))
                .ForMember(dest => dest.Teams, opt => opt.MapFrom(src => new TasksProgress(src.CompletedTeams, src.TotalTeams)))
                .ForMember(dest => dest.OneDrives, opt => opt.MapFrom(src => new TasksProgress(src.CompletedOneDrives, src.TotalOneDrives)))
                .ForMember(dest => dest.ManualReminderSentTime, opt => opt.MapFrom(src => src.ManualReminderSentUtcTime.HasValue ? src.ManualReminderSentUtcTime.Value.ToLocalTime() : (DateTime?)null));

            // TenantGuid is read through the Tenant navigation property, so the source's Tenant
            // must be loaded or this member cannot be resolved.
            CreateMap< PermissionReview, PermissionsReviewDto>()
                .ForMember(dest => dest.TenantGuid, opt => opt.MapFrom(src => src.Tenant.TenantGuid));

            CreateMap<PermissionsReviewOptions, PermissionsReviewOptionsDto>();
            CreateMap<InactiveContentOptions, InactiveContentOptionsEntry>();

            // Status, site type and completed action are held as numbers and cast to their enums
            // here. A cast never rejects an unlisted number, and a null completed action stays
            // null. The site type comes from the connected site collection, which must be present
            // on the source.
            CreateMap<InactiveContentSiteReview, InactiveContentSiteReviewDTO>()
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => (TaskStatusEnum)src.Status))
                .ForMember(dest => dest.SiteType, opt => opt.MapFrom(src => (SiteTypeEnum)src.ConnectedSiteCollection.Type))
                .ForMember(dest => dest.CompletedAction, opt => opt.MapFrom(src => (InactiveContentActionsEnum?)src.CompletedAction));

            #region UI
            // The UTC-suffixed source dates are passed through unchanged into members without that
            // suffix; no time zone conversion happens here.
            CreateMap<PermissionsReviewPoliciesDTO, PermissionsReviewPoliciesOverviewGridViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.LastModifiedOn, opt => opt.MapFrom(src => src.LastModifiedOnUTC))
                .ForMember(dest => dest.NextReview, opt => opt.MapFrom(src => src.NextReviewUTC));

            // Every row is tagged as a site policy entity. Storage amounts arrive in megabytes and
            // are multiplied by 1024 squared to give bytes, so 2 MB becomes 2097152. A missing
            // sharing capability shows as an empty string. The Exchange, Yammer and Teams activity
            // values also receive a flag derived from the site type, while SharePoint activity is
            // built from its date alone.
            CreateMap<PermissionReviewSitePolicyDTO, ApplyPolicyOnSiteGridViewModel>()
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SitePolicy))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.SiteName))
                .ForMember(dest => dest.IsGroupConnected, opt => opt.MapFrom(src => src.SiteType.IsUnifiedGroup()))
                .ForMember(dest => dest.RelativeUrl, opt => opt.MapFrom(src => UrlUtilities.GetRelativeUrl(src.Url)))
                .ForMember(dest => dest.StorageUsed, opt => opt.MapFrom(src => src.StorageUsedMB * Math.Pow(1024d, 2d)))
                .ForMember(dest => dest.DeletedOn, opt => opt.MapFrom(src => src.TimeDeleted))
                .ForMember(dest => dest.CreatedOn, opt => opt.MapFrom(src => src.TimeCreated))
                .ForMember(dest => dest.LastModified, opt => opt.MapFrom(src => src.ModifiedOn))
                .ForMember(dest => dest.ExternalSharingState, opt => opt.MapFrom(src => src.ExternalSharingCapability == null ? "" : src.ExternalSharingCapability.GetDescription()))
                .ForMember(dest => dest.ExchangeLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.ExchangeLastActivity, src.SiteType.IsUnifiedGroup())))
                .ForMember(dest => dest.SharePointLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.SharePointLastActivity)))
                .ForMember(dest => dest.YammerLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.YammerLastActivity, src.SiteType.IsYammer())))
                .ForMember(dest => dest.TeamsLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.TeamsLastActivity, src.SiteType.IsTeam())))
                .ForMember(dest => dest.ArchivedBy, opt => opt.MapFrom(src => src.ArchivedByDisplayName))
                .ForMember(dest => dest.DeletedBy, opt => opt.MapFrom(src => src.DeletedByDisplayName))
                .ForMember(dest => dest.DeletedByPrincipalId, opt => opt.MapFrom(src => src.DeletedById))
                .ForMember(dest => dest.ArchivedByPrincipalId, opt => opt.MapFrom(src => src.ArchivedById))
                .ForMember(dest => dest.StorageWarningLevel, opt => opt.MapFrom(src => src.StorageWarningThresholdMB * Math.Pow(1024d, 2d)))
                .ForMember(dest => dest.StorageLimit, opt => opt.MapFrom(src => src.StorageMaxThresholdMB * Math.Pow(1024d, 2d)));
            
            // Tree nodes get the same site policy tag and relative URL derivation as the grid rows
            // above.
            CreateMap<SiteWithPolicy, PermissionsReviewReviewersTreeViewModel>()
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SitePolicy))
                .ForMember(dest => dest.RelativeUrl, opt => opt.MapFrom(src => UrlUtilities.GetRelativeUrl(src.Url)));

            // This self-map copies one tree node onto another. SiteIds is skipped, so a node
            // mapped onto an existing instance keeps its own SiteIds, and a new instance gets the
            // type's default for that member.
            CreateMap<PermissionsReviewReviewersTreeViewModel, PermissionsReviewReviewersTreeViewModel>()
                .ForMember(dest => dest.SiteIds, opt => opt.Ignore())
                ;
            #endregion
        }
    }
}
