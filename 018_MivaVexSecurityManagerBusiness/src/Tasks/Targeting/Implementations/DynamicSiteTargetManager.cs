/*
 * Turns a tenant's site records into a list of site database IDs that match the dynamic targeting
 * options of a task. Both public entry points load a set of site records from the sites repository
 * and pass them to one shared filter builder. The builder collects predicates into a list and
 * keeps a site only when every predicate holds. GetTargetParametersFromOptions turns a task's
 * stored JSON target parameters into the options object the two entry points expect.
 */
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks.Targeting.Options;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;


using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Tasks.Targeting.Implementations
{
    public class DynamicSiteTargetManager
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly IGlobalOptionsService _globalOptionsService;

        public DynamicSiteTargetManager(ISitesRepository sitesRepository, IGlobalOptionsService globalOptionsService)
        {
            _sitesRepository = sitesRepository;
            _globalOptionsService = globalOptionsService;
        }

        /// <summary>
        /// Loads every site the global read permissions allow and always passes true for
        /// isProtectedTeamsApiEnabled, so this path never drops team sites for that reason.
        /// </summary>
        public async Task<IEnumerable<int>> GetSiteIds(int tenantId, DynamicSiteTargetOptions options, bool isPreview)
        {
            var allSites = await _sitesRepository.GetAllSiteInfosAsync(tenantId, PointUserPermissionsBase<PointUserSitePermissions>.GetGlobalReadPermissions(), System.Threading.CancellationToken.None);
            return filterSitesByOptions(options, true, isPreview, allSites);
        }

        /// <summary>
        /// Reads the inactive-content day count from global options. That count only reaches the
        /// repository on the non-preview path, because the preview query takes no day count.
        /// </summary>
        public async Task<IEnumerable<int>> GetInactiveContentSiteIds(int tenantId, DynamicSiteTargetOptions options, bool isProtectedTeamsApiEnabled, bool isPreview)
        {
            var days = await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays);
            var allSites = await (isPreview ? _sitesRepository.GetInactiveContentSiteInfosForPreview(tenantId, false) : _sitesRepository.GetInactiveContentSiteInfos(tenantId, days, false));

            return filterSitesByOptions(options, isProtectedTeamsApiEnabled, isPreview, allSites);
        }

        /// <summary>
        /// Shared by both entry points, so any filter added here changes general targeting and
        /// inactive-content targeting alike. The returned sequence is a deferred LINQ query over
        /// allSites, so the predicates run when the caller enumerates it.
        /// </summary>
        private static IEnumerable<int> filterSitesByOptions<T>(DynamicSiteTargetOptions options, bool isProtectedTeamsApiEnabled, bool isPreview, IEnumerable<T> allSites) where T : IFilterableTargetSiteInfo
        {
            var filterFunctions = new List<System.Func<T, bool>>();

            // Base rules that always apply: skip deleted or archived sites, sites without a
            // SharePoint object ID, and folders.
            filterFunctions.Add(site => !SiteStateEnumExtensions.IsDeletedOrArchived(site.State) && site.SharePointObjectID.HasValue);
            filterFunctions.Add(site => !(site.SiteType == SiteTypeEnum.Folder));

            // When AllSiteTypes is false, SelectedSiteTypes must hold at least one entry, or First
            // throws.
            if (!options.AllSiteTypes)
            {
                var siteType = options.SelectedSiteTypes.First();
                // ORs every selected flag into one mask. The first entry is ORed in twice, which
                // leaves the mask unchanged.
                options.SelectedSiteTypes.ForEach(type => siteType |= type);

                // Keeps a site only when all of its type flags fall inside the mask. For example,
                // with Team and Group selected, a Group site passes and a Folder-only site does
                // not.
                filterFunctions.Add(site => (site.SiteType & siteType) == site.SiteType);
            }

            if (!isProtectedTeamsApiEnabled)
            {
                filterFunctions.Add(site => !SiteTypeEnumExtensions.IsTeam(site.SiteType));
            }

            // The comparison against true lets a null value of OnlySitesWithExternalSharing behave
            // like false.
            if (options.OnlySitesWithExternalSharing == true)
            {
                // A site with no recorded sharing capability is dropped, as is one whose
                // capability is Disabled.
                filterFunctions.Add(site => site.ExternalSharingCapability.HasValue && site.ExternalSharingCapability != ExternalSharingCapabilityEnum.Disabled);
            }

            // A site is active if any of its four activity checks reports IsActive. The extra
            // argument differs by type: the Exchange check gets true only for types other than
            // ModernTeamSite and Group, the Yammer check only for Yammer types, and the Teams
            // check only for team types.
            System.Func<T, bool> isSiteActive = site => BoolUtils.Any(
                    new ActivityDateTime(site.SharePointLastActivity).IsActive,
                    new ActivityDateTime(site.ExchangeLastActivity, (site.SiteType != SiteTypeEnum.ModernTeamSite && site.SiteType != SiteTypeEnum.Group)).IsActive,
                    new ActivityDateTime(site.YammerLastActivity, site.SiteType.IsYammer()).IsActive,
                    new ActivityDateTime(site.TeamsLastActivity, site.SiteType.IsTeam()).IsActive);

            if (options.OnlyActiveSites == true)
            {
                filterFunctions.Add(isSiteActive);
            }

            if (options.OnlyInactiveSites == true)
            {
                // In preview, OnlyInactiveSites adds neither the inactivity filter nor the
                // keep-until filter.
                if (!isPreview)
                {
                    filterFunctions.Add(site => !isSiteActive(site));

                    // A site with a keep-until date is excluded until that date has passed,
                    // measured against local DateTime.Now.
                    filterFunctions.Add(site => !site.KeepUntilDate.HasValue || site.KeepUntilDate < System.DateTime.Now);
                }
            }

            return allSites
                .Where(site => filterFunctions.All(filter => filter(site)))
                .Select(site => site.DatabaseId);
        }

        public DynamicSiteTargetOptions GetTargetParametersFromOptions(TaskTargetOptionsDTO options)
        {
            // The options must have TargetParameters set to JSON that matches
            // DynamicSiteTargetOptions, and the shared default formatter is used to read it.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<DynamicSiteTargetOptions>(options.TargetParameters, AppProperties.DefaultJsonFormater);
        }
    }
}
