/*
 * GraphServiceClientFactory is tested against a small authentication context and, for the request
 * path, a local HttpListener that answers like Graph. Token and Context implement only what the
 * factory needs: Context hands out a numbered Graph token on each call and throws for every other
 * token source or client. One test checks the base URL chosen from the cloud environment and the
 * beta flag. The other sends two real requests and compares the Authorization and User-Agent
 * headers each one carried.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Graph;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using Xunit;

namespace Security.Tests.SPO
{
    public class GraphServiceClientFactoryTests
    {
        private class Token : IPointAccessToken
        {
            public string AccessTokenType => "Bearer";
            public string AccessToken { get; set; }
            /// <summary>
            /// The token never expires. A second token in the request test therefore comes from the
            /// factory asking the context again, not from expiry.
            /// </summary>
            public DateTimeOffset ExpiresOn => DateTimeOffset.MaxValue;
        }

        private class Context : IPointAuthenticationContext
        {
            /// <summary>
            /// Counts Graph tokens handed out; the pre-increment makes the first one token-1.
            /// </summary>
            public int TokensIssued;
            public Guid TenantGuid => Guid.Empty;
            public System.Threading.CancellationTokenSource CancellationTokenSource { get; set; }
            public AzureCloudEnvironment AzureEnvironment { get; set; }
            public IPointAccessToken GetGraphApiAccessToken() => new Token { AccessToken = "token-" + ++TokensIssued };
            /// <summary>
            /// Every other token source throws, so a call into any of them fails the test.
            /// </summary>
            public IPointAccessToken GetManagementActivityApiAccessToken() => throw new NotSupportedException();
            public IPointAccessToken GetOutlookApiAccessToken() => throw new NotSupportedException();
            public TokenCache TokenCache => null;
            public ClientContext GetClientContext(string url) => throw new NotSupportedException();
            public IPointAccessToken GetBearerAccessToken(string resource) => throw new NotSupportedException();
        }

        // The client targets the environment's Graph host, beta or v1.0.
        [Theory]
        [InlineData(AzureCloudEnvironment.Production, false, "https://graph.microsoft.com/v1.0")]
        [InlineData(AzureCloudEnvironment.China, true, "https://microsoftgraph.chinacloudapi.cn/beta")]
        public void CreateGraphServiceClient_TargetsTheEnvironmentsEndpoint(AzureCloudEnvironment environment, bool beta, string expected)
        {
            // No request is sent here; only BaseUrl is read.
            var client = new GraphServiceClientFactory().CreateGraphServiceClient(new Context { AzureEnvironment = environment }, beta);

            Assert.Equal(expected, client.BaseUrl);
        }

        // Each request the client sends carries a fresh bearer token of the context and the user agent;
        // the answer is read into the Graph model.
        [Fact]
        public async Task CreateGraphServiceClient_AuthenticatesEachRequestWithTheContextsToken()
        {
            // Random.Next(20000) gives a port from 20000 to 39999, which lowers the chance of two
            // runs colliding. If the port is already in use, Start throws.
            int port = 20000 + new Random().Next(20000);
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var headers = new System.Collections.Generic.List<string>();
            Task server = Task.Run(() =>
            {
                // Serves exactly two requests, one for each GetAsync below; a third request would
                // go unanswered.
                for (int i = 0; i < 2; i++)
                {
                    HttpListenerContext call = listener.GetContext();
                    // Records both headers, joined by a bar and in arrival order, for the single
                    // comparison at the end.
                    headers.Add(call.Request.Headers["Authorization"] + "|" + call.Request.UserAgent);
                    // The @odata.type tag lets the Graph serializer build a User from the body.
                    byte[] body = Encoding.UTF8.GetBytes("{\"@odata.type\":\"#microsoft.graph.user\",\"id\":\"42\",\"displayName\":\"Ann\"}");
                    call.Response.ContentType = "application/json";
                    call.Response.OutputStream.Write(body, 0, body.Length);
                    call.Response.Close();
                }
            });

            try
            {
                // UserAgent is static and shared by every factory, so it is reset in finally.
                GraphServiceClientFactory.UserAgent = "SecurityTests";
                var context = new Context { AzureEnvironment = AzureCloudEnvironment.Production };
                GraphServiceClient client = new GraphServiceClientFactory().CreateGraphServiceClient(context);

                // UserRequest gets a full local URL, which bypasses the client's base URL while
                // its authentication and headers still apply.
                Microsoft.Graph.User first = await new UserRequest($"http://127.0.0.1:{port}/v1.0/users/42", client, null).GetAsync();
                await new UserRequest($"http://127.0.0.1:{port}/v1.0/users/42", client, null).GetAsync();
                // Awaiting the server ensures both answers were written and both header lines
                // recorded before the assertions read the list.
                await server;

                Assert.Equal("Ann", first.DisplayName);
                // token-1 and then token-2 show that the context was asked for a token once per
                // request, and that each request carried the factory's user agent.
                Assert.Equal(new[] { "Bearer token-1|SecurityTests", "Bearer token-2|SecurityTests" }, headers);
            }
            finally
            {
                // Stopping the listener also makes a pending GetContext throw, so the server task
                // cannot hang if a request failed.
                GraphServiceClientFactory.UserAgent = null;
                listener.Stop();
            }
        }
    }
}
