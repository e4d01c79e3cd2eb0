/*
 * Checks that cloning a Filters object keeps both the default and the explicitly added filter
 * values. It also checks that a throttled read of the principals filter returns both values when
 * the mocked maximum is 500.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using MivaVex.SecurityManager.Base.Interfaces.Reports;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Filters;
using MivaVex.SecurityManager.Business.Services.Contracts;
using Moq;
using Xunit;

namespace Security.Tests.Business
{
    public class FiltersTests
    {
        [Fact]
        public void ACloneKeepsTheAddedValuesAndReadsTheThrottleOption()
        {
            var options = new Mock<IGlobalOptionsService>();
            // 500 is far above the two principals added, so throttling leaves the list whole.
            options.Setup(x => x.GetOption_Integer(OptionIDEnum.MaxNumberOfPrincipalsInReport)).ReturnsAsync(500);
            // The selections dictionary starts empty, so only the values added below are present.
            var filters = new Filters(Mock.Of<IFilterService>(), options.Object, new Dictionary<Guid, FilterSelection>(), null, CancellationToken.None);
            filters.AddDefaultFilterValue(BuiltinFilters.DateFilter, new FilterValue<int>(7));
            filters.AddFilterValue(BuiltinFilters.PrincipalsFilter, new FilterValue<int>(new[] { 1, 2 }));

            var clone = filters.Clone();

            Assert.Equal(new[] { 7 }, clone.GetFilterValue<int>(BuiltinFilters.DateFilter));
            // The out value from the throttled read is not checked here.
            Assert.Equal(new[] { 1, 2 }, clone.GetThrottledFilterValue<int>(BuiltinFilters.PrincipalsFilter, out _));
        }
    }
}
