/*
 * Collects audit data from the Management Activity API at manage.office.com for one tenant. It
 * lists content blob URIs in one-day windows over the last six days and streams each blob to a
 * caller-supplied processor. It also checks the feed subscriptions, starting any that are missing,
 * and can stop all of them. Every request goes through buildHttpRequest, which adds a fresh access
 * token, and through executeRequestWrapperAsync, which turns HTTP timeouts into TimeoutException.
 * Retryable API failures are retried up to MaxRetryCount attempts, with a one-minute blocking
 * sleep between attempts, and all calls share one lazily created HttpClient.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Audit.Model;
using MivaVex.SecurityManager.SPO.Authentication;

namespace MivaVex.SecurityManager.Business.Audit
{
    /// <summary>
    /// Holds one HttpClient for its lifetime and must be disposed to release it. Calls that block
    /// with Thread.Sleep or .Result tie up the calling thread for the whole call.
    /// </summary>
    public class ManagementApiHelper : IDisposable
    {        
        /// <summary>
        /// Asked for a token on every request, so each retry and each page can get a current token.
        /// </summary>
        private readonly IPointAuthenticationContext _pointAuthenticationContext;
        /// <summary>
        /// Stays null until Client is first read; Dispose uses that to skip disposal when no
        /// request was ever made.
        /// </summary>
        private HttpClient _client;
        private readonly ManagementApiUrlBuilder _apiUrlBuilder;
        /// <summary>
        /// Milliseconds passed to Thread.Sleep between retry attempts.
        /// </summary>
        private const int Minute = 60000;
        /// <summary>
        /// Total attempts per operation, counting the first one, not extra retries.
        /// </summary>
        private const int MaxRetryCount = 3;
        /// <summary>
        /// Shared by every response parser in the class to deserialize straight from response
        /// streams.
        /// </summary>
        private readonly JsonSerializer _jsonSerializer;

        /// <summary>
        /// Http client is reused so we need to postpone its initialization
        /// </summary>
        private HttpClient Client
        {
            get
            {
                if (_client == null)
                {
                    _client = new HttpClient();
                    // When this five-minute limit is hit, HttpClient throws
                    // OperationCanceledException, which executeRequestWrapperAsync turns into
                    // TimeoutException.
                    _client.Timeout = TimeSpan.FromMinutes(5);
                    // All URL builder paths except blob URIs are relative and are resolved against
                    // this base in buildHttpRequest.
                    _client.BaseAddress = new Uri("https://manage.office.com");
                }
                return _client;
            }
        }

        /// <summary>
        /// Makes no network calls; the tenant id is only used to build request paths.
        /// </summary>
        public ManagementApiHelper(Guid tenantGuid, IPointAuthenticationContext pointAuthenticationContext)
        {            
            _pointAuthenticationContext = pointAuthenticationContext;
            _apiUrlBuilder = new ManagementApiUrlBuilder(tenantGuid);
            _jsonSerializer = new JsonSerializer() {Formatting = Formatting.Indented};
        }

        /// <summary>
        /// Retrieves content uri for all audit types
        /// collectionStartDate is inclusive
        /// collectionEndDate is exclusive
        /// </summary>
        public async Task<List<ContentApiResult>> GetContentUrisAsync(string auditType, DateTime? lastCollectedDate)
        {
            DateTime collectionStartDate;            
            var now = DateTime.UtcNow;
            var content = new List<ContentApiResult>();

            // Without a previous collection date, or with one older than six days, collection
            // starts six days back. Older data is never requested.
            if (!lastCollectedDate.HasValue)
            {
                collectionStartDate = DateTime.UtcNow.AddDays(-6);
            }
            else
            {
                collectionStartDate = lastCollectedDate.Value;
                if (collectionStartDate < DateTime.UtcNow.AddDays(-6))
                {
                    collectionStartDate = DateTime.UtcNow.AddDays(-6);// grab only last 6 days data
                }
            }                    

            // Walks forward in one-day windows, with the last one cut off at now. Example: if
            // lastCollectedDate is 2.5 days ago, the windows are [t, t+1d), [t+1d, t+2d) and
            // [t+2d, now), which makes three requests.
            while (collectionStartDate < now)
            {
                var collectionEndDate = collectionStartDate.AddDays(1);
                if (collectionEndDate > now)
                {
                    collectionEndDate = now;
                }

                // skip invalid collection time
                if (collectionStartDate >= collectionEndDate)
                    continue;

                // Windows are fetched one after another. If a window still fails after its
                // retries, the exception leaves this method and the results already gathered are
                // dropped.
                var content1DayData = await collectContentUrisInTimeAsync(auditType, collectionStartDate, collectionEndDate);
                content1DayData.ForEach(x =>
                {
                    // Every URI from a window, including those from later pages, is stamped with
                    // that window's bounds so callers know which range it came from.
                    x.StartTime = collectionStartDate;
                    x.EndTime = collectionEndDate;
                });
                content.AddRange(content1DayData);
                
                // move to next 1day collection time range
                collectionStartDate = collectionStartDate.AddDays(1);
            }

            return content;
        }

        private async Task<List<ContentApiResult>> collectContentUrisInTimeAsync(string auditType, DateTime startTime, DateTime endTime)
        {            
            var contentUrisUrl = _apiUrlBuilder.GetContentUrisUrl(auditType);           
            // The colons are quoted literals, so the output always uses ':' whatever the culture's
            // time separator is. There is no time zone suffix.
            var url = $"{contentUrisUrl}&startTime={startTime:yyyy-MM-dd HH':'mm':'ss}&endTime={endTime:yyyy-MM-dd HH':'mm':'ss}";
            return await getContentUrisWithRetryAsync(url);
        }

        /// <summary>
        /// Used both for a window's first page and, recursively from getContentUrisAsync, for each
        /// NextPageUri. That gives every page its own set of attempts.
        /// </summary>
        private async Task<List<ContentApiResult>> getContentUrisWithRetryAsync(string uri, int retryCount = 0)
        {
            if (retryCount == MaxRetryCount)
            {
                return new List<ContentApiResult>();
            }
            try
            {
                return await getContentUrisAsync(uri);
            }
            catch (ManagementApiRetryableException e)
            {
                // MaxRetryCount = 3 means at most three attempts, with a one-minute blocking sleep
                // between them, so about two minutes of waiting in all. After the last failure the
                // exception is rethrown.
                if (retryCount + 1 == MaxRetryCount)
                {
                    LogManager.WriteException(e, "Unable to read content URIs.");
                    throw;
                }
                // Blocks the current thread for the whole minute rather than yielding it.
                System.Threading.Thread.Sleep(Minute);
                return await getContentUrisWithRetryAsync(uri, retryCount + 1);
            }
            catch (Exception e)
            {
                LogManager.WriteException(e, "Unable to read content URIs.");
                throw;
            }
        }

        /// <summary>
        /// Reads one page of content URIs and, through the NextPageUri header, every later page.
        /// The response stays open while the later pages are fetched.
        /// </summary>
        private async Task<List<ContentApiResult>> getContentUrisAsync(string uri)
        {
            var result = new List<ContentApiResult>();
            await executeRequestWrapperAsync(async cancellationToken =>
            {
                // A new HttpRequestMessage is built for every send, because a request message
                // cannot be sent twice. This is also what lets retries and pages reuse
                // buildHttpRequest.
                using (var response = await Client.SendAsync(buildHttpRequest(HttpMethod.Get, uri), cancellationToken))
                {
                    // We got BadRequest which means we hit Rate Limit exceeded error
                    if (response.StatusCode == HttpStatusCode.BadRequest)
                    {
                        // A 400 is retried with the raw body as its message. It is checked before
                        // isRetryableException, so 400 bodies are never parsed as API errors, and
                        // Code stays null.
                        throw new
                            ManagementApiRetryableException(await response.Content.ReadAsStringAsync());
                    }

                    // Can not reach Management API, retry
                    if (!response.IsSuccessStatusCode)
                    {
                        // If the error body parses but its code is not in the retryable list, the
                        // request fails at once with "code: message". If the body cannot be
                        // parsed, the message holds the status and the raw body instead.
                        if (isRetryableException(response, out var error))
                        {
                            throw new ManagementApiRetryableException(error.error);
                        }

                        if (error != null)
                        {
                            throw new Exception($"{error.error.code}: {error.error.message}");
                        }

                        throw new Exception(await getResponseExceptionMessage(response));
                    }

                    if (response.Headers.Contains("NextPageUri"))
                    {
                        // The next page is fetched recursively before this page's body is read.
                        // The result therefore holds the later pages first, with this page
                        // appended last. Each page gets its own retry budget. If a later page
                        // fails, the exception propagates and this page is not added.
                        result = await getContentUrisWithRetryAsync(response.Headers.GetValues("NextPageUri").First());
                    }

                    // The page body is read only after any later pages have been added, which
                    // gives the ordering described above.
                    using (var responseStream = await response.Content.ReadAsStreamAsync())
                    {
                        using (var sr = new StreamReader(responseStream))
                        {
                            using (var jsonTextReader = new JsonTextReader(sr))
                            {
                                result.AddRange(
                                    _jsonSerializer.Deserialize<List<ContentApiResult>>(jsonTextReader));
                            }
                        }
                    }
                }
            });
            return result;
        }

        /// <summary>
        /// Wrapper around Client in order to provide custom timeout exception
        /// </summary>
        private async Task executeRequestWrapperAsync(Func<CancellationToken, Task> action)
        {
            // A default token is never cancelled, so the filter below always matches. Every
            // OperationCanceledException from the request, including HttpClient's own timeout,
            // leaves as TimeoutException.
            var cancellationToken = new CancellationToken();
            try
            {
                await action(cancellationToken);
            }
            catch (OperationCanceledException e) when (cancellationToken.IsCancellationRequested == false)
            {
                // cancellation token was not cancelled, so it has to be Http Client cancellation => Timeout
                throw new TimeoutException("Http request timed out.", e);
            }
        }        

        /// <summary>
        /// Retrieves data from content uri with retry
        /// </summary>
        public async Task ProcessContentBlobWithRetryAsync(string contentUri, Action<Stream> streamProcessor, int retryCount = 0)
        {
            // The retry pattern matches the content URI listing. Because timeouts arrive as
            // TimeoutException, they land in the general catch and are logged and rethrown, not
            // retried.
            if (retryCount == MaxRetryCount)
            {
                return;
            }

            try
            {
                await processContentBlobAsync(contentUri, streamProcessor);
            }
            catch (TaskCanceledException)
            {
            }
            catch (ManagementApiRetryableException e)
            {
                // After the last retryable failure the exception is rethrown, so the caller sees
                // ManagementApiRetryableException. Other exceptions are logged and rethrown as well.
                if (retryCount + 1 == MaxRetryCount)
                {
                    LogManager.WriteException(e);
                    throw;
                }
                // Blocks the thread for a minute, then starts the whole blob request again.
                System.Threading.Thread.Sleep(Minute);
                await ProcessContentBlobWithRetryAsync(contentUri, streamProcessor, retryCount + 1);
            }
            catch (Exception e)
            {
                LogManager.WriteException(e);
                throw;
            }
        }

        /// <summary>
        /// Retrieves data from content uri
        /// </summary>
        private async Task processContentBlobAsync(string contentUri, Action<Stream> streamProcessor)
        {
            await executeRequestWrapperAsync(async cancellationToken =>
            {
                // The blob URI is used as returned with the publisher query added. When it is
                // absolute, resolving it against BaseAddress leaves it unchanged.
                using (var response = await Client.SendAsync(buildHttpRequest(HttpMethod.Get, _apiUrlBuilder.GetContentBlobUrl(contentUri)), cancellationToken))
                {                  
                    if (!response.IsSuccessStatusCode)
                    {
                        if (isRetryableException(response, out var error))
                        {
                            throw new ManagementApiRetryableException(error.error);
                        }

                        if (error != null)
                        {
                            throw new Exception($"{error.error.code}: {error.error.message}");
                        }

                        throw new Exception(await getResponseExceptionMessage(response));
                    }

                    // The processor runs only after a success status, so retryable failures never
                    // reach it. The stream is only valid during the call, because the response is
                    // disposed as soon as the processor returns.
                    streamProcessor(await response.Content.ReadAsStreamAsync());
                }
            });
        }

        private async Task<string> getResponseExceptionMessage(HttpResponseMessage response)
        {
            // Used only when the error body could not be read as an API error object.
            var body = await response.Content.ReadAsStringAsync();
            return $"Status code: {response.StatusCode}, Body: {body}";
        }

        /// <summary>
        /// Decides whether a failed response is worth retrying and returns the parsed error through
        /// error, for building the exception message. A 408 is handled without reading the body.
        /// </summary>
        private bool isRetryableException(HttpResponseMessage errorResponse,
            out AuditErrorResponse error)
        {
            // A timeout status gets a made-up error so callers can build a
            // ManagementApiRetryableException from it the same way as any other.
            if (errorResponse.StatusCode == HttpStatusCode.RequestTimeout)
            {
                error = new AuditErrorResponse()
                {
                    error =
                        new AuditError()
                        {
                            message = "Request Timeout",
                            code = HttpStatusCode.RequestTimeout.ToString()
                        }
                };
                return true;
            }

            // Reads the body synchronously with .Result, which blocks the thread until the content
            // is available.
            using (var errorResponseStream = errorResponse.Content.ReadAsStreamAsync().Result)
            {
                using (var sr = new StreamReader(errorResponseStream))
                {
                    using (var jsonTextReader = new JsonTextReader(sr))
                    {
                        try
                        {
                            // If the body is not JSON, or has no error object, the deserializer
                            // throws or error.error.code throws a NullReferenceException. Both
                            // land in the catch below.
                            error = _jsonSerializer.Deserialize<AuditErrorResponse>(jsonTextReader);
                            switch (error.error.code)
                            {
                                // Only these listed codes count as retryable; any other code,
                                // including a null one, returns false with error still set.
                                case "AF429":
                                case "AF50000":
                                case "AF50002":
                                case "AF50004":
                                case "AF50005":
                                case "AF50006":
                                    return true;
                                default:
                                    return false;
                            }

                        }
                        catch
                        {
                            error = null;
                            return false;
                        }
                    }
                }
            }          
        }

        /// <summary>
        /// Marks failures that the WithRetry methods retry after a one-minute sleep. Any other
        /// exception ends the operation at once.
        /// </summary>
        public class ManagementApiRetryableException : Exception
        {
            public ManagementApiRetryableException(string message) : base(message)
            { }
            /// <summary>
            /// Filled only by the AuditError constructor; the string constructor, used for 400 and
            /// 401 bodies, leaves it null.
            /// </summary>
            public string Code { get; }

            public ManagementApiRetryableException(AuditError error) :
                base($"{error.code}: {error.message}")
            {
                Code = error.code;
            }
        }

        public class ManagementApiAuthenticationException : Exception
        {
            public ManagementApiAuthenticationException(string message) : base(message)
            { }
        }

        /// <summary>
        /// Holds the exception of the last failed subscription check or subscribe call
        /// </summary>       
        public Exception LastSubscriptionCheckException { get; private set; }

        /// <summary>
        /// Builds request paths for one tenant, each with the configured PublisherIdentifier added
        /// to the query.
        /// </summary>
        private class ManagementApiUrlBuilder
        {
            public Guid TenantGuid { get; }

            public ManagementApiUrlBuilder(Guid tenantGuid)
            {
                TenantGuid = tenantGuid;
            }

            /// <summary>
            /// The caller adds the start and end times, since this URL already carries a query
            /// string.
            /// </summary>
            public string GetContentUrisUrl(string auditType)
            {
                return $"/api/v1.0/{TenantGuid}/activity/feed/subscriptions/content?contentType={auditType}&PublisherIdentifier={ManagementConfigurationSettings.PublisherIdentifier}";
            }

            /// <summary>
            /// Unlike the other builders, this returns the given URI with a query appended instead
            /// of a tenant path.
            /// </summary>
            public string GetContentBlobUrl(string contentUri)
            {
                return contentUri + "?PublisherIdentifier=" + ManagementConfigurationSettings.PublisherIdentifier;
            }

            public string GetCheckSubscriptionsUrl()
            {
                return $"/api/v1.0/{TenantGuid}/activity/feed/subscriptions/list?PublisherIdentifier={ManagementConfigurationSettings.PublisherIdentifier}";
            }

            public string GetSubscribeUrl(string auditType)
            {
                return $"/api/v1.0/{TenantGuid}/activity/feed/subscriptions/start?contentType={auditType}&PublisherIdentifier={ManagementConfigurationSettings.PublisherIdentifier}";
            }

            public string GetUnSubscribeUrl(string auditType)
            {
                return $"/api/v1.0/{TenantGuid}/activity/feed/subscriptions/stop?contentType={auditType}&PublisherIdentifier={ManagementConfigurationSettings.PublisherIdentifier}";
            }
        }

        /// <summary>
        /// Returns true if all audit subscriptions are enabled
        /// </summary>
        public async Task<bool> CheckSubscriptionsWithRetryAsync(int retryCount = 0)
        {
            // Never throws. Every failure ends in false, with the exception stored in
            // LastSubscriptionCheckException and logged.
            if (retryCount == MaxRetryCount)
            {
                return false;
            }
            try
            {
                return await checkSubscriptionsAsync();
            }
            catch (ManagementApiRetryableException e)
            {
                // Nothing in this class resets LastSubscriptionCheckException, so it keeps the
                // last failure even after a later call succeeds.
                LastSubscriptionCheckException = e;
                if (retryCount + 1 == MaxRetryCount)
                {
                    LogManager.WriteException(e, "Unable to check subscription status.");
                    return false;
                }
                // Blocks for a minute before the next attempt. A retryable error inside a
                // subscribe call made from checkSubscriptionsAsync does not come through here,
                // because subscribeWithRetryAsync handles its own retries.
                System.Threading.Thread.Sleep(Minute);
                return await CheckSubscriptionsWithRetryAsync(retryCount + 1);
            }
            catch (Exception e)
            {
                LastSubscriptionCheckException = e;
                LogManager.WriteException(e, "Unable to check subscription status.");
                return false;
            }
        }

        /// <summary>
        /// Reading Client.BaseAddress here creates the HttpClient on first use. The Authorization
        /// header is the token's type, a space, then the token.
        /// </summary>
        private HttpRequestMessage buildHttpRequest(HttpMethod method, string relativeUrl)
        {
            var token = _pointAuthenticationContext.GetManagementActivityApiAccessToken();
            return new HttpRequestMessage()
            {
                Method = method,
                RequestUri = new Uri(Client.BaseAddress, relativeUrl),
                Headers =
                {
                    {"Authorization", token.AccessTokenType + " " + token.AccessToken}
                }
            };
        }

        /// <summary>
        /// Lists the subscriptions and returns true only if every audit type ends up enabled. It
        /// starts the missing ones itself, so one call can send several POSTs.
        /// </summary>
        private async Task<bool> checkSubscriptionsAsync()
        {
            var isEnabled = false;
            await executeRequestWrapperAsync(async cancellationToken =>
            {
                using (var response = await Client.SendAsync(buildHttpRequest(HttpMethod.Get, _apiUrlBuilder.GetCheckSubscriptionsUrl()), cancellationToken))
                {
                    if (response.StatusCode == HttpStatusCode.BadRequest)
                    {
                        throw new 
                            ManagementApiRetryableException(await response.Content.ReadAsStringAsync());
                    }

                    // check for authentication error
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        throw new
                            ManagementApiRetryableException(await response.Content.ReadAsStringAsync());            
                    }

                    // Can not reach Management API, retry
                    if (!response.IsSuccessStatusCode)
                    {
                        if (isRetryableException(response, out var error))
                        {
                            throw new ManagementApiRetryableException(error.error);
                        }

                        if (error != null)
                        {
                            throw new Exception($"{error.error.code}: {error.error.message}");
                        }

                        throw new Exception(await getResponseExceptionMessage(response));
                    }

                    using (var responseStream = await response.Content.ReadAsStreamAsync())
                    {
                        using (var sr = new StreamReader(responseStream))
                        {
                            using (var jsonTextReader = new JsonTextReader(sr))
                            {
                                var result = _jsonSerializer.Deserialize<List<ContentSubscription>>(jsonTextReader);
                                // check if enabled subscriptions count equals to audit types count
                                if (result.Count == AuditType.AuditTypes.Count)
                                {
                                    // Despite its name, this counts enabled entries. The
                                    // comparison is case sensitive, and a null Status throws,
                                    // which ends in false from CheckSubscriptionsWithRetryAsync.
                                    var anyDisabledSubscriptions = result.Count(r => r.Status.Equals("enabled"));
                                    if (anyDisabledSubscriptions == AuditType.AuditTypes.Count)
                                    {
                                        isEnabled = true; // auth is already enabled
                                        return;
                                    }
                                }

                                // there is some missing subscription, try to subscribe remaining
                                var enabledModelNames = result.Where(r => r.Status.Equals("enabled")).Select(r => r.ContentType).ToList();
                                // If the list holds extra or duplicate enabled entries covering
                                // every type, nothing is left to subscribe and the result is true.
                                var topUp = AuditType.AuditTypes.Except(enabledModelNames);
                                var result2 = true;

                                foreach (var contentType in topUp)
                                {
                                    // Waits on each subscribe synchronously, one type after
                                    // another, while the list response is still open. Each can
                                    // block for up to two minutes of retry sleeps.
                                    var top = subscribeWithRetryAsync(contentType).GetAwaiter().GetResult();
                                    // Once any subscribe has failed, the result stays false, but
                                    // the remaining types are still tried.
                                    result2 &= top;
                                } 

                                isEnabled = result2;
                            }
                        }
                    }
                }
            });
            return isEnabled;
        }

        /// <summary>
        /// Never throws. It returns true once a subscribe POST succeeds, or false after a
        /// non-retryable error or the third retryable failure.
        /// </summary>
        private async Task<bool> subscribeWithRetryAsync(string auditType, int retryCount = 0)
        {
            if (retryCount == MaxRetryCount)
            {
                return false;
            }
            try
            {
                await subscribeAsync(auditType);
                return true;
            }
            catch (ManagementApiRetryableException e)
            {
                // Records every failed attempt, including ones that a later retry recovers from.
                LastSubscriptionCheckException = e;
                if (retryCount + 1 == MaxRetryCount)
                {
                    LogManager.WriteException(e);
                    return false;
                }
                System.Threading.Thread.Sleep(Minute);
                return await subscribeWithRetryAsync(auditType, retryCount + 1);
            }
            catch (Exception e)
            {
                LastSubscriptionCheckException = e;
                LogManager.WriteException(e);
                return false;
            }
        }

        /// <summary>
        /// Any success status counts as subscribed; the response body is not read.
        /// </summary>
        private async Task subscribeAsync(string auditType)
        {
            var uri = _apiUrlBuilder.GetSubscribeUrl(auditType);
            await executeRequestWrapperAsync(async cancellationToken =>
            {
                using (var response = await Client.SendAsync(buildHttpRequest(HttpMethod.Post, uri), cancellationToken))
                {
                    if (response.StatusCode == HttpStatusCode.BadRequest)
                    {
                        throw new
                            ManagementApiRetryableException(await response.Content.ReadAsStringAsync());
                    }

                    if (!response.IsSuccessStatusCode)
                    {
                        if (isRetryableException(response, out var error))
                        {
                            throw new ManagementApiRetryableException(error.error);
                        }

                        if (error != null)
                        {
                            throw new Exception($"{error.error.code}: {error.error.message}");
                        }

                        throw new Exception(await getResponseExceptionMessage(response));
                    }
                }
            });
        }

        /// <summary>
        /// Unsubscribe from all audit feeds
        /// </summary>
        public void StopSubscriptions()
        {
            // Blocks the caller until every feed has been handled. Since unsubscribeWithRetryAsync
            // catches everything, Wait does not throw for API failures.
            StopSubscriptionsAsync().Wait();
        }

        /// <summary>
        /// Unsubscribe from all audit feeds one after another
        /// </summary>
        public async Task StopSubscriptionsAsync()
        {
            // Feeds are stopped one by one, so with retries each type can add up to about two
            // minutes of sleep.
            foreach (var auditType in AuditType.AuditTypes)
            {
                await unsubscribeWithRetryAsync(auditType);
            }
        }

        /// <summary>
        /// Unsubscribe from concrete feed
        /// Retries maximally three times in case of a retryable error
        /// </summary>
        private async Task unsubscribeWithRetryAsync(string auditType, int retryCount = 0)
        {
            // Same attempt counting as the other retry methods, but failures are only logged, so
            // stopping moves on to the next feed.
            if (retryCount == MaxRetryCount)
            {
                return;
            }
            try
            {
                await unsubscribeAsync(auditType);
            }
            catch (ManagementApiRetryableException e)
            {
                // On the third retryable failure it logs and returns, leaving that feed as it was.
                if (retryCount + 1 == MaxRetryCount)
                {
                    LogManager.WriteException(e);
                    return;
                }
                System.Threading.Thread.Sleep(Minute);
                await unsubscribeWithRetryAsync(auditType, retryCount + 1);
            }
            catch (Exception e)
            {
                // Non-retryable errors are logged and not rethrown, so StopSubscriptionsAsync
                // continues with the next type.
                LogManager.WriteException(e);
            }
        }

        /// <summary>
        /// Mirrors subscribeAsync with the stop path; any success status counts as stopped.
        /// </summary>
        private async Task unsubscribeAsync(string auditType)
        {
            var uri = _apiUrlBuilder.GetUnSubscribeUrl(auditType);
            await executeRequestWrapperAsync(async cancellationToken =>
            {
                using (var response = await Client.SendAsync(buildHttpRequest(HttpMethod.Post, uri), cancellationToken))
                {
                    if (response.StatusCode == HttpStatusCode.BadRequest)
                    {
                        throw new
                            ManagementApiRetryableException(await response.Content.ReadAsStringAsync());
                    }

                    if (!response.IsSuccessStatusCode)
                    {
                        if (isRetryableException(response, out var error))
                        {
                            throw new ManagementApiRetryableException(error.error);
                        }

                        if (error != null)
                        {
                            throw new Exception($"{error.error.code}: {error.error.message}");
                        }

                        throw new Exception(await getResponseExceptionMessage(response));
                    }
                }
            });
        }

        /// <summary>
        /// Disposes the client only if Client was ever read.
        /// </summary>
        public void Dispose()
        {
            if (_client != null)
            {
                _client.Dispose();
            }
        }
    }
}
