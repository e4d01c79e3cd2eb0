namespace MivaVex.Standard.IL
{
    /// <summary>
    /// A licence as read from its XML text; Status stays Unvalidated until
    /// AuthenticatedLicenseProvider.ValidateLicense has checked it.
    /// </summary>
    public class AuthenticatedLicense
    {
        public string ProductName { get; internal set; }

        public int SerialNo { get; internal set; }

        public string ProductInfo { get; internal set; }

        public string ComputerID { get; internal set; }

        public string AuthenticationSignature { get; internal set; }

        public AuthenticatedLicenseStatus Status { get; internal set; }
    }
}
