/*
 * Enforcement task whose Category is fixed to PolicyOwnership, and which also carries an owners
 * count threshold.
 */
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.PolicyEnforcement
{
    [TypeScript]
    public class MinMaxOwnersPolicyEnforcementTaskDTO : PolicyEnforcementTaskDTO
    {
        [TypeScriptIgnore]
        public override TaskCategoryEnum Category
        {
            // OrphanedGroupsPolicyEnforcementTaskDTO returns PolicyOwnership too, so Category
            // alone does not tell the two task types apart.
            get => TaskCategoryEnum.PolicyOwnership;
        }

        public int OwnersCountThreshold { get; set; }
    }
}
