/*
 * Records a manual reminder for one permissions review: the tenant, review id, and the sender's
 * display name and principal id.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class SiteOwnerManualReminderDTO
    {
        public int TenantId { get; set; }

        public int PermissionsReviewId { get; set; }

        public string SentByDisplayName { get; set; }

        public int PrincipalId { get; set; }
    }
}
