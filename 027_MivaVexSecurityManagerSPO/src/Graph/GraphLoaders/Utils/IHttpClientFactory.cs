/*
 * Builds and sends HTTP requests with a token string, retries, and helpers for retry delays.
 * SendAsync and CreateHttpRequestMessage each come in three forms: relative URL plus base address,
 * absolute Uri with HttpContent and optional headers, or absolute Uri with an arbitrary object as
 * content.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils
{
    public interface IHttpClientFactory
    {
        /// <summary>
        /// Every SendAsync form defaults retryCount to 5 and takes an optional cancellation token.
        /// </summary>
        Task<HttpResponseMessage> SendAsync(
            HttpMethod method,
            string relativeUrl,
            string token,
            string baseAddress,
            HttpContent content = null,
            int retryCount = 5,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<HttpResponseMessage> SendAsync(
            HttpMethod method,
            System.Uri requestUri,
            string token,
            HttpContent content = null,
            List<KeyValuePair<string, string>> customRequestHeaders = null,
            int retryCount = 5,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// rawContent has no default, so a call without content binds to the HttpContent form
        /// above; an HttpContent argument also binds there, being more specific than object.
        /// </summary>
        Task<HttpResponseMessage> SendAsync(
            HttpMethod method,
            System.Uri requestUri,
            string token,
            object rawContent,
            List<KeyValuePair<string, string>> customRequestHeaders = null,
            int retryCount = 5,
            CancellationToken cancellationToken = default(CancellationToken));

        HttpRequestMessage CreateHttpRequestMessage(
            HttpMethod method,
            string relativeUrl,
            string token,
            string baseAddress,
            HttpContent content = null);

        HttpRequestMessage CreateHttpRequestMessage(
            HttpMethod method,
            System.Uri requestUri,
            string token,
            HttpContent content = null,
            List<KeyValuePair<string, string>> customRequestHeaders = null);

        HttpRequestMessage CreateHttpRequestMessage(
            HttpMethod method,
            System.Uri requestUri,
            string token,
            object content = null,
            List<KeyValuePair<string, string>> customRequestHeaders = null);

        /// <summary>
        /// Derives a retry wait from response headers; GetRetryAfterValueWithoutHeader derives one
        /// from the number of retries so far, for responses without that header.
        /// </summary>
        int GetRetryAfterValue(System.Net.Http.Headers.HttpResponseHeaders headers);

        int GetRetryAfterValueWithoutHeader(int timesRetried);
    }
}
