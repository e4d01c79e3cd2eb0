/*
 * Reads analytics figures from SQL Server stored procedures in the Analytics schema through
 * Dapper, and maps the rows onto analytics data types. Each method opens its own connection from
 * SqlUtilities.PointSqlConnection and disposes it before returning. The all-sites query is limited
 * by the caller's site permissions, which are sent as a table-valued parameter. The three per-site
 * methods share one pattern on a single connection: they fetch one summary row, check for
 * cancellation, then fetch the chart series and attach it to that summary object.
 */
using Dapper;
using MivaVex.SecurityManager.Base.DataAccessInterfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Analytics;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Repository
{
    public class AnalyticsRepository : IAnalyticsRepository
    {
        public async Task<IEnumerable<AllSitesAnalytics>> GetAllSitesAnalytics(int tenantId, int dateId, PointUserSitePermissions sitePermissions, CancellationToken cancellationToken)
        {

            // With no permission at all the method returns an empty list without opening a
            // connection, so callers get an empty result rather than null or an error.
            if (!sitePermissions.HasAnyPermission)
            {
                return new List<AllSitesAnalytics>();
            }
            using (var connection = SqlUtilities.PointSqlConnection())
            {
                return await SqlUtilities.OpenWithRetryAsync(connection, c =>
                {
                    // The permissions are copied into a table and passed as IdTable so that the
                    // procedure can work with them. Dapper buffers QueryAsync results by default,
                    // so the returned rows stay usable after the connection is disposed.
                    return c.QueryAsync<AllSitesAnalytics>(new CommandDefinition(
                        "[Analytics].[AllSitesAnalytics]",
                        new { TenantId = tenantId, DateId = dateId, IdTable = sitePermissions.CopyToTable().AsTableValuedParameter() },
                        commandType: System.Data.CommandType.StoredProcedure, cancellationToken: cancellationToken)
                    );
                });
            }
        }

        /// <summary>
        /// endDateId and dayDiff go unchanged to both procedures, so the summary and the chart
        /// cover the same window.
        /// </summary>
        public async Task<SiteAnalytic> GetSiteHitsAnalytics(int tenantId, int siteId, int endDateId, int dayDiff, CancellationToken cancellationToken)
        {
            SiteAnalytic analytic;

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var queryCommand = new CommandDefinition("[Analytics].[GetSiteHitsAnalyticsData]", new { TenantId = tenantId, EndDateId = endDateId, SiteId = siteId, DayDiff = dayDiff }, commandType: System.Data.CommandType.StoredProcedure, cancellationToken: cancellationToken);
                // QuerySingleAsync throws unless the procedure returns exactly one row, so a site
                // with no summary row ends in an exception and not in a null result.
                analytic = await SqlUtilities.OpenWithRetryAsync(connection, c => c.QuerySingleAsync<SiteAnalytic>(queryCommand));
                // Cancellation is checked between the two calls, so a request cancelled after the
                // summary arrives stops before the chart query starts.
                cancellationToken.ThrowIfCancellationRequested();
                var chartQueryCommand = new CommandDefinition("[Analytics].[GetSiteHitsChartData]", new { TenantId = tenantId, EndDateId = endDateId, SiteId = siteId, DayDiff = dayDiff }, commandType: System.Data.CommandType.StoredProcedure, cancellationToken: cancellationToken);
                // The chart points are stored on the summary object, so the caller gets both
                // results as one value.
                analytic.ChartData = await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<ChartPoint>(chartQueryCommand));
            }

            return analytic;
        }
        /// <summary>
        /// Works like GetSiteHitsAnalytics, but uses the visits procedures.
        /// </summary>
        public async Task<SiteAnalytic> GetSiteVisitsAnalytics(int tenantId, int siteId, int endDateId, int dayDiff, CancellationToken cancellationToken)
        {
            SiteAnalytic analytic;

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var queryCommand = new CommandDefinition("[Analytics].[GetSiteVisitsAnalyticData]", new { TenantId = tenantId, EndDateId = endDateId, SiteId = siteId, DayDiff = dayDiff }, commandType: System.Data.CommandType.StoredProcedure, cancellationToken: cancellationToken);
                analytic = await SqlUtilities.OpenWithRetryAsync(connection, c => c.QuerySingleAsync<SiteAnalytic>(queryCommand));
                cancellationToken.ThrowIfCancellationRequested();
                var chartQueryCommand = new CommandDefinition("[Analytics].[GetSiteVisitsChartData]", new { TenantId = tenantId, EndDateId = endDateId, SiteId = siteId, DayDiff = dayDiff }, commandType: System.Data.CommandType.StoredProcedure, cancellationToken: cancellationToken);
                analytic.ChartData = await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<ChartPoint>(chartQueryCommand));
            }

            return analytic;
        }
        /// <summary>
        /// Works like the hits and visits methods, but maps the summary onto SiteStorageAnalytic
        /// and uses the storage procedures.
        /// </summary>
        public async Task<SiteStorageAnalytic> GetSiteStorageAnalytics(int tenantId, int siteId, int endDateId, int dayDiff, CancellationToken cancellationToken)
        {
            SiteStorageAnalytic analytic;

            using (var connection = SqlUtilities.PointSqlConnection())
            {
                var queryCommand = new CommandDefinition("[Analytics].[GetSiteStorageAnalyticData]", new { TenantId = tenantId, EndDateId = endDateId, SiteId = siteId, DayDiff = dayDiff }, commandType: System.Data.CommandType.StoredProcedure, cancellationToken: cancellationToken);
                analytic = await SqlUtilities.OpenWithRetryAsync(connection, c => c.QuerySingleAsync<SiteStorageAnalytic>(queryCommand));
                cancellationToken.ThrowIfCancellationRequested();
                var chartQueryCommand = new CommandDefinition("[Analytics].[GetSiteStorageChartData]", new { TenantId = tenantId, EndDateId = endDateId, SiteId = siteId, DayDiff = dayDiff }, commandType: System.Data.CommandType.StoredProcedure, cancellationToken: cancellationToken);
                analytic.ChartData = await SqlUtilities.OpenWithRetryAsync(connection, c => c.QueryAsync<ChartPoint>(chartQueryCommand));
            }

            return analytic;
        }
    }
}
