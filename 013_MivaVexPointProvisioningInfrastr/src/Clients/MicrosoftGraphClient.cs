/*
 * Calls Microsoft Graph over HTTP to create groups, turn a group into a team, poll the team's
 * asynchronous creation operation until it ends, and check whether a group with a given mail
 * nickname exists. Each method gets a Graph access token from the inherited authentication
 * context, builds an absolute URI on the environment's Graph endpoint, and sends the request
 * through the base class's executeRequestAsync wrapper. CreateTeamFromGroup returns the team and
 * operation ids that ResolveAsyncTeamOperation needs, so callers use them in that order. Graph
 * errors surface as MicrosoftGraphClientException.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using System.Net.Http;
using System.Threading.Tasks;
using MivaVex.Point.Provisioning.Infrastructure.Clients;
using System.Text.RegularExpressions;

namespace MivaVex.Point.Provisioning.Infrastructure.Clients
{
  internal class MicrosoftGraphClient : GraphLoaderBase, IMicrosoftGraphClient
  {
    /// <summary>
    /// Used as the wait in seconds between status polls, not as a request timeout.
    /// </summary>
    private const int DefaultGraphApiTimeout = 30;
    /// <summary>
    /// The 404 retry limit: retryCount goes 0, 1, 2, 3 with a 30-second wait after each, and a 404
    /// at count 4 throws, so five requests span about two minutes.
    /// </summary>
    private const int DefaultRetryCount = 4;
    public MicrosoftGraphClient(
      IPointAuthenticationContext pointAuthenticationContext,
      IHttpClientFactory httpClientFactory,
      IGraphServiceClientFactory graphServiceClientFactory,
      bool useBetaEndpoint)
      : base(pointAuthenticationContext, httpClientFactory, graphServiceClientFactory, useBetaEndpoint)
    {
    }

    public async Task<(Guid GroupId, Guid OperationId)> CreateTeamFromGroup(CreateTeamFromGroupRequest teamFromGroupRequest)
    {
      var accessToken = PointAuthenticationContext.GetGraphApiAccessToken();
      var relativeUrl = $"/v1.0/teams";
      var uri = new Uri(
          new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment)),
          relativeUrl);
      var serializer = new JsonSerializer();
      // Request properties are written in camel case to match Graph's JSON field names, so a
      // property named DisplayName is sent as displayName.
      serializer.ContractResolver = new CamelCasePropertyNamesContractResolver();
      using (var response = await executeRequestAsync(() => _httpClientFactory.SendAsync(HttpMethod.Post, uri, accessToken.AccessToken, JObject.FromObject(teamFromGroupRequest, serializer), null, 5), 5))
      {
        // A 202 Accepted response carries no ids in its body; both ids are read from the Location
        // header.
        if (response.StatusCode == System.Net.HttpStatusCode.Accepted)
        {
          var location = response.Headers.Location.ToString();
          // Each pattern captures the 36 characters inside the quotes, which is the length of a
          // hyphenated GUID. If there is no match, the captured value is empty and the Guid
          // constructor throws FormatException.
          var teamId = new Guid(Regex.Match(location, @"\/teams\(\'((.){36})\'\)").Groups[1].Value);
          var operationId = new Guid(Regex.Match(location, @"\/operations\(\'((.){36})\'\)").Groups[1].Value);
          return (teamId, operationId);
        }

        // For any other status, the body is parsed as a Graph error object. A body that is not
        // JSON makes JObject.Parse throw before the exception below is raised.
        string responseString = await response.Content.ReadAsStringAsync();
        JObject returnedResponseContent = JObject.Parse(responseString);

        var errorMessage = returnedResponseContent["error"]?["message"]?.Value<string>();
        // Used when the body has no error.message.
        errorMessage ??= "Error happened while creating Microsoft Team";
        throw new MicrosoftGraphClientException(errorMessage);
      }
    }

    public async Task<Guid> CreateGroup(CreateO365GroupRequest groupRequest)
    {
      var accessToken = PointAuthenticationContext.GetGraphApiAccessToken();
      var relativeUrl = $"/v1.0/groups";
      var uri = new Uri(
          new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment)),
          relativeUrl);
      var serializer = new JsonSerializer();
      serializer.ContractResolver = new CamelCasePropertyNamesContractResolver();
      using (var response = await executeRequestAsync(() => _httpClientFactory.SendAsync(HttpMethod.Post, uri, accessToken.AccessToken, JObject.FromObject(groupRequest, serializer), null, 5), 5))
      {
        // The body is read before the status check because both the success path and the error
        // path need it.
        string responseString = await response.Content.ReadAsStringAsync();
        JObject responseObject = JObject.Parse(responseString);
        if (response.StatusCode == System.Net.HttpStatusCode.Created)
        {
          return new Guid(responseObject["id"].Value<string>());
        }

        var errorMessage = responseObject["error"]?["message"]?.Value<string>();
        // There is no fallback text here, so a missing error.message gives the exception a null
        // message.
        throw new MicrosoftGraphClientException(errorMessage);
      }
    }

    public Task ResolveAsyncTeamOperation(Guid teamId, Guid operationId)
    {
      // Polling starts with the 404 retry counter at zero.
      return innerResolveAsyncTeamOperation(teamId, operationId, 0);
    }

    private async Task innerResolveAsyncTeamOperation(Guid teamId, Guid operationId, int retryCount)
    {
      var accessToken = PointAuthenticationContext.GetGraphApiAccessToken();
      var relativeUrl = $"/v1.0/teams('{teamId}')/operations('{operationId}')";
      var uri = new Uri(
          new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment)),
          relativeUrl);
      using (var response = await executeRequestAsync(() => _httpClientFactory.SendAsync(HttpMethod.Get, uri, accessToken.AccessToken, null, null, 5), 5))
      {
        string responseString = await response.Content.ReadAsStringAsync();

        JObject responseObject = JObject.Parse(responseString);
        // A 404 is retried after a delay and does not fail at once. Once the limit is reached, the
        // raw body becomes the exception message.
        if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
        {
          if (retryCount >= DefaultRetryCount)
          {
            throw new MicrosoftGraphClientException(responseString);
          }

          await Task.Delay(TimeSpan.FromSeconds(DefaultGraphApiTimeout));
          await innerResolveAsyncTeamOperation(teamId, operationId, ++retryCount);
          return;
        }

        // Any other non-success status throws HttpRequestException before the body's status field
        // is read.
        response.EnsureSuccessStatusCode();
        var operationStatus = responseObject.GetValue("status").Value<string>();
        switch (operationStatus)
        {
          case "succeeded":
            return;
          case "inProgress":
          case "notStarted":
            await Task.Delay(TimeSpan.FromSeconds(DefaultGraphApiTimeout));
            // Re-entering through the public method resets the 404 counter. Polling repeats every
            // 30 seconds for as long as the status stays inProgress or notStarted.
            await this.ResolveAsyncTeamOperation(teamId, operationId);
            break;
          case "failed":
          default:
            // Both "failed" and any unrecognised status throw. The error object's JSON is used as
            // the message when it has content.
            var error = responseObject.GetValue("error");
            throw new MicrosoftGraphClientException(error.HasValues ? error.ToString() : "Error happend while resolving teamAsyncOperation");
        }
      }
    }

    public async Task<bool> GroupWithMailNicknameExists(string mailNickname)
    {
      var accessToken = PointAuthenticationContext.GetGraphApiAccessToken();
      var relativeUrl = $"/v1.0/groups";

      // A null nickname is treated as empty. Single quotes are doubled to follow OData
      // string-literal rules before URL escaping, so o'brien becomes o''brien.
      var escapedMailNickname = Uri.EscapeDataString((mailNickname ?? string.Empty).Replace("'", "''"));
      relativeUrl += "?$filter=mailNickname%20eq%20'" + escapedMailNickname + @"'&$count=true";

      var customHeaders = new List<KeyValuePair<string, string>>();
      // Graph requires ConsistencyLevel eventual for $count queries on directory objects.
      customHeaders.Add(new KeyValuePair<string, string>("ConsistencyLevel", "eventual"));
      var uri = new Uri(
          new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment)),
          relativeUrl);
      using (var response = await executeRequestAsync(() => _httpClientFactory.SendAsync(HttpMethod.Get, uri, accessToken.AccessToken, null, customHeaders, 5), 5))
      {
        response.EnsureSuccessStatusCode();
        var responseString = await response.Content.ReadAsStringAsync();
        var responseObject = JObject.Parse(responseString);

        // @odata.count is the total number of matches, so any count above zero means the nickname
        // is taken.
        return responseObject.GetValue("@odata.count").Value<int>() > 0;
      }
    }
  }

  [Serializable]
  public class MicrosoftGraphClientException : Exception
  {
    public MicrosoftGraphClientException(string message) : base(message)
    {
    }

    public MicrosoftGraphClientException(string message, Exception innerException) : base(message, innerException)
    {
    }
    /// <summary>
    /// Together with [Serializable], this constructor lets formatter-based serialization rebuild
    /// the exception.
    /// </summary>
    protected MicrosoftGraphClientException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

  }
}
