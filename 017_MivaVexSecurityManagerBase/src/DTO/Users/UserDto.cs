/*
 * User record whose equality and hash use only TenantId and Id. Two records for the same user in
 * one tenant therefore compare equal even when name, email or Guid differ.
 */
#nullable enable
using System;
using System.ComponentModel.DataAnnotations;

namespace MivaVex.SecurityManager.Base.DTO.Users
{
    public class UserDto : IEquatable<UserDto>
    {
        public Guid? Guid { get; set; }
        public int TenantId { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public int GroupSharingLinkKindID { get; set; }

        #region Equalities

        public bool Equals(UserDto? other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return TenantId == other.TenantId && Id == other.Id;
        }

        public override bool Equals(object? obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires the exact runtime type, so a subclass instance never equals a plain UserDto
            // through this overload.
            if (obj.GetType() != GetType())
                return false;
            return Equals((UserDto) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplication binds before XOR, and unchecked lets it wrap on overflow; for
                // example, TenantId 2 and Id 5 give 794 ^ 5 = 799.
                return TenantId * 397 ^ Id.GetHashCode();
            }
        }

        public static bool operator ==(UserDto left, UserDto right)
        {
            // Static object.Equals returns true for two nulls and false for one null; otherwise it
            // calls Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(UserDto left, UserDto right)
        {
            return !Equals(left, right);
        }

        #endregion
    }
}
