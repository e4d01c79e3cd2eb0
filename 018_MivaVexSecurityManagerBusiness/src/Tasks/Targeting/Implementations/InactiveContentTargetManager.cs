/*
 * Lists the site IDs that an inactive-content task should target for a tenant. It loads candidate
 * records from either the preview query or the day-based inactive query, then keeps a site only
 * when every predicate in a list holds. The rules mirror the inactive path of the dynamic target
 * manager, with one difference: Group sites are always excluded here.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;

namespace MivaVex.SecurityManager.Business.Tasks.Targeting.Implementations
{
    public class InactiveContentTargetManager
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly IGlobalOptionsService _globalOptionsService;

        public InactiveContentTargetManager(ISitesRepository sitesRepository, IGlobalOptionsService globalOptionsService)
        {
            _sitesRepository = sitesRepository;
            _globalOptionsService = globalOptionsService;
        }

        /// <summary>
        /// isPreview defaults to false, so callers that omit it get the full activity and
        /// keep-until checks.
        /// </summary>
        public async Task<IEnumerable<int>> GetSiteIds(int tenantId, bool isProtectedTeamsApiEnabled, bool isPreview = false)
        {
            var days = await _globalOptionsService.GetOption_Integer(OptionIDEnum.InactiveContentDays);
            // This passes true as the final repository argument, where the dynamic manager passes
            // false for the same queries.
            var allSites = await (isPreview ? _sitesRepository.GetInactiveContentSiteInfosForPreview(tenantId, true) : _sitesRepository.GetInactiveContentSiteInfos(tenantId, days, true));

            var filterFunctions = new List<System.Func<InactiveContentSiteInfo, bool>>();

            filterFunctions.Add(site => !SiteStateEnumExtensions.IsDeletedOrArchived(site.State) && site.SharePointObjectId.HasValue);
            filterFunctions.Add(site => !(site.SiteType == SiteTypeEnum.Folder));
            // Group sites are dropped here in every case, unlike in dynamic site targeting.
            filterFunctions.Add(site => !(site.SiteType == SiteTypeEnum.Group));

            if (!isProtectedTeamsApiEnabled)
            {
                filterFunctions.Add(site => !SiteTypeEnumExtensions.IsTeam(site.SiteType));
            }

            // In preview, the activity and keep-until checks are skipped, so the repository's
            // preview query alone decides which sites count as candidates.
            if (!isPreview)
            {
                // Drops a site if any one of its SharePoint, Exchange, Yammer or Teams activity
                // checks reports it active. The Exchange, Yammer and Teams checks receive the same
                // type-dependent argument as in the dynamic manager.
                filterFunctions.Add(site => !(BoolUtils.Any(new ActivityDateTime(site.SharePointLastActivity).IsActive,
                    new ActivityDateTime(site.ExchangeLastActivity, (site.SiteType != SiteTypeEnum.ModernTeamSite && site.SiteType != SiteTypeEnum.Group)).IsActive,
                    new ActivityDateTime(site.YammerLastActivity, site.SiteType.IsYammer()).IsActive,
                    new ActivityDateTime(site.TeamsLastActivity, site.SiteType.IsTeam()).IsActive)));

                filterFunctions.Add(site => !site.KeepUntilDate.HasValue || site.KeepUntilDate.Value < System.DateTime.Now);
            }

            // Returns SiteId from the InactiveContentSiteInfo records, not DatabaseId. The result
            // is a deferred query over the loaded records.
            return allSites
                .Where(site => filterFunctions.All(filter => filter(site)))
                .Select(site => site.SiteId);
        }
    }
}
