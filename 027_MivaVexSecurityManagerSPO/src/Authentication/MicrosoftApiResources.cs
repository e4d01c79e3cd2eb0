/*
 * Maps each cloud environment to its Graph and Azure AD login base URLs, and holds fixed resource
 * ids for the Management Activity and Outlook APIs. Production and PPE resolve to the same
 * public-cloud hosts. An undefined enum value throws ArgumentOutOfRangeException, naming the
 * parameter and its value.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    public static class MicrosoftApiResources
    {
        /// <summary>
        /// The two constants differ in their trailing slash, and both are passed to token requests
        /// exactly as written.
        /// </summary>
        public const string ManagementActivityApiResourceId = "https://manage.office.com";
        public const string OutlookApiResourceId = "https://outlook.office.com/";

        /// <summary>
        /// Keeping this centralized but feel free to send a PR to make this method located in its own class.
        /// </summary>
        /// <param name="environment"></param>
        /// <returns></returns>
        public static string GetGraphApiEndPoint(AzureCloudEnvironment environment)
        {
            // The returned URLs have no trailing slash, so callers can append "/" and a tenant id.
            switch (environment)
            {
                case AzureCloudEnvironment.Production:
                    return "https://graph.microsoft.com";
                case AzureCloudEnvironment.PPE:
                    return "https://graph.microsoft.com";
                case AzureCloudEnvironment.China:
                    return "https://microsoftgraph.chinacloudapi.cn";
                case AzureCloudEnvironment.Germany:
                    return "https://graph.microsoft.de";
                case AzureCloudEnvironment.USGovernment:
                    return "https://graph.microsoft.us";
                default:
                    throw new ArgumentOutOfRangeException(nameof(environment), environment, null);
            }
        }


        public static string GetAzureADLoginEndPoint(AzureCloudEnvironment environment)
        {
            // The authentication contexts build their authority from this value plus "/" and the
            // tenant guid.
            switch (environment)
            {
                case AzureCloudEnvironment.Production:
                    return "https://login.microsoftonline.com";
                case AzureCloudEnvironment.PPE:
                    return "https://login.microsoftonline.com";
                case AzureCloudEnvironment.China:
                    return "https://login.chinacloudapi.cn";
                case AzureCloudEnvironment.Germany:
                    return "https://login.microsoftonline.de";
                case AzureCloudEnvironment.USGovernment:
                    return "https://login.microsoftonline.us";
                default:
                    throw new ArgumentOutOfRangeException(nameof(environment), environment, null);
            }
        }
    }
}
