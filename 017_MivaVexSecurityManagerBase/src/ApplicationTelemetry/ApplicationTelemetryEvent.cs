/*
 * Fluent builder for a named telemetry event. Create sets the name, and each WithProperty or
 * WithMetric call adds or overwrites one entry and returns the same object, so calls can be
 * chained.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.ApplicationTelemetry
{
    public class ApplicationTelemetryEvent
    {
        public string EventName { get; }
        /// <summary>
        /// Stays null until the first WithProperty call, so readers must handle null when no
        /// property was added; Metrics behaves the same way with WithMetric.
        /// </summary>
        public IDictionary<string, string> Properties { get; private set; }
        public IDictionary<string, double> Metrics { get; private set; }

        private ApplicationTelemetryEvent(string eventName)
        {
            EventName = eventName;
        }

        public static ApplicationTelemetryEvent Create(string eventName)
        {
            return new ApplicationTelemetryEvent(eventName);
        }

        public ApplicationTelemetryEvent WithProperty(string propertyName, DateTime value)
        {
            ensureProperties();

            // The value is converted to UTC first and then written in round-trip "o" form, so
            // local and UTC inputs for the same instant give the same string.
            Properties[propertyName] = value.ToUniversalTime().ToString("o");

            return this;
        }

        public ApplicationTelemetryEvent WithProperty(string propertyName, string propertyValue)
        {
            ensureProperties();
            Properties[propertyName] = propertyValue;

            return this;
        }

        public ApplicationTelemetryEvent WithMetric(string propertyName, double value)
        {
            ensureMetrics();
            Metrics[propertyName] = value;

            return this;
        }

        private void ensureProperties()
        {
            if (Properties != null)
            {
                return;
            }

            Properties = new Dictionary<string, string>();
        }

        private void ensureMetrics()
        {
            if (Metrics != null)
            {
                return;
            }

            Metrics = new Dictionary<string, double>();
        }
    }
}
