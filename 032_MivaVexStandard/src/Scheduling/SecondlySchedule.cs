using System;
using MivaVex.Standard.SystemJobs;

namespace MivaVex.Standard.Scheduling
{
    /// <summary>
    /// The secondly schedule
    /// </summary>
    public class SecondlySchedule : Schedule
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SecondlySchedule" /> class.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="recurrencePeriod">The recurrence period.</param>
        public SecondlySchedule(DateTime startTime, int recurrencePeriod)
        {
            this.StartTime = startTime;
            this.RecurrencePeriod = recurrencePeriod;
        }

        /// <summary>
        /// Gets or sets the recurrence period.
        /// </summary>
        /// <value>
        /// The recurrence period.
        /// </value>
        public int RecurrencePeriod { get; set; }

        /// <summary>
        /// Shoulds the run.
        /// </summary>
        /// <param name="currentTime">The current time.</param>
        /// <param name="lastSentOn">The last run time.</param>
        /// <returns></returns>
        public override bool ShouldRun(DateTime currentTime, DateTime lastSentOn)
        {
            // A check time before StartTime never runs.
            if (currentTime < StartTime)
            {
                return false;
            }

            TimeSpan lastRunFilter = new TimeSpan(0, 0, this.RecurrencePeriod);

            // At least RecurrencePeriod minus 3 seconds must have passed since the last run. For
            // example, with a period of 60, a run 57 seconds ago allows another run.
            if ((currentTime - lastSentOn).TotalSeconds < lastRunFilter.TotalSeconds - 3) // Give 3 seconds of leanway
            {
                return false;
            }

            // Evaluates GetNextDate one period back and at the current time.
            DateTime previousDate = MivaVex.Standard.SystemJobs.SystemJobHelper.GetNextDate(currentTime.AddSeconds(-this.RecurrencePeriod), StartTime, MaintenancePeriodEnum.Second, this.RecurrencePeriod);
            DateTime currentDate = MivaVex.Standard.SystemJobs.SystemJobHelper.GetNextDate(currentTime, StartTime, MaintenancePeriodEnum.Second, this.RecurrencePeriod);

            // Runs only when those two results differ and the last run came before the earlier
            // one, so each value is acted on once.
            if (previousDate != currentDate && lastSentOn < previousDate)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the next date it should run.
        /// </summary>
        /// <param name="currentTime">The current time.</param>
        /// <returns></returns>
        public override DateTime NextRunTime(DateTime currentTime)
        {
            // Delegates to the same helper and period that ShouldRun uses.
            return MivaVex.Standard.SystemJobs.SystemJobHelper.GetNextDate(currentTime, StartTime, MaintenancePeriodEnum.Second, this.RecurrencePeriod);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return $"Every {this.RecurrencePeriod} second(s)";
        }
    }
}
