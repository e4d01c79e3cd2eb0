using MivaVex.SecurityManager.Business.Services.Contracts;
using Unity;

namespace MivaVex.SecurityManager.Application
{
    public partial class SecurityManagerApplication
    {
        /// <summary>
        /// Clears the state a previous process left on the persisted jobs, ensures every persisted
        /// job exists, hands each to the job manager and starts it.
        /// </summary>
        private void ensureSystemJobs()
        {
            var systemJobService = _unityContainer.Resolve<IPersistedSystemJobService>();

            systemJobService.ResetJobsState();
            systemJobService.EnsureJobs();

            foreach (var persistedJob in systemJobService.GetAllSystemJobs())
            {
                _jobManager.EnsureJobExecuting(persistedJob);
            }

            _jobManager.Start();
        }
    }
}
