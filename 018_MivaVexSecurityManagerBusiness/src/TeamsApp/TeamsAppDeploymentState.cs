/*
 * Turns two deployment flags into one Teams app status and keeps the deployed version beside it,
 * unchanged whatever the status.
 */
namespace MivaVex.SecurityManager.Business.TeamsApp
{
    public class TeamsAppDeploymentState
    {
        public TeamsAppDeploymentStatusEnum Status { get; }

        public string VersionDeployed { get; }

        public TeamsAppDeploymentState(bool isDeployed, bool updateAvailable, string versionDeployed)
        {
            // Not deployed wins: the flags (false, true) yield NotDeployed, so updateAvailable
            // counts only once the app is deployed.
            if (!isDeployed)
            {
                Status = TeamsAppDeploymentStatusEnum.NotDeployed;
            }
            else if (updateAvailable)
            {
                Status = TeamsAppDeploymentStatusEnum.UpdateAvailable;
            }
            else
            {
                Status = TeamsAppDeploymentStatusEnum.UpToDate;
            }

            VersionDeployed = versionDeployed;
        }
    }
}
