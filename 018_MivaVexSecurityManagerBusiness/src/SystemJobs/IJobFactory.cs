/*
 * Builds a job from an untyped identifier object.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;

namespace MivaVex.SecurityManager.Business.SystemJobs
{
    public interface IJobFactory
    {
        IJob CreateJob(object identifier);
    }
}
