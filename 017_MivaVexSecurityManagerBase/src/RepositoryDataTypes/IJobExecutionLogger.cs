/*
 * Logging contract for system jobs. It holds a settable execution context and records exceptions
 * or messages tagged with a category.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    public interface IJobExecutionLogger
    {
        IJobExecutionContext Context { get; set; }

        void LogException(Exception ex);

        void Log(JobLogCategoryEnum category, string message);
    }
}
