/*
 * Progress notifier for a policy action that writes to the database only when the job starts.
 * OnJobStarted records an Execution log entry that ties the policy violation from the initial
 * state to this action and, when given, the acting user. Updates are ignored, and both finish
 * overloads only set IsJobFinishedCalled, so this class stores no completion status.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Policies;

namespace MivaVex.SecurityManager.Business.UserAction
{
    public class PolicyActionDatabaseProgressNotifier : IProgressNotifier
    {
        private readonly IPolicyEnforcementRepository _policyEnforcementRepository;
        private readonly PolicyViolationProgressNotifierInitialState _initialState;
        private readonly int _actionId;
        private readonly int? _userId;

        public PolicyActionDatabaseProgressNotifier(int actionId, int? userId, PolicyViolationProgressNotifierInitialState initialState, IPolicyEnforcementRepository policyEnforcementRepository)
        {
            _policyEnforcementRepository = policyEnforcementRepository;
            _initialState = initialState;
            _actionId = actionId;
            _userId = userId;
        }

        public int Id => _actionId;
        public bool IsJobFinishedCalled { get; private set; }
        /// <summary>
        /// Kept for callers, but never invoked by this class.
        /// </summary>
        public System.Action<int, string> ProgressChanged { get; set; }

        public void OnJobStarted(object startData)
        {
            // CreatedOn is taken in UTC at the moment the job starts.
            _policyEnforcementRepository.CreatePolicyViolationActionLog(new NewPolicyViolationActionLogInfo
            {
                PolicyViolationId = _initialState.PolicyViolationId,
                ActionId = _actionId,
                PrincipalId = _userId,
                CreatedOn = DateTime.UtcNow,
                LogType = PolicyLogTypeEnum.Execution
            });
        }

        public void OnJobUpdated(object updateData)
        {
            // No action needed
        }

        public void OnJobFinished(object finishData)
        {
            IsJobFinishedCalled = true;
        }

        /// <summary>
        /// The status argument is ignored.
        /// </summary>
        public void OnJobFinished(object finishData, Base.Enums.ProgressActionStateEnum status)
        {
            IsJobFinishedCalled = true;
        }
    }
}
