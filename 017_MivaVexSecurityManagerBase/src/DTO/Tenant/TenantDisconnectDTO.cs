/*
 * Result of disconnecting a tenant: a success flag and a message.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tenant
{
    [TypeScript]
    public class TenantDisconnectDTO
    {
        public bool IsSuccessfullyDisconnected { get; set; }

        public string Message { get; set; }
    }
}
