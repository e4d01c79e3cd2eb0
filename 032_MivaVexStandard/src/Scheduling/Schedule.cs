using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace MivaVex.Standard.Scheduling
{
    /// <summary>
    /// The schedule
    /// </summary>
    [XmlInclude(typeof(OneTimeSchedule))]
    [XmlInclude(typeof(MinutelySchedule))]
    [XmlInclude(typeof(HourlySchedule))]
    [XmlInclude(typeof(DailySchedule))]
    [XmlInclude(typeof(WeeklySchedule))]
    [XmlInclude(typeof(MonthlySchedule))]
    [XmlInclude(typeof(QuarterlySchedule))]
    public abstract class Schedule
    {
        /// <summary>
        /// Gets or sets the start time.
        /// </summary>
        /// <value>
        /// The start time.
        /// </value>
        public DateTime StartTime { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Schedule" /> class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public Schedule()
        {

        }
        /// <summary>
        /// Initializes a new instance of the <see cref="Schedule" /> class.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        [ExcludeFromCodeCoverage]
        public Schedule(DateTime startTime)
        {
            this.StartTime = startTime;
        }

        internal bool HasDayPassedCheck(DateTime currentTime, DateTime lastSentOn)
        {
            // With SameDayActualDateCheck, only the calendar dates are compared, so 23:59 one day
            // and 00:01 the next count as a new day.
            if ((Behavior & ScheduleBehaviorEnum.SameDayActualDateCheck) == ScheduleBehaviorEnum.SameDayActualDateCheck)
            {
                return currentTime.Date > lastSentOn.Date;
            }
            else
            {
                // Otherwise at least 22 hours must have elapsed, which leaves two hours of slack
                // for clock changes. For example, a last run on Monday at 09:00 allows a run from
                // Tuesday at 07:00.
                TimeSpan lastRunFilter = new TimeSpan(1, 0, 0, 0);

                return (currentTime - lastSentOn).TotalHours >= lastRunFilter.TotalHours - 2; // Have to make sure the day we are looking for has passed since the last time we ran (allowing for a couple of hours to account for short clock changes)
            }
        }

        /// <summary>
        /// Both conditions must hold: a new day since the last run, and the run window reached
        /// today.
        /// </summary>
        internal bool ShouldRunIntraDayCheck(TimeSpan timeOfDayToRun, DateTime currentTime, DateTime lastRunTime)
        {
            if (HasDayPassedCheck(currentTime, lastRunTime))
            {
                if (IsTimeOfDayToRun(timeOfDayToRun, currentTime, lastRunTime))
                {
                    return true;
                }
            }

            return false;
        }

        internal bool IsTimeOfDayToRun(TimeSpan timeOfDayToRun, DateTime currentTime, DateTime lastRunTime)
        {
            // The run time is built on currentTime's own date, and any whole days in
            // timeOfDayToRun are ignored.
            DateTime runTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, timeOfDayToRun.Hours, timeOfDayToRun.Minutes, timeOfDayToRun.Seconds);
            DateTime runLimit = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, timeOfDayToRun.Hours, timeOfDayToRun.Minutes, timeOfDayToRun.Seconds).AddHours(1);

            bool allowLateExecution = (this.Behavior & ScheduleBehaviorEnum.AllowLateExecutions) == ScheduleBehaviorEnum.AllowLateExecutions;

            // Without late executions, the window runs from runTime to runTime plus one hour, both
            // ends inclusive. With AllowLateExecutions, any time from runTime onward on that date
            // qualifies.
            if ((!allowLateExecution && runTime <= currentTime && currentTime <= runLimit) || (allowLateExecution && runTime <= currentTime))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets or sets the behavior.
        /// </summary>
        /// <value>
        /// The behavior.
        /// </value>
        public ScheduleBehaviorEnum Behavior { get; set; }
        /// <summary>
        /// Shoulds the run.
        /// </summary>
        /// <param name="currentTime">The current time.</param>
        /// <param name="lastSentOn">The last run time.</param>
        /// <returns></returns>
        public abstract bool ShouldRun(DateTime currentTime, DateTime lastSentOn);
        /// <summary>
        /// Returns the next date it should run.
        /// </summary>
        /// <param name="currentTime">The current time.</param>
        /// <returns></returns>
        public abstract DateTime NextRunTime(DateTime currentTime);
    }
}
