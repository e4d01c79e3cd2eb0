using System;
using System.Diagnostics.CodeAnalysis;

namespace MivaVex.Standard.Scheduling
{
    /// <summary>
    /// The quarterly schedule
    /// </summary>
    public class QuarterlySchedule: Schedule
    {
        /// <summary>
        /// The start of month
        /// </summary>
        const int _startOfMonth = 1;
        /// <summary>
        /// The start of quarter1
        /// </summary>
        const int _startOfQuarter1 = 1;
        /// <summary>
        /// The start of quarter2
        /// </summary>
        const int _startOfQuarter2 = 4;
        /// <summary>
        /// The start of quarter3
        /// </summary>
        const int _startOfQuarter3 = 7;
        /// <summary>
        /// The start of quarter4
        /// </summary>
        const int _startOfQuarter4 = 10;

        /// <summary>
        /// Initializes a new instance of the <see cref="QuarterlySchedule" /> class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public QuarterlySchedule() : base()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="QuarterlySchedule" /> class.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        [ExcludeFromCodeCoverage]
        public QuarterlySchedule(DateTime startTime) : base(startTime)
        {

        }

        /// <summary>
        /// Shoulds the run.
        /// </summary>
        /// <param name="currentTime">The current time.</param>
        /// <param name="lastSentOn">The last run time.</param>
        /// <returns></returns>
        public override bool ShouldRun(DateTime currentTime, DateTime lastSentOn)
        {
            // A check time before StartTime never runs, whatever lastSentOn is.
            if (currentTime < StartTime)
            {
                return false;
            }

            // Only the first month of each quarter qualifies: January, April, July or October.
            if (currentTime.Month == _startOfQuarter1 || currentTime.Month == _startOfQuarter2 || currentTime.Month == _startOfQuarter3 || currentTime.Month == _startOfQuarter4)
            {
                // It must also be the first day of that month, so at most four days a year can
                // return true.
                if (currentTime.Day == _startOfMonth)
                {
                    // A run within the last 30 days (720 hours) blocks another. For example, a run
                    // on 1 Apr at 09:00 makes a check on 1 Apr at 09:30 return false. Quarter
                    // starts are about 90 days apart, so the previous quarter's run never blocks.
                    TimeSpan lastRunFilter = new TimeSpan(30, 0, 0, 0);

                    if ((currentTime - lastSentOn).TotalHours < lastRunFilter.TotalHours) // Have to make sure the day we are looking for has passed since the last time we ran
                    {
                        return false;
                    }

                    // Uses StartTime's time of day. Without AllowLateExecutions, this only
                    // succeeds within one hour after that time.
                    return IsTimeOfDayToRun(StartTime.TimeOfDay, currentTime, lastSentOn);
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // "t" is the short time pattern of the current culture.
            return $"Quarterly at {StartTime.ToString("t")}";
        }

        /// <summary>
        /// Nexts the date of the run.
        /// </summary>
        /// <returns></returns>
        public override DateTime NextRunTime(DateTime currentTime)
        {
            // Searches from whichever is later, the check time or StartTime, so a future start is
            // never skipped.
            DateTime startTime = currentTime;
            if(currentTime < StartTime)
            {
                startTime = StartTime;
            }

            DateTime returnValue = currentTime;

            // Candidates take their year from the search time and their hour, minute and second
            // from StartTime; milliseconds are dropped.
            DateTime quarter1 = new DateTime(startTime.Year, _startOfQuarter1, _startOfMonth, StartTime.Hour, StartTime.Minute, StartTime.Second);
            DateTime quarter2 = new DateTime(startTime.Year, _startOfQuarter2, _startOfMonth, StartTime.Hour, StartTime.Minute, StartTime.Second);
            DateTime quarter3 = new DateTime(startTime.Year, _startOfQuarter3, _startOfMonth, StartTime.Hour, StartTime.Minute, StartTime.Second);
            DateTime quarter4 = new DateTime(startTime.Year, _startOfQuarter4, _startOfMonth, StartTime.Hour, StartTime.Minute, StartTime.Second);
            DateTime nextQuarter1 = new DateTime(startTime.Year + 1, _startOfQuarter1, _startOfMonth, StartTime.Hour, StartTime.Minute, StartTime.Second);

            // Because the comparison is <=, a search time exactly on a quarter start returns that
            // same instant. For example, with StartTime at 09:00, 15 May 2020 gives 1 Jul 2020
            // 09:00, and anything after 1 Oct 09:00 gives 1 Jan of the next year.
            if (startTime <= quarter1)
            {
                returnValue = quarter1;
            }
            else if (startTime <= quarter2)
            {
                returnValue = quarter2;
            }
            else if (startTime <= quarter3)
            {
                returnValue = quarter3;
            }
            else if (startTime <= quarter4)
            {
                returnValue = quarter4;
            }
            else
            {
                returnValue = nextQuarter1;
            }

            return returnValue;
        }
    }
}
