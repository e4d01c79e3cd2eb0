/*
 * Reports the progress of one user action to the UserActionHub group of the user who started it.
 * OnJobStarted stores the start data, and every later message resends it as InitialDetails beside
 * the current details. OnJobUpdated sends updates while the job is still running. Either
 * OnJobFinished overload closes the job and stamps an end time.
 */
using System;
using Microsoft.AspNet.SignalR;
using MivaVex.SecurityManager.Application.SignalR.Hubs;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Notifier;

namespace MivaVex.SecurityManager.Application.SignalR.Notifiers
{
    public class UserProgressNotifier : IProgressNotifier
    {
        private readonly int _actionId;
        private readonly Guid? _userId;
        private readonly ProgressNotifierInitialState _initialState;
        /// <summary>
        /// Remains null until OnJobStarted runs, so updates sent earlier carry no InitialDetails.
        /// </summary>
        private object _startData;
        private readonly DateTime _executionStartTime;

        public UserProgressNotifier(int actionId, Guid? userId, DateTime executionStartTime, ProgressNotifierInitialState initialState)
        {
            _actionId = actionId;
            _userId = userId;
            _initialState = initialState;
            _executionStartTime = executionStartTime;
        }

        public bool IsJobFinishedCalled { get; private set; }
        public System.Action<int, string> ProgressChanged { get; set; }

        public int Id => _actionId;

        public void OnJobStarted(object startData)
        {
            _startData = startData;
            // Only the start message passes isStart as true, so clients can tell the first message
            // apart from later ones.
            notify(startData, ProgressActionStateEnum.Started, true);
        }

        public void OnJobUpdated(object updateData)
        {
            notify(updateData, ProgressActionStateEnum.Started);
        }

        public void OnJobFinished(object finishData)
        {
            // The flag is set before notify runs, so it stays true even if the send throws.
            IsJobFinishedCalled = true;

            notify(finishData, ProgressActionStateEnum.Success);
        }

        public void OnJobFinished(object finishData, ProgressActionStateEnum status)
        {
            IsJobFinishedCalled = true;

            notify(finishData, status);
        }

        private void notify(object details, ProgressActionStateEnum status, bool isStart = false)
        {
            // Any status other than Started counts as finished, so Success or a failure status
            // passed to the second overload both set ExecutionEndTime to the current UTC time.
            var isFinished = status != ProgressActionStateEnum.Started;

            var hubContext = GlobalHost.ConnectionManager.GetHubContext<UserActionHub>();

            // Targets the group named by the lowercased user id, plus the isStart flag as a second
            // argument. Tenant, URL and type come from the initial state on every message.
            hubContext.Clients.Group(_userId.ToString()?.ToLower()).progressUpdate(new UserActionDataDTO
            {
                Id = _actionId,
                TenantDatabaseId = _initialState.TenantId,
                Url = _initialState.OriginUrl,
                Type = _initialState.Type,
                State = status,
                ExecutionStartTime = _executionStartTime,
                ExecutionEndTime = isFinished ? (DateTime?)DateTime.UtcNow : null,
                InitialDetails = _startData,
                Details = details
            }, isStart);
        }
    }
}
