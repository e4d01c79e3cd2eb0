namespace MivaVex.SPCommon.License
{
    /// <summary>
    /// Where the application keeps its licence and what the licence is checked against.
    /// </summary>
    public interface ILicenseInfoProvider
    {
        /// <summary>
        /// The product's public licence parameters (AuthenticatedLicenseParameters XML).
        /// </summary>
        string LicenseParameters { get; }

        /// <summary>
        /// The computer a licence must be issued for.
        /// </summary>
        string ComputerId { get; }

        /// <summary>
        /// The installed licence's text, or null when none is installed.
        /// </summary>
        string GetLicenseText();
    }
}
