/*
 * Row linking a principal to a group, with the group's tenant, GUID, name, email, type and any
 * connected site collection.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class PrincipalGroupMembership
    {
        public int TenantID { get; set; }
        /// <summary>
        /// UnifiedGroupID and SiteType are nullable here, unlike in
        /// PrincipalUnifiedGroupMembership, so rows may lack them.
        /// </summary>
        public int? UnifiedGroupID { get; set; }
        public Guid GroupGuid { get; set; }
        public string GroupName { get; set; }
        public string GroupEmail { get; set; }
        public SiteTypeEnum? SiteType { get; set; }
        public int? ConnectedSiteCollectionID { get; set; }
        public SecurityGroupTypeEnum? GroupType { get; set; }
        public int PrincipalID { get; set; }
    }
}
