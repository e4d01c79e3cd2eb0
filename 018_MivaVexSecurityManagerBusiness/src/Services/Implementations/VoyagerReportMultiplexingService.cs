/*
 * Coalesces identical Voyager report requests, so callers asking for the same report for the same
 * user context within a short window share one in-flight task instead of each calling the client.
 * Both public methods route through getReport. It stores a lazily started task in a concurrent
 * dictionary keyed by CacheKey and schedules the entry's removal after CacheTime.
 */
namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using global::MivaVex.Point.Voyager;

    public class VoyagerReportMultiplexingService : IVoyagerReportMultiplexingService
    {
        /// <summary>
        /// Each task is wrapped in a Lazy because GetOrAdd may invoke its factory more than once
        /// under contention; only the stored Lazy is read, so the report request starts once per
        /// entry.
        /// </summary>
        private ConcurrentDictionary<CacheKey, Lazy<Task>> _reportCache = new ConcurrentDictionary<CacheKey, Lazy<Task>>();
        private static readonly TimeSpan CacheTime = TimeSpan.FromSeconds(5);

        public Task<VoyagerReport<SingleObjectActivityReportResult>> GetSingleObjectActivity(IVoyagerServiceClient client, SingleObjectActivityReportParams reportParams)
        {
            // The cast holds because the delegate returns the client's typed task, which getReport
            // hands back unchanged.
            return (Task<VoyagerReport<SingleObjectActivityReportResult>> )getReport(client, reportParams, (parameters) => client.GetSingleObjectActivityReport(parameters));
        }

        public Task<VoyagerReport<IEnumerable<UserCollaborationStats>>> GetUserCollaborationOverviewReport(IVoyagerServiceClient client, UserCollaborationReportParams reportParams)
        {
            return (Task<VoyagerReport<IEnumerable<UserCollaborationStats>>> )getReport(client, reportParams, (parameters) => client.GetUserCollaborationOverviewReport(parameters));
        }


        private Task getReport<T>(IVoyagerServiceClient client, T reportParams, Func<T, Task> generateReport) where T : ReportParametersBase
        {
            var cacheKey = new CacheKey(client.UserContext, reportParams);

            return _reportCache.GetOrAdd(cacheKey, x => new Lazy<Task>(() =>
            {
                var task = generateReport(reportParams);

                Task.Run(async () =>
                {
                    // The delay starts when the request starts, not when it finishes. An identical
                    // call after about five seconds issues a new request even if a slow report is
                    // still running, and a faulted task stays shared until removal.
                    await Task.Delay(CacheTime);

                    _reportCache.TryRemove(cacheKey, out var value);
                });

                return task;
            })).Value;
        }

        /// <summary>
        /// Matches requests by user context and parameters using those types' own Equals, so
        /// sharing depends on how they define equality.
        /// </summary>
        private class CacheKey : IEquatable<CacheKey>
        {
            public UserContext UserContext { get; }
            public ReportParametersBase Params { get; }

            public CacheKey(UserContext userContext, ReportParametersBase @params)
            {
                this.UserContext = userContext;
                this.Params = @params;
            }

            public bool Equals(CacheKey other)
            {
                if (other is null)
                {
                    return false;
                }

                if (object.ReferenceEquals(this, other))
                {
                    return true;
                }

                return Equals(this.UserContext, other.UserContext) && Equals(this.Params, other.Params);
            }

            public override bool Equals(object obj)
            {
                if (obj is null)
                {
                    return false;
                }

                if (object.ReferenceEquals(this, obj))
                {
                    return true;
                }

                if (obj.GetType() != this.GetType())
                {
                    return false;
                }

                return Equals((CacheKey) obj);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // Null parts hash as 0, so two null parts give 0; multiplying the first hash
                    // by 397 before the XOR makes swapped values unlikely to collide.
                    return ((this.UserContext != null ? this.UserContext.GetHashCode() : 0) * 397) ^ (this.Params != null ? this.Params.GetHashCode() : 0);
                }
            }

            public static bool operator ==(CacheKey left, CacheKey right)
            {
                return Equals(left, right);
            }

            public static bool operator !=(CacheKey left, CacheKey right)
            {
                return !Equals(left, right);
            }
        }
    }
}
