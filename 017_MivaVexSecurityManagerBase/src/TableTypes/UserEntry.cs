/*
 * User row compared by name (case-insensitive, ordinal rules) together with PrincipalTypeID.
 * Display name, email and the enabled, external and licence flags are ignored by equality, hashing
 * and the operators. The same name under two principal types gives two distinct entries.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class UserEntry : IEquatable<UserEntry>
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public int PrincipalTypeID { get; set; }

        /// <summary>
        /// Nullable, so the value can be left unset as well as true or false.
        /// </summary>
        public bool? AccountEnabled { get; set; }

        public bool ExternalUser { get; set; }

        public bool? IsLicensed { get; set; }

        public bool Equals(UserEntry other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // string.Compare treats two null names as equal, so two nameless entries with the same
            // type id are equal.
            return string.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase) == 0 && PrincipalTypeID == other.PrincipalTypeID;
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

            // Only exactly matching runtime types can be equal.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((UserEntry)obj);
        }

        public override int GetHashCode()
        {
            // Multiplication binds tighter than XOR: the lowercased name's hash times 397 is XORed
            // with the type id. A null name contributes 0, leaving just PrincipalTypeID.
            return (Name != null ? Name.ToLower().GetHashCode() : 0) * 397 ^ PrincipalTypeID;
        }

        public static bool operator ==(UserEntry left, UserEntry right)
        {
            // Null-safe through object.Equals.
            return Equals(left, right);
        }

        public static bool operator !=(UserEntry left, UserEntry right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return $"Name: {Name}";
        }
    }
}
