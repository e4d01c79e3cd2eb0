/*
 * Builds a GraphServiceClient for an authentication context; unless useBetaEndpoint is set, the
 * non-beta endpoint is used.
 */
using MivaVex.SecurityManager.SPO.Authentication;
using Microsoft.Graph;
using System.Net.Http;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils
{
    public interface IGraphServiceClientFactory
    {
        GraphServiceClient CreateGraphServiceClient(IPointAuthenticationContext pointAuthenticationContext, bool useBetaEndpoint = false);
    }
}
