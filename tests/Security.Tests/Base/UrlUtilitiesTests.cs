/*
 * Checks that GetAdminUrl turns a site or personal-site URL into the tenant's -admin host, and
 * returns an admin URL unchanged, trailing slash included.
 */
using MivaVex.SecurityManager.Base.Utilities;
using Xunit;

namespace Security.Tests.Base
{
    public class UrlUtilitiesTests
    {
        [Theory]
        [InlineData("https://contoso.sharepoint.com/sites/hr", "https://contoso-admin.sharepoint.com")]
        [InlineData("https://contoso-my.sharepoint.com/personal/jo", "https://contoso-admin.sharepoint.com")]
        [InlineData("https://contoso-admin.sharepoint.com/", "https://contoso-admin.sharepoint.com/")]
        public void GetAdminUrl_gives_the_tenant_admin_site(string url, string expected)
        {
            // In the rows, "/sites/hr" and "-my" are both dropped to reach "contoso-admin".
            Assert.Equal(expected, UrlUtilities.GetAdminUrl(url));
        }
    }
}
