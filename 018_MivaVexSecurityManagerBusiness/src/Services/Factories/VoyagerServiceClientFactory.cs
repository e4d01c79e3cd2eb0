/*
 * Creates Voyager service clients per tenant, using a configuration read from global options that
 * maps tenant GUIDs to endpoint settings. Each lookup blocks on the async options read and then
 * picks the tenant's entry. An entry counts only when its Enabled flag is true.
 * VoyagerConfiguration and VoyagerTenantEndpoint are the shapes of that stored option.
 */
using MivaVex.Point.Voyager;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace MivaVex.SecurityManager.Business.Services.Factories
{
    public class VoyagerServiceClientFactory : IVoyagerServiceClientFactory
    {
        private readonly IGlobalOptionsService _globalOptionsService;

        public VoyagerServiceClientFactory(IGlobalOptionsService globalOptionsService)
        {
            _globalOptionsService = globalOptionsService;
        }

        /// <summary>
        /// When the tenant has no enabled entry, the client gets empty base address and resource id
        /// strings. It always gets a new back-end app-only authentication context for the tenant.
        /// </summary>
        public IVoyagerServiceClient CreateClient(Guid tenantGuid, UserContext userContext, CancellationToken cancellationToken = default)
        {
            var baseAddress = "";
            var resourceId = "";

            // Values are copied only when the lookup returns true, so a disabled entry also leaves
            // both strings empty.
            if (TryGetVoyagerTenantConfiguration(tenantGuid, out var config))
            {
                baseAddress = config.BaseAddress;
                resourceId = config.ResourceId;
            }

            return new VoyagerServiceClient(resourceId, baseAddress, new GraphHttpClientFactory(), PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(tenantGuid), userContext, cancellationToken);
        }

        /// <summary>
        /// The out value can be non-null while the method returns false, when the entry exists but
        /// is disabled. It is null when the option is missing or the tenant is not listed.
        /// </summary>
        public bool TryGetVoyagerTenantConfiguration(Guid tenantGuid, out VoyagerTenantEndpoint tenantConfiguration)
        {
            var configuration = _globalOptionsService.GetOption<VoyagerConfiguration>(OptionIDEnum.VoyagerConfiguration).GetAwaiter().GetResult();

            tenantConfiguration = null;
            if (configuration == null)
            {
                return false;
            }

            configuration.EndpointsByTenant.TryGetValue(tenantGuid, out tenantConfiguration);

            return tenantConfiguration?.Enabled ?? false;
        }

        public IEnumerable<Guid> GetVoyagerEnabledTenantGuids()
        {
            var configuration = _globalOptionsService.GetOption<VoyagerConfiguration>(OptionIDEnum.VoyagerConfiguration).GetAwaiter().GetResult();

            // The result is a lazy query over the dictionary. A missing option gives an empty
            // list.
            return configuration?.EndpointsByTenant.Where(x => x.Value.Enabled).Select(x => x.Key) ?? new List<Guid>();
        }
    }

    public class VoyagerConfiguration
    {
        public Dictionary<Guid, VoyagerTenantEndpoint> EndpointsByTenant { get; set; }

        /// <summary>
        /// A new instance starts with an empty map, so it lists no tenants.
        /// </summary>
        public VoyagerConfiguration()
        {
            EndpointsByTenant = new Dictionary<Guid, VoyagerTenantEndpoint>();
        }
    }

    public class VoyagerTenantEndpoint
    {
        public bool Enabled { get; set; }

        public string BaseAddress { get; set; }

        public string ResourceId { get; set; }
    }
}
