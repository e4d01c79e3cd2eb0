using System;

namespace MivaVex.SecurityManager.DataLayer
{
    /// <summary>
    /// Stores the details for a give tenant when using a give azure credential
    /// </summary>
    public class AzureCredentialTenantDetail
    {
        /// <summary>
        /// Rows are per credential and tenant Guid, recording which admin roles that credential
        /// holds there.
        /// </summary>
        public int CredentialID { get; set; }

        public Guid TenantGuid { get; set; }
        public bool IsGlobalAdmin { get; set; }
        public bool IsSharePointAdmin { get; set; }
        public bool IsGuestOnTenant { get; set; }

        public virtual SharePointCredential SharePointCredential { get; set; }
    }
}
