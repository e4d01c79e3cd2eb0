using Microsoft.Graph;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils
{
    public static class GraphRequestExtensions
    {
        /// <summary>
        /// Sends the request with the given User-Agent; a null or empty agent leaves it as it is.
        /// </summary>
        public static T WithUserAgent<T>(this T request, string userAgent) where T : IBaseRequest
        {
            if (!string.IsNullOrEmpty(userAgent))
                request.Headers.Add(new HeaderOption("User-Agent", userAgent));
            return request;
        }
    }
}
