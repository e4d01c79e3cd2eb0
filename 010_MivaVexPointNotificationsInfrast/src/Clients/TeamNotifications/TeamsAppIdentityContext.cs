/*
 * Implements the identity context using the shared authentication manager and application
 * settings.
 */
using System;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.Point.Notifications.Infrastructure.Clients.TeamNotifications
{
    class TeamsAppIdentityContext : ITeamsAppIdentityContext
    {
        public string GetAccessToken(Guid tenantId)
        {
            // Each call builds a fresh app-only authentication context for the given tenant. Only
            // the Graph token string is returned.
            IPointAuthenticationContext context =
                PointAuthenticationManager.Instance.CreateClientAppOnlyAuthenticationContext(tenantId);

            return context.GetGraphApiAccessToken().AccessToken;
        }

        public string GetTeamsApplicationIdentifier()
        {
            return AppProperties.TeamsApplicationIdentifier;
        }
    }
}
