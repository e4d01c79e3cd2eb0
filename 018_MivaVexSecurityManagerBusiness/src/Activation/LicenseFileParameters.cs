namespace MivaVex.SecurityManager.Business.Activation
{
    /// <summary>
    /// Class for storing license file custom parameters.
    /// </summary>
    public class LicenseFileParameters
    {
        /// <summary>
        /// Gets or sets GUID
        /// </summary>
        public string Guid { get; set; }

        /// <summary>
        /// Gets or sets Registered To
        /// </summary>
        public string RegisteredTo { get; set; }

        /// <summary>
        /// Gets or sets ValidTo
        /// </summary>
        public string ValidTo { get; set; }

        /// <summary>
        /// Gets or sets Timestamp
        /// </summary>
        public string Timestamp { get; set; }

        /// <summary>
        /// Gets or sets Additional Signature
        /// </summary>
        public string AdditionalSignature { get; set; }

        /// <summary>
        /// Gets or sets InstalledOn
        /// </summary>
        public string InstalledOn { get; set; }

        /// <summary>
        /// Gets or sets ActivatedOn
        /// </summary>
        public string ActivatedOn { get; set; }

        /// <summary>
        /// Gets or sets FQDN
        /// </summary>
        public string FQDN { get; set; }

        /// <summary>
        /// Gets or sets UserId
        /// </summary>
        public string UserId { get; set; }
    }
}
