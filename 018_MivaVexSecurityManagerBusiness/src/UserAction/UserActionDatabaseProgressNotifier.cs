/*
 * Mirrors an action's progress into the user action log, keyed by the action id. OnJobStarted sets
 * the log to InProgress with the start data as JSON. Each OnJobUpdated appends one detail entry,
 * and OnJobFinished sets the final state and appends the finish data as a detail entry. All JSON
 * is written with AppProperties.DefaultJsonFormater.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Notifier;

namespace MivaVex.SecurityManager.Business.UserAction
{
    public class UserActionDatabaseProgressNotifier : IProgressNotifier
    {
        private readonly IUserActionLogsRepository _userActionLogsRepository;
        private readonly ProgressNotifierInitialState _initialState;
        private readonly int _actionId;


        public UserActionDatabaseProgressNotifier(int actionId, ProgressNotifierInitialState initialState, IUserActionLogsRepository userActionLogsRepository)
        {
            _userActionLogsRepository = userActionLogsRepository;
            _initialState = initialState;
            _actionId = actionId;
        }

        public bool IsJobFinishedCalled { get; private set; }
        /// <summary>
        /// Kept for callers, but never invoked by this class.
        /// </summary>
        public System.Action<int, string> ProgressChanged { get; set; }
        public int Id => _actionId;

        public void OnJobStarted(object startData)
        {
            _userActionLogsRepository.UpdateUserActionLog(
                    _actionId,
                    ProgressActionStateEnum.InProgress,
                    JsonConvert.SerializeObject(startData, AppProperties.DefaultJsonFormater)
                );
        }

        /// <summary>
        /// With null updateData, the list passed holds a single null element rather than none.
        /// </summary>
        public void OnJobUpdated(object updateData)
        {
            _userActionLogsRepository.AddUserActionDetails(
                    new List<UserActionDetailEntry>
                    {
                        createDetailEntry(updateData)
                    }
                );
        }

        /// <summary>
        /// This overload always records Ended and sets IsJobFinishedCalled, as the status overload
        /// does.
        /// </summary>
        public void OnJobFinished(object finishData)
        {
            IsJobFinishedCalled = true;

            // null is passed where OnJobStarted passes the serialized start data.
            _userActionLogsRepository.UpdateUserActionLog(
                        _actionId,
                        ProgressActionStateEnum.Ended,
                        null,
                        new List<UserActionDetailEntry>
                        {
                            createDetailEntry(finishData)
                        }
                    );
        }

        public void OnJobFinished(object finishData, ProgressActionStateEnum status)
        {
            // The flag is set before the repository call, so it stays true even if recording
            // throws. The caller's status is stored as given.
            IsJobFinishedCalled = true;

            _userActionLogsRepository.UpdateUserActionLog(
                        _actionId,
                        status,
                        null,
                        new List<UserActionDetailEntry>
                        {
                            createDetailEntry(finishData)
                        }
                    );
        }

        /// <summary>
        /// Returns null for null data. Otherwise ActionLogId links the JSON detail to this action's
        /// log entry.
        /// </summary>
        private UserActionDetailEntry createDetailEntry(object detailData)
        {
            if (detailData == null)
                return null;

            string detailAsString = JsonConvert.SerializeObject(detailData, AppProperties.DefaultJsonFormater);
            return new UserActionDetailEntry
            {
                ActionLogId = _actionId,
                Details = detailAsString
            };
        }
    }
}
