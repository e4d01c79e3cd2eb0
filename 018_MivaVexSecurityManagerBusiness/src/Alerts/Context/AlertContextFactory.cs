/*
 * Builds the shared alert context for one tenant by loading the principals referenced by alert
 * filters and the tenant's everyone groups, then wrapping them in AlertContext.
 */
using System.Threading.Tasks;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Services.Contracts;

namespace MivaVex.SecurityManager.Business.Alerts.Context
{
    /// <summary>
    /// Creates an instance of <see cref="IAlertContext"/>
    /// </summary>
    public class AlertContextFactory : IAlertContextFactory
    {
        private readonly IAlertPrincipalService _alertPrincipalService;
        private readonly ITenantService _tenantService;

        public AlertContextFactory(
            IAlertPrincipalService alertPrincipalService, ITenantService tenantService)
        {
            _alertPrincipalService = alertPrincipalService;
            _tenantService = tenantService;
        }

        /// <summary>
        /// Resolves the tenant by database id only to obtain its Guid, then delegates to the
        /// overload below.
        /// </summary>
        public async Task<IAlertContext> CreateAlertContext(
            int tenantId, System.Collections.Generic.List<Base.DTO.Alerts.AlertInstanceDTO> alertInstanceDtos)
        {
            var tenant = await _tenantService.GetTenantByDatabaseId(tenantId);
            return await CreateAlertContext(tenant.TenantId, tenantId, alertInstanceDtos);
        }

        public async Task<IAlertContext> CreateAlertContext(
            System.Guid tenantGuid, int tenantId, System.Collections.Generic.List<Base.DTO.Alerts.AlertInstanceDTO> alertInstanceDtos
        )
        {
            // The two loads run one after the other. Principals depend on the alert instances,
            // while the everyone groups depend only on the tenant id.
            var principals = await _alertPrincipalService.GetPrincipalsFromAlertFilters(tenantId, alertInstanceDtos);
            var groups = await _alertPrincipalService.GetEveryoneGroupsFromAlertFilters(tenantId);
            return new AlertContext(tenantGuid, principals, groups);
        }
    }
}
