/*
 * SecondlySchedule is tested with a 60-second period. A run counts as too soon when a run was
 * recorded less than a full period earlier, even if a new run time has been reached.
 */
using System;
using MivaVex.Standard.Scheduling;
using Xunit;

namespace Security.Tests.Standard
{
    public class SecondlyScheduleTests
    {
        [Fact]
        public void RunsOncePerPeriod_AndNotTooSoonAfterTheLastRun()
        {
            var start = new DateTime(2024, 1, 1, 0, 0, 0);
            var schedule = new SecondlySchedule(start, 60);

            // 61 seconds after a run at 1 second is due.
            Assert.True(schedule.ShouldRun(start.AddSeconds(61), start.AddSeconds(1)));
            Assert.False(schedule.ShouldRun(start.AddSeconds(62), start.AddSeconds(61)));
            // A run at 30 seconds means 61 seconds is too soon.
            Assert.False(schedule.ShouldRun(start.AddSeconds(61), start.AddSeconds(30)));
            // From 61 seconds, the next run time is 120.
            Assert.Equal(start.AddSeconds(120), schedule.NextRunTime(start.AddSeconds(61)));
        }
    }
}
