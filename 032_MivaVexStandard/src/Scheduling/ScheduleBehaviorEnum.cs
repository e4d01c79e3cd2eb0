using System;

namespace MivaVex.Standard.Scheduling
{
    /// <summary>
    /// Flags that change how a schedule decides a run is due.
    /// </summary>
    [Flags]
    public enum ScheduleBehaviorEnum
    {
        Default = 0,
        /// <summary>
        /// A new day is a new calendar date, not 22 hours since the last run.
        /// </summary>
        SameDayActualDateCheck = 1,
        /// <summary>
        /// A run missed in its one-hour window may still happen later that day.
        /// </summary>
        AllowLateExecutions = 2
    }
}
