using System;

namespace MivaVex.SecurityManager.Business.Activation
{
    /// <summary>
    /// The client of the licensing server: activation, deactivation and the status check of a
    /// licence, each answered with the server's SecurityInfo.
    /// </summary>
    public interface ISecurityServiceManager
    {
        SecurityInfo GenerateLicense(string name, string email, string key, string company, string computerId);

        SecurityInfo DeactivateLicenseKey(int licenseNumber);

        SecurityInfo CheckLicenseStatusBySerialNumber(int licenseNumber, DateTime validTo);
    }
}
