/*
 * Tests TenantGraphLoader against a fake Graph. The Graph class is both the HTTP handler under a
 * real GraphServiceClient and the factory that makes that client, so every Graph SDK request is
 * answered by a URL-to-(status, body) function. The Context refuses every token and client-context
 * request and only supplies a cancellation source. The tests check that a failing later page
 * faults the users dataflow, and that the directory-role lookup keeps a role found on the first
 * page while later pages are read. They also check that a throttled delete is retried once and
 * then succeeds.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Microsoft.Graph;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using Moq;
using Xunit;

namespace Security.Tests.SPO
{
    public class TenantGraphLoaderTests
    {
        private class Context : IPointAuthenticationContext
        {
            public Guid TenantGuid => Guid.Empty;
            /// <summary>
            /// Given a fresh source, so reading it never yields null.
            /// </summary>
            public CancellationTokenSource CancellationTokenSource { get; set; } = new CancellationTokenSource();
            public AzureCloudEnvironment AzureEnvironment => AzureCloudEnvironment.Production;
            public IPointAccessToken GetGraphApiAccessToken() => throw new NotSupportedException();
            public IPointAccessToken GetManagementActivityApiAccessToken() => throw new NotSupportedException();
            public IPointAccessToken GetOutlookApiAccessToken() => throw new NotSupportedException();
            public TokenCache TokenCache => null;
            public ClientContext GetClientContext(string url) => throw new NotSupportedException();
            public IPointAccessToken GetBearerAccessToken(string resource) => throw new NotSupportedException();
        }

        /// <summary>Plays Graph: each request gets the answer (status, body) that the test gives
        /// for its URL.</summary>
        private class Graph : HttpMessageHandler, IGraphServiceClientFactory
        {
            private readonly Func<string, (HttpStatusCode, string)> _answer;

            public Graph(Func<string, (HttpStatusCode, string)> answer) { _answer = answer; }

            /// <summary>
            /// Bodies are sent as UTF-8 application/json for the SDK to parse; the status comes
            /// straight from the answer function.
            /// </summary>
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                var (status, body) = _answer(request.RequestUri.ToString());
                return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") });
            }

            /// <summary>
            /// Each call builds a new GraphServiceClient over a new HttpClient sharing this
            /// handler. The context and beta flag are ignored.
            /// </summary>
            public GraphServiceClient CreateGraphServiceClient(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint = false)
                => new GraphServiceClient(new HttpClient(this));
        }

        // A page that fails after the first one faults the block, so the users read so far are not
        // taken for the whole tenant.
        [Fact]
        public async Task GetAllTenantUsersDataFlow_FaultsWhenALaterPageFails()
        {
            // Page one returns one user and a next link. The URL containing $skiptoken=p2 gets a
            // 500 with a Graph error body.
            var graph = new Graph(url => url.Contains("$skiptoken=p2")
                ? (HttpStatusCode.InternalServerError, "{\"error\":{\"code\":\"generalException\",\"message\":\"down\"}}")
                : (HttpStatusCode.OK, "{\"value\":[{\"id\":\"1\",\"displayName\":\"Ann\"}],\"@odata.nextLink\":\"https://graph.microsoft.com/v1.0/users?$skiptoken=p2\"}"));
            // The HTTP factory is null here; only the Graph handler answers.
            var loader = new TenantGraphLoader(new Context(), null, graph);

            // The action block discards pages; only its completion matters.
            var read = new ActionBlock<IGraphServiceUsersCollectionPage>(page => { });
            // PropagateCompletion carries the source's completion, including a fault, into read.
            // Awaiting read.Completion therefore sees the loader's failure.
            loader.GetAllTenantUsersDataFlow().LinkTo(read, new DataflowLinkOptions { PropagateCompletion = true });

            await Assert.ThrowsAnyAsync<Exception>(() => read.Completion);
        }

        // The role is looked for on every page of directory roles; one found on the first page
        // is kept when a later page is read.
        [Fact]
        public async Task GetGlobalAdminRole_KeepsTheRoleFoundOnAnEarlierPage()
        {
            // Page one holds role r1 and links to page two, which holds r2 with a different
            // roleTemplateId. The test expects r1, so the role sought is the one on page one.
            var graph = new Graph(url => url.Contains("$skiptoken=p2")
                ? (HttpStatusCode.OK, "{\"value\":[{\"id\":\"r2\",\"roleTemplateId\":\"f28a1f50-f6e7-4571-818b-6a12f2af6b6c\"}]}")
                : (HttpStatusCode.OK, "{\"value\":[{\"id\":\"r1\",\"roleTemplateId\":\"62e90394-69f5-4237-9190-012177145e10\"}],\"@odata.nextLink\":\"https://graph.microsoft.com/v1.0/directoryRoles?$skiptoken=p2\"}"));
            var loader = new TenantGraphLoader(new Context(), null, graph);

            var role = await loader.GetGlobalAdminRole();

            // role?.Id makes a null result fail as a mismatch rather than as a
            // NullReferenceException.
            Assert.Equal("r1", role?.Id);
        }

        // A throttled (429) call without a result is made again, and a retry that succeeds ends
        // the call without an error.
        [Fact]
        public async Task SoftDeleteUser_RetriesAThrottledDeleteAndSucceeds()
        {
            // Counts requests across retries. The first request gets 429 with a TooManyRequests
            // error, and every later one gets 204 with an empty body.
            int requests = 0;
            var graph = new Graph(url => ++requests == 1
                ? ((HttpStatusCode)429, "{\"error\":{\"code\":\"TooManyRequests\",\"message\":\"throttled\"}}")
                : (HttpStatusCode.NoContent, ""));
            var http = new Mock<MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils.IHttpClientFactory>();
            // Retry-after reads on this mock give 0.
            http.Setup(h => h.GetRetryAfterValue(It.IsAny<System.Net.Http.Headers.HttpResponseHeaders>())).Returns(0);
            var loader = new TenantGraphLoader(new Context(), http.Object, graph);

            await loader.SoftDeleteUser(Guid.NewGuid());

            // Exactly two requests: the throttled one and a single retry.
            Assert.Equal(2, requests);
        }
    }
}
