/*
 * Forwards unhandled Web API exceptions to the analytics monitor, except ApiException instances.
 * The monitor is either injected or, with the parameterless constructor, picked up lazily from the
 * static AnalyticsMonitor. That happens on the first logged exception after both the monitor and
 * the application report themselves initialized; until then exceptions are dropped. LogAsync
 * clears the synchronization context and then runs the synchronous Log.
 */
using MivaVex.SecurityManager.Business.FeatureUsage;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.ExceptionHandling;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.SaaSComponents;

namespace MivaVex.SecurityManager.Application.Logger
{
    public class AnalyticMonitorLogger : ExceptionLogger
    {
        private IAnalyticsMonitor _analyticLogger;

        public AnalyticMonitorLogger(IAnalyticsMonitor analyticMonitor)
        {
            _analyticLogger = analyticMonitor;
        }

        public AnalyticMonitorLogger()
        {
        }

        public async override Task LogAsync(ExceptionLoggerContext context, CancellationToken cancellationToken)
        {
            await new SynchronizationContextRemover();
            Log(context);
        }

        public override void Log(ExceptionLoggerContext context)
        {
            // Once resolved, the monitor stays in the field, so later calls skip these checks.
            if (_analyticLogger == null &&
                AnalyticsMonitor.IsInitialized &&
                SecurityManagerApplication.InitializationState != null &&
                SecurityManagerApplication.InitializationState.Initialized)
            {
                _analyticLogger = AnalyticsMonitor.Monitor;
            }

            if (_analyticLogger == null)
            {
                return;
            }

            if (shouldRecordException(context.Exception))
            {
                _analyticLogger.RecordException(context.Exception);
            }
        }


        private static bool shouldRecordException(Exception ex)
        {
            // The is test also matches subclasses of ApiException, so none of them are recorded.
            if (ex is ApiException)
            {
                return false;
            }
            return true;
        }
    }
}
