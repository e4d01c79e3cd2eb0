/*
 * Maps each PersistedJobTypeEnum value to one job class and resolves that class from the Unity
 * container, so the job gets its dependencies when it is created. The switch lists every job type
 * this factory can build.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Business.SystemJobs;
using MivaVex.SecurityManager.Business.SystemJobs.Jobs;
using Unity;

namespace MivaVex.SecurityManager.Application.SystemJobs
{
    /// <summary>
    /// Builds the system job that a persisted job's type names, its services resolved from the
    /// container. A type without a job class here is refused; JobManager logs that and goes on.
    /// </summary>
    public class JobFactory : IJobFactory
    {
        /// <summary>
        /// Kept so that jobs are resolved on each CreateJob call; constructing the factory builds
        /// no job.
        /// </summary>
        private readonly IUnityContainer _container;

        public JobFactory(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// identifier arrives as object and is unboxed to PersistedJobTypeEnum. A null throws
        /// NullReferenceException and a boxed value of an unrelated type throws
        /// InvalidCastException, both before any case is matched.
        /// </summary>
        public IJob CreateJob(object identifier)
        {
            switch ((PersistedJobTypeEnum)identifier)
            {
                case PersistedJobTypeEnum.ScheduledReports: return _container.Resolve<ScheduledReportsJob>();
                case PersistedJobTypeEnum.AuditLogDataRetention: return _container.Resolve<AuditLogDataRetentionJob>();
                case PersistedJobTypeEnum.AuditLogStatsToDbWriter: return _container.Resolve<AuditStatsToDbWriterJob>();
                case PersistedJobTypeEnum.FeatureUsageJob: return _container.Resolve<FeatureUsageJob>();
                case PersistedJobTypeEnum.IsAppLatestVersionJob: return _container.Resolve<IsAppLatestVersionJob>();
                case PersistedJobTypeEnum.PermissionsReviewNotifier: return _container.Resolve<PermissionsReviewNotifierJob>();
                case PersistedJobTypeEnum.EmailSender: return _container.Resolve<EmailSenderJob>();
                case PersistedJobTypeEnum.InactiveContentSiteOwnerJob: return _container.Resolve<InactiveContentSiteOwnerJob>();
                case PersistedJobTypeEnum.InactiveContentAdminSummary: return _container.Resolve<InactiveContentAdminSummaryJob>();
                case PersistedJobTypeEnum.LicenseStatusRefresh: return _container.Resolve<LicenseStatusRefreshJob>();
                case PersistedJobTypeEnum.PolicyEnforcement: return _container.Resolve<PolicyEnforcementJob>();
                case PersistedJobTypeEnum.SyncWorkersDiagnosticsJob: return _container.Resolve<SyncWorkersDiagnosticsJob>();
                case PersistedJobTypeEnum.IndexReorganizationJob: return _container.Resolve<IndexReorganizationJob>();
                case PersistedJobTypeEnum.ExternalUsersLastLoggedInJob: return _container.Resolve<ExternalUsersLastLoggedInJob>();
                case PersistedJobTypeEnum.NotificationsDispatchJob: return _container.Resolve<NotificationsDispatchJob>();
                // Reached for any value without a case, including a number cast to the enum that
                // names no member. A new job type needs a case above, or its job is never built.
                default: throw new ArgumentOutOfRangeException(nameof(identifier), identifier, "No system job is built for this job type.");
            }
        }
    }
}
