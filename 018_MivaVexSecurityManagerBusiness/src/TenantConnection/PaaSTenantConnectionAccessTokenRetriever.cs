/*
 * Presents one access token, supplied at construction, through IAccessTokenRetriever, so code that
 * asks for tokens can run on a token the caller already holds. Every GetAccessToken overload
 * ignores resource and scopes and returns that same token. Each AccessTokenResult pairs the token
 * with the tenant GUID as a string.
 */
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph;
using System;

namespace MivaVex.SecurityManager.Business.TenantConnection
{
    public class PaaSTenantConnectionAccessTokenRetriever : IAccessTokenRetriever
    {
        public Guid TenantGuid { get; }
        public string UserName { get; }
        public string AccessToken { get; } 

        public PaaSTenantConnectionAccessTokenRetriever(Guid tenantGuid, string userName, string accessToken)
        {
            TenantGuid = tenantGuid;
            UserName = userName;
            AccessToken = accessToken;
        }

        /// <summary>
        /// Only checks for a non-empty string; the token's expiry is not examined.
        /// </summary>
        public bool HasValidAccessToken()
        {
            return !string.IsNullOrEmpty(AccessToken);
        }

        public string GetAccessToken()
        {
            return AccessToken;
        }

        public string GetAccessToken(string resource)
        {
            return AccessToken;
        }

        public string GetAccessToken(string resource, params string[] scopes)
        {
            return AccessToken;
        }

        public AccessTokenResult GetAccessTokenResult()
        {
            return new AccessTokenResult(AccessToken, TenantGuid.ToString());
        }

        public AccessTokenResult GetAccessTokenResult(string resource)
        {
            return new AccessTokenResult(AccessToken, TenantGuid.ToString());
        }
    }
}
