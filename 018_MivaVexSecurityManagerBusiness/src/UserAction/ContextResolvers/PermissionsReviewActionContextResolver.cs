/*
 * Decides from a user action's origin URL whether the action was started from a permissions review
 * page, and if so links the action to that review. The URL may follow the tasks route, which
 * carries a task id, or the governance details route, which carries the review id directly. Either
 * route also carries a category and a site id. DoesActionBelongToContext and HandleAction share
 * one parser, so an action that passes the first also passes HandleAction's URL check.
 */
using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier;

namespace MivaVex.SecurityManager.Business.UserAction.ContextResolvers
{
    public class PermissionsReviewActionContextResolver : IActionContextResolver
    {
        /// <summary>
        /// Both patterns capture GUID, category, id and site id as groups 1 to 4. They are
        /// unanchored, so they match anywhere in the URL, and with IgnoreCase lowercase GUIDs match
        /// too.
        /// </summary>
        private const string PERMISSIONS_REVIEW_FLOW_URL_REGEX = @"\/([0-9A-F]{8}-(?:[0-9A-F]{4}[-]){3}[0-9A-F]{12})\/tasks\/(\d+)\/(\d+)\/site\/(\d+)";
        private const string GOVERNANCE_PERMISSIONS_REVIEW_FLOW_URL_REGEX = @"\/([0-9A-F]{8}-(?:[0-9A-F]{4}[-]){3}[0-9A-F]{12})\/governance\/details\/(\d+)\/(\d+)\/site\/(\d+)";
        private readonly ITaskRepository _taskRepository;

        public PermissionsReviewActionContextResolver(ITaskRepository taskRepository)
        {
            _taskRepository = taskRepository;
        }

        public bool DoesActionBelongToContext(ProgressNotifierInitialState actionState)
        {
            return isActionRanFromPermissionsReviewContext(actionState.OriginUrl, out PermissionsReviewActionContextParameters _);
        }

        public async Task HandleAction(int actionId, ProgressNotifierInitialState actionState)
        {
            if (!isActionRanFromPermissionsReviewContext(actionState.OriginUrl, out PermissionsReviewActionContextParameters parameters))
            {
                throw new Exception("Action does not belong to Access Review context.");
            }

            // On the governance route the review id comes from the URL, so it is first confirmed
            // to exist for this tenant before use.
            if (parameters.PermissionsReviewId != null)
            {
                if (await _taskRepository.GetPermissionsReviewDetailsById(actionState.TenantId, parameters.PermissionsReviewId.Value) == null)
                {
                    throw new Exception("Access Review does not belong to the tenant.");
                }
            }

            // Exactly one of TaskId and PermissionsReviewId is set, so TaskId.Value is read only
            // on the tasks route. For example, with N being the permissions review category,
            // .../tasks/N/42/site/7 looks up the review containing task 42 in this tenant.
            int? permissionsReviewId =
                parameters.PermissionsReviewId ??
                await _taskRepository.GetPermissionsReviewIdForTask(actionState.TenantId, parameters.TaskId.Value);

            if (!permissionsReviewId.HasValue)
            {
                throw new Exception("Error while getting the id of the Access Review the passed task id is part of.");
            }

            await _taskRepository.CreatePermissionsReviewAction(actionId, permissionsReviewId.Value, parameters.SiteId);
        }

        private bool isActionRanFromPermissionsReviewContext(string url, out PermissionsReviewActionContextParameters parameters)
        {
            parameters = null;

            if (string.IsNullOrEmpty(url))
            {
                return false;
            }

            Match permissionsReviewFlowMatch = Regex.Match(url, PERMISSIONS_REVIEW_FLOW_URL_REGEX, RegexOptions.IgnoreCase);
            Match governancePermissionsReviewFlowMatch = Regex.Match(url, GOVERNANCE_PERMISSIONS_REVIEW_FLOW_URL_REGEX, RegexOptions.IgnoreCase);

            if (!permissionsReviewFlowMatch.Success && !governancePermissionsReviewFlowMatch.Success)
            {
                return false;
            }

            // When both patterns match, the tasks route wins.
            bool isTask = permissionsReviewFlowMatch.Success;
            Match matchToUse = isTask ? permissionsReviewFlowMatch : governancePermissionsReviewFlowMatch;

            // if permissions flow type is validation, it should not be treated as an action context
            if (int.Parse(matchToUse.Groups[2].Value) != (int)Base.Enums.Tasks.TaskCategoryEnum.PermissionsReview)
            {
                return false;
            }

            // int.Parse throws OverflowException for a digit run beyond int.MaxValue. For example,
            // .../governance/details/N/15/site/3 gives PermissionsReviewId 15, a null TaskId and
            // SiteId 3.
            parameters = new PermissionsReviewActionContextParameters
            {
                TenantGuid = Guid.Parse(matchToUse.Groups[1].Value),
                TaskId = isTask ? (int?)int.Parse(matchToUse.Groups[3].Value) : null,
                PermissionsReviewId = isTask ? null : (int?)int.Parse(matchToUse.Groups[3].Value),
                SiteId = int.Parse(matchToUse.Groups[4].Value),
            };
            return true;
        }

        private class PermissionsReviewActionContextParameters
        {
            public Guid TenantGuid { get; set; }

            public int? TaskId { get; set; }

            public int? PermissionsReviewId { get; set; }

            public int SiteId { get; set; }
        }
    }
}
