using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// The licence does not allow the request: its status is not one that lets the product run, or
    /// the tenant has more licensed users than the licence allows.
    /// </summary>
    public class InvalidLicenseException : ApiException
    {
        private InvalidLicenseException(string exceptionMessage) : base(exceptionMessage) { }

        public static InvalidLicenseException CreateLicenseException(LSE licenseStatus)
        {
            return new InvalidLicenseException($"The license is not valid ({licenseStatus}).");
        }

        public static InvalidLicenseException CreateMaxUserExceededException()
        {
            return new InvalidLicenseException("The number of licensed users exceeds the number the license allows.");
        }
    }
}
