/*
 * Event arguments carrying a progress status, set once in the constructor and read-only afterwards
 * through the private setter.
 */
using System;

namespace MivaVex.SecurityManager.Base.Utilities.TrackingProgress
{
    public class ChildFailedActionEventArgs : EventArgs
    {
        public ProgressStatusEnum ProgressStatus { get; private set; }


        public ChildFailedActionEventArgs(ProgressStatusEnum progressStatus)
        {
            ProgressStatus = progressStatus;
        }
    }
}
