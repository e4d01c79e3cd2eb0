/*
 * Registers AutoMapper maps that turn unified group repository records into grid view models,
 * loading-state info and permissions-review membership rows. Each map is set up once, when the
 * profile is constructed, and AutoMapper applies it whenever a configured mapper converts these
 * types. Members not configured here follow AutoMapper's default name matching.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.LoadingStateService;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public partial class UnifiedGroupProfile : Profile
    {
        public UnifiedGroupProfile()
        {
            // Overview rows pass a second argument to ActivityDateTime for Yammer (IsYammerGroup)
            // and Teams (SiteType.IsTeam()), while the details map below builds all four dates
            // from the date alone.
            CreateMap<UnifiedGroupOverviewData, GroupOverviewGridViewModel>()
                .ForMember(dest => dest.SharePointLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.SharePointLastActivity)))
                .ForMember(dest => dest.ExchangeLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.ExchangeLastActivity)))
                .ForMember(dest => dest.YammerLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.YammerLastActivity, src.IsYammerGroup)))
                .ForMember(dest => dest.TeamsLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.TeamsLastActivity, src.SiteType.IsTeam())));

            CreateMap<UnifiedGroupData, GroupDetailsGridViewModel>()
                .ForMember(dest => dest.SharePointLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.SharePointLastActivity)))
                .ForMember(dest => dest.ExchangeLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.ExchangeLastActivity)))
                .ForMember(dest => dest.YammerLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.YammerLastActivity)))
                .ForMember(dest => dest.TeamsLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.TeamsLastActivity)));

            // A null SyncStatus becomes NotStarted, and any other value is cast straight to
            // LoadingStateEnum, so the stored numbers must match that enum's values.
            CreateMap<UnifiedGroupData, GroupLoadingStateInfo>()
                .ForMember(dest => dest.LoadingState, opt => opt.MapFrom(src => src.SyncStatus == null ? LoadingStateEnum.NotStarted : (LoadingStateEnum)src.SyncStatus));

            // Only Private channels map to Unprotected, and every other privacy value maps to
            // Protected.
            CreateMap<TeamChannelData, TeamChannelGridViewModel>()
                .ForMember(dest => dest.Protection, opt => opt.MapFrom(src => src.Privacy == ChannelPrivacyEnum.Private ? AuditInfoEnum.Unprotected : AuditInfoEnum.Protected));

            // Links always holds exactly two entries, username first and then email, even when
            // either value is null.
            CreateMap<UnifiedGroupMembershipInfo, PermissionsReviewGroupMembershipViewModel>()
                .ForMember(dest => dest.Links, opt => opt.MapFrom((src => new List<string> { src.Username, src.Email })));
        }
    }
}
