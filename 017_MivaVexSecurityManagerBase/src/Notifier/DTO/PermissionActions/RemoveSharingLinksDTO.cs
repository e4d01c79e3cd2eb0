/*
 * Entity record naming a document and its site by id and name; the constructor takes the base id,
 * display name and index first, then document name, site id and site name.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    [TypeScript]
    public class RemoveSharingLinksDTO : EntityDTO
    {
        public string DocumentDisplayName { get; set; }
        public int SiteId { get; set; }
        public string SiteName { get; set; }

        public RemoveSharingLinksDTO(int id, string displayName, int index, string documentDisplayName, int siteId, string siteName) : base(id, displayName, index)
        {
            DocumentDisplayName = documentDisplayName;
            SiteId = siteId;
            SiteName = siteName;
        }
    }
}
