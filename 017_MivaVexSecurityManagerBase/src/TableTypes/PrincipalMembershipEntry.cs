/*
 * Group-user pair with value equality on both ids. Equality, hashing and ToString all use only
 * GroupID and UserID, so duplicate pairs collapse into one in sets and dictionaries.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class PrincipalMembershipEntry : IEquatable<PrincipalMembershipEntry>
    { 
        public int GroupID { get; set; }

        public int UserID { get; set; }

        public PrincipalMembershipEntry(int groupID, int userID)
        {
            GroupID = groupID;
            UserID = userID;
        }

        public override string ToString()
        {
            return $"GroupID: {GroupID}, UserID: {UserID}";
        }

        public bool Equals(PrincipalMembershipEntry other)
        {
            // This class defines no == operator, so this is a plain reference null check.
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

            // An exact type match is required, so a derived instance never equals a base one.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((PrincipalMembershipEntry)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplying by 397 before the XOR separates swapped pairs. GroupID 2 with UserID
                // 5 gives 794 ^ 5 = 799, while (5,2) gives 1985 ^ 2 = 1987. unchecked lets large
                // GroupID values wrap instead of throwing.
                return (GroupID * 397) ^ UserID;
            }
        }
    }
}
