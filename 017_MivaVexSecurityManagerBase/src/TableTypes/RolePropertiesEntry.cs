/*
 * Role properties row whose equality covers RoleID, SPID and BasePermissionsID but ignores Title
 * and Description, so renaming a role does not change its identity in sets. The hash uses only
 * RoleID and SPID, which are among the compared fields, so equal entries still hash alike.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class RolePropertiesEntry : IEquatable<RolePropertiesEntry>
    {
        /// <summary>
        /// Virtual, so a derived class can override it; Equals and GetHashCode read it through the
        /// property.
        /// </summary>
        public virtual int RoleID { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public int SPID { get; set; }

        public long BasePermissionsID { get; set; }

        public bool Equals(RolePropertiesEntry other)
        {
            if (ReferenceEquals(other, null)) return false;
            if (ReferenceEquals(this, other)) return true;

            return RoleID == other.RoleID && SPID == other.SPID && BasePermissionsID == other.BasePermissionsID;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // A derived instance is never equal to a base one here.
            if (obj.GetType() != GetType()) return false;
            return Equals((RolePropertiesEntry)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // RoleID 3 with SPID 7 gives 1191 ^ 7 = 1184. Entries that differ only in
                // BasePermissionsID share a hash but are unequal.
                return (RoleID * 397) ^ SPID;
            }
        }

        public static bool operator ==(RolePropertiesEntry left, RolePropertiesEntry right)
        {
            // Null-safe through object.Equals: two nulls compare equal.
            return Equals(left, right);
        }

        public static bool operator !=(RolePropertiesEntry left, RolePropertiesEntry right)
        {
            return !Equals(left, right);
        }
    }
}
