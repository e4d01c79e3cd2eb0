/*
 * Runs a given Task under a string key, either with an optional wait limit in seconds that
 * defaults to null, or as a single try.
 */
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Mutex
{
    public interface IDistributedMutexJobRunner
    {
        Task RunMutexJob(string key, Task job, int? maximumWaitTimeInS = default);

        Task TryRunMutexJobOnce(string key, Task job);
    }
}
