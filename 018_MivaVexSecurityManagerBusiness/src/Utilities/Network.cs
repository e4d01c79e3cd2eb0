/*
 * Decides whether the machine counts as internal by testing the user's Windows domain and the
 * host's network domain against a fixed list of name fragments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public class Network
    {
        public static string GetDomainName()
        {
            try
            {
                return System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties().DomainName.ToLower();
            }
            catch
            {
                // Any failure to read the host's domain gives an empty string, which contains no
                // fragment.
                return "";
            }
        }

        public static bool IsDomainInternal()
        {
            var userDomainName = Environment.UserDomainName;
            var domainName = GetDomainName();
            return IsDomainInternal(userDomainName, domainName);
        }

        public static bool IsDomainInternal(string userDomainName, string serverDomainName)
        {
            var internalDomains = new List<string>()
            {
                "garrivo",
                "test",
                "contoso"
            };

            // Matching is a case-insensitive substring search in either name, so a user domain of
            // TESTLAB matches "test"; a null name is skipped.
            return internalDomains.Any(domain => (userDomainName != null && userDomainName.IndexOf(domain, StringComparison.InvariantCultureIgnoreCase) != -1) || (serverDomainName != null && serverDomainName.IndexOf(domain, StringComparison.InvariantCultureIgnoreCase) != -1));
        }
    }
}
