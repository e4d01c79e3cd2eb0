/*
 * Marks one site's part of a permissions review as completed by a user, with an optional comment.
 * The extended form adds the user object and completion time and is not generated for TypeScript.
 */
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class SitePermissionsReviewCompleteDTO:BaseActionDTO
    {
        public int PermissionsReviewId { get; set; }
        
        public int SiteId { get; set; }

        public int UserId { get; set; }

        [TypeScriptIsNullable]
        public string Comment { get; set; }
    }

    public class ExtendedSitePermissionsReviewCompleteDTO : SitePermissionsReviewCompleteDTO
    {
        public Users.UserDto User { get; set; }

        public System.DateTime CompletedTime { get; set; }
    }
}
