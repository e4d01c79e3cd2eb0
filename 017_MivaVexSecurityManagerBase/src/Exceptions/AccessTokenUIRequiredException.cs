/*
 * Exception reported as HTTP 401 through StatusCode, carrying the tenant, username, resource id,
 * obsolete token cache flag and optional scopes of an access token request.
 */
using System;
using System.Net;

namespace MivaVex.SecurityManager.Base.Exceptions
{
    public class AccessTokenUIRequiredException : ApiException
    {
        public Guid TenantGuid { get; }
        public string Username { get; }
        public bool ObsoleteTokenCache { get; }
        public string ForResourceId { get; }
        public string[] Scopes { get; }
        public override HttpStatusCode StatusCode => HttpStatusCode.Unauthorized;

        /// <summary>
        /// Leaves Scopes null, and neither constructor passes a message to ApiException.
        /// </summary>
        public AccessTokenUIRequiredException(Guid tenantGuid, string username, bool obsoleteTokenCache, string forResourceId = null)
        {
            TenantGuid = tenantGuid;
            Username = username;
            ObsoleteTokenCache = obsoleteTokenCache;
            ForResourceId = forResourceId;
        }

        public AccessTokenUIRequiredException(Guid tenantGuid, string username, bool obsoleteTokenCache, string forResourceId, string[] scopes)
        {
            TenantGuid = tenantGuid;
            Username = username;
            ObsoleteTokenCache = obsoleteTokenCache;
            ForResourceId = forResourceId;
            // Keeps the caller's array itself, so later changes to that array show through Scopes.
            Scopes = scopes;
        }
    }
}
