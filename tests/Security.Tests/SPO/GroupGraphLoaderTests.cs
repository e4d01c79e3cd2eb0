/*
 * Tests GroupGraphLoader's reading of deleted groups from Microsoft Graph through a fake $batch
 * endpoint. The test Context hands out a fixed Graph bearer token and refuses every other call.
 * BatchEndpoint answers each request in a posted batch from a URL-to-(status, body) function and
 * records the URLs in order, and Group builds one group's JSON. The tests cover following a next
 * link across pages while keeping only unified groups, and splitting requested ids into deleted
 * unified and security groups while dropping 404s. They also check that the load fails, instead of
 * returning nothing, when the batch send throws or the batch is answered with an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.SharePoint.Client;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using IHttpClientFactory = MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils.IHttpClientFactory;
using Moq;
using Xunit;

namespace Security.Tests.SPO
{
    public class GroupGraphLoaderTests
    {
        /// <summary>
        /// ExpiresOn is the maximum date, so the token never reads as expired.
        /// </summary>
        private class Token : IPointAccessToken
        {
            public string AccessTokenType => "Bearer";
            public string AccessToken => "token";
            public DateTimeOffset ExpiresOn => DateTimeOffset.MaxValue;
        }

        /// <summary>
        /// Only GetGraphApiAccessToken works; any other use throws NotSupportedException and fails
        /// the test.
        /// </summary>
        private class Context : IPointAuthenticationContext
        {
            public Guid TenantGuid => Guid.Empty;
            public CancellationTokenSource CancellationTokenSource { get; set; }
            public AzureCloudEnvironment AzureEnvironment => AzureCloudEnvironment.Production;
            public IPointAccessToken GetGraphApiAccessToken() => new Token();
            public IPointAccessToken GetManagementActivityApiAccessToken() => throw new NotSupportedException();
            public IPointAccessToken GetOutlookApiAccessToken() => throw new NotSupportedException();
            public TokenCache TokenCache => null;
            public ClientContext GetClientContext(string url) => throw new NotSupportedException();
            public IPointAccessToken GetBearerAccessToken(string resource) => throw new NotSupportedException();
        }

        /// <summary>Plays the Graph $batch endpoint: each request of a posted batch gets the answer
        /// (status, body) that the test gives for its URL.</summary>
        private class BatchEndpoint : IHttpClientFactory
        {
            private readonly Func<string, (int, string)> _answer;
            /// <summary>
            /// Every request URL seen, in the order the batches were posted and their requests
            /// listed. The first test checks the second entry.
            /// </summary>
            public readonly List<string> Urls = new List<string>();

            public BatchEndpoint(Func<string, (int, string)> answer) { _answer = answer; }

            /// <summary>
            /// rawContent must be a JObject with a requests array. Each request's id is echoed back
            /// so responses can be matched to requests. Each answer body is parsed with
            /// JObject.Parse, so it must be a JSON object.
            /// </summary>
            public Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri requestUri, string token, object rawContent, List<KeyValuePair<string, string>> customRequestHeaders = null, int retryCount = 5, CancellationToken cancellationToken = default)
            {
                // The JArray constructor runs the Select at once, so an answer function that
                // throws does so synchronously inside SendAsync, before any Task is returned.
                var responses = new JArray(((JObject)rawContent)["requests"].Select(r =>
                {
                    Urls.Add((string)r["url"]);
                    var (status, body) = _answer((string)r["url"]);
                    return new JObject { ["id"] = r["id"], ["status"] = status, ["body"] = JObject.Parse(body) };
                }));
                // The batch call itself always gets 200; the status of each request lives in its
                // own response entry.
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(new JObject { ["responses"] = responses }.ToString()) });
            }

            /// <summary>
            /// The remaining overloads throw, so a loader that reached them would fail the test.
            /// </summary>
            public Task<HttpResponseMessage> SendAsync(HttpMethod method, string relativeUrl, string token, string baseAddress, HttpContent content = null, int retryCount = 5, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri requestUri, string token, HttpContent content = null, List<KeyValuePair<string, string>> customRequestHeaders = null, int retryCount = 5, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, string relativeUrl, string token, string baseAddress, HttpContent content = null) => throw new NotSupportedException();
            public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, Uri requestUri, string token, HttpContent content = null, List<KeyValuePair<string, string>> customRequestHeaders = null) => throw new NotSupportedException();
            public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, Uri requestUri, string token, object content = null, List<KeyValuePair<string, string>> customRequestHeaders = null) => throw new NotSupportedException();
            /// <summary>
            /// Retry-after values are 0.
            /// </summary>
            public int GetRetryAfterValue(HttpResponseHeaders headers) => 0;
            public int GetRetryAfterValueWithoutHeader(int timesRetried) => 0;
        }

        /// <summary>
        /// A unified group has Unified in groupTypes and securityEnabled false; any other group has
        /// empty groupTypes and securityEnabled true. Every group carries the same deletedDateTime,
        /// marked UTC. Example: Group("b", true) gives id b, displayName Gb, groupTypes
        /// ["Unified"], securityEnabled false.
        /// </summary>
        private static string Group(string id, bool unified) =>
            $"{{\"id\":\"{id}\",\"displayName\":\"G{id}\",\"groupTypes\":[{(unified ? "\"Unified\"" : "")}],\"mailEnabled\":true,\"securityEnabled\":{(!unified).ToString().ToLower()},\"proxyAddresses\":[],\"deletedDateTime\":\"2024-05-01T10:00:00Z\"}}";

        // The deleted groups are read page by page through the next link, which is sent back
        // relative to the version root; only the unified ones are kept, read into the group model.
        [Fact]
        public async Task GetDeletedUnifiedGroupsAsync_FollowsTheNextLinkAndKeepsUnifiedGroups()
        {
            // Page one holds unified group a and an absolute next link. The URL containing
            // $skiptoken=p2 gets page two, with unified b and non-unified c.
            var endpoint = new BatchEndpoint(url => url.Contains("$skiptoken=p2")
                ? (200, $"{{\"value\":[{Group("b", true)},{Group("c", false)}]}}")
                : (200, $"{{\"value\":[{Group("a", true)}],\"@odata.nextLink\":\"https://graph.microsoft.com/v1.0/directory/deletedItems/microsoft.graph.group?$skiptoken=p2\"}}"));
            var loader = new GroupGraphLoader(new Context(), endpoint, new GraphServiceClientFactory(), false);

            var groups = await loader.GetDeletedUnifiedGroupsAsync();

            // a and b are kept in page order; c is dropped because it is not unified.
            Assert.Equal(new[] { "a", "b" }, groups.Select(g => g.Id));
            Assert.Equal("Gb", groups[1].DisplayName);
            // The trailing Z makes the parsed offset UTC, so UtcDateTime equals the same clock
            // time.
            Assert.Equal(new DateTime(2024, 5, 1, 10, 0, 0), groups[1].DeletedDateTime.Value.UtcDateTime);
            // The second URL sent is the next link with the Graph host and version prefix cut off,
            // leaving a path relative to the version root.
            Assert.Equal("directory/deletedItems/microsoft.graph.group?$skiptoken=p2", endpoint.Urls[1]);
        }

        // Of the asked groups, those among the deleted items are given back, unified apart from
        // security groups; those the directory does not hold (404) are in neither list.
        [Fact]
        public async Task FilterDeletedSecurityGroups_SplitsDeletedGroupsByKind()
        {
            Guid unified = Guid.NewGuid(), security = Guid.NewGuid(), missing = Guid.NewGuid();
            // Each URL is matched by the GUID it contains. Anything else, here the missing group,
            // gets a 404 with a Graph error body.
            var endpoint = new BatchEndpoint(url =>
                url.Contains(unified.ToString()) ? (200, Group(unified.ToString(), true))
                : url.Contains(security.ToString()) ? (200, Group(security.ToString(), false))
                : (404, "{\"error\":{\"code\":\"Request_ResourceNotFound\",\"message\":\"gone\"}}"));
            var loader = new GroupGraphLoader(new Context(), endpoint, new GraphServiceClientFactory(), false);

            var (unifiedGroups, securityGroups) = await loader.FilterDeletedSecurityGroups(new List<Guid> { unified, security, missing });

            // Each list holds just its one group; missing appears in neither.
            Assert.Equal(new[] { unified }, unifiedGroups);
            Assert.Equal(new[] { security }, securityGroups);
        }

        // A batch that cannot be sent fails the load instead of giving back no groups.
        [Fact]
        public async Task GetDeletedUnifiedGroupsAsync_FailsWhenTheBatchCannotBeSent()
        {
            // The answer function throws, so the exception is raised from the batch send itself.
            var loader = new GroupGraphLoader(new Context(), new BatchEndpoint(url => throw new HttpRequestException("down")), new GraphServiceClientFactory(), false);

            await Assert.ThrowsAsync<HttpRequestException>(() => loader.GetDeletedUnifiedGroupsAsync());
        }

        // A batch call answered with an error, readable or not, fails the load instead of giving
        // back no groups.
        [Theory]
        [InlineData(HttpStatusCode.Unauthorized, "{\"error\":{\"code\":\"InvalidAuthenticationToken\",\"message\":\"expired\"}}")]
        [InlineData(HttpStatusCode.BadGateway, "<html>Bad Gateway</html>")]
        public async Task GetDeletedUnifiedGroupsAsync_FailsWhenTheBatchIsAnsweredWithAnError(HttpStatusCode status, string body)
        {
            // Here the whole batch response carries the error status, once with a Graph-style JSON
            // error and once with an HTML body that is not JSON at all.
            var http = new Mock<IHttpClientFactory>();
            http.Setup(h => h.SendAsync(It.IsAny<HttpMethod>(), It.IsAny<Uri>(), It.IsAny<string>(), It.IsAny<object>(), It.IsAny<List<KeyValuePair<string, string>>>(), It.IsAny<int>(), It.IsAny<CancellationToken>()))
                .ReturnsAsync(new HttpResponseMessage(status) { Content = new StringContent(body) });
            var loader = new GroupGraphLoader(new Context(), http.Object, new GraphServiceClientFactory(), false);

            // ThrowsAnyAsync accepts any exception type, since the readable and unreadable bodies
            // may fail differently.
            await Assert.ThrowsAnyAsync<Exception>(() => loader.GetDeletedUnifiedGroupsAsync());
        }
    }
}
