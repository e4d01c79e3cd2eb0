/*
 * Overview row for a security group: a required object GUID and principal ID, names, and an
 * optional deleted flag and group type.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.SecurityGroup
{
    public class SecurityGroupOverviewData
    {
        public Guid GroupObjectID { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public int PrincipalID { get; set; }
        public bool? IsDeleted { get; set; }
        public SecurityGroupTypeEnum? Type { get; set; }
    }
}
