/*
 * Runs each stored licence text, either null or one without a valid server signature, through a
 * registered licence provider and expects the NotValid status with a zero RemD.
 */
using MivaVex.SPCommon.License;
using Xunit;

namespace Security.Tests.SPDocKit
{
    public class LTests
    {
        /// <summary>
        /// Serves a fixed licence text, which may be null, and reports major version 9.
        /// </summary>
        private class StoredLicence : ILicenseInfoProvider
        {
            private readonly string _text;

            public StoredLicence(string text)
            {
                _text = text;
            }

            public int MajorVersion => 9;

            public string GetLicenseText() => _text;
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<AuthenticatedLicense><ProductName>SPDocKit</ProductName><SerialNo>7</SerialNo><ProductInfo>E;29991231</ProductInfo>" +
                    "<ComputerID>host.example</ComputerID><AuthenticationSignature>c2lnbmVkIGJ5IG5vYm9keQ==</AuthenticationSignature></AuthenticatedLicense>")]
        public void LicenceThatTheServerDidNotSign_DoesNotPass(string licence)
        {
            LicenseInfoProvider.RegisterLicenseInfoProvider(new StoredLicence(licence));
            try
            {
                Assert.Equal(LSE.NotValid, L.Stat());
                Assert.Equal(0, L.RemD);
            }
            finally
            {
                // Registration is global, so it is cleared in finally to keep later tests from
                // seeing this licence.
                LicenseInfoProvider.RegisterLicenseInfoProvider(null);
            }
        }
    }
}
