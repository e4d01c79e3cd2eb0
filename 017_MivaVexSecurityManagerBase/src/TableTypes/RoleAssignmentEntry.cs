/*
 * Scope-principal-role triple with value equality over all three ids, plus null-safe == and !=
 * operators. There is no constructor, so a new instance holds zeros until its properties are set.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class RoleAssignmentEntry : IEquatable<RoleAssignmentEntry>
    {
        public int ScopeID { get; set; }
        public int PrincipalID { get; set; }
        public int RoleID { get; set; }

        public bool Equals(RoleAssignmentEntry other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // All three ids must match; a difference in RoleID alone already makes two entries
            // unequal.
            return ScopeID == other.ScopeID && PrincipalID == other.PrincipalID && RoleID == other.RoleID;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Only exactly matching runtime types can be equal.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((RoleAssignmentEntry)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Folds the ids in order with multiply-by-397 and XOR. For (1,2,3): 1*397=397,
                // 397^2=399, 399*397=158403, 158403^3=158400. unchecked lets overflow wrap.
                var hashCode = ScopeID;
                hashCode = (hashCode * 397) ^ PrincipalID;
                hashCode = (hashCode * 397) ^ RoleID;
                return hashCode;
            }
        }

        public static bool operator ==(RoleAssignmentEntry left, RoleAssignmentEntry right)
        {
            // Goes through object.Equals, so two nulls are equal and a single null is not, without
            // throwing.
            return Equals(left, right);
        }

        public static bool operator !=(RoleAssignmentEntry left, RoleAssignmentEntry right)
        {
            return !Equals(left, right);
        }
    }
}
