/*
 * Base payload holding a tenant id and URL, extended by ChangeSharePointGroupMembershipActionDTO.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO
{
    [TypeScript]
    public class BaseActionDTO
    {
        public int TenantId { get; set; }
        public string Url { get; set; }
    }
}
