using System;
using System.Globalization;
using MivaVex.Standard.Scheduling;
using MivaVex.Standard.Time.Enums;
using Xunit;

namespace Security.Tests.Standard
{
    public class WeeklyScheduleTests
    {
        // Week numbers and week starts follow the current culture; the invariant one starts weeks
        // on Sunday.
        public WeeklyScheduleTests()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        [Fact]
        public void NextRunTime_AfterTheWeeksLastSelectedDay_IsTheNextWeeksFirst()
        {
            var schedule = new WeeklySchedule(new DateTime(2024, 1, 3, 9, 0, 0), 1, DaysOfWeekEnum.Monday | DaysOfWeekEnum.Friday);

            Assert.Equal(new DateTime(2024, 1, 5, 9, 0, 0), schedule.NextRunTime(new DateTime(2024, 1, 4, 12, 0, 0)));
            Assert.Equal(new DateTime(2024, 1, 8, 9, 0, 0), schedule.NextRunTime(new DateTime(2024, 1, 5, 10, 0, 0)));
        }

        [Theory]
        // Every second week on Mondays, last run Monday 8 January: not the next week, the one after.
        [InlineData("2024-01-15 09:20", false)]
        [InlineData("2024-01-22 09:20", true)]
        // A day that is not selected never runs.
        [InlineData("2024-01-23 09:20", false)]
        public void ShouldRun_EveryOtherWeekOnTheSelectedDay(string now, bool expected)
        {
            var schedule = new WeeklySchedule(new DateTime(2024, 1, 1, 9, 0, 0), 2, DaysOfWeekEnum.Monday);

            Assert.Equal(expected, schedule.ShouldRun(DateTime.Parse(now), new DateTime(2024, 1, 8, 9, 0, 0)));
        }
    }
}
