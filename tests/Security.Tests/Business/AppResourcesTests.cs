using MivaVex.SecurityManager.Business;
using Xunit;

namespace Security.Tests.Business
{
    public class AppResourcesTests
    {
        [Fact]
        public void NestedKeyReadsTheTextOfItsDesignerComment()
        {
            // A dotted key becomes nested classes, one per prefix, and the property reads the
            // resource text itself.
            Assert.Equal("Settings", AppResources.ApplicationSettings.ToolTitle);
            Assert.Equal("Last updated yesterday", AppResources.BackstageConfigControl.LastUpdatedYesterday);
        }

        [Fact]
        public void FormattedKeyFillsItsArguments()
        {
            // A key with a {0} placeholder becomes a method that fills in its arguments.
            Assert.Equal("Point is checking for updates", AppResources._0IsCheckingForUpdates("Point"));
        }

        [Fact]
        public void UnknownKeyReadsAsNull()
        {
            Assert.Null(AppResources.GetString("No.Such.Key"));
        }
    }
}
