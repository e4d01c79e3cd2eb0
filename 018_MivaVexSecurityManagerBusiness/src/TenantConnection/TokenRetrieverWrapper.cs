/*
 * Presents one caller-supplied access token through IAccessTokenRetriever, with the same members
 * and behaviour as PaaSTenantConnectionAccessTokenRetriever. Every GetAccessToken overload returns
 * that token whatever resource or scopes are asked for, and each AccessTokenResult pairs it with
 * the tenant GUID string.
 */
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph;
using System;

namespace MivaVex.SecurityManager.Business.TenantConnection
{
    public class TokenRetrieverWrapper : IAccessTokenRetriever
    {
        public Guid TenantGuid { get; }
        public string UserName { get; }
        public string AccessToken { get; }

        public TokenRetrieverWrapper(Guid tenantGuid, string userName, string accessToken)
        {
            TenantGuid = tenantGuid;
            UserName = userName;
            AccessToken = accessToken;
        }

        /// <summary>
        /// True for any non-empty string; the token is not decoded or checked for expiry.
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
