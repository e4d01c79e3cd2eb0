using System;
using System.Diagnostics.CodeAnalysis;
using MivaVex.Standard.Time.Enums;

namespace MivaVex.Standard.Scheduling
{
    /// <summary>
    /// Runs every RecurrencePeriod days at the start time of day, on the selected days of the week.
    /// </summary>
    public class DailySchedule : Schedule
    {
        public int RecurrencePeriod { get; set; } = 1;

        public DaysOfWeekEnum DaysOfWeek { get; set; } = DaysOfWeekEnum.All;

        [ExcludeFromCodeCoverage]
        public DailySchedule()
        {
        }

        [ExcludeFromCodeCoverage]
        public DailySchedule(DateTime startTime, int recurrencePeriod, DaysOfWeekEnum onDaysOfWeek = DaysOfWeekEnum.All, ScheduleBehaviorEnum behavior = ScheduleBehaviorEnum.Default)
            : base(startTime)
        {
            RecurrencePeriod = recurrencePeriod;
            DaysOfWeek = onDaysOfWeek;
            Behavior = behavior;
        }

        public override bool ShouldRun(DateTime currentTime, DateTime lastSentOn)
        {
            if (currentTime < StartTime)
            {
                return false;
            }

            // Calendar days since the last run, like the months of MonthlySchedule: with a period
            // of 2, a run on Monday allows the next one from Wednesday.
            if ((currentTime.Date - lastSentOn.Date).TotalDays < RecurrencePeriod)
            {
                return false;
            }

            if ((WeeklySchedule.GetDayOfWeekFlagsEnum(currentTime.DayOfWeek) & DaysOfWeek) == 0)
            {
                return false;
            }

            return ShouldRunIntraDayCheck(StartTime.TimeOfDay, currentTime, lastSentOn);
        }

        public override DateTime NextRunTime(DateTime currentTime)
        {
            // Candidates are the start time of day on every RecurrencePeriod-th day from the start
            // date; the first one after currentTime on a selected day wins. A week of candidates
            // covers every weekday, so with no day selected there is no next run.
            DateTime candidate = StartTime;
            if (candidate <= currentTime)
            {
                int periodsPassed = (int)((currentTime.Date - StartTime.Date).TotalDays / RecurrencePeriod);
                candidate = StartTime.AddDays(periodsPassed * RecurrencePeriod);
            }

            for (int i = 0; i <= 8; i++)
            {
                if (candidate > currentTime && (WeeklySchedule.GetDayOfWeekFlagsEnum(candidate.DayOfWeek) & DaysOfWeek) != 0)
                {
                    return candidate;
                }
                candidate = candidate.AddDays(RecurrencePeriod);
            }

            return DateTime.MinValue;
        }

        public override string ToString()
        {
            return $"Every {RecurrencePeriod} day(s) at {StartTime.ToString("t")}";
        }
    }
}
