/*
 * Requests a policy update for a list of sites. It carries a permissions review policy id and a
 * list of UpdatePolicyEnforcement pairs, each naming a policy type and a policy id.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.Notifier.DTO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks.Policy
{
    [TypeScript]
    public class UpdatePoliciesDto : BaseActionDTO
    {
        public List<int> SiteIds { get; set; }
        public int PermissionReviewPolicyId { get; set; }
        public List<UpdatePolicyEnforcement> UpdatePolicyEnforcement { get; set; }
    }

    [TypeScript]
    public class UpdatePolicyEnforcement
    {
        public PolicyTypeEnum PolicyType { get; set; }
        public int PolicyId { get; set; }
    }
}
