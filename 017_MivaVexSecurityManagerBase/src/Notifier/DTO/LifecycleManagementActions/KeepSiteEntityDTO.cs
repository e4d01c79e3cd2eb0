/*
 * Lifecycle entity record that also carries a KeepUntil date; every other argument passes through
 * to BaseLifecycleEntityDTO in the same order, with index last.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.LifecycleManagementActions
{
    [TypeScript]
    public class KeepSiteEntityDTO : BaseLifecycleEntityDTO
    {
        public DateTime KeepUntil { get; set; }

        public KeepSiteEntityDTO(int principalId, string displayName, SiteTypeEnum siteType, string siteName, int siteDatabaseId, DateTime keepUntil, int index) : base(principalId, displayName, siteType, siteName, siteDatabaseId, index)
        {
            KeepUntil = keepUntil;
        }
    }
}
