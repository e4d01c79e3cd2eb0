/*
 * AuthenticatedLicenseProvider must reject a licence whose signature fails verification against
 * the SMC public parameters. The cases are an empty signature and a base64 value that does not
 * verify. The licence is read from XML; ValidateLicense must then throw InvalidOperationException
 * and leave the status InvalidSignature.
 */
using System;
using MivaVex.Standard.IL;
using MivaVex.Standard.Product;
using Xunit;

namespace Security.Tests.Standard
{
    public class AuthenticatedLicenseProviderTests
    {
        [Theory]
        [InlineData("")]
        [InlineData("c2lnbmVkIGJ5IG5vYm9keSB0aGF0IGhvbGRzIHRoZSBzZXJ2ZXIga2V5")]
        public void LicenceWithoutTheServersSignature_IsRejected(string signature)
        {
            // The security manager reads its parameters as SMC.
            AuthenticatedLicenseProvider.SetParameters(LicenseManager.GetPublicLicenseParameters(ProductFamilyEnum.SMC, 1));
            // The host name given here matches ComputerID in the XML, so the rejection comes from
            // the signature and not from the computer check.
            var provider = new AuthenticatedLicenseProvider("host.example");

            AuthenticatedLicense licence = provider.ReadLicenseFromString(
                "<AuthenticatedLicense><ProductName>SecurityManager1</ProductName><SerialNo>7</SerialNo>" +
                "<ProductInfo>E;1000</ProductInfo><ComputerID>host.example</ComputerID>" +
                $"<AuthenticationSignature>{signature}</AuthenticationSignature></AuthenticatedLicense>");

            // Status is read after the throw, so it must already be set when ValidateLicense
            // throws.
            Assert.Throws<InvalidOperationException>(() => provider.ValidateLicense(licence));
            Assert.Equal(AuthenticatedLicenseStatus.InvalidSignature, licence.Status);
        }
    }
}
