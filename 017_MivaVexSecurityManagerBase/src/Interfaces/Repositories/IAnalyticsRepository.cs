/*
 * Asynchronous reads of site analytics per tenant, with dates passed as integer ids rather than
 * DateTime values. The tenant-wide read takes one dateId plus site permissions. The per-site reads
 * of hits, visits and storage each take an end date id and a day difference, so the window is
 * given as a span back from that end.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Analytics;
    using MivaVex.SecurityManager.Base.RoleBasedSecurity;

    public interface IAnalyticsRepository
    {
        Task<IEnumerable<AllSitesAnalytics>> GetAllSitesAnalytics(int tenantId, int dateId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken);

        Task<SiteAnalytic> GetSiteHitsAnalytics(int tenantId, int siteId, int endDateId, int dayDiff, CancellationToken cancellationToken);

        Task<SiteAnalytic> GetSiteVisitsAnalytics(int tenantId, int siteId, int endDateId, int dayDiff, CancellationToken cancellationToken);

        Task<SiteStorageAnalytic> GetSiteStorageAnalytics(int tenantId, int siteId, int endDateId, int dayDiff, CancellationToken cancellationToken);
    }
}
