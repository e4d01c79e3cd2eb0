/*
 * Extends PrincipalInfo with user profile, location, license, role and activity fields, and fixes
 * PrincipalType to User. SecurityGroupUserInfo reuses all of it but reports SecurityGroup instead.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class UserInfo : PrincipalInfo
    {
        /// <summary>
        /// Expression-bodied override, so PrincipalType returns User on every read and cannot be
        /// set.
        /// </summary>
        public override PrincipalTypeEnum PrincipalType => PrincipalTypeEnum.User;
        public bool IsExternalUser { get; set; }
        public string Manager { get; set; }
        public int TenantId { get; set; }

        public string Department { get; set; }
        public string JobTitle { get; set; }
        public string Country { get; set; }
        public string State { get; set; }
        public string City { get; set; }
        public string PostalCode { get; set; }
        public string StreetAddress { get; set; }
        public string Licenses { get; set; }
        public DateTime? CreatedOn { get; set; }
        public DateTime? DeletedOn { get; set; }

        public string Roles { get; set; }
        public bool? IsCloudUser { get; set; }
        public long? OneDriveSizeInMegaBytes { get; set; }
        public DateTime? LastLoggedIn { get; set; }
        public DateTime? LastOneDriveSynced { get; set; }
        /// <summary>
        /// Same test as in UserDetailsGridData but on Name. When IsExternalUser is false, Name is
        /// not read; when it is true and Name is null, ToLower throws.
        /// </summary>
        public bool IsUserAdHocExternalUser()
        {
            return IsExternalUser && Name.ToLower().Contains("guest#");
        }
    }

    public class SecurityGroupUserInfo : UserInfo
    {
        /// <summary>
        /// Only PrincipalType differs; every user field and the ad hoc check are inherited
        /// unchanged.
        /// </summary>
        public override PrincipalTypeEnum PrincipalType => PrincipalTypeEnum.SecurityGroup;
    }
}
