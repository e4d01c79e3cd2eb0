/*
 * Exposes read-only site analytics for a tenant: hits, visitors and storage. Each comes in a form
 * that ends on the current day and a custom form that takes its end day from the URL. Every action
 * forwards tenant, site, an end day as a yyyyMMdd integer, a day count and the request's
 * cancellation token to the analytics repository, and returns its result unchanged. The default
 * end day is computed once in the constructor and shared by the three non-custom actions.
 */
using MivaVex.SecurityManager.Application.ApiControllers.Attributes;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Analytics;
using MivaVex.SecurityManager.Base.SaaSComponents;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http;

namespace MivaVex.SecurityManager.Application.ApiControllers
{
    /// <summary>
    /// tenantId sits in the route prefix, so every action below binds it from the segment right
    /// after analytics/.
    /// </summary>
    [RoutePrefix("analytics/{tenantId}")]
    [LicenseStatus]
    public class AnalyticsController : ApiController
    {
        private readonly IAnalyticsRepository _analyticsRepository;
        /// <summary>
        /// The end day is held as an eight-digit integer: the year, then the zero-padded month and
        /// day. This makes later days larger numbers.
        /// </summary>
        private readonly int _endDateID;

        public AnalyticsController(IAnalyticsRepository analyticsRepository)
        {
            _analyticsRepository = analyticsRepository;
            // Taken from DateTime.Today, the server's local date, once per controller instance;
            // every default-range action on that instance uses this value, even if the request
            // runs past midnight.
            _endDateID = int.Parse(DateTime.Today.ToString("yyyyMMdd"));
        }

        #region Site Analytics

        [HttpGet]
        [Route("sites/{siteId}/hits/days/{days}")]
        public async Task<SiteAnalytic> GetSiteHitsAnalytics(int tenantId, int siteId, int days,
            CancellationToken cancellationToken
        )
        {
            await new SynchronizationContextRemover();
            // days is forwarded as given; how it relates to the end day is left to the repository.
            return await _analyticsRepository.GetSiteHitsAnalytics(
                tenantId,
                siteId,
                _endDateID,
                days,
                cancellationToken
            );
        }

        [HttpGet]
        [Route("sites/{siteId}/visitors/days/{days}")]
        public async Task<SiteAnalytic> GetSiteVisitsAnalytics(int tenantId, int siteId, int days,
            CancellationToken cancellationToken
        )
        {
            await new SynchronizationContextRemover();
            return await _analyticsRepository.GetSiteVisitsAnalytics(
                tenantId,
                siteId,
                _endDateID,
                days,
                cancellationToken
            );
        }

        [HttpGet]
        [Route("sites/{siteId}/storage/days/{days}")]
        public async Task<SiteStorageAnalytic> GetSiteStorageAnalytics(int tenantId, int siteId,
            int days, CancellationToken cancellationToken
        )
        {
            await new SynchronizationContextRemover();
            return await _analyticsRepository.GetSiteStorageAnalytics(
                tenantId,
                siteId,
                _endDateID,
                days,
                cancellationToken
            );
        }

        [HttpGet]
        [Route("sites/{siteId}/custom/hits/{endDateID}/days/{days}")]
        public async Task<SiteAnalytic> GetCustomSiteHitsAnalytics(int tenantId, int siteId,
                int endDateID, int days, CancellationToken cancellationToken
        )
        {
            await new SynchronizationContextRemover();
            // Makes the same repository call as GetSiteHitsAnalytics, with the route's endDateID
            // in place of today's. The integer is passed unparsed and unchecked, so a caller must
            // send the same yyyyMMdd form to mean what _endDateID means.
            return await _analyticsRepository.GetSiteHitsAnalytics(
                tenantId,
                siteId,
                endDateID,
                days,
                cancellationToken
            );
        }

        [HttpGet]
        [Route("sites/{siteId}/custom/visitors/{endDateID}/days/{days}")]
        public async Task<SiteAnalytic> GetCustomSiteVisitsAnalytics(int tenantId, int siteId,
                int endDateID, int days, CancellationToken cancellationToken
        )
        {
            await new SynchronizationContextRemover();
            return await _analyticsRepository.GetSiteVisitsAnalytics(
                tenantId,
                siteId,
                endDateID,
                days,
                cancellationToken
            );
        }

        [HttpGet]
        [Route("sites/{siteId}/custom/storage/{endDateID}/days/{days}")]
        public async Task<SiteStorageAnalytic> GetCustomSiteStorageAnalytics(int tenantId,
            int siteId, int endDateID, int days, CancellationToken cancellationToken
        )
        {
            await new SynchronizationContextRemover();
            return await _analyticsRepository.GetSiteStorageAnalytics(
                tenantId,
                siteId,
                endDateID,
                days,
                cancellationToken
            );
        }

        #endregion Site Analytics
    }
}
