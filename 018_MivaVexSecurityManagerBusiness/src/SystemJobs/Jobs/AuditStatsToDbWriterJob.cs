/*
 * Runs as a system job that records how many events the audit index holds. It first calls the
 * MissingPropertiesCache report and save methods, then reads the event count synchronously. It
 * stores that count with a UTC timestamp in the index statistics table and reports it, together
 * with the total user count, as feature-usage segments. The count is read once and shared by the
 * database write and the feature report, so if reading it throws, neither happens. The range
 * helpers turn raw numbers into fixed bucket labels for segmentation.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Business.Audit;
using System;
using System.Linq;
using System.Threading;
using MivaVex.SecurityManager.Business.Audit.Model;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.FeatureUsage.Helpers;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.SecurityManager.Repository;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class AuditStatsToDbWriterJob : IJob
    {
        private readonly IAuditService _auditService;

        public AuditStatsToDbWriterJob(IAuditService auditService)
        {
            _auditService = auditService;
        }

        public void Execute()
        {
            MissingPropertiesCache.ReportMissingPropertiesToCounty();
            MissingPropertiesCache.SaveMissingPropertiesData();
            // Blocks on the async count because Execute returns void; CancellationToken.None means
            // the count cannot be cancelled.
            var numberOfEvents = _auditService.GetIndexEventNumber(CancellationToken.None).GetAwaiter().GetResult();

            writeStatsToDB(numberOfEvents);
            sendFeatureUsage(numberOfEvents);
        }

        private void writeStatsToDB(long numberOfEvents)
        {
            // Size is always stored as 0, so only the creation time and the event count vary
            // between rows.
            IndexStatsRepository.Insert(new IndexStat()
            {
                CreateDate = DateTime.UtcNow,
                NumberOfEvents = numberOfEvents,
                Size = 0
            });
        }
        
        private void sendFeatureUsage(long numberOfEvents)
        {
            var totalUsers = 0;

            using (var ctx = new SSMEntities())
            {
                // Takes TotalUsers from every tenant metric whose tenant is not marked for
                // deletion.
                var totalUsersQuery = ctx.TenantMetrics
                    .Where(x => !x.Tenant.MarkedForDeletion)
                    .Select(tm => tm.TotalUsers);

                // Any runs first because Sum over an empty set in a LINQ to Entities query throws
                // when the result is a non-nullable int; with no rows the total stays 0. The check
                // costs a second database query.
                totalUsers = totalUsersQuery.Any() ? totalUsersQuery.Sum() : 0;

            }

            // Both values are sent as text buckets: the event count through getEventCountRange and
            // the user count through the GetRange extension with Big granulation.
            AnalyticsMonitor.Monitor.TrackFeature(TrackedFeature.Create("Audit Stats")
                .AddSegmentation("Total Events", getEventCountRange(numberOfEvents))
                .AddSegmentation("Users", totalUsers.GetRange(Business.FeatureUsage.FeatureUsageExtensions.RangeGranulationTypeEnum.Big)));
        }

        /// <summary>
        /// Gets the storage range for  the audit
        /// </summary>
        /// <param name="number">Storage size in MB</param>
        private string getStorageRangeMB(long number)
        {

            if (number <= 200)
                return "0-200";

            if (number > 200 && number <= 500)
                return "201-500";

            if (number > 500 && number <= 1000)
                return "501-1000";

            if (number > 1000 && number <= 5000)
                return "1001-5000";

            if (number > 5000 && number <= 10000)
                return "5001-10000";


            if (number > 10000 && number <= 20000)
                return "10001-20000";

            if (number > 20000 && number <= 50000)
                return "20001-50000";

            if (number > 50000 && number <= 100000)
                return "50001-100000";


            if (number > 100000 && number <= 200000)
                return "100001-200000";

            if (number > 200000 && number <= 500000)
                return "200001-500000";

            if (number > 500000 && number <= 1000000)
                return "500001-1TB";

            return "1TB+";
        }

        private static string getBlobRange(int number)
        {
            if (number <= 500)
                return "0-500";
            if (number > 500 && number <= 1000)
                return "501-1000";
            if (number > 1000 && number <= 2000)
                return "1001-2000";
            if (number > 2000 && number <= 5000)
                return "2001-5000";
            if (number > 5000 && number <= 10000)
                return "5001-10000";
            if (number > 10000 && number <= 20000)
                return "10001-20000";
            if (number > 20000 && number <= 50000)
                return "20001-50000";
            if (number > 50000 && number <= 100000)
                return "50001-100000";
            if (number > 100000 && number <= 200000)
                return "100001-200000";
            if (number > 200000 && number <= 500000)
                return "200001-500000";

            return "500000+";
        }

        /// <summary>
        /// Checks run from the lowest bucket upward and return at the first match, so each
        /// lower-bound test is already implied by the checks before it. For example, 75,000 gives
        /// "50001-100000", 1,000,000 gives "500001-1000000", 1,000,001 gives "1M-2M", and zero or
        /// negative counts give "0-10000".
        /// </summary>
        private static string getEventCountRange(long number)
        {
            if (number <= 10000)
                return "0-10000";
            if (number > 10000 && number <= 50000)
                return "10001-50000";
            if (number > 50000 && number <= 100000)
                return "50001-100000";
            if (number > 100000 && number <= 500000)
                return "100001-500000";
            if (number > 500000 && number <= 1000000)
                return "500001-1000000";
            if (number > 1000000 && number <= 2000000)
                return "1M-2M";
            if (number > 2000000 && number <= 5000000)
                return "2M-5M";
            if (number > 5000000 && number <= 10000000)
                return "5M-10M";
            if (number > 10000000 && number <= 20000000)
                return "10M-20M";
            if (number > 20000000 && number <= 100000000)
                return "20M-100M";
            if (number > 100000000 && number <= 200000000)
                return "100M-200M";
            if (number > 200000000 && number <= 500000000)
                return "200M-500M";

            // Any count above 500,000,000 ends up here.
            return "500M+";
        }
    }
}
