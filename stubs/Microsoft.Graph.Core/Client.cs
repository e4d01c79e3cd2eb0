// Stand-in for Microsoft.Graph.Core 2.x (not served here; the README names it): the client base
// that GraphServiceClient derives from, the HTTP provider that sends requests and the JSON
// serializer (System.Text.Json, as Graph 4's models expect).
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public interface IBaseClient
    {
        IAuthenticationProvider AuthenticationProvider { get; }

        string BaseUrl { get; }

        IHttpProvider HttpProvider { get; }
    }

    public class BaseClient : IBaseClient
    {
        public BaseClient(string baseUrl, IAuthenticationProvider authenticationProvider, IHttpProvider httpProvider = null)
        {
            BaseUrl = baseUrl?.TrimEnd('/');
            AuthenticationProvider = authenticationProvider;
            // The HttpClient made here has no handlers, and the HttpProvider is never given the
            // authentication provider. Graph Core instead builds its default client with
            // authentication, retry, redirect and compression handlers.
            HttpProvider = httpProvider ?? new HttpProvider(new HttpClient(), new Serializer());
        }

        /// <summary>The given client sends as it is; its own handlers authenticate.</summary>
        public BaseClient(string baseUrl, HttpClient httpClient)
        {
            BaseUrl = baseUrl?.TrimEnd('/');
            HttpProvider = new HttpProvider(httpClient, new Serializer());
        }

        public IAuthenticationProvider AuthenticationProvider { get; }

        public string BaseUrl { get; }

        public IHttpProvider HttpProvider { get; }
    }

    public interface IHttpProvider
    {
        ISerializer Serializer { get; }

        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Sends through an HttpClient; a response that is not a success becomes a ServiceException
    /// carrying the service's error, the status code, the headers and the raw body.
    /// </summary>
    internal class HttpProvider : IHttpProvider
    {
        private readonly HttpClient _httpClient;

        internal HttpProvider(HttpClient httpClient, ISerializer serializer)
        {
            _httpClient = httpClient;
            Serializer = serializer;
        }

        public ISerializer Serializer { get; }

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completionOption, CancellationToken cancellationToken)
        {
            HttpResponseMessage response = await _httpClient.SendAsync(request, completionOption, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
                return response;

            using (response)
            {
                string body = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                Error error = null;
                try
                {
                    if (!string.IsNullOrWhiteSpace(body))
                        error = Serializer.DeserializeObject<ErrorResponse>(body)?.Error;
                }
                catch (JsonException)
                {
                }

                throw new ServiceException(
                    error ?? new Error { Code = "generalException", Message = "Unexpected exception returned from the service." },
                    response.Headers, response.StatusCode);
            }
        }
    }

    public interface ISerializer
    {
        T DeserializeObject<T>(string inputString);

        string SerializeObject(object serializeableObject);
    }

    internal class Serializer : ISerializer
    {
        internal static readonly JsonSerializerOptions DefaultOptions = CreateOptions();

        private static JsonSerializerOptions CreateOptions()
        {
            var options = new JsonSerializerOptions
            {
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
                PropertyNameCaseInsensitive = true
            };
            options.Converters.Add(new JsonStringEnumConverter(JsonNamingPolicy.CamelCase));
            return options;
        }

        public T DeserializeObject<T>(string inputString)
        {
            if (string.IsNullOrEmpty(inputString))
                return default(T);
            return JsonSerializer.Deserialize<T>(inputString, DefaultOptions);
        }

        public string SerializeObject(object serializeableObject)
        {
            if (serializeableObject == null)
                return null;
            return JsonSerializer.Serialize(serializeableObject, serializeableObject.GetType(), DefaultOptions);
        }
    }
}
