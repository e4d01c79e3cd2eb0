/*
 * Implements a job that, on each run, reads every persisted system job record through a new
 * repository instance and passes each record in turn to the job manager given at construction.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Repository;
namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class RefreshJobSchedulesJob : IJob
    {
        private readonly JobManager _manager;
        public RefreshJobSchedulesJob(JobManager manager)
        {
            _manager = manager;
        }

        public void Execute()
        {
            // Load all the persisted schedules
            var persistedSchedules = new PersistedSystemJobRepository().GetAllSystemJobs();
            // An empty result leaves the manager untouched; each record is passed once per run.
            foreach(var schedule in persistedSchedules)
            {
                _manager.EnsureJobExecuting(schedule);
            }
        }
    }
}
