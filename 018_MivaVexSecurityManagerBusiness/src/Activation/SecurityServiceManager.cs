using System;
using SecurityStatusEnum = MivaVex.SecurityManager.Business.SecurityService.SecurityStatus;

namespace MivaVex.SecurityManager.Business.Activation
{
    /// <summary>
    /// Stand-in for the licensing server's client (the README names it): the licensing server is
    /// not reachable from these machines, so every request is refused with an error status and no
    /// licence is ever issued, kept or extended.
    /// </summary>
    public class SecurityServiceManager : ISecurityServiceManager
    {
        private const string RefusedDescription = "The licensing server is not reachable from this installation.";

        public SecurityInfo GenerateLicense(string name, string email, string key, string company, string computerId)
        {
            return refused();
        }

        public SecurityInfo DeactivateLicenseKey(int licenseNumber)
        {
            return refused();
        }

        public SecurityInfo CheckLicenseStatusBySerialNumber(int licenseNumber, DateTime validTo)
        {
            return refused();
        }

        private static SecurityInfo refused()
        {
            return new SecurityInfo
            {
                SecurityStatus = SecurityStatusEnum.Error,
                Description = RefusedDescription
            };
        }
    }
}
