// Stand-in for Microsoft.Graph.Core 2.x (not served here; the README names it): the
// authentication providers a request goes through before it is sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Azure.Core;

namespace Microsoft.Graph
{
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public delegate Task AuthenticateRequestAsyncDelegate(HttpRequestMessage request);

    /// <summary>Authenticates each request by handing it to the given delegate.</summary>
    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        private readonly AuthenticateRequestAsyncDelegate _authenticateRequestAsyncDelegate;

        public DelegateAuthenticationProvider(AuthenticateRequestAsyncDelegate authenticateRequestAsyncDelegate)
        {
            _authenticateRequestAsyncDelegate = authenticateRequestAsyncDelegate;
        }

        public Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            return _authenticateRequestAsyncDelegate != null
                ? _authenticateRequestAsyncDelegate(request)
                : Task.FromResult(0);
        }
    }

    /// <summary>Sets a bearer token that the Azure token credential issues for the scopes.</summary>
    public class TokenCredentialAuthProvider : IAuthenticationProvider
    {
        private readonly TokenCredential _tokenCredential;
        private readonly string[] _scopes;

        public TokenCredentialAuthProvider(TokenCredential tokenCredential, IEnumerable<string> scopes = null)
        {
            _tokenCredential = tokenCredential ?? throw new ArgumentNullException(nameof(tokenCredential));
            _scopes = scopes?.ToArray() ?? new string[0];
            if (_scopes.Length == 0)
                _scopes = new[] { "https://graph.microsoft.com/.default" };
        }

        public async Task AuthenticateRequestAsync(HttpRequestMessage request)
        {
            AccessToken token = await _tokenCredential
                .GetTokenAsync(new TokenRequestContext(_scopes), CancellationToken.None)
                .ConfigureAwait(false);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token.Token);
        }
    }
}
