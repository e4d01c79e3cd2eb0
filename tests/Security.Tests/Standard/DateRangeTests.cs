/*
 * The PreviousMonth filter of DateRange must cover the whole previous month, relative to the
 * clock. It runs from that month's first midnight to one second before the current month begins.
 */
using System;
using MivaVex.Standard.Time;
using MivaVex.Standard.Time.Enums;
using Xunit;

namespace Security.Tests.Standard
{
    public class DateRangeTests
    {
        [Fact]
        public void PreviousMonth_EndsJustBeforeTheCurrentMonthBegins()
        {
            var range = new DateRange(DateFilterOptionEnum.PreviousMonth);
            DateTime monthStart = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            Assert.Equal(monthStart.AddMonths(-1), range.StartTime);
            Assert.Equal(monthStart.AddSeconds(-1), range.EndTime);
        }
    }
}
