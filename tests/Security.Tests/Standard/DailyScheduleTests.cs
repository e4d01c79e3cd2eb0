/*
 * DailySchedule.ShouldRun takes the current time and the last run time; NextRunTime takes a moment
 * and gives the next run. The cases use a work-day schedule at 08:00 and a schedule every third
 * day. A run is due only on a selected day, inside the window after the run time, and not twice on
 * one day.
 */
using System;
using MivaVex.Standard.Scheduling;
using MivaVex.Standard.Time.Enums;
using Xunit;

namespace Security.Tests.Standard
{
    public class DailyScheduleTests
    {
        // Work days at 08:00, as the product's notifier and policy jobs are set up.
        private readonly DailySchedule workDays = new DailySchedule(new DateTime(2024, 1, 1, 8, 0, 0), 1, DaysOfWeekEnum.WorkingDays);

        /// <summary>
        /// In the first case it is 08:30 on a Tuesday and Monday's run is done, so a run is due.
        /// </summary>
        [Theory]
        [InlineData("2024-01-09 08:30", "2024-01-08 08:00", true)]
        // Twice the same day, past the one-hour window, and on a Saturday it does not run.
        [InlineData("2024-01-09 08:45", "2024-01-09 08:00", false)]
        [InlineData("2024-01-09 09:30", "2024-01-08 08:00", false)]
        [InlineData("2024-01-13 08:30", "2024-01-12 08:00", false)]
        public void ShouldRun_OncePerWorkDayInItsWindow(string now, string lastRun, bool expected)
        {
            Assert.Equal(expected, workDays.ShouldRun(DateTime.Parse(now), DateTime.Parse(lastRun)));
        }

        [Fact]
        public void NextRunTime_AfterFridaysRun_IsMonday()
        {
            // A run just after 08:00 on Friday skips the weekend; the next run is Monday at 08:00.
            Assert.Equal(new DateTime(2024, 1, 15, 8, 0, 0), workDays.NextRunTime(new DateTime(2024, 1, 12, 8, 0, 1)));
        }

        [Fact]
        public void EveryThirdDay_CountsFromTheLastRun()
        {
            var schedule = new DailySchedule(new DateTime(2024, 1, 1, 8, 0, 0), 3);

            // With a three-day step counted from the last run, two days later is too early and
            // three days later is due. NextRunTime one hour after the run gives three days on at
            // 08:00.
            Assert.False(schedule.ShouldRun(new DateTime(2024, 1, 3, 8, 10, 0), new DateTime(2024, 1, 1, 8, 0, 0)));
            Assert.True(schedule.ShouldRun(new DateTime(2024, 1, 4, 8, 10, 0), new DateTime(2024, 1, 1, 8, 0, 0)));
            Assert.Equal(new DateTime(2024, 1, 4, 8, 0, 0), schedule.NextRunTime(new DateTime(2024, 1, 1, 9, 0, 0)));
        }
    }
}
