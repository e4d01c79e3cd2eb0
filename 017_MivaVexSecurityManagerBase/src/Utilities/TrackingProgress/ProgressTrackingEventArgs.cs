/*
 * Event payload carrying the step raised through ProgressChanged.
 */
using System;

namespace MivaVex.SecurityManager.Base.Utilities.TrackingProgress
{
    public class ProgressTrackingEventArgs : EventArgs
    {
        public IProgressStepInformation StepInformation { get; set; }
    }
}
