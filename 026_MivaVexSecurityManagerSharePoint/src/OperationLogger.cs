/*
 * Collects timing and value data for one SharePoint site crawl and sends it as a single telemetry
 * event. Callers register metric and property values by name, and only names from two fixed sets
 * are accepted. Values are kept per instance in two dictionaries keyed by name. WriteLogEntry then
 * builds the event, resolves any deferred values at that moment, and passes the event to the
 * telemetry service.
 */
using System;
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.ApplicationTelemetry;
using MivaVex.SecurityManager.Business.SharePoint.CrawlerInterfaces;

namespace MivaVex.SecurityManager.SharePointWorker
{
    internal class OperationLogger : ILogger
    {
        /// <summary>
        /// These are the accepted metric names. Any other name makes the logging methods throw
        /// NotSupportedException, and WriteLogEntry writes each of these with a default of 0.
        /// </summary>
        public static readonly HashSet<string> _metrics = new HashSet<string>()
        {
            "DurationInSeconds",
            "Subsites",
            "ListItems",
            "ObjectsWithUniquePermissions",
            "CrawlDurationInSeconds",
            "TotalRequests",
            "TotalRequestTimeInSeconds",
            "RequestsThrottled",
            "ThrottledWaitTimeInSeconds",
            "InsertToCrawlDurationInSeconds",
            "DbSyncDurationInSeconds",
            "CalculateRbsAdminDataDurationInSeconds",
            "InitialDeleteDurationInSeconds"
        };

        /// <summary>
        /// Accepted property names; each one is written as an empty string unless it is set.
        /// </summary>
        private static readonly HashSet<string> _properties = new HashSet<string>()
        {
            "TenantId",
            "StartTime",
            "Site",
            "IsFullCrawl",
            "IsManualSync",
            "Error"
        };

        private readonly Dictionary<string, LoggedValue<double>> _loggedMetricValues =
            new Dictionary<string, LoggedValue<double>>();

        private readonly Dictionary<string, LoggedValue<string>> _loggedPropertyValues =
            new Dictionary<string, LoggedValue<string>>();

        private readonly IApplicationTelemetryService _applicationTelemetryService;
        /// <summary>
        /// Captured at construction; both the StartTime property and the DurationInSeconds metric
        /// are measured from it.
        /// </summary>
        private readonly DateTime _startTime;
        private readonly string _siteUrl;
        private readonly int _tenantId;

        public OperationLogger(int tenantId, string siteUrl,
            IApplicationTelemetryService applicationTelemetryService)
        {
            _tenantId = tenantId;
            _siteUrl = siteUrl;
            _applicationTelemetryService = applicationTelemetryService;
            _startTime = DateTime.UtcNow;
        }

        public void WriteLogEntry()
        {
            var telemetryEvent = ApplicationTelemetryEvent.Create("SharePointSiteCrawlCompleted");

            // Defaults go first so that every accepted name appears in the event even when nothing
            // was logged for it.
            foreach (var property in _properties)
            {
                telemetryEvent.WithProperty(property, "");
            }

            foreach (var metric in _metrics)
            {
                telemetryEvent.WithMetric(metric, 0);
            }

            telemetryEvent.WithProperty("TenantId", _tenantId.ToString())
                .WithProperty("StartTime", _startTime)
                .WithProperty("Site", _siteUrl)
                .WithMetric("DurationInSeconds", (DateTime.UtcNow - _startTime).TotalSeconds);

            // Logged values are applied last, after the defaults and fixed values. Deferred values
            // run their factories here, so they reflect the state at flush, and a factory that
            // throws stops the event from being tracked.
            foreach (var kvp in _loggedPropertyValues)
            {
                telemetryEvent.WithProperty(kvp.Value.Name, kvp.Value.Value);
            }

            foreach (var kvp in _loggedMetricValues)
            {
                telemetryEvent.WithMetric(kvp.Value.Name, kvp.Value.Value);
            }

            _applicationTelemetryService.TrackEvent(telemetryEvent);
        }

        public void LogPropertyValueOnFlush(Func<string> valueFactory, string property)
        {
            if (!_properties.Contains(property))
            {
                throw new NotSupportedException($"Property {property} is not recognized");
            }

            // The indexer replaces an earlier registration for the same name, and the factory runs
            // only when WriteLogEntry is called.
            _loggedPropertyValues[property] = new LoggedValue<string>(property, valueFactory);
        }

        public void LogMetricValueOnFlush(Func<double> valueFactory, string metricName)
        {
            if (!_metrics.Contains(metricName))
            {
                throw new NotSupportedException($"Metric {metricName} is not recognized");
            }

            _loggedMetricValues[metricName] = new LoggedValue<double>(metricName, valueFactory);
        }

        public double LogDuration(Action action, string metricName)
        {
            if (!_metrics.Contains(metricName))
            {
                throw new NotSupportedException($"Metric {metricName} is not recognized");
            }

            double durationInSeconds;
            var dtStart = DateTime.UtcNow;
            // The finally block records the duration even when the action throws; the exception
            // then propagates and nothing is returned.
            try
            {
                action();
            }
            finally
            {
                durationInSeconds = (DateTime.UtcNow - dtStart).TotalSeconds;
                // Add throws ArgumentException if this metric already has a recorded value,
                // whether from an earlier LogDuration or from LogMetricValueOnFlush.
                _loggedMetricValues.Add(metricName, new LoggedValue<double>(metricName, durationInSeconds));
            }

            return durationInSeconds;
        }

        /// <summary>
        /// Holds either a fixed value or a factory, and Value uses the factory whenever one is set.
        /// </summary>
        private class LoggedValue<T>
        {
            private readonly T _directValue;

            private readonly Func<T> _lazyValueFactory;

            public LoggedValue(string name, T value)
            {
                Name = name;
                _directValue = value;
            }

#pragma warning disable CA1801 // Review unused parameters
            public LoggedValue(string name, Func<T> valueFactory)
#pragma warning restore CA1801 // Review unused parameters
            {
                // Rejecting null keeps Value from falling back to default(T) for an entry built
                // with a factory.
                if (valueFactory == null)
                {
                    throw new ArgumentNullException(nameof(valueFactory));
                }

                Name = name;
                _lazyValueFactory = valueFactory;
            }

            public string Name { get; }

            public T Value
            {
                get
                {
                    if (_lazyValueFactory != null)
                    {
                        return _lazyValueFactory();
                    }

                    return _directValue;
                }
            }
        }
    }
}
