/*
 * Declares the data-access contract for user tasks and two review processes. Permissions reviews
 * have per-site tasks, dates, statuses, email steps and actions, and inactive-content reviews have
 * tasks, automation options and owner changes. Every member returns a Task, and none takes a
 * CancellationToken. CreatePermissionReview returns an int, and later calls such as
 * SetPermissionReviewStatus, UpdatePermissionReviewDates and DeletePermissionReview each take an
 * int permissionReviewId.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.DTO.Actions;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    public interface ITaskRepository
    {
        Task<IEnumerable<TaskEntry>> GetAllUserTasks(int tenantId, int userId);
        Task<int> GetPendingTaskCountForUser(int tenantId, int userId);
        /// <summary>
        /// Only the tenant and the two dates are required. When omitted, isManual is false, the
        /// status is TaskStatusEnum.Future and the email step is EmailStepEnum.Pending.
        /// </summary>
        Task<int> CreatePermissionReview(int tenantId, DateTime requestDateTime, DateTime dueDateTime, bool isManual = false, TaskStatusEnum initialStatus = TaskStatusEnum.Future, EmailStepEnum initialEmailStep = EmailStepEnum.Pending);
        Task<IEnumerable<PermissionsReviewTaskEntry>> CreatePermissionReviewTasks(CreatePermissionReviewEntry taskOptions);
        Task<IEnumerable<PrincipalInfoWithRoleType>> GetCollaboratorsOnSitePermissionsReview(int permissionsReviewId, int siteId);
        /// <summary>
        /// Returns the same type as the next method. This one locates the review through a task id
        /// and the next through a permissions review id, and both also take a site id.
        /// </summary>
        Task<CompletedActionDTO> GetPermissionReviewCompletedSiteDetails(int taskId, int siteId);
        Task<CompletedActionDTO> GetPermissionReviewCompletedSiteDetailsByPermissionsReviewId(int permissionsReviewId, int siteId);
        Task<IEnumerable<PermissionsReviewTaskDbReturn>> GetAdditionalPermissionsReviewTaskData(IEnumerable<int> taskIds);
        Task<IEnumerable<PermissionsReviewDetailsEntry>> GetPermissionsReviewDetails(int permissionsReviewId);
        /// <summary>
        /// Takes a userId besides the task id, whereas GetPermissionsReviewDetails takes only a
        /// review id.
        /// </summary>
        Task<IEnumerable<PermissionsReviewDetailsEntry>> GetPermissionsReviewTaskDetails(int taskId, int userId);
        Task<IEnumerable<PermissionsReviewEntry>> GetAllPermissionsReviewsExceptFuture(int tenantId);
        Task<ExtendedPermissionsReviewEntry> GetLatestScheduledPermissionReview(int tenantId);
        Task<LastPermissionReviewForSite> GetLastPermissionsReviewForSite(int siteId, int permissionsReviewId);
        Task<CompletedSitePermissionsReviewInfo> CompleteSitePermissionsReview(ExtendedSitePermissionsReviewCompleteDTO completeSitePermissionsReviewData);
        Task<IEnumerable<PermissionsReviewActiveAndPendingDto>> GetAllPendingOrFuturePermissionReviews();
        Task<IEnumerable<PermissionsReviewDto>> GetAllCompletedPermissionsReviewsWithoutSentSummaryEmail();
        Task<PermissionsReviewDto> GetPendingScheduledPermissionReview(int tenantId);
        Task<PermissionsReviewDto> GetFuturePermissionReview(int tenantId);
        Task<PermissionsReviewDto> GetPermissionsReviewDetailsById(int tenantId, int permissionsReviewId);
        /// <summary>
        /// The principal who sent the reminder and the time it was sent are passed in by the
        /// caller.
        /// </summary>
        Task SetSiteOwnersPermissionReviewManualReminderSentFlag(int tenantId, int permissionReviewId, int manualReminderSentByPrincipalId, DateTime manualReminderSentDateTimeUtc);
        Task SetPermissionReviewEmailStep(int permissionReviewId, EmailStepEnum reviewStartEmail);
        Task CompletePermissionReview(int permissionReviewId, DateTime dateCompleted);
        Task SetPermissionReviewStartDate(int tenantId, DateTime startTime);
        Task<PermissionsReviewEmailSettingsType> GetPermissionsReviewEmailSettings(int tenantId);
        Task SetPermissionsReviewEmailSettings(int tenantId, PermissionsReviewEmailSettingsType emailSettings);
        Task SetPermissionReviewStatus(int permissionReviewId, TaskStatusEnum status);
        Task UpdatePermissionReviewDates(int permissionReviewId, DateTime requestDate, DateTime dueDate);
        Task DeletePermissionReview(int permissionReviewId);
        /// <summary>
        /// Adding owners takes CollaboratorTypeEnum role types, while removing them takes a
        /// completion DateTime instead.
        /// </summary>
        Task AddSiteOwnersToActivePermissionsReview(int tenantId, int siteId, IEnumerable<int> principalIds, CollaboratorTypeEnum[] roleTypes);
        Task RemoveSiteOwnersFromActivePermissionsReview(int tenantId, int siteId, IEnumerable<int> principalIds, DateTime completedDateTime);
        Task<LatestCompletedPermissionsReviewDetailsDTO> GetLatestCompletedPermissionsReviewForSite(int siteId);
        /// <summary>
        /// The caller supplies isGlobalAdmin as a plain bool alongside userId and siteId.
        /// </summary>
        Task<LastSitePermissionsReviewTask> GetLatestUncompletedPermissionsReviewForSite(int userId, int siteId, bool isGlobalAdmin);
        Task CreatePermissionsReviewAction(int actionId, int permissionsReviewId, int siteId);
        /// <summary>
        /// Returns a nullable int, so callers must handle null as a possible result.
        /// </summary>
        Task<int?> GetPermissionsReviewIdForTask(int tenantId, int taskId);
        Task<IEnumerable<PermissionsReviewUserActionLogDto>> GetActionsForPermissionsReviewAndSites(int tenantId, int permissionReviewId, List<int> siteIds);
        Task<IEnumerable<PermissionsReviewActionSiteInfo>> GetSiteInfosForCompletedPermissionsReviewActions(int tenantId, IEnumerable<int> actionIds);
        Task<IEnumerable<PermissionsReviewSitesAndReviewersEntry>> GetPermissionsReviewSitesAndReviewers(int tenantId, DateTime requestDate, CollaboratorTypeEnum[] roleTypes);
        /// <summary>
        /// Returns InactiveContentTaskEntry records for a whole tenant. The next method works on a
        /// single inactiveContentSiteReviewId instead.
        /// </summary>
        Task<IEnumerable<InactiveContentTaskEntry>> DelegateToAdminAndGetPendingInactiveContentTasks(int tenantId);
        Task DelegateIcSiteTaskToAdminAndSetOverdue(int inactiveContentSiteReviewId);
        Task<IEnumerable<ExtendedInactiveContentTaskEntry>> CreateInactiveContentTasks(CreateInactiveContentEntry taskOptions);
        /// <summary>
        /// Takes one InactiveContentActionsEnum value for the whole set of site ids. comment
        /// defaults to null when omitted.
        /// </summary>
        Task CompleteInactiveContentTasks(IEnumerable<int> siteIds, int completedBy, DateTime completedOn, InactiveContentActionsEnum completedAction, string comment = null);
        Task<IEnumerable<ExtendedInactiveContentTaskEntry>> GetAdditionalInactiveContentTaskData(IEnumerable<int> taskIds);
        Task<InactiveContentOptionsEntry> GetInactiveContentAutomationOptions(int tenantId);
        Task SaveInactiveContentAutomationOptions(InactiveContentOptionsEntry options);
        /// <summary>
        /// Both request-date bounds are nullable and default to null, so callers may omit either
        /// one.
        /// </summary>
        Task<IEnumerable<InactiveSiteContentGovernanceInfo>> GetInactiveContentGovernanceInfos(int tenantId, DateTime? requestDateFrom = null, DateTime? requestDateTo = null);
        /// <summary>
        /// Options are read per tenant and TaskCategoryEnum, but SaveTaskTargetOptions takes only
        /// the tenant and the DTO.
        /// </summary>
        Task<TaskTargetOptionsDTO> GetTaskTargetOptions(int tenantId, TaskCategoryEnum taskCategory);
        Task SaveTaskTargetOptions(int tenantId, TaskTargetOptionsDTO options);
        Task SetIsAutomaticLifecycleRenewalEnabled(int tenantId, IEnumerable<int> connectedSiteIds);
        /// <summary>
        /// Unlike AddSiteOwnersToActivePermissionsReview, this inactive-content remove method and
        /// the add method below take no role types or date.
        /// </summary>
        Task RemoveSiteOwnersFromInactiveContentReview(int tenantId, int siteId, IEnumerable<int> principalIds);
        Task AddSiteOwnersToInactiveContentReview(int tenantId, int siteId, IEnumerable<int> principalIds);
        /// <summary>
        /// Takes no tenant id, so no parameter narrows its scope.
        /// </summary>
        Task CleanAllGovernanceData();
    }
}
