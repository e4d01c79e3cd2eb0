/*
 * Builds a Microsoft Graph SDK client for the context's Azure environment, aimed at either the
 * beta or the v1.0 endpoint. The delegate provider runs before each request. It gets a Graph
 * access token from the context at that moment and adds the optional User-Agent, so the client
 * never holds a fixed token.
 */
using Microsoft.Graph;
using MivaVex.SecurityManager.SPO.Authentication;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils
{
    public class GraphServiceClientFactory : IGraphServiceClientFactory
    {
        public static string UserAgent { get; set; }

        public GraphServiceClient CreateGraphServiceClient(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint = false)
        {
            string graphEndpoint = MicrosoftApiResources.GetGraphApiEndPoint(pointAuthenticationContext.AzureEnvironment);

            // The version path is appended to the endpoint string, so the endpoint X becomes
            // X/beta or X/v1.0.
            if (useBetaEndpoint)
            {
                graphEndpoint += "/beta";
            }
            else
            {
                graphEndpoint += "/v1.0";
            }

            var graphServiceClient = new GraphServiceClient(graphEndpoint,
                new DelegateAuthenticationProvider(request =>
                {
                    // UserAgent is read on each request, so a later change to the static value
                    // also reaches clients that already exist.
                    if (!string.IsNullOrEmpty(UserAgent))
                    {
                        request.Headers.Add("User-Agent", UserAgent);
                    }
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", pointAuthenticationContext.GetGraphApiAccessToken().AccessToken);
                    return Task.FromResult(0);
                }));

            return graphServiceClient;
        }
    }
}
