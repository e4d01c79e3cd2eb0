using System;

namespace MivaVex.SecurityManager.Base.Utilities.TrackingProgress
{
    /// <summary>
    /// Raises ProgressChanged events and exposes an operation description and a settable parent
    /// step.
    /// </summary>
    public interface IProgressTracking
    {
        event EventHandler<ProgressTrackingEventArgs> ProgressChanged;

        string OperationDescription { get; }

        IProgressStepInformation ParentOperationStep { get; set; }
    }
}
