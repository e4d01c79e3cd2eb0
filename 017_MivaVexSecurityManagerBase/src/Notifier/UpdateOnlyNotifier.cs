/*
 * Wraps another notifier and forwards only updates to it; start calls are ignored, and finish
 * calls just record the outcome locally without reaching the wrapped notifier. With
 * updateOnlyOnError set, entity updates whose status is not Error are dropped, while updates that
 * are not EntityDTO always pass through.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Notifier.DTO;

namespace MivaVex.SecurityManager.Base.Notifier
{
    public class UpdateOnlyNotifier : IProgressNotifier
    {
        private readonly IProgressNotifier _mainNotifier;
        private readonly bool _updateOnlyOnError;

        /// <summary>
        /// Never assigned, so it stays 0.
        /// </summary>
        public int Id { get; }

        public UpdateOnlyNotifier(IProgressNotifier mainNotifier, bool updateOnlyOnError = false)
        {
            _mainNotifier = mainNotifier;
            _updateOnlyOnError = updateOnlyOnError;
        }

        public bool IsJobFinishedCalled { get; private set; }
        public System.Action<int, string> ProgressChanged { get; set; }
        public ProgressActionStateEnum Status { get; private set; } = ProgressActionStateEnum.Running;
        

        public void OnJobStarted(object startData = null)
        {
            //Do nothing
        }

        public void OnJobUpdated(object updateData)
        {
            if (updateData is EntityDTO entityData)
            {
                // Index is reset to 0 on the shared object before filtering, so the caller's
                // instance is changed even when the update is then dropped.
                entityData.Index = 0;
                if (_updateOnlyOnError && entityData.LoadingStepStatus != LoadingStepStatusEnum.Error)
                {
                    return;
                }
            }

            _mainNotifier.OnJobUpdated(updateData);
        }

        public void OnJobFinished(object finishData)
        {
            IsJobFinishedCalled = true;
            Status = ProgressActionStateEnum.Completed;
        }

        public void OnJobFinished(object finishData, ProgressActionStateEnum status)
        {
            IsJobFinishedCalled = true;
            Status = status;
        }
    }
}
