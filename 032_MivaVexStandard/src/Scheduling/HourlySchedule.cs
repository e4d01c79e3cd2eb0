using System;
using System.Diagnostics.CodeAnalysis;
using MivaVex.Standard.SystemJobs;

namespace MivaVex.Standard.Scheduling
{
    /// <summary>
    /// Runs every RecurrencePeriod hours counted from the start time.
    /// </summary>
    public class HourlySchedule : Schedule
    {
        public int RecurrencePeriod { get; set; }

        [ExcludeFromCodeCoverage]
        public HourlySchedule()
        {
        }

        [ExcludeFromCodeCoverage]
        public HourlySchedule(DateTime startTime, int recurrencePeriod)
            : base(startTime)
        {
            RecurrencePeriod = recurrencePeriod;
        }

        public override bool ShouldRun(DateTime currentTime, DateTime lastSentOn)
        {
            if (currentTime < StartTime)
            {
                return false;
            }

            // The latest run time at or before now; it is due until a run has been recorded at or
            // after it, so each run time is acted on once however often this is asked.
            DateTime dueRun = SystemJobHelper.GetNextDate(currentTime.AddHours(-RecurrencePeriod), StartTime, MaintenancePeriodEnum.Hours, RecurrencePeriod);

            return lastSentOn < dueRun;
        }

        public override DateTime NextRunTime(DateTime currentTime)
        {
            return SystemJobHelper.GetNextDate(currentTime, StartTime, MaintenancePeriodEnum.Hours, RecurrencePeriod);
        }

        public override string ToString()
        {
            return $"Every {RecurrencePeriod} hour(s)";
        }
    }
}
