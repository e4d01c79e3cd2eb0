/*
 * HourlySchedule is tested with a four-hour period that starts at 23:00 on a month's last day, so
 * later runs fall in the next month. ShouldRun is due once per run time, and NextRunTime gives the
 * first run time strictly after the given moment.
 */
using System;
using MivaVex.Standard.Scheduling;
using Xunit;

namespace Security.Tests.Standard
{
    public class HourlyScheduleTests
    {
        private static readonly DateTime start = new DateTime(2024, 1, 31, 23, 0, 0);
        private readonly HourlySchedule schedule = new HourlySchedule(start, 4);

        [Fact]
        public void EachRunTimeIsServedOnce()
        {
            DateTime secondRun = start.AddHours(4);

            // One second before the first run time nothing is due, even with no run recorded.
            Assert.False(schedule.ShouldRun(start.AddSeconds(-1), DateTime.MinValue));
            Assert.True(schedule.ShouldRun(secondRun.AddSeconds(1), start.AddSeconds(30)));
            // The second run time was already served one second after it, so a call one second
            // later is not due.
            Assert.False(schedule.ShouldRun(secondRun.AddSeconds(2), secondRun.AddSeconds(1)));
        }

        [Fact]
        public void NextRunTime_IsAlwaysAfterNow()
        {
            DateTime secondRun = start.AddHours(4);

            Assert.Equal(start, schedule.NextRunTime(start.AddSeconds(-1)));
            // At exactly a run time, NextRunTime moves to the following one, four hours on.
            Assert.Equal(secondRun, schedule.NextRunTime(start));
            Assert.Equal(secondRun.AddHours(4), schedule.NextRunTime(secondRun));
        }
    }
}
