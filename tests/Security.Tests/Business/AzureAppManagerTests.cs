/*
 * Checks how AzureAppManager grants admin consent against an in-memory Graph tenant. Tenant
 * answers each request from a fixed table and records every non-GET request as method, path and
 * compact JSON body. The test compares those writes with the exact sequence expected: a patch of
 * the existing Graph grant, creation of the missing SharePoint principal, a new grant for it, and
 * only the one role not already held.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Business.Audit.Helpers;
using MivaVex.SecurityManager.Business.AzureApplication;
using Newtonsoft.Json.Linq;
using Xunit;
using IHttpClientFactory = MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils.IHttpClientFactory;

namespace Security.Tests.Business
{
    public class AzureAppManagerTests
    {
        private const string Graph = "00000003-0000-0000-c000-000000000000";
        private const string SharePoint = "00000003-0000-0ff1-ce00-000000000000";
        private const string GroupReadWriteAllApp = "62a82d76-70ea-41e2-9197-370581804d09";
        private const string ReportsReadAllApp = "230c1aed-a721-4c5d-9cb4-a90514e508ef";

        /// <summary>
        /// A Graph tenant where the application and Graph have service principals, SharePoint has
        /// none, Graph already holds a grant for all principals and one of the two roles is assigned.
        /// </summary>
        private class Tenant : IHttpClientFactory
        {
            /// <summary>
            /// Each entry is the method, the unescaped path without the version prefix, and the
            /// body re-serialized without indentation, so the assert can match exact strings.
            /// </summary>
            public readonly List<string> Writes = new List<string>();

            public async Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri requestUri, string token, HttpContent content = null,
                List<KeyValuePair<string, string>> customRequestHeaders = null, int retryCount = 5, CancellationToken cancellationToken = default(CancellationToken))
            {
                // Unescaping and dropping the version prefix lets the table below compare against
                // plain filters such as appId eq 'app'.
                string url = Uri.UnescapeDataString(requestUri.PathAndQuery).Replace("/v1.0/", "");
                // Only writes are recorded, so GET lookups leave no trace and the assert covers
                // just the changes made to the tenant.
                if (method != HttpMethod.Get)
                {
                    // Re-serializing the parsed body removes whatever whitespace the manager emits
                    // while keeping property order; a body that is not a JSON object would throw
                    // here.
                    Writes.Add($"{method} {url} {(content == null ? "" : JObject.Parse(await content.ReadAsStringAsync()).ToString(Newtonsoft.Json.Formatting.None))}");
                }

                // The table says the app and Graph have principals, Graph already has an
                // all-principals grant, and a GET of the app's role assignments returns one Graph
                // role. Everything else gets an empty value list or an empty object.
                string answer;
                // Order matters. The exact filters for the app and Graph must come before the
                // catch-all servicePrincipals? branch, which reports no principal for SharePoint.
                // The bare servicePrincipals path answers the POST that creates one, with id
                // sp-spo.
                if (url == "servicePrincipals?$filter=appId eq 'app'") answer = "{\"value\":[{\"id\":\"sp-app\"}]}";
                else if (url == $"servicePrincipals?$filter=appId eq '{Graph}'") answer = "{\"value\":[{\"id\":\"sp-graph\"}]}";
                else if (url.StartsWith("servicePrincipals?")) answer = "{\"value\":[]}";
                else if (url == "servicePrincipals") answer = "{\"id\":\"sp-spo\"}";
                else if (url == "oauth2PermissionGrants?$filter=clientId eq 'sp-app' and resourceId eq 'sp-graph'")
                    answer = "{\"value\":[{\"id\":\"grant-graph\",\"consentType\":\"AllPrincipals\"}]}";
                else if (url.StartsWith("oauth2PermissionGrants?")) answer = "{\"value\":[]}";
                else if (url == "servicePrincipals/sp-app/appRoleAssignments" && method == HttpMethod.Get)
                    answer = "{\"value\":[{\"resourceId\":\"sp-graph\",\"appRoleId\":\"" + GroupReadWriteAllApp + "\"}]}";
                else answer = "{}";

                // Every request succeeds with status OK, so no retry or error path is reached.
                return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(answer) };
            }

            /// <summary>
            /// The other overloads throw, so the test fails if the manager sends anything except
            /// through SendAsync with a Uri and HttpContent.
            /// </summary>
            public Task<HttpResponseMessage> SendAsync(HttpMethod method, string relativeUrl, string token, string baseAddress, HttpContent content = null, int retryCount = 5, CancellationToken cancellationToken = default(CancellationToken)) => throw new NotSupportedException();
            public Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri requestUri, string token, object rawContent, List<KeyValuePair<string, string>> customRequestHeaders = null, int retryCount = 5, CancellationToken cancellationToken = default(CancellationToken)) => throw new NotSupportedException();
            public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, string relativeUrl, string token, string baseAddress, HttpContent content = null) => throw new NotSupportedException();
            public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, Uri requestUri, string token, HttpContent content = null, List<KeyValuePair<string, string>> customRequestHeaders = null) => throw new NotSupportedException();
            public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, Uri requestUri, string token, object content = null, List<KeyValuePair<string, string>> customRequestHeaders = null) => throw new NotSupportedException();
            /// <summary>
            /// Zero retry delays, unused while every answer is OK.
            /// </summary>
            public int GetRetryAfterValue(HttpResponseHeaders headers) => 0;
            public int GetRetryAfterValueWithoutHeader(int timesRetried) => 0;
        }

        /// <summary>
        /// Builds one resource's request entry, giving every id the same type.
        /// </summary>
        private static RequiredResourceAccess access(string resourceAppId, TypeEnum type, params string[] ids) =>
            new RequiredResourceAccess { ResourceAppId = resourceAppId, ResourceAccess = ids.Select(id => new ResourceAccess { Id = id, Type = type }).ToArray() };

        [Fact]
        public async Task AdminConsentGrantsTheScopesByNameAndAssignsOnlyTheMissingRoles()
        {
            var tenant = new Tenant();

            await new AzureAppManager("token").GrantAdminConsentAsync(tenant, "app",
                new List<RequiredResourceAccess>
                {
                    access(Graph, TypeEnum.Scope, "7427e0e9-2fba-42fe-b0c0-848c9e6a8182", "37f7f235-527c-4136-accd-4a02d197296e"),
                    access(SharePoint, TypeEnum.Scope, "56680e0d-d2a3-4ae1-80d8-3c4f2100e3d0")
                },
                new List<RequiredResourceAccess> { access(Graph, TypeEnum.Role, GroupReadWriteAllApp, ReportsReadAllApp) });

            // The two Graph scopes are joined by a space into a patch of the existing grant,
            // because a grant already exists. SharePoint's principal is created first, then
            // granted its scope for all principals. The role the app already holds is skipped,
            // leaving one assignment.
            Assert.Equal(new[]
            {
                "PATCH oauth2PermissionGrants/grant-graph {\"scope\":\"offline_access openid\"}",
                $"POST servicePrincipals {{\"appId\":\"{SharePoint}\"}}",
                "POST oauth2PermissionGrants {\"clientId\":\"sp-app\",\"consentType\":\"AllPrincipals\",\"resourceId\":\"sp-spo\",\"scope\":\"AllSites.FullControl\"}",
                $"POST servicePrincipals/sp-app/appRoleAssignments {{\"principalId\":\"sp-app\",\"resourceId\":\"sp-graph\",\"appRoleId\":\"{ReportsReadAllApp}\"}}"
            }, tenant.Writes);
        }
    }
}
