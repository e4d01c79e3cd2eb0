/*
 * Builds and schedules permission review tasks for a tenant. GetFullTaskInformation joins task
 * entries with review data from the task repository to produce DTOs. CreateTask creates review
 * tasks for the given sites, along with the roles that give collaborators access.
 * EnsurePermissionReviewSchedule brings each policy's stored next review date up to date, picks
 * the earliest date among enabled policies on active sites, and then creates, moves or removes the
 * tenant's future review to match. GetNextPermissionReviewStartDate supplies each policy's date.
 * Several members block on async repository calls through Result, so callers get their results
 * synchronously.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json.Serialization;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UserReport;
using MivaVex.SecurityManager.Base.RoleBasedSecurity;
using MivaVex.SecurityManager.Base.Utilities;
using PermissionsReviewTaskCreationOptions = MivaVex.SecurityManager.Base.DTO.Tasks.CreationOptions.PermissionsReviewTaskCreationOptions;

namespace MivaVex.SecurityManager.Business.Tasks.TaskManager.ManagerImplementations
{
    public class PermissionsReviewTaskManager : ITaskManager
    {
        private readonly ITaskRepository _taskRepository;


        private readonly IPointRolesService _pointRolesService;
        private readonly IPermissionsReviewPolicyRepository _permissionsReviewPolicyRepository;
        public PermissionsReviewTaskManager(ITaskRepository taskRepository, IPointRolesService pointRolesService, IPermissionsReviewPolicyRepository permissionsReviewPolicyRepository)
        {
            _taskRepository = taskRepository;
            _pointRolesService = pointRolesService;
            _permissionsReviewPolicyRepository = permissionsReviewPolicyRepository;
        }


        /// <summary>
        /// Returns one DTO for each entry that has matching review data, and drops entries the
        /// repository returns nothing for. The result is built lazily, so the DTOs are created only
        /// when the caller enumerates it.
        /// </summary>
        public async Task<IEnumerable<TaskDTO>> GetFullTaskInformation(IEnumerable<TaskEntry> taskEntries)
        {
            // The entries are materialized once because they are enumerated twice, once for the id
            // query and once for the projection.
            var tasks = taskEntries.AsList();
            var dbAdditionalInfo = await _taskRepository.GetAdditionalPermissionsReviewTaskData(tasks.Select(t => t.Id));
            // ToDictionary throws if the repository returns two rows with the same Id.
            var additionalInfoLookup = dbAdditionalInfo.ToDictionary(t => t.Id, t => t);

            return tasks.Where(en => additionalInfoLookup.Keys.Contains(en.Id)).Select(en => new PermissionReviewTaskDTO()
            {
                Id = en.Id,
                UserId = en.UserId,
                CompletedDate = en.CompletedDate,
                SiteName = additionalInfoLookup[en.Id].SiteName,
                Status = (TaskStatusEnum)en.Status,
                RequestedDate = additionalInfoLookup[en.Id].RequestDate,
                Completed = additionalInfoLookup[en.Id].Completed,
                Total = additionalInfoLookup[en.Id].Total,
                DueDate = additionalInfoLookup[en.Id].DueDate,
                IsManual = additionalInfoLookup[en.Id].IsManual,
            });
        }

        /// <summary>
        /// Accepts only PermissionsReviewTaskCreationOptions. Any other options type, including
        /// null, throws ArgumentException before anything is written.
        /// </summary>
        public async Task<BaseTaskCreationResult> CreateTask(BaseTaskCreationOptions taskCreationOptions)
        {
            if (!(taskCreationOptions is PermissionsReviewTaskCreationOptions options))
            {
                throw new ArgumentException("Invalid options for creating a PermissionsOverview task");
            }

            // The role set from the point roles service is sent as RoleTypes with the creation
            // request. A null SiteIds stays null rather than becoming an empty list.
            var accessRoles = _pointRolesService.GetRolesWithAccessForPointCollaborators();
            var taskEntries = await _taskRepository.CreatePermissionReviewTasks(new CreatePermissionReviewEntry()
            {
                TenantId = options.TenantId,
                SiteIds = options.SiteIds?.ToList(),
                PermissionReviewId = options.PermissionReviewId,
                RoleTypes = accessRoles
            });
            

            // The result pairs the review id with the task entries the repository created.
            return new PermissionsReviewTaskCreationResult(options.PermissionReviewId, taskEntries);
        }

        /// <summary>
        /// Returns false when the tenant has no options record, as well as when the options are
        /// disabled. The async lookup is waited on synchronously through Result.
        /// </summary>
        public bool IsEnabled(int tenantId)
        {
            var prOptions = _permissionsReviewPolicyRepository.GetPermissionsReviewOptions(tenantId).Result;
            return prOptions != null && prOptions.IsEnabled;
        }

        /// <summary>
        /// Checks if a Permission Review Process should be created now and creates one if the time comes.
        /// </summary>
        public async Task EnsurePermissionReviewSchedule(int tenantId)
        {
            // Holds the earliest next run among enabled policies applied to active sites. It stays
            // null when no policy qualifies, and that sends the method into the cleanup branch
            // below.
            DateTime? nextRunTimeUtc = null;
            var prOptions = await _permissionsReviewPolicyRepository.GetPermissionsReviewOptions(tenantId);
            var permissionReviewPolicies = (await _permissionsReviewPolicyRepository.GetPermissionsReviewPolicies(tenantId)).ToList();

            foreach (var prp in permissionReviewPolicies)
            {
                if (prp.IsEnabled)
                {
                    // Every policy uses the tenant-wide StartDate and differs only by Recurrence.
                    // StartDate is read from the options without a null check, so the options must
                    // exist whenever a policy is enabled. Example: start Jan 10, recurrence 6 and
                    // today Mar 1 give Jul 10 local time, which is then converted to UTC.
                    var policyNextRunTime = GetNextPermissionReviewStartDate(tenantId, prOptions.StartDate, prp.Recurrence);
                    var policyNextRunTimeUTC = policyNextRunTime.ToUniversalTime();
                    
                    // The stored date is written only when it is missing or differs, so a repeat
                    // run with no change does no writes.
                    if (prp.NextReviewUTC == null || prp.NextReviewUTC.Value != policyNextRunTimeUTC)
                    {
                        await _permissionsReviewPolicyRepository.UpdatePermissionsReviewPolicyNextReviewDate(prp.Id, policyNextRunTimeUTC);
                    }

                    // A policy that covers no active site still has its stored date updated above,
                    // but it cannot set the tenant's next run.
                    var isPolicyAppliedToActiveSites = await _permissionsReviewPolicyRepository.IsPolicyAppliedToActiveSites(prp.Id);

                    //if the policy review date is sooner than the current sooner run time or its the first one
                    if (isPolicyAppliedToActiveSites && (nextRunTimeUtc == null || nextRunTimeUtc > policyNextRunTimeUTC))
                    {
                        nextRunTimeUtc = policyNextRunTimeUTC;
                    }
                }
                else if (prp.NextReviewUTC != null)
                {
                    // Disabled policies lose any stored next review date.
                    await _permissionsReviewPolicyRepository.UpdatePermissionsReviewPolicyNextReviewDate(prp.Id, null);
                }
            }

            if(nextRunTimeUtc != null)
            {
                // The due date is WorkDays work days after the run time, computed by the shared
                // date utility.
                var dueDate = DateTimeUtils.AddWorkDays(nextRunTimeUtc.Value, prOptions.WorkDays);
                // Only one future review is looked up for the tenant. It is moved when its request
                // or due date no longer matches, and otherwise left alone.
                var pendingReview = await _taskRepository.GetFuturePermissionReview(tenantId);

                if (pendingReview != null)
                {
                    if (pendingReview.RequestDate != nextRunTimeUtc.Value || pendingReview.DueDate != dueDate)
                    {
                        await _taskRepository.UpdatePermissionReviewDates(pendingReview.Id, nextRunTimeUtc.Value, dueDate);
                    }
                }
                else
                {
                    // A new scheduled review is created as not manual (false), with status Pending
                    // and its email step NotSent.
                    await _taskRepository.CreatePermissionReview(tenantId, nextRunTimeUtc.Value, dueDate, false, TaskStatusEnum.Pending, EmailStepEnum.NotSent);
                }

            }
            else
            {
                var pendingReview = await _taskRepository.GetFuturePermissionReview(tenantId);
                //no enabled policies were found, so delete the pending (if it exists)
                if (pendingReview != null)
                {
                    await _taskRepository.DeletePermissionReview(pendingReview.Id);
                }

                // With no qualifying policy, a scheduled review already in progress is also
                // closed, by marking it Completed rather than deleting it.
                var activeReview = await _taskRepository.GetPendingScheduledPermissionReview(tenantId);
                if (activeReview != null)
                {
                    await _taskRepository.SetPermissionReviewStatus(activeReview.Id, TaskStatusEnum.Completed);
                }
            }
        }

        /// <summary>
        /// Uses the same WorkDays offset as the scheduler, so a request date mapped here gets the
        /// same due date the scheduler stores. The options must exist for the tenant.
        /// </summary>
        public DateTime GetDueDateFromRequestDate(DateTime requestDate, int tenantId)
        {
            var prOptions = _permissionsReviewPolicyRepository.GetPermissionsReviewOptions(tenantId).Result;
            return requestDate.AddWorkDays(prOptions.WorkDays);
        }

        /// <summary>
        /// Gets the next time, in the future, a Permission Review Process should be created for the current policies.
        /// </summary>
        /// <param name="recurrencePeriod">How often to re-run the Review</param>
        public DateTime GetNextPermissionReviewStartDate(int tenantId, DateTime startDate, int recurrencePeriod)
        {
            // A zero or negative period would keep the month loops below from ever advancing, so
            // such periods are rejected first.
            if (recurrencePeriod <= 0)
                throw new ArgumentException("Access Review recurrence period must be a positive integer");

            // The start is compared against DateTime.Today, which is local time, so it is
            // converted to local time first.
            DateTime nextReviewStart = startDate.ToLocalTime();
            
            // Steps forward whole periods until the date is strictly after today. AddMonths clamps
            // to the month's last day, so Jan 31 plus 1 month is Feb 28 in a non-leap year, and
            // later steps continue from the 28th.
            while (nextReviewStart <= DateTime.Today)
            {
                nextReviewStart = nextReviewStart.AddMonths(recurrencePeriod);
            }

            // Blocks on the repository call. If a scheduled review is pending, the next start must
            // not fall inside its window from request date to due date.
            var pendingReview = _taskRepository.GetPendingScheduledPermissionReview(tenantId).Result;
            
            if (pendingReview != null)
            {
                // Example: with a pending window of Jul 1 to Jul 20, a candidate of Jul 10 and a
                // period of 1, the date moves to Aug 10, which is outside the window, so the loop
                // stops.
                while (nextReviewStart <= pendingReview.DueDate && nextReviewStart >= pendingReview.RequestDate)
                {
                    nextReviewStart = nextReviewStart.AddMonths(recurrencePeriod);
                }
            }
            // Before it is returned, the date passes through the same work-day helper used for due
            // dates, with zero days added.
            nextReviewStart = nextReviewStart.AddWorkDays(0);
            return nextReviewStart;
            
        }
    }
}
