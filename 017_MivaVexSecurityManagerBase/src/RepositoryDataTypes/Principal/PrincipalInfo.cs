using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Interfaces;
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    /// <summary>
    /// PrincipalInfo class, which modeles properties, that are used to create a new principal or update a existing one.
    /// </summary>
    public class PrincipalInfo : IPrincipalFilterValues, IEquatable<PrincipalInfo>
    {
        #region "Properties" 
        ///<summary>
        /// PrincipalID of the principal.
        ///</summary>
        public virtual int PrincipalID { get; set; }
        ///<summary>
        /// Name (the username of the user or the email address of the group) of the principal.
        ///</summary>
        public string Name { get; set; }
        ///<summary>
        /// Type the principal.
        ///</summary>
        public virtual PrincipalTypeEnum PrincipalType { get; set; }
        ///<summary>
        /// Display name of the principal.
        ///</summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Email address of the principal.
        /// </summary>
        public string Email { get; set; }
        ///<summary>
        /// Account enabled flag of the principal.
        ///</summary>
        public bool? AccountEnabled { get; set; }
        ///<summary>
        /// External user flag.
        ///</summary>
        public bool ExternalUser { get; set; }
        /// <summary>
        /// Is Deleted flag.
        /// </summary>
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Is Licensed flag.
        /// </summary>
        public bool? IsLicensed { get; set; }
        /// <summary>
        /// SecurityGroupType of the principal (only a security group has the security group type enum -> ApplyToTeam).
        /// </summary>
        public SecurityGroupTypeEnum? SecurityGroupType { get; set; }
        /// <summary>
        /// ID (like 1cfabdc5-200d-408c-9a67-dff749fdadd5), which identifies the user in AAD or another external system.
        /// </summary>
        public Guid? Id { get; set; }
        /// <summary>
        /// Group sharing link kind ID.
        /// </summary>
        public int? GroupSharingLinkKindID { get; set; }
        /// <summary>
        /// Last logged in time. Only set for users.
        /// </summary>
        public DateTime? LastLoggedIn { get; set; }
        ///<summary>
        /// Audit keys of the principal, shown in the audit details of a report row.
        ///</summary>
        public System.Collections.Generic.List<Audit.AuditItem> AuditItems { get; set; } = new System.Collections.Generic.List<Audit.AuditItem>();
        #endregion

        #region IEquatable Implementation
        /// <summary>
        /// Override standard equals method for understanding the equality between two PrincipalInfo objects. 
        /// </summary>
        /// <param name="obj">An object base, that will be equated to this.</param>
        /// <returns>True, if the given object is equal; otherwise False</returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a PrincipalInfo becomes null here, so the typed Equals
            // returns false for it.
            return Equals(obj as PrincipalInfo);
        }

        /// <summary>
        /// Override typed Equals method for understanding the equality between two PrincipalInfo objects. 
        /// The equality is based in this case, only on the PrincipalID.
        /// </summary>
        /// <param name="p">A PrincipalInfo object, that will be equated to this.</param>
        /// <returns>True, if the given object is equal; otherwise False</returns>
        public bool Equals(PrincipalInfo p)
        {
            // If parameter is null, return false.
            if ((object)p == null)
            {
                // The object cast above makes the null test skip the overloaded ==, which would
                // call back into this method.
                return false;
            }

            // Optimization for a common success case.
            if (Object.ReferenceEquals(this, p))
            {
                return true;
            }

            // If run-time types are not exactly the same, return false.
            if (this.GetType() != p.GetType())
            {
                // A subclass instance never equals a base PrincipalInfo with the same ID. This
                // keeps a.Equals(b) and b.Equals(a) in agreement when PrincipalID is overridden.
                return false;
            }

            // Return true if the fields match.
            return (PrincipalID == p.PrincipalID);
        }

        /// <summary>
        /// Generate a own hash code for the PrincipalInfo object. Currently identified and generated through the PrincipalID.
        ///</summary>
        public override Int32 GetHashCode()
        {
            // The hash is the PrincipalID itself, so it stays consistent with Equals. Changing
            // PrincipalID while the object sits in a HashSet or Dictionary key leaves it in the
            // wrong bucket. Two instances left at the default ID of 0 hash and compare equal even
            // if their names differ.
            return PrincipalID;
        }

        /// <summary>
        /// "==" operator, for calling the base Equals method.
        /// </summary>
        /// <param name="lhs">First PrincipalInfo object.</param>
        /// <param name="rhs">Second PrincipalInfo object.</param>
        /// <returns>True, if the given objects are equal; otherwise False</returns>
        public static bool operator ==(PrincipalInfo lhs, PrincipalInfo rhs)
        {
            // ReferenceEquals is used instead of == because == here would call this operator again
            // and recurse without end.
            if (Object.ReferenceEquals(lhs, null))
            {
                if (Object.ReferenceEquals(rhs, null))
                {
                    return true;
                }
                return false;
            }

            // lhs is known to be non-null here. A null rhs is handled by Equals returning false.
            return lhs.Equals(rhs);
        }

        /// <summary>
        /// "!=" operator, for calling the base Equals method.
        /// </summary>
        /// <param name="lhs">First PrincipalInfo object.</param>
        /// <param name="rhs">Second PrincipalInfo object.</param>
        /// <returns>True, if the given objects are not equal; otherwise False</returns>
        public static bool operator !=(PrincipalInfo lhs, PrincipalInfo rhs)
        {
            // Defined through == so the two operators can never disagree.
            return !(lhs == rhs);
        }
        #endregion
    }
}
