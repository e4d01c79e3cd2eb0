/*
 * Describes a security group by object GUID and principal, with optional principal IDs for members
 * and owners and a linked unified group. Most fields are nullable.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.SecurityGroup
{
    public class SecurityGroupData
    {
        public Guid? GroupObjectID { get; set; }
        /// <summary>
        /// Members and owners each have their own nullable principal ID, so either may be absent.
        /// </summary>
        public int? MembersPrincipalID { get; set; }
        public int? OwnersPrincipalID { get; set; }
        public string PrincipalName { get; set; }
        public int? PrincipalID { get; set; }
        public int? ConnectedUnifiedGroupId { get; set; }
        public PrincipalTypeEnum PrincipalTypeID { get; set; }
        public SecurityGroupTypeEnum? Type { get; set; }
    }
}
