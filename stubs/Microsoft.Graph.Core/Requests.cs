// Stand-in for Microsoft.Graph.Core 2.x (not served here; the README names it): the request and
// request-builder bases that Microsoft.Graph 4's generated requests derive from. A request builds
// its URL with its query options, adds its headers, is authenticated by the client's
// IAuthenticationProvider, is sent by the client's IHttpProvider and (de)serializes its bodies
// with the provider's serializer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    public enum HttpMethods
    {
        GET,
        POST,
        PATCH,
        PUT,
        DELETE
    }

    public abstract class Option
    {
        protected Option(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }

    public class HeaderOption : Option
    {
        public HeaderOption(string name, string value) : base(name, value)
        {
        }
    }

    public class QueryOption : Option
    {
        public QueryOption(string name, string value) : base(name, value)
        {
        }
    }

    public interface IBaseRequest
    {
        string ContentType { get; set; }

        IList<HeaderOption> Headers { get; }

        IBaseClient Client { get; }

        HttpMethods Method { get; }

        string RequestUrl { get; }

        IList<QueryOption> QueryOptions { get; }

        HttpRequestMessage GetHttpRequestMessage();
    }

    public class BaseRequest : IBaseRequest
    {
        public BaseRequest(string requestUrl, IBaseClient client, IEnumerable<Option> options = null)
        {
            Client = client;
            Headers = new List<HeaderOption>();
            QueryOptions = new List<QueryOption>();
            Method = HttpMethods.GET;

            // A URL that already has a query (a next-page link) keeps its options as they are written.
            int queryStart = requestUrl.IndexOf('?');
            RequestUrl = queryStart < 0 ? requestUrl : requestUrl.Substring(0, queryStart);
            if (queryStart >= 0)
            {
                foreach (string pair in requestUrl.Substring(queryStart + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int equals = pair.IndexOf('=');
                    QueryOptions.Add(equals < 0
                        ? new QueryOption(pair, string.Empty)
                        : new QueryOption(pair.Substring(0, equals), pair.Substring(equals + 1)));
                }
            }

            if (options != null)
            {
                foreach (Option option in options)
                {
                    if (option is HeaderOption header)
                        Headers.Add(header);
                    else if (option is QueryOption query)
                        QueryOptions.Add(query);
                }
            }
        }

        public string ContentType { get; set; }

        public IList<HeaderOption> Headers { get; }

        public IBaseClient Client { get; }

        public HttpMethods Method { get; set; }

        public string RequestUrl { get; private set; }

        public IList<QueryOption> QueryOptions { get; }

        public async Task SendAsync(object serializableObject, CancellationToken cancellationToken, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            using (await SendRequestAsync(serializableObject, cancellationToken, completionOption).ConfigureAwait(false))
            {
            }
        }

        public async Task<T> SendAsync<T>(object serializableObject, CancellationToken cancellationToken, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            using (HttpResponseMessage response = await SendRequestAsync(serializableObject, cancellationToken, completionOption).ConfigureAwait(false))
            {
                return await DeserializeAsync<T>(response).ConfigureAwait(false);
            }
        }

        public async Task<T> SendMultiPartAsync<T>(MultipartContent multipartContent, CancellationToken cancellationToken, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            using (HttpRequestMessage request = GetHttpRequestMessage())
            {
                request.Content = multipartContent;
                using (HttpResponseMessage response = await SendRequestAsync(request, cancellationToken, completionOption).ConfigureAwait(false))
                {
                    return await DeserializeAsync<T>(response).ConfigureAwait(false);
                }
            }
        }

        public async Task<Stream> SendStreamRequestAsync(object serializableObject, CancellationToken cancellationToken, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            HttpResponseMessage response = await SendRequestAsync(serializableObject, cancellationToken, completionOption).ConfigureAwait(false);
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public async Task<GraphResponse> SendAsyncWithGraphResponse(object serializableObject, CancellationToken cancellationToken, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            return new GraphResponse(await SendRequestAsync(serializableObject, cancellationToken, completionOption).ConfigureAwait(false));
        }

        public async Task<GraphResponse<T>> SendAsyncWithGraphResponse<T>(object serializableObject, CancellationToken cancellationToken, HttpCompletionOption completionOption = HttpCompletionOption.ResponseContentRead)
        {
            return new GraphResponse<T>(await SendRequestAsync(serializableObject, cancellationToken, completionOption).ConfigureAwait(false));
        }

        public HttpRequestMessage GetHttpRequestMessage()
        {
            string query = string.Join("&", QueryOptions.Select(option => option.Name + "=" + option.Value));
            var request = new HttpRequestMessage(new HttpMethod(Method.ToString()),
                query.Length == 0 ? RequestUrl : RequestUrl + "?" + query);
            foreach (HeaderOption header in Headers)
                request.Headers.TryAddWithoutValidation(header.Name, header.Value);
            return request;
        }

        public void AppendSegmentToRequestUrl(string urlSegment)
        {
            RequestUrl = RequestUrl + "/" + urlSegment;
        }

        private async Task<HttpResponseMessage> SendRequestAsync(object serializableObject, CancellationToken cancellationToken, HttpCompletionOption completionOption)
        {
            using (HttpRequestMessage request = GetHttpRequestMessage())
            {
                if (serializableObject != null)
                {
                    if (serializableObject is Stream stream)
                        request.Content = new StreamContent(stream);
                    else
                        request.Content = new StringContent(Client.HttpProvider.Serializer.SerializeObject(serializableObject), Encoding.UTF8);
                    request.Content.Headers.ContentType = System.Net.Http.Headers.MediaTypeHeaderValue.Parse(
                        ContentType ?? (serializableObject is Stream ? "application/octet-stream" : "application/json"));
                }

                return await SendRequestAsync(request, cancellationToken, completionOption).ConfigureAwait(false);
            }
        }

        private async Task<HttpResponseMessage> SendRequestAsync(HttpRequestMessage request, CancellationToken cancellationToken, HttpCompletionOption completionOption)
        {
            if (string.IsNullOrEmpty(RequestUrl))
                throw new ServiceException(new Error { Code = "invalidRequest", Message = "Request URL is required to send a request." });

            if (Client.AuthenticationProvider != null)
                await Client.AuthenticationProvider.AuthenticateRequestAsync(request).ConfigureAwait(false);

            return await Client.HttpProvider.SendAsync(request, completionOption, cancellationToken).ConfigureAwait(false);
        }

        private async Task<T> DeserializeAsync<T>(HttpResponseMessage response)
        {
            if (response.Content == null)
                return default(T);
            string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            return Client.HttpProvider.Serializer.DeserializeObject<T>(body);
        }
    }

    /// <summary>The response of a request, for callers that read it themselves.</summary>
    public class GraphResponse : IDisposable
    {
        internal GraphResponse(HttpResponseMessage httpResponseMessage)
        {
            HttpResponseMessage = httpResponseMessage;
        }

        /// <summary>
        /// Callers get only Dispose from this stub's GraphResponse because the message is internal,
        /// whereas the library's GraphResponse also exposes the status code, headers and content,
        /// and its GraphResponse&lt;T&gt; can deserialize the body.
        /// </summary>
        internal HttpResponseMessage HttpResponseMessage { get; }

        public void Dispose()
        {
            HttpResponseMessage.Dispose();
        }
    }

    public class GraphResponse<T> : GraphResponse
    {
        internal GraphResponse(HttpResponseMessage httpResponseMessage) : base(httpResponseMessage)
        {
        }
    }
}
