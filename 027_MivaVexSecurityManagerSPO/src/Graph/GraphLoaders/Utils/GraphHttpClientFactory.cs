/*
 * Sends requests with a bearer token through one lazily created HttpClient for each factory, and
 * retries them while the server answers 429 or 503. Each public SendAsync builds a request with
 * CreateHttpRequestMessage and hands it to a recursive send method. While retries remain, that
 * method waits GetRetryAfterValue milliseconds, logs a warning and sends a new request message,
 * because HttpClient will not send the same message twice. A request body is either serialized
 * from an object to JSON or copied into a buffer for each attempt. When retries run out, the last
 * throttled response is logged and returned, not thrown.
 */
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils
{
    /// <summary>
    /// This implementation is based off GraphHttpClientFactory of the OfficeDevPnP project
    /// To support throttling we needed to create a http client that can parse a Http Request
    /// instead of a url.
    /// </summary>
    public class GraphHttpClientFactory : IHttpClientFactory
    {
        /// <summary>
        /// Read only when the shared client is first built, so changing it later does not affect a
        /// client this factory already holds.
        /// </summary>
        public static string UserAgent { get; set; }

        /// <summary>
        /// The <see cref="HttpClient">HttpClient</see> instance.
        /// </summary>
        private HttpClient _instance;

        /// <summary>
        /// The <see cref="HttpClient">HttpClient</see> lock.
        /// </summary>
        private readonly object _instanceLock = new object();

        /// <summary>
        /// Supplies the random jitter added to retry delays.
        /// </summary>
        private readonly Random _random = new Random();

        #region Private methods
        /// <summary>
        /// Gets and returns an instance of <see cref="HttpClient">HttpClient</see>.
        /// </summary>
        /// <returns>An <see cref="HttpClient">HttpClient</see> instance.</returns>
        private HttpClient createClient()
        {
            // The lock makes concurrent first calls create a single client, and every later call
            // returns that same instance.
            lock (_instanceLock)
            {
                if (_instance == null)
                {
                    _instance = new HttpClient();
                    // Added once to the default headers, so every request sent by this client
                    // carries it.
                    if (!string.IsNullOrEmpty(UserAgent))
                    {
                        _instance.DefaultRequestHeaders.Add("User-Agent", UserAgent);
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Returns a buffered copy of the content with its headers, so it can be sent again.
        /// </summary>
        private static async Task<HttpContent> cloneContentAsync(HttpContent content)
        {
            // Reads the whole body into bytes so the copy can still be sent after the original
            // content has been used by a send.
            var copy = new ByteArrayContent(await content.ReadAsByteArrayAsync().ConfigureAwait(false));
            foreach (var header in content.Headers)
            {
                // Copies content headers such as Content-Type as they are, without stopping on
                // values that fail validation.
                copy.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            return copy;
        }
        #endregion

        #region Implementation of IHttpClientFactory

        public Task<HttpResponseMessage> SendAsync(HttpMethod method, string relativeUrl, string token, string baseAddress, HttpContent content = null,
            int retryCount = 5, CancellationToken cancellationToken = default(CancellationToken))
        {
            // This message is sent first; on a retry, sendInternal builds a new message from its
            // method, URI, headers and buffered body.
            return sendInternal(CreateHttpRequestMessage(method, relativeUrl, token, baseAddress, content), retryCount, cancellationToken);
        }

        public Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri requestUri, string token, HttpContent content = null, List<KeyValuePair<string, string>> customRequestHeaders = null,
            int retryCount = 5, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Each attempt sends its own buffered copy of content, not the caller's instance.
            return sendInternalWithHttpContent(method, requestUri, token, content, customRequestHeaders, retryCount, cancellationToken);
        }

        /// <summary>
        /// Added since the Microsoft Graph might update values that contain the value null in the json object.
        ///
        /// These additional values must be stringified with the NullValueHandling Ignore property otherwise they will not be streamed to Microsoft Graph.
        /// </summary>
        public Task<HttpResponseMessage> SendAsync(HttpMethod method, Uri requestUri, string token, object rawContent, List<KeyValuePair<string, string>> customRequestHeaders = null,
            int retryCount = 5, CancellationToken cancellationToken = default(CancellationToken))
        {
            // rawContent is serialized to JSON again for every attempt, so this path needs no
            // buffering.
            return sendInternalWithRawContent(method, requestUri, token, rawContent, customRequestHeaders, retryCount, cancellationToken);
        }

        private async Task<HttpResponseMessage> sendInternalWithRawContent(HttpMethod method, Uri requestUri, string token, object rawContent,
            List<KeyValuePair<string, string>> customRequestHeaders, int retryCount, CancellationToken cancellationToken)
        {
            var client = createClient();
            // A new request is built on every call because the retry path calls this method again
            // instead of resending the old message.
            var request = CreateHttpRequestMessage(method, requestUri, token, rawContent, customRequestHeaders);
            var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            // 429 (Too Many Requests) and 503 are the only statuses that lead to a retry; any
            // other response returns at once.
            if (response != null && (response.StatusCode == (HttpStatusCode)429 || response.StatusCode == HttpStatusCode.ServiceUnavailable))
            {
                // With the default retryCount of 5, a request can be sent up to six times: the
                // first attempt at 5, then retries at 4, 3, 2, 1 and 0.
                if (retryCount > 0)
                {
                    if (Debugger.IsAttached)
                    {
                        Console.WriteLine($"\nRetry number:{retryCount} for request: {request.RequestUri.AbsolutePath}");
                    }

                    // For example, "Retry-After: 3" gives 3000 ms, and a missing or non-numeric
                    // header gives 2000 to 2999 ms.
                    var delay = GetRetryAfterValue(response.Headers);
                    var errMsg = $"Host: {request.RequestUri.Host}, URL: {request.RequestUri.AbsolutePath}, Remaining tries: {retryCount}";
                    // delay / 1000 is integer division, so a fallback delay of 2999 ms is logged
                    // as 2 seconds.
                    LogManager.WriteEntry($"Requests have been throttled! retrying after {(delay / 1000)} seconds. {errMsg}", EventLogEntryType.Warning, true);
                    await Task.Delay(delay);
                    return await sendInternalWithRawContent(method, requestUri, token, rawContent, customRequestHeaders, retryCount - 1, cancellationToken);
                }
            }

            // Only the attempt made at retryCount 0 logs the final failure. A negative retryCount
            // is neither retried nor logged.
            if (response != null && (response.StatusCode == (HttpStatusCode)429 || response.StatusCode == HttpStatusCode.ServiceUnavailable))
            {
                if (retryCount == 0)
                {
                    string errMsg =
                        $"Host: {request.RequestUri.Host}, URL: {request.RequestUri.AbsolutePath}, Remaining tries: {retryCount}";
                    LogManager.WriteEntry($"Requests have been throttled too many times! Request failed! {errMsg}", EventLogEntryType.Warning);
                }

            }

            // Returns the last response, which can still be a 429 or 503, so callers must check
            // the status.
            return response;
        }

        /// <summary>
        /// Same retry loop as the raw-content overload, but a buffered copy of the HttpContent
        /// instance is attached to every new request.
        /// </summary>
        private async Task<HttpResponseMessage> sendInternalWithHttpContent(HttpMethod method, Uri requestUri, string token, HttpContent content,
            List<KeyValuePair<string, string>> customRequestHeaders, int retryCount, CancellationToken cancellationToken)
        {
            var client = createClient();
            // A new buffered copy is taken from the caller's original content on each attempt.
            var request = CreateHttpRequestMessage(method, requestUri, token, content == null ? null : await cloneContentAsync(content), customRequestHeaders);
            var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            if (response != null && (response.StatusCode == (HttpStatusCode)429 || response.StatusCode == HttpStatusCode.ServiceUnavailable))
            {
                if (retryCount > 0)
                {
                    if (Debugger.IsAttached)
                    {
                        Console.WriteLine($"\nRetry number:{retryCount} for request: {request.RequestUri.AbsolutePath}");
                    }

                    var delay = GetRetryAfterValue(response.Headers);
                    var errMsg = $"Host: {request.RequestUri.Host}, URL: {request.RequestUri.AbsolutePath}, Remaining tries: {retryCount}";
                    LogManager.WriteEntry($"Requests have been throttled! retrying after {(delay / 1000)} seconds. {errMsg}", EventLogEntryType.Warning, true);
                    await Task.Delay(delay);
                    // Passes the original content, not the copy that was just sent, so the next
                    // attempt copies it again.
                    return await sendInternalWithHttpContent(method, requestUri, token, content, customRequestHeaders, retryCount - 1, cancellationToken);
                }
            }

            if (response != null && (response.StatusCode == (HttpStatusCode)429 || response.StatusCode == HttpStatusCode.ServiceUnavailable))
            {
                if (retryCount == 0)
                {
                    string errMsg =
                        $"Host: {request.RequestUri.Host}, URL: {request.RequestUri.AbsolutePath}, Remaining tries: {retryCount}";
                    LogManager.WriteEntry($"Requests have been throttled too many times! Request failed! {errMsg}", EventLogEntryType.Warning);
                }
            }
            return response;
        }

        private async Task<HttpResponseMessage> sendInternal(HttpRequestMessage request,
            int retryCount, CancellationToken cancellationToken)
        {
            var client = createClient();
            // The copy is taken before the first send because the send can use up the original
            // content.
            var retryContent = request.Content == null ? null : await cloneContentAsync(request.Content);
            var response = await client.SendAsync(request, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);

            if (response != null && (response.StatusCode == (HttpStatusCode)429 || response.StatusCode == HttpStatusCode.ServiceUnavailable))
            {
                if (retryCount > 0)
                {
                    var delay = GetRetryAfterValue(response.Headers);
                    var errMsg = $"Host: {request.RequestUri.Host}, URL: {request.RequestUri.AbsolutePath}, Remaining tries: {retryCount}";
                    LogManager.WriteEntry($"Requests have been throttled! retrying after {(delay / 1000)} seconds. {errMsg}", EventLogEntryType.Warning, true);
                    await Task.Delay(delay);
                    // Method, URI, content and headers are copied; the content is a buffered copy
                    // taken before the previous send.
                    var retryRequest = new HttpRequestMessage(request.Method, request.RequestUri) { Content = retryContent };
                    // Copies the request headers, including Authorization and any custom ones, so
                    // the retry is authenticated like the first attempt. Content headers travel
                    // with retryContent.
                    foreach (var header in request.Headers)
                    {
                        retryRequest.Headers.TryAddWithoutValidation(header.Key, header.Value);
                    }
                    // The recursive call buffers retryContent again before it sends, so each later
                    // attempt also has an unsent copy.
                    return await sendInternal(retryRequest, retryCount - 1, cancellationToken);
                }
            }

            if (response != null && (response.StatusCode == (HttpStatusCode)429 || response.StatusCode == HttpStatusCode.ServiceUnavailable))
            {
                if (retryCount == 0)
                {
                    string errMsg =
                        $"Host: {request.RequestUri.Host}, URL: {request.RequestUri.AbsolutePath}, Remaining tries: {retryCount}";
                    LogManager.WriteEntry($"Requests have been throttled too many times! Request failed! {errMsg}", EventLogEntryType.Warning);
                }

            }

            return response;
        }

        public void Empty()
        {
        }

        public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, string relativeUrl, string token, string baseAddress, HttpContent content = null)
        {
            // relativeUrl is resolved by standard URI rules. For example, base path /v1.0 with
            // "me" gives /me, but /v1.0/ gives /v1.0/me. content is typed HttpContent, so this
            // call binds to the overload that attaches it as is rather than serializing it.
            return CreateHttpRequestMessage(method, new Uri(new Uri(baseAddress), relativeUrl), token, content, null);
        }

        /// <summary>
        /// Any argument that is not typed HttpContent binds here and is serialized to JSON.
        /// </summary>
        public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, Uri requestUri, string token, object content = null, List<KeyValuePair<string, string>> customRequestHeaders = null)
        {
            var newRequest = new HttpRequestMessage(method, requestUri);
            // Authorization is set on each request, not on the shared client, so callers with
            // different tokens can share one client.
            newRequest.Headers.Add("Authorization", "Bearer " + token);

            if ((customRequestHeaders != null) && (customRequestHeaders != null))
            {
                // Headers.Add throws for content headers such as Content-Type and for malformed
                // values, so only request headers can be passed here.
                customRequestHeaders.ToList().ForEach(header => { newRequest.Headers.Add(header.Key, header.Value); });
            }

            if (content != null)
            {
                // NullValueHandling.Ignore leaves null properties out. For example, Name = "x"
                // with Owner = null serializes as {"Name":"x"}. The body is sent as UTF-8
                // application/json.
                newRequest.Content = new StringContent(JsonConvert.SerializeObject(content, Formatting.None, new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                }), Encoding.UTF8, "application/json");
            }

            return newRequest;
        }

        public HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, Uri requestUri, string token, HttpContent content = null, List<KeyValuePair<string, string>> customRequestHeaders = null)
        {
            var newRequest = new HttpRequestMessage(method, requestUri);
            newRequest.Headers.Add("Authorization", "Bearer " + token);

            if ((customRequestHeaders != null) && (customRequestHeaders != null))
            {
                customRequestHeaders.ToList().ForEach(header => { newRequest.Headers.Add(header.Key, header.Value); });
            }

            if (content != null)
            {
                // The instance is attached as given; the send helpers pass a buffered copy here.
                newRequest.Content = content;
            }

            return newRequest;
        }

        public int GetRetryAfterValue(System.Net.Http.Headers.HttpResponseHeaders headers)
        {
            if (headers != null)
            {
                // Only the delta-seconds form of Retry-After is used. An HTTP-date value fails to
                // parse and falls through to the fallback delay.
                if (headers.TryGetValues("Retry-After", out IEnumerable<string> headerValues))
                {
                    if (headerValues != null)
                    {
                        // Only the first header value is read; "5" gives 5000 ms.
                        if (int.TryParse(headerValues.First(), out var seconds))
                        {
                            return seconds * 1000;
                        }
                    }
                }
            }
            // Gives 2000 to 2999 ms, because Random.Next(1000) returns 0 to 999.
            return 2000 + _random.Next(1000);
        }


        public int GetRetryAfterValueWithoutHeader(int timesRetried)
        {
            // Exponential backoff: a timesRetried of 1 gives 10000–10999 ms, 2 gives 20000–20999
            // ms and 3 gives 40000–40999 ms. Zero or a negative count is treated as 1.
            return (int)(Math.Pow(2, ((timesRetried > 0 ? timesRetried : 1) - 1)) * 10 * 1000 + _random.Next(1000));
        }

        #endregion
    }
}
