/*
 * A job whose only work, when executed, is a call to
 * ApplicationVersionChecker.UpdateAppPropertiesLatestVersion.
 */
using MivaVex.SecurityManager.Base.RepositoryDataTypes.SystemJob;
using MivaVex.SecurityManager.Business.Utilities;

namespace MivaVex.SecurityManager.Business.SystemJobs.Jobs
{
    public class IsAppLatestVersionJob : IJob
    {
        public void Execute()
        {
            ApplicationVersionChecker.UpdateAppPropertiesLatestVersion();
        }
    }
}
