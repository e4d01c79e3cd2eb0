/*
 * Deletes the system job log entries older than the DataRetentionDays option and commits the
 * deletion in one unit of work.
 */
using System;
using MivaVex.Common.SystemJobs;
using MivaVex.SPCommon.Maintenance;
using MivaVex.SPDocKit.Business.Data;
using MivaVex.SPDocKit.Business.Settings;

namespace MivaVex.SPDocKit.Business.Maintenance.DataRetentionJob
{
    /// <summary>
    /// Removes the status log entries older than the retention option (by default 90 days).
    /// </summary>
    public class DataRetentionAgent : SystemJobAgent
    {
        public override SystemJobTypeEnum JobType
        {
            get { return SystemJobTypeEnum.DataRetention; }
        }

        public override void Run()
        {
            // The cutoff is now minus the days: with the default 90 it is the moment exactly 90
            // days back, and with 0 it is the current moment.
            int days = Options.GetOption_Int(Options.OptionIDEnum.DataRetentionDays, 90);
            using (var systemJobsLogRepository = new SystemJobsLogRepository())
            {
                systemJobsLogRepository.DeleteOlderThan(DateTime.Now.AddDays(-days));
                systemJobsLogRepository.UnitOfWork.Commit();
            }
        }
    }
}
