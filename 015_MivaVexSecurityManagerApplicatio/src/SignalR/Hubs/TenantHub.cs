/*
 * Empty hub with HubAuthorize; TenantNotifier broadcasts auto-discover and user sync data through
 * it.
 */
using Microsoft.AspNet.SignalR;
using MivaVex.SecurityManager.Application.SignalR.Atrributes;

namespace MivaVex.SecurityManager.Application.SignalR.Hubs
{
    [HubAuthorize]
    public class TenantHub : Hub
    {
    }
}
