using System;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Exceptions;

namespace MivaVex
{
    public static class ClientContextExtensions
    {
        private static readonly FieldInfo _formDigestInfoField;
        private static readonly MethodInfo _ensureFormDigestMethod;

        /// <summary>
        /// Reflection on private members of ClientContext; if either name is not found the field
        /// stays null and the later calls throw.
        /// </summary>
        static ClientContextExtensions()
        {
            var contextType = typeof(ClientContext);
            _formDigestInfoField = contextType.GetField("m_formDigestInfo", BindingFlags.Instance | BindingFlags.NonPublic);
            _ensureFormDigestMethod = contextType.GetMethod("EnsureFormDigest",
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.InvokeMethod);
        }

        /// <summary>
        ///     CSOM Extension Method that synchronously sends the current ClientContext query to the server, but it will handle
        ///     throttling
        /// </summary>
        /// <param name="clientContext"></param>
        /// <param name="maxRetries"></param>
        /// <exception cref="SPConnectionException"></exception>
        /// <exception cref="CsomSigninException"></exception>
        public static void ExecuteQueryCustomMivaVex(this ClientRuntimeContext clientContext, int maxRetries = 5)
        {
            try
            {
                ExecuteQueryCustomMivaVexAsync(clientContext, maxRetries).Wait();
            }
            catch (AggregateException e)
            {
                if (e.InnerException != null)
                {
                    // Rethrows the real inner exception with its original stack, so callers of the
                    // synchronous method catch the same types as async callers.
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        ///     CSOM Extension Method that asynchronously sends the current ClientContext query to the server, but it will handle
        ///     throttling
        /// </summary>
        /// <exception cref="SPConnectionException"></exception>
        /// <exception cref="CsomSigninException"></exception>
        public static async Task ExecuteQueryCustomMivaVexAsync(this ClientRuntimeContext clientContext,
            int maxRetries = 5)
        {
            await executeQueryAsyncInternal(clientContext, maxRetries);
        }

        /// <summary>
        ///     CSOM Extension Method that asynchronously sends the current ClientContext query to the server, but it will handle
        ///     throttling
        /// </summary>
        /// <exception cref="SPConnectionException"></exception>
        /// <exception cref="CsomSigninException"></exception>
        public static async Task ExecuteQueryCustomMivaVexAsync(this ClientRuntimeContext clientContext,
            CancellationToken cancellationToken, int maxRetries = 5)
        {
            // Cancelling aborts the web request that is currently pending; if no request is
            // pending yet, nothing is aborted.
            cancellationToken.Register(() =>
            {
                clientContext.PendingRequest?.RequestExecutor?.WebRequest?.Abort();
            });

            try
            {
                await executeQueryAsyncInternal(clientContext, maxRetries);
            }
            catch (WebException ex) when (ex.Status == WebExceptionStatus.RequestCanceled)
            {
                // An aborted request surfaces as a canceled WebException; it is turned into an
                // OperationCanceledException only when this token asked for it, otherwise the
                // exception is swallowed.
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        ///     Performs EnsureFormDigest on ClientContext.
        ///     If site is not configured to use FormsDigestValidation, no service request is performed - method will return info
        ///     from cache.
        ///     Will incorporate retry logic - waiting time between retries will double with each retry.
        ///     Response of EnsureFormDigest method will not be cached when HTTP 503 or HTTP 429 response was received.
        /// </summary>
        /// <param name="clientContext">ClientContext instance</param>
        /// <param name="retryCount">Number of retries: default 3</param>
        /// <returns>FormDigestInfo instance with updated cache expiration date</returns>

        public static FormDigestInfo EnsureFrmDigest(this ClientContext clientContext, int retryCount = 3)
        {
            // With digest handling off no request is made and the cached digest info, possibly
            // null, is returned as is.
            if (!clientContext.FormDigestHandlingEnabled)
            {
                return (FormDigestInfo) _formDigestInfoField.GetValue(clientContext);
            }

            var retryAttempts = 0;
            // Waits double after each throttled attempt: with the default of 3 tries that is 5, 10
            // and 20 seconds.
            var retryInterval = 5000;
            while (retryAttempts < retryCount)
            {
                try
                {
                    retryAttempts++;
                    _ensureFormDigestMethod.Invoke(clientContext, new object[] {});
                    return (FormDigestInfo) _formDigestInfoField.GetValue(clientContext);
                }
                catch (TargetInvocationException ex)
                {
                    // ReSharper disable once ExceptionNotDocumentedOptional
                    if (ex.InnerException is WebException webEx && webEx.Response is HttpWebResponse response)
                    {
                        if (response.StatusCode == (HttpStatusCode) 429
                            || response.StatusCode ==
                            HttpStatusCode.ServiceUnavailable)
                        {
                            // Thread.Sleep blocks the calling thread for the whole wait.
                            System.Threading.Thread.Sleep(retryInterval);
                            retryInterval *= 2;
                            continue;
                        }
                    }

                    // Only 429 and 503 responses are retried; every other failure is rethrown at
                    // once.
                    throw;
                }
            }
            // Reached when every attempt was throttled; the cached value is returned instead of an
            // error.
            return (FormDigestInfo) _formDigestInfoField.GetValue(clientContext);
        }

        private static async Task executeQueryAsyncInternal(ClientRuntimeContext clientContext,
            int maxRetries)
        {
            try
            {
                await RetryHelper.RetryWebRequestAsync(
                    async (retryInfo) =>
                    {
                        // A retry re-sends the captured first request when one exists, so the same
                        // batch of operations is not built again.
                        if (retryInfo.IsRetry && retryInfo.InitialRequest?.Value != null)
                        {
                            await clientContext.RetryQueryAsync(retryInfo.InitialRequest.Value);
                        }
                        else if (retryInfo.IsRetry)
                        {
                            await clientContext.ExecuteQueryAsync();
                        }
                        else
                        {
                            await clientContext.ExecuteQueryAsync();
                        }
                    }, maxRetries);
            }
            catch (ServerUnauthorizedAccessException saex)
            {
                //We are missing permissions... 
                throw new UnauthorizedAccessException(saex.Message, saex);
            }
            catch (IdcrlException ire)
            {
                //Something went wrong while authenticating...
                throw new CsomSigninException(ire);
            }
            catch (ClientRequestException ex1)
            {
                // Connection and protocol errors reach callers as CsomServerConnectionException,
                // with the original kept as inner exception.
                throw new CsomServerConnectionException(ex1);
            }
        }
    }
}
