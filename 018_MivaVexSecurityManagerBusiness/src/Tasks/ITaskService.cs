/*
 * Serves task data for tenants and users: overviews and pending counts, task creation by category,
 * permissions reviews and their lifecycle, and inactive-content tasks. Every member except
 * PermissionsReviewAccessed returns a Task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions;

namespace MivaVex.SecurityManager.Business.Tasks
{
    public interface ITaskService
    {
        Task<TaskOverviewDTO> GetAllUserTasks(int tenantId, int userId);

        /// <summary>
        /// The category chooses the kind of task; ITaskManagerFactory maps a category to an
        /// ITaskManager whose CreateTask takes the same options type.
        /// </summary>
        Task<BaseTaskCreationResult> CreateTask(TaskCategoryEnum category, BaseTaskCreationOptions taskCreationOptions);

        Task<int> GetPendingTaskCountForUser(int tenantId, int userId);

        Task<IEnumerable<PermissionsReviewActiveAndPendingDto>> GetAllPendingOrFuturePermissionReviews();

        Task<IEnumerable<PermissionsReviewDto>> GetAllCompletedPermissionsReviewsWithoutSentSummaryEmail();

        /// <summary>
        /// The parameter is named reviewStartEmail, but its type is the general EmailStepEnum, so
        /// any step value can be passed.
        /// </summary>
        Task SetPermissionReviewEmailStep(int permissionReviewId, EmailStepEnum reviewStartEmail);

        Task CompletePermissionReview(int permissionReviewId);

        /// <summary>
        /// Reports, as a tracked feature, that a user opened a permissions review of the tenant.
        /// </summary>
        void PermissionsReviewAccessed(int tenantId, int permissionsReviewId);

        Task<CompletedSitePermissionsReviewInfoDTO> CompleteSitePermissionsReview(
            ExtendedSitePermissionsReviewCompleteDTO completeSitePermissionsReviewData, IProgressNotifier progressNotifier);

        Task<IEnumerable<PermissionsReviewDetailsEntry>> GetPermissionsReviewDetailsAsync(int permissionsReviewId);

        Task SetPermissionReviewStatus(int permissionReviewId, TaskStatusEnum status);

        /// <summary>
        /// Unlike the Get methods, this call's name pairs delegating to an admin with returning the
        /// pending inactive-content tasks.
        /// </summary>
        Task<IEnumerable<InactiveContentTaskEntry>> DelegateToAdminAndGetPendingInactiveContentTasks(int tenantId);

        Task<IEnumerable<ExtendedInactiveContentTaskEntry>> GetInactiveContentTaskDetails(IEnumerable<int> taskIds);
        Task DelegateIcSiteTaskToAdminAndSetOverdue(int inactiveContentSiteReviewId);
        Task<InactiveContentOptionsEntry> GetInactiveContentAutomationOptions(int tenantId);
        /// <summary>
        /// Both date bounds default to null, so callers may pass neither, one or both.
        /// </summary>
        Task<IEnumerable<InactiveSiteContentGovernanceInfo>> GetInactiveContentGovernanceInfos(int tenantId, DateTime? requestDateFrom = null, DateTime? requestDateTo = null);

        Task<SiteTaskExtraInfoDTO> GetSiteTaskExtraInfo(int tenantId, int siteId, int userId, bool isGlobalAdmin);

        Task<PermissionsReviewSiteCheckResultDTO> GetSitePermissionsReviewStatus(PermissionsReviewSiteCheckDTO info,
            IPointSecurityContext pointSecurityContext);
        Task<PermissionsReviewLastReviewDTO> GetLastPermissionsReviewDate(int siteId, int permissionsReviewId);
        /// <summary>
        /// Because roleTypes is an array, one call can ask for several collaborator types at once.
        /// </summary>
        Task<IEnumerable<PermissionsReviewSitesAndReviewersEntry>> GetPermissionsReviewSitesAndReviewers(int tenantId, System.DateTime requestDate, CollaboratorTypeEnum[] roleTypes);
    }
}
