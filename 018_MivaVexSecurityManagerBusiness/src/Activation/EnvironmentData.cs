/*
 * Works out the host name this installation reports as its fully qualified domain name, serialized
 * as the required "fqdn" member of an "environmentData" data contract. Each read of Current builds
 * a new instance, so the name is looked up afresh every time. SaaS installations take the App
 * Service site name. Classic installations join the machine's host name with its domain name.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.Serialization;
using MivaVex.SecurityManager.Base;

namespace MivaVex.SecurityManager.Business.Activation
{
    [DataContract(Namespace = "", Name = "environmentData")]
    public class EnvironmentData
    {
        /// <summary>
        /// full qualified domain name in format HOSTNAME.DOMAIN
        /// </summary>
        [DataMember(IsRequired = true, Name = "fqdn")]
        public string FQDN { get; set; }

        private EnvironmentData()
        {
            FQDN = getFQDN();
        }

        public static EnvironmentData Current
        {
            get
            {
                return new EnvironmentData();
            }
        }

        private static string getFQDN()
        {
            bool isChecked = false;

            if (AppConstants.IsSaaSInstallation && !isChecked)
            {
                return getAzureAppServiceName();
            }

            // ----- In case that this is classic installation ------

            string domainName;
            // Lookup failures are swallowed here, and a missing domain just means the bare host
            // name is returned.
            try
            {
                domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            }
            catch
            {
                domainName = null;
            }

            string hostName;
            try
            {
                hostName = Dns.GetHostName();
            }
            catch
            {
                hostName = System.Environment.MachineName;
            }

            // Example: host "web01" in domain "corp.local" gives "web01.corp.local", while a host
            // name already ending in ".corp.local" is returned unchanged.
            if (!string.IsNullOrEmpty(domainName))
            {
                if (!hostName.EndsWith("." + domainName))
                {
                    return string.Format("{0}.{1}", hostName, domainName);
                }
            }

            return hostName;
        }

        private static string getAzureAppServiceName()
        {
            string website = System.Environment.GetEnvironmentVariable("WEBSITE_SITE_NAME");
            // Example: site name "portal-be" yields "portal"; the suffix test ignores case.
            if (website.EndsWith("-be", StringComparison.OrdinalIgnoreCase))
                return website.Substring(0, website.Length - 3); // If there is "-be", end and remove "-be" from the end
            return website;
        }
    }
}
