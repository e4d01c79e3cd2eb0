using MivaVex.SecurityManager.Business;
using Xunit;

namespace Security.Tests.Business
{
    public class AppResourcesTests
    {
        [Fact]
        public void NestedKeyReadsTheTextOfItsDesignerComment()
        {
            Assert.Equal("Settings", AppResources.ApplicationSettings.ToolTitle);
            Assert.Equal("Last updated yesterday", AppResources.BackstageConfigControl.LastUpdatedYesterday);
        }

        [Fact]
        public void FormattedKeyFillsItsArguments()
        {
            Assert.Equal("Point is checking for updates", AppResources._0IsCheckingForUpdates("Point"));
        }

        // The direct grant text names four values, so Directly takes and fills all four.
        [Fact]
        public void GrantPermissionsDirectly_FillsAllFourPlaceholders()
        {
            Assert.Equal("Read Jane (jane@contoso.com) directly on HR site",
                AppResources.PermissionManagement.GrantPermissions.Directly("Read", "Jane", "jane@contoso.com", "HR site"));
        }

        // The regex matching description names three values, so it takes and fills all three.
        [Fact]
        public void ByNameRegexDescription_FillsAllThreePlaceholders()
        {
            Assert.Equal("Will collect all regex mathches in the name of groups and check if HR contains Team.",
                AppResources.PermissionManagement.Common.Matching.ByNameRegexDescription("groups", "HR", "Team"));
        }

        // The no-matching-groups text names the site and the groups sought, so it fills both.
        [Fact]
        public void SiteDoesNotContainGroupsThat_FillsBothPlaceholders()
        {
            Assert.Equal("Site 'HR' does not contain groups that 'match Owners'",
                AppResources.PermissionManagement.GroupManagement.SiteDoesNotContainGroupsThat("HR", "match Owners"));
        }

        [Fact]
        public void UnknownKeyReadsAsNull()
        {
            Assert.Null(AppResources.GetString("No.Such.Key"));
        }
    }
}
