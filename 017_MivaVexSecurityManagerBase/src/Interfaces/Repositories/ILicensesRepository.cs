/*
 * Tenant-scoped license data: utilization overview, per-service usage, cost distribution, inactive
 * licensed users and price lists, plus removal of user licenses and price updates.
 */
namespace MivaVex.SecurityManager.Base.Interfaces.Repositories
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    using MivaVex.SecurityManager.Base.DTO.Settings;
    using MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses;
    using MivaVex.SecurityManager.Base.TableTypes;

    public interface ILicensesRepository
    {
        /// <summary>
        /// The inactivity threshold comes from the caller as inactivityDays, the same parameter
        /// GetInactiveUsersWithAssignedLicenses takes, so it is not fixed in this contract.
        /// </summary>
        Task<IEnumerable<LicenseUtilizationEntry>> GetLicensesOverviewOnTenant(int tenantId, int inactivityDays, CancellationToken cancellationToken);

        Task<IEnumerable<Microsoft365ActiveUserDetailEntry>> GetLicensesUsageByServiceOnTenant(int tenantId, CancellationToken cancellationToken);

        Task<IEnumerable<LicensesCostEntry>> GetLicensesDistribution(int tenantId, CancellationToken cancellationToken);

        Task<IEnumerable<LicensedInactiveUserObjectEntry>> GetInactiveUsersWithAssignedLicenses(int tenantId, int inactivityDays, CancellationToken cancellationToken);

        Task RemoveUserLicenses(int tenantId, IEnumerable<UserLicenseEntry> userLicenses, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike its neighbours this read takes no CancellationToken, and UpdateLicensePrices
        /// makes its token optional.
        /// </summary>
        Task<IEnumerable<LicenseInfo>> GetLicensePriceInfos(int tenantId);

        Task UpdateLicensePrices(int tenantId, IEnumerable<LicenseInfo> licenseInfos, CancellationToken cancellationToken = default);
    }
}
