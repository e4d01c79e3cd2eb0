/*
 * Pairs an optional group id with an item id and compares them by value, so equal pairs act as one
 * key in hash-based collections; a null GroupId matches only another null.
 */
using System;

namespace MivaVex.SecurityManager.Reports.AccessReports
{
    public class SharingLinkGroupItem : IEquatable<SharingLinkGroupItem>
    {
        public int? GroupId { get; set; }
        public int ItemId { get; set; }

        public override bool Equals(object obj)
        {
            // An object of any other type becomes null here and so compares unequal.
            return Equals(obj as SharingLinkGroupItem);
        }

        public bool Equals(SharingLinkGroupItem other)
        {
            return other != null &&
                   GroupId == other.GroupId &&
                   ItemId == other.ItemId;
        }

        public override int GetHashCode()
        {
            var hashCode = 321769700;
            // A null GroupId hashes to 0, which keeps equal pairs hashing alike.
            hashCode = hashCode * -1521134295 + GroupId.GetHashCode();
            hashCode = hashCode * -1521134295 + ItemId.GetHashCode();
            return hashCode;
        }
    }
}
