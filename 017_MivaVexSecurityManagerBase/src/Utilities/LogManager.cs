/*
 * Writes log entries to two sinks: an Application Insights telemetry client through a short-lived
 * Serilog logger, and System.Diagnostics.Trace. The public Write methods only translate their
 * flags into the verbose, traceOnly and logToFile switches of write or WriteEntry. Those build a
 * short telemetry message and a longer framed trace message and hand both to writeLog. writeLog
 * drops verbose entries unless VerboseLoggingEnabled is set, picks the level from the
 * EventLogEntryType, and reports its own failures to Trace. The telemetry client is fetched once
 * and cached in a static field.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Microsoft.ApplicationInsights;
using Serilog;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public static class LogManager
    {
        /// <summary>
        /// Global switch read on every write; while false, writeLog drops any entry marked verbose.
        /// </summary>
        public static bool VerboseLoggingEnabled { get; set; }



        /// <summary>
        /// Example: message "M", additionalInformation "A" and no stack trace give
        /// "M\r\n\nAdditional Information: A\r\n\n"; empty or null parts add no block.
        /// </summary>
        private static string getlogMessage(string message, string additionalInformation, string stackTrace)
        {
            string additionalInformationBlock = "Additional Information: " + additionalInformation + "\r\n\n";
            string stackTraceBlock = "Stack Trace: " + stackTrace;

            var logMessageToFormat = message + "\r\n\n";
            if (!string.IsNullOrEmpty(additionalInformation))
                logMessageToFormat += additionalInformationBlock;
            if (!string.IsNullOrEmpty(stackTrace))
                logMessageToFormat += stackTraceBlock;

            return logMessageToFormat;
        }

        private static string getTraceMessage(string message, string additionalInformation, string stackTrace)
        {
            // Frames the entry with a leading blank line and a dashed separator so consecutive
            // Trace entries stay apart.
            return "\r\n\n" + getlogMessage(message, additionalInformation, stackTrace) + "--------------------------------------------------";
        }

        /// <summary>
        /// logAlways and forceOperationLog write the entry even when it is verbose and verbose
        /// logging is off; doNotSendTelemetry keeps it out of telemetry, logToFile false out of Trace.
        /// </summary>
        public static void WriteException(Exception e, string additionalInformation = "", bool isVerbose = false, bool doNotSendTelemetry = false, bool logToFile = true, bool logAlways = false, bool forceOperationLog = false)
        {
            // Verbose survives only when neither override is set; doNotSendTelemetry becomes
            // write's traceOnly.
            write(e, EventLogEntryType.Error, additionalInformation, isVerbose && !logAlways && !forceOperationLog, doNotSendTelemetry, logToFile);
        }

        public static void WriteWarning(Exception e, string additionalInformation = "", bool isVerbose = false, bool sendToAppInsights = true)
        {
            // sendToAppInsights false is passed as traceOnly, so the entry reaches Trace only.
            write(e, EventLogEntryType.Warning, additionalInformation, isVerbose, !sendToAppInsights);
        }

        public static void WriteWarning(string message, bool isVerbose = false, bool includeStackTrace = false, bool traceOnly = false, bool logToEventLog = true)
        {
            // logToEventLog false is folded into traceOnly, which skips the telemetry sink while
            // Trace output still happens.
            WriteEntry(message, EventLogEntryType.Warning, isVerbose, includeStackTrace, traceOnly || !logToEventLog);
        }



        public static void WriteInformation(Exception e, string additionalInformation = "", bool isVerbose = false)
        {
            write(e, EventLogEntryType.Information, additionalInformation, isVerbose);
        }

        public static void WriteError(string message, bool isVerbose = false, bool includeStackTrace = false, bool traceOnly = false, bool logToEventLog = true)
        {
            WriteEntry(message, EventLogEntryType.Error, isVerbose, includeStackTrace, traceOnly || !logToEventLog);
        }

        private static TelemetryClient _telemetryClient;

        public static void WriteEntry(string message, EventLogEntryType entryType = EventLogEntryType.Information, bool isVerbose = false, bool includeStackTrace = false, bool traceOnly = false)
        {
            // Without an exception the same text, plus the current stack when asked, goes to both
            // sinks; only the trace copy gets the framing.
            var logMessage = getlogMessage(message, null, includeStackTrace ? Environment.StackTrace : null);
            var traceMessage = getTraceMessage(message, null, includeStackTrace ? Environment.StackTrace : null);
            writeLog(null, entryType, logMessage, traceMessage, isVerbose, traceOnly);
        }

        private static TelemetryClient getTelemetryClient()
        {
            // A null result is not cached, so a later call asks the accessor again.
            if (_telemetryClient == null)
            {
                _telemetryClient = ApplicationTelemetry.ApplicationInsightsTelemetryClientAccessor.Instance.GetCustomerSubscriptionTelemetryClient();
            }
            return _telemetryClient;
        }

        private static void write(Exception e, EventLogEntryType entryType, string additionalInformation, bool isVerbose, bool traceOnly = false, bool logToFile = true)
        {
            // Telemetry gets additionalInformation alone when given, otherwise the exception
            // message; the trace text always carries the exception message, extra information and
            // stack trace.
            var message = string.IsNullOrEmpty(additionalInformation) ? e.Message : additionalInformation;
            var traceMessage = getTraceMessage(e.Message, additionalInformation, e.StackTrace);
            writeLog(e, entryType, message, traceMessage, isVerbose, traceOnly, logToFile);
        }

        private static void writeLog(Exception ex, EventLogEntryType entryType, string logMessage, string traceMessage, bool isVerbose, bool traceOnly = false, bool logToFile = true)
        {
            // Checked first, so suppressed verbose entries cost no logger setup.
            if (isVerbose && !VerboseLoggingEnabled)
                return;

            try
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // A new Serilog configuration per call; with traceOnly set or no client available
                // it has no sinks, and the logger calls below write nothing.
                var serilogConfiguration = new LoggerConfiguration();
                var telemetryClient = traceOnly ? null : getTelemetryClient();

                if(telemetryClient != null)
                    serilogConfiguration.WriteTo.ApplicationInsights(telemetryClient, TelemetryConverter.Traces).Enrich.WithProperty("Application Version", version);
                using (var logger = serilogConfiguration.CreateLogger())
                {
                    switch (entryType)
                    {
                        case EventLogEntryType.Error:
                            if (ex != null)
                                logger.Error(ex, logMessage);
                            else
                                logger.Error(logMessage);
                            if (logToFile) Trace.TraceError(traceMessage);
                            break;
                        case EventLogEntryType.Warning:
                            if (ex != null)
                                logger.Warning(ex, logMessage);
                            else
                                logger.Warning(logMessage);
                            if (logToFile) Trace.TraceWarning(traceMessage);
                            break;
                        // Information and any other entry type land here.
                        default:
                            if (ex != null)
                                logger.Information(ex, logMessage);
                            else
                                logger.Information(logMessage);
                            if (logToFile) Trace.TraceInformation(traceMessage);
                            break;
                    }

                    // Flushed before the logger is disposed so buffered telemetry for this entry
                    // is sent.
                    telemetryClient?.Flush();
                }
            }
            catch (Exception exception)
            {
                // Any exception while logging is reported to Trace instead of reaching the caller.
                var errorMessage = getTraceMessage("Failed to write log", exception.Message, exception.StackTrace);
                Trace.TraceError(errorMessage);
            }
        }
    }

}
