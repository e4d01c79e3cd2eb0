/*
 * Enforcement task whose Category is fixed to PolicyExternalUsersExpiration by a get-only
 * override; the override is marked TypeScriptIgnore.
 */
using MivaVex.SecurityManager.Base.Enums.Tasks;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.PolicyEnforcement
{
    [TypeScript]
    public class ExternalUserExpirationPolicyEnforcementTaskDTO : PolicyEnforcementTaskDTO
    {
        [TypeScriptIgnore]
        public override TaskCategoryEnum Category
        {
            get => TaskCategoryEnum.PolicyExternalUsersExpiration;
        }
    }
}
