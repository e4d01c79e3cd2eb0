/*
 * Declares resolving a user action's context from its id and its initial progress-notifier state.
 */
using MivaVex.SecurityManager.Base.Notifier;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface IUserActionContextResolverService
    {
        Task ResolveUserActionContext(int actionId, ProgressNotifierInitialState actionState);
    }
}
