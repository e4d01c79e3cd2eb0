/*
 * Reads the Teams app deployment state for a tenant and deploys the app, both through an
 * authentication context.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Business.TeamsApp
{
    public interface ITeamsAppDeployService
    {
        Task<TeamsAppDeploymentState> GetDeploymentState(IPointAuthenticationContext authenticationContext);
        Task DeployTeamsAppToTenant(IPointAuthenticationContext authenticationContext);
    }

    /// <summary>
    /// The values are set explicitly, so reordering the members keeps each number.
    /// </summary>
    [TypeScript]
    public enum TeamsAppDeploymentStatusEnum
    {
        NotDeployed = 0,
        Deployed = 1,
        UpToDate = 2,
        UpdateAvailable = 3
    }
}
