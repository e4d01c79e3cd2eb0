/*
 * User action log entry that also records the site it concerns: the site's id, name, type and URL.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.DTO.Actions
{
    public class PermissionsReviewUserActionLogDto : UserActionLogDto
    {
        public int SiteId { get; set; }
        public string SiteName { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public string SiteUrl { get; set; }
    }
}
