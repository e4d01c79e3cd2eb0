/*
 * Delivers a Teams activity notification to one user through Microsoft Graph. Send builds a Graph
 * client whose authentication callback fetches a tenant token, and maps the template parameters.
 * It then posts the notification with a text topic. The topic's web URL is a Teams entity deep
 * link, which constructLink builds from the notification's DeepLink and the application
 * identifier.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.Graph;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TeamworkActivityTopicSource = Microsoft.Graph.TeamworkActivityTopicSource;

namespace MivaVex.Point.Notifications.Infrastructure.Clients.TeamNotifications
{
    class TeamsNotificationsClient : ITeamsNotificationsClient
    {
        /// <summary>
        /// Camel-casing and dropping nulls make the context value carry subEntityId, plus
        /// subEntityLabel only when one is present.
        /// </summary>
        private static readonly JsonSerializerSettings _deepLinkJsonSerializerSettings =
            new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                NullValueHandling = NullValueHandling.Ignore
            };

        private readonly ITeamsAppIdentityContext _teamsAppContext;

        public TeamsNotificationsClient(ITeamsAppIdentityContext teamsAppContext)
        {
            _teamsAppContext = teamsAppContext;
        }

        public async Task Send(MicrosoftTeamsNotificationInfo notification)
        {
            string teamsApplicationIdentifier = _teamsAppContext.GetTeamsApplicationIdentifier();

            // A new Graph client is built on every call. Its callback runs when the request is
            // sent, so the bearer token is obtained for the notification's own tenant at send
            // time.
            GraphServiceClient graphServiceClient =
                new GraphServiceClient(
                    new DelegateAuthenticationProvider(
                        request =>
                        {
                            string authenticationHeaderValue = _teamsAppContext.GetAccessToken(notification.TenantAadId);
                            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authenticationHeaderValue);

                            return Task.CompletedTask;
                        }));

            // Each dictionary entry becomes a Graph name/value pair.
            var templateParameters = notification.ParameterValues.Select(x => new Microsoft.Graph.KeyValuePair
                {
                    Name = x.Key,
                    Value = x.Value
                })
                .ToList();

            // The recipient is addressed by the string form of its directory Guid.
            await graphServiceClient
                .Users[notification.RecipientAadId.ToString()]
                .Teamwork
                .SendActivityNotification(new TeamworkActivityTopic
                    {
                        Source = TeamworkActivityTopicSource.Text,
                        Value = notification.Topic.Value,
                        WebUrl = constructLink(notification.DeepLink, teamsApplicationIdentifier)
                    },
                    notification.ActivityType,
                    null,
                    new ItemBody {Content = notification.PreviewText},
                    templateParameters)
                .Request()
                .PostAsync();
        }

        private string constructLink(Core.Notification.NotificationContent.MicrosoftTeams.DeepLinkParams deepLinkParams, string teamsAppIdentifier)
        {
            var linkBuilder = new System.Text.StringBuilder();

            linkBuilder.Append("https://teams.microsoft.com/l/entity/")
                .Append(teamsAppIdentifier)
                .Append('/')
                .Append(deepLinkParams.EntityId);

            Dictionary<string, string> queryParameters = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(deepLinkParams.EntityLabel))
            {
                queryParameters["entityLabel"] = deepLinkParams.EntityLabel;
            }

            // Without a SubEntityId, no context is written, even if SubEntityLabel is set.
            if (!string.IsNullOrEmpty(deepLinkParams.SubEntityId))
            {
                var obj = new
                {
                    SubEntityId = deepLinkParams.SubEntityId,
                    SubEntityLabel = string.IsNullOrEmpty(deepLinkParams.SubEntityLabel) ? default(string) : deepLinkParams.SubEntityLabel
                };

                var value = JsonConvert.SerializeObject(obj, Formatting.None, _deepLinkJsonSerializerSettings);

                queryParameters["context"] = value;
            }

            if (queryParameters.Any())
            {
                linkBuilder.Append('?');

                // Only values are escaped, since the keys are fixed literals.
                var queryString = string.Join("&", queryParameters.Select(x => x.Key + '=' + System.Uri.EscapeDataString(x.Value)));

                linkBuilder.Append(queryString);
            }

            return linkBuilder.ToString();
        }
    }
}
