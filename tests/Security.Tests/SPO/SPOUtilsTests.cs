/*
 * SPOUtils.GetLeastPermissiveSharingCapability is tested on pairs of tenant and site sharing
 * levels. Each case is run in both argument orders, so the result must not depend on which value
 * is the tenant's. Equal inputs must return that same value.
 */
using Microsoft.Online.SharePoint.TenantManagement;
using MivaVex.SecurityManager.SPO;
using Xunit;

namespace Security.Tests.SPO
{
    public class SPOUtilsTests
    {
        // Auto-discovery records for each site the stricter of the tenant's and the site's sharing.
        [Theory]
        [InlineData(SharingCapabilities.Disabled, SharingCapabilities.ExternalUserAndGuestSharing, SharingCapabilities.Disabled)]
        [InlineData(SharingCapabilities.ExternalUserAndGuestSharing, SharingCapabilities.ExistingExternalUserSharingOnly, SharingCapabilities.ExistingExternalUserSharingOnly)]
        [InlineData(SharingCapabilities.ExternalUserSharingOnly, SharingCapabilities.ExternalUserAndGuestSharing, SharingCapabilities.ExternalUserSharingOnly)]
        [InlineData(SharingCapabilities.ExistingExternalUserSharingOnly, SharingCapabilities.ExternalUserSharingOnly, SharingCapabilities.ExistingExternalUserSharingOnly)]
        [InlineData(SharingCapabilities.ExternalUserAndGuestSharing, SharingCapabilities.ExternalUserAndGuestSharing, SharingCapabilities.ExternalUserAndGuestSharing)]
        public void GetLeastPermissiveSharingCapability_TakesTheStricter(SharingCapabilities tenant, SharingCapabilities site, SharingCapabilities expected)
        {
            // The stricter level wins. For example, Disabled beats ExternalUserAndGuestSharing,
            // and ExistingExternalUserSharingOnly beats ExternalUserSharingOnly.
            Assert.Equal(expected, SPOUtils.GetLeastPermissiveSharingCapability(tenant, site));
            // Swapping the arguments must give the same answer.
            Assert.Equal(expected, SPOUtils.GetLeastPermissiveSharingCapability(site, tenant));
        }
    }
}
