using System;
using System.Globalization;
using MivaVex.Standard.Time.Enums;

namespace MivaVex.Standard.Time
{
    /// <summary>
    /// A start and an end in local time for a predefined option, taken when it is built. Current
    /// periods and the Last options end now; previous periods end one second before the current
    /// one begins. Weeks begin on the current culture's first day of the week.
    /// </summary>
    public class DateRange
    {
        public DateTime StartTime { get; }

        public DateTime EndTime { get; }

        public DateRange(DateFilterOptionEnum option)
        {
            DateTime now = DateTime.Now;
            DateTime today = now.Date;
            DateTime monthStart = new DateTime(today.Year, today.Month, 1);
            DateTime yearStart = new DateTime(today.Year, 1, 1);

            EndTime = now;

            switch (option)
            {
                case DateFilterOptionEnum.CurrentDay:
                    StartTime = today;
                    break;
                case DateFilterOptionEnum.CurrentWeek:
                    int daysIntoWeek = ((int)today.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek + 7) % 7;
                    StartTime = today.AddDays(-daysIntoWeek);
                    break;
                case DateFilterOptionEnum.CurrentMonth:
                    StartTime = monthStart;
                    break;
                case DateFilterOptionEnum.CurrentYear:
                    StartTime = yearStart;
                    break;
                case DateFilterOptionEnum.PreviousDay:
                    StartTime = today.AddDays(-1);
                    EndTime = today.AddSeconds(-1);
                    break;
                case DateFilterOptionEnum.PreviousMonth:
                    StartTime = monthStart.AddMonths(-1);
                    EndTime = monthStart.AddSeconds(-1);
                    break;
                case DateFilterOptionEnum.PreviousYear:
                    StartTime = yearStart.AddYears(-1);
                    EndTime = yearStart.AddSeconds(-1);
                    break;
                case DateFilterOptionEnum.Last24H:
                    StartTime = now.AddHours(-24);
                    break;
                case DateFilterOptionEnum.Last7Days:
                    StartTime = now.AddDays(-7);
                    break;
                case DateFilterOptionEnum.Last30Days:
                    StartTime = now.AddDays(-30);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(option));
            }
        }
    }
}
