/*
 * Checks that LicensingService.ActivateProduct reports a failed activation in two cases. One is
 * when the licensing server answers with an Error or Warning status; the other is when calling it
 * throws a WebException. LicensingServer returns whatever its delegate produces for every call,
 * and the tests compare the result's flag and message.
 */
using System;
using System.Net;
using MivaVex.SecurityManager.Business.Activation;
using MivaVex.SecurityManager.Business.SecurityService;
using MivaVex.SecurityManager.Business.Services.Implementations;
using Xunit;
using SecurityInfo = MivaVex.SecurityManager.Business.Activation.SecurityInfo;

namespace Security.Tests.Business
{
    public class LicensingServiceTests
    {
        private class LicensingServer : ISecurityServiceManager
        {
            private readonly Func<SecurityInfo> _answer;

            public LicensingServer(Func<SecurityInfo> answer)
            {
                _answer = answer;
            }

            public SecurityInfo GenerateLicense(string name, string email, string key, string company, string computerId) => _answer();

            public SecurityInfo DeactivateLicenseKey(int licenseNumber) => _answer();

            public SecurityInfo CheckLicenseStatusBySerialNumber(int licenseNumber, DateTime validTo) => _answer();
        }

        [Theory]
        [InlineData(SecurityStatus.Error)]
        [InlineData(SecurityStatus.Warning)]
        public void ActivateProduct_IsRefused_WhenTheServerDoesNotAnswerOk(SecurityStatus status)
        {
            // A license string is present, yet activation is still refused, so the status decides
            // the outcome.
            var server = new LicensingServer(() => new SecurityInfo { SecurityStatus = status, Description = "Key unknown.", License = "anything" });

            var result = new LicensingService(server, null).ActivateProduct("Name", "name@example.com", " KEY ", "Company");

            Assert.False(result.IsActivated);
            // The message is the fixed prefix, a space, then the server's description.
            Assert.Equal("Activation error Key unknown.", result.Message);
        }

        [Fact]
        public void ActivateProduct_IsRefused_WhenTheServerCannotBeReached()
        {
            // Any call to the server throws, as if the host could not be reached.
            var server = new LicensingServer(() => throw new WebException("unreachable"));

            var result = new LicensingService(server, null).ActivateProduct("Name", "name@example.com", "KEY", "Company");

            Assert.False(result.IsActivated);
            // The WebException is not passed on; its text is replaced by a fixed message.
            Assert.Equal("Remote server unavailable", result.Message);
        }
    }
}
