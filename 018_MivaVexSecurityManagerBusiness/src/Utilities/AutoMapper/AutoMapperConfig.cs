/*
 * Builds a new AutoMapper IMapper from a fixed list of mapping profiles each time it is called,
 * instead of sharing one static configuration. Every caller gets its own mapper. That mapper knows
 * only the type maps defined by the profiles registered here.
 */
using AutoMapper;
using Profiles = MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper
{
    public class AutoMapperConfig
    {
        /// <summary>
        /// We won't be using the static MapperConfiguration available since we want everything unit testable.
        /// Service classes can instantiate their own Mapper by calling this method.
        /// </summary>
        public static IMapper ConfigureMapper()
        {
            // Each call builds and validates the whole configuration again, so a caller that keeps
            // its returned mapper avoids paying that cost again. AutoMapper throws at Map time for
            // a type pair no registered profile defines, so a new profile class must be added to
            // this list before its maps can be used.
            return new MapperConfiguration(config =>
            {
                config.AddProfile<Profiles.UnifiedGroupProfile>();
                config.AddProfile<Profiles.UserProfile>();
                config.AddProfile<Profiles.SharingLinksProfile>();
                config.AddProfile<Profiles.AuditProfile>();
                config.AddProfile<Profiles.ExternalUserProfile>();
                config.AddProfile<Profiles.SharePointObjectProfile>();
                config.AddProfile<Profiles.SharePointSiteRolesProfile>();
                config.AddProfile<Profiles.SiteProfile>();
                config.AddProfile<Profiles.PermissionsProfile>();
                config.AddProfile<Profiles.ActionProfile>();
                config.AddProfile<Profiles.TenantProfile>();
                config.AddProfile<Profiles.SettingsProfile>();
                config.AddProfile<Profiles.AnalyticsProfile>();
                config.AddProfile<Profiles.GroupProfile>();
                config.AddProfile<Profiles.PointTaskProfile>();
                config.AddProfile<Profiles.EmailProfile>();
                config.AddProfile<Profiles.ScheduledReportProfile>();
                config.AddProfile<Profiles.AlertProfile>();
                config.AddProfile<Profiles.LicensesProfile>();
                config.AddProfile<Profiles.VoyagerProfile>();
                config.AddProfile<Profiles.PoliciesProfile>();
            }).CreateMapper();
        }
    }
}
