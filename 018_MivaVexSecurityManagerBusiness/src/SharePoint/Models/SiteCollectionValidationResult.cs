/*
 * Holds the outcome of checking a site URL as a SharePoint site collection: either the resolved
 * collection URL and client object model version, or the exception that stopped the check.
 * ConnectionStatus, ErrorMessage and IsValid are not stored but worked out on each read from
 * Exception and AlreadyConnected. A result counts as failed when an exception is set or the
 * collection is already connected.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Business.Enums;
using System;

namespace MivaVex.SecurityManager.Business.SharePoint.Models
{
    public class SiteCollectionValidationResult
    {
        public string InputSiteUrl { get; set; }

        public string SiteCollectionUrl { get; set; }

        public bool AlreadyConnected { get; set; }

        public SiteCollectionConnectionStatusEnum ConnectionStatus
        {
            get
            {
                // Example: alreadyConnected true and no exception gives Failed, and ErrorMessage
                // returns the fixed already-connected text.
                return Exception != null || AlreadyConnected
                    ? SiteCollectionConnectionStatusEnum.Failed
                    : SiteCollectionConnectionStatusEnum.Success;
            }
        }

        public string ErrorMessage
        {
            get
            {
                // The exception is checked first, so if both are set (AlreadyConnected has a
                // public setter) its message wins.
                if (Exception != null)
                {
                    return Exception.Message;
                }

                if (AlreadyConnected)
                {
                    return "Site Collection already connected.";
                }

                return string.Empty;
            }
        }

        public ClientObjectModelVersionEnum Version { get; }

        /// <summary>
        /// Always the opposite of a Failed ConnectionStatus, since both test the same two
        /// conditions.
        /// </summary>
        public bool IsValid { get { return Exception == null && !AlreadyConnected; } }

        public Exception Exception { get; }

        public SiteCollectionValidationResult(ClientObjectModelVersionEnum version, string inputSiteUrl, string siteCollectionUrl, bool alreadyConnected = false)
        {
            Version = version;
            InputSiteUrl = inputSiteUrl;
            SiteCollectionUrl = siteCollectionUrl;
            AlreadyConnected = alreadyConnected;
        }

        /// <summary>
        /// Version stays at its default enum value and SiteCollectionUrl stays null here, so
        /// neither has meaning unless IsValid is true.
        /// </summary>
        public SiteCollectionValidationResult(Exception ex, string inputSiteUrl)
        {
            Exception = ex;
            InputSiteUrl = inputSiteUrl;
        }
    }
}
