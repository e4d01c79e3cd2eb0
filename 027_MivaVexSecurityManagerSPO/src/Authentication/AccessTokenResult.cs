/*
 * Immutable pair of an access token string and its tenant id, set only through the constructor.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    public class AccessTokenResult
    {
        public string AccessToken { get; }
        public string TenantId { get; }

        public AccessTokenResult(string accessToken, string tenantId)
        {
            AccessToken = accessToken;
            TenantId = tenantId;
        }
    }
}
