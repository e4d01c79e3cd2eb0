/*
 * Wraps each OWIN request in an Application Insights request operation that records its name, URL,
 * status code and success. Requests pass through untracked until the application has finished
 * initializing, and traffic under /signalr is never tracked. An incoming Request-Id header links
 * the operation to the caller's trace.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.Owin;
using System;
using System.Threading.Tasks;

namespace MivaVex.SecurityManager.Application.Owin
{
    public class ApplicationInsightsMiddleware : OwinMiddleware
    {
        public ApplicationInsightsMiddleware(OwinMiddleware next) : base(next) { }

        public override async Task Invoke(IOwinContext context)
        {
            if (SecurityManagerApplication.InitializationState == null ||
                !SecurityManagerApplication.InitializationState.Initialized ||
                context.Request.Path.StartsWithSegments(new PathString("/signalr")))
            {
                await Next.Invoke(context);
                return;
            }

            // Example: GET /api/items?x=1 gives the telemetry name "GET /api/items?x=1"; without a
            // query string the "?" is left off.
            var operationName = context.Request.Path.Value + (context.Request.QueryString.HasValue ? "?" + context.Request.QueryString.Value : String.Empty);
            var requestTelemetry = new RequestTelemetry
            {
                Name = context.Request.Method + " " + operationName,
                Url = context.Request.Uri
            };

            if (context.Request.Headers.ContainsKey("Request-Id"))
            {
                var requestId = context.Request.Headers.Get("Request-Id");
                // The header value becomes the parent id and its root becomes the operation id.
                requestTelemetry.Context.Operation.Id = GetOperationId(requestId);
                requestTelemetry.Context.Operation.ParentId = requestId;
            }

            var telemetryClient = Business.FeatureUsage.ApplicationInsightsMonitor.Monitor;
            var operation = telemetryClient.StartOperation(requestTelemetry);

            try
            {
                await Next.Invoke(context);
            }
            catch (Exception exc)
            {
                requestTelemetry.Success = false;
                telemetryClient.TrackException(exc);
                // Rethrowing lets the exception keep flowing to outer middleware after it is
                // tracked.
                throw;
            }
            finally
            {
                // Runs on both paths. When a response exists, its status code decides Success, so
                // 204 counts as success and 302 or 500 as failure.
                if (context.Response != null)
                {
                    requestTelemetry.ResponseCode = context.Response.StatusCode.ToString();
                    requestTelemetry.Success = context.Response.StatusCode >= 200 && context.Response.StatusCode <= 299;
                }
                else
                {
                    requestTelemetry.Success = false;
                }

                telemetryClient.StopOperation(operation);
            }
        }

        /// <summary>
        /// Ported from Microsoft.ApplicationInsights.DataContracts.Extensions.RequestTelemetryExtensions.GetOperationId
        /// </summary>
        public static string GetOperationId(string id)
        {
            // Takes the text before the first dot, minus a leading pipe. For example, "|abc.1."
            // gives rootEnd 4 and rootStart 1 and returns "abc", while "abc" with no dot returns
            // "abc". The id must be non-empty because its first character is read.
            int rootEnd = id.IndexOf('.');
            if (rootEnd < 0)
            {
                rootEnd = id.Length;
            }

            int rootStart = id[0] == '|' ? 1 : 0;
            return id.Substring(rootStart, rootEnd - rootStart);
        }
    }
}
