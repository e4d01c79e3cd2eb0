/*
 * Wraps AuditService to fetch a tenant's raw audit index rows between two times, building the
 * query through AuditOverviewQueryParams and QueryDataMapper.
 */
using MivaVex.SecurityManager.Business.Audit;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.LogsStorage;
using System;
using System.Threading;

namespace MivaVex.Point.MigrationTool
{
    public class LuceneReader
    {
        private readonly AuditService _auditService;

        public LuceneReader(AuditService auditService)
        {
            _auditService = auditService;
        }

        public IIndexSearchResult GetRawLuceneAuditData(Guid tenantGuid, DateTime from, DateTime to)
        {
            var queryParams = new AuditOverviewQueryParams
            {
                TenantGuid = tenantGuid,
                From = from,
                To = to
            };

            var extracted = QueryDataMapper.MapAuditOverviewQueryParams(queryParams);

            // The search runs without any way to cancel it, since CancellationToken.None is
            // passed.
            return _auditService.GetRawAuditData(extracted, CancellationToken.None, 2000000, true);
        }
    }
}
