using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.GridViewModels.AutomatedWorkflows {

    /// <summary>
    /// Policy row for an automated workflow policy, mapped from the stored tenant policy and the
    /// number of sites it is applied to.
    /// </summary>
    [TypeScript]
    public class AppliedAutomatedWorkflowPolicyGridViewModel : AppliedPoliciesGridViewModel {
    }
}
