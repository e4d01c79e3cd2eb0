/*
 * Adapts job logging to the shared LogManager. Messages become entries whose EventLogEntryType is
 * mapped from the job's log category, and exceptions are written together with the running job's
 * name. Context must be set before LogException is called, because the message reads
 * Context.JobInfo.Name.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Diagnostics;

namespace MivaVex.SecurityManager.Business.SystemJobs
{
    public class EventLogLogger : IJobExecutionLogger
    {
        public void LogException(Exception ex)
        {
            LogManager.WriteException(ex, $"An exception occured while running : {Context.JobInfo.Name}\r\n\r\n{ex}");
        }

        public void Log(JobLogCategoryEnum category, string message)
        {
            LogManager.WriteEntry(message, getType(category));
        }

        /// <summary>
        /// Maps the three known categories one to one. Any other value throws
        /// ArgumentOutOfRangeException, so Log fails instead of writing.
        /// </summary>
        private EventLogEntryType getType(JobLogCategoryEnum category)
        {
            switch (category)
            {
                case JobLogCategoryEnum.Information:
                    return EventLogEntryType.Information;
                case JobLogCategoryEnum.Warning:
                    return EventLogEntryType.Warning;
                case JobLogCategoryEnum.Error:
                    return EventLogEntryType.Error;
                default:
                    throw new ArgumentOutOfRangeException(nameof(category), category, null);
            }
        }


        public IJobExecutionContext Context { get; set; }
    }
}
