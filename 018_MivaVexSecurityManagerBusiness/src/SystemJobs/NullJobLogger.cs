/*
 * Job logger that discards ordinary messages but still writes exceptions, with the running job's
 * name, through LogManager. Context must be set first, since LogException reads
 * Context.JobInfo.Name.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Base.Utilities;
using System;

namespace MivaVex.SecurityManager.Business.SystemJobs
{
    public class NullJobLogger : IJobExecutionLogger
    {
        public void LogException(Exception ex)
        {
            LogManager.WriteException(ex, $"An exception occured while running : {Context.JobInfo.Name}\r\n\r\n{ex}");
        }

        public void Log(JobLogCategoryEnum category, string message)
        {
        }


        public IJobExecutionContext Context { get; set; }
    }
}
