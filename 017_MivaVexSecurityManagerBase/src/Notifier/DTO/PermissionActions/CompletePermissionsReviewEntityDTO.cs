/*
 * Entity record adding a site id, site name and free-text comment; the constructor takes site id,
 * site name, then comment, and nothing checks the comment for null or empty.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.PermissionActions
{
    [TypeScript]
    public class CompletePermissionsReviewEntityDTO : EntityDTO
    {
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public string Comment { get; set; }

        public CompletePermissionsReviewEntityDTO(int id, string displayName, int index, int siteId, string siteName, string comment) : base(id, displayName, index)
        {
            SiteId = siteId;
            Comment = comment;
            SiteName = siteName;
        }
    }
}
