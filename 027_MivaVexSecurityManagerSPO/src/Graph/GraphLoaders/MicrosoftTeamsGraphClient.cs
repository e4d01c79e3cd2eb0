/*
 * Publishes a Teams app package to the tenant app catalog through Microsoft Graph and reads back
 * details of the published app. Both public methods first look up the catalog entry through
 * getTeamsAppEntry. The upload then sends a PUT to that entry's Graph id when one is found, or a
 * POST to the catalog when none is. Every request gets a fresh Graph access token from the
 * authentication context and builds its URL on the Graph endpoint for the context's Azure
 * environment. The private classes mirror the JSON returned by the catalog query.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    public class MicrosoftTeamsGraphClient : GraphLoaderBase, IMicrosoftTeamsGraphClient
    {
        public MicrosoftTeamsGraphClient(IPointAuthenticationContext pointAuthenticationContext) : base(pointAuthenticationContext) { }
        public MicrosoftTeamsGraphClient(IPointAuthenticationContext pointAuthenticationContext, IHttpClientFactory httpClientFactory, IGraphServiceClientFactory graphServiceClientFactory, bool useBetaEndpoint = false) : base(pointAuthenticationContext, httpClientFactory, graphServiceClientFactory, useBetaEndpoint) { }

        /// <summary>
        /// The lookup result alone chooses between update and create. The stream must allow setting
        /// Position and reading Length, because both send paths rewind it and size a buffer from
        /// it.
        /// </summary>
        public async Task UploadTeamsApp(Stream zipStream, string teamsApplicationIdentifier)
        {
            var existingTeamsAppEntry = await getTeamsAppEntry(teamsApplicationIdentifier);

            if (existingTeamsAppEntry != null)
            {
                await updateTeamsApp(zipStream, existingTeamsAppEntry.Id);
            }
            else
            {
                await createTeamsApp(zipStream);
            }
        }

        /// <summary>
        /// Returns null when the lookup finds no entry. Otherwise the description and version come
        /// from the first definition in the expanded appDefinitions list, and the display name
        /// comes from the catalog entry itself.
        /// </summary>
        public async Task<TeamsAppDetails> GetTeamsAppDetails(string teamsApplicationIdentifier)
        {
            var existingTeamsAppEntry = await getTeamsAppEntry(teamsApplicationIdentifier);

            if (existingTeamsAppEntry == null)
            {
                return null;
            }

            var teamsAppDefinition = existingTeamsAppEntry.AppDefinitions[0];

            var teamsAppDetails = new TeamsAppDetails(existingTeamsAppEntry.DisplayName, teamsAppDefinition.Description, teamsAppDefinition.Version);
            return teamsAppDetails;
        }

        /// <summary>
        /// Treats only 204 NoContent as success. Any other status has its body parsed as JSON and
        /// thrown as a GraphException carrying that JSON text.
        /// </summary>
        private async Task updateTeamsApp(Stream zipStream, string teamsAppGraphId)
        {
            var accessToken = PointAuthenticationContext.GetGraphApiAccessToken();

            var httpM = HttpMethod.Put;
            var endpoint = $"/v1.0/appCatalogs/teamsApps/{teamsAppGraphId}";
            var graphApi = new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment));
            var url = new Uri(graphApi, endpoint);

            // The whole package is buffered in memory. Rewinding to position 0 first means a
            // stream the caller has already read is still sent from its start.
            byte[] byteDataArray = new byte[zipStream.Length];
            zipStream.Position = 0;
            await zipStream.ReadAsync(byteDataArray, 0, (int)zipStream.Length);
            var content = new ByteArrayContent(byteDataArray);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");

            using (var response = await _httpClientFactory.SendAsync(httpM, url, accessToken.AccessToken, content))
            {
                if (response.StatusCode == HttpStatusCode.NoContent)
                {
                    return;
                }

                // A body that is not valid JSON makes JObject.Parse throw its own parse exception
                // before any GraphException is created.
                var jsonData = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                throw new GraphException(jsonData.ToString());
            };
        }

        /// <summary>
        /// Mirrors updateTeamsApp but POSTs to the collection, and only 201 Created counts as
        /// success.
        /// </summary>
        private async Task createTeamsApp(Stream zipStream)
        {
            var accessToken = PointAuthenticationContext.GetGraphApiAccessToken();

            var httpM = HttpMethod.Post;
            var endpoint = $"/v1.0/appCatalogs/teamsApps";
            var graphApi = new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment));
            var url = new Uri(graphApi, endpoint);

            byte[] byteDataArray = new byte[zipStream.Length];
            zipStream.Position = 0;
            await zipStream.ReadAsync(byteDataArray, 0, (int)zipStream.Length);
            var content = new ByteArrayContent(byteDataArray);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");

            using (var response = await _httpClientFactory.SendAsync(httpM, url, accessToken.AccessToken, content))
            {
                if (response.StatusCode == HttpStatusCode.Created)
                {
                    return;
                }

                var jsonData = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                throw new GraphException(jsonData.ToString());
            };
        }

        /// <summary>
        /// Queries the catalog by externalId and expands appDefinitions in the same request, so
        /// GetTeamsAppDetails can read the description and version without a second call.
        /// </summary>
        private async Task<TeamsAppGraphEntry> getTeamsAppEntry(string teamsAppId)
        {
            var accessToken = PointAuthenticationContext.GetGraphApiAccessToken();

            var httpM = HttpMethod.Get;
            // A null id becomes an empty filter value. Single quotes are doubled to keep the OData
            // string literal closed, and the result is then percent-encoded; for example a'b
            // becomes a''b, then a%27%27b.
            var escapedTeamsAppId = Uri.EscapeDataString((teamsAppId ?? string.Empty).Replace("'", "''"));
            var endpoint = $"/v1.0/appCatalogs/teamsApps?$filter=externalId eq '{escapedTeamsAppId}'&$expand=appDefinitions";
            var graphApi = new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment));
            var url = new Uri(graphApi, endpoint);

            using (var response = await _httpClientFactory.SendAsync(httpM, url, accessToken.AccessToken))
            {
                var responseString = await response.Content.ReadAsStringAsync();
                // The response status is not checked here. Among the entries returned, only one
                // whose DisplayName equals the fixed name is taken, and FirstOrDefault yields null
                // when none matches.
                var result = JsonConvert.DeserializeObject<TeamsAppGraphQueryResponse>(responseString).Value
                    .FirstOrDefault(x => x.DisplayName == "MivaVex Point");

                return result;
            };
        }

        /// <summary>
        /// Value receives Graph's "value" array, since Json.NET matches property names without
        /// regard to case by default.
        /// </summary>
        private class TeamsAppGraphQueryResponse
        {
            public List<TeamsAppGraphEntry> Value { get; set; }
        }

        private class TeamsAppGraphEntry
        {
            public string Id { get; set; }
            public string ExternalId { get; set; }
            public string DisplayName { get; set; }
            public string DistributionMethod { get; set; }
            public List<TeamsAppDefinition> AppDefinitions { get; set; }
        }

        private class TeamsAppDefinition
        {
            public string Id { get; set; }
            public string DisplayName { get; set; }
            public string Description { get; set; }
            public string ShortDescription { get; set; }
            public DateTime? LastModifiedDateTime { get; set; }
            public string Version { get; set; }
        }
    }

    /// <summary>
    /// Immutable carrier for the three values GetTeamsAppDetails returns to callers outside the
    /// client.
    /// </summary>
    public class TeamsAppDetails
    {
        public string DisplayName { get; }
        public string Description { get; }
        public string Version { get; }
        public TeamsAppDetails(string displayName, string description, string version)
        {
            DisplayName = displayName;
            Description = description;
            Version = version;
        }
    }
}
