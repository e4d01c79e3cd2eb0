/*
 * Federation settings: an identity, the allowed domains held as one string, and a shared SIP
 * address space flag.
 */
namespace MivaVex.SecurityManager.SPO.TeamTenantSettings.Internal
{
    internal class TenantFederationConfiguration
    {
        public string Identity { get; set; }

        public string AllowedDomains { get; set; }

        public bool SharedSipAddressSpace { get; set; }
    }
}
