/*
 * Tests how VoyagerServiceClient fetches a single-object activity report, using fakes for
 * authentication and HTTP. The client asks the context for a bearer token for its resource. It
 * then sends the report parameters, together with the user context, as JSON to a relative URL on
 * its base address and reads the result from the response. The remaining tests drive the fake
 * endpoint into failure states and check which exception type and status code the client raises
 * for each one.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.SharePoint.Client;
using MivaVex.Point.Voyager;
using MivaVex.Point.Voyager.Enums;
using MivaVex.Point.Voyager.Exceptions;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using Newtonsoft.Json.Linq;
using Xunit;
using IHttpClientFactory = MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils.IHttpClientFactory;

namespace Security.Tests.Voyager
{
    public class VoyagerServiceClientTests
    {
        /// <summary>
        /// The token text embeds the requested resource, so a test can check which resource the
        /// client asked a token for. It never expires.
        /// </summary>
        private class Token : IPointAccessToken
        {
            public string AccessTokenType => "Bearer";
            public string AccessToken => "token-for-" + Resource;
            public DateTimeOffset ExpiresOn => DateTimeOffset.MaxValue;
            public string Resource;
        }

        /// <summary>
        /// Only GetBearerAccessToken works; every other token or client getter throws, so any use
        /// of them fails the test.
        /// </summary>
        private class Context : IPointAuthenticationContext
        {
            public Guid TenantGuid => Guid.Empty;
            public CancellationTokenSource CancellationTokenSource { get; set; }
            public AzureCloudEnvironment AzureEnvironment => AzureCloudEnvironment.Production;
            public IPointAccessToken GetGraphApiAccessToken() => throw new NotSupportedException();
            public IPointAccessToken GetManagementActivityApiAccessToken() => throw new NotSupportedException();
            public IPointAccessToken GetOutlookApiAccessToken() => throw new NotSupportedException();
            public TokenCache TokenCache => null;
            public ClientContext GetClientContext(string url) => throw new NotSupportedException();
            public IPointAccessToken GetBearerAccessToken(string resource) => new Token { Resource = resource };
        }

        /// <summary>Plays the analytics service: records the request and answers with the given
        /// status and body, or throws the given exception.</summary>
        private class ReportEndpoint : IHttpClientFactory
        {
            public HttpStatusCode Status = HttpStatusCode.OK;
            public string Body = "{}";
            public Exception Failure;
            public string RelativeUrl, Token, BaseAddress;
            public JObject Request;

            public async Task<HttpResponseMessage> SendAsync(HttpMethod method, string relativeUrl, string token, string baseAddress, HttpContent content = null, int retryCount = 5, CancellationToken cancellationToken = default)
            {
                // A set failure is thrown before anything is recorded, imitating a transport error
                // that sends nothing.
                if (Failure != null)
                    throw Failure;
                RelativeUrl = relativeUrl;
                Token = token;
                BaseAddress = baseAddress;
                // The sent body is parsed so tests can read its fields by their JSON names.
                Request = JObject.Parse(await content.ReadAsStringAsync());
                return new HttpResponseMessage(Status) { Content = new StringContent(Body) };
            }

            /// <summary>
            /// These overloads throw, so the test fails if the client sends the request any other
            /// way than by relative URL and base address.
            /// </summary>
            public Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri requestUri, string token, HttpContent content = null, List<KeyValuePair<string, string>> customRequestHeaders = null, int retryCount = 5, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri requestUri, string token, object rawContent, List<KeyValuePair<string, string>> customRequestHeaders = null, int retryCount = 5, CancellationToken cancellationToken = default) => throw new NotSupportedException();
            public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, string relativeUrl, string token, string baseAddress, HttpContent content = null) => throw new NotSupportedException();
            public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, Uri requestUri, string token, HttpContent content = null, List<KeyValuePair<string, string>> customRequestHeaders = null) => throw new NotSupportedException();
            public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, Uri requestUri, string token, object content = null, List<KeyValuePair<string, string>> customRequestHeaders = null) => throw new NotSupportedException();
            /// <summary>
            /// Both retry-after lookups return zero, so nothing in a test waits between retries.
            /// </summary>
            public int GetRetryAfterValue(System.Net.Http.Headers.HttpResponseHeaders headers) => 0;
            public int GetRetryAfterValueWithoutHeader(int timesRetried) => 0;
        }

        private static VoyagerServiceClient client(ReportEndpoint endpoint) =>
            new VoyagerServiceClient("voyager-resource", "https://voyager.invalid/", endpoint, new Context(),
                new UserContext { TenantId = 3, UserId = 7, Username = "ann@contoso.com" });

        private static SingleObjectActivityReportParams reportParams() => new SingleObjectActivityReportParams
        {
            SiteId = "site-1",
            ObjectId = "object-1",
            ObjectType = ObjectTypeEnum.Page,
            StartDate = new DateTime(2024, 1, 1),
            EndDate = new DateTime(2024, 1, 31)
        };

        [Fact]
        public async Task ReportIsPostedWithItsParametersAndTheUserContextAndItsResultRead()
        {
            // The fake body uses camelCase names, which the client must map to HitsTotal and
            // UniqueVisitorsCount.
            var endpoint = new ReportEndpoint { Body = "{\"result\":{\"hitsTotal\":42,\"uniqueVisitorsCount\":5}}" };

            var report = await client(endpoint).GetSingleObjectActivityReport(reportParams());

            Assert.Equal(42, report.Result.HitsTotal);
            Assert.Equal(5, report.Result.UniqueVisitorsCount);
            Assert.Equal("api/reports/SingleObjectActivityReport", endpoint.RelativeUrl);
            Assert.Equal("https://voyager.invalid/", endpoint.BaseAddress);
            Assert.Equal("token-for-voyager-resource", endpoint.Token);
            // The sent JSON uses camelCase property names and nests the user context under
            // "userContext".
            Assert.Equal("object-1", (string)endpoint.Request["objectId"]);
            Assert.Equal("site-1", (string)endpoint.Request["siteId"]);
            Assert.Equal("ann@contoso.com", (string)endpoint.Request["userContext"]["username"]);
            Assert.Equal(3, (int)endpoint.Request["userContext"]["tenantId"]);
        }

        /// <summary>
        /// Both 401 and 403 must raise the unauthorized exception, and its StatusCode is
        /// Unauthorized in both cases.
        /// </summary>
        [Theory]
        [InlineData(HttpStatusCode.Unauthorized)]
        [InlineData(HttpStatusCode.Forbidden)]
        public async Task RefusedAccessIsReportedAsUnauthorized(HttpStatusCode status)
        {
            var endpoint = new ReportEndpoint { Status = status };

            var error = await Assert.ThrowsAsync<VoyagerConnectionUnauthorizedException>(() => client(endpoint).GetSingleObjectActivityReport(reportParams()));

            Assert.Equal(HttpStatusCode.Unauthorized, error.StatusCode);
        }

        [Fact]
        public async Task OtherFailuresCarryTheProblemTitleAndStatus()
        {
            // A problem-style error body supplies the exception message from its "title" field,
            // and the status code comes from the response.
            var endpoint = new ReportEndpoint { Status = HttpStatusCode.BadRequest, Body = "{\"title\":\"The range is too long\",\"status\":400}" };

            var error = await Assert.ThrowsAsync<VoyagerServiceException>(() => client(endpoint).GetSingleObjectActivityReport(reportParams()));

            Assert.Equal("The range is too long", error.Message);
            Assert.Equal(HttpStatusCode.BadRequest, error.StatusCode);
        }

        [Fact]
        public async Task AServerErrorWithAnEmptyBodyCarriesItsStatus()
        {
            // An empty body must not stop the client from raising a service exception that carries
            // the 500 status.
            var endpoint = new ReportEndpoint { Status = HttpStatusCode.InternalServerError, Body = "" };

            var error = await Assert.ThrowsAsync<VoyagerServiceException>(() => client(endpoint).GetSingleObjectActivityReport(reportParams()));

            Assert.Equal(HttpStatusCode.InternalServerError, error.StatusCode);
        }

        [Fact]
        public async Task TransportFailureIsReportedAsServiceUnavailable()
        {
            // An HttpRequestException from the send is wrapped in a connection-failure exception
            // with status 503 and kept as its inner exception.
            var endpoint = new ReportEndpoint { Failure = new HttpRequestException("no route") };

            var error = await Assert.ThrowsAsync<VoyagerConnectionFailureException>(() => client(endpoint).GetSingleObjectActivityReport(reportParams()));

            Assert.Equal(HttpStatusCode.ServiceUnavailable, error.StatusCode);
            Assert.IsType<HttpRequestException>(error.InnerException);
        }
    }
}
