/*
 * Entity record for a principal and a SharePoint group on a site: the base Id and DisplayName hold
 * the principal, with the group display name, site id and site name added.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.SharePointGroupActions
{
    [TypeScript]
    public class ChangeSharePointGroupMembershipDTO : EntityDTO
    {
        public string GroupDisplayName { get; set; }
        public int SiteId { get; set; }
        public string SiteName { get; set; }

        public ChangeSharePointGroupMembershipDTO(int principalId, string principalDisplayName, int index, string groupDisplayName, int siteId, string siteName) : base(principalId, principalDisplayName, index)
        {
            GroupDisplayName = groupDisplayName;
            SiteId = siteId;
            SiteName = siteName;
        }
    }
}
