/*
 * Reads and changes tenant directory data through Microsoft Graph: sites, directory roles and
 * their members, users (live, soft-deleted and hard-deleted through delta queries), sign-in dates,
 * organization details, photos, licenses and account state. Most reads go through the typed
 * _graphServiceClient and follow NextPageRequest until it is null, and some of them also stop on
 * an empty page. Lookups for many items are grouped into Graph batch requests, and the Id of each
 * request maps its response back to the input it came from. A few calls send raw HTTP through
 * _httpClientFactory with a Graph access token taken from PointAuthenticationContext. The only
 * state kept between calls is the license cache that GetDeletedUsers fills and
 * GetLicensesOfDeletedUsers hands out. Error handling differs per method: some map
 * ServiceException to GraphException, some log and return null or an empty value, and others let
 * exceptions propagate.
 */
using Microsoft.Graph;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Exceptions;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using MivaVex.SecurityManager.SPO.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    /// <summary>
    /// Uses _graphServiceClient, _httpClientFactory, the batch and retry helpers and the page-size
    /// lookup that it inherits from GraphLoaderBase. Its own state is only the license cache of
    /// deleted users.
    /// </summary>
    internal class TenantGraphLoader : GraphLoaderBase, ITenantGraphLoader
    {
        /// <summary>
        /// Maps a deleted user's id string to the licenses GetDeletedUsers first saw for it.
        /// Entries are only ever added, never replaced or removed, so a later run keeps the first
        /// list recorded for an id.
        /// </summary>
        private readonly Dictionary<string, List<AssignedLicense>> _licensesOfDeletedUsers = new Dictionary<string, List<AssignedLicense>>();

        /// <summary>
        /// Delta query constants: the query option name used to send a stored token, the prefix
        /// under which tokens are returned and accepted, the key holding the next delta link, the
        /// marker key on removed items, and the property and value checked inside that marker.
        /// </summary>
        private readonly string deltaTokenQueryName = "$deltatoken";
        private readonly string deltaTokenResponseName = "$deltatoken=";
        private readonly string deltaLinkResponseAdditionalDataName = "@odata.deltaLink";
        private readonly string deltaLinkAdditionalDataName = "@removed";
        private readonly string deltaLinkAdditionalDataPropertyName = "reason";
        private readonly string deltaLinkAdditionalDataPropertyValue = "deleted";

        public TenantGraphLoader(IPointAuthenticationContext pointAuthenticationContext) : base(pointAuthenticationContext) { }

        /// <summary>
        /// Passes the caller's HTTP client factory, Graph client factory and beta-endpoint choice
        /// straight through to the base class.
        /// </summary>
        public TenantGraphLoader(IPointAuthenticationContext pointAuthenticationContext, IHttpClientFactory graphHttpClient, IGraphServiceClientFactory graphServiceClientFactory, bool useBetaEndpoint = false) : base(pointAuthenticationContext, graphHttpClient, graphServiceClientFactory, useBetaEndpoint) { }

        /// <summary>
        /// Loads site details for the given SharePoint root URL. If that call throws, the error is
        /// logged and the load is repeated with no root URL, and any exception from this second
        /// attempt reaches the caller. Private channel sites are filtered out, and a null result
        /// stays null.
        /// </summary>
        public async Task<IEnumerable<SiteDetailsEntry>> GetSiteDetails(string sharePointRootUrl = null)
        {
            IEnumerable<SiteDetailsEntry> siteDetails = null;
            try
            {
                siteDetails = await getSiteDetailsAsync<SiteDetailsEntry>(null, sharePointRootUrl);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Failed to load site details with default tenant domain name. Trying fallback");
                siteDetails = await getSiteDetailsAsync<SiteDetailsEntry>(null, null);
            }

            return siteDetails?.Where(sc => !sc.IsPrivateChannelSite);
        }

        /// <summary>
        /// Check whether current user has admin permissions - SharePoint Management, Global Admin
        /// </summary>
        public async Task<BuiltInRolesMemberships> CheckCurrentUserMemberships()
        {
            // Both flags start false, so a role the user lacks, or a membership check that returns
            // a non-200 status, leaves its flag false.
            BuiltInRolesMemberships result = new BuiltInRolesMemberships() { IsGlobalAdmin = false, IsSharePointAdmin = false };
            // Each filter asks for the directory role built from one fixed template id. The
            // request Ids are used later to tell the two responses apart.
            var globalAdminRoleRequest = new GraphBatchRequest { Id = "globalAdminRoleRequest", Method = "GET", Url = "directoryRoles?$filter=roleTemplateId eq '62e90394-69f5-4237-9190-012177145e10'" };
            var sharePointAdminRoleRequest = new GraphBatchRequest { Id = "sharePointAdminRoleRequest", Method = "GET", Url = "directoryRoles?$filter=roleTemplateId eq 'f28a1f50-f6e7-4571-818b-6a12f2af6b6c'" };

            // Batch request 1: get role templates
            var role_templates_response = await executeBatchRequest(new List<GraphBatchRequest> { globalAdminRoleRequest, sharePointAdminRoleRequest }, false, 5);

            string gaRoleId = null;
            string spRoleId = null;
            foreach (var r in role_templates_response)
            {
                // Any non-200 response in the first batch aborts with ArgumentException. The
                // global admin role must be present, and an empty list for it throws; an empty
                // SharePoint admin list only leaves spRoleId null.
                if (r.Status != 200)
                {
                    throw new ArgumentException("Error searching roles base on template Id");
                }

                var jsonObject = r.Body["value"].ToString();
                var activeRoles = JsonConvert.DeserializeObject<List<DirectoryRoleInfo>>(jsonObject);

                if (r.Id.Equals(globalAdminRoleRequest.Id))
                {
                    if (activeRoles.Count == 0)
                    {
                        throw new ArgumentException("Admin role not found");
                    }
                    gaRoleId = activeRoles[0].Id;
                }

                if (r.Id.Equals(sharePointAdminRoleRequest.Id))
                {
                    if (activeRoles.Count > 0)
                    {
                        spRoleId = activeRoles[0].Id;
                    }
                }

            }

            // Batch request 2: conditional memberships
            var isGiobalAdminRequest = new GraphBatchRequest { Id = "isGlobalAdmin", Method = "GET", Url = "me/memberOf/" + gaRoleId };
            var isSoAdminRequest = new GraphBatchRequest { Id = "isSpAdmin", Method = "GET", Url = "me/memberOf/" + spRoleId };
            // The global admin check is always sent. The SharePoint check is added only when its
            // role id was found, so no memberOf request goes out with an empty id.
            var batchRequests = new List<GraphBatchRequest>() { isGiobalAdminRequest };
            if (!string.IsNullOrEmpty(spRoleId))
            {
                batchRequests.Add(isSoAdminRequest);
            }
            var batchRequestResult = await executeBatchRequest(batchRequests, false, 5);

            // A 200 for me/memberOf/{roleId} means the role is among the caller's memberships, so
            // it sets the matching flag. Any other status is read as "not a member" rather than
            // raised as an error.
            foreach (var r in batchRequestResult)
            {
                if (r.Status == 200)
                {
                    if (r.Id == isGiobalAdminRequest.Id)
                    {
                        result.IsGlobalAdmin = true;
                    }
                    if (r.Id == isSoAdminRequest.Id)
                    {
                        result.IsSharePointAdmin = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets all directory roles and its members
        /// </summary>
        public async Task<Dictionary<DirectoryRole, List<IMsGraphGroupMember>>> GetDirectoryRolesAndMembersAsync()
        {
            try
            {
                // Keyed by the DirectoryRole instances returned by GetDirectoryRoles. Each value
                // is a sequence that Concat extends as member pages arrive for that role.
                var directoryRoleMembers = new ConcurrentDictionary<DirectoryRole, IEnumerable<DirectoryObject>>();

                var directoryRoles = await GetDirectoryRoles();

                // init with empty lists
                foreach (var role in directoryRoles)
                {
                    directoryRoleMembers[role] = new List<DirectoryObject>();
                }

                var attributes = new List<string>()
                {
                    "accountEnabled",
                    "displayName",
                    "id",
                    "mail",
                    "userPrincipalName"
                };
                // One batch request is built per role, with the role id as the request Id, so each
                // response and each later page of it can be matched back to its role.
                var requests = directoryRoleMembers.Keys.Select(role => new GraphBatchRequest
                {
                    Id = role.Id,
                    Method = "GET",
                    Url = $"directoryroles/{role.Id}/members?$select={string.Join(",", attributes)}"
                }).ToList();

                await executePagedBatchRequest(requests, (responses) =>
                {
                    responses.ForEach((response) =>
                    {
                        var responseBody = response.Body;
                        if (responseBody == null)
                        {
                            return;
                        }

                        // If the value does not deserialize to a List<DirectoryObject>, the cast
                        // yields null and the response adds nothing. Members with an empty id are
                        // dropped.
                        List<DirectoryObject> users = ((JsonConvert.DeserializeObject(responseBody.GetValue("value").ToString(), typeof(IEnumerable<Microsoft.Graph.DirectoryObject>))) as List<DirectoryObject>)
                            ?.Where(x => !string.IsNullOrEmpty(x.Id))
                            .ToList();
                        if (users != null && users.Any())
                        {
                            // resultRole comes from the same directoryRoles list that supplied the
                            // keys, so the indexer finds the seeded entry. Concat keeps the
                            // members already gathered from earlier pages of the same role.
                            var resultRole = directoryRoles.FirstOrDefault(x => x.Id == response.Id);
                            directoryRoleMembers[resultRole] = directoryRoleMembers[resultRole].Concat(users);
                        }
                    });
                }, true);

                // Each accumulated sequence is enumerated here once and every member is wrapped as
                // a GroupMember, giving concrete lists per role.
                return directoryRoleMembers.ToDictionary(x => x.Key, x => x.Value.Select(y => new GroupMember(y) as IMsGraphGroupMember).ToList());
            }
            catch (ServiceException ex)
            {
                // Graph service errors are rethrown as GraphException, which carries only the
                // service error message.
                throw new GraphException(ex.Error.Message);
            }
            catch (AggregateException ex)
            {
                // A UserCancelledException wrapped in an AggregateException is unwrapped, so
                // callers receive the cancellation itself. Other aggregates are rethrown
                // unchanged.
                if (ex.InnerExceptions.Any(x => x is UserCancelledException))
                {
                    throw ex.InnerExceptions.First(x => x is UserCancelledException);
                }
                throw;
            }
        }

        /// <summary>
        /// Returns at once; pages are posted to the buffer from a background task as they load. The
        /// block is completed when every page has loaded, is faulted when a page fails, and is
        /// faulted with UserCancelledException on cancel.
        /// </summary>
        public ISourceBlock<IGraphServiceUsersCollectionPage> GetAllTenantUsersDataFlow()
        {
            // The BufferBlock has no capacity bound, so Post accepts each page at once and the
            // producer never waits for the consumer to catch up.
            var usersToProcess = new BufferBlock<IGraphServiceUsersCollectionPage>();

            // Run this async code in a separate thread
            Task.Run(async () =>
            {
                try
                {
                    // The page size comes from the base class's "user" setting and is applied with
                    // Top to the first request only. Later pages follow the NextPageRequest links.
                    int pageSize = await GetDataSetPageSize("user");
                    var pagedRequest = await _graphServiceClient.Users.Request()
                        .Top(pageSize)
                        .GetAsync()
                        .ConfigureAwait(false);

                    // The first page is posted before the loop. A tenant whose users fit on one
                    // page therefore yields exactly one page and then completion.
                    usersToProcess.Post(pagedRequest);
                    while (pagedRequest.NextPageRequest != null)
                    {
                        // Cancellation is checked only between pages, so a page request already in
                        // flight finishes first. The block is faulted with UserCancelledException
                        // before the throw. The OperationCanceledException that follows leaves the
                        // task cancelled rather than faulted, so the continuation does not fault
                        // the block a second time.
                        var token = PointAuthenticationContext.CancellationTokenSource.Token;
                        if (token.IsCancellationRequested)
                        {
                            ((IDataflowBlock)usersToProcess).Fault(new UserCancelledException("Loading of the tenant users was cancelled.", null));
                            token.ThrowIfCancellationRequested();
                        }
                        var nextPage = await pagedRequest.NextPageRequest.GetAsync().ConfigureAwait(false);
                        pagedRequest = nextPage;

                        usersToProcess.Post(pagedRequest);
                    }

                    // Complete runs only when every page loaded; a failure faults the block below
                    // so a consumer waiting on Completion is never left waiting.
                    usersToProcess.Complete();
                }
                catch (ServiceException ex)
                {
                    // The GraphException thrown here faults the task. The continuation then takes
                    // it out of the task's AggregateException and faults the block with it.
                    throw new GraphException(ex.Error.Message);
                }
                catch (AggregateException ex)
                {
                    if (ex.InnerExceptions.Any(x => x is UserCancelledException))
                    {
                        throw ex.InnerExceptions.First(x => x is UserCancelledException);
                    }
                    throw;
                }
            })
            .ContinueWith((taskStatus) =>
            {
                // Only a faulted producer faults the block and is logged. A consumer waiting on
                // Completion then sees the first inner exception rather than the aggregate.
                if (taskStatus.IsFaulted)
                {
                    ((IDataflowBlock)usersToProcess).Fault(taskStatus.Exception.InnerException ?? taskStatus.Exception);
                    LogManager.WriteException(taskStatus.Exception, "An exception appeared while getting Azure AD user data");
                }
            });

            return usersToProcess;
        }

        /// <summary>
        /// Resolves the role through getDirectoryRole by its template id. The result is null when
        /// no listed role has that template id.
        /// </summary>
        public async Task<DirectoryRole> GetGlobalAdminRole()
        {
            var globalAdminRoleTemplateId = "62e90394-69f5-4237-9190-012177145e10";
            return await getDirectoryRole(globalAdminRoleTemplateId);
        }

        /// <summary>
        /// Same lookup as GetGlobalAdminRole with a different template id, and likewise null when
        /// no role matches.
        /// </summary>
        public async Task<DirectoryRole> GetSharePointAdminRole()
        {
            var sharePointAdminRoleTemplateId = "f28a1f50-f6e7-4571-818b-6a12f2af6b6c";
            return await getDirectoryRole(sharePointAdminRoleTemplateId);
        }

        /// <summary>
        /// Walks every page and keeps the first match found, so a role found on an earlier page
        /// is not lost when a later page is read.
        /// </summary>
        private async Task<DirectoryRole> getDirectoryRole(string adminRoleTemplateId)
        {
            var directoryRoles = await _graphServiceClient.DirectoryRoles.Request().GetAsync();
            DirectoryRole administrativeDirectoryRole = null;
            bool hasNextPage;
            do
            {
                administrativeDirectoryRole = administrativeDirectoryRole ?? directoryRoles.CurrentPage
                    .FirstOrDefault(role => role.RoleTemplateId == adminRoleTemplateId);
                hasNextPage = directoryRoles.NextPageRequest != null;
                if (hasNextPage)
                {
                    directoryRoles = await directoryRoles.NextPageRequest.GetAsync();
                    // An empty next page also ends the walk. The loop therefore stops on either a
                    // missing next link or a page with no roles.
                    hasNextPage = directoryRoles.Count > 0;
                }
            } while (hasNextPage);

            return administrativeDirectoryRole;
        }

        /// <summary>
        /// Reads every member of the given role with a reduced attribute set and appends each page
        /// in order. It stops on a missing next link or an empty page. Only role.Id is read from
        /// the argument.
        /// </summary>
        public async Task<List<DirectoryObject>> GetAllUsersWithRole(DirectoryRole role)
        {
            var attributes = new List<string>()
            {
                "id",
                "displayName",
                "accountEnabled",
                "userType",
                "userPrincipalName",
                "mail",
            };

            var admins = new List<DirectoryObject>();

            var members = await _graphServiceClient.DirectoryRoles[role.Id]
                .Members
                .Request()
                .Select(string.Join(",", attributes))
                .GetAsync();

            bool hasNextPage;
            do
            {
                admins.AddRange(members.CurrentPage);
                hasNextPage = members.NextPageRequest != null;
                if (hasNextPage)
                {
                    members = await members.NextPageRequest.GetAsync();
                    hasNextPage = members.Count > 0;
                }
            } while (hasNextPage);

            return admins;
        }

        /// <summary>
        /// Gets the date of the latest successful sign-in per external user, provided the tenant has a premium license.
        /// </summary>
        /// <param name="externalUsers">List of external users to process</param>
        /// <returns>Dictionary of user guid and their last sign-in date; users without a sign-in are not included</returns>
        public async Task<Dictionary<Guid, DateTime>> GetLatestExternalUsersSignInDates(IEnumerable<Guid> externalUsers)
        {
            var getSingleSignInParam = "$top=1";
            var sortStringParam = $"$orderby=createdDateTime desc";

            var result = new Dictionary<Guid, DateTime>();
            // Builds one batch request per user, with the user guid as the request Id. The query
            // takes that user's sign-ins that getSignInFilter accepts, sorts them newest first and
            // keeps only the top one.
            var externalRequestLists = externalUsers.Select(eid =>
            {
                GraphBatchRequest request = new GraphBatchRequest();
                request.Id = $"{eid}";
                request.Method = "GET";
                request.Url = $"auditLogs/signIns?{getSignInFilter(eid)}&{sortStringParam}&{getSingleSignInParam}";

                return request;
            }).ToList();

            var responses = await executeBatchRequest(externalRequestLists, true, 5);

            // A 403 on every response is read as the tenant lacking the license for sign-in logs.
            // In that case an empty dictionary is returned without looking at any bodies.
            if (responses.All(b => b.Status == (int)HttpStatusCode.Forbidden))
            {
                LogManager.WriteWarning("Tenant must have a premium license for fetching of signIns to work");
                // This returns an empty set
                return new Dictionary<Guid, DateTime>();
            }

            foreach (var r in responses)
            {
                // Each response is handled on its own. An exception while reading or deserializing
                // one response is logged, and the loop moves on to the next response.
                try
                {
                    var val = GetValueFromResponse(r);

                    if (val != null && val.Any())
                    {
                        List<SignIn> signinsWithDetails = JsonConvert.DeserializeObject(val.ToString(), typeof(List<SignIn>)) as List<SignIn>;

                        SignIn signIn = signinsWithDetails?.FirstOrDefault();
                        // The key is the sign-in's own userId, not the request Id. A sign-in
                        // without a parsable userId or without a creation time is skipped. The
                        // time is stored in UTC, so 10:00 +02:00 becomes 08:00.
                        if (signIn != null && Guid.TryParse(signIn.UserId, out var uid))
                        {
                            if (signIn.CreatedDateTime.HasValue)
                            {
                                result[uid] = signIn.CreatedDateTime.Value.UtcDateTime;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex, "Error while processing results of auditLogs/signIns");
                }
            }

            return result;
        }

        /// <summary>
        /// Resolves object ids to directory objects in chunks no larger than the page size and
        /// follows each chunk's next-page links. Service errors become GraphException. Any other
        /// exception returns null instead of a partial list.
        /// </summary>
        public async Task<List<DirectoryObject>> GetDirectoryObjectsByIdsAsync(List<string> objectIds)
        {
            try
            {
                List<DirectoryObject> result = new List<DirectoryObject>();

                // Parameter 'ids' cannot contain more than 700 entries
                int pageSize = await GetDataSetPageSize("user", maxPageSize: 700);

                // Ids are grouped by index / pageSize. With pageSize 700 and 1,500 ids, indexes
                // 0–699, 700–1399 and 1400–1499 form three chunks of 700, 700 and 100.
                var pagedObjectIdRequests = objectIds.Select((element, index) => new { Index = index, Value = element })
                    .GroupBy(it => it.Index / pageSize)
                    .Select(intermediate => intermediate.Select(it => it.Value).ToArray());

                foreach (var idBatch in pagedObjectIdRequests)
                {
                    IDirectoryObjectGetByIdsCollectionPage idsRequest = null;
                    IDirectoryObjectGetByIdsCollectionPage nextSet = null;
                    // The first pass posts the getByIds query for the chunk. Later passes post the
                    // stored page's NextPageRequest instead, so arrayToProcess and query only
                    // matter on the first pass.
                    do
                    {
                        var arrayToProcess = new ArrayExtensions.ResizingArray<string>(idBatch.ToArray());
                        var query = _graphServiceClient.DirectoryObjects.GetByIds(arrayToProcess);

                        if (nextSet == null)
                        {
                            idsRequest = await query.Request().PostAsync();
                        }
                        else
                        {
                            idsRequest = await nextSet.NextPageRequest.PostAsync();
                        }

                        // nextSet holds the page whose link is followed next. It turns null on the
                        // last page, which ends the loop for this chunk.
                        nextSet = idsRequest.NextPageRequest != null ? idsRequest : null;

                        if (idsRequest?.CurrentPage?.Count > 0)
                        {
                            result.AddRange(idsRequest.CurrentPage);
                        }
                    } while (nextSet != null);
                }

                return result;
            }
            catch (ServiceException ex)
            {
                throw new GraphException(ex.Error.Message);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<DirectoryObject> GetUserManager(string id)
        {
            try
            {
                DirectoryObject manager = null;
                IDictionary<string, object> additionalData = null;
                var response = await _graphServiceClient.Users[id].Manager.Request().GetAsync();

                if (response != null)
                {
                    additionalData = response.AdditionalData;

                    if (additionalData != null)
                    {
                        // The switch compares the stored object against the two string constants,
                        // so only those exact type names produce a manager.
                        switch (additionalData["@odata.type"])
                        {
                            case ("#microsoft.graph.user"):
                                manager = new User();
                                break;
                            case ("#microsoft.graph.orgContact"):
                                manager = new OrgContact();
                                break;
                        }

                        if (manager != null)
                        {
                            // The id is always copied. The other three properties are copied only
                            // when their keys are present in the response.
                            manager.Id = additionalData["id"].ToString();
                            if (additionalData.Keys.Contains("accountEnabled"))
                            {
                                (manager as User).AccountEnabled = Boolean.Parse(additionalData["accountEnabled"].ToString());
                            }
                            if (additionalData.Keys.Contains("displayName"))
                            {
                                (manager as User).DisplayName = additionalData["displayName"].ToString();
                            }
                            if (additionalData.Keys.Contains("userPrincipalName"))
                            {
                                (manager as User).UserPrincipalName = additionalData["userPrincipalName"].ToString();
                            }
                        }
                    }
                }

                return manager;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the live cache itself rather than a copy. It is empty until GetDeletedUsers has
        /// run and reflects every later run.
        /// </summary>
        public Dictionary<string, List<AssignedLicense>> GetLicensesOfDeletedUsers()
        {
            return _licensesOfDeletedUsers;
        }

        /// <summary>
        /// Lists soft-deleted users with the selected attributes and wraps each one in an
        /// MsGraphUser. It records each user's licenses in the shared cache and strips the id key
        /// from the display names.
        /// </summary>
        public async Task<IEnumerable<MsGraphUser>> GetDeletedUsers()
        {
            var attributes = new List<string>()
            {
                "id",
                "displayName",
                "accountEnabled",
                "userType",
                "userPrincipalName",
                "mail",
                "country",
                "state",
                "city",
                "postalCode",
                "streetAddress",
                "jobTitle",
                "companyName",
                "department",
                "deletedDateTime",
                "createdDateTime",
                "onPremisesSecurityIdentifier",
                "assignedLicenses"
            };

            // The typed page is not used directly. The user items are read from the raw "value"
            // entry in its AdditionalData.
            var usersRequest = await executeRequestAsync(() => _graphServiceClient.Directory.DeletedItems["microsoft.graph.user"].Request().Select(string.Join(",", attributes)).GetAsync(), 5);

            usersRequest.AdditionalData.TryGetValue("value", out object val);
            // new JArray(val) wraps the raw array as a single element. First is therefore the
            // array itself, which is converted to users in one step.
            var jsonResponse = new JArray(val);
            var resultList = new List<MsGraphUser>();

            if (jsonResponse.HasValues)
            {
                jsonResponse.First.ToObject<IEnumerable<User>>().ForEach(r =>
                {
                    resultList.Add(new MsGraphUser(r));

                    // Store the licenses of deleted users, so that we can keep them after deleting the user
                    var rGraphUserId = r.Id;
                    // A user is recorded only if it has licenses and its id is not yet cached, so
                    // repeated runs keep the first list stored.
                    if (r.AssignedLicenses.IsNullOrEmpty() || _licensesOfDeletedUsers.ContainsKey(rGraphUserId))
                    {
                        return;
                    }

                    _licensesOfDeletedUsers.Add(rGraphUserId, r.AssignedLicenses.ToList());
                });

                resultList.ForEach(r =>
                {
                    // for deleted users displayname is formatted with userKey.
                    var userKey = r.Id.ToString("N");
                    // The id in its 32-digit form without hyphens ("N") is split out of the name,
                    // and the first non-empty part is kept. A name of "Sales Team" followed by
                    // that key becomes "Sales Team".
                    r.Name = r.Name.Split(new string[] { userKey }, StringSplitOptions.RemoveEmptyEntries)[0];
                });
            }

            return resultList;
        }

        public async Task<Dictionary<string, MsGraphUser>> GetUsersDataAsync(IEnumerable<string> username, bool useBetaEndpoint)
        {
            // Every requested name starts with a null entry under its lower-case form, so names
            // that return nothing stay in the result as null. Two names that differ only in case
            // make ToDictionary throw before any request is sent.
            var userDictionary = username.ToDictionary(x => x.ToLower(), x => (MsGraphUser)null);
            try
            {
                // Builds one batch request per name, using the name as the request Id. They are
                // sent through executePagedBatchRequest with the caller's endpoint choice.
                List<GraphBatchRequest> requestList = username.Select(name => new GraphBatchRequest
                {
                    Id = name,
                    Method = "GET",
                    Url = $"users/{name}"
                }).ToList();

                await executePagedBatchRequest(requestList, (responses) =>
                {
                    responses.ForEach((response) =>
                    {
                        var responseBody = response.Body;
                        if (responseBody == null)
                        {
                            return;
                        }

                        User userProfile = JsonConvert.DeserializeObject(responseBody.ToString(), typeof(User)) as User;
                        var newMsGraphUserItem = new MsGraphUser(userProfile);

                        // The entry is keyed by the returned user's Name in lower case. The null
                        // entry for a requested name is replaced only when that Name equals the
                        // request; otherwise a new key is added beside it.
                        userDictionary[newMsGraphUserItem.Name.ToLower()] = newMsGraphUserItem;
                    });
                }, useBetaEndpoint);
            }
            catch (ServiceException)
            {
                // Some requested data did not return any results (username is not valid)
                throw new Exception();
            }

            return userDictionary;
        }

        /// <summary>
        /// Runs a users delta query from the given token, or from the start when the token is
        /// empty. It returns the guids of removed users whose reason contains "deleted", together
        /// with the token for the next call.
        /// </summary>
        public async Task<Tuple<string, List<Guid>>> GetAllHardDeletedUsers(string deltaToken, DateTime deltaTokenCreatedOn)
        {
            var result = new List<Guid>();
            var maxPageSize = await GetDataSetPageSize("user");

            QueryOption deltaTokenOption = null;
            IUserDeltaCollectionPage usersRequest = null;

            if (!string.IsNullOrEmpty(deltaToken))
            {
                // Tokens are accepted with or without the "$deltatoken=" prefix. Both
                // "$deltatoken=abc" and "abc" send "abc" as the $deltatoken option.
                deltaTokenOption = new QueryOption(deltaTokenQueryName, deltaToken.StartsWith(deltaTokenResponseName) ? deltaToken.Substring(deltaTokenResponseName.Length) : deltaToken);
            }

            // Only ids are selected. The page size comes from the base class's "user" setting.
            var usersDeltaRequest = _graphServiceClient.Users.Delta().Request().Select("id").Top(maxPageSize);
            if (deltaTokenOption != null)
            {
                usersDeltaRequest.QueryOptions.Add(deltaTokenOption);
            }

            do
            {
                usersRequest = await executeRequestAsync(() => usersDeltaRequest.GetAsync(), CREATE_OPERATION_TIMEOUT_IN_S);

                foreach (var removedUser in usersRequest.CurrentPage.Where(isRemovedUser))
                {
                    // The @removed value is converted to a JToken so its reason can be read. Items
                    // whose reason is missing or does not contain "deleted" are not counted.
                    var removedInfo = JToken.FromObject(removedUser.AdditionalData[deltaLinkAdditionalDataName]);
                    var reason = removedInfo[deltaLinkAdditionalDataPropertyName]?.ToString();
                    if (reason != null && reason.Contains(deltaLinkAdditionalDataPropertyValue))
                    {
                        var hardDeletedUserGuid = new Guid(removedUser.Id);
                        result.Add(hardDeletedUserGuid);
                    }
                }

                if (usersRequest.NextPageRequest != null)
                {
                    // The next request is rebuilt from the page's next link and query options,
                    // with Select and Top applied again, so later pages keep the shape of the
                    // first request.
                    usersDeltaRequest = new UserDeltaRequest(usersRequest.NextPageRequest.RequestUrl, _graphServiceClient, usersRequest.NextPageRequest.QueryOptions)
                        .Select("id")
                        .Top(maxPageSize);
                }

            } while (usersRequest.NextPageRequest != null);

            string newDeltaToken = null;
            // After the loop, the last page's @odata.deltaLink, if there is one, gives the new
            // token. The token is returned with the "$deltatoken=" prefix, the same form this
            // method accepts. Without a delta link the returned token is null.
            if (usersRequest.AdditionalData.TryGetValue(deltaLinkResponseAdditionalDataName, out var deltaLink))
            {
                newDeltaToken = $"{deltaTokenResponseName}{ExtractDeltaTokenFromString(deltaLink.ToString())}";
            }

            return new Tuple<string, List<Guid>>(newDeltaToken, result);
        }

        /// <summary>
        /// Gets user info by object guid
        /// </summary>
        /// <param name="userGuid">GUid of user object</param>
        /// <returns></returns>
        public async Task<UserInfo> GetUserInfoAsync(Guid userGuid)
        {
            try
            {
                // Any failure in this method is caught at the end, logged and turned into null.
                // That includes a missing mail, a failed request and the no-organization case.
                User usersRequest = await executeRequestAsync(() => _graphServiceClient.Users[userGuid.ToString()].Request().GetAsync(), CREATE_OPERATION_TIMEOUT_IN_S);

                IDictionary<string, object> extensions = usersRequest.AdditionalData;
                int organizationsCount = 0;
                var email = usersRequest.Mail;
                var domainName = email.Split(new string[] { "@" }, StringSplitOptions.RemoveEmptyEntries);
                var orgDomains = new List<VerifiedDomain>();

                var organizationsResponse = await executeRequestAsync(() => _graphServiceClient.Organization.Request().GetAsync(), CREATE_OPERATION_TIMEOUT_IN_S);
                // The Where predicate has side effects: it counts organizations and overwrites
                // orgDomains with each organization's initial domains, and ToList forces it to run
                // over all of them. An organization is kept only when one of its initial domains
                // equals the mail domain and is also marked default.
                var tenantOrganizations = organizationsResponse
                    .Where(org =>
                    {
                        organizationsCount++;
                        orgDomains = org.VerifiedDomains.Where(d => d.IsInitial.Value).ToList();

                        return orgDomains.Any(d => d.Name.Equals(domainName[1]) && d.IsDefault.Value);
                    })
                    .ToList();

                // Zero organizations is treated as a connectivity problem. The outer handler still
                // catches this exception, so the caller gets null.
                if (organizationsCount == 0)
                {
                    throw new ServiceIsNotAvailableException("remote server or proxy is not accessible from the machine - bad url/firewall/proxy server/proxy port/network issue/internet connection");
                }

                // Directory sync is reported only for organizations that passed the domain match.
                // The immutable id is filled in only when sync is reported.
                var isAdfsSync = tenantOrganizations.Any(org => org.OnPremisesSyncEnabled != null && org.OnPremisesSyncEnabled.Value);

                var userInfo = new UserInfo
                {
                    Upn = (usersRequest as User).UserPrincipalName,
                    SiteEmail = (usersRequest as User).Mail,
                    DisplayName = (usersRequest as User).DisplayName,
                    Guid = Guid.Parse((usersRequest as User).Id),
                    IsAdfsSync = isAdfsSync,
                    ImmutableId = isAdfsSync ? (usersRequest as User).OnPremisesImmutableId : ""
                };

                if (extensions != null)
                {
                    // Each identity's issuerAssignedId replaces the UPN, so when there are several
                    // identities the last one wins.
                    if (extensions.Keys.Contains("identities"))
                    {
                        JArray identities = JArray.FromObject(extensions["identities"]);

                        foreach (JObject jObject in identities.Children<JObject>())
                        {
                            foreach (JProperty jProperty in jObject.Properties())
                            {
                                if (jProperty.Name == "issuerAssignedId")
                                {
                                    userInfo.Upn = jProperty.Value.ToString();
                                }
                            }
                        }
                    }
                    if (extensions.Keys.Contains("department"))
                    {
                        userInfo.Department = extensions["department"].ToString();
                    }
                    if (extensions.Keys.Contains("jobTitle"))
                    {
                        userInfo.JobTitle = extensions["jobTitle"].ToString();
                    }
                }

                // A photo failure is logged, but the info gathered so far is still returned.
                try
                {
                    var photo = await GetUserPhoto(userGuid);
                    userInfo.UserAvatar = photo;
                }
                catch (Exception e)
                {
                    LogManager.WriteException(e, "Error in fetching of user photo.");
                }

                return userInfo;

            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error in fetching of user info.");
                return null;
            }
        }

        /// <summary>
        /// Uses the first organization's display name and its first initial verified domain. An
        /// empty list, a missing initial domain or a failed request is logged, and empty strings
        /// are returned instead.
        /// </summary>
        public async Task<OrganizationInfo> GetOrganizationInfoAsync()
        {
            try
            {
                var organizationsResponse = await _graphServiceClient.Organization.Request().GetAsync().ConfigureAwait(false);
                return new OrganizationInfo
                {
                    DisplayName = organizationsResponse.FirstOrDefault().DisplayName,
                    InitialDomain = organizationsResponse.FirstOrDefault().VerifiedDomains.FirstOrDefault(v => v.IsInitial.Value).Name
                };
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "Error in fetching organization info.");
                return new OrganizationInfo
                {
                    DisplayName = string.Empty,
                    InitialDomain = string.Empty
                };
            }
        }

        /// <summary>
        /// Collects every directory role with four attributes, page by page, and stops on a missing
        /// next link or an empty page. GetDirectoryRolesAndMembersAsync uses this list as its keys.
        /// </summary>
        public async Task<List<DirectoryRole>> GetDirectoryRoles()
        {
            var attributes = new List<string>()
            {
                "id",
                "displayName",
                "isEnabled",
                "roleTemplateId"
            };

            var directoryRoles = new List<DirectoryRole>();

            var roles = await _graphServiceClient.DirectoryRoles
                .Request()
                .Select(string.Join(",", attributes))
                .GetAsync();

            bool hasNextPage;
            do
            {
                directoryRoles.AddRange(roles.CurrentPage);
                hasNextPage = roles.NextPageRequest != null;
                if (hasNextPage)
                {
                    roles = await roles.NextPageRequest.GetAsync();
                    hasNextPage = roles.Count > 0;
                }
            } while (hasNextPage);

            return directoryRoles;
        }

        /// <summary>
        /// Posts getMemberObjects with securityEnabledOnly set to false and reads the ids from the
        /// raw "value" array. Service errors become GraphException, and any other exception returns
        /// null.
        /// </summary>
        public async Task<List<string>> GetUserMemberObjects(string userId)
        {
            var results = new List<string>();
            try
            {
                var memberObjects = await _graphServiceClient.Users[userId].GetMemberObjects(false).Request().PostAsync();

                (memberObjects.AdditionalData["value"] as JArray).Children().ForEach(i => results.Add(i.ToObject<string>()));

                return results;
            }
            catch (ServiceException ex)
            {
                throw new GraphException(ex.Error.Message);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches the photo at the requested size, 648x648 by default, with a raw GET against the
        /// production Graph endpoint, and returns it as base64. A non-seekable stream or an error
        /// status is logged and yields null. On an error status the body is parsed as an OData
        /// error for the log.
        /// </summary>
        public async Task<string> GetUserPhoto(Guid userGuid, string size = null)
        {
            string photo;

            var profilePictureSize = String.IsNullOrEmpty(size) ? "648x648" : size;

            // Try and get it from Graph API first
            using (var response = await _httpClientFactory.SendAsync(HttpMethod.Get,
                    $"/v1.0/users/{userGuid}/photos/{profilePictureSize}/$value",
                    PointAuthenticationContext.GetGraphApiAccessToken().AccessToken,
                    MicrosoftApiResources.GetGraphApiEndPoint(AzureCloudEnvironment.Production))
                .ConfigureAwait(false))
            {
                if (response.IsSuccessStatusCode)
                {
                    try
                    {
                        using (var photoStream = await response.Content.ReadAsStreamAsync())
                        {
                            photo = await PhotoToBase64(photoStream);
                            return photo;
                        }
                    }
                    catch (MemoryStreamNotSeekableException ex)
                    {
                        LogManager.WriteException(ex, "User profile stream not seekable in GetUserPhotoAsync", false);
                    }
                }
                else
                {
                    var ex = new ODataError(response.Content.ReadAsStringAsync().Result);
                    LogManager.WriteError($"GetUserPhotoAsync failed with: ({ex.Error.Code}) {ex.Error.Message}");
                }
            }

            return null;
        }

        /// <summary>
        /// Collects every subscribed SKU and follows next links until there are none. Unlike the
        /// role readers, an empty page does not end the loop early.
        /// </summary>
        public async Task<List<SubscribedSku>> GetSubscribedSkus()
        {
            var subscribedSkusRequest = _graphServiceClient.SubscribedSkus.Request();

            IGraphServiceSubscribedSkusCollectionPage skusCollectionResponse = await subscribedSkusRequest.GetAsync();
            var skuList = new List<SubscribedSku>();
            bool hasNextPage;
            do
            {
                skuList.AddRange(skusCollectionResponse.CurrentPage.ToList());

                hasNextPage = skusCollectionResponse.NextPageRequest != null;
                if (hasNextPage)
                {
                    skusCollectionResponse = await skusCollectionResponse.NextPageRequest.GetAsync();
                }
            } while (hasNextPage);

            return skuList;
        }

        /// <summary>
        /// The patch object sets only AccountEnabled. A null id returns without sending anything.
        /// </summary>
        public async Task SetUserSignIn(Guid? userId, bool accountEnabled)
        {
            if (!userId.HasValue)
            {
                return;
            }

            var currentUser = new Microsoft.Graph.User
            {
                AccountEnabled = accountEnabled
            };

            await executeRequestAsync(() => _graphServiceClient.Users[userId.ToString()].Request().UpdateAsync(currentUser), 5);
        }

        /// <summary>
        /// Sends a delete request for the user. A null id returns without sending anything.
        /// </summary>
        public async Task SoftDeleteUser(Guid? userId)
        {
            if (!userId.HasValue)
            {
                return;
            }
            await executeRequestAsync(() => _graphServiceClient.Users[userId.ToString()].Request().DeleteAsync(), 5);
        }

        /// <summary>
        /// Restores the user by id from the directory's deleted items. A null id returns without
        /// sending anything.
        /// </summary>
        public async Task RestoreUser(Guid? userId)
        {
            if (!userId.HasValue)
            {
                return;
            }
            await executeRequestAsync(() => _graphServiceClient.Directory.DeletedItems[userId.ToString()].Restore().Request().PostAsync(), 5);
        }

        /// <summary>
        /// Only a 404 reports the user as missing. Any other status, including other errors, counts
        /// as the user existing.
        /// </summary>
        public async Task<bool> VerifyUserExists(Guid userGuid)
        {
            var requestString = _graphServiceClient.Users[userGuid.ToString()].Request().RequestUrl;

            using (var response = await _httpClientFactory.SendAsync(HttpMethod.Get,
                    new Uri(requestString),
                    PointAuthenticationContext.GetGraphApiAccessToken().AccessToken)
                .ConfigureAwait(false))
            {
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    return false;   // User has been deleted
                }
            }

            return true;    // User exists, and can be verified
        }

        /// <summary>
        /// Selects only id, mail and UPN. A failed status throws with the response body as indented
        /// JSON, and a user without mail gives null.
        /// </summary>
        public async Task<string> GetUserEmailAddressByUPN(string upn)
        {
            var requestUri = $"/v1.0/users/{upn}?$select=id,mail,userPrincipalName";
            using (var response = await _httpClientFactory.SendAsync(HttpMethod.Get, requestUri, PointAuthenticationContext.GetGraphApiAccessToken().AccessToken, MicrosoftApiResources.GetGraphApiEndPoint(AzureCloudEnvironment.Production)).ConfigureAwait(false))
            {
                var responseString = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception(JObject.Parse(responseString).ToString(Formatting.Indented));
                }
                var user = JsonConvert.DeserializeObject<User>(responseString);

                return user?.Mail;
            }
        }

        /// <summary>
        /// Adds and removes licenses in a single assignLicense call and returns the updated user.
        /// Any exception yields null.
        /// </summary>
        public async Task<User> ManageUserLicensesAsync(Guid userGuid, IList<AssignedLicense> licensesToAdd, IList<Guid> licensesToRemove)
        {
            try
            {
                return await _graphServiceClient.Users[userGuid.ToString()].AssignLicense(licensesToAdd, licensesToRemove).Request().PostAsync();
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Accepts only interactive or non-interactive sign-in events for the given user id whose
        /// errorCode is 0. The id is inserted in its default hyphenated form.
        /// </summary>
        internal static string getSignInFilter(Guid id)
        {
            return $"$filter=(signInEventTypes/any(s:s eq 'nonInteractiveUser') or signInEventTypes/any(s:s eq 'interactiveUser')) and userId eq '{id}' and status/errorCode eq 0";
        }

        private bool isRemovedUser(User x)
        {
            return x.AdditionalData != null && x.AdditionalData.Keys.Contains(deltaLinkAdditionalDataName);
        }
    }
}
