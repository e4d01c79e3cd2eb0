namespace MivaVex.SecurityManager.SPO.Graph
{
    using MivaVex.SecurityManager.SPO.Authentication;
    using System;

    /// <summary>
    /// Identifies the tenant and user whose tokens are issued.
    /// </summary>
    public interface IAccessTokenRetriever
    {
        /// <summary>
        /// Tenant the tokens are issued for.
        /// </summary>
        Guid TenantGuid { get; }
        /// <summary>
        /// Account the tokens are issued for.
        /// </summary>
        string UserName { get; }

        /// <summary>
        /// Returns true if a token-based authentication is certain to be available.
        /// </summary>
        bool HasValidAccessToken();

        /// <summary>
        /// Returns the access token valid for MS Graph API.
        /// </summary>
        /// <returns>The Graph API token.</returns>
        string GetAccessToken();

        /// <summary>
        /// Returns the access token valid for a resource.
        /// </summary>
        /// <param name="resource">A domain for target resource.</param>
        /// <returns>The access token for the 'resource' resource.</returns>
        string GetAccessToken(string resource);

        /// <summary>
        /// Returns the access token valid for a resource.
        /// </summary>
        /// <param name="resource">A domain for target resource.</param>
        /// <param name="scopes">A set of scopes.</param>
        /// <returns>The access token for the 'resource' resource.</returns>
        string GetAccessToken(string resource, params string[] scopes);

        /// <summary>
        /// Returns the access token for MS Graph API and expiration information.
        /// </summary>
        AccessTokenResult GetAccessTokenResult();

        /// <summary>
        /// Returns the access token valid for a resource. Should be used only for hard deleted groups service which requires token with no roles asigned
        /// </summary>
        /// <param name="resource">A domain for target resource.</param>
        AccessTokenResult GetAccessTokenResult(string resource);
    }
}
