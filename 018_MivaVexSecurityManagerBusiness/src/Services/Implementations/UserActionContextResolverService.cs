/*
 * Dispatches a user action to each registered context resolver that claims it. The matching
 * handlers run concurrently, and any failure is logged rather than rethrown. The resolver list is
 * filled once in the constructor and only read afterwards.
 */
namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using global::MivaVex.SecurityManager.Base.Interfaces.Repositories;
    using global::MivaVex.SecurityManager.Base.Notifier;
    using global::MivaVex.SecurityManager.Base.Utilities;
    using global::MivaVex.SecurityManager.Business.UserAction.ContextResolvers;
    using global::MivaVex.SecurityManager.Business.Services.Contracts;
    using Unity;

    public class UserActionContextResolverService : IUserActionContextResolverService
    {
        private readonly List<IActionContextResolver> _actionContextResolvers = new List<IActionContextResolver>();
        
        public UserActionContextResolverService(ITaskRepository taskRepository)
        {
            // Only the permissions-review resolver is registered; any further resolver would be
            // added to this array and receive the same repository.
            this._actionContextResolvers.AddRange(new IActionContextResolver[] { new PermissionsReviewActionContextResolver(taskRepository) });
        }

        public async Task ResolveUserActionContext(int actionId, ProgressNotifierInitialState actionState)
        {
            try
            {
                // ToList forces the filtering and the HandleAction calls to happen inside the try,
                // so synchronous throws are caught too; with no matching resolver, WhenAll
                // completes at once.
                await Task.WhenAll(this._actionContextResolvers.Where(x => x.DoesActionBelongToContext(actionState)).Select(actionContextResolver => actionContextResolver.HandleAction(actionId, actionState)).ToList());
            }
            catch (Exception e)
            {
                LogManager.WriteException(e, "Error while resolving action context.", false);
            }
        }
    }
}
