/*
 * Retention policy compared by value: two policies are equal when their active state, period count
 * and interval all match.
 */
using System;

namespace MivaVex.SecurityManager.Base.DataRetention
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class AlertableDataRetentionPolicy : DataRetentionPolicy, IEquatable<AlertableDataRetentionPolicy>
    {
        public bool Equals(AlertableDataRetentionPolicy other)
        {
            return this.IsActive == other.IsActive
                && this.PeriodCount == other.PeriodCount
                && this.Interval == other.Interval;
        }
    }
}
