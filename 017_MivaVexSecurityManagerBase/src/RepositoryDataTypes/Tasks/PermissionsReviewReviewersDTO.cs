/*
 * Pairs a site with a reviewer principal and gives the pair value equality on both IDs, so
 * duplicates merge in sets and dictionary keys.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class PermissionsReviewReviewersDTO : IEquatable<PermissionsReviewReviewersDTO>
    {
        public int SiteID { get; set; }

        public int PrincipalID { get; set; }

        public bool Equals(PermissionsReviewReviewersDTO other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return SiteID == other.SiteID && PrincipalID == other.PrincipalID;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PermissionsReviewReviewersDTO) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Overflow wraps inside unchecked. Example: SiteID 2 and PrincipalID 5 give 794 ^
                // 5 = 799.
                return (SiteID * 397) ^ PrincipalID;
            }
        }
    }
}
