/*
 * Writes a job run's messages and exceptions to PersistedSystemJobRepository, with a cap on how
 * many entries one logger instance writes. Exceptions are also written to LogManager. A failed
 * repository write is reported there as well instead of being thrown back to the job.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Repository;
using System;
using System.Diagnostics;

namespace MivaVex.SecurityManager.Business.SystemJobs
{
    public class PersistedJobLogger : IJobExecutionLogger
    {
        private const int INT_MaxLoggedErrorsInSingleRun = 100;

        private int loggedCount = 0;
        public void LogException(Exception ex)
        {
            if (checkLogFlooded())
                return;

            try
            {
                PersistedSystemJobRepository repository = new PersistedSystemJobRepository();
                repository.Log(Context.JobInfo, JobLogCategoryEnum.Error, "An exception occurred: " + ex?.ToString());
            }
            catch (Exception e)
            {
                LogManager.WriteException(e);
            }

            LogManager.WriteException(ex, $"An exception occured while running : {Context.JobInfo.Name}\r\n\r\n{ex.Message}");
        }

        /// <summary>
        /// Counts every Log and LogException call. Calls 1 to 100 are written. Call 101 writes one
        /// event-log note and is dropped, as is every later call, including the LogManager copy of
        /// an exception. JobManager creates a new logger for each run, so the cap applies per run.
        /// </summary>
        private bool checkLogFlooded()
        {
            this.loggedCount++;

            if (this.loggedCount == INT_MaxLoggedErrorsInSingleRun + 1)
                LogManager.WriteEntry($"Stopping logging to database for job {Context.JobInfo.Name}, too many entries written.", EventLogEntryType.Error);

            if (this.loggedCount > INT_MaxLoggedErrorsInSingleRun)
                return true;

            return false;
        }

        public void Log(JobLogCategoryEnum category, string message)
        {
            if (checkLogFlooded())
                return;

            try
            {
                PersistedSystemJobRepository repository = new PersistedSystemJobRepository();
                repository.Log(Context.JobInfo, category, message);
            }
            catch (Exception e)
            {
                LogManager.WriteException(e);
            }
        }

        public IJobExecutionContext Context { get; set; }
    }
}
