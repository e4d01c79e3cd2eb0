using System;

namespace MivaVex.Standard.SystemJobs
{
    public static class SystemJobHelper
    {
        /// <summary>
        /// The first run after currentTime in the series startTime, startTime + recurrence periods,
        /// and so on; startTime itself while it has not been reached. For example, with a start
        /// at 10:00 and every 15 minutes, 10:20 gives 10:30 and 10:30 gives 10:45.
        /// </summary>
        public static DateTime GetNextDate(DateTime currentTime, DateTime startTime, MaintenancePeriodEnum period, int recurrence)
        {
            if (currentTime < startTime)
            {
                return startTime;
            }

            if (period == MaintenancePeriodEnum.Monthly)
            {
                // Months are counted from the start, so a start on the 31st falls back to the
                // month's last day where the month is shorter.
                int monthsPassed = (currentTime.Year - startTime.Year) * 12 + currentTime.Month - startTime.Month;
                int steps = monthsPassed / recurrence;
                DateTime next = startTime.AddMonths(steps * recurrence);
                while (next <= currentTime)
                {
                    next = startTime.AddMonths(++steps * recurrence);
                }
                return next;
            }

            TimeSpan unit;
            switch (period)
            {
                case MaintenancePeriodEnum.Second: unit = TimeSpan.FromSeconds(1); break;
                case MaintenancePeriodEnum.Minutes: unit = TimeSpan.FromMinutes(1); break;
                case MaintenancePeriodEnum.Hours: unit = TimeSpan.FromHours(1); break;
                case MaintenancePeriodEnum.Daily: unit = TimeSpan.FromDays(1); break;
                case MaintenancePeriodEnum.Weekly: unit = TimeSpan.FromDays(7); break;
                default: throw new ArgumentOutOfRangeException(nameof(period));
            }

            long step = unit.Ticks * recurrence;
            long stepsPassed = (currentTime - startTime).Ticks / step;
            return startTime.AddTicks((stepsPassed + 1) * step);
        }
    }
}
