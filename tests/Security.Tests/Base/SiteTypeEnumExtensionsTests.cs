/*
 * Checks that the SiteTypeEnum extensions test single flags on a combined value.
 */
using MivaVex.SecurityManager.Base.Enums;
using Xunit;

namespace Security.Tests.Base
{
    public class SiteTypeEnumExtensionsTests
    {
        [Fact]
        public void FlagsAreTestedOneByOne()
        {
            var teamOnYammer = SiteTypeEnum.Team | SiteTypeEnum.Yammer;
            Assert.True(teamOnYammer.IsUnifiedGroup());
            Assert.True(teamOnYammer.IsYammer());
            // IgnoreYammer clears only the Yammer flag, leaving Team.
            Assert.Equal(SiteTypeEnum.Team, teamOnYammer.IgnoreYammer());
            Assert.False(SiteTypeEnum.ClassicSite.IsUnifiedGroup());
        }
    }
}
