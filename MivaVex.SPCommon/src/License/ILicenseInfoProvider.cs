namespace MivaVex.SPCommon.License
{
    /// <summary>
    /// Where the application keeps its licence, and which version of the product it is.
    /// </summary>
    public interface ILicenseInfoProvider
    {
        /// <summary>
        /// The product's major version, which chooses the product's public licence parameters.
        /// </summary>
        int MajorVersion { get; }

        /// <summary>
        /// The installed licence's text, or null when none is installed.
        /// </summary>
        string GetLicenseText();
    }
}
