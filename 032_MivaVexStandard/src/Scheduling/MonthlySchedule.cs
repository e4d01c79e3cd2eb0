/*
 * Decides when a monthly recurring schedule fires. It works in one of two modes: on a chosen day
 * of the month, or on the Nth occurrence of chosen weekdays in the month. ShouldRun first checks
 * how many months have passed since the last send. It then matches today against the mode and
 * passes the time-of-day decision to the base ShouldRunIntraDayCheck. NextRunTime uses the same
 * day matching while scanning forward month by month from StartTime's month, and both rely on
 * encoding each day of the month as one bit flag.
 */
using System;
using System.Linq;
using MivaVex.Standard.Time.Enums;
using System.Diagnostics.CodeAnalysis;

namespace MivaVex.Standard.Scheduling
{
    public class MonthlySchedule : Schedule
    {
        public bool SendOnSpecificDays { get; set; }
        public DayOfMonthEnum DaysOfMonth { get; set; }
        public bool SendOnSpecificWeekDays { get; set; }
        public WeeksOfMonthEnum WeeksOfMonth { get; set; }
        public DaysOfWeekEnum DaysOfWeek { get; set; }
        /// <summary>
        /// Number of months between runs. ShouldRun compares it with calculateMonthsPassed, and
        /// NextRunTime uses it as its month step, where values below 1 step by one month.
        /// </summary>
        public int RecurrencePeriod { get; set; }


        [ExcludeFromCodeCoverage]
        public MonthlySchedule()
        {
        }

        [ExcludeFromCodeCoverage]
        public MonthlySchedule(DateTime startTime, bool sendOnSpecificDays,
                                bool sendOnSpecificWeekDays,
                                 WeeksOfMonthEnum weeksInMonth,
                                DaysOfWeekEnum onDaysInWeek,
                                DayOfMonthEnum dayOfMonth,
                                 int recurrencePeriod = 1,
                                ScheduleBehaviorEnum behavior = ScheduleBehaviorEnum.Default)
            : base(startTime)
        {
            SendOnSpecificDays = sendOnSpecificDays;
            SendOnSpecificWeekDays = sendOnSpecificWeekDays;
            WeeksOfMonth = weeksInMonth;
            DaysOfWeek = onDaysInWeek;
            DaysOfMonth = dayOfMonth;
            RecurrencePeriod = recurrencePeriod;
            Behavior = behavior;
        }

        public override bool ShouldRun(DateTime currentTime, DateTime lastSentOn)
        {
            // Nothing runs before StartTime, whatever the last send.
            if (currentTime < StartTime)
            {
                return false;
            }

            var previousMonth = lastSentOn.Month;
            var currentMonth = currentTime.Month;

            // Enough whole calendar months must have passed since lastSentOn. In weekday mode, a
            // second run within the same calendar month also passes this check, leaving the day
            // match and the intra-day check to decide.
            if (calculateMonthsPassed(currentTime, lastSentOn) >= RecurrencePeriod ||
               ((currentMonth == previousMonth) && SendOnSpecificWeekDays))
            {
                if (SendOnSpecificDays)
                {
                    var dayToRun = getDayOfMonthEnum(currentTime);

                    var dayOnly = getDayOfMonthOnly(currentTime);

                    // Runs on an exact match, or through the last-day fallback: on the month's
                    // final day, any configured day number not below today's also fires. For
                    // example, with DaysOfMonth set to day 31 (bit 2^30) in a 30-day month, day 30
                    // gives bit 2^29 plus Last, and 2^29 <= 2^30, so it runs on the 30th.
                    if (dayToRun == DaysOfMonth ||
                        ((dayToRun & DayOfMonthEnum.Last) == DayOfMonthEnum.Last &&
                        (long)dayOnly <= (long)DaysOfMonth))
                    {
                        return ShouldRunIntraDayCheck(StartTime.TimeOfDay, currentTime, lastSentOn);
                    }

                    return false;
                }
                else
              if (SendOnSpecificWeekDays)
                {
                    // Finds which date this month is the configured Nth weekday and compares its
                    // encoding with today's.
                    var dayToRun = getDayToRun(currentTime, WeeksOfMonth, DaysOfWeek);

                    var dayOfMonth = getDayOfMonthEnum(currentTime);

                    if (dayOfMonth == dayToRun)
                    {
                        return ShouldRunIntraDayCheck(StartTime.TimeOfDay, currentTime, lastSentOn);
                    }

                    return false;
                }
            }
            else
            {
                return false;
            }

            return false;
        }

        /// <summary>
        /// Walks the month from day 1, counting days whose weekday is in the daysOfWeek flags, and
        /// returns the encoding of the match numbered by weeksOfMonth (First to Fourth). Any other
        /// weeksOfMonth value, or too few matches, gives the last matching day, or day 1 if nothing
        /// matched. For example, Second Tuesday in a month starting on a Thursday: Tuesdays fall on
        /// the 6th and 13th, so day 13 is returned.
        /// </summary>
        private DayOfMonthEnum getDayToRun(DateTime currentTime, WeeksOfMonthEnum weeksOfMonth, DaysOfWeekEnum daysOfWeek)
        {
            var firstDay = new DateTime(currentTime.Year, currentTime.Month, 1);
            var lastDay = firstDay;
            int foundAt = 0;

            for (DateTime date = firstDay; date.Month == currentTime.Month; date = date.AddDays(1))
            {
                if ((daysOfWeek & WeeklySchedule.GetDayOfWeekFlagsEnum(date.DayOfWeek)) != 0)
                {
                    foundAt++;
                    lastDay = date;
                }

                if (weeksOfMonth == WeeksOfMonthEnum.First && foundAt == 1)
                {
                    return getDayOfMonthEnum(date);
                }

                if (weeksOfMonth == WeeksOfMonthEnum.Second && foundAt == 2)
                {
                    return getDayOfMonthEnum(date);
                }

                if (weeksOfMonth == WeeksOfMonthEnum.Third && foundAt == 3)
                {
                    return getDayOfMonthEnum(date);
                }

                if (weeksOfMonth == WeeksOfMonthEnum.Fourth && foundAt == 4)
                {
                    return getDayOfMonthEnum(date);
                }
            }

            return getDayOfMonthEnum(lastDay);
        }

        private DayOfMonthEnum getDayOfMonthEnum(DateTime currentTime)
        {
            // Day d maps to the single bit 2^(d-1): day 1 is 1, day 3 is 4, day 31 is 2^30.
            var dayOfMonthEnum = (DayOfMonthEnum)(Convert.ToInt64(Math.Pow(2, Convert.ToDouble(currentTime.Day - 1))));
            var lastDay = new DateTime(currentTime.Year, currentTime.Month, DateTime.DaysInMonth(currentTime.Year, currentTime.Month));

            // Tagging the final day with Last lets callers apply the short-month fallback. It also
            // means an exact equality test on that day succeeds only if DaysOfMonth includes Last.
            if (lastDay.Day == currentTime.Day)
            {
                dayOfMonthEnum = dayOfMonthEnum | DayOfMonthEnum.Last;
            }

            return dayOfMonthEnum;
        }

        /// <summary>
        /// Same bit as getDayOfMonthEnum but without the Last flag, so the day number can be
        /// compared on its own.
        /// </summary>
        private DayOfMonthEnum getDayOfMonthOnly(DateTime currentTime)
        {
            return (DayOfMonthEnum)(Convert.ToInt64(Math.Pow(2, Convert.ToDouble(currentTime.Day - 1))));
        }

        private int calculateMonthsPassed(DateTime currentTime, DateTime previousRun)
        {
            // Counts calendar-month boundaries, not elapsed days: a last send in month 11 and now
            // in month 2 of the next year gives 12 + 2 - 11 = 3.
            return ((currentTime.Year - previousRun.Year) * 12) + currentTime.Month - previousRun.Month;
        }

        public override string ToString()
        {
            if (SendOnSpecificWeekDays)
            {
                return string.Format("The {0} {1} of every {2} month(s) at {3}",
                                WeeksOfMonth.ToString().ToLower(), DaysOfWeek.GetDescription(), RecurrencePeriod, StartTime.ToString("t"));
            }

            if (SendOnSpecificDays)
            {
                // Recovers the day number from its bit: DaysOfMonth 4 gives log2 4 = 2, shown as
                // day 3.
                var x = Math.Log((ulong)DaysOfMonth, 2);

                return string.Format("Day {0} of every {1} month(s) at {2}",
                                x + 1, RecurrencePeriod, StartTime.ToString("t"));
            }

            return "Monthly";
        }

        public override DateTime NextRunTime(DateTime currentTime)
        {
            // Scanning starts at the first of StartTime's month and carries StartTime's time of
            // day, so every candidate date has the scheduled time.
            var runDate = new DateTime(StartTime.Year, StartTime.Month, 1, StartTime.Hour, StartTime.Minute, StartTime.Second);

            if (SendOnSpecificDays)
            {
                while (true)
                {
                    var daysInMonth = DateTime.DaysInMonth(runDate.Year, runDate.Month);

                    for (int i = 0; i < daysInMonth; i++)
                    {
                        var currentDate = runDate.AddDays(i);


                        // A candidate must fall on or after the start day and not earlier than
                        // currentTime; the same last-day fallback as in ShouldRun then applies.
                        if (currentDate >= StartTime.Date && currentDate >= currentTime)
                        {
                            var dayToRun = getDayOfMonthEnum(currentDate);

                            var dayOnly = getDayOfMonthOnly(currentDate);

                            if (dayToRun == DaysOfMonth ||
                                ((dayToRun & DayOfMonthEnum.Last) == DayOfMonthEnum.Last &&
                                (long)dayOnly <= (long)DaysOfMonth))
                            {
                                return currentDate;
                            }
                        }
                    }

                    // A RecurrencePeriod below 1 steps one month, so the search always moves on
                    // to a later month.
                    runDate = runDate.AddMonths(Math.Max(RecurrencePeriod, 1));
                }
            }

            if (SendOnSpecificWeekDays)
            {
                while (true)
                {
                    var daysInMonth = DateTime.DaysInMonth(runDate.Year, runDate.Month);

                    for (int i = 0; i < daysInMonth; i++)
                    {
                        var currentDate = runDate.AddDays(i);

                        if (currentDate >= StartTime.Date && currentDate >= currentTime)
                        {
                            // Recomputed for each candidate, since the target date depends on that
                            // candidate's month.
                            var dayToRun = getDayToRun(currentDate, WeeksOfMonth, DaysOfWeek);

                            var dayOfMonth = getDayOfMonthEnum(currentDate);

                            if (dayOfMonth == dayToRun)
                            {
                                return currentDate;
                            }
                        }
                    }
                    runDate = runDate.AddMonths(Math.Max(RecurrencePeriod, 1));
                }
            }


            // Reached only when neither mode is set, returning the first of the start month.
            return runDate;

        }
    }
}
