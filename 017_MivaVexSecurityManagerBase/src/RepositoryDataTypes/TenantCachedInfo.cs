using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// The few tenant facts kept in memory per Azure AD tenant id.
    /// </summary>
    public class TenantCachedInfo
    {
        public int DatabaseId { get; set; }
        public Guid TenantId { get; set; }
        public string Title { get; set; }
        public string DomainName { get; set; }
        public string InitialDomain { get; set; }
        public DateTime? FirstInstallationDate { get; set; }
    }
}
