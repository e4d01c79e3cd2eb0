/*
 * Pairs a policy type with a count of impacted resources.
 */
using MivaVex.SecurityManager.Base.Enums.Policies;

namespace MivaVex.SecurityManager.Base.Policies
{
    public class PolicyViolationSummary
    {
        public PolicyTypeEnum PolicyType { get; set; }
        public int ImpactedResources { get; set; }
    }
}
