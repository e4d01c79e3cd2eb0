using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using MivaVex.Standard.Time.Enums;

namespace MivaVex.Standard.Scheduling
{
    /// <summary>
    /// The weekly schedule
    /// </summary>
    public class WeeklySchedule : Schedule
    {
        /// <summary>
        /// Gets or sets the recurrance period.
        /// </summary>
        /// <value>
        /// The recurrance period.
        /// </value>
        public int RecurrancePeriod { get; set; }
        /// <summary>
        /// Gets or sets the days of week.
        /// </summary>
        /// <value>
        /// The days of week.
        /// </value>
        public DaysOfWeekEnum DaysOfWeek { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="WeeklySchedule" /> class.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public WeeklySchedule() : base()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="WeeklySchedule" /> class.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="recurrencePeriod">The recurrence period.</param>
        /// <param name="onDaysOfWeek">The on days of week.</param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        public WeeklySchedule(DateTime startTime, int recurrencePeriod, DaysOfWeekEnum onDaysOfWeek, ScheduleBehaviorEnum behavior = ScheduleBehaviorEnum.Default)
            : base(startTime)
        {
            this.RecurrancePeriod = recurrencePeriod;
            this.DaysOfWeek = onDaysOfWeek;
            this.Behavior = behavior;
        }

        /// <summary>
        /// Shoulds the run.
        /// </summary>
        /// <param name="currentTime">The current time.</param>
        /// <param name="lastRunTime">The last run time.</param>
        /// <returns></returns>
        public override bool ShouldRun(DateTime currentTime, DateTime lastRunTime)
        {
            // A check time before StartTime never runs.
            if (currentTime < StartTime)
            {
                return false;
            }

            // Week numbers come from the current culture's calendar, week rule and first day of
            // week, so a different culture can change the result.
            CultureInfo ci = CultureInfo.CurrentCulture;
            int lastRunWeekNumber = ci.Calendar.GetWeekOfYear(lastRunTime, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);
            int currentWeekNumber = ci.Calendar.GetWeekOfYear(currentTime, ci.DateTimeFormat.CalendarWeekRule, ci.DateTimeFormat.FirstDayOfWeek);

            // Passes when at least RecurrancePeriod weeks have gone by, when the week number is
            // lower (the year has rolled over), or when it is the same week as the last run. The
            // same-week case lets several selected days run within one week; the day-passed check
            // then stops repeats on one day. For example, with a period of 2 and a last run in
            // week 10, week 11 fails and week 12 passes.
            if(currentWeekNumber-lastRunWeekNumber >= RecurrancePeriod || currentWeekNumber<lastRunWeekNumber || currentWeekNumber == lastRunWeekNumber)
            {
                // Today must be one of the selected day flags.
                if ((GetDayOfWeekFlagsEnum(currentTime.DayOfWeek) & DaysOfWeek) != 0)
                {
                    // Here we are checking that the the run time has happened this day (provided it actually a run day)
                    return ShouldRunIntraDayCheck(StartTime.TimeOfDay, currentTime, lastRunTime);
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the day of week flags enum.
        /// </summary>
        /// <param name="dayOfWeek">The day of week.</param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        internal static DaysOfWeekEnum GetDayOfWeekFlagsEnum(DayOfWeek dayOfWeek)
        {
            // Maps System.DayOfWeek to the flag enum; anything unrecognised falls back to Monday.
            switch (dayOfWeek)
            {
                case DayOfWeek.Monday:
                    return DaysOfWeekEnum.Monday;
                case DayOfWeek.Tuesday:
                    return DaysOfWeekEnum.Tuesday;
                case DayOfWeek.Wednesday:
                    return DaysOfWeekEnum.Wednesday;
                case DayOfWeek.Thursday:
                    return DaysOfWeekEnum.Thursday;
                case DayOfWeek.Friday:
                    return DaysOfWeekEnum.Friday;
                case DayOfWeek.Saturday:
                    return DaysOfWeekEnum.Saturday;
                case DayOfWeek.Sunday:
                    return DaysOfWeekEnum.Sunday;
                default:
                    return DaysOfWeekEnum.Monday;
            }
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            IEnumerable<DaysOfWeekEnum> values = Enum.GetValues(typeof(DaysOfWeekEnum)).Cast<DaysOfWeekEnum>();
            List<string> daysToRun = new List<string>();

            string frequencyType = "";

            // Only an exact match with a combined value prints its name. Other masks list the
            // single days in ascending enum value order.
            if (this.DaysOfWeek == DaysOfWeekEnum.EveryDay)
            {
                frequencyType = "every day";
            }
            else if (this.DaysOfWeek == DaysOfWeekEnum.WorkDays)
            {
                frequencyType = "work days";
            }
            else if (this.DaysOfWeek == DaysOfWeekEnum.WeekendDays)
            {
                frequencyType = "weekend days";
            }
            else
            {
                foreach (DaysOfWeekEnum value in values)
                {
                    // Combined values are excluded so that only single days are listed.
                    if (value != DaysOfWeekEnum.EveryDay && value != DaysOfWeekEnum.WorkDays && value != DaysOfWeekEnum.WeekendDays && (value & this.DaysOfWeek) > 0)
                    {
                        daysToRun.Add(value.ToString());
                    }
                }

                frequencyType = string.Join(", ", daysToRun.ToArray());
            }
            return $"Every {this.RecurrancePeriod} week(s) on {frequencyType} at {StartTime.ToString("t")}";
        }

        /// <summary>
        /// Returns the next date it should run.
        /// </summary>
        /// <param name="currentTime">The current time.</param>
        /// <returns></returns>
        public override DateTime NextRunTime(DateTime currentTime)
        {
            // Steps StartTime back to the culture's first day of the week while keeping its time
            // of day, which aligns the recurrence blocks to week starts.
            DayOfWeek firstDayOfTheWeekOfToday = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            DateTime toFortnight = this.StartTime;
            while (firstDayOfTheWeekOfToday != toFortnight.DayOfWeek)
                toFortnight = toFortnight.AddDays(-1);

            // A RecurrancePeriod below 1 steps one week, so the date always moves on. This lands
            // on the first block start that is not before currentTime.
            while (toFortnight < currentTime)
                toFortnight = toFortnight.AddDays(7 * Math.Max(RecurrancePeriod, 1));

            // Steps back one block to the block containing currentTime. For example, with
            // StartTime on Wed 3 Jan at 09:00, weeks starting on Monday, a period of 2 and a check
            // on Tue 16 Jan, blocks start on 1, 15 and 29 Jan, so this gives 15 Jan.
            DateTime fortNightStartDate = toFortnight.AddDays(-7 * Math.Max(RecurrancePeriod, 1));
            bool isFound = false;

            // First Week has to be tested alone, as weeks othen start from first day of the week, but the start date mybe on any other day
            for (int i = 0; i < 7; i++)
            {
                // Candidates must be strictly after currentTime and not before StartTime. Only the
                // first seven days of the block are scanned; the later weeks of a multi-week block
                // are never chosen.
                if (fortNightStartDate.AddDays(i) > currentTime && fortNightStartDate.AddDays(i) >= this.StartTime)
                {
                    DateTime newDate = fortNightStartDate.AddDays(i);

                    if ((GetDayOfWeekFlagsEnum(newDate.DayOfWeek) & DaysOfWeek) != 0)
                    {
                        isFound = true;
                        toFortnight = newDate;
                        break;
                    }
                }
            }

            // If nothing is left in the current block's first week, the first week of the next
            // block is tried.
            if (!isFound)
            {
                // Checking the second week onwards
                for (int i = 0; i < 7; i++)
                {
                    if (toFortnight.AddDays(i) > currentTime && toFortnight.AddDays(i) >= this.StartTime)
                    {
                        DateTime newDate = toFortnight.AddDays(i);

                        if ((GetDayOfWeekFlagsEnum(newDate.DayOfWeek) & DaysOfWeek) != 0)
                        {
                            toFortnight = newDate;
                            break;
                        }
                    }
                }
            }

            // With no selected days, this is the next block start itself.
            return toFortnight;
        }
    }
}
