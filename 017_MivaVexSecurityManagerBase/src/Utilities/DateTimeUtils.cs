/*
 * Date helpers for the latest of several nullable values, whole days elapsed, date-only
 * comparisons and stepping over weekdays. The private isWorkDay check backs AddWorkDays and treats
 * only Saturday and Sunday as non-working days.
 */
using System;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public static class DateTimeUtils
    {
        public static DateTime NeverValue => new DateTime(2000, 1, 1, hour: 0, minute: 0, second: 0, DateTimeKind.Utc);

        /// <summary>
        /// Nulls are skipped, and no arguments or only nulls give null; for example, (null, t1, t2)
        /// gives the later of t1 and t2.
        /// </summary>
        public static DateTime? MaxOrNull(params DateTime?[] values)
        {
            bool notValue = true;
            DateTime max = DateTime.MinValue;

            foreach (DateTime? value in values)
            {
                if (value == null)
                {
                    continue;
                }
                notValue = false;

                if (value > max)
                {
                    max = value.Value;
                }

            }
            return notValue ? (DateTime?)null : max;
        }

        public static int? GetDaysSinceDate(DateTime? date)
        {
            if (date == null)
            {
                return null;
            }

#pragma warning disable IDE0009 // Member access should be qualified.
            // Converts to local time before taking the date, so the count follows the local
            // calendar. ToLocalTime treats Unspecified values as UTC, and future dates give
            // negative counts.
            DateTime activityDate = date.Value.ToLocalTime().Date;
#pragma warning restore IDE0009 // Member access should be qualified.
            return (DateTime.Today - activityDate).Days;
        }

        /// <summary>
        /// Compares dates, used for FRE filters
        /// </summary>
        public static bool IsBeforeDate(this DateTime firstDate, DateTime secondDate)
        {
            // Times of day are ignored: 23:00 on one day is before 01:00 the next day, but not
            // before 08:00 the same day.
            return firstDate.Date < secondDate.Date;
        }

        public static DateTime AddWorkDays(this DateTime startingDate, int value)
        {
            var kind = startingDate.Kind;
            var date = startingDate.ToLocalTime();

            // Zero moves a weekend date forward to Monday and leaves a weekday as it is.
            if (value == 0)
            {
                if (isWorkDay(date))
                    return kind == DateTimeKind.Utc ? date.ToUniversalTime() : date;

                while (!isWorkDay(date))
                    date = date.AddDays(1);
                return kind == DateTimeKind.Utc ? date.ToUniversalTime() : date;
            }
            else
            {
                int operationalValue = Math.Abs(value);

                for (int i = 0; i < operationalValue; i++)
                {
                    // Stepping off a weekend day does not count toward value.
                    if (!isWorkDay(date))
                    {
                        i--;
                    }
                    date = date.AddDays(Math.Sign(value));
                }

                // Then rolls on past a weekend landing: Friday +1 reaches Saturday in the loop and
                // ends on Monday, and Monday -1 ends on the previous Friday.
                while (!isWorkDay(date))
                    date = date.AddDays(Math.Sign(value));
                // Utc input is returned as UTC; Local or Unspecified input comes back as local
                // time.
                return kind == DateTimeKind.Utc ? date.ToUniversalTime() : date;
            }
        }

        private static bool isWorkDay(DateTime date)
        {
            switch (date.DayOfWeek)
            {
                case DayOfWeek.Sunday:
                case DayOfWeek.Saturday:
                    return false;
                default:
                    return true;
            }
        }

        public static bool IsSameDate(this DateTime date1, DateTime date2)
        {
            return date1.Date == date2.Date;
        }
    }
}
