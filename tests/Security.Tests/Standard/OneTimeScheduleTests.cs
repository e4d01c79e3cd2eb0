/*
 * A OneTimeSchedule is due only if it has not run yet and less than two hours have passed since
 * its start. NextRunTime gives the start until that moment passes, then DateTime.MinValue.
 */
using System;
using MivaVex.Standard.Scheduling;
using Xunit;

namespace Security.Tests.Standard
{
    public class OneTimeScheduleTests
    {
        [Fact]
        public void RunsOnceWithinTwoHoursOfItsStart()
        {
            var start = new DateTime(2024, 1, 31, 23, 0, 0);
            var schedule = new OneTimeSchedule(start);

            Assert.True(schedule.ShouldRun(start.AddHours(1.5), DateTime.MinValue));
            Assert.False(schedule.ShouldRun(start.AddHours(1.5), start.AddMinutes(1)));
            // Exactly two hours after the start is already too late.
            Assert.False(schedule.ShouldRun(start.AddHours(2), DateTime.MinValue));
            Assert.Equal(start, schedule.NextRunTime(start.AddHours(-1)));
            // MinValue here means no further run.
            Assert.Equal(DateTime.MinValue, schedule.NextRunTime(start.AddSeconds(1)));
        }
    }
}
