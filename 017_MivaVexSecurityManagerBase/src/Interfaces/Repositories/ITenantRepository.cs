/*
 * Declares the data-access contract for tenants: lookups by int id, SharePoint Guid or database
 * id, settings and storage updates, Teams app deployment flags, metrics and a licensed-user count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;

namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    public interface ITenantRepository
    {
        Task<Guid> GetTenantGuid(int id);
        /// <summary>
        /// Returns a Tuple&lt;bool, DateTime?&gt;, so callers read Item1 and Item2 and must allow
        /// for a null date.
        /// </summary>
        Task<Tuple<bool, DateTime?>> GetTenantAuditCollectionInfo(int id);
        /// <summary>
        /// Synchronous, unlike the lookups by SharePoint id and database id below.
        /// </summary>
        TenantInfo GetTenantById(int id);
        Task<TenantInfo> GetTenantBySpId(Guid tenantSpId);
        Task<TenantInfo> GetTenantByDatabaseId(int tenantId);
        Task<List<TenantInfo>> GetAll();
        Task<IEnumerable<TenantMetricsData>> GetTenantMetricsData();
        /// <summary>
        /// Synchronous and takes no tenant id.
        /// </summary>
        int CountLicensedUsers();
        Task<TenantInfo> UpdateTenantSettings(TenantInfo tenantInfo);
        bool IsTeamsProtectedApiEnabledForTenant(int tenantID);
        Task<long?> GetTotalTenantStorageMB(int tenantId);
        Task UpdateTotalTenantStorage(int tenantId, long storageMB);
        Task<int> GetEnabledOneDriveCount(int tenantId);
        Task<TenantInfo> DisconectTenant(Guid tenantGuid);
        Task UpdateTeamsAppDeployed(Guid tenantGuid, bool isDeployed);
        Task<bool> GetIsTeamsAppDeployed(Guid tenantGuid);
    }
}
