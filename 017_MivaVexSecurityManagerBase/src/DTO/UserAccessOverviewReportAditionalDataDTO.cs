/*
 * Says whether an object in the user access report has unique permissions.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class UserAccessOverviewReportAditionalDataDTO
    {
        public bool ObjectHasUniquePermissions { get; set; } 
    }
}
