/*
 * Base for operations that report progress: steps passed to RaiseStep go out through
 * ProgressChanged, and steps without a parent are hung under ParentOperationStep when one is set.
 */
using System;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Base.Utilities.TrackingProgress
{
    public abstract class ProgressTrackingBase : IProgressTracking
    {
        /// <summary>
        /// Starts with an empty handler, so raising it needs no null check.
        /// </summary>
        public event EventHandler<ProgressTrackingEventArgs> ProgressChanged = (e, i) => { };

        public abstract string OperationDescription { get; }

        public void RaiseStep(ProgressStepInformation stepInformation)
        {
            raiseProgressChanged(stepInformation);
        }

        public IProgressStepInformation ParentOperationStep { get; set; }

        protected void raiseProgressChanged(IProgressStepInformation stepInformation)
        {
            if(stepInformation.ParentId == null && ParentOperationStep != null)
            {
                // This changes the caller's step object itself.
                stepInformation.ParentId = ParentOperationStep.Id;
            }
            ProgressChanged(this, new ProgressTrackingEventArgs() { StepInformation = stepInformation });
        }
    }
}
