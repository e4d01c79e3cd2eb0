/*
 * Progress of a tenant connection: a state value, an optional progress message, and an optional
 * error message with an error status code, both error fields nullable.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tenant
{
    [TypeScript]
    public class ConnectingTenantProgressDTO
    {
        public ProgressActionStateEnum ProgressState { get; set; }

        [TypeScriptIsNullable]
        public string ProgressMessage { get; set; }

        [TypeScriptIsNullable]
        public string ErrorMessage { get; set; }

        [TypeScriptIsNullable]
        public int? ErrorStatus { get; set; }
    }
}
