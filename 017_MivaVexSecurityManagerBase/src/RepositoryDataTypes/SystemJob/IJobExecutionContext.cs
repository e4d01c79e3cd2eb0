namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob
{
    /// <summary>
    /// Read-only context for a job run: a clock, job info, a logger and an out-of-schedule flag.
    /// </summary>
    public interface IJobExecutionContext
    {
        IDateTimeProvider DateTimeProvider { get; }

        IBasicSystemJobInfo JobInfo { get; }

        IJobExecutionLogger Logger { get; }

        bool IsOutOfScheduleRun { get; }
    }
}
