/*
 * Action request to remove access from sites. Each entry names a site collection id, site type,
 * URL, principal id, and the site and user names. Each entry holds one principal, so removing one
 * user from three sites takes three entries.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Users
{
    [TypeScript]
    public class UserToDeleteFromSitesDTO : BaseActionDTO
    {
        public List<SiteAndUserDetailsDTO> SitesToRemoveAccessFrom { get; set; }
    }

    [TypeScript]
    public class SiteAndUserDetailsDTO
    {
        public int SiteCollectionId { get; set; }

        public SiteTypeEnum SiteType { get; set; }

        public string Url { get; set; }

        public int PrincipalId { get; set; }

        public string SiteName { get; set; }

        public string UserName { get; set; }
    }
}
