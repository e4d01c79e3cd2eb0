/*
 * Starts, stops and disposes a set of scheduled jobs. A job is registered either from stored job
 * info, or by name and schedule together with a factory, a parameterless type or a plain action.
 */
using System;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.Standard.Scheduling;

namespace MivaVex.SecurityManager.Business.SystemJobs
{
    public interface IJobManager : IDisposable
    {
        void Start();
        void Stop();

        void EnsureJobExecuting(SystemJobInfo job);
        void EnsureJobExecuting(string jobName, Schedule schedule, Func<IJob> jobFactory);
        void EnsureJobExecuting<T>(string jobName, Schedule schedule)where T: IJob, new();
        void EnsureJobExecuting(string jobName, Schedule schedule, Action jobAction);

        void RemoveJob(object identifier);
    }
}
