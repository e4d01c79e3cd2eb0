using System;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.SPO.AzureApplication;
using Moq;
using Xunit;

namespace Security.Tests.SPO
{
    public class AzureApplicationCertificateCacheTests
    {
        // A tenant with no app info stored has no service app id, read as null.
        [Fact]
        public void GetAppServiceId_IsNullForATenantWithoutStoredAppInfo()
        {
            AzureApplicationCertificateCache.KeyVaultManager = new Mock<IAzureKeyVaultManager>().Object;

            Assert.Null(AzureApplicationCertificateCache.Instance.GetAppServiceId(Guid.NewGuid()));
        }
    }
}
