/*
 * Holds one site-and-reviewer row and gives it value equality over all six fields with a matching
 * hash, so identical rows collapse in sets and dictionaries.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class PermissionsReviewSitesAndReviewersEntry : IEquatable<PermissionsReviewSitesAndReviewersEntry>
    {
        public int SiteId { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        public int? PrincipalId { get; set; }

        public bool IsDisabledAsReviewer { get; set; }

        public bool? IsDeleted { get; set; }

        public bool? AccountEnabled { get; set; }

        public bool Equals(PermissionsReviewSitesAndReviewersEntry other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Nullable fields compare lifted: null equals only null, so an IsDeleted of null and
            // one of false differ.
            return SiteId == other.SiteId && SiteType == other.SiteType && PrincipalId == other.PrincipalId &&
                   IsDisabledAsReviewer == other.IsDisabledAsReviewer && IsDeleted == other.IsDeleted &&
                   AccountEnabled == other.AccountEnabled;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PermissionsReviewSitesAndReviewersEntry) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Each step multiplies by 397 and XORs in the next field, wrapping on overflow.
                var hashCode = SiteId;
                hashCode = (hashCode * 397) ^ (int) SiteType;
                // A null PrincipalId hashes as 0, the same as PrincipalId 0, so such rows share a
                // hash though Equals keeps them apart; the same holds for null and false in the
                // two nullable flags.
                hashCode = (hashCode * 397) ^ PrincipalId.GetHashCode();
                hashCode = (hashCode * 397) ^ IsDisabledAsReviewer.GetHashCode();
                hashCode = (hashCode * 397) ^ IsDeleted.GetHashCode();
                hashCode = (hashCode * 397) ^ AccountEnabled.GetHashCode();
                return hashCode;
            }
        }
    }
}
