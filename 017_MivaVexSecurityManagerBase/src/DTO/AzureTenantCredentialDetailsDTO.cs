/*
 * Per-tenant flags for one credential, keyed by tenant Guid: admin roles, guest status and whether
 * site collections can be discovered.
 */
using System;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class AzureTenantCredentialDetailsDTO
    {
        public Guid TenantGuid { get; set; }
        public bool IsGlobalAdmin { get; set; }
        public bool IsSharePointAdmin { get; set; }
        public bool IsGuestOnTenant { get; set; }
        public bool CanDiscoverSiteCollections { get; set; }
    }
}
