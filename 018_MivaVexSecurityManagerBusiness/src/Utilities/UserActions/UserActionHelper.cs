/*
 * Runs user actions under a progress notifier. It also resolves and checks the site a permissions
 * review belongs to and records a completed review. The ExecuteAction overloads that return void
 * start the action on a background Task and return at once, so their failures reach only logging
 * and the notifier. The overloads that return a Task rethrow failures to the awaiting caller.
 * Overloads given a ProgressNotifierInitialState create the notifier through the notifier service,
 * and the others use the caller's notifier. Every overload ends in handleActionFinish, which logs
 * and records any error and closes the notifier's job unless the action already closed it after
 * succeeding.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.UserActions;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.Utilities.UserActions
{
    public class UserActionHelper : IUserActionHelper
    {
        private readonly IUserActionsProgressNotifierService _userActionsProgressNotifierService;
        private readonly IPointSecurityContextFactory _pointSecurityContextFactory;
        private readonly IUserActionLogsRepository _userActionLogsRepository;
        private readonly ITaskRepository _taskRepository;

        public UserActionHelper(IUserActionsProgressNotifierService userActionsProgressNotifierService, IPointSecurityContextFactory pointSecurityContextFactory,
            IUserActionLogsRepository userActionLogsRepository, ITaskRepository taskRepository)
        {
            _userActionsProgressNotifierService = userActionsProgressNotifierService;
            _pointSecurityContextFactory = pointSecurityContextFactory;
            _userActionLogsRepository = userActionLogsRepository;
            _taskRepository = taskRepository;
        }

        /// <summary>
        /// The site the user reviews in the permissions review (or in the review of the task the
        /// info names) and the review's tenant. Throws when the user reviews no site in it.
        /// </summary>
        public async Task<(int siteId, int tenantId)> GetSiteIdAndTenantId(PermissionsReviewInfo permissionsReviewInfo)
        {
            using (var context = new SSMEntities())
            {
                int permissionsReviewId = permissionsReviewInfo.Id;
                if (!permissionsReviewInfo.IsPermissionsReviewId)
                {
                    // When the id is a task id, the task's tenant is read first because the
                    // repository lookup needs it; if no task matches, FirstOrDefaultAsync yields 0
                    // and that 0 is passed on.
                    int taskTenantId = await context.PointTasks.Where(t => t.Id == permissionsReviewInfo.Id).Select(t => t.TenantId).FirstOrDefaultAsync();
                    permissionsReviewId = await _taskRepository.GetPermissionsReviewIdForTask(taskTenantId, permissionsReviewInfo.Id)
                        ?? throw new Exception("Error while getting the id of the Access Review the passed task id is part of.");
                }

                // Only the first matching row is taken, and its tenant comes from the linked
                // review rather than from the task.
                var review = await context.UserPermissionReviews
                    .Where(r => r.PermissionReviewId == permissionsReviewId && r.UserId == permissionsReviewInfo.UserId)
                    .Select(r => new { r.SiteId, r.PermissionReview.TenantId })
                    .FirstOrDefaultAsync();
                if (review == null)
                {
                    throw new Exception("The user reviews no site in this Access Review.");
                }

                return (review.SiteId, review.TenantId);
            }
        }

        /// <summary>
        /// The method is not async, so an unauthorized site raises UnauthorizedSiteAccessException
        /// at the call itself rather than through the returned task.
        /// </summary>
        public Task EnsureCanAccessAndFilterSite(IPrincipal user, int tenantId, int siteId)
        {
            if (!_pointSecurityContextFactory.CreateSecurityContext(user).GetSitePermissions(tenantId).CanAccessObject(siteId))
            {
                throw new UnauthorizedSiteAccessException(siteId);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Records the completed review as a finished user action of the tenant, tied to the
        /// review's site, so that it is listed among the review's actions. A review another user
        /// completed first is not recorded again.
        /// </summary>
        public async Task LogUserCompletedReview(TenantInfo tenant, int siteId, int tenantId, int permissionsReviewId, CompletedSitePermissionsReviewInfoDTO completedReviewInfo)
        {
            if (completedReviewInfo.IsAlreadyCompletedByAnotherUser)
            {
                return;
            }

            // The log time is the review's completion time, or the current UTC time when that is
            // null. The id returned here is needed by the two calls that follow: one marks the log
            // Complete and the other links it to the review and site.
            int actionId = await _userActionLogsRepository.CreateUserActionLog(tenantId, null, completedReviewInfo.CompletedOn ?? DateTime.UtcNow, ProgressJobTypeEnum.CompletePermissionsReview);
            await _userActionLogsRepository.UpdateUserActionLog(actionId, ProgressActionStateEnum.Complete);
            await _taskRepository.CreatePermissionsReviewAction(actionId, permissionsReviewId, siteId);
        }

        /// <summary>
        /// Fire-and-forget: the Task from Task.Run is not returned, so the caller cannot await the
        /// action or observe its exceptions.
        /// </summary>
        public void ExecuteAction<T>(T actionParameters, ProgressNotifierInitialState initialState, Func<T, IProgressNotifier, Task> action)
        {
            Task.Run(async () =>
            {
                Exception error = null;

                IProgressNotifier progressNotifier = null;

                try
                {
                    // Notifier creation sits inside the try, so a failure there also reaches
                    // handleActionFinish, which then sees a null notifier.
                    progressNotifier = _userActionsProgressNotifierService.CreateProgressNotifier(initialState);

                    await action(actionParameters, progressNotifier);
                }
                catch (Exception exception)
                {
                    error = exception;
                }
                finally
                {
                    handleActionFinish(error, progressNotifier);
                }
            });
        }

        /// <summary>
        /// Same flow as the overload above, but for a synchronous action that runs entirely on the
        /// thread-pool thread.
        /// </summary>
        public void ExecuteAction<T>(T actionParameters, ProgressNotifierInitialState initialState, Action<T, IProgressNotifier> action)
        {
            Task.Run(() =>
            {
                Exception error = null;

                IProgressNotifier progressNotifier = null;

                try
                {
                    progressNotifier = _userActionsProgressNotifierService.CreateProgressNotifier(initialState);

                    action(actionParameters, progressNotifier);
                }
                catch (Exception exception)
                {
                    error = exception;
                }
                finally
                {
                    handleActionFinish(error, progressNotifier);
                }
            });
        }

        /// <summary>
        /// Uses the caller's notifier. The finally block runs handleActionFinish before the
        /// rethrown exception reaches the awaiting caller.
        /// </summary>
        public async Task ExecuteAction<T>(T actionParameters, IProgressNotifier progressNotifier, Func<T, IProgressNotifier, Task> action)
        {
            Exception error = null;

            try
            {
                await action(actionParameters, progressNotifier);
            }
            catch (Exception exception)
            {
                error = exception;
                throw;
            }
            finally
            {
                handleActionFinish(error, progressNotifier);
            }
        }

        /// <summary>
        /// Creates the notifier from initialState and returns the action's result; any failure is
        /// logged, sent to the notifier and rethrown.
        /// </summary>
        public async Task<TResult> ExecuteActionWithResult<T, TResult>(T actionParameters, ProgressNotifierInitialState initialState, Func<T, IProgressNotifier, Task<TResult>> action)
        {
            Exception error = null;

            IProgressNotifier progressNotifier = null;

            try
            {
                progressNotifier = _userActionsProgressNotifierService.CreateProgressNotifier(initialState);

                return await action(actionParameters, progressNotifier);
            }
            catch (Exception exception)
            {
                error = exception;
                throw;
            }
            finally
            {
                handleActionFinish(error, progressNotifier);
            }
        }

        /// <summary>
        /// Returns no value. It differs from the awaitable ExecuteAction only in creating the
        /// notifier from initialState.
        /// </summary>
        public async Task ExecuteActionWithResult<T>(T actionParameters, ProgressNotifierInitialState initialState, Func<T, IProgressNotifier, Task> action)
        {
            Exception error = null;

            IProgressNotifier progressNotifier = null;

            try
            {
                progressNotifier = _userActionsProgressNotifierService.CreateProgressNotifier(initialState);

                await action(actionParameters, progressNotifier);
            }
            catch (Exception exception)
            {
                error = exception;
                throw;
            }
            finally
            {
                handleActionFinish(error, progressNotifier);
            }
        }

        /// <summary>
        /// Caller-supplied notifier with a returned result; failures are recorded and then
        /// rethrown.
        /// </summary>
        public async Task<TResult> ExecuteActionWithResult<T, TResult>(T actionParameters, IProgressNotifier progressNotifier, Func<T, IProgressNotifier, Task<TResult>> action)
        {
            Exception error = null;

            try
            {
                return await action(actionParameters, progressNotifier);
            }
            catch (Exception exception)
            {
                error = exception;
                throw;
            }
            finally
            {
                handleActionFinish(error, progressNotifier);
            }
        }

        private void handleActionFinish(Exception error, IProgressNotifier progressNotifier, int? delay = null)
        {
            // A null notifier is logged as an initialization failure, whatever error holds.
            if (progressNotifier == null)
            {
                LogManager.WriteException(error, "Failed to initialize progress notifier");
            }
            else if (error != null)
            {
                LogManager.WriteException(error, "There was an error while executing user action");
            }
            // Every error is also sent to analytics, whether or not a notifier exists.
            if (error != null)
            {
                AnalyticsMonitor.Monitor.RecordException(error);
            }

            // Finishing is skipped when there is no notifier, or when the action succeeded and
            // already finished the job itself. After an error, OnJobFinished runs even if the
            // action had already called it.
            if (progressNotifier == null || (error == null && progressNotifier.IsJobFinishedCalled))
            {
                return;
            }

            if (delay.HasValue)
            {
                Task.Delay(delay.Value).ContinueWith((delayResult) =>
                {
                    progressNotifier.OnJobFinished(error != null ? new UnexpectedActionErrorDTO(error.Message) : null, error != null ? ProgressActionStateEnum.Failed : ProgressActionStateEnum.Complete);
                });
            }
            else
            {
                // An error finishes the job as Failed with the exception message; success finishes
                // it as Complete with no error object.
                progressNotifier.OnJobFinished(error != null ? new UnexpectedActionErrorDTO(error.Message) : null, error != null ? ProgressActionStateEnum.Failed : ProgressActionStateEnum.Complete);
            }
        }
    }
}
