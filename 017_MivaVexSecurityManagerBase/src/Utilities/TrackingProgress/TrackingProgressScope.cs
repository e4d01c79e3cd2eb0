/*
 * Builds a tree of progress steps from nested using blocks. A scope reports an in-progress step
 * when created and a final Ok, Warning or Error step when disposed; TrackAction, TrackFunc and
 * AddMessage report child steps under the innermost open scope. The innermost scope id, the
 * running action id and the registry of open scopes are static and shared by every instance, so
 * scopes must be disposed innermost first. Failures inside a scope mark it and, through chained
 * FailedAction events, every enclosing scope.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Base.Utilities.TrackingProgress
{
    public class TrackingProgressScope : IDisposable
    {
        private string _currentId;
        private string _parentId;
        private string _previousScopeId;
        private ProgressTrackingBase _trackedOperation;
        /// <summary>
        /// A parent subscribes here through proccessChildFailedAction; the empty starting handler
        /// lets it be raised with no subscriber.
        /// </summary>
        private event EventHandler<ChildFailedActionEventArgs> FailedAction = (e, i) => { };

        private string _inProgressMessage;
        private string _successMessage;
        private string _errorMessage;
        private bool _verbose;
        private bool _isInherited;
        /// <summary>
        /// Set by this scope's own failures or any child's; Dispose reads both to pick the final
        /// status.
        /// </summary>
        private bool _failedAsError = false;
        private bool _failedAsWarning = false;

        private bool _isLastActionSuccessful;

        /// <summary>
        /// Id of the innermost open scope, used as ParentId for every step reported by any scope.
        /// </summary>
        private static string _currentScopeId;
        private static string _currentTrackingActionId;
        /// <summary>
        /// Open scopes by id, created on first registration; parents are looked up here to chain
        /// failure events.
        /// </summary>
        private static Dictionary<string, TrackingProgressScope> _trackingScopes;

        public TrackingProgressScope(ProgressTrackingBase trackedOperation, string inProgressMessage, string successMessage, string errorMessage, bool verbose = false)
        {
            _trackedOperation = trackedOperation;

            _currentId = Guid.NewGuid().ToString();

            _inProgressMessage = inProgressMessage;
            _successMessage = successMessage;
            _errorMessage = errorMessage;
            _verbose = verbose;

            _previousScopeId = CurrentScopeId;

            if (CurrentScopeId == null)
            {
                _currentScopeId = _currentId;
                _parentId = null;
            }
            else
            {
                _parentId = CurrentScopeId;
                _currentScopeId = _currentId;
            }

            if (_parentId != null)
            {
                // The parent must still be registered; a missing id throws KeyNotFoundException.
                var parentScope = _trackingScopes[_parentId];
                FailedAction += parentScope.proccessChildFailedAction;
            }

            // The in-progress step is raised before registration, with the same id the closing
            // step will use.
            _trackedOperation.RaiseStep(new ProgressStepInformation() { Id = _currentId, Description = inProgressMessage, Status = ProgressStatusEnum.InProgress, ParentId = _parentId });
            registerTrackingScope(_currentId, this);
        }

        /// <summary>
        /// Attaches to the current scope without a step of its own: its tracked steps appear under
        /// that scope and its failures mark it. An open scope must exist, or the dictionary lookup
        /// throws.
        /// </summary>
        public TrackingProgressScope(ProgressTrackingBase trackedOpertaion)
        {
            _trackedOperation = trackedOpertaion;
            _isInherited = true;
            _currentScopeId = CurrentScopeId;
            var currentScope = _trackingScopes[_currentScopeId];
            FailedAction += currentScope.proccessChildFailedAction;
        }

        public void Dispose()
        {
            if (_isInherited)
            {
                var currentScope = _trackingScopes[_currentScopeId];
                FailedAction -= currentScope.proccessChildFailedAction;
            }
            else
            {
                var status = ProgressStatusEnum.Ok;
                var message = _successMessage;

                // Error outranks Warning; a warning-only scope still closes with the success
                // message, e.g. one warned child gives Warning with _successMessage.
                if (_failedAsWarning)
                    status = ProgressStatusEnum.Warning;
                if (_failedAsError)
                {
                    status = ProgressStatusEnum.Error;
                    message = _errorMessage;
                }

                _trackedOperation.RaiseStep(new ProgressStepInformation() { Id = _currentId, Description = message, Status = status, ParentId = _parentId });

                // Removes the scope that is current now, which is this one only when scopes close
                // innermost first.
                if (_currentScopeId != null && _trackingScopes.ContainsKey(_currentScopeId))
                {
                    _trackingScopes.Remove(_currentScopeId);
                }

                if (_parentId != null)
                {
                    // Looked up after this scope is removed, so the parent must still be open.
                    var parentScope = _trackingScopes[_parentId];
                    FailedAction -= parentScope.proccessChildFailedAction;
                }

                _currentScopeId = _previousScopeId;
            }
        }

        /// <summary>
        /// Reports the action as an in-progress step under the current scope, then the same id with
        /// Ok or a failure status. Exceptions are logged and swallowed, so callers check
        /// IsLastActionSuccess, ErrorsOccured or WarningsOccured.
        /// </summary>
        public void TrackAction(Action action, string inProgressMessage, string successMessage, string errorMessage, bool failAsWarning = false, string helpLink = null)
        {
            var currentId = Guid.NewGuid().ToString();

            _currentTrackingActionId = currentId;

            _trackedOperation.RaiseStep(new ProgressStepInformation() { Id = currentId, Description = inProgressMessage, Status = ProgressStatusEnum.InProgress, ParentId = _currentScopeId });
            _isLastActionSuccessful = false;
            try
            {
                action();
                _trackedOperation.RaiseStep(new ProgressStepInformation() { Id = currentId, Description = successMessage, Status = ProgressStatusEnum.Ok, ParentId = _currentScopeId });
                _isLastActionSuccessful = true;
            }
            catch (Exception ex)
            {
                logAndProcessFail(currentId, errorMessage, failAsWarning, ex, helpLink);
            }
            finally
            {
                // Cleared even after a failure; a nested TrackAction or TrackFunc also clears it,
                // leaving null for the rest of the outer action.
                _currentTrackingActionId = null;
            }
        }

        /// <summary>
        /// Reports a standalone step with the given status; it does not change the failure flags.
        /// </summary>
        public void AddMessage(string message, ProgressStatusEnum messageStatus, string helpLink = null)
        {
            var currentId = Guid.NewGuid().ToString();
            _trackedOperation.RaiseStep(new ProgressStepInformation() { Id = currentId, Description = message, Status = messageStatus, ParentId = _currentScopeId });
        }

        /// <summary>
        /// Same flow as TrackAction, but returns func's result, or errorResult when func throws.
        /// </summary>
        public T TrackFunc<T>(Func<T> func, string inProgressMessage, string successMessage, string errorMessage, T errorResult, bool failAsWarning = false)
        {
            var currentId = Guid.NewGuid().ToString();

            _currentTrackingActionId = currentId;

            _trackedOperation.RaiseStep(new ProgressStepInformation() { Id = currentId, Description = inProgressMessage, Status = ProgressStatusEnum.InProgress, ParentId = _currentScopeId });
            _isLastActionSuccessful = false;
            try
            {
                var resultObj = func();
                _trackedOperation.RaiseStep(new ProgressStepInformation() { Id = currentId, Description = successMessage, Status = ProgressStatusEnum.Ok, ParentId = _currentScopeId });
                _isLastActionSuccessful = true;
                return resultObj;
            }
            catch(Exception ex)
            {
                logAndProcessFail(currentId, errorMessage, failAsWarning, ex);
                return errorResult;
            }
            finally
            {
                _currentTrackingActionId = null;
            }
        }

        public bool IsLastActionSuccess { get { return _isLastActionSuccessful; } }

        public static string CurrentScopeId { get { return _currentScopeId; } }

        public static string CurrentTrackedActionId { get { return _currentTrackingActionId; } }

        public bool ErrorsOccured { get { return _failedAsError; } }
        public bool WarningsOccured { get { return _failedAsWarning; } }

        /// <summary>
        /// failAsWarning selects Warning and sets only _failedAsWarning; otherwise Error and
        /// _failedAsError. The exception is logged as verbose when the scope is verbose.
        /// </summary>
        private void logAndProcessFail(string currentId, string errorMessage, bool failAsWarning, Exception ex, string helpLink = null)
        {
            var status = ProgressStatusEnum.Warning;
            if (failAsWarning)
                _failedAsWarning = true;
            else
            {
                _failedAsError = true;
                status = ProgressStatusEnum.Error;
            }

            LogManager.WriteException(ex, isVerbose: _verbose);

            _trackedOperation.RaiseStep(new ProgressStepInformation() { Id = currentId, Description = errorMessage, Status = status, ParentId = _currentScopeId, ExceptionMessages = new List<string>() { ex.Message }, HelpLink = helpLink });
            // The inner exception's message becomes a child of the failed step unless it equals
            // the outer message ignoring case; an AccessTokenUIRequiredException is shown with a
            // fixed re-sign-in text instead.
            if (ex.InnerException != null)
            {
                var errorMessg = ex.InnerException.Message;
                if (ex.InnerException is AccessTokenUIRequiredException)
                {
                    errorMessg = "Access token error. Please go back and re-enter your Microsoft 365 credentials.";   
                }
                if (String.Compare(ex.Message, errorMessg, StringComparison.OrdinalIgnoreCase) != 0)
                    _trackedOperation.RaiseStep(new ProgressStepInformation() { Id = Guid.NewGuid().ToString(), Description = errorMessg, Status = status, ParentId = currentId, HelpLink = helpLink});
            }

            // Bubbles up: each parent's handler sets its own flag and raises its own FailedAction,
            // so a failure two scopes deep marks both enclosing scopes.
            FailedAction(this, new ChildFailedActionEventArgs(status));
        }

        private void registerTrackingScope(string id, TrackingProgressScope trackingScope)
        {
            if (_trackingScopes == null)
                _trackingScopes = new Dictionary<string, TrackingProgressScope>();
            _trackingScopes[id] = trackingScope;
        }

        private void proccessChildFailedAction(object sender, ChildFailedActionEventArgs args)
        {
            if (args.ProgressStatus == ProgressStatusEnum.Warning)
                _failedAsWarning = true;
            if (args.ProgressStatus == ProgressStatusEnum.Error)
                _failedAsError = true;
             
            FailedAction(sender, args);
        }


    }
}
