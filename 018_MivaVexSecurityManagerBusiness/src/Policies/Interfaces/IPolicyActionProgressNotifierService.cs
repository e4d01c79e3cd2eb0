/*
 * Contract for running a caller-supplied action with an IProgressNotifier that starts from a
 * policy violation initial state. The bool reports whether the action ran, and the second form
 * also returns the action's result.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Notifier;

namespace MivaVex.SecurityManager.Business.Policies.Interfaces
{
    public interface IPolicyActionProgressNotifierService
    {
        Task<bool> ExecuteAction<T>(T actionParameters, PolicyViolationProgressNotifierInitialState initialState,
            System.Func<T, IProgressNotifier, Task> action);

        Task<(bool executed, TResult result)> ExecuteActionWithResult<T, TResult>(T actionParameters,
            PolicyViolationProgressNotifierInitialState initialState,
            System.Func<T, IProgressNotifier, Task<TResult>> action);
    }
}
