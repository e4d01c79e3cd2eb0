using MivaVex.Common.SystemJobs;

namespace MivaVex.SPCommon.Maintenance
{
    /// <summary>
    /// The work of one system job; SystemJobExecutor runs it when the job's row says it is due.
    /// </summary>
    public abstract class SystemJobAgent
    {
        public abstract SystemJobTypeEnum JobType { get; }

        public abstract void Run();
    }
}
