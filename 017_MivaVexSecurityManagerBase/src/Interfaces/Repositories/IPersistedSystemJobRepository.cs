/*
 * Synchronous store for persisted system jobs, keyed by PersistedJobTypeEnum for schedules and
 * enablement, with run-state marking and logging.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System;
    using System.Collections.Generic;

    using MivaVex.Standard.Scheduling;
    using MivaVex.SecurityManager.Base.Enums;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;

    public interface IPersistedSystemJobRepository
    {
        List<SystemJobInfo> GetAllSystemJobs();

        SystemJobInfo GetPersistedJob(PersistedJobTypeEnum jobType);

        Schedule GetJobSchedule(PersistedJobTypeEnum jobType);

        void SetJobSchedule(PersistedJobTypeEnum jobType, Schedule schedule);

        /// <summary>
        /// Takes no arguments, unlike the per-type members.
        /// </summary>
        void ResetJobsState();

        /// <summary>
        /// The job id is passed as object; MarkStarted returns a bool, and MarkCompleted takes the
        /// same id plus a completion time.
        /// </summary>
        bool MarkStarted(object systemJobId);

        void MarkCompleted(object systemJobId, DateTime completedAt);

        void EnableSystemJob(PersistedJobTypeEnum job);

        void DisableSystemJob(PersistedJobTypeEnum job);

        bool IsEnabled(PersistedJobTypeEnum job);

        void Log(IBasicSystemJobInfo job, JobLogCategoryEnum category, string message);
    }
}
