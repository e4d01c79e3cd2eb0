/*
 * Supplies a tenant's Graph access token and the Teams application identifier.
 */
using System;

namespace MivaVex.Point.Notifications.Infrastructure.Clients.TeamNotifications
{
    interface ITeamsAppIdentityContext
    {
        string GetAccessToken(Guid tenantId);
        string GetTeamsApplicationIdentifier();
    }
}
