/*
 * Checks how FilterValue parses selected ids into its type and when a selection counts as valid.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Reports;
using Xunit;

namespace Security.Tests.Base
{
    public class FilterValueTests
    {
        [Fact]
        public void SelectedIdsAreConvertedToTheFilterType()
        {
            // Strings are parsed as numbers for int and by member name for an enum, so "Team"
            // gives SiteTypeEnum.Team.
            Assert.Equal(new[] { 3, 14 }, FilterValue<int>.CreateFilterValue(new List<string> { "3", "14" }));
            Assert.Equal(SiteTypeEnum.Team, Assert.Single(FilterValue<SiteTypeEnum>.CreateFilterValue(new List<string> { "Team" })));
        }

        [Fact]
        public void AllOrAtLeastOneValueIsAValidSelection()
        {
            // An empty FilterValue is not a valid selection; AllSelected or one chosen value is.
            Assert.False(new FilterValue<int>().HasValidSelection);
            Assert.True(FilterValue<int>.AllSelected.HasValidSelection);
            Assert.True(new FilterValue<int>(new[] { 1 }).HasValidSelection);
        }
    }
}
