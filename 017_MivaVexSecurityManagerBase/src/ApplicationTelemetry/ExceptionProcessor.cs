/*
 * Application Insights processor that gathers, for exception telemetry, the stack traces of the
 * exception and its nested inner exceptions into one string and stores it under the RawStackTrace
 * property. Every item, exception or not, is then passed to the next processor. For an
 * AggregateException, nested aggregates are flattened and each inner exception's own
 * InnerException chain is walked.
 */
using System;
using System.Text;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace MivaVex.SecurityManager.Base.ApplicationTelemetry 
{
    /// <summary>
    /// Processor for Application Insights Events.
    /// Checks if telemetry submitted is Exception type, then extract Stack Trace as appropriate custom property.
    /// </summary>
    // https://docs.microsoft.com/en-us/azure/azure-monitor/app/api-filtering-sampling#sampling-processor-type
    public class ExceptionProcessor : ITelemetryProcessor
    {
        private const string _stackTracePropertyName = "RawStackTrace";
        private ITelemetryProcessor _next { get; set; }

        /// <summary>
        /// Constructor.
        /// MUST have parameter of type ITelemetryProcessor for the chaining.
        /// </summary>
        public ExceptionProcessor(ITelemetryProcessor next)
        {
            _next = next;
        }

        /// <summary>
        /// The method to intercept the Application Insights Telemetry Events before they're sent.
        /// </summary>
        public void Process(ITelemetry item)
        {
            if (item is ExceptionTelemetry exceptionTelemetry)
            {
                // Chained assignment writes the same string to both the item's Properties and
                // GlobalProperties under one key.
                item.Context.Properties[_stackTracePropertyName] = item.Context.GlobalProperties[_stackTracePropertyName] = extractStackTrace(exceptionTelemetry.Exception);
            }
            // Forwarding happens for every item; leaving this call out would silently drop all
            // telemetry.
            _next.Process(item);
        }

        private string extractStackTrace(Exception e)
        {
            var stackTraceBuilder = new StringBuilder();
            // An AggregateException with no inner exceptions falls to the else branch, so its own
            // trace is still used. For example, an aggregate holding A (with inner B) and another
            // aggregate holding C flattens to A and C and appends the traces of A, B and C in that
            // order.
            if (e is AggregateException aggregateException && aggregateException.InnerExceptions.Count > 0)
            {
                foreach (var innerExceptionsEnumerated in aggregateException.Flatten().InnerExceptions)
                {
                    Exception innerException = innerExceptionsEnumerated;
                    do
                    {
                        // An exception that was never thrown has a null StackTrace and adds no
                        // line, so the result can be an empty string.
                        if (!string.IsNullOrEmpty(innerException.StackTrace))
                        {
                            stackTraceBuilder.AppendLine(innerException.StackTrace);
                        }

                        innerException = innerException.InnerException;
                    } while (innerException != null);
                }
            }
            else
            {
                // Walks e and then each InnerException in turn, outermost first, adding one line
                // per non-empty trace.
                Exception currentException = e;
                do
                {
                    if (!string.IsNullOrEmpty(currentException.StackTrace))
                    {
                        stackTraceBuilder.AppendLine(currentException.StackTrace);
                    }

                    currentException = currentException.InnerException;
                } while (currentException != null);
            }

            return stackTraceBuilder.ToString();
        }
    }
}
