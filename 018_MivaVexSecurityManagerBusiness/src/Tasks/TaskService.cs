/*
 * Serves the user-facing task features by combining the task repository, per-category task
 * managers from a factory, the sites repository, and the permissions-review audit and policy
 * services. GetAllUserTasks groups a user's task entries by category and hands each group to that
 * category's manager, with all managers running concurrently. It then merges their results newest
 * first and adds the enabled state of four categories. CompleteSitePermissionsReview stores the
 * review between start and finish progress notifications. GetSiteTaskExtraInfo runs three lookups
 * in parallel and condenses them into lifecycle and permissions-review summaries for one site.
 * Most other members forward straight to the repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions;
using MivaVex.SecurityManager.Base.DTO.Tasks.Policy;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Tasks.TaskManager;

namespace MivaVex.SecurityManager.Business.Tasks
{
	/// <inheritdoc cref="ITaskService"/>
	public class TaskService : ITaskService
	{
		private readonly ITaskRepository _taskRepository;
		private readonly ISitesRepository _sitesRepository;
		/// <summary>
		/// Supplies the manager for a task category; it is used to load task details, create tasks
		/// and check whether each category is enabled.
		/// </summary>
		private readonly ITaskManagerFactory _taskManagerFactory;
		private readonly IMapper _mapper;
		private readonly IPermissionsReviewAuditService _permissionsReviewAuditService;
		private readonly IPermissionsReviewPolicyService _permissionsReviewPolicyService;

		/// <summary>
		/// Construct a new instance.
		/// </summary>
		public TaskService(
			ITaskRepository taskRepository,
			ITaskManagerFactory taskManagerFactory,
			IMapper mapper,
			ISitesRepository sitesRepository,
			IPermissionsReviewAuditService permissionsReviewAuditService,
			IPermissionsReviewPolicyService permissionsReviewPolicyService)
		{
			_taskRepository = taskRepository;
			_taskManagerFactory = taskManagerFactory;
			_mapper = mapper;
			_sitesRepository = sitesRepository;
			_permissionsReviewAuditService = permissionsReviewAuditService;
			_permissionsReviewPolicyService = permissionsReviewPolicyService;
		}

		/// <inheritdoc />
		public async Task<TaskOverviewDTO> GetAllUserTasks(int tenantId, int userId)
		{
			var allTaskEntries = await _taskRepository.GetAllUserTasks(tenantId, userId);
			// Entries are grouped by CategoryId cast to TaskCategoryEnum, so each manager receives
			// all of its entries in one call; for example, entries with categories 1, 2, 1 form
			// two groups, the first holding two entries.
			var tasksByCategory = new Dictionary<TaskCategoryEnum, List<TaskEntry>>();

			foreach (var task in allTaskEntries)
			{
				if (!tasksByCategory.ContainsKey((TaskCategoryEnum)task.CategoryId))
				{
					tasksByCategory.Add((TaskCategoryEnum)task.CategoryId, new List<TaskEntry>());
				}

				tasksByCategory[(TaskCategoryEnum)task.CategoryId].Add(task);
			}

			var taskDetailLoadersTasks = new List<Task<IEnumerable<TaskDTO>>>();
			foreach (var category in tasksByCategory)
			{
				var taskManager = _taskManagerFactory.GetTaskManager(category.Key);
				// The loader tasks are started without awaiting so that all categories load
				// concurrently; WhenAll below waits for every one, and a failure in any of them
				// faults this call.
				taskDetailLoadersTasks.Add(taskManager.GetFullTaskInformation(category.Value));
			}

			await Task.WhenAll(taskDetailLoadersTasks);

			// Result is read only after WhenAll has completed, so it does not block. The flattened
			// tasks from all categories are ordered by RequestedDate, newest first.
			return new TaskOverviewDTO
			(
				taskDetailLoadersTasks.SelectMany(x => x.Result).OrderByDescending(t => t.RequestedDate))
			{
				// Each literal key is paired with the category named beside it. The lookup is
				// filled for all four categories even when the user has no tasks in some of them.
				EnabledTaskCategoriesLookup = new Dictionary<int, bool>
				{
					{ 1, _taskManagerFactory.GetTaskManager(TaskCategoryEnum.PermissionReview).IsEnabled(tenantId)},
					{ 2, _taskManagerFactory.GetTaskManager(TaskCategoryEnum.InactiveContent).IsEnabled(tenantId)},
					{ 3, _taskManagerFactory.GetTaskManager(TaskCategoryEnum.AttestationReview).IsEnabled(tenantId)},
					{ 4, _taskManagerFactory.GetTaskManager(TaskCategoryEnum.BulkResourceAssignment).IsEnabled(tenantId)},
				}
			};
		}

		/// <inheritdoc />
		public Task<BaseTaskCreationResult> CreateTask(TaskCategoryEnum category, BaseTaskCreationOptions taskCreationOptions)
		{
			// The category chooses the manager, and the creation options are passed to it
			// unchanged.
			var taskManager = _taskManagerFactory.GetTaskManager(category);
			return taskManager.CreateTask(taskCreationOptions);
		}

		/// <inheritdoc />
		public async Task<IEnumerable<ExtendedInactiveContentTaskEntry>> GetInactiveContentTaskDetails(IEnumerable<int> taskIds)
		{
			return await _taskRepository.GetAdditionalInactiveContentTaskData(taskIds);
		}

		/// <inheritdoc />
		public Task<int> GetPendingTaskCountForUser(int tenantId, int userId)
		{
			return _taskRepository.GetPendingTaskCountForUser(tenantId, userId);
		}

		/// <inheritdoc />
		public void PermissionsReviewAccessed(int tenantId, int permissionsReviewId)
		{
			// Only records a named feature-usage event through the analytics monitor; no
			// repository is read or written.
			FeatureUsage.AnalyticsMonitor.Monitor.TrackFeature(FeatureUsage.Helpers.TrackedFeature.Create("Permissions Review Accessed"));
		}

		public async Task<CompletedSitePermissionsReviewInfoDTO> CompleteSitePermissionsReview(ExtendedSitePermissionsReviewCompleteDTO completeSitePermissionsReviewData, IProgressNotifier progressNotifier)
		{
			// Start is reported with no payload before any work. If the repository write or the
			// site lookup then throws, OnJobFinished is never called.
			progressNotifier.OnJobStarted(null);

			var reviewInfo = await _taskRepository.CompleteSitePermissionsReview(completeSitePermissionsReviewData);

			// Only the reviewed site is requested, to get its name for the notification; First
			// throws if the repository returns no entry for that site ID.
			var siteInfo = (await _sitesRepository.GetBasicSiteInfosAsync(completeSitePermissionsReviewData.TenantId, default, new[] { completeSitePermissionsReviewData.SiteId })).First();

			var notifierDto = new CompletePermissionsReviewEntityDTO
			(
				completeSitePermissionsReviewData.User.Id,
				completeSitePermissionsReviewData.User.DisplayName,
				0,
				completeSitePermissionsReviewData.SiteId,
				siteInfo.SiteName,
				completeSitePermissionsReviewData.Comment
			);

			// Finish is reported only after the review has been stored and the site name is known,
			// and it carries the completing user, the site and the comment.
			progressNotifier.OnJobFinished(notifierDto);

			// AutoMapper turns the repository's completion info into the DTO returned to the
			// caller.
			return _mapper.Map<CompletedSitePermissionsReviewInfo, CompletedSitePermissionsReviewInfoDTO>(reviewInfo);
		}

		/// <inheritdoc />
		public Task SetPermissionReviewStatus(int permissionReviewId, TaskStatusEnum status)
		{
			return _taskRepository.SetPermissionReviewStatus(permissionReviewId, status);
		}

		/// <inheritdoc />
		public Task<IEnumerable<PermissionsReviewActiveAndPendingDto>> GetAllPendingOrFuturePermissionReviews()
		{
			return _taskRepository.GetAllPendingOrFuturePermissionReviews();
		}

		/// <inheritdoc />
		public Task<IEnumerable<PermissionsReviewDto>> GetAllCompletedPermissionsReviewsWithoutSentSummaryEmail()
		{
			return _taskRepository.GetAllCompletedPermissionsReviewsWithoutSentSummaryEmail();
		}

		/// <inheritdoc />
		public Task SetPermissionReviewEmailStep(int permissionReviewId, EmailStepEnum reviewStartEmail)
		{
			return _taskRepository.SetPermissionReviewEmailStep(permissionReviewId, reviewStartEmail);
		}

		/// <inheritdoc />
		public Task CompletePermissionReview(int permissionReviewId)
		{
			// The completion time is stamped here in UTC rather than supplied by the caller.
			return _taskRepository.CompletePermissionReview(permissionReviewId, DateTime.UtcNow);
		}

		/// <inheritdoc />
		public async Task<IEnumerable<PermissionsReviewDetailsEntry>> GetPermissionsReviewDetailsAsync(int permissionsReviewId)
		{
			return await _taskRepository.GetPermissionsReviewDetails(permissionsReviewId);
		}

		/// <inheritdoc />
		public async Task<IEnumerable<InactiveContentTaskEntry>> DelegateToAdminAndGetPendingInactiveContentTasks(int tenantId)
		{
			return await _taskRepository.DelegateToAdminAndGetPendingInactiveContentTasks(tenantId);
		}

		/// <inheritdoc />
		public Task DelegateIcSiteTaskToAdminAndSetOverdue(int inactiveContentSiteReviewId)
		{
			return _taskRepository.DelegateIcSiteTaskToAdminAndSetOverdue(inactiveContentSiteReviewId);
		}

		/// <inheritdoc />
		public Task<InactiveContentOptionsEntry> GetInactiveContentAutomationOptions(int tenantId)
		{
			return _taskRepository.GetInactiveContentAutomationOptions(tenantId);
		}

		/// <inheritdoc />
		public Task<IEnumerable<InactiveSiteContentGovernanceInfo>> GetInactiveContentGovernanceInfos(int tenantId, DateTime? requestDateFrom = null, DateTime? requestDateTo = null)
		{
			return _taskRepository.GetInactiveContentGovernanceInfos(tenantId, requestDateFrom, requestDateTo);
		}

		/// <inheritdoc />
		public async Task<SiteTaskExtraInfoDTO> GetSiteTaskExtraInfo(int tenantId, int siteId, int userId, bool isGlobalAdmin)
		{
			// The three queries start together and run concurrently. The site query is narrowed to
			// this one site by a permission set that holds only its ID.
			var siteDetailsTask = _sitesRepository.GetAllSiteInfosAsync(tenantId, new PointUserSitePermissions { DatabaseIdsWithPermissions = new HashSet<int> { siteId } });
			var latestCompletedPermissionsReviewTask = _taskRepository.GetLatestCompletedPermissionsReviewForSite(siteId);
			var latestUncompletedPermissionsReviewTask = _taskRepository.GetLatestUncompletedPermissionsReviewForSite(userId, siteId, isGlobalAdmin);

			await Task.WhenAll(siteDetailsTask, latestCompletedPermissionsReviewTask, latestUncompletedPermissionsReviewTask);

			var latestCompletedPermissionsReview = latestCompletedPermissionsReviewTask.Result;
			var latestUncompletedPermissionsReview = latestUncompletedPermissionsReviewTask.Result;

			var lifecycleManagementDetails = new TaskExtraInfoDTO();
			// FirstOrDefault yields null when the site is not found; the null State then falls
			// through to the default case.
			var siteData = siteDetailsTask.Result.FirstOrDefault();

			switch (siteData?.State)
			{
				case SiteStateEnum.Exempt: // exempted - nothing to show on UI, null on FE side thanks to get/set state
					lifecycleManagementDetails = null;
					break;
				// For each managed state, the date and the actor come from that state's own
				// fields. LifecycleActionType stays null when no actor name is recorded; for
				// example, an Archived site with an empty ArchivedByDisplayName gets its date and
				// comment but no action type.
				case SiteStateEnum.Active:
					lifecycleManagementDetails.ExecutedOn = siteData.KeepUntilDate;
					lifecycleManagementDetails.LastExecutedByDisplayName = siteData.KeptByDisplayName;
					lifecycleManagementDetails.LifecycleActionType = string.IsNullOrEmpty(siteData.KeptByDisplayName) ? null : InactiveContentActionsEnum.Marked_Active;
					lifecycleManagementDetails.Comment = siteData.LifecycleManagementActionComment;
					break;
				case SiteStateEnum.Archived:
					lifecycleManagementDetails.ExecutedOn = siteData.ArchivedOn;
					lifecycleManagementDetails.LastExecutedByDisplayName = siteData.ArchivedByDisplayName;
					lifecycleManagementDetails.LifecycleActionType = string.IsNullOrEmpty(siteData.ArchivedByDisplayName) ? null : InactiveContentActionsEnum.Archived;
					lifecycleManagementDetails.Comment = siteData.LifecycleManagementActionComment;
					break;
				// Both states read the same deletion fields and report the Deleted action.
				case SiteStateEnum.ReadyForDeletion:
				case SiteStateEnum.Deleted:
					lifecycleManagementDetails.ExecutedOn = siteData.TimeDeleted;
					lifecycleManagementDetails.LastExecutedByDisplayName = siteData.DeletedByDisplayName;
					lifecycleManagementDetails.LifecycleActionType = string.IsNullOrEmpty(siteData.DeletedByDisplayName) ? null : InactiveContentActionsEnum.Deleted;
					lifecycleManagementDetails.Comment = siteData.LifecycleManagementActionComment;
					break;
				default:
					// site not inactive content managed - return null field
					lifecycleManagementDetails = null;
					break;
			}

			// These details end up null only when neither a completed nor an uncompleted review
			// exists. Otherwise the completed-review fields and the in-progress or overdue markers
			// are filled independently.
			var permissionsReviewLifecycleDetails = new TaskExtraInfoDTO();

			// No previous or uncompleted reviews
			if (latestCompletedPermissionsReview is null && latestUncompletedPermissionsReview is null)
			{
				permissionsReviewLifecycleDetails = null;
			}
			else
			{
				if (latestCompletedPermissionsReview != null)
				{
					permissionsReviewLifecycleDetails.Comment = latestCompletedPermissionsReview.Comment;
					permissionsReviewLifecycleDetails.LastExecutedByDisplayName = latestCompletedPermissionsReview.DisplayName;
					permissionsReviewLifecycleDetails.ExecutedOn = latestCompletedPermissionsReview.CompletedDate;
				}

				// Uncompleted reviews still in the database can still be either InProgress or Overdue only
				if (latestUncompletedPermissionsReview is not null)
				{
					// Any status other than InProgress or Overdue leaves both markers unset.
					switch (latestUncompletedPermissionsReview.Status)
					{
						case TaskStatusEnum.InProgress:
							permissionsReviewLifecycleDetails.IsReviewInProgress = true;
							break;
						case TaskStatusEnum.Overdue:
							// Show overdue only if a complete review wasn't finished after the overdue started.
							if (latestCompletedPermissionsReview?.CompletedDate is null || latestUncompletedPermissionsReview.ReviewDueDate >= latestCompletedPermissionsReview.CompletedDate)
							{
								permissionsReviewLifecycleDetails.OverdueDueDate = latestUncompletedPermissionsReview.ReviewDueDate;
							}

							break;
					}
				}
			}

			// UserHasTask and the task ID come only from the uncompleted review, so both are null
			// when there is none.
			return new SiteTaskExtraInfoDTO
			{
				UserHasTask = latestUncompletedPermissionsReview?.UserHasTask,
				LastActivePermissionsReviewTaskId = latestUncompletedPermissionsReview?.TaskId,
				LifecycleManagementDetails = lifecycleManagementDetails,
				PermissionsReviewDetails = permissionsReviewLifecycleDetails,
			};
		}

		public async Task<PermissionsReviewSiteCheckResultDTO> GetSitePermissionsReviewStatus(PermissionsReviewSiteCheckDTO info, IPointSecurityContext pointSecurityContext)
		{
			// At least one of the two IDs is required. When both are given, TaskId takes
			// precedence in the lookup below.
			if (info.PermissionsReviewId == null && info.TaskId == null)
			{
				// Can't get anything with missing data.
				throw new ArgumentOutOfRangeException("Invalid parameters provided");
			}

			CompletedActionDTO siteReviewInfo;

			if (info.TaskId != null)
			{
				siteReviewInfo = await _taskRepository.GetPermissionReviewCompletedSiteDetails((int)info.TaskId, info.SiteId);
			}
			else
			{
				siteReviewInfo = await _taskRepository.GetPermissionReviewCompletedSiteDetailsByPermissionsReviewId((int)info.PermissionsReviewId, info.SiteId);
			}

			// The audit lookup uses the review ID taken from the stored site details, so it works
			// even when only TaskId was supplied.
			var permissionChanges = await _permissionsReviewAuditService.GetSiteChangesSinceLastReview(info.TenantDatabaseId, info.SiteId, siteReviewInfo.PermissionsReviewId, pointSecurityContext);
			// When no policy config is returned, ReviewScope and ContentLevel are returned as
			// null.
			var policyConfig = await _permissionsReviewPolicyService.GetPolicyConfigForSite(info.SiteId);

			return new PermissionsReviewSiteCheckResultDTO()
			{
				PermissionsReviewId = siteReviewInfo.PermissionsReviewId,
				Status = siteReviewInfo.Status,
				CompletedBy = siteReviewInfo.CompletedByName,
				CompletedOn = siteReviewInfo.CompletedOn,
				PermissionChanges = permissionChanges,
				ReviewScope = policyConfig?.ReviewScope,
				ContentLevel = policyConfig?.ContentLevel,
			};
		}

		/// <inheritdoc />
		public async Task<PermissionsReviewLastReviewDTO> GetLastPermissionsReviewDate(int siteId, int permissionsReviewId)
		{
			// Of the repository result, only ReviewPermissionsFrom is passed back, as
			// LastReviewDate.
			var lastPermissionsReviewDto = await _taskRepository.GetLastPermissionsReviewForSite(siteId, permissionsReviewId);
			return new PermissionsReviewLastReviewDTO
			{
				LastReviewDate = lastPermissionsReviewDto.ReviewPermissionsFrom,
			};
		}

		public Task<IEnumerable<PermissionsReviewSitesAndReviewersEntry>> GetPermissionsReviewSitesAndReviewers(int tenantId, DateTime requestDate, CollaboratorTypeEnum[] roleTypes)
		{
			// The request date and role-type filter are passed to the repository unchanged.
			return _taskRepository.GetPermissionsReviewSitesAndReviewers(tenantId, requestDate, roleTypes);
		}
	}
}
