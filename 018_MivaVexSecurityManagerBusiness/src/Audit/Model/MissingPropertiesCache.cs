/*
 * Collects missing audit properties from blob batches in a process-wide static set and reports
 * each one once to analytics. Add merges batches under a lock, MissingPropertiesCount and
 * ClearCache read or empty the same set, and ReportMissingPropertiesToCounty walks it, marking
 * entries in a second set so later calls skip them. Unknown properties are tracked one by one,
 * while unknown operations are grouped by name and record type and tracked after the lock is
 * released.
 */
using MivaVex.SecurityManager.Business.FeatureUsage;
using static MivaVex.SecurityManager.Business.FeatureUsage.AnalyticsMonitor;
using MivaVex.SecurityManager.Business.FeatureUsage.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Audit.Model
{
    public class MissingPropertiesCache
    {
        /// <summary>
        /// Pending entries; every access locks on this set, and that lock also guards the sent set
        /// during reporting.
        /// </summary>
        private static readonly HashSet<AuditBlobMissingProperty> _missingProperties = new HashSet<AuditBlobMissingProperty>();

        /// <summary>
        /// Never cleared, so an entry reported once is not reported again even after ClearCache and
        /// a later Add; equality comes from AuditBlobMissingProperty.
        /// </summary>
        private static readonly HashSet<AuditBlobMissingProperty> _missingPropertiesSentToCountly = new HashSet<AuditBlobMissingProperty>();

        public static void Add(HashSet<AuditBlobMissingProperty> missingProperties)
        {
            // Null or empty input returns before the lock is taken.
            if (missingProperties == null || !missingProperties.Any())
            {
                return;
            }

            lock (_missingProperties)
            {
                _missingProperties.AddRange(missingProperties);
            }
        }

        public static int MissingPropertiesCount
        {
            get
            {
                lock (_missingProperties)
                {
                    return _missingProperties.Count;
                }

            }
        }

        public static void ClearCache()
        {
            lock (_missingProperties)
            {
                _missingProperties.Clear();
            }
        }

        public static void SaveMissingPropertiesData()
        {
        }

        public static void ReportMissingPropertiesToCounty()
        {
            HashSet<string> missingOperations = new HashSet<string>();
            

            lock (_missingProperties)
            {
                foreach (var missingProperty in _missingProperties)
                {
                    if (! _missingPropertiesSentToCountly.Contains(missingProperty))
                    {
                        _missingPropertiesSentToCountly.Add(missingProperty);
                        // One entry can count both as an unknown operation and as an unknown
                        // property.
                        if (missingProperty.IsUnknownOperation)
                        {
                            // Keyed by quoted operation and record type, so entries for one pair
                            // with different properties give a single event.
                            missingOperations.Add($"'{missingProperty.OperationName}' - '{missingProperty.ReportType}'");
                        }
                        if (missingProperty.IsUnknownProperty)
                        {
                            Monitor.TrackFeature(TrackedFeature.Create("Audit Missing Schema Properties").AddSegmentation("Operation", missingProperty.OperationName).AddSegmentation("Property", missingProperty.PropertyName).AddSegmentation("Record Type", missingProperty.ReportType).AddSegmentation("Composite", $"'{missingProperty.OperationName}' - '{missingProperty.ReportType}' - '{missingProperty.PropertyName}'"));
                        }
                    }
                }
            }

            // Runs after the lock is released, so these tracking calls do not hold it.
            foreach (string missingOperation in missingOperations)
            {
                Monitor.TrackFeature(TrackedFeature.Create("Audit Missing Operations").AddSegmentation("Operation", missingOperation));
            }

        }
    }
}
