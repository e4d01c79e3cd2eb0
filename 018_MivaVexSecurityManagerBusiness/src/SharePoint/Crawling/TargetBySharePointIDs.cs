/*
 * Applies the database-ID target's set comparison and matching hash to SharePoint GUIDs; only the
 * site collection IDs stay untyped objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling
{
    /// <summary>
    /// The objects a crawler target picks by their SharePoint IDs. Two instances are equal when
    /// they hold the same IDs, in any order.
    /// </summary>
    [DataContract]
    public class TargetBySharePointIDs : IEquatable<TargetBySharePointIDs>
    {
        [DataMember]
        public List<Guid> TenantIDs { get; set; } = new List<Guid>();
        /// <summary>
        /// Elements are matched by their own Equals, and a null element hashes as 0.
        /// </summary>
        [DataMember]
        public List<object> SiteCollectionIDs { get; set; } = new List<object>();
        [DataMember]
        public List<Guid> SiteIDs { get; set; } = new List<Guid>();
        [DataMember]
        public List<Guid> ListIDs { get; set; } = new List<Guid>();

        public bool Equals(TargetBySharePointIDs other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Every list is compared as a set, so [A, B, A] equals [B, A] for any GUIDs A and B.
            return new HashSet<Guid>(TenantIDs).SetEquals(other.TenantIDs) &&
                   new HashSet<object>(SiteCollectionIDs).SetEquals(other.SiteCollectionIDs) &&
                   new HashSet<Guid>(SiteIDs).SetEquals(other.SiteIDs) &&
                   new HashSet<Guid>(ListIDs).SetEquals(other.ListIDs);
        }

        public override bool Equals(object obj)
        {
            // An object of any other type, or null, becomes null through the cast and so compares
            // unequal.
            return Equals(obj as TargetBySharePointIDs);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // XOR keeps the hash order-free, and Distinct stops repeated GUIDs from cancelling
                // each other out.
                var hashCode = TenantIDs.Distinct().Aggregate(0, (h, id) => h ^ id.GetHashCode());
                // Multiplying the running hash by 397 before each list is folded in means the same
                // GUID gives a different hash in TenantIDs than in SiteIDs.
                hashCode = (hashCode * 397) ^ SiteCollectionIDs.Distinct().Aggregate(0, (h, id) => h ^ (id?.GetHashCode() ?? 0));
                hashCode = (hashCode * 397) ^ SiteIDs.Distinct().Aggregate(0, (h, id) => h ^ id.GetHashCode());
                hashCode = (hashCode * 397) ^ ListIDs.Distinct().Aggregate(0, (h, id) => h ^ id.GetHashCode());
                return hashCode;
            }
        }
    }
}
