/*
 * Checks that a new AnalyticsData starts both charts with zeros for each day from 30 days before
 * the UTC date up to that date, keyed by DateFormat.
 */
using System;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using Xunit;

namespace Security.Tests.Base
{
    public class AnalyticsDataTests
    {
        [Fact]
        public void ChartsStartWithEveryDayOfTheLast30DaysAtZero()
        {
            var data = new AnalyticsData();
            var today = DateTime.UtcNow.Date;

            foreach (var chart in new[] { data.HitsChartData, data.UniqueVisitorsChartData })
            {
                // 31 entries are today plus the 30 days before it.
                Assert.Equal(31, chart.Count);
                Assert.True(chart.ContainsKey(today.ToString(AnalyticsData.DateFormat)));
                Assert.True(chart.ContainsKey(today.AddDays(-30).ToString(AnalyticsData.DateFormat)));
                Assert.All(chart.Values, v => Assert.Equal(0, v));
            }

            // The two charts are separate dictionaries, so filling one leaves the other at zero.
            Assert.NotSame(data.HitsChartData, data.UniqueVisitorsChartData);
        }
    }
}
