using System;
using System.Collections.Generic;
using MivaVex.Common.SystemJobs;
using MivaVex.SPCommon.Data;
using MivaVex.SPCommon.DataLayer;
using MivaVex.SPCommon.Enums;

namespace MivaVex.SPCommon.Maintenance
{
    /// <summary>
    /// Runs, in the order added, each system job that is due: forced, or enabled with a scheduled
    /// time reached since its last run.
    /// </summary>
    public class SystemJobExecutor
    {
        private readonly List<Type> _jobTypes = new List<Type>();

        public void AddJobTypeToExecute(Type jobType)
        {
            if (!typeof(SystemJobAgent).IsAssignableFrom(jobType))
            {
                throw new ArgumentException(jobType.FullName + " is not a system job agent.", nameof(jobType));
            }

            if (!_jobTypes.Contains(jobType))
            {
                _jobTypes.Add(jobType);
            }
        }

        public void Execute()
        {
            foreach (Type jobType in _jobTypes)
            {
                var agent = (SystemJobAgent)Activator.CreateInstance(jobType);

                using (var systemJobRepository = new SystemJobRepository())
                {
                    SystemJob systemJob = systemJobRepository.GetSystemJobByID(SystemJobHelper.CalculateSystemJobID(agent.JobType));
                    DateTime now = DateTime.Now;
                    if (systemJob == null || !isDue(systemJob, now))
                    {
                        continue;
                    }

                    // The run is recorded before it starts, so a failing job waits for its next
                    // scheduled time instead of being retried on every pass.
                    systemJob.ForceStart = false;
                    systemJob.LastRun = now;
                    systemJobRepository.UnitOfWork.Commit();
                }

                agent.Run();
            }
        }

        private static bool isDue(SystemJob systemJob, DateTime now)
        {
            if (systemJob.ForceStart)
            {
                return true;
            }

            if (!systemJob.Enabled || systemJob.Period <= 0)
            {
                return false;
            }

            DateTime due = systemJob.StartTime;
            if (systemJob.LastRun != null)
            {
                while (due <= systemJob.LastRun.Value)
                {
                    due = systemJob.PeriodType == MaintenancePeriodEnum.Day ? due.AddDays(systemJob.Period) : due.AddHours(systemJob.Period);
                }
            }
            return due <= now;
        }
    }
}
