/*
 * Gathers a site's task extras, each nullable: the last active permissions-review task ID, details
 * for permissions review and for lifecycle management, and a UserHasTask flag.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    [TypeScript]
    public class SiteTaskExtraInfoDTO
    {
        [TypeScriptIsNullable] public int? LastActivePermissionsReviewTaskId { get; set; }
        [TypeScriptIsNullable] public TaskExtraInfoDTO PermissionsReviewDetails { get; set; }
        [TypeScriptIsNullable] public TaskExtraInfoDTO LifecycleManagementDetails { get; set; }
        [TypeScriptIsNullable] public bool? UserHasTask { get; set; }
    }
}
