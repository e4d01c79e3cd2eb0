/*
 * Entity holding a stored user name and password, with a flag for Azure credentials and the Azure
 * tenant details linked to it. The details collection starts empty.
 */
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class SharePointCredential
    {
        public SharePointCredential()
        {
            this.CredentialTenantDetails = new HashSet<AzureCredentialTenantDetail>();
        }

        public int ID { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public bool AreAzureCredentials { get; set; }

        public virtual ICollection<AzureCredentialTenantDetail> CredentialTenantDetails { get; set; }
    }
}
