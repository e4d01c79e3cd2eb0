/*
 * Describes one role on a connected site: the connected site id, SpId, title, description, a long
 * base permission id and a deleted flag.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Sites
{
    [TypeScript]
    public class SharePointSiteRolesDto
    {
        public int ConnectedSiteId { get; set; }
        public int SpId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public long BasePermissionId { get; set; }
        public bool IsDeleted { get; set; }
    }
}
