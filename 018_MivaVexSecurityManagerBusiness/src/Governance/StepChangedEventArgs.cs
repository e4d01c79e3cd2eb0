/*
 * Event data whose current-step name is set once in the constructor and is read-only afterwards.
 */
using System;

namespace MivaVex.SecurityManager.Business.Governance
{
    public class StepChangedEventArgs : EventArgs
    {
        public string CurrentStep { get; private set; }

        public StepChangedEventArgs(string currentStep)
        {
            CurrentStep = currentStep;
        }
    }
}
