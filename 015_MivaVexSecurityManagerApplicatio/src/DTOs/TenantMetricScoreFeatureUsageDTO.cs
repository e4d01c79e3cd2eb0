/*
 * Holds one immutable tenant score record, set once by the constructor, with value equality: two
 * instances are equal when all nine properties match, the hash code mixes the same nine values,
 * and == and != go through the same Equals, so every comparison path agrees.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Application.DTOs
{
    public class TenantMetricScoreFeatureUsageDTO : IEquatable<TenantMetricScoreFeatureUsageDTO>
    {
        /// <summary>
        /// These properties are get-only, so they can only be set in the constructor, and the hash
        /// code stays stable while an instance sits in a dictionary or set.
        /// </summary>
        public int TenantId { get; }
        public int SnapshotId { get; }
        public string AdminType { get; }
        public bool IsOnline { get; }
        public bool IsSnapshot { get; }
        public int Score { get; }
        public int MaxScore { get; }
        public string TheMostCriticalMetricName { get; }
        public int TheMostCriticalMetricValue { get; }

        public TenantMetricScoreFeatureUsageDTO(int tenantId, int snapshotId, string adminType, bool isOnline, bool isSnapshot, int score, int maxScore, string theMostCriticalMetricName, int theMostCriticalMetricValue)
        {
            this.TenantId = tenantId;
            this.SnapshotId = snapshotId;
            this.AdminType = adminType;
            this.IsOnline = isOnline;
            this.IsSnapshot = isSnapshot;
            this.Score = score;
            this.MaxScore = maxScore;
            this.TheMostCriticalMetricName = theMostCriticalMetricName;
            this.TheMostCriticalMetricValue = theMostCriticalMetricValue;
        }

        public override bool Equals(object obj)
        {
            // A null argument, or an object of another type, becomes null through as, and the
            // typed overload then returns false.
            return Equals(obj as TenantMetricScoreFeatureUsageDTO);
        }

        public bool Equals(TenantMetricScoreFeatureUsageDTO other)
        {
            // Strings compare with ordinal, case-sensitive ==, and two null names count as equal.
            // The != here goes through the operator below, whose default comparer checks for null
            // before calling back into Equals.
            return other != null &&
                   TenantId == other.TenantId &&
                   SnapshotId == other.SnapshotId &&
                   AdminType == other.AdminType &&
                   IsOnline == other.IsOnline &&
                   IsSnapshot == other.IsSnapshot &&
                   Score == other.Score &&
                   MaxScore == other.MaxScore &&
                   TheMostCriticalMetricName == other.TheMostCriticalMetricName &&
                   TheMostCriticalMetricValue == other.TheMostCriticalMetricValue;
        }

        public override int GetHashCode()
        {
            // Each field is folded in by multiplying the running value and adding that field's
            // hash. Overflow wraps in the default unchecked context, and null strings hash as zero
            // through EqualityComparer.
            var hashCode = -1098719571;
            hashCode = hashCode * -1521134295 + TenantId.GetHashCode();
            hashCode = hashCode * -1521134295 + SnapshotId.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(AdminType);
            hashCode = hashCode * -1521134295 + IsOnline.GetHashCode();
            hashCode = hashCode * -1521134295 + IsSnapshot.GetHashCode();
            hashCode = hashCode * -1521134295 + Score.GetHashCode();
            hashCode = hashCode * -1521134295 + MaxScore.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(TheMostCriticalMetricName);
            hashCode = hashCode * -1521134295 + TheMostCriticalMetricValue.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(TenantMetricScoreFeatureUsageDTO scoreUsage1, TenantMetricScoreFeatureUsageDTO scoreUsage2)
        {
            // Two null operands compare equal and one null operand compares unequal, without
            // Equals being called on null.
            return EqualityComparer<TenantMetricScoreFeatureUsageDTO>.Default.Equals(scoreUsage1, scoreUsage2);
        }

        public static bool operator !=(TenantMetricScoreFeatureUsageDTO scoreUsage1, TenantMetricScoreFeatureUsageDTO scoreUsage2)
        {
            return !(scoreUsage1 == scoreUsage2);
        }
    }
}
