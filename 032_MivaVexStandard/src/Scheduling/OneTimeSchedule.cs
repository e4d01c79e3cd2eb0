/*
 * A schedule that fires once, within two hours after StartTime, provided no send has been recorded
 * since StartTime.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace MivaVex.Standard.Scheduling
{
    public class OneTimeSchedule : Schedule
    {

        [ExcludeFromCodeCoverage]
        public OneTimeSchedule()
        {
        }

        [ExcludeFromCodeCoverage]
        public OneTimeSchedule(DateTime startTime)
            : base(startTime)
        {
        }

        public override bool ShouldRun(DateTime currentTime, DateTime lastSentOn)
        {
            // Both bounds are strict, so it does not run at exactly StartTime or exactly two hours
            // later.
            if (lastSentOn < StartTime && currentTime > StartTime)
            {
                if (currentTime < StartTime.AddHours(2))
                {
                    return true;
                }
            }

            return false;
        }

        public override string ToString()
        {
            return string.Format("One Time Only at {0}", StartTime.ToString("g"));
        }

        public override DateTime NextRunTime(DateTime currentTime)
        {
            // Once StartTime has passed there is no next run, which is reported as
            // DateTime.MinValue.
            if (StartTime < currentTime) return DateTime.MinValue;
            return StartTime;
        }
    }
}
