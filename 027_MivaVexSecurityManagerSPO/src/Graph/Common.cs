/*
 * Wraps Microsoft Graph calls that manage group members and owners, delete and restore groups,
 * update group properties and archive or unarchive teams, with a set of Graph-specific exception
 * types for callers to catch. Each REST method gets an access token from the shared authentication
 * context, joins a path onto the Graph endpoint for that context's Azure environment, and sends
 * the request through the HTTP client factory. A response with the expected success status ends
 * the call. Any other response is read as a Graph error JSON body and goes through the private
 * check helpers, which turn known error codes or messages into typed exceptions before the generic
 * fallback.
 */
using Microsoft.Graph;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using IHttpClientFactory = MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils.IHttpClientFactory;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Graph
{
    /// <summary>
    /// Root of the Graph exception types below, so callers can catch every Graph failure from this
    /// class with a single handler.
    /// </summary>
    public class GraphException : ApiException
    {
        public GraphException(string message, Exception inner) : base(message, inner)
        {
        }

        public GraphException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Raised when Graph says the member or owner reference being added already exists.
    /// </summary>
    public class AlreadyInGroupException : GraphException
    {
        public AlreadyInGroupException(string message, Exception inner) : base(message, inner)
        {
        }

        public AlreadyInGroupException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Raised when Graph reports Request_ResourceNotFound while removing a member or owner
    /// reference.
    /// </summary>
    public class NotInGroupException : GraphException
    {
        public NotInGroupException(string message, Exception inner) : base(message, inner)
        {
        }

        public NotInGroupException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Built from a message alone or from a message plus an inner exception.
    /// </summary>
    public class UserNotFoundException : GraphException
    {
        public UserNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public UserNotFoundException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Marked obsolete, so any use of it produces a compiler warning.
    /// </summary>
    [Obsolete]
    public class GroupWithSameIdAlreadyExists : GraphException
    {
        public GroupWithSameIdAlreadyExists(string message, Exception inner) : base(message, inner)
        {
        }

        public GroupWithSameIdAlreadyExists(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Raised when the Graph error code is Request_BadRequest.
    /// </summary>
    public class BadRequestException : GraphException
    {
        public BadRequestException(string message, Exception inner) : base(message, inner)
        {
        }

        public BadRequestException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Every constructor argument is passed straight to GraphLoaderBase, which supplies
    /// PointAuthenticationContext, _httpClientFactory and _graphServiceClient.
    /// </summary>
    internal class GraphGroupManager : GraphLoaderBase, IGraphGroupManager
    {
        /// <summary>
        /// useBetaEndpoint defaults to false and is only forwarded to the base class.
        /// </summary>
        public GraphGroupManager(
            IPointAuthenticationContext pointAuthenticationContext,
            IHttpClientFactory httpClientFactory,
            IGraphServiceClientFactory graphServiceClientFactory,
            bool useBetaEndpoint = false
        ) : base(
            pointAuthenticationContext,
            httpClientFactory,
            graphServiceClientFactory,
            useBetaEndpoint)
        { }

        public async Task AddMember(string groupId, Guid? userId)
        {
            // A null id is rejected before any token is fetched or request sent.
            if (!userId.HasValue)
            {
                throw new ArgumentException("Cannot add user with Id null");
            }
            var graphApiAccessToken = PointAuthenticationContext.GetGraphApiAccessToken();
            // groupId is concatenated unescaped, so it must already be a valid path segment.
            var requestUri = "/v1.0/groups/" + groupId + "/members/$ref";
            var graphUrl = new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment));
            Uri uri = new Uri(graphUrl, requestUri);

            // The doubled braces emit literal JSON braces, and the Guid prints in its hyphenated
            // form inside the @odata.id URL that Graph uses to identify the directory object to
            // link.
            var bodyString = string.Format("{{ \"@odata.id\": \"https://graph.microsoft.com/v1.0/directoryObjects/{0}\" }}", userId);
            var response = await _httpClientFactory.SendAsync(HttpMethod.Post, uri, graphApiAccessToken.AccessToken, JObject.Parse(bodyString));
            try
            {
                // 204 No Content is the only status treated as success; a 200 would still go down
                // the error path.
                if (response.StatusCode == HttpStatusCode.NoContent)
                    return;

                // The error body must be JSON with an error object holding message and code,
                // because every helper below reads those fields.
                var responseContent = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                // Checks run in order: a duplicate-reference message first, then the
                // Request_BadRequest code, then the generic error. The first match throws, so
                // later checks run only if earlier ones did not match.
                checkReferenceExistsGraphError<AlreadyInGroupException>(responseContent);
                checkBadRequestGraphError<BadRequestException>(responseContent);
                throw createGenericGraphError(response.StatusCode, responseContent);
            }
            finally
            {
                // Runs on the success return and on every thrown error, so the response is
                // disposed on every path.
                response?.Dispose();
            }
        }

        public async Task RemoveMember(string groupGuid, Guid? userId)
        {
            if (!userId.HasValue)
            {
                throw new ArgumentException("Cannot remove user with Id null");
            }
            var graphApiAccessToken = PointAuthenticationContext.GetGraphApiAccessToken();
            // Unlike the add methods, removal puts the user id in the URL and sends no body.
            var requestUri = string.Format("/v1.0/groups/{0}/members/{1}/$ref", groupGuid, userId);
            var graphUrl = new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment));
            Uri uri = new Uri(graphUrl, requestUri);

            var response = await _httpClientFactory.SendAsync(HttpMethod.Delete, uri, graphApiAccessToken.AccessToken);
            try
            {
                if (response.StatusCode == HttpStatusCode.NoContent)
                    return;

                var responseContent = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                // Request_ResourceNotFound is reported as NotInGroupException, for example when
                // the user is not a member of the group.
                checkResourceNotFoundGraphError<NotInGroupException>(responseContent);
                checkBadRequestGraphError<BadRequestException>(responseContent);
                throw createGenericGraphError(response.StatusCode, responseContent);
            }
            finally
            {
                response?.Dispose();
            }
        }

        public async Task AddOwner(string groupId, Guid? userId)
        {
            if (!userId.HasValue)
            {
                throw new ArgumentException("Cannot add user with Id null");
            }
            var graphApiAccessToken = PointAuthenticationContext.GetGraphApiAccessToken();
            // Same request shape as AddMember, but against the owners collection.
            var requestUri = "/v1.0/groups/" + groupId + "/owners/$ref";
            var graphUrl = new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment));
            Uri uri = new Uri(graphUrl, requestUri);

            var bodyString = string.Format("{{ \"@odata.id\": \"https://graph.microsoft.com/v1.0/directoryObjects/{0}\" }}", userId);
            var response = await _httpClientFactory.SendAsync(HttpMethod.Post, uri, graphApiAccessToken.AccessToken, JObject.Parse(bodyString));
            try
            {
                if (response.StatusCode == HttpStatusCode.NoContent)
                    return;

                var responseContent = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                // A duplicate owner reference is also reported as AlreadyInGroupException, so
                // callers catch one type for both members and owners.
                checkReferenceExistsGraphError<AlreadyInGroupException>(responseContent);
                checkBadRequestGraphError<BadRequestException>(responseContent);
                throw createGenericGraphError(response.StatusCode, responseContent);
            }
            finally
            {
                response?.Dispose();
            }
        }

        public async Task RemoveOwner(string groupId, Guid? userId)
        {
            if (!userId.HasValue)
            {
                throw new ArgumentException("Cannot remove user with Id null");
            }
            var graphApiAccessToken = PointAuthenticationContext.GetGraphApiAccessToken();
            // Removes the owner link, not the user, by deleting the $ref under owners/{userId}.
            var requestUri = string.Format("/v1.0/groups/{0}/owners/{1}/$ref", groupId, userId);
            var graphUrl = new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment));
            Uri uri = new Uri(graphUrl, requestUri);

            var response = await _httpClientFactory.SendAsync(HttpMethod.Delete, uri, graphApiAccessToken.AccessToken);
            try
            {
                if (response.StatusCode == HttpStatusCode.NoContent)
                    return;

                var responseContent = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                // A Request_ResourceNotFound error here means the user is not an owner, and it
                // surfaces as NotInGroupException.
                checkResourceNotFoundGraphError<NotInGroupException>(responseContent);
                checkBadRequestGraphError<BadRequestException>(responseContent);
                throw createGenericGraphError(response.StatusCode, responseContent);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Groups are deleted one at a time in list order, and the first failure throws, so groups
        /// earlier in the list stay deleted and later ones are not attempted. An empty list sends
        /// nothing.
        /// </summary>
        public async Task DeleteGroups(List<string> ids)
        {
            foreach (string id in ids)
            {
                // A token is requested for every id instead of once before the loop.
                var graphApiAccessToken = PointAuthenticationContext.GetGraphApiAccessToken();
                var requestUri = "/v1.0/groups/" + id;
                var graphUrl = new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment));
                Uri uri = new Uri(graphUrl, requestUri);

                var response = await _httpClientFactory.SendAsync(HttpMethod.Delete, uri, graphApiAccessToken.AccessToken);
                try
                {
                    // continue skips the parse and goes to the next id; the finally block still
                    // disposes the response.
                    if (response.StatusCode == HttpStatusCode.NoContent)
                        continue;

                    var responseContent = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                    // Unlike the member methods, no typed checks run here: every failure becomes a
                    // plain GraphException carrying Graph's message.
                    throw new GraphException(responseContent["error"]["message"].ToString());
                }
                finally
                {
                    response?.Dispose();
                }
            }
        }

        /// <summary>
        /// Restores each soft-deleted item through the deletedItems endpoint, in order, stopping at
        /// the first failure just as DeleteGroups does.
        /// </summary>
        public async Task RestoreGroups(List<string> ids)
        {
            foreach (string id in ids)
            {
                var graphApiAccessToken = PointAuthenticationContext.GetGraphApiAccessToken();
                var requestUri = "/v1.0/directory/deletedItems/" + id + "/restore";
                var graphUrl = new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment));
                Uri uri = new Uri(graphUrl, requestUri);

                // The POST carries no body; only the id in the path selects what is restored.
                var response = await _httpClientFactory.SendAsync(HttpMethod.Post, uri, graphApiAccessToken.AccessToken);
                try
                {
                    // Restore treats 200 OK as success, unlike the deletes, which expect 204.
                    if (response.StatusCode == HttpStatusCode.OK)
                        continue;

                    var responseContent = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                    throw new GraphException(responseContent["error"]["message"].ToString());
                }
                finally
                {
                    response?.Dispose();
                }
            }
        }

        public async Task UpdateGroup(string groupId, Group newGroupProperties)
        {
            // A null properties object throws before any request is made. Which fields change
            // depends on what is set on newGroupProperties.
            if(newGroupProperties == null)
            {
                throw new ArgumentException("Cannot update group without new properties");
            }

            // Uses the Graph SDK client instead of a hand-built REST call, and wraps the SDK call
            // in the base class's executeRequestAsync.
            await executeRequestAsync(() => _graphServiceClient.Groups[$"{groupId}"].Request().UpdateAsync(newGroupProperties));
        }

        /// <summary>
        /// Archives the specified Team to make it read-only.
        /// No actions can be performed on the members of the team when archived.
        /// Teams and channels that are archived will be set to a read-only state.
        /// </summary>
        /// <param name="teamId">Team Id</param>
        /// <param name="pointAuthenticationContext">Custom AuthenticationContext</param>
        public async Task ArchiveTeam(string teamId, IPointAuthenticationContext pointAuthenticationContext = null)
        {
            // With no context passed, the instance's own context is used, so the token may come
            // from a different identity than the one the class was built with.
            if(pointAuthenticationContext == null)
            {
                pointAuthenticationContext = PointAuthenticationContext;
            }

            // The token comes from the chosen context, while the endpoint below is always taken
            // from the instance context's Azure environment.
            var graphApiAccessToken = pointAuthenticationContext.GetGraphApiAccessToken();
            var requestUri = "/v1.0/teams/" + teamId + "/archive";
            var graphUrl = new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment));
            Uri uri = new Uri(graphUrl, requestUri);

            HttpResponseMessage response = await _httpClientFactory.SendAsync(HttpMethod.Post, uri, graphApiAccessToken.AccessToken);
            try
            {
                // Archiving is asynchronous on the Graph side, so 202 Accepted counts as success,
                // not 204.
                if (response.StatusCode == HttpStatusCode.Accepted)
                    return;

                var responseContent = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                // Archive errors get no reference-exists or not-found check, only the bad-request
                // check before the generic error.
                checkBadRequestGraphError<BadRequestException>(responseContent);
                throw createGenericGraphError(response.StatusCode, responseContent);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Unarchive Unarchives a Team and make it writable for members.
        /// All the users who are members of the group before archive will still be members of the group soon after the group is unarchived.
        /// If users were removed from the group after the archival, they will still remain removed upon unarchive.
        /// </summary>
        /// <param name="teamId">TeamId</param>
        /// <param name="pointAuthenticationContext">Custom AuthenticationContext</param>
        public async Task UnarchiveTeam(string teamId, IPointAuthenticationContext pointAuthenticationContext = null)
        {
            // Falls back to the instance context exactly as ArchiveTeam does.
            if (pointAuthenticationContext == null)
            {
                pointAuthenticationContext = PointAuthenticationContext;
            }
            var graphApiAccessToken = pointAuthenticationContext.GetGraphApiAccessToken();
            var requestUri = "/v1.0/teams/" + teamId + "/unarchive";
            var graphUrl = new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment));
            Uri uri = new Uri(graphUrl, requestUri);

            HttpResponseMessage response = await _httpClientFactory.SendAsync(HttpMethod.Post, uri, graphApiAccessToken.AccessToken);
            try
            {
                // As with archive, only 202 Accepted ends the call successfully.
                if (response.StatusCode == HttpStatusCode.Accepted)
                    return;

                var responseContent = JObject.Parse(response.Content.ReadAsStringAsync().Result);
                checkBadRequestGraphError<BadRequestException>(responseContent);
                throw createGenericGraphError(response.StatusCode, responseContent);
            }
            finally
            {
                response?.Dispose();
            }
        }

        /// <summary>
        /// Check HTTP Request Body content for a JSON body containing error message of "One or more added object references already exist for the following modified properties:" then this indicates tge reference exists
        /// </summary>
        /// <typeparam name="ReferenceAlreadyExistsExceptionType">ReferenceAlreadyExistsException Type</typeparam>
        /// <param name="response">HTTP Request Body content to check</param>
        /// <exception cref="ReferenceAlreadyExistsExceptionType">Throws the provided ReferenceAlreadyExistsExceptionType if the error details indicate that the reference already exists.</exception>
        private void checkReferenceExistsGraphError<ReferenceAlreadyExistsExceptionType>(JObject response) where ReferenceAlreadyExistsExceptionType : Exception
        {
            // The message is read before the test, so an error body without error.message fails
            // here before any typed exception is created.
            string responseContentString = response["error"]["message"].ToString();

            // This is a substring match on Graph's English message text, so any other wording
            // falls through to the next check. Activator needs the exception type to have a public
            // constructor that takes a single string, which every type above has.
            if (responseContentString.Contains("One or more added object references already exist for the following modified properties:"))
                throw (ReferenceAlreadyExistsExceptionType)Activator.CreateInstance(typeof(ReferenceAlreadyExistsExceptionType), responseContentString);
        }

        /// <summary>
        /// Check HTTP Request Body content for a JSON body containing error message of Request_ResourceNotFound then this indicates that the resource being updated cannot be resolved because it does not exist.
        /// </summary>
        /// <typeparam name="ResourceNotFoundExceptionType">ResourceNotFoundException Type</typeparam>
        /// <param name="response">HTTP Request Body content to check</param>
        /// <exception cref="ResourceNotFoundExceptionType">Throws the provided ResourceNotFoundExceptionType if the error details indicate that the resource cannot be resolved because it does not exist.</exception>
        private void checkResourceNotFoundGraphError<ResourceNotFoundExceptionType>(JObject response) where ResourceNotFoundExceptionType : Exception
        {
            // The message becomes the typed exception's text, while the code field alone decides
            // whether to throw.
            string responseContentString = response["error"]["message"].ToString();

            // Compared exactly and case-sensitively, so a code that differs only in case does not
            // match and returns without throwing.
            if (string.Equals(response["error"]["code"].ToString(), "Request_ResourceNotFound", StringComparison.InvariantCulture))
                throw (ResourceNotFoundExceptionType)Activator.CreateInstance(typeof(ResourceNotFoundExceptionType), responseContentString);
        }

        /// <summary>
        /// Check HTTP Request Body content for a JSON body containing error message of Request_BadRequest then this indicates that the request is malformed or incorrect.
        /// </summary>
        /// <typeparam name="BadRequestExceptionType">BadRequestException Type</typeparam>
        /// <param name="response">HTTP Request Body content to check</param>
        /// <exception cref="BadRequestExceptionType">Throws the provided BadRequestExceptionType if the error details indicate that the request is malformed or incorrect.</exception>
        private void checkBadRequestGraphError<BadRequestExceptionType>(JObject response) where BadRequestExceptionType : Exception
        {
            // Both message and code must be present in the error object, since each is read with
            // ToString.
            string responseContentString = response["error"]["message"].ToString();

            // On a mismatch the method returns quietly, so the caller moves on to the next check
            // or the generic error.
            if (string.Equals(response["error"]["code"].ToString(), "Request_BadRequest", StringComparison.InvariantCulture))
                throw (BadRequestExceptionType)Activator.CreateInstance(typeof(BadRequestExceptionType), responseContentString);
        }

        /// <summary>
        /// Although typed to return an Exception, it throws the GraphException itself, so the throw
        /// at each call site is reached only through this method's own throw.
        /// </summary>
        private Exception createGenericGraphError(HttpStatusCode statusCode, JObject response)
        {
            var errorMessage = response["error"]["message"].ToString();
            // When Graph sends an empty message, the text is built from the status and the full
            // JSON, for example Status: Forbidden followed by the body on its own line.
            if (string.IsNullOrEmpty(errorMessage))
                errorMessage = "An unknown error occured while performing the action.\r\nStatus: " + statusCode.ToString() + "\r\nContent: " + response;

            throw new GraphException(errorMessage);
        }

        /// <summary>
        /// Prefixes "beta" to the Uri's string form, so a relative Uri of /groups/x becomes the
        /// request path beta/groups/x, which is resolved against the client's base address.
        /// </summary>
        private async Task<string> getHeaderResponse(HttpClient client, Uri responseHeaderUri)
        {
            using (HttpResponseMessage getHeaderResponse = await client.GetAsync($"beta{responseHeaderUri}"))
            {
                // Any status other than 200 throws a GraphException with Graph's error message.
                // The using block still disposes the response.
                if (getHeaderResponse.StatusCode != HttpStatusCode.OK)
                    throw new GraphException(JObject.Parse(getHeaderResponse.Content.ReadAsStringAsync().Result)["error"]["message"].ToString());

                // On success the raw body is returned as a string for the caller to parse.
                return await getHeaderResponse.Content.ReadAsStringAsync();
            }
        }
    }
}
