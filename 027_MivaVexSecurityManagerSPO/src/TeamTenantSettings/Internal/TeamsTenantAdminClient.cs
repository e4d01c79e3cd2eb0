/*
 * Reads Teams tenant settings from an OData V3 web service and returns them as the configuration
 * classes in this namespace. The constructor gets an access token for ResourceId from the injected
 * IAccessTokenRetriever and fixes it, with a JSON Accept header, in one ODataV3Client. Every later
 * call reuses that client, so the token stays as it was for the client's lifetime. Dispose
 * releases the client.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.Graph.Data;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Graph;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.TeamTenantSettings.Internal
{
    internal class TeamsTenantAdminClient : IDisposable
    {
        private readonly IAccessTokenRetriever _tokenRetriever;
        /// <summary>
        /// Base address for all relative requests; ResourceId is the audience the token is
        /// requested for.
        /// </summary>
        private const string STR_WebServiceUrl = "https://admin2e.online.lync.com/OcsPowershellWebservice/Service.svc/";
        public const string ResourceId = "https://admin2e.online.lync.com/OcsPowershellWebservice";
        private readonly ODataV3Client _client;


        public TeamsTenantAdminClient(IAccessTokenRetriever tokenRetriever)
        {
            this._tokenRetriever = tokenRetriever;
            _client = new ODataV3Client(new Uri(STR_WebServiceUrl), new Dictionary<string, string>
            {
                { "Authorization", "Bearer " + _tokenRetriever.GetAccessToken(ResourceId) },
                { "Accept", "application/json" }
            });
        }

        public async Task<TeamsMessagingPolicy> GeTeamsMessagingPolicyAsync(string policyName)
        {
            // Quotes policyName as an OData string key by doubling single quotes, so a'b becomes
            // TeamsMessagingPolicy('a''b'). A null name yields TeamsMessagingPolicy('').
            return await _client.GetEntityByUri<TeamsMessagingPolicy>("TeamsMessagingPolicy('" + policyName?.Replace("'", "''") + "')");
        }

        /// <summary>
        /// Each of these getters reads a collection with the same "value" argument and returns its
        /// first element. First throws InvalidOperationException when the collection is empty.
        /// </summary>
        public async Task<TeamsGuestMessagingConfiguration> GetTeamGuestMessagingConfiguration()
        {
            return (await _client.GetCollection<TeamsGuestMessagingConfiguration>("value")).First();
        }

        public async Task<TeamsGuestMeetingConfiguration> GetTeamGuestMeetingConfiguration()
        {
            return (await _client.GetCollection<TeamsGuestMeetingConfiguration>("value")).First();
        }

        public async Task<TeamsGuestCallingConfiguration> GetTeamGuestCallingConfiguration()
        {
            return (await _client.GetCollection<TeamsGuestCallingConfiguration>("value")).First();
        }

        public async Task<PublicIMProvider> GetPublicImProvider()
        {
            return (await _client.GetCollection<PublicIMProvider>("value")).First();
        }

        public async Task<TeamsClientConfiguration> GetTeamsClientConfiguration()
        {
            return (await _client.GetCollection<TeamsClientConfiguration>("value")).First();
        }

        public void Dispose()
        {
            _client?.Dispose();
        }
    }
}
