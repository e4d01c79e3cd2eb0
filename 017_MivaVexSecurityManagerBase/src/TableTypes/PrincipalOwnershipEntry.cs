/*
 * Group-user ownership pair compared by value on both ids. Equality, hashing and ToString use only
 * GroupID and UserID, so repeated pairs collapse into one in hash-based collections.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class PrincipalOwnershipEntry : IEquatable<PrincipalOwnershipEntry>
    { 
        public int GroupID { get; set; }

        public int UserID { get; set; }

        public PrincipalOwnershipEntry(int groupID, int userID)
        {
            GroupID = groupID;
            UserID = userID;
        }

        public override string ToString()
        {
            return $"GroupID: {GroupID}, UserID: {UserID}";
        }

        public bool Equals(PrincipalOwnershipEntry other)
        {
            // No == overload exists here, so this checks only for a null reference.
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return GroupID == other.GroupID && UserID == other.UserID;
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

            // Rejects instances of any other runtime type, including derived types.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((PrincipalOwnershipEntry)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Same scheme as the membership entry: (2,5) hashes to 799. unchecked lets the
                // multiplication wrap on overflow.
                return (GroupID * 397) ^ UserID;
            }
        }
    }
}
