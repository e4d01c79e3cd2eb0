/*
 * Display form of a stored credential without its password: id, username, the Azure and
 * integrated-security flags, and a list of per-tenant AzureTenantCredentialDetailsDTO entries.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.DbEntities;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Extensions;

namespace MivaVex.SecurityManager.Base.DTO
{
    public class DisplayCredentialsDTO 
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public bool AreAzureCredentials { get; set; }
        public bool IsIntegratedSecurity { get; set; }
        public List<AzureTenantCredentialDetailsDTO> AzureTenantCredentialDetails { get; set; }
    }
}
