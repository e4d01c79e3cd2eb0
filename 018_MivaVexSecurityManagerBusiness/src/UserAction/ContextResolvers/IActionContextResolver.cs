/*
 * Tests whether an action's initial state belongs to this resolver, and handles such actions
 * asynchronously by ID.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Notifier;

namespace MivaVex.SecurityManager.Business.UserAction.ContextResolvers
{
    public interface IActionContextResolver
    {
        bool DoesActionBelongToContext(ProgressNotifierInitialState actionState);
        Task HandleAction(int actionId, ProgressNotifierInitialState actionState);
    }
}
