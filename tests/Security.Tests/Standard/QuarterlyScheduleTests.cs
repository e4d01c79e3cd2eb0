/*
 * QuarterlySchedule starts at 09:00 on the first day of a year, so its runs fall at 09:00 on the
 * first day of each quarter. NextRunTime rolls from the last quarter into the next year. ShouldRun
 * is due only on a quarter start that has not been served yet.
 */
using System;
using MivaVex.Standard.Scheduling;
using Xunit;

namespace Security.Tests.Standard
{
    public class QuarterlyScheduleTests
    {
        private readonly QuarterlySchedule schedule = new QuarterlySchedule(new DateTime(2020, 1, 1, 9, 0, 0));

        [Fact]
        public void NextRunTime_IsTheNextQuarterStart_AcrossTheYearEnd()
        {
            // From mid-May the next quarter start is the first of July.
            Assert.Equal(new DateTime(2020, 7, 1, 9, 0, 0), schedule.NextRunTime(new DateTime(2020, 5, 15)));
            // One second past the fourth quarter's run gives the first quarter of the next year.
            Assert.Equal(new DateTime(2021, 1, 1, 9, 0, 0), schedule.NextRunTime(new DateTime(2020, 10, 1, 9, 0, 1)));
        }

        [Theory]
        [InlineData("2020-04-01 09:30", "2020-01-01 09:00", true)]
        [InlineData("2020-04-01 09:30", "2020-04-01 09:00", false)]
        [InlineData("2020-05-01 09:30", "2020-01-01 09:00", false)]
        public void ShouldRun_OnlyOnAQuarterStartNotYetServed(string now, string lastRun, bool expected)
        {
            // A run already recorded at that quarter start blocks a second run, and a month start
            // that is not a quarter start is never due.
            Assert.Equal(expected, schedule.ShouldRun(DateTime.Parse(now), DateTime.Parse(lastRun)));
        }
    }
}
