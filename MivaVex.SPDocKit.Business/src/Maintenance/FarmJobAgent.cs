using System;
using MivaVex.SPCommon;
using MivaVex.SPCommon.Maintenance;
using MivaVex.SPDocKit.Business.Data;

namespace MivaVex.SPDocKit.Business.Maintenance
{
    /// <summary>
    /// A system job that works on the farm: it fails where the farm cannot be reached, and records
    /// each run in the service's status log.
    /// </summary>
    public abstract class FarmJobAgent : SystemJobAgent
    {
        public override void Run()
        {
            OperationsCommon operations = SharepointOperationsResolver.GetOperations();
            if (!operations.FarmExists)
            {
                throw new InvalidOperationException(JobType + ": the farm cannot be reached from this server.");
            }

            using (var systemJobsLogRepository = new SystemJobsLogRepository())
            {
                systemJobsLogRepository.Insert(JobType.ToString(), "Info", string.Format("{0}: farm {1}.", Environment.MachineName, operations.FarmId), DateTime.Now, 0.0);
                systemJobsLogRepository.UnitOfWork.Commit();
            }
        }
    }
}
