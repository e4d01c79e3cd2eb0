/*
 * Runs user actions with a progress notifier and supports site permissions reviews. Each
 * ExecuteAction variant hands the parameters and a notifier to the caller's delegate. Overloads
 * that take a ProgressNotifierInitialState start from that state, while overloads that take an
 * IProgressNotifier reuse one the caller already holds.
 */
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.DTO.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using System;
using System.Security.Principal;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Base.Interfaces.UserActions
{
    public interface IUserActionHelper
    {
        /// <summary>
        /// This overload returns void even though its delegate is asynchronous. A caller therefore
        /// cannot await the action through this call.
        /// </summary>
        void ExecuteAction<T>(T actionParameters, ProgressNotifierInitialState initialState,
            Func<T, IProgressNotifier, Task> action);

        void ExecuteAction<T>(T actionParameters, ProgressNotifierInitialState initialState, Action<T, IProgressNotifier> action);

        Task ExecuteAction<T>(T actionParameters, IProgressNotifier progressNotifier, Func<T, IProgressNotifier, Task> action);

        Task<TResult> ExecuteActionWithResult<T, TResult>(T actionParameters, ProgressNotifierInitialState initialState, Func<T, IProgressNotifier, Task<TResult>> action);

        Task<TResult> ExecuteActionWithResult<T, TResult>(T actionParameters, IProgressNotifier progressNotifier, Func<T, IProgressNotifier, Task<TResult>> action);

        /// <summary>
        /// Despite its name, this overload returns a plain Task with no result value.
        /// </summary>
        Task ExecuteActionWithResult<T>(T actionParameters, ProgressNotifierInitialState initialState, Func<T, IProgressNotifier, Task> action);

        /// <summary>
        /// The site and tenant of the permissions review the info names.
        /// </summary>
        Task<(int siteId, int tenantId)> GetSiteIdAndTenantId(PermissionsReviewInfo permissionsReviewInfo);

        /// <summary>
        /// Throws when the user may not access the site of the tenant.
        /// </summary>
        Task EnsureCanAccessAndFilterSite(IPrincipal user, int tenantId, int siteId);

        Task LogUserCompletedReview(TenantInfo tenant, int siteId, int tenantId, int permissionsReviewId, CompletedSitePermissionsReviewInfoDTO completedReviewInfo);
    }
}
