/*
 * Contract for reading logged user actions: completed logs per tenant seen through a security
 * context, details for one log or many, and the actions tied to one permissions review.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Actions;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Actions;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IActionLogsService
    {
        Task<IEnumerable<UserActionLogDto>> GetCompletedActionLogs(int tenantId, IPointSecurityContext securityContext);
        Task<ActionDetailsViewModel> GetActionLogDetails(int actionLogId, IPointSecurityContext securityContext);
        /// <summary>
        /// The batch overload returns details keyed by action log id and, unlike the single-log
        /// overload, takes no security context.
        /// </summary>
        Task<Dictionary<int, IEnumerable<UserActionDetail>>> GetActionLogDetails(IEnumerable<int> actionLogIds);
        Task<IEnumerable<PermissionsReviewUserActionLogDto>> GetPermissionReviewActions(int tenantId, int permissionReviewId, List<int> siteIds);
    }
}
