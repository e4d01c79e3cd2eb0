/*
 * Holds a flattened copy of a Graph directory user, built either empty or from a
 * Microsoft.Graph.User. Its fields are copied, some are passed through Truncate with fixed limits,
 * and the guest, deleted and cloud flags are derived. Equality, hashing and the == and !=
 * operators all depend on Id alone, so two instances with the same Guid match regardless of their
 * other properties and collapse to one entry in sets or dictionaries.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.SPO.Graph
{
    public class MsGraphUser : IEquatable<MsGraphUser>
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Email { get; set; }
        public int PrincipalTypeID { get; set; }

        public bool? AccountEnabled { get; set; }

        public bool ExternalUser { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime? DeletedDateTime { get; set; }

        public DateTime? CreatedDateTime { get; set; }

        public bool IsCloudUser { get; set; } = false;

        public string Country { get; set; } = null;
        public string State { get; set; } = null;
        public string City { get; set; } = null;
        public string PostalCode { get; set; } = null;
        public string StreetAddress { get; set; } = null;
        public string UsageLocation { get; set; } = null;
        public string Department { get; set; } = null;
        public string JobTitle { get; set; } = null;

        public MsGraphUser()
        {
            PrincipalTypeID = 2;
        }

        public MsGraphUser(Microsoft.Graph.User user) {
            // Guid.Parse throws if user.Id is null or not a GUID, so the source user must carry a
            // valid id.
            this.Id = Guid.Parse(user.Id);
            this.DisplayName = user.DisplayName;
            this.AccountEnabled = user.AccountEnabled;
            // Only the exact, case-sensitive text Guest marks an external user, and a null
            // UserType gives false.
            this.ExternalUser = user.UserType?.Equals("Guest") ?? false;
            this.PrincipalTypeID = 2;
            this.Name = user.UserPrincipalName.Truncate(300);
            this.Email = user.Mail;
            DateTimeOffset? deletedDateTime = user.DeletedDateTime;
            // The deletion time keeps the offset's own clock time via DateTime without converting
            // to UTC, unlike CreatedDateTime below.
            this.DeletedDateTime = ((deletedDateTime != null) ? new DateTime?(deletedDateTime.GetValueOrDefault().DateTime) : null);
            this.Country = user.Country.Truncate(1024);
            this.State = user.State.Truncate(1024);
            this.City = user.City.Truncate(1024);
            this.StreetAddress = user.StreetAddress.Truncate(1024);
            this.PostalCode = user.PostalCode.Truncate(100);
            this.UsageLocation = user.UsageLocation.Truncate(1024);
            this.JobTitle = user.JobTitle.Truncate(1024);
            this.Department = user.Department.Truncate(1024);
            
            DateTime? deletedDateTimeLocal = this.DeletedDateTime;
            // IsDeleted is derived rather than read, so it is true exactly when a deletion time
            // was present.
            this.IsDeleted = deletedDateTimeLocal.HasValue;
            // A user with no on-premises security identifier is treated as cloud-only.
            this.IsCloudUser = (user.OnPremisesSecurityIdentifier == null);

            // The typed CreatedDateTime is preferred. When it is absent, a createdDateTime entry
            // in AdditionalData is parsed from its text, and a missing or null entry leaves
            // CreatedDateTime null.
            deletedDateTime = user.CreatedDateTime;
            if (deletedDateTime.HasValue)
            {
                this.CreatedDateTime = (user.CreatedDateTime.Value.UtcDateTime);
            }
            else if (user.AdditionalData != null && user.AdditionalData.ContainsKey("createdDateTime"))
            {
                if (user.AdditionalData["createdDateTime"] != null) {
                    this.CreatedDateTime = DateTime.Parse(user.AdditionalData["createdDateTime"].ToString());
                }
            }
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

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((MsGraphUser)obj);
        }

        public bool Equals(MsGraphUser other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Unlike the object overload, this one does no type check, so a derived instance with
            // the same Id compares equal.
            return Id.Equals(other.Id);
        }

        public override int GetHashCode() => Id.GetHashCode();

        public static bool operator ==(MsGraphUser left, MsGraphUser right) => object.Equals(left, right);
        public static bool operator !=(MsGraphUser left, MsGraphUser right) => !object.Equals(left, right);
    }
}
