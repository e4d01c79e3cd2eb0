/*
 * Entity record extended with a site's name, type and id; the constructor takes the site id as
 * siteDatabaseId and stores it in SiteId. KeepSiteEntityDTO builds on it.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.LifecycleManagementActions
{
    [TypeScript]
    public class BaseLifecycleEntityDTO : EntityDTO
    {
        public string SiteName { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public int SiteId { get; set; }

        public BaseLifecycleEntityDTO(int principalId, string displayName, SiteTypeEnum siteType, string siteName, int siteDatabaseId, int index) : base(principalId, displayName, index)
        {
            SiteName = siteName;
            SiteType = siteType;
            SiteId = siteDatabaseId;
        }
    }
}
