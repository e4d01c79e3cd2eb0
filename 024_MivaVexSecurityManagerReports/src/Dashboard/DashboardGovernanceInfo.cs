/*
 * Builds the two tiles of a governance dashboard, permissions review and lifecycle management, for
 * one tenant taken from the current filters. loadDataInternal starts both tile queries before
 * awaiting either, so they run at the same time, and then puts both results into one view model.
 * Each tile first asks the task manager for its category whether the feature is enabled for the
 * tenant, and returns a bare disabled tile if it is not. The report defines no columns because its
 * output is the view model rather than a table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard;
using MivaVex.SecurityManager.Business.Tasks.TaskManager;
using MivaVex.SecurityManager.Business.Utilities;
using MivaVex.SecurityManager.Reports.Base;
using MivaVex.SecurityManager.Reports.Utilities.Attributes;

namespace MivaVex.SecurityManager.Reports.Dashboard
{
    [ReportSecurity(PointRBSBasePermissionsEnum.View)]
    [ReportDescriptor(ReportTypeEnum.I38_DashboardGovernanceInfo, "Dashboard Governance Report")]
    public class DashboardGovernanceInfo : ReportBase<DashboardGovernanceInfoViewModel, DashboardGovernanceInfoViewModel>
    {
        private readonly ISitesRepository _sitesRepository;
        private readonly ITaskManagerFactory _taskManagerFactory;
        private readonly ITaskRepository _taskRepository;

        public DashboardGovernanceInfo(ITenantRepository tenantRepository,
            ITaskManagerFactory taskManagerFactory,
            ISitesRepository sitesRepository,
            ITaskRepository taskRepository)
            : base(tenantRepository)
        {
            _sitesRepository = sitesRepository;
            _taskRepository = taskRepository;
            _taskManagerFactory = taskManagerFactory;
            ReportSettings.ControlType = ReportControlTypeEnum.Dashboards;
        }

        protected override async Task<DashboardGovernanceInfoViewModel> loadDataInternal()
        {
            // Only the first tenant in the filter is used; if the filter holds no values,
            // FirstOrDefault yields 0 and both queries run for tenant id 0.
            var tenantId = _currentFilters.GetFilterValue<int>(BuiltinFilters.TenantsFilter).FirstOrDefault();

            var permissionsReview = getPermissionsReviewData(tenantId);
            var lifecycleManagement = getLifecycleManagementData(tenantId);

            // If either task faults, WhenAll rethrows its exception. Once both finish, reading
            // Result below does not block.
            await Task.WhenAll(permissionsReview, lifecycleManagement);

            return new DashboardGovernanceInfoViewModel()
            {
                PermissionsReview = permissionsReview.Result,
                LifecycleManagement = lifecycleManagement.Result
            };
        }

        protected override List<ColumnDefinition> generateReportColumnDefinitions(Type dataType = null)
        {
            // Returns an empty list because the dashboard renders its tiles from the view model
            // and has no grid columns.
            return new List<ColumnDefinition>();
        }

        private async Task<PermissionsReviewTileViewModel> getPermissionsReviewData(int tenantId)
        {
            if (!_taskManagerFactory.GetTaskManager(TaskCategoryEnum.PermissionsReview).IsEnabled(tenantId))
            {
                return new PermissionsReviewTileViewModel()
                {
                    IsPermissionsReviewEnabled = false,
                };
            }

            // Any non-null latest scheduled review makes the tile show an active review, and the
            // past-review branch below is skipped.
            var latestReview = await _taskRepository.GetLatestScheduledPermissionReview(tenantId);

            if (latestReview != null)
            {
                // The percentage is rounded to the nearest integer, for example Completed 1 of
                // Total 3 gives 33.33, which rounds to 33.
                var currentReviewCompletionPercentage = (int?)Math.Round(100f * latestReview.Completed / latestReview.Total);
                var currentReviewEndTime = (DateTime?)latestReview.DueDate;

                return new PermissionsReviewTileViewModel()
                {
                    IsPermissionsReviewEnabled = true,
                    IsPermissionsReviewCurrentlyActive = true,
                    CurrentReviewCompletionPercentage = currentReviewCompletionPercentage,
                    CurrentReviewEndTime = currentReviewEndTime,
                };
            }

            // Manual reviews are dropped, so the past completion figure comes only from scheduled
            // reviews.
            var reviews = (await _taskRepository.GetAllPermissionsReviewsExceptFuture(tenantId))
                .Where(r => !r.IsManual)
                .ToList();

            // Pending or future reviews are loaded for every tenant and then filtered in memory to
            // this tenant and status 2. The first match supplies the next start time.
            var futureActiveOrPendingReview = (await _taskRepository
                .GetAllPendingOrFuturePermissionReviews())
                .FirstOrDefault(r => r.TenantId == tenantId && r.Status == 2);

            // Takes the most recently requested review that succeeded, with or without errors.
            var lastSuccessfullScheduledReview = reviews
                .Where(r => r.Status == TaskStatusEnum.Succeeded || r.Status == TaskStatusEnum.SucceededWithErrors)
                .OrderByDescending(r => r.RequestedDate)
                .FirstOrDefault();

            // This percentage is truncated, not rounded, for example Completed 2 of Total 3 gives
            // 66.67, which becomes 66. When no successful review exists, the null-conditional
            // operators make the result null.
            int? pastReviewCompletionPercentage = (int?)((100f * lastSuccessfullScheduledReview?.Completed) / lastSuccessfullScheduledReview?.Total);

            return new PermissionsReviewTileViewModel()
            {
                IsPermissionsReviewEnabled = true,
                IsPermissionsReviewCurrentlyActive = false,
                NextReviewStartTime = futureActiveOrPendingReview?.RequestDate,
                PastReviewCompletionPercentage = pastReviewCompletionPercentage,
            };
        }

        private async Task<LifecycleManagementTileViewModel> getLifecycleManagementData(int tenantId)
        {
            if (!_taskManagerFactory.GetTaskManager(TaskCategoryEnum.LifecycleManagement).IsEnabled(tenantId))
            {
                return new LifecycleManagementTileViewModel()
                {
                    IsLifeLifecycleManagementEnabled = false,
                };
            }

            // Groups the inactive-content entries by database and request date, so each group
            // counts once in the tallies below.
            var tasksList = (
                await _taskRepository
                .GetInactiveContentGovernanceInfos(tenantId)
                ).GroupBy(r => new
                {
                    r.DatabaseId, r.RequestDate
                })
                .ToList();

            // The attention count is taken from every group, with no 30-day limit.
            int requireAttention = new LifecycleManagementRequiresAttentionResult(tasksList).Count;

            var data = new LifecycleManagementTileViewModel
            {
                IsLifeLifecycleManagementEnabled = true,
                AwaitingResponse = 0,
                Kept = 0,
                Archived = 0,
                Deleted = 0,
                RequireAttention = requireAttention
            };
            // Only groups requested on or after midnight 30 days before today go into the action
            // tallies.
            var dateFrom = DateTime.Today.AddDays(-30);
            tasksList.Where(s => s.Key.RequestDate >= dateFrom).ForEach(r =>
            {
                // Each group's outcome is taken from its first entry. Any action other than
                // Archive, Delete or Keep counts as awaiting a response.
                switch (r.First().CompletedAction)
                {
                    case InactiveContentActionsEnum.Archive:
                        data.Archived++;
                        break;
                    case InactiveContentActionsEnum.Delete:
                        data.Deleted++;
                        break;
                    case InactiveContentActionsEnum.Keep:
                        data.Kept++;
                        break;
                    default:
                        data.AwaitingResponse++;
                        break;
                }
            });
            // The four action counters together equal the number of groups inside the 30-day
            // window.
            return data;
        }
    }
}
