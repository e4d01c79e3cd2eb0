/*
 * Declares per-tenant Voyager client handling: a try-pattern lookup of a tenant's endpoint, client
 * creation for a user context with an optional cancellation token, and listing enabled tenant
 * Guids.
 */
using MivaVex.Point.Voyager;
using System;
using System.Collections.Generic;
using System.Threading;

namespace MivaVex.SecurityManager.Business.Services.Factories
{
    public interface IVoyagerServiceClientFactory
    {
        bool TryGetVoyagerTenantConfiguration(Guid tenantGuid,
            out VoyagerTenantEndpoint tenantConfiguration);

        IVoyagerServiceClient CreateClient(Guid tenantGuid,
            UserContext userContext,
            CancellationToken cancellationToken = default);

        IEnumerable<Guid> GetVoyagerEnabledTenantGuids();
    }
}
