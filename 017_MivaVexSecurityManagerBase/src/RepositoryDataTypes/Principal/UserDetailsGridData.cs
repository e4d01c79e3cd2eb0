/*
 * Flat user record for grid display, with identity, organization, manager, lifecycle dates and
 * account flags, plus a check for ad hoc external users.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class UserDetailsGridData
    {
        public int DatabaseId { get; set; }
        public string LoginName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Department { get; set; }
        public string JobTitle { get; set; }
        public int? ManagerId { get; set; }
        public string Manager { get; set; }
        public Guid? ManagerGuid { get; set; }
        public DateTime? CreatedOn { get; set; }
        public bool IsExternalUser { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? DeletedOn { get; set; }
        public bool? AccountEnabled { get; set; }
        public Guid? Id { get; set; }
        public DateTime? LastLoggedIn { get; set; }

        /// <summary>
        /// True only when IsExternalUser is set and the lowercased LoginName contains "guest#"; for
        /// example "X_Guest#Y" becomes "x_guest#y" and matches. LoginName is read only for external
        /// users, and if it is null then, ToLower throws.
        /// </summary>
        public bool IsUserAdHocExternalUser()
        {
            return IsExternalUser && LoginName.ToLower().Contains("guest#");
        }
    }
}
