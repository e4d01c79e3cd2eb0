/*
 * Runs a SharePoint client request and repeats it after transient network failures, HTTP 429 or
 * 503 responses, SharePoint Online timeouts and CSOM 429 messages, waiting longer after each
 * failure. RetryWebRequest and RetryWebRequestAsync own the loop and one RetryHelperInfo per call.
 * Every failure goes to tryHandleException, which records it, classifies it, waits, and returns
 * true to retry or false to make the loop rethrow. Each attempt is counted and timed through
 * CSOMStatisticsScope, and each throttling wait is added there too. The last-reported timestamps
 * are static, so warnings are thinned across all calls in the process, not per request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Statistics;

namespace MivaVex.SecurityManager.SPO
{
    internal static class RetryHelper
    {
        #region private constant variables
        /// <summary>
        /// Used twice: as the gap between repeated event-log warnings of one kind, and, converted
        /// to 300000 ms, as the minimum wait once a request has failed three times.
        /// </summary>
        private const int MinutesToRepeatEventInEventLog = 5;
        #endregion

        #region Fields
        /// <summary>
        /// Holds the time of the last warning of each kind. Starting at DateTime.MinValue lets the
        /// first warning of each kind through. These fields are shared by every call and thread.
        /// </summary>
        private static DateTime _lastThrottlingReported = DateTime.MinValue;
        private static DateTime _lastTransientErrorReported = DateTime.MinValue;
        private static DateTime _lastTimeoutReported = DateTime.MinValue;

        /// <summary>
        /// Network statuses that are retried with backoff. RequestCanceled is listed, but
        /// RetryWebRequestAsync rethrows a canceled WebException before it reaches this check, so
        /// only the synchronous path retries it.
        /// </summary>
        private static readonly HashSet<WebExceptionStatus> _transientErrorStatuses = new HashSet<WebExceptionStatus>
        {
            WebExceptionStatus.ConnectionClosed,
            WebExceptionStatus.Timeout,
            WebExceptionStatus.RequestCanceled,
            WebExceptionStatus.KeepAliveFailure
        };
        #endregion

        /// <summary>
        /// Runs action until it returns without throwing, for at most five attempts, with a first
        /// wait of 15 seconds. A failure the handler does not recognise, or the failure that uses
        /// up the fifth attempt, is rethrown unchanged.
        /// </summary>
        public static void RetryWebRequest(Action action)
        {
            var retryInfo = new RetryHelperInfo
            {
                RetryAttempts = 0,
                MaxRetryAttempts = 5,
                BackoffInterval = 15000
            };
            
            while (retryInfo.RetryAttempts < retryInfo.MaxRetryAttempts)
            {
                //tell the profiler we are about to do some work
                CSOMStatisticsScope.IncrementTotalRequests();

                try
                {
                    // The stopwatch covers only the action. The finally records its time even when
                    // the action throws, while the retry wait that follows in the catch is left
                    // out of request time.
                    Stopwatch sw = Stopwatch.StartNew();
                    try
                    {
                        action();
                        break;
                    }
                    finally
                    {
                        sw.Stop();
                        //tell the profiler about the time it took this request 
                        CSOMStatisticsScope.AddTotalRequestTime(sw.Elapsed.TotalMilliseconds);
                    }
                }
                catch (Exception ex)
                {
                    // Blocks on the async handler, including its Task.Delay, so the calling thread
                    // sleeps for the whole backoff. A false result rethrows the original exception
                    // with its stack trace.
                    if (!tryHandleException(ex, retryInfo).Result) { throw; }
                    //otherwise just continue to top of loop 
                }
            }
        }

        /// <summary>
        /// Runs the same loop as RetryWebRequest, but the attempt count comes from maxRetries and
        /// the action receives the RetryHelperInfo, so it can read IsRetry, InitialRequest or
        /// LastException from earlier failures. With maxRetries of 1, the first failure is rethrown
        /// at once. With zero or less, the loop body never runs and the action is never called.
        /// </summary>
        public static async Task RetryWebRequestAsync(Func<RetryHelperInfo, Task> action, int maxRetries)
        {
            var retryInfo = new RetryHelperInfo
            {
                RetryAttempts = 0,
                BackoffInterval = 15*1000,
                MaxRetryAttempts = maxRetries
            };

            while (retryInfo.RetryAttempts < retryInfo.MaxRetryAttempts)
            {
                //tell the profiler we are about to do some work
                CSOMStatisticsScope.IncrementTotalRequests();
                
                try
                {
                    System.Diagnostics.Stopwatch st = System.Diagnostics.Stopwatch.StartNew();
                    try
                    {
                        await action(retryInfo);
                        break; //if we made it this far the request went through 
                    }
                    finally
                    {
                        st.Stop();
                        //tell the profiler about the time it took this request 
                        CSOMStatisticsScope.AddTotalRequestTime(st.Elapsed.TotalMilliseconds);
                    }
                }
                catch (WebException w) when (w.Status == WebExceptionStatus.RequestCanceled)
                {
                    throw;
                }
                catch (Exception e)
                {
                    // A failure wrapped in an AggregateException is classified by its first inner
                    // exception. The bare throw below still rethrows the wrapper itself.
                    if (e is AggregateException ae)
                    {
                        e = ae.InnerExceptions.FirstOrDefault();
                    }
                    if (!await tryHandleException(e, retryInfo)) { throw; }
                    //otherwise just continue to top of loop 
                }
            }
        }

        /// <summary>
        /// Decides whether a failed attempt is repeated. It records the exception, then tries these
        /// cases in order: a single allowed attempt, a WebException (transient status, then a 429
        /// or 503 response), a SharePoint timeout ServerException, and a message of exactly 429 TOO
        /// MANY REQUESTS. A matching case counts the attempt and gives up when RetryAttempts
        /// reaches MaxRetryAttempts; otherwise it waits BackoffInterval milliseconds and returns
        /// true.
        /// </summary>
        private static async Task<bool> tryHandleException(Exception ex, RetryHelperInfo retryInfo)
        {
            //save the last exception
            retryInfo.LastException = ex;

            // Keeps the request from the first failure that carries one under the ClientRequest
            // data key; later failures do not replace it.
            if (retryInfo.InitialRequest == null && ex.Data.Contains("ClientRequest"))
            {
                retryInfo.InitialRequest = (ClientRequestWrapper)ex.Data["ClientRequest"];
            }

            // With a single allowed attempt nothing is retried. The exception, of whatever type,
            // is counted as throttled and handed back to be rethrown.
            if (retryInfo.MaxRetryAttempts == 1)
            {
                CSOMStatisticsScope.IncrementThrottledRequests();
                return false;
            }

            if (ex is WebException webException)
            {
                //handle transient network errors
                if (isTransient(webException))
                {
                    //tell the profiler we had a throttled request
                    CSOMStatisticsScope.IncrementThrottledRequests();

                    // The count rises before the limit test, so with MaxRetryAttempts 5 the fifth
                    // failure returns false and the action runs at most five times.
                    retryInfo.RetryAttempts++;

                    if (retryInfo.RetryAttempts < retryInfo.MaxRetryAttempts)
                    {   
                        // Writes at most one transient warning per five minutes across the
                        // process; any others in that window are dropped, not queued.
                        if (_lastTransientErrorReported.AddMinutes(MinutesToRepeatEventInEventLog) < DateTime.Now)
                        {
                            _lastTransientErrorReported = DateTime.Now;
                            LogManager.WriteWarning($"Transient error: {webException.Status}, Remaining tries: {retryInfo.MaxRetryAttempts - retryInfo.RetryAttempts}. This event will not repeat in the event log for the next {MinutesToRepeatEventInEventLog} minutes.", traceOnly: false, logToEventLog: true);
                        }
                    }
                    else
                    {
                        LogManager.WriteError("Max retries reached for transient error!", traceOnly: false, logToEventLog: true);
                        return false;
                    }

                    #region retryInfo.BackoffInterval
                    // Backoff example starting from 15000 ms: the first failure waits 15000 and
                    // stores 30000, and the second waits 30000 and stores 60000. The third and
                    // later failures discard the stored value and wait 300000 ms plus
                    // RandomThreadSafeGenerator.Next(300000).
                    if (retryInfo.RetryAttempts >= 3)
                    {
                        var minWaitValue = Convert.ToInt32(new TimeSpan(0, MinutesToRepeatEventInEventLog, 0).TotalMilliseconds);
                        var randomValue = RandomThreadSafeGenerator.Next(minWaitValue);
                        retryInfo.BackoffInterval = minWaitValue + randomValue;

                        //tell the profiler how long we had to wait because of throttling 
                        CSOMStatisticsScope.AddThrottledWaitTime(retryInfo.BackoffInterval);

                        await Task.Delay(retryInfo.BackoffInterval);
                    }
                    else
                    {
                        //tell the profiler how long we had to wait because of throttling 
                        CSOMStatisticsScope.AddThrottledWaitTime(retryInfo.BackoffInterval);

                        await Task.Delay(retryInfo.BackoffInterval);
                        retryInfo.BackoffInterval = retryInfo.BackoffInterval * 2;
                    }
                    #endregion
                    return true;
                }
                else
                {
                    //handle HTTP 429 / 503 errors
                    if (webException.Response is HttpWebResponse webResponse && 
                        (webResponse.StatusCode == (HttpStatusCode)429 || webResponse.StatusCode == HttpStatusCode.ServiceUnavailable))
                    {
                        //tell the profiler we had a throttled request
                        CSOMStatisticsScope.IncrementThrottledRequests();

                        retryInfo.RetryAttempts++;
                        // The message is built after the count rises, so the remaining-tries
                        // figure is already reduced and reads zero in the final error.
                        var requestInfoLog = $"Host: {webResponse.ResponseUri.Host}, URL: {webResponse.ResponseUri.AbsolutePath}, Remaining tries: {retryInfo.MaxRetryAttempts - retryInfo.RetryAttempts}";
                        if (retryInfo.RetryAttempts < retryInfo.MaxRetryAttempts)
                        {
                            // Only a 429 is reported as throttling. A 503 is retried the same way
                            // but logs nothing until the final error.
                            if (webResponse.StatusCode == (HttpStatusCode)429 &&
                                _lastThrottlingReported.AddMinutes(MinutesToRepeatEventInEventLog) < DateTime.Now)
                            {
                                _lastThrottlingReported = DateTime.Now;
                                LogManager.WriteWarning($"Request has been throttled! This event will not repeat in the event log for the next {MinutesToRepeatEventInEventLog} minutes. {requestInfoLog}", 
                                    traceOnly: true, logToEventLog: true);
                            }
                        }
                        else //max retries reached 
                        {
                            LogManager.WriteError($"Max retries reached for request! This event will not repeat in the event log for the next {MinutesToRepeatEventInEventLog} minutes. {requestInfoLog}"
                                , traceOnly: false, logToEventLog: true);
                            return false;
                        }

                        // A Retry-After header in whole seconds replaces the stored interval. For
                        // example, 10 becomes 10000 ms, which is waited now and doubled to 20000
                        // for the next failure. From the third failure on, the
                        // five-minute-plus-random wait below overrides it.
                        if (tryGetRetryAfterValueFromHeader(webResponse?.Headers, out var newBackoff))
                        {
                            retryInfo.BackoffInterval = newBackoff;
                        }

                        #region retryInfo.BackoffInterval
                        if (retryInfo.RetryAttempts >= 3)
                        {
                            var minWaitValue = Convert.ToInt32(new TimeSpan(0, MinutesToRepeatEventInEventLog, 0).TotalMilliseconds);
                            var randomValue = RandomThreadSafeGenerator.Next(minWaitValue);
                            retryInfo.BackoffInterval = minWaitValue + randomValue;

                            //tell the profiler how long we had to wait because of throttling 
                            CSOMStatisticsScope.AddThrottledWaitTime(retryInfo.BackoffInterval);

                            await Task.Delay(retryInfo.BackoffInterval);
                        }
                        else
                        {
                            //tell the profiler how long we had to wait because of throttling 
                            CSOMStatisticsScope.AddThrottledWaitTime(retryInfo.BackoffInterval);

                            await Task.Delay(retryInfo.BackoffInterval);
                            retryInfo.BackoffInterval = retryInfo.BackoffInterval * 2;
                        }
                        #endregion
                        return true;
                    }
                }
            }

            // SharePoint Online timeouts are matched on the server error type name, ignoring case.
            // Unlike the other cases, the warning is written before the limit test, and the wait
            // always doubles with no five-minute branch: 15000, 30000, 60000 and so on.
            if (ex is ServerException serverException && string.Compare(serverException.ServerErrorTypeName, "Microsoft.Online.SharePoint.Common.SpoTimeoutException", StringComparison.OrdinalIgnoreCase) == 0)
            {
                CSOMStatisticsScope.IncrementThrottledRequests();

                if (_lastTimeoutReported.AddMinutes(MinutesToRepeatEventInEventLog) < DateTime.Now)
                {
                    _lastTimeoutReported = DateTime.Now;
                    LogManager.WriteWarning($"Timeout occurred. Repeating request. This event will not repeat in the event log for the next {MinutesToRepeatEventInEventLog} minutes.", traceOnly: false, logToEventLog: true);
                }

                retryInfo.RetryAttempts++;
                if (retryInfo.RetryAttempts >= retryInfo.MaxRetryAttempts)
                {
                    LogManager.WriteError("Max retries reached for timeout error!", traceOnly: false, logToEventLog: true);
                    return false;
                }
                else
                {
                    CSOMStatisticsScope.AddThrottledWaitTime(retryInfo.BackoffInterval);

                    await Task.Delay(retryInfo.BackoffInterval);
                    retryInfo.BackoffInterval = retryInfo.BackoffInterval * 2;
                }
                return true;
            }

            /**
             * CSOM 2016 - a 429 throttling error will be thrown as a generic ClientRequestException, rather than a WebException
             * see https://techcommunity.microsoft.com/t5/microsoft-sharepoint-blog/updates-in-csom-amp-jsom-libraries-for-sharepoint-server-2016/ba-p/2395075
             */
            if (String.Equals((ex.Message ?? "").Trim(), "429 TOO MANY REQUESTS", StringComparison.OrdinalIgnoreCase))
            {
                //tell the profiler we had a throttled request
                CSOMStatisticsScope.IncrementThrottledRequests();

                // Uses the same counting, logging and backoff as the 429 WebException case, but
                // there is no response to read a Retry-After header or request details from.
                retryInfo.RetryAttempts++;

                if (retryInfo.RetryAttempts < retryInfo.MaxRetryAttempts)
                {
                    if (_lastThrottlingReported.AddMinutes(MinutesToRepeatEventInEventLog) < DateTime.Now)
                    {
                        _lastThrottlingReported = DateTime.Now;
                        LogManager.WriteWarning($"Request has been throttled! This event will not repeat in the event log for the next {MinutesToRepeatEventInEventLog} minutes.", 
                            traceOnly: true, logToEventLog: true);
                    }
                }
                else //max retries reached 
                {
                    LogManager.WriteError($"Max retries reached for request! This event will not repeat in the event log for the next {MinutesToRepeatEventInEventLog} minutes.", 
                        traceOnly: false, logToEventLog: true);
                    return false;
                }

                #region retryInfo.BackoffInterval
                if (retryInfo.RetryAttempts >= 3)
                {
                    var minWaitValue = Convert.ToInt32(new TimeSpan(0, MinutesToRepeatEventInEventLog, 0).TotalMilliseconds);
                    var randomValue = RandomThreadSafeGenerator.Next(minWaitValue);
                    retryInfo.BackoffInterval = minWaitValue + randomValue;

                    //tell the profiler how long we had to wait because of throttling 
                    CSOMStatisticsScope.AddThrottledWaitTime(retryInfo.BackoffInterval);

                    await Task.Delay(retryInfo.BackoffInterval);
                }
                else
                {
                    //tell the profiler how long we had to wait because of throttling 
                    CSOMStatisticsScope.AddThrottledWaitTime(retryInfo.BackoffInterval);

                    await Task.Delay(retryInfo.BackoffInterval);
                    retryInfo.BackoffInterval = retryInfo.BackoffInterval * 2;
                }
                #endregion
                return true;
            }
            // Anything not matched above is not retried, and the caller rethrows it.
            return false;
        }

        /// <summary>
        /// Reads Retry-After as whole seconds and returns it in milliseconds; for example, "120"
        /// gives 120000. A missing header, a null collection or a non-integer value such as an HTTP
        /// date gives false with retryValue -1, and so does any exception thrown while reading.
        /// </summary>
        private static bool tryGetRetryAfterValueFromHeader(WebHeaderCollection headers, out int retryValue)
        {
            retryValue = -1;
            try
            {
                if (headers != null)
                {
                    var headerValue = headers.Get("Retry-After");
                    if (int.TryParse(headerValue, out int seconds))
                    {
                        retryValue = seconds * 1000;
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        private static bool isTransient(WebException webException)
        {
            // Returns false for a null exception.
            return webException != null && _transientErrorStatuses.Contains(webException.Status);
        }
    }

    /// <summary>
    /// Per-call retry state shared by the loop, the handler and, in the async form, the action
    /// itself. BackoffInterval is in milliseconds and is changed by the handler after every wait.
    /// </summary>
    internal class RetryHelperInfo
    {
        public int RetryAttempts { get; set; }
        public int MaxRetryAttempts { get; set; }
        public int BackoffInterval { get; set; }
        /// <summary>
        /// True from the first handled failure onward, because only the handler increases
        /// RetryAttempts.
        /// </summary>
        public bool IsRetry => RetryAttempts > 0;
        public ClientRequestWrapper InitialRequest { get; set; }
        public Exception LastException { get; set; }
    }
}
