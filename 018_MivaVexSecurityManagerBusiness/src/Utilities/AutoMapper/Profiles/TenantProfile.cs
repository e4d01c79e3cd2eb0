/*
 * Defines AutoMapper conversions from data-layer records (tenants, tenant metrics, tenant options
 * and options) to the DTOs the business layer passes on. Most maps rename members, while the
 * tenant map also casts stored status values to nullable enums. The TenantInfo produced by the
 * first map can in turn be mapped into a SettingsDto, whose tenant-specific part comes from the
 * same TenantInfo. No state is kept: the maps exist only inside the mapper configuration this
 * profile is added to.
 */
namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    using global::AutoMapper;

    using MivaVex.SecurityManager.Base.DTO;
    using MivaVex.SecurityManager.Base.DTO.Settings;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes;
    using MivaVex.SecurityManager.DataLayer;

    /// <summary>
    /// Members not named in a ForMember call are still filled by AutoMapper's usual matching of
    /// same-named members.
    /// </summary>
    public class TenantProfile : Profile
    {
        /// <summary>
        /// All maps are registered here, so they apply only once this profile is added to a
        /// MapperConfiguration.
        /// </summary>
        public TenantProfile()
        {
            // Record and DTO names differ for most tenant members (ID to DatabaseId, TenantGuid to
            // TenantId, Name to Title, DefaultDomain to DomainName). The explicit enum casts carry
            // the stored numeric value over unchanged: a stored 2 becomes the enum member whose
            // value is 2, even if no member is defined for it.
            CreateMap<Tenant, TenantInfo>().ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
                                                  .ForMember(dest => dest.TenantId, opt => opt.MapFrom(src => src.TenantGuid))
                                                  .ForMember(dest => dest.Title, opt => opt.MapFrom(src => src.Name))
                                                  .ForMember(dest => dest.DomainName, opt => opt.MapFrom(src => src.DefaultDomain))
                                                  .ForMember(dest => dest.InitialDomain, opt => opt.MapFrom(src => src.InitialDomain))
                                                  .ForMember(dest => dest.AutoDiscoverLastRefresh, opt => opt.MapFrom(src => src.AutodiscoverLastRefresh))
                                                  .ForMember(dest => dest.AutoDiscoverStatusReason, opt => opt.MapFrom(src => src.AutoDiscoverStatusReason))
                                                  .ForMember(dest => dest.AutoDiscoverLastSuccessfulSyncExecutedOn, opt => opt.MapFrom(src => src.AutodiscoverLastSuccessfulSyncExecutedOn))
                                                  .ForMember(dest => dest.AutoDiscoverSyncStatus, opt => opt.MapFrom(src => (Base.Enums.LoadingStateEnum?)src.AutodiscoverSyncStatus))
                                                  .ForMember(dest => dest.AutoDiscoverLastCrawlStatus, opt => opt.MapFrom(src => (Base.Enums.LastCrawlStatusEnum?)src.AutoDiscoverLastCrawlStatus))
                                                  .ForMember(dest => dest.UsersLastRefresh, opt => opt.MapFrom(src => src.UsersLastRefresh))
                                                  .ForMember(dest => dest.UsersRefreshSyncStatus, opt => opt.MapFrom(src => (Base.Enums.LoadingStateEnum?)src.UsersRefreshSyncStatus))
                                                  .ForMember(dest => dest.UsersStatusReason, opt => opt.MapFrom(src => src.UsersStatusReason))
                                                  .ForMember(dest => dest.UsersLastSuccessfulSyncExecutedOn, opt => opt.MapFrom(src => src.UsersLastSuccessfulSyncExecutedOn))
                                                  .ForMember(dest => dest.UsersLastCrawlStatus, opt => opt.MapFrom(src => (Base.Enums.LastCrawlStatusEnum?)src.UsersLastCrawlStatus))
                                                  .ForMember(dest => dest.FirstInstallationDate, opt => opt.MapFrom(src => src.FirstInstallationDate))
                                                  .ForMember(dest => dest.IsTeamsChatActivityEnabled, opt => opt.MapFrom(src => src.IsTeamsChatActivityEnabled))
                                                  .ForMember(dest => dest.ScanOneDrive, opt => opt.MapFrom(src => src.ScanOneDrive))
                                                  .ForMember(dest => dest.MarkedForDeletion, opt => opt.MapFrom(src => src.MarkedForDeletion));

            // Only the OneDrive flag needs renaming (ScanOneDrive to AutodiscoverOneDrive); other
            // settings members rely on same-name matching.
            CreateMap<TenantInfo, TenantSpecificSettingsDto>()
                .ForMember(dest => dest.AutodiscoverOneDrive, opt => opt.MapFrom(src => src.ScanOneDrive));

            // The whole TenantInfo is handed to TenantSpecificSettings, so AutoMapper converts it
            // with whichever configured map matches that member's type, such as the map above.
            CreateMap<TenantInfo, SettingsDto>()
                .ForMember(dest => dest.TenantSpecificSettings, opt => opt.MapFrom(tenant => tenant));

            // Each license count gains a LicensedUsers suffix (E1 to E1LicensedUsers), and Sites
            // takes its value from ClassicSites.
            CreateMap<TenantMetric, TenantMetricsData>()
                .ForMember(dest => dest.E1LicensedUsers, opt => opt.MapFrom(src => src.E1))
                .ForMember(dest => dest.E3LicensedUsers, opt => opt.MapFrom(src => src.E3))
                .ForMember(dest => dest.E5LicensedUsers, opt => opt.MapFrom(src => src.E5))
                .ForMember(dest => dest.AADP1LicensedUsers, opt => opt.MapFrom(src => src.AADP1))
                .ForMember(dest => dest.AADP2LicensedUsers, opt => opt.MapFrom(src => src.AADP2))
                .ForMember(dest => dest.A1LicensedUsers, opt => opt.MapFrom(src => src.A1))
                .ForMember(dest => dest.A3LicensedUsers, opt => opt.MapFrom(src => src.A3))
                .ForMember(dest => dest.A5LicensedUsers, opt => opt.MapFrom(src => src.A5))
                .ForMember(dest => dest.F1LicensedUsers, opt => opt.MapFrom(src => src.F1))
                .ForMember(dest => dest.O365F3LicensedUsers, opt => opt.MapFrom(src => src.O365F3))
                .ForMember(dest => dest.M365F3LicensedUsers, opt => opt.MapFrom(src => src.M365F3))
                .ForMember(dest => dest.Sites, opt => opt.MapFrom(src => src.ClassicSites))
                .ForMember(dest => dest.PrivateChannelSites, opt => opt.MapFrom(src => src.PrivateChannelSiteCollections));

            // Only OptionID is renamed, to TenantOptionID. The TenantID and OptionValue entries
            // repeat what same-name matching would already do.
            CreateMap<TenantOption, TenantOptionDTO>()
                .ForMember(dest => dest.TenantID, opt => opt.MapFrom(src => src.TenantID))
                .ForMember(dest => dest.TenantOptionID, opt => opt.MapFrom(src => src.OptionID))
                .ForMember(dest => dest.OptionValue, opt => opt.MapFrom(src => src.OptionValue));

            // Both members keep their names, so these entries match AutoMapper's default
            // behaviour.
            CreateMap<Option, OptionDTO>()
                .ForMember(dest => dest.OptionID, opt => opt.MapFrom(src => src.OptionID))
                .ForMember(dest => dest.OptionValue, opt => opt.MapFrom(src => src.OptionValue));
        }
    }
}
