/*
 * Wraps an existing claims principal, keeping its identities through the base constructor, and
 * adds a tenant guid. It also offers lookups for user name, display name and object id, each
 * reading the first matching claim and falling back through alternative claim types.
 */
using System;
using System.Security.Claims;

namespace MivaVex.SecurityManager.Base.RoleBasedSecurity
{
    public class PointClaimsPrincipal : ClaimsPrincipal
    {
        public Guid TenantGuid { get; }

        public PointClaimsPrincipal(ClaimsPrincipal originalPrincipla, Guid tenantGuid) : base(originalPrincipla)
        {
            TenantGuid = tenantGuid;
        }

        /// <summary>
        /// Tries preferred_username, then unique_name, then upn, and only then the primary
        /// identity's name; the first non-null value wins.
        /// </summary>
        public string UserName =>
            this.FindFirst("preferred_username")?.Value 
            ?? this.FindFirst("unique_name")?.Value
            ?? this.FindFirst("upn")?.Value
            ?? Identity.Name;

        public string DisplayName =>
            this.FindFirst("name")?.Value;

        /// <summary>
        /// Takes the object id from the short "oid" claim, or else from its full URI form; null
        /// when neither claim is present.
        /// </summary>
        public string Id =>
            this.FindFirst("oid")?.Value
            ?? this.FindFirst("http://schemas.microsoft.com/identity/claims/objectidentifier")?.Value;
    }
}
