/*
 * Reads groups, their members and owners, teams, channel counts and channel messages from
 * Microsoft Graph, and finds groups deleted from the directory. Most reads are batches of
 * GraphBatchRequest whose ids encode where each response belongs: a group id, "members_"/"owners_"
 * plus a group id, or a channel's list index. Handlers use these ids to route each response back
 * through a dictionary keyed by group id. Groups are turned into MsGraphGroup by toMsGraphGroup
 * and then filled in place by loadMembersAsync, loadTeamsAsync and loadChannelCountsAsync. Each of
 * these resets or creates its target fields before its batch runs, because the handlers only
 * append or add.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Graph;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    /// <summary>
    /// Reads groups, their members, owners, teams and channels from the directory, mostly through
    /// paged batch requests.
    /// </summary>
    internal class GroupGraphLoader : GraphLoaderBase, IGroupGraphLoader
    {
        /// <summary>
        /// The same field list is used for live groups, deleted groups and the reads by id, so
        /// every group model carries the same properties. deletedDateTime is what GetGroupsAsync
        /// uses to tell live groups from deleted ones.
        /// </summary>
        private const string GroupAttributes = "id,displayName,description,groupTypes,creationOptions,mail,mailEnabled,mailNickname,securityEnabled,visibility,proxyAddresses,createdDateTime,deletedDateTime,resourceProvisioningOptions";
        private const string MemberAttributes = "id,displayName,userType,userPrincipalName,mail";
        /// <summary>
        /// The OData cast narrows the directory's deleted items to groups.
        /// </summary>
        private const string DeletedGroupsUrl = "directory/deletedItems/microsoft.graph.group";

        public GroupGraphLoader(IPointAuthenticationContext pointAuthenticationContext, IHttpClientFactory httpClientFactory, IGraphServiceClientFactory graphServiceClientFactory, bool useBetaEndpoint) : base(pointAuthenticationContext, httpClientFactory, graphServiceClientFactory, useBetaEndpoint)
        {
        }

        /// <summary>
        /// Group id to site id, from the tenant admin site list; sites of no group are left out.
        /// </summary>
        public async Task<Dictionary<Guid, Guid>> GetGroupSharePointSiteUrlsAsync(string sharePointRootUrl = null)
        {
            // Sites with an empty GroupId belong to no group. GroupBy keeps the first site of a
            // group listed more than once, so ToDictionary never sees a duplicate key.
            var entries = await getSiteDetailsAsync<GroupSiteCollectionUrlEntry>("$select=GroupId,SiteId,SiteUrl", sharePointRootUrl);
            return entries.Where(e => e.GroupId != Guid.Empty)
                .GroupBy(e => e.GroupId)
                .ToDictionary(g => g.Key, g => g.First().SiteId);
        }

        public async Task<IEnumerable<IMsGraphGroup>> GetGroupsAsync(bool unifiedOnly = false, bool checkTeams = false, bool loadFullTeamsData = false, bool countMembers = false, bool deletedGroups = false, string sharePointRootUrl = null)
        {
            // The filter starts with "&" because it is appended to a URL that already has its "?".
            var filter = unifiedOnly ? "&$filter=groupTypes/any(c:c eq 'Unified')" : "";
            var groups = await getGroupsAsync($"groups?$select={GroupAttributes}&$top=999{filter}");
            if (deletedGroups)
            {
                // Deleted groups go into the same list, so they are returned too. They are left
                // out of the enrichment below.
                groups.AddRange(await getDeletedGroupsAsync(unifiedOnly));
            }

            // Only groups without a DeletedDateTime get team, channel and member data.
            var liveGroups = groups.Where(g => g.DeletedDateTime == null).ToList();
            if (checkTeams || loadFullTeamsData)
            {
                // Loading full team data also reads the teams when checkTeams is false.
                await loadTeamsAsync(liveGroups.Where(g => g.IsTeamsGroup), loadFullTeamsData);
            }
            if (loadFullTeamsData)
            {
                await loadChannelCountsAsync(liveGroups.Where(g => g.IsTeamsGroup));
            }
            if (countMembers)
            {
                await loadMembersAsync(liveGroups);
            }

            // Each group's site is found in the admin site list by the group id.
            var siteIds = await GetGroupSharePointSiteUrlsAsync(sharePointRootUrl);
            // This loop covers deleted groups as well. A group whose Id does not parse as a Guid,
            // or that has no site in the list, keeps its SiteId unchanged.
            foreach (var group in groups)
            {
                if (Guid.TryParse(group.Id, out var groupId) && siteIds.TryGetValue(groupId, out var siteId))
                    group.SiteId = siteId;
            }

            return groups;
        }

        public Task<List<IMsGraphGroup>> GetDeletedUnifiedGroupsAsync()
        {
            return getDeletedGroupsAsync(true);
        }

        /// <summary>
        /// Loads the groups by id with their members, owners, team settings and channel counts;
        /// ids the directory answers 404 for go to NotFoundGroupIDs. Durations are in seconds.
        /// </summary>
        public async Task<IGraphGroupLoadResult> GetOffice365WorkerGroupData(List<Guid> groupGuids)
        {
            var stats = new GraphGroupLoadStats();
            var result = new GraphGroupLoadResult { GroupLoadStats = stats, Groups = new List<IMsGraphGroup>(), NotFoundGroupIDs = new HashSet<string>() };

            var sw = Stopwatch.StartNew();
            // Each request id is the group Guid as a string, so the id of a 404 response can be
            // stored directly as a not-found group id.
            var requests = groupGuids.Select(id => new GraphBatchRequest { Id = id.ToString(), Method = "GET", Url = $"groups/{id}?$select={GroupAttributes}" });
            // The handler tells missing groups apart by status 404, and propagate404Status is set
            // so that those responses are handled here.
            await executePagedBatchRequest(requests, responses =>
            {
                foreach (var response in responses)
                {
                    if (response.Status == 404)
                        result.NotFoundGroupIDs.Add(response.Id);
                    else if (response.Body != null)
                        result.Groups.Add(toMsGraphGroup(response.Body));
                }
            }, propagate404Status: true);
            // The stopwatch is restarted before each phase, so each stat holds the seconds of its
            // own phase only.
            stats.GroupFetchDuration = sw.Elapsed.TotalSeconds;

            sw.Restart();
            await loadMembersAsync(result.Groups);
            stats.GroupMembersFetchDuration = sw.Elapsed.TotalSeconds;

            // The list is built once, so the team settings and the channel counts are read for the
            // same groups.
            var teams = result.Groups.Where(g => g.IsTeamsGroup).ToList();
            sw.Restart();
            await loadTeamsAsync(teams, true);
            stats.TeamsSettingsFetchDuration = sw.Elapsed.TotalSeconds;

            sw.Restart();
            await loadChannelCountsAsync(teams);
            stats.TeamsChannelFetchDuration = sw.Elapsed.TotalSeconds;

            return result;
        }

        /// <summary>
        /// The SharePoint unique id of the folder that holds the channel's files.
        /// </summary>
        public async Task<string> GetChannelFilesFolder(string channelId, Guid teamGuid)
        {
            var folder = await executeRequestAsync(() => _graphServiceClient.Teams[teamGuid.ToString()].Channels[channelId].FilesFolder.Request().GetAsync());
            // This is null when the folder or its SharepointIds is missing.
            return folder?.SharepointIds?.ListItemUniqueId;
        }

        /// <summary>
        /// The newest message time (created or last modified, UTC) of each channel whose messages
        /// could be read, keyed by the channel id.
        /// </summary>
        public async Task<Dictionary<string, DateTime>> GetChannelsWithLastActivity(List<ChannelLastActivityData> channels)
        {
            var result = new Dictionary<string, DateTime>();
            foreach (var response in await getChannelMessagesAsync(channels))
            {
                // For each message, both timestamps count. A message created at 10:00Z and
                // modified at 10:05Z contributes 10:05. Null or missing values are skipped.
                var times = (GetValueFromResponse(response) ?? new JArray())
                    .SelectMany(m => new[] { m["createdDateTime"], m["lastModifiedDateTime"] })
                    .Where(t => t != null && t.Type != JTokenType.Null)
                    .Select(t => t.ToObject<DateTimeOffset>().UtcDateTime)
                    .ToList();
                // response.Id is the channel's index in the list, so int.Parse maps it back to its
                // entry. Channels with a status other than 200, or with no timestamps, are left
                // out. When two entries share a ChannelSpId, the later response overwrites the
                // earlier.
                if (response.Status == 200 && times.Any())
                    result[channels[int.Parse(response.Id)].ChannelSpId] = times.Max();
            }
            return result;
        }

        /// <summary>
        /// Reads the messages of at most 10 of the channels; the protected API is enabled when any
        /// of them answers 200.
        /// </summary>
        public async Task<bool> IsTeamsProtectedApiEnabled(List<ChannelLastActivityData> channels)
        {
            // Only a sample is read. One 200 answer is enough to return true.
            var responses = await getChannelMessagesAsync(channels.Take(10).ToList());
            return responses.Any(r => r.Status == 200);
        }

        /// <summary>
        /// Runs the groups delta from the given token (in "$deltatoken=..." form or bare; none
        /// starts from the beginning) and gives the groups removed for reason "deleted", unified
        /// ones apart, with the new token.
        /// </summary>
        public async Task<(string deltaToken, List<Guid> unifiedGroupGuids, List<Guid> securityGroupGuids)> GetAllHardDeletedSecurityGroups(string deltaToken)
        {
            var unified = new List<Guid>();
            var security = new List<Guid>();

            var request = _graphServiceClient.Groups.Delta().Request().Select("id,groupTypes");
            if (!string.IsNullOrEmpty(deltaToken))
            {
                // A full link or "$deltatoken=abc" gives "abc". A bare token gives null from the
                // extractor, because no part starts with "$deltatoken=", so the token is used as
                // given.
                request.QueryOptions.Add(new QueryOption("$deltatoken", ExtractDeltaTokenFromString(deltaToken) ?? deltaToken));
            }

            IGroupDeltaCollectionPage page;
            while (true)
            {
                // The request is copied into a local so the lambda captures this page's request
                // rather than the variable reassigned further down.
                var pageRequest = request;
                page = await executeRequestAsync(() => pageRequest.GetAsync());
                foreach (var group in page.CurrentPage)
                {
                    // Delta marks removed groups with "@removed". Only a reason containing
                    // "deleted" counts, so a "changed" removal is skipped.
                    if (group.AdditionalData != null && group.AdditionalData.TryGetValue("@removed", out var removed)
                        && JToken.FromObject(removed)["reason"]?.ToString().Contains("deleted") == true)
                    {
                        // A removed entry with no groupTypes is counted as a security group.
                        var isUnified = group.GroupTypes?.Contains("Unified") == true;
                        (isUnified ? unified : security).Add(new Guid(group.Id));
                    }
                }
                // The loop stops at the last page. Only that page is read for the delta link
                // below.
                if (page.NextPageRequest == null)
                    break;
                request = page.NextPageRequest;
            }

            string newDeltaToken = null;
            if (page.AdditionalData != null && page.AdditionalData.TryGetValue("@odata.deltaLink", out var deltaLink))
            {
                // The new token is returned bare, a form this method accepts as input.
                newDeltaToken = ExtractDeltaTokenFromString(deltaLink.ToString());
            }
            return (newDeltaToken, unified, security);
        }

        /// <summary>
        /// The given groups that stand among the directory's deleted items, unified ones apart.
        /// </summary>
        public async Task<(List<Guid> unifiedGroupGuids, List<Guid> securityGroupGuids)> FilterDeletedSecurityGroups(List<Guid> groupObjectIds)
        {
            var unified = new List<Guid>();
            var security = new List<Guid>();
            // Each request id is the group Guid, which becomes the result entry. Groups not among
            // the deleted items fail the status filter and are dropped.
            var requests = groupObjectIds.Select(id => new GraphBatchRequest { Id = id.ToString(), Method = "GET", Url = $"directory/deletedItems/{id}?$select=id,groupTypes" });
            await executePagedBatchRequest(requests, responses =>
            {
                foreach (var response in responses.Where(r => r.Status == 200))
                {
                    // A missing groupTypes also counts as security.
                    var isUnified = response.Body["groupTypes"]?.Values<string>().Contains("Unified") == true;
                    (isUnified ? unified : security).Add(new Guid(response.Id));
                }
            });
            return (unified, security);
        }

        private async Task<List<IMsGraphGroup>> getGroupsAsync(string url)
        {
            var groups = new List<IMsGraphGroup>();
            // The handler only adds to the list, so every response it is handed accumulates into
            // the result.
            await executePagedBatchRequest(new[] { new GraphBatchRequest { Id = "groups", Method = "GET", Url = url } },
                responses => groups.AddRange(responses.SelectMany(r => GetValueFromResponse(r) ?? new JArray())
                    .Select(toMsGraphGroup)));
            return groups;
        }

        private async Task<List<IMsGraphGroup>> getDeletedGroupsAsync(bool unifiedOnly)
        {
            var groups = await getGroupsAsync($"{DeletedGroupsUrl}?$select={GroupAttributes}&$top=999");
            // unifiedOnly is applied here, after all deleted groups are fetched, not through a
            // server filter as with live groups.
            return groups.Where(g => !unifiedOnly || g.IsUnifiedGroup()).ToList();
        }

        /// <summary>
        /// Fills Users and Owners of each group from its members and owners.
        /// </summary>
        private async Task loadMembersAsync(IEnumerable<IMsGraphGroup> groups)
        {
            // Duplicate group ids would make ToDictionary throw. The keys are also the ids that
            // the handler resolves.
            var byId = groups.ToDictionary(g => g.Id);
            foreach (var group in byId.Values)
            {
                // The lists are replaced before the batch, because the handler only appends to
                // them; this also stops a second load from doubling the members.
                group.Users = new List<GroupSimpleMember>();
                group.Owners = new List<GroupSimpleMember>();
            }

            // Each group gets two requests, with ids "members_<id>" and "owners_<id>".
            var requests = byId.Keys.SelectMany(id => new[]
            {
                new GraphBatchRequest { Id = "members_" + id, Method = "GET", Url = $"groups/{id}/members?$select={MemberAttributes}&$top=999" },
                new GraphBatchRequest { Id = "owners_" + id, Method = "GET", Url = $"groups/{id}/owners?$select={MemberAttributes}&$top=999" }
            });
            await executePagedBatchRequest(requests, responses =>
            {
                foreach (var response in responses)
                {
                    // This split relies on the group id containing no underscore, as a GUID string
                    // does. parts[1] is then the whole group id.
                    var parts = response.Id.Split('_');
                    var group = byId[parts[1]];
                    // Any prefix other than "owners" is treated as members.
                    var list = parts[0] == "owners" ? group.Owners : group.Users;
                    foreach (var value in GetValueFromResponse(response) ?? new JArray())
                    {
                        var member = value.ToObject<GroupSimpleMember>();
                        // Email is taken from the "mail" property of the response.
                        member.Email = value["mail"]?.ToString();
                        list.Add(member);
                    }
                }
            });
        }

        /// <summary>
        /// Reads each team: its page URL and archived state, and with full data the team itself.
        /// </summary>
        private async Task loadTeamsAsync(IEnumerable<IMsGraphGroup> groups, bool loadFullTeamsData)
        {
            var byId = groups.ToDictionary(g => g.Id);
            // Each team is read by its group id. Groups that are not teams, or that answer with
            // anything but 200, keep their team fields unchanged.
            var responses = await executeBatchRequest(byId.Keys.Select(id => new GraphBatchRequest { Id = id, Method = "GET", Url = $"teams/{id}" }));
            foreach (var response in responses.Where(r => r.Status == 200 && r.Body != null))
            {
                var team = deserialize<Team>(response.Body);
                var group = byId[response.Id];
                group.TeamPageUrl = team.WebUrl;
                group.IsTeamArchived = team.IsArchived;
                if (loadFullTeamsData)
                    group.TeamData = team;
            }
        }

        /// <summary>
        /// Counts channels by adding the number of values in each response, so several responses
        /// for one team add up.
        /// </summary>
        private async Task loadChannelCountsAsync(IEnumerable<IMsGraphGroup> groups)
        {
            var byId = groups.ToDictionary(g => g.Id);
            // Counts start at zero because the handler adds with +=.
            foreach (var group in byId.Values)
                group.NumberOfChannels = 0;

            await executePagedBatchRequest(byId.Keys.Select(id => new GraphBatchRequest { Id = id, Method = "GET", Url = $"teams/{id}/channels?$select=id" }),
                responses => responses.ForEach(r => byId[r.Id].NumberOfChannels += (GetValueFromResponse(r) ?? new JArray()).Count()));
        }

        /// <summary>
        /// One batch request for the latest messages of each channel, its id the channel's index.
        /// </summary>
        private Task<List<GraphBatchResponse>> getChannelMessagesAsync(List<ChannelLastActivityData> channels)
        {
            // The list index serves as the request id, so callers find each channel by position.
            // The channel id is escaped to stay within a single path segment.
            return executeBatchRequest(channels.Select((c, i) => new GraphBatchRequest
            {
                Id = i.ToString(),
                Method = "GET",
                Url = $"teams/{c.GroupSpId}/channels/{Uri.EscapeDataString(c.ChannelSpId)}/messages?$top=50"
            }));
        }

        /// <summary>
        /// A group with no properties beyond the model's gets an empty AdditionalData, which the
        /// group model reads.
        /// </summary>
        private IMsGraphGroup toMsGraphGroup(JToken json)
        {
            var group = deserialize<Group>(json);
            group.AdditionalData = group.AdditionalData ?? new Dictionary<string, object>();
            return new MsGraphGroup(group);
        }

        private T deserialize<T>(JToken json)
        {
            // The JSON is deserialized through the client's own serializer, so models are read the
            // same way as the SDK's own responses.
            return _graphServiceClient.HttpProvider.Serializer.DeserializeObject<T>(json.ToString());
        }
    }
}
