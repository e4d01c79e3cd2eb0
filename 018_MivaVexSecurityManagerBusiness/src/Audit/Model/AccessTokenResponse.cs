/*
 * Holds the token_type and access_token fields of a token response and joins them into an
 * authorization header value.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.Business.Audit.Model
{
    class AccessTokenResponse
    {
        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        public string BearerToken
        {
            // For token_type "Bearer" and token "abc" this yields "Bearer abc".
            get => $"{TokenType} {AccessToken}";
        }
    }
}
