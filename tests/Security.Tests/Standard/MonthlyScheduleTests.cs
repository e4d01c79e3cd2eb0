using System;
using System.Threading.Tasks;
using MivaVex.Standard.Scheduling;
using MivaVex.Standard.Time.Enums;
using Xunit;

namespace Security.Tests.Standard
{
    public class MonthlyScheduleTests
    {
        private static readonly DateTime start = new DateTime(2023, 1, 1, 9, 0, 0);

        private static MonthlySchedule onDay(DayOfMonthEnum day) =>
            new MonthlySchedule(start, true, false, WeeksOfMonthEnum.None, DaysOfWeekEnum.All, day, 1);

        [Theory]
        // A rule for day 31 runs on the last day of a shorter month, and not the day before.
        [InlineData(DayOfMonthEnum.Day31, "2023-02-28 09:30", "2023-01-31 09:00", true)]
        [InlineData(DayOfMonthEnum.Day31, "2023-02-27 09:30", "2023-01-31 09:00", false)]
        // A rule for day 30 does not run again on the 31st.
        [InlineData(DayOfMonthEnum.Day30, "2023-03-31 09:30", "2023-02-28 09:00", false)]
        // Outside the hour after the run time, and in the month it already ran, it waits.
        [InlineData(DayOfMonthEnum.Day15, "2023-03-15 10:30", "2023-02-15 09:00", false)]
        [InlineData(DayOfMonthEnum.Day15, "2023-03-15 09:30", "2023-03-01 09:00", false)]
        public void ShouldRun_OnTheChosenDayOrTheMonthsLastDay(DayOfMonthEnum day, string now, string lastRun, bool expected)
        {
            Assert.Equal(expected, onDay(day).ShouldRun(DateTime.Parse(now), DateTime.Parse(lastRun)));
        }

        [Fact]
        public void NextRunTime_OfDay31_FallsOnTheLastDayOfFebruary()
        {
            Assert.Equal(new DateTime(2023, 2, 28, 9, 0, 0), onDay(DayOfMonthEnum.Day31).NextRunTime(new DateTime(2023, 2, 1)));
        }

        [Fact]
        public void LastFridayRule_RunsOnTheMonthsLastFriday()
        {
            var schedule = new MonthlySchedule(start, false, true, WeeksOfMonthEnum.Last, DaysOfWeekEnum.Friday, DayOfMonthEnum.None, 1);

            Assert.Equal(new DateTime(2024, 3, 29, 9, 0, 0), schedule.NextRunTime(new DateTime(2024, 3, 10)));
            Assert.True(schedule.ShouldRun(new DateTime(2024, 3, 29, 9, 10, 0), new DateTime(2024, 2, 23, 9, 0, 0)));
            Assert.False(schedule.ShouldRun(new DateTime(2024, 3, 22, 9, 10, 0), new DateTime(2024, 2, 23, 9, 0, 0)));
        }

        // A schedule made without a recurrence period, its day already past in the start month,
        // finds the day in the next month.
        [Fact]
        public void NextRunTime_WithoutARecurrencePeriod_FindsTheDayInTheNextMonth()
        {
            var schedule = new MonthlySchedule { StartTime = start, SendOnSpecificDays = true, DaysOfMonth = DayOfMonthEnum.Day15 };

            var next = Task.Run(() => schedule.NextRunTime(new DateTime(2023, 1, 20)));

            Assert.True(next.Wait(TimeSpan.FromSeconds(10)));
            Assert.Equal(new DateTime(2023, 2, 15, 9, 0, 0), next.Result);
        }
    }
}
