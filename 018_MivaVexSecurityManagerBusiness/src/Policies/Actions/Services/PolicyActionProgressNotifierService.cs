using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.FeatureUsage;
using MivaVex.SecurityManager.Business.Policies.Interfaces;

namespace MivaVex.SecurityManager.Business.Policies.Actions.Services
{
    /// <summary>
    /// Runs a policy action under a policy violation progress notifier, so the action is logged
    /// both as a user action and on the violation's timeline. A failed action is logged, reported
    /// through the notifier as failed and answered with false; it is not thrown to the caller.
    /// </summary>
    public class PolicyActionProgressNotifierService : IPolicyActionProgressNotifierService
    {
        private readonly IUserActionsProgressNotifierService _userActionsProgressNotifierService;

        public PolicyActionProgressNotifierService(IUserActionsProgressNotifierService userActionsProgressNotifierService)
        {
            _userActionsProgressNotifierService = userActionsProgressNotifierService;
        }

        public async Task<bool> ExecuteAction<T>(T actionParameters, PolicyViolationProgressNotifierInitialState initialState,
            Func<T, IProgressNotifier, Task> action)
        {
            var (executed, _) = await ExecuteActionWithResult<T, object>(actionParameters, initialState, async (parameters, notifier) =>
            {
                await action(parameters, notifier);
                return null;
            });

            return executed;
        }

        public async Task<(bool executed, TResult result)> ExecuteActionWithResult<T, TResult>(T actionParameters,
            PolicyViolationProgressNotifierInitialState initialState,
            Func<T, IProgressNotifier, Task<TResult>> action)
        {
            IProgressNotifier progressNotifier = null;
            try
            {
                progressNotifier = _userActionsProgressNotifierService.CreatePolicyViolationProgressNotifier(initialState);
                progressNotifier.OnJobStarted(null);

                var result = await action(actionParameters, progressNotifier);

                // An action that finished its job itself has already reported its state.
                if (!progressNotifier.IsJobFinishedCalled)
                {
                    progressNotifier.OnJobFinished(null, ProgressActionStateEnum.Completed);
                }

                return (true, result);
            }
            catch (Exception exception)
            {
                LogManager.WriteException(exception, progressNotifier == null
                    ? "Failed to initialize progress notifier"
                    : "There was an error while executing policy action");
                AnalyticsMonitor.Monitor.RecordException(exception);

                progressNotifier?.OnJobFinished(null, ProgressActionStateEnum.Error);

                return (false, default(TResult));
            }
        }
    }
}
