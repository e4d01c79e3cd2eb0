/*
 * Converts between a flat schedule description, a type plus one single-bit flag, and the Schedule
 * classes from MivaVex.Standard.Scheduling. The constructor turns a day index into a flag,
 * RecurringDay turns that flag back into the index, ToSchedule builds a DailySchedule,
 * WeeklySchedule or MonthlySchedule from the stored fields, and FromSchedule reads one back.
 * Weekly and Monthly need their flag property set before ToSchedule is called, or it throws
 * ArgumentException.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.Standard.Scheduling;
using MivaVex.Standard.Time.Enums;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class ScheduleDTO
    {
        public ScheduleDTO()
        {
        }

        /// <summary>
        /// Only Weekly or Monthly with a non-null recurringDay sets a flag; every other combination
        /// leaves both flag properties null.
        /// </summary>
        public ScheduleDTO(ReportSetScheduleTypeEnum scheduleType, int? recurringDay = null)
        {
            ScheduleType = scheduleType;

            if (scheduleType == ReportSetScheduleTypeEnum.Weekly && recurringDay != null)
            {
                // Shifts 1 left by the index, so recurringDay 3 gives 8; C# masks an int shift
                // count to its low five bits, so 32 gives 1, the same as 0.
                DaysOfWeek = (DaysOfWeekEnum) (1 << recurringDay.Value);
            }

            if (scheduleType == ReportSetScheduleTypeEnum.Monthly && recurringDay != null)
            {
                DayOfMonth = (DayOfMonthEnum) (1 << recurringDay.Value);
            }
        }

        public ReportSetScheduleTypeEnum ScheduleType { get; set; }
        public DayOfMonthEnum? DayOfMonth { get; set; }
        public DaysOfWeekEnum? DaysOfWeek { get; set; }


        /// <summary>
        /// Only Daily succeeds with both flag properties null; any ScheduleType outside the three
        /// cases throws ArgumentOutOfRangeException.
        /// </summary>
        public Schedule ToSchedule(DateTime startTime)
        {
            switch (ScheduleType)
            {
                case ReportSetScheduleTypeEnum.Daily:
                    return new DailySchedule(startTime, 1);
                case ReportSetScheduleTypeEnum.Weekly:
                    if (DaysOfWeek == null)
                    {
                        throw new ArgumentException("DaysOfWeek property should be populated");
                    }

                    return new WeeklySchedule(startTime, 1, DaysOfWeek.Value);
                case ReportSetScheduleTypeEnum.Monthly:
                    if (DayOfMonth == null)
                    {
                        throw new ArgumentException("DayOfMonth property should be populated");
                    }

                    // Passes a mask of all seven weekdays together with the stored DayOfMonth
                    // flag.
                    return new MonthlySchedule(startTime, true, false, 0,
                        DaysOfWeekEnum.Sunday | DaysOfWeekEnum.Monday | DaysOfWeekEnum.Tuesday | DaysOfWeekEnum.Wednesday |
                        DaysOfWeekEnum.Thursday | DaysOfWeekEnum.Friday | DaysOfWeekEnum.Saturday,
                        DayOfMonth.Value);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// A null schedule or any type other than the three handled falls to default and throws
        /// ArgumentOutOfRangeException; only the flag property matching the type is copied.
        /// </summary>
        public static ScheduleDTO FromSchedule(Schedule schedule)
        {
            switch (schedule)
            {
                case DailySchedule _:
                    return new ScheduleDTO
                    {
                        ScheduleType = ReportSetScheduleTypeEnum.Daily,
                    };
                case WeeklySchedule weeklySchedule:
                    return new ScheduleDTO
                    {
                        ScheduleType = ReportSetScheduleTypeEnum.Weekly,
                        DaysOfWeek = weeklySchedule.DaysOfWeek
                    };
                case MonthlySchedule monthlySchedule:
                    return new ScheduleDTO
                    {
                        ScheduleType = ReportSetScheduleTypeEnum.Monthly,
                        DayOfMonth = monthlySchedule.DaysOfMonth
                    };
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Inverse of the constructor's shift: the base-2 log truncated to int, so 8 gives 3; with
        /// several bits set, e.g. 12, it gives 3, the index of the highest bit. Daily, or an unset
        /// flag, gives null.
        /// </summary>
        public int? RecurringDay
        {
            get
            {
                switch (ScheduleType)
                {
                    case ReportSetScheduleTypeEnum.Weekly:
                        if (DaysOfWeek != null)
                        {
                            return (int) Math.Log((int) DaysOfWeek.Value, 2);
                        }

                        break;
                    case ReportSetScheduleTypeEnum.Monthly:
                        if (DayOfMonth != null)
                        {
                            return (int) Math.Log((int) DayOfMonth.Value, 2);
                        }

                        break;
                }

                return null;
            }
        }
    }
}
