/*
 * Row linking a principal to a unified group, with the group's tenant, ID, GUID, name, email, site
 * type and an optional connected site collection.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class PrincipalUnifiedGroupMembership
    {
        public int TenantID { get; set; }
        /// <summary>
        /// UnifiedGroupID and SiteType are required here, whereas PrincipalGroupMembership makes
        /// them nullable.
        /// </summary>
        public int UnifiedGroupID { get; set; }
        public Guid GroupGuid { get; set; }
        public string GroupName { get; set; }
        public string GroupEmail { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public int? ConnectedSiteCollectionID { get; set; }
        public SecurityGroupTypeEnum? GroupType { get; set; }
        public int PrincipalID { get; set; }
    }
}
