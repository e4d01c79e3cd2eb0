/*
 * Creates progress notifiers for user actions, either fresh, for policy violations, or tied to an
 * existing action id. It also reports finished jobs, and the reported state defaults to Completed.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;

namespace MivaVex.SecurityManager.Base.Notifier
{
    public interface IUserActionsProgressNotifierService
    {
        IProgressNotifier CreateProgressNotifier(ProgressNotifierInitialState initialState);

        IProgressNotifier CreatePolicyViolationProgressNotifier(PolicyViolationProgressNotifierInitialState initialState);

        IProgressNotifier CreateProgressNotifier(int existingActionId, ProgressNotifierInitialState initialState);

        void NotifyJobFinished(int tenantId, ProgressJobTypeEnum type, string originUrl, IPointSecurityContext securityContext, ProgressActionStateEnum state = ProgressActionStateEnum.Completed);
    }
}
