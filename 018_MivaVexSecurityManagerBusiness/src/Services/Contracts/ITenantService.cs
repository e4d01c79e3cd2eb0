using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.DTO.Tenant;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Installation;
using MivaVex.SecurityManager.SPO.Authentication;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    /// <summary>
    /// Contract for tenant records: connection, disconnection, licensing counts, storage and Teams
    /// app state.
    /// </summary>
    public interface ITenantService
    {
        /// <summary>
        /// Get all tenants and their basic info
        /// </summary>
        /// <returns></returns>
        Task<List<TenantInfo>> GetAllBaseInfo();

        Task<TenantInfo> GetTenantByDatabaseId(int tenantId);

        /// <summary>
        /// Get the current tenant info from the database and the security context. Used primarily to get the current
        /// tenant's data directory from the database.
        /// </summary>
        /// <returns></returns>
        TenantCachedInfo GetTenantCachedInfo(Guid tenantSpId);

        /// <summary>
        /// Takes no tenant id, so the count comes from the current context.
        /// </summary>
        int CountLicensedUsers();

        /// <summary>
        /// Ensure that total storage for the whole tenant is calculated for LE usage
        /// Calculates the storage from all sites and sets the value into the database
        /// </summary>
        /// <returns></returns>
        Task<long> EnsureTotalTenantStorageMB(int tenantId);

        /// <summary>
        /// Attempt to get the tenant sharing settings of a connected tenant
        /// </summary>
        Task<TenantSharingSettingsDTO> GetTenantSharingSettings(int tenantId, IPointAuthenticationContext pointAuthenticationContext);

        /// <summary>
        /// Keyed by tenant Guid, like ConnectTenant's counterpart methods below.
        /// </summary>
        Task<TenantDisconnectDTO> DisconnectTenant(Guid tenantGuid);

        /// <summary>
        /// Inserts information about the connected tenant to the database.
        /// </summary>
        /// <param name="connectTenantData"></param>
        /// <returns></returns>
        Task<Tuple<ConnectedTenantInfo, bool>> ConnectTenant(ConnectTenantDTO connectTenantData);

        /// <summary>
        /// Checks in the database if the tenant was disconnected
        /// </summary>
        /// <returns></returns>
        ReConsentDataDTO GetTenantReConsentData(Guid tenantGuid);

        /// <summary>
        /// Updates the value of the IsTeamsAppDeployed property from the Tenant table
        /// </summary>
        Task UpdateTeamsAppDeployed(Guid tenantGuid, bool isDeployed);

        /// <summary>
        /// Gets the value of IsTeamsAppDeployed property from the Tenant table
        /// </summary>
        Task<bool> GetIsTeamsAppDeployed(Guid tenantGuid);
    }
}
