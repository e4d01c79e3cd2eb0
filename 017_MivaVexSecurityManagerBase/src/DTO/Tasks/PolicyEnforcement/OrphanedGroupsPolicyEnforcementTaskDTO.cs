/*
 * Enforcement task whose Category is fixed to PolicyOwnership, the same value the min-max owners
 * task returns, so only the runtime type separates them.
 */
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.PolicyEnforcement
{
    [TypeScript]
    public class OrphanedGroupsPolicyEnforcementTaskDTO : PolicyEnforcementTaskDTO
    {
        [TypeScriptIgnore]
        public override TaskCategoryEnum Category
        {
            get => TaskCategoryEnum.PolicyOwnership;
        }
    }
}
