/*
 * Serves action-log reads for a tenant: completed logs scoped to the caller's subordinates, one
 * log with its detail rows behind a permission check, detail rows grouped by log id for many logs,
 * and permissions-review actions from the task repository. The single-log path fetches the log and
 * its details at the same time. It then checks access against the tenant and principal stored on
 * the log itself, maps the log through AutoMapper and attaches the details.
 */
namespace MivaVex.SecurityManager.Business.Services.Implementations {
    using AutoMapper;
    using Base.DTO.Actions;
    using Base.Interfaces;
    using Base.Interfaces.Repositories;
    using Base.RepositoryDataTypes;
    using Exceptions;
    using Business.Models.GridViewModels.Actions;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Contracts;

    public class ActionLogsService : IActionLogsService
    {
        private readonly IUserActionLogsRepository _userActionLogsRepository;
        private readonly ITaskRepository _taskRepository;
        private readonly IMapper _mapper;

        public ActionLogsService(IUserActionLogsRepository userActionLogsRepository, ITaskRepository taskRepository, IMapper mapper)
        {
            _userActionLogsRepository = userActionLogsRepository;
            _taskRepository = taskRepository;
            _mapper = mapper;
        }

        public Task<IEnumerable<UserActionLogDto>> GetCompletedActionLogs(int tenantId, IPointSecurityContext securityContext)
        {
            // The subordinate set is built for the passed tenant and handed to the repository
            // query with it; no other check is made here.
            return _userActionLogsRepository.GetCompletedUserActionLogs(tenantId, securityContext.GetSubordinates(tenantId));
        }

        public async Task<ActionDetailsViewModel> GetActionLogDetails(int actionLogId, IPointSecurityContext securityContext)
        {

            // Both queries start before either is awaited, so they run concurrently, and the
            // details are fetched even when the log turns out not to exist.
            var actionLogTask = _userActionLogsRepository.GetActionLog(actionLogId);
            var actionLogDetailsTask = _userActionLogsRepository.GetActionLogDetails(actionLogId);

            await Task.WhenAll(actionLogTask, actionLogDetailsTask);

            // A missing log yields null rather than the unauthorized exception, so null means not
            // found.
            if (actionLogTask.Result == null)
                return null;

            var tenantId = actionLogTask.Result.TenantId;
            var principalId = actionLogTask.Result.PrincipalId;
            // The tenant comes from the stored log, not from the caller, so the log id alone
            // decides which subordinate set is consulted.
            var subordinates = securityContext.GetSubordinates(tenantId);

            // Global read access admits any log; otherwise the principal recorded on the log must
            // be among the database ids the caller holds permissions on.
            if (subordinates.HasGlobalReadAccess || subordinates.DatabaseIdsWithPermissions.Contains(principalId))
                return connectDetailsToActionLog(actionLogTask.Result, actionLogDetailsTask.Result);

            throw new UnauthorizedActionDetails();
        }

        public async Task<Dictionary<int, IEnumerable<UserActionDetail>>> GetActionLogDetails(IEnumerable<int> actionLogIds)
        {
            // Null or empty input returns an empty dictionary without a repository call.
            if (actionLogIds == null || !actionLogIds.Any())
                return new Dictionary<int, IEnumerable<UserActionDetail>>();
            var actionLogDetails = await _userActionLogsRepository.GetActionLogDetails(actionLogIds);
            // Log ids with no detail rows get no key at all, so callers need TryGetValue rather
            // than the indexer.
            return actionLogDetails
                .GroupBy(ald => ald.ActionLogId)
                .ToDictionary(g => g.Key, g => g.AsEnumerable());
        }


        public Task<IEnumerable<PermissionsReviewUserActionLogDto>> GetPermissionReviewActions(int tenantId, int permissionReviewId, List<int> siteIds)
        {
            return _taskRepository.GetActionsForPermissionsReviewAndSites(tenantId, permissionReviewId, siteIds);
        }


        /// <summary>
        /// A null log gives null, and null details become an empty list, so the view model never
        /// carries a null collection.
        /// </summary>
        private ActionDetailsViewModel connectDetailsToActionLog(UserActionLogDto userActionLog, IEnumerable<UserActionDetail> userActionDetails)
        {
            if (userActionLog == null)
                return null;

            userActionDetails = userActionDetails ?? new List<UserActionDetail>();

            var actionDetailsViewModel = _mapper.Map<ActionDetailsViewModel>(userActionLog);
            // Assigned after mapping, so it replaces whatever the mapper put in this property.
            actionDetailsViewModel.UserActionDetails = userActionDetails;

            return actionDetailsViewModel;
        }

    }
}
