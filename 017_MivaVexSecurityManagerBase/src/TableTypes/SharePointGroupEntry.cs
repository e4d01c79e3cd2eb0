/*
 * Group row identified by Name alone, compared case-insensitively with ordinal rules. DisplayName
 * and GroupSharingLinkKind play no part in equality, hashing or ==. Two entries with null names
 * are equal and both hash to 0.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class SharePointGroupEntry : IEquatable<SharePointGroupEntry>
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public int? GroupSharingLinkKind { get; set; }

        public bool Equals(SharePointGroupEntry other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // "Owners" and "owners" compare equal, and a null name equals only another null name.
            return string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((SharePointGroupEntry)obj);
        }

        public override int GetHashCode()
        {
            // Lowercasing keeps the hash in step with case-insensitive equality, so names that
            // differ only in case share a hash.
            return Name != null ? Name.ToLower().GetHashCode() : 0;
        }

        public static bool operator ==(SharePointGroupEntry left, SharePointGroupEntry right)
        {
            // Delegates to object.Equals, which handles null on either side.
            return Equals(left, right);
        }

        public static bool operator !=(SharePointGroupEntry left, SharePointGroupEntry right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            // Shows only the name, the same field that equality uses.
            return $"Name: {Name}";
        }
    }
}
