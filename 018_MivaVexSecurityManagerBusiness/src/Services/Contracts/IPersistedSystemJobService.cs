using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    /**
     * Service responsible for managing persisted system jobs for every tenant
     */
    public interface IPersistedSystemJobService
    {
        /**
         * Make sure the Persisted Jobs are present in the database for this tenant
         */
        void EnsureJobs();

        /**
         * Simple repo-level getter
         */
        SystemJobInfo GetPersistedJob(PersistedJobTypeEnum jobType);

        /**
         * Reset the job state to initial in the database.
         */
        void ResetJobsState();

        /**
         * Returns all system jobs for current tenant.
         */
        List<SystemJobInfo> GetAllSystemJobs();
    }
}
