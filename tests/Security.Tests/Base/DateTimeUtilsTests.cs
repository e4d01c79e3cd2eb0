/*
 * Checks DateTimeUtils' work-day arithmetic, which steps over weekends in both directions, and
 * MaxOrNull over nullable dates.
 */
using System;
using MivaVex.SecurityManager.Base.Utilities;
using Xunit;

namespace Security.Tests.Base
{
    public class DateTimeUtilsTests
    {
        [Theory]
        [InlineData(2024, 3, 8, 1, 2024, 3, 11)]   // Friday + 1 work day is Monday
        [InlineData(2024, 3, 9, 0, 2024, 3, 11)]   // Saturday + 0 is the next work day
        [InlineData(2024, 3, 11, -1, 2024, 3, 8)]  // Monday - 1 work day is Friday
        public void AddWorkDaysSkipsWeekends(int y, int m, int d, int days, int ey, int em, int ed)
        {
            // The start has Local kind and the expected value has none; DateTime equality compares
            // ticks only, so only date and time matter.
            var start = new DateTime(y, m, d, 12, 0, 0, DateTimeKind.Local);
            Assert.Equal(new DateTime(ey, em, ed, 12, 0, 0), start.AddWorkDays(days));
        }

        [Fact]
        public void MaxOrNullIgnoresNulls()
        {
            var later = new DateTime(2024, 5, 2);
            // Nulls are skipped and the latest date wins; with only nulls the result is null.
            Assert.Equal(later, DateTimeUtils.MaxOrNull(null, new DateTime(2024, 5, 1), later, null));
            Assert.Null(DateTimeUtils.MaxOrNull(null, null));
        }
    }
}
