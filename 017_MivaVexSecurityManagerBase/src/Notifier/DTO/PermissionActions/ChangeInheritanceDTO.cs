/*
 * Entity record that adds a site id and site name; the constructor takes id, object display name
 * and index first, then siteId and siteName.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    [TypeScript]
    public class ChangeInheritanceDTO : EntityDTO
    {
        public int SiteId { get; set; }
        public string SiteName { get; set; }

        public ChangeInheritanceDTO(int id, string objectDisplayName, int index, int siteId, string siteName) : base(id, objectDisplayName, index)
        {
            SiteId = siteId;
            SiteName = siteName;
        }
    }
}
