/*
 * Represents a principal whose equality, hashing and operators use only Name and PrincipalTypeID,
 * so instances differing in Id, Email or other fields compare equal and collide in hash sets.
 */
using System;

namespace MivaVex.SecurityManager.Office365GroupsWorker.Model
{
    public class Principal : IEquatable<Principal>
    {
        public string Id { get; set; }
        public Guid? PrincipalSPGuid { get; set; }
        public string Name { get; set; }
        public int PrincipalTypeID { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public bool ExternalUser { get; set; }
        public bool Equals(Principal other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Name comparison is ordinal and case-sensitive, and two null Names count as equal.
            return string.Equals(Name, other.Name) && PrincipalTypeID == other.PrincipalTypeID;

        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact-type check means a derived instance never equals a base Principal here.
            if (obj.GetType() != GetType()) return false;
            return Equals((Principal)obj);

        }
        public override int GetHashCode()
        {

            // Multiplication binds before XOR; a null Name with type 3 gives 0*397^3 = 3.
            return (Name != null ? Name.GetHashCode() : 0) * 397 ^ PrincipalTypeID;
        }

        public static bool operator ==(Principal left, Principal right)
        {

            // Static object.Equals treats two nulls as equal, treats one null as unequal, and
            // otherwise calls the override above.
            return Equals(left, right);
        }

        public static bool operator !=(Principal left, Principal right)
        {
            return !Equals(left, right);
        }
    }
   
}
