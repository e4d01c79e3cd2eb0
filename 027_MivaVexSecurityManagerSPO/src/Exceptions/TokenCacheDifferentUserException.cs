/*
 * Signals that a cached token belongs to a different user than the one expected. It carries the
 * tenant, the username and an optional resource id, and its StatusCode override maps it to HTTP
 * 401.
 */
using MivaVex.SecurityManager.Base.Exceptions;
using System;
using System.Net;

namespace MivaVex.SecurityManager.SPO.Exceptions
{
    public class TokenCacheDifferentUserException : ApiException
    {
        public Guid TenantGuid { get; }

        public string Username { get; }

        /// <summary>
        /// Null when the constructor's optional third argument is omitted.
        /// </summary>
        public string ForResourceId { get; }

        public override HttpStatusCode StatusCode => HttpStatusCode.Unauthorized;

        public TokenCacheDifferentUserException(Guid tenantGuid, string username, string forResourceId = null)
        {
            TenantGuid = tenantGuid;
            Username = username;
            ForResourceId = forResourceId;
        }
    }
}
